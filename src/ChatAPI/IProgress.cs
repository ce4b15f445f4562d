/*
 * Declares one callback through which work reports success plus current and maximum progress.
 */
using System;

namespace ChatAPI
{
    public interface IProgress
    {
        void SetProgress(bool success, int current, int max);
    }
}

/*
 * Checks whether a byte equals a defined value of E, with values cached once per E.
 */
namespace ChatAPI
{
    using System;

    public static class Enums<E>
    {
        public static bool IsDefined(byte value)
        {
            return Array.IndexOf(m_values, value) >= 0;
        }

        private static byte[] m_values = (byte[])Enum.GetValues(typeof(E));
    }
}

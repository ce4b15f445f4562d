/*
 * Declares one parameterless method that implementers receive for theme-change notices.
 */
namespace welsalor
{
    public interface ITheme
    {
        void NotifyThemeChanges();
    }
}

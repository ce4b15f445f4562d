namespace ChatAPI
{
    using System.Windows.Forms;

    public static class Popup
    {
        /// <summary>
        /// Shows a message to the user; a test may put its own here to read the text instead.
        /// </summary>
        public static System.Action<string, MessageBoxIcon> Show = delegate(string text, MessageBoxIcon icon)
        {
            MessageBox.Show(text, "welsalor", MessageBoxButtons.OK, icon);
        };

        public static void Error(string text)
        {
            Show(text, MessageBoxIcon.Error);
        }

        public static void Info(string text)
        {
            Show(text, MessageBoxIcon.Information);
        }
    }
}

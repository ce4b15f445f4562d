/*
 * Walks every open form's control tree depth-first and calls NotifyThemeChanges on each ITheme
 * control, reaching nested ones.
 */
using System.Windows.Forms;

namespace welsalor
{
	static class ThemeManager
	{
		public static void NotifyThemeChanges()
		{
			foreach (Form frm in Application.OpenForms)
				probeChilds(frm);
		}

		private static void probeChilds(Control c)
		{
			if (c == null || c.IsDisposed)
				return;

			var theme = c as ITheme;
			if (theme != null)
				theme.NotifyThemeChanges();

			foreach (Control child in c.Controls)
				probeChilds(child);
		}
	}
}

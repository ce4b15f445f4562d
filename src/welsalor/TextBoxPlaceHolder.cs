using System;
using System.Drawing;
using System.Windows.Forms;

namespace welsalor
{
    /// <summary>
    /// A text box that shows the PlaceHolder text in grey while it is empty. The hint is a label
    /// inside the box, so it works where the box's own painting can't be changed.
    /// </summary>
    public class TextBoxPlaceHolder : TextBox
    {
        readonly Label m_hint;

        public TextBoxPlaceHolder()
        {
            m_hint = new Label();
            m_hint.AutoSize = true;
            m_hint.ForeColor = Color.Gray;
            m_hint.Location = new Point(2, 0);
            m_hint.Cursor = Cursors.IBeam;
            m_hint.Click += m_hint_Click;
            Controls.Add(m_hint);
        }

        public string PlaceHolder
        {
            get { return m_hint.Text; }
            set { m_hint.Text = value; }
        }

        void m_hint_Click(object sender, EventArgs e)
        {
            Focus();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            m_hint.Visible = TextLength == 0;
            base.OnTextChanged(e);
        }
    }
}

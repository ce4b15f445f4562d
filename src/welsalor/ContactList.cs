using System;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    /// <summary>
    /// The chat tab's list of ItemContact rows, one under another in the order last displayed.
    /// </summary>
    class ContactList : Panel
    {
        ItemContact[] m_items = new ItemContact[0];

        /// <summary>
        /// The shown row for the contact with this ID, or null.
        /// </summary>
        public ItemContact GetControl(Contact contact)
        {
            foreach (var item in m_items)
            {
                if (item.Contact.ID == contact.ID)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Shows exactly these rows, the first at the top. Rows no longer listed are disposed.
        /// </summary>
        public void Display(ItemContact[] items)
        {
            SuspendLayout();
            foreach (var old in m_items)
            {
                if (Array.IndexOf(items, old) < 0)
                    old.Dispose();
            }

            m_items = items;
            foreach (var item in items)
            {
                if (item.Parent != this)
                    Controls.Add(item);
            }
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Rows are placed from the scrolled top, as wide as the list less the scroll bar when
        /// they overflow it.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            int total = 0;
            foreach (var item in m_items)
                total += item.Height;

            int width = Width - (total > Height ? SystemInformation.VerticalScrollBarWidth : 0);
            int y = AutoScrollPosition.Y;
            foreach (var item in m_items)
            {
                item.SetBounds(0, y, width, item.Height);
                y += item.Height;
            }
            base.OnLayout(levent);
        }
    }
}

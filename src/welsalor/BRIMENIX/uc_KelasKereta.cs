/*
 * Shows one fare class of a train as a checkable row and keeps at most one row in a shared list
 * checked. Each row adds itself to that list when constructed; checking it unchecks every other
 * row, whose own CheckedChanged then resets its color. The background is the selected color when
 * checked, the hover color while the mouse is over an unchecked row, and the parent's color
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ChatAPI.DataStorage;
using ChatAPI.Connector.BRIMENIX;

namespace welsalor.BRIMENIX
{
    public partial class uc_KelasKereta : UserControl, ITheme
    {
        public readonly Kereta Kereta;
        public readonly Kelas Kelas;
        /// <summary>
        /// Shared with the sibling rows; it holds this row too, which the loop skips.
        /// </summary>
        private List<uc_KelasKereta> m_list;
        private Color m_selectedColor;
        private Color m_hoverColor;
        private bool m_mouseIn;

        public uc_KelasKereta(List<uc_KelasKereta> list, Kereta kereta, Kelas kelas)
        {
            Kereta = kereta;
            Kelas = kelas;
            m_list = list;
            list.Add(this);
            InitializeComponent();
            cbSelected.Text =
                "TIPE : " + kelas.Tipe + ", KETERSEDIAAN : " + kelas.Ketersediaan + "\r\n" +
                "SUB TIPE : " + kelas.SubTipe + ", DEWASA : " + kelas.HargaDewasa + ", BAYI : " + kelas.HargaBayi;
            NotifyThemeChanges();
        }

        public void NotifyThemeChanges()
        {   
            // Hover is one highlight step from the theme and selected is one step further, so a
            // checked row stays distinct while hovered.
            m_hoverColor = ImageUtil.Highlight(Setting.Themes);
            m_selectedColor = ImageUtil.Highlight(m_hoverColor);
        }

        public bool Selected
        {
            get { return cbSelected.Checked; }
            set { cbSelected.Checked = value; }
        }

        private void uc_TipeKereta_MouseEnter(object sender, EventArgs e)
        {
            m_mouseIn = true;
            BackColor = Selected ? m_selectedColor : m_hoverColor;
        }
        
        private void uc_TipeKereta_MouseLeave(object sender, EventArgs e)
        {
            m_mouseIn = false;
            BackColor = Selected ? m_selectedColor : Parent.BackColor;
        }

        private void cbSelected_CheckedChanged(object sender, EventArgs e)
        {
            // Tracking hover lets an unchecked row go back to the hover color, not the parent's,
            // while the mouse is still over it.
            BackColor = cbSelected.Checked ? m_selectedColor : m_mouseIn ? m_hoverColor : Parent.BackColor;
            if (cbSelected.Checked)
            {
                foreach (uc_KelasKereta uc in m_list)
                {
                    if (uc != this)
                    {
                        uc.Selected = false;
                    }
                }
            }
        }

        private void uc_TipeKereta_Click(object sender, EventArgs e)
        {
            // Clicking anywhere on the row toggles the box; clicking a checked row unchecks it and
            // leaves no row selected.
            cbSelected.Checked = !cbSelected.Checked;
        }
    }
}

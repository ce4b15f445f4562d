/*
 * Builds the administration tab as a flow of clickable tiles, each pairing an icon with the
 * caption of a target control. Clicking a tile asks the parent collection's SettingHost to show
 * that target and makes the host visible. Hovering greys the tile. ItemSettingCollection creates
 * four tiles and keeps the transfer-deposit control so other code can open it with a prefilled
 * target.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ChatAPI;

namespace welsalor
{
    public class ItemSetting : UserControl
    {
        private System.ComponentModel.IContainer components;
        public PictureBox picItem;
        public TextBox txtItem;
        Control m_target;

        /// <summary>
        /// The caption is copied from target.Text once, so a later change to the target's Text is
        /// not reflected on the tile.
        /// </summary>
        public ItemSetting(Image icon, Control target)
        {
            InitializeComponent();
            m_target = target;

            picItem.Image = icon;
            txtItem.Text = target.Text;
            Click += clickHandler;
            // Child controls raise their own Click, MouseEnter and MouseLeave events rather than
            // the UserControl's, so the same handlers are attached to the tile and to both
            // children.
            txtItem.Click += clickHandler;
            picItem.Click += clickHandler;

            MouseEnter += OnMouseEnter;
            txtItem.MouseEnter += OnMouseEnter;
            picItem.MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
            txtItem.MouseLeave += OnMouseLeave;
            picItem.MouseLeave += OnMouseLeave;
        }

        /// <summary>
        /// This works only when the tile sits directly in an ItemSettingCollection. Any other
        /// parent makes the cast throw, and having no parent leaves a null that fails when Host is
        /// read.
        /// </summary>
        void clickHandler(object sender, EventArgs e)
        {
            SettingHost host = ((ItemSettingCollection)Parent).Host;
            host.SetContent(m_target);
            host.Visible = true;

        }

        /// <summary>
        /// The chained assignment paints the tile and its caption box the same grey (180,180,180)
        /// so they read as one highlighted block.
        /// </summary>
        void OnMouseEnter(object sender, EventArgs e)
        {
            BackColor = txtItem.BackColor = Color.FromArgb(180, 180, 180);

        }

        /// <summary>
        /// This restores SystemColors.Control, the same back colour the designer gives txtItem, so
        /// the tile returns to its resting look.
        /// </summary>
        void OnMouseLeave(object sender, EventArgs e)
        {
            BackColor = txtItem.BackColor = System.Drawing.SystemColors.Control;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.txtItem = new System.Windows.Forms.TextBox();
            this.picItem = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picItem)).BeginInit();
            this.SuspendLayout();
            // 
            // txtItem
            // 
            this.txtItem.BackColor = System.Drawing.SystemColors.Control;
            this.txtItem.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtItem.Enabled = false;
            this.txtItem.Font = new System.Drawing.Font("Segoe UI", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtItem.ForeColor = System.Drawing.Color.Black;
            this.txtItem.Location = new System.Drawing.Point(12, 114);
            this.txtItem.Name = "txtItem";
            this.txtItem.ReadOnly = true;
            this.txtItem.Size = new System.Drawing.Size(148, 23);
            this.txtItem.TabIndex = 3;
            this.txtItem.Text = "<item>";
            this.txtItem.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // picItem
            // 
            this.picItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.picItem.Location = new System.Drawing.Point(45, 26);
            this.picItem.Name = "picItem";
            this.picItem.Size = new System.Drawing.Size(80, 83);
            this.picItem.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picItem.TabIndex = 1;
            this.picItem.TabStop = false;
            // 
            // ItemSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtItem);
            this.Controls.Add(this.picItem);
            this.Name = "ItemSettingBase";
            this.Size = new System.Drawing.Size(172, 165);
            ((System.ComponentModel.ISupportInitialize)(this.picItem)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    public class ItemSettingCollection : FlowLayoutPanel
    {
        public readonly SettingHost Host;

        private readonly uc_TransferDeposit m_transferDeposit;

        public ItemSettingCollection(SettingHost host)
        {
            Host = host;

            Controls.Add(new ItemSetting(welsalor.Properties.Resources.ic_ticket, new uc_TicketDeposit()));
            // The assignment inside the argument keeps a reference to this tile's target, which
            // ShowTransferDeposit needs later.
            Controls.Add(new ItemSetting(welsalor.Properties.Resources.ic_transfer, m_transferDeposit = new uc_TransferDeposit()));
            Controls.Add(new ItemSetting(welsalor.Properties.Resources.ic_key, new uc_ChangePIN()));
            Controls.Add(new ItemSetting(welsalor.Properties.Resources.ic_register, new uc_RegisterAgen()));
        }

        /// <summary>
        /// Sets the transfer target first and then shows the host, going to the transfer control
        /// directly rather than through a tile click.
        /// </summary>
        public void ShowTransferDeposit(string target)
        {
            m_transferDeposit.Target = target;
            Host.SetContent(m_transferDeposit);
            Host.Visible = true;
        }
    }
}

/*
 * Base control for a transaction screen where three cascading lists pick type, provider and
 * product, then a destination is typed in. SetProduct loads the types. Each selection refills the
 * next list and auto-selects it when it holds a single item. The Enter key or the button validates
 * the input and hands it to the subclass's Process.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ChatAPI.Connector;

namespace welsalor
{
	public abstract class uc_Trx : UserControl
	{
		public uc_Trx(bool displayPrice)
		{
			InitializeComponent();
			// Only a true flag is pushed to the product list; false leaves the combo box's own
			// setting.
			if (displayPrice)
				cbProduct.DisplayPair = displayPrice;

		}

		#region UI Handler
		/// <summary>
		/// Called after every type change, with null when nothing is selected.
		/// </summary>
		protected virtual void OnTypeProductChanged(TypeProduct type) { }

		/// <summary>
		/// All three lists are cleared so no stale providers or products stay; nothing is selected
		/// afterwards.
		/// </summary>
		public void SetProduct(TypeProduct[] type)
		{
			cbProductType.Items.Clear();
			cbProductProvider.Items.Clear();
			cbProduct.Items.Clear();
			cbProductType.Items.AddRange(type);
		}

		private void cbProductType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Cleared first so a null selection leaves the label empty.
			LblDestination.Text = null;

			var pType = cbProductType.SelectedItem as TypeProduct;
			if (pType != null)
			{
				cbProductProvider.Items.Clear();
				cbProduct.Items.Clear();

				cbProductProvider.Items.AddRange(pType.ListProvider.ToArray());
				// A single provider is selected automatically, which raises the provider handler
				// and fills the products. Otherwise nothing is selected and the user must choose.
				if (cbProductProvider.Items.Count == 1)
					cbProductProvider.SelectedIndex = 0;
				else
					cbProductProvider.SelectedItem = null;


				LblDestination.Text = pType.DestinationText;
			}

			OnTypeProductChanged(pType);
		}

		private void cbProductProvider_SelectedIndexChanged(object sender, EventArgs e)
		{
			var pProvider = cbProductProvider.SelectedItem as Provider;
			if (pProvider != null)
			{
				cbProduct.Items.Clear();
				cbProduct.Items.AddRange(pProvider.ListProduct.ToArray());

				// One price text per product, in list order; e.g. a price of 5000 formats as "Rp
				// 5000" with no thousands separator.
				var aPrefix = new string[pProvider.ListProduct.Count];
				for (int i = 0; i < aPrefix.Length; i++)
					aPrefix[i] = pProvider.ListProduct[i].Price.ToString("Rp 0");

				cbProduct.Measure(aPrefix);

				if (cbProduct.Items.Count == 1)
					cbProduct.SelectedIndex = 0;
				else
					cbProduct.SelectedItem = null;
			}
		}

		private void DoProcess()
		{
			var pProduct = cbProduct.SelectedItem as Product;
			if (pProduct == null)
			{
				MessageBox.Show("Produk belum dipilih");
				return;
			}

			// The destination is trimmed, so input of only spaces counts as empty.
			string destination = txtDestination.Text.Trim();
			if (destination.Length == 0)
			{
				// The label text comes from the selected type, so the message names the field
				// being asked for.
				MessageBox.Show(LblDestination.Text + " belum diisi");
				return;
			}

			Process(pProduct, destination);
			// Only the customer phone box is cleared; the destination and selections stay for the
			// next entry.
			tbHpCustomer.Clear();
		}

		private void txtDestination_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
				DoProcess();
		}

		private void btnProcess_Click(object sender, EventArgs e)
		{
			DoProcess();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Centres the panel horizontally, e.g. width 630 gives Left (630-430)/2 = 100. A
			// control narrower than the panel gets a negative Left.
			PnlTrx.Left = (this.Width - PnlTrx.Width) / 2;
		}

		/// <summary>
		/// Receives a non-null product and a trimmed, non-empty destination.
		/// </summary>
		protected abstract void Process(Product product, string destination);

		#endregion

		#region Designer

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.label6 = new System.Windows.Forms.Label();
			this.btnProcess = new System.Windows.Forms.Button();
			this.LblDestination = new System.Windows.Forms.Label();
			this.LblVoucher = new System.Windows.Forms.Label();
			this.LblKodeProduct = new System.Windows.Forms.Label();
			this.txtDestination = new System.Windows.Forms.TextBox();
			this.PnlTrx = new System.Windows.Forms.Panel();
			this.tbHpCustomer = new System.Windows.Forms.TextBox();
			this.cbPeriod = new System.Windows.Forms.ComboBox();
			this.lbHpCustomer = new System.Windows.Forms.Label();
			this.lbPeriod = new System.Windows.Forms.Label();
			this.cbProduct = new welsalor.uc_ComboBoxPair();
			this.cbProductType = new welsalor.uc_ComboBoxPair();
			this.cbProductProvider = new welsalor.uc_ComboBoxPair();
			this.PnlTrx.SuspendLayout();
			this.SuspendLayout();
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.BackColor = System.Drawing.Color.Transparent;
			this.label6.Location = new System.Drawing.Point(7, 41);
			this.label6.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(45, 18);
			this.label6.TabIndex = 17;
			this.label6.Text = "Jenis";
			// 
			// btnProcess
			// 
			this.btnProcess.BackColor = System.Drawing.Color.Silver;
			this.btnProcess.FlatAppearance.BorderSize = 0;
			this.btnProcess.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnProcess.ForeColor = System.Drawing.Color.Black;
			this.btnProcess.Location = new System.Drawing.Point(130, 361);
			this.btnProcess.Margin = new System.Windows.Forms.Padding(2);
			this.btnProcess.Name = "btnProcess";
			this.btnProcess.Size = new System.Drawing.Size(140, 37);
			this.btnProcess.TabIndex = 16;
			this.btnProcess.Text = "Proses";
			this.btnProcess.UseVisualStyleBackColor = false;
			this.btnProcess.Click += new System.EventHandler(this.btnProcess_Click);
			// 
			// LblDestination
			// 
			this.LblDestination.AutoSize = true;
			this.LblDestination.BackColor = System.Drawing.Color.Transparent;
			this.LblDestination.Location = new System.Drawing.Point(7, 234);
			this.LblDestination.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblDestination.Name = "LblDestination";
			this.LblDestination.Size = new System.Drawing.Size(0, 18);
			this.LblDestination.TabIndex = 14;
			// 
			// LblVoucher
			// 
			this.LblVoucher.AutoSize = true;
			this.LblVoucher.BackColor = System.Drawing.Color.Transparent;
			this.LblVoucher.Location = new System.Drawing.Point(7, 171);
			this.LblVoucher.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblVoucher.Name = "LblVoucher";
			this.LblVoucher.Size = new System.Drawing.Size(58, 18);
			this.LblVoucher.TabIndex = 12;
			this.LblVoucher.Text = "Produk";
			// 
			// LblKodeProduct
			// 
			this.LblKodeProduct.AutoSize = true;
			this.LblKodeProduct.BackColor = System.Drawing.Color.Transparent;
			this.LblKodeProduct.Location = new System.Drawing.Point(7, 106);
			this.LblKodeProduct.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.LblKodeProduct.Name = "LblKodeProduct";
			this.LblKodeProduct.Size = new System.Drawing.Size(137, 18);
			this.LblKodeProduct.TabIndex = 10;
			this.LblKodeProduct.Text = "Penyedia Layanan";
			// 
			// txtDestination
			// 
			this.txtDestination.Location = new System.Drawing.Point(10, 258);
			this.txtDestination.Margin = new System.Windows.Forms.Padding(2);
			this.txtDestination.Name = "txtDestination";
			this.txtDestination.Size = new System.Drawing.Size(411, 26);
			this.txtDestination.TabIndex = 18;
			this.txtDestination.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtDestination_KeyDown);
			// 
			// PnlTrx
			// 
			this.PnlTrx.Controls.Add(this.tbHpCustomer);
			this.PnlTrx.Controls.Add(this.cbPeriod);
			this.PnlTrx.Controls.Add(this.lbHpCustomer);
			this.PnlTrx.Controls.Add(this.lbPeriod);
			this.PnlTrx.Controls.Add(this.cbProduct);
			this.PnlTrx.Controls.Add(this.label6);
			this.PnlTrx.Controls.Add(this.txtDestination);
			this.PnlTrx.Controls.Add(this.cbProductType);
			this.PnlTrx.Controls.Add(this.LblKodeProduct);
			this.PnlTrx.Controls.Add(this.btnProcess);
			this.PnlTrx.Controls.Add(this.cbProductProvider);
			this.PnlTrx.Controls.Add(this.LblDestination);
			this.PnlTrx.Controls.Add(this.LblVoucher);
			this.PnlTrx.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.PnlTrx.Location = new System.Drawing.Point(0, 0);
			this.PnlTrx.Name = "PnlTrx";
			this.PnlTrx.Size = new System.Drawing.Size(430, 400);
			this.PnlTrx.TabIndex = 19;
            // 
            // tbHpCustomer
            //
            this.tbHpCustomer.Location = new System.Drawing.Point(269, 303);
            this.tbHpCustomer.Name = "tbHpCustomer";
            this.tbHpCustomer.Size = new System.Drawing.Size(152, 26);
            this.tbHpCustomer.TabIndex = 23;
			//
			// cbPeriod
			//
			this.cbPeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPeriod.FormattingEnabled = true;
			this.cbPeriod.Location = new System.Drawing.Point(106, 302);
			this.cbPeriod.Name = "cbPeriod";
			this.cbPeriod.Size = new System.Drawing.Size(47, 26);
			this.cbPeriod.TabIndex = 22;
			// 
			// lbHpCustomer
			// 
			this.lbHpCustomer.AutoSize = true;
			this.lbHpCustomer.BackColor = System.Drawing.Color.Transparent;
			this.lbHpCustomer.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbHpCustomer.Location = new System.Drawing.Point(161, 307);
			this.lbHpCustomer.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.lbHpCustomer.Name = "lbHpCustomer";
			this.lbHpCustomer.Size = new System.Drawing.Size(103, 17);
			this.lbHpCustomer.TabIndex = 21;
			this.lbHpCustomer.Text = "HP Konsumen";
			// 
			// lbPeriod
			// 
			this.lbPeriod.AutoSize = true;
			this.lbPeriod.BackColor = System.Drawing.Color.Transparent;
			this.lbPeriod.Font = new System.Drawing.Font("Arial", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbPeriod.Location = new System.Drawing.Point(7, 306);
			this.lbPeriod.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.lbPeriod.Name = "lbPeriod";
			this.lbPeriod.Size = new System.Drawing.Size(94, 17);
			this.lbPeriod.TabIndex = 20;
			this.lbPeriod.Text = "Pengisian Ke";
			// 
			// cbProduct
			// 
			this.cbProduct.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbProduct.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbProduct.FormattingEnabled = true;
			this.cbProduct.Location = new System.Drawing.Point(10, 195);
			this.cbProduct.Margin = new System.Windows.Forms.Padding(2);
			this.cbProduct.Name = "cbProduct";
			this.cbProduct.Size = new System.Drawing.Size(411, 27);
			this.cbProduct.TabIndex = 19;
			// 
			// cbProductType
			// 
			this.cbProductType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbProductType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbProductType.FormattingEnabled = true;
			this.cbProductType.Location = new System.Drawing.Point(10, 65);
			this.cbProductType.Margin = new System.Windows.Forms.Padding(2);
			this.cbProductType.Name = "cbProductType";
			this.cbProductType.Size = new System.Drawing.Size(411, 27);
			this.cbProductType.TabIndex = 9;
			this.cbProductType.SelectedIndexChanged += new System.EventHandler(this.cbProductType_SelectedIndexChanged);
			// 
			// cbProductProvider
			// 
			this.cbProductProvider.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.cbProductProvider.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbProductProvider.FormattingEnabled = true;
			this.cbProductProvider.Location = new System.Drawing.Point(10, 130);
			this.cbProductProvider.Margin = new System.Windows.Forms.Padding(2);
			this.cbProductProvider.Name = "cbProductProvider";
			this.cbProductProvider.Size = new System.Drawing.Size(411, 27);
			this.cbProductProvider.TabIndex = 11;
			this.cbProductProvider.SelectedIndexChanged += new System.EventHandler(this.cbProductProvider_SelectedIndexChanged);
			// 
			// uc_Trx
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.PnlTrx);
			this.Name = "uc_Trx";
			this.Size = new System.Drawing.Size(430, 400);
			this.PnlTrx.ResumeLayout(false);
			this.PnlTrx.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		private Label label6;
		private Button btnProcess;
		private Label LblDestination;
		private Label LblVoucher;
		private uc_ComboBoxPair cbProductProvider;
		private Label LblKodeProduct;
		private uc_ComboBoxPair cbProductType;
		private TextBox txtDestination;
		private Panel PnlTrx;
		private uc_ComboBoxPair cbProduct;
		/// <summary>
		/// Protected so subclasses can read, show or hide these extra fields.
		/// </summary>
		protected TextBox tbHpCustomer;
		protected ComboBox cbPeriod;
		protected Label lbHpCustomer;
		protected Label lbPeriod;
		#endregion
	}
}

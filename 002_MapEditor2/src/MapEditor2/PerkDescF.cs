/*
 * Shows one perk read-only. ShowPerk looks the name up in PerkList and, if it is found, fills a
 * modal dialog with the internal name, the localized name, the description and the big icon, then
 * returns true. An unknown name returns false without creating the form, so a caller can try
 * another lookup.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace MapEditor2
{
	public class PerkDescF : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel pName;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pbIcon;
		private System.Windows.Forms.GroupBox gbDesc;
		private System.Windows.Forms.Panel pButtons;
		private System.Windows.Forms.Button bClose;
		private System.Windows.Forms.TextBox tbDesc;
		private System.Windows.Forms.TextBox tbLocName;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PerkDescF()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Localization.EditorLocManager.Get.LocalizeForm(this, null);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PerkDescF));
			this.pName = new System.Windows.Forms.Panel();
			this.tbLocName = new System.Windows.Forms.TextBox();
			this.tbName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.pbIcon = new System.Windows.Forms.PictureBox();
			this.gbDesc = new System.Windows.Forms.GroupBox();
			this.tbDesc = new System.Windows.Forms.TextBox();
			this.pButtons = new System.Windows.Forms.Panel();
			this.bClose = new System.Windows.Forms.Button();
			this.pName.SuspendLayout();
			this.gbDesc.SuspendLayout();
			this.pButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pName
			// 
			this.pName.Controls.AddRange(new System.Windows.Forms.Control[] {
																				this.tbLocName,
																				this.tbName,
																				this.label2,
																				this.label1,
																				this.pbIcon});
			this.pName.Dock = System.Windows.Forms.DockStyle.Top;
			this.pName.Location = new System.Drawing.Point(0, 0);
			this.pName.Name = "pName";
			this.pName.Size = new System.Drawing.Size(392, 55);
			this.pName.TabIndex = 5;
			// 
			// tbLocName
			// 
			this.tbLocName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbLocName.BackColor = System.Drawing.SystemColors.Window;
			this.tbLocName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbLocName.Location = new System.Drawing.Point(190, 30);
			this.tbLocName.Name = "tbLocName";
			this.tbLocName.ReadOnly = true;
			this.tbLocName.Size = new System.Drawing.Size(195, 20);
			this.tbLocName.TabIndex = 9;
			this.tbLocName.TabStop = false;
			this.tbLocName.Text = "";
			// 
			// tbName
			// 
			this.tbName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tbName.BackColor = System.Drawing.SystemColors.Window;
			this.tbName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbName.Location = new System.Drawing.Point(190, 5);
			this.tbName.Name = "tbName";
			this.tbName.ReadOnly = true;
			this.tbName.Size = new System.Drawing.Size(195, 20);
			this.tbName.TabIndex = 8;
			this.tbName.TabStop = false;
			this.tbName.Text = "";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(60, 30);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(116, 16);
			this.label2.TabIndex = 7;
			this.label2.Text = "#perkLocName";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(60, 5);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(89, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "#perkName";
			// 
			// pbIcon
			// 
			this.pbIcon.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbIcon.Location = new System.Drawing.Point(5, 5);
			this.pbIcon.Name = "pbIcon";
			this.pbIcon.Size = new System.Drawing.Size(48, 48);
			this.pbIcon.TabIndex = 5;
			this.pbIcon.TabStop = false;
			// 
			// gbDesc
			// 
			this.gbDesc.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.tbDesc});
			this.gbDesc.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbDesc.Location = new System.Drawing.Point(0, 55);
			this.gbDesc.Name = "gbDesc";
			this.gbDesc.Size = new System.Drawing.Size(392, 183);
			this.gbDesc.TabIndex = 6;
			this.gbDesc.TabStop = false;
			this.gbDesc.Text = "#perkDesc";
			// 
			// tbDesc
			// 
			this.tbDesc.BackColor = System.Drawing.SystemColors.Window;
			this.tbDesc.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbDesc.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbDesc.Location = new System.Drawing.Point(3, 16);
			this.tbDesc.Multiline = true;
			this.tbDesc.Name = "tbDesc";
			this.tbDesc.ReadOnly = true;
			this.tbDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbDesc.Size = new System.Drawing.Size(386, 164);
			this.tbDesc.TabIndex = 0;
			this.tbDesc.TabStop = false;
			this.tbDesc.Text = "";
			// 
			// pButtons
			// 
			this.pButtons.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.bClose});
			this.pButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pButtons.Location = new System.Drawing.Point(0, 238);
			this.pButtons.Name = "pButtons";
			this.pButtons.Size = new System.Drawing.Size(392, 35);
			this.pButtons.TabIndex = 7;
			// 
			// bClose
			// 
			this.bClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bClose.Location = new System.Drawing.Point(310, 5);
			this.bClose.Name = "bClose";
			this.bClose.TabIndex = 0;
			this.bClose.Text = "#edOk";
			// 
			// PerkDescF
			// 
			this.AcceptButton = this.bClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(392, 273);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.gbDesc,
																		  this.pButtons,
																		  this.pName});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(320, 240);
			this.Name = "PerkDescF";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "PerkDescF";
			this.pName.ResumeLayout(false);
			this.gbDesc.ResumeLayout(false);
			this.pButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows the perk with this name; false when there is no such perk.
		/// </summary>
		public static unsafe bool ShowPerk(string name, IWin32Window owner)
		{
			int idx = PerkList.Get.FindByName(name);
			if (idx < 0)
				return false;
			PerkInfo* pi = PerkList.Get.GetInfo(idx);
			using (PerkDescF f = new PerkDescF())
			{
				// Set after the constructor's localization, so the caption ends up as the internal
				// name.
				f.Text = name;
				f.tbName.Text = name;
				f.tbLocName.Text = new string(Module1.GetCString(&pi->locName));
				f.tbDesc.Text = new string(Module1.GetCString(&pi->desc));
				// A negative image number means no icon, and the picture box stays empty.
				if (pi->image >= 0)
					f.pbIcon.Image = PerkList.Get.GetBigImages().Images[pi->image];
				f.ShowDialog(owner);
			}
			// True is returned only after the dialog has been closed.
			return true;
		}
	}
}

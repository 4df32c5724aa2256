/*
 * Read-only dialog that shows one spell's name, localized name, target, number of uses, icon and
 * description. ShowSpell looks the spell up in SpellList, fills the fields from its native record,
 * shows the form modally and disposes it afterwards. The close button is the form's CancelButton,
 * so Esc also closes the dialog.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


using Models;
using Ini;




namespace MapEditor2
{
	/// <summary>
	/// Summary description for SpellInfoF.
	/// </summary>
	public class SpellInfoF : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button bClose;
		private System.Windows.Forms.Panel pName;
		private System.Windows.Forms.TextBox tbLocName;
		private System.Windows.Forms.TextBox tbName;
		private System.Windows.Forms.PictureBox pbIcon;
		private System.Windows.Forms.GroupBox gbDesc;
		private System.Windows.Forms.TextBox tbDesc;
		private System.Windows.Forms.Label lLocName;
		private System.Windows.Forms.Label lName;
		private System.Windows.Forms.TextBox tbTarget;
		private System.Windows.Forms.Label lTarget;
		private System.Windows.Forms.TextBox tbUses;
		private System.Windows.Forms.Label lUses;
		private System.Windows.Forms.Panel pButtons;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SpellInfoF()
		{
			InitializeComponent();

			// Runs after InitializeComponent because it works on the controls created there.
			Localization.EditorLocManager.Get.LocalizeForm(this, null);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SpellInfoF));
			this.pButtons = new System.Windows.Forms.Panel();
			this.bClose = new System.Windows.Forms.Button();
			this.pName = new System.Windows.Forms.Panel();
			this.tbUses = new System.Windows.Forms.TextBox();
			this.lUses = new System.Windows.Forms.Label();
			this.tbTarget = new System.Windows.Forms.TextBox();
			this.lTarget = new System.Windows.Forms.Label();
			this.tbLocName = new System.Windows.Forms.TextBox();
			this.tbName = new System.Windows.Forms.TextBox();
			this.lLocName = new System.Windows.Forms.Label();
			this.lName = new System.Windows.Forms.Label();
			this.pbIcon = new System.Windows.Forms.PictureBox();
			this.gbDesc = new System.Windows.Forms.GroupBox();
			this.tbDesc = new System.Windows.Forms.TextBox();
			this.pButtons.SuspendLayout();
			this.pName.SuspendLayout();
			this.gbDesc.SuspendLayout();
			this.SuspendLayout();
			// 
			// pButtons
			// 
			this.pButtons.Controls.Add(this.bClose);
			this.pButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pButtons.Location = new System.Drawing.Point(0, 243);
			this.pButtons.Name = "pButtons";
			this.pButtons.Size = new System.Drawing.Size(442, 35);
			this.pButtons.TabIndex = 1;
			// 
			// bClose
			// 
			this.bClose.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.bClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bClose.Location = new System.Drawing.Point(360, 6);
			this.bClose.Name = "bClose";
			this.bClose.TabIndex = 0;
			this.bClose.Text = "#edCancel";
			// 
			// pName
			// 
			this.pName.Controls.Add(this.tbUses);
			this.pName.Controls.Add(this.lUses);
			this.pName.Controls.Add(this.tbTarget);
			this.pName.Controls.Add(this.lTarget);
			this.pName.Controls.Add(this.tbLocName);
			this.pName.Controls.Add(this.tbName);
			this.pName.Controls.Add(this.lLocName);
			this.pName.Controls.Add(this.lName);
			this.pName.Controls.Add(this.pbIcon);
			this.pName.Dock = System.Windows.Forms.DockStyle.Top;
			this.pName.Location = new System.Drawing.Point(0, 0);
			this.pName.Name = "pName";
			this.pName.Size = new System.Drawing.Size(442, 110);
			this.pName.TabIndex = 6;
			// 
			// tbUses
			// 
			this.tbUses.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.tbUses.BackColor = System.Drawing.SystemColors.Window;
            this.tbUses.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbUses.Location = new System.Drawing.Point(220, 80);
			this.tbUses.Name = "tbUses";
			this.tbUses.ReadOnly = true;
			this.tbUses.Size = new System.Drawing.Size(215, 20);
			this.tbUses.TabIndex = 13;
            this.tbUses.TabStop = false;
			this.tbUses.Text = "";
			// 
			// lUses
			// 
			this.lUses.AutoSize = true;
			this.lUses.Location = new System.Drawing.Point(60, 82);
			this.lUses.Name = "lUses";
			this.lUses.Size = new System.Drawing.Size(150, 16);
			this.lUses.TabIndex = 12;
			this.lUses.Text = "#spellUses";
			// 
			// tbTarget
			// 
			this.tbTarget.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.tbTarget.BackColor = System.Drawing.SystemColors.Window;
            this.tbTarget.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbTarget.Location = new System.Drawing.Point(220, 55);
			this.tbTarget.Name = "tbTarget";
			this.tbTarget.ReadOnly = true;
			this.tbTarget.Size = new System.Drawing.Size(215, 20);
			this.tbTarget.TabIndex = 11;
			this.tbTarget.Text = "";
            this.tbTarget.TabStop = false;
			// 
			// lTarget
			// 
			this.lTarget.AutoSize = true;
			this.lTarget.Location = new System.Drawing.Point(60, 57);
			this.lTarget.Name = "lTarget";
			this.lTarget.Size = new System.Drawing.Size(31, 16);
			this.lTarget.TabIndex = 10;
			this.lTarget.Text = "#spellTarget";
			// 
			// tbLocName
			// 
			this.tbLocName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.tbLocName.BackColor = System.Drawing.SystemColors.Window;
            this.tbLocName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbLocName.Location = new System.Drawing.Point(220, 30);
			this.tbLocName.Name = "tbLocName";
			this.tbLocName.ReadOnly = true;
			this.tbLocName.Size = new System.Drawing.Size(215, 20);
			this.tbLocName.TabIndex = 9;
			this.tbLocName.Text = "";
            this.tbLocName.TabStop = false;
			// 
			// tbName
			// 
			this.tbName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.tbName.BackColor = System.Drawing.SystemColors.Window;
            this.tbName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbName.Location = new System.Drawing.Point(220, 5);
			this.tbName.Name = "tbName";
			this.tbName.ReadOnly = true;
			this.tbName.Size = new System.Drawing.Size(215, 20);
			this.tbName.TabIndex = 8;
			this.tbName.Text = "";
            this.tbName.TabStop = false;
			// 
			// lLocName
			// 
			this.lLocName.AutoSize = true;
			this.lLocName.Location = new System.Drawing.Point(60, 32);
			this.lLocName.Name = "lLocName";
			this.lLocName.Size = new System.Drawing.Size(116, 16);
			this.lLocName.TabIndex = 7;
			this.lLocName.Text = "#spellLocName";
			// 
			// lName
			// 
			this.lName.AutoSize = true;
			this.lName.Location = new System.Drawing.Point(60, 7);
			this.lName.Name = "lName";
			this.lName.Size = new System.Drawing.Size(120, 16);
			this.lName.TabIndex = 6;
			this.lName.Text = "#spellName";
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
			this.gbDesc.Controls.Add(this.tbDesc);
			this.gbDesc.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbDesc.Location = new System.Drawing.Point(0, 110);
			this.gbDesc.Name = "gbDesc";
			this.gbDesc.Size = new System.Drawing.Size(442, 133);
			this.gbDesc.TabIndex = 7;
			this.gbDesc.TabStop = false;
			this.gbDesc.Text = "#spellInformation";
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
			this.tbDesc.Size = new System.Drawing.Size(436, 114);
			this.tbDesc.TabIndex = 0;
            this.tbDesc.TabStop = false;
			this.tbDesc.Text = "";
			// 
			// SpellInfoF
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.bClose;
			this.ClientSize = new System.Drawing.Size(442, 278);
			this.Controls.Add(this.gbDesc);
			this.Controls.Add(this.pName);
			this.Controls.Add(this.pButtons);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "SpellInfoF";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "#spellCaption";
			this.pButtons.ResumeLayout(false);
			this.pName.ResumeLayout(false);
			this.gbDesc.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows the spell with this name; false when there is no such spell.
		/// </summary>
		public static unsafe bool ShowSpell(string name, IWin32Window owner)
		{
			int idx = SpellList.Get.FindByName(name);
			// A negative index means no spell has this name, and no form is created.
			if (idx < 0)
				return false;
			SpellInfo* si = SpellList.Get.GetInfo(idx);
			// The using block disposes the form after ShowDialog returns, which a modal form does
			// not do by itself when it closes.
			using (SpellInfoF f = new SpellInfoF())
			{
				f.tbName.Text = name;
				f.tbLocName.Text = new string(Module1.GetCString(&si->locName));
				f.tbDesc.Text = new string(Module1.GetCString(&si->desc));
				f.tbUses.Text = si->uses.ToString();
				f.tbTarget.Text = new string(Module1.GetCString(&si->target));
				// A negative image index leaves the picture box empty.
				if (si->image >= 0)
					f.pbIcon.Image = SpellList.Get.GetBigImages().Images[si->image];
				f.ShowDialog(owner);
			}
			return true;
		}
	}
}

/*
 * A modal dialog for entering a name, set up and read back through a NameEditData object. Show
 * creates the form, and Init applies whichever optional caption, icon, title, starting value and
 * default checkbox were supplied. When a validator is present, it runs on every text change to
 * enable or disable OK, and again when OK is clicked. Only an accepted dialog copies the text and
 * checkbox state back into the data object.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Localization;

namespace MapEditor2
{
	public abstract class NameEditValidator
	{
		/// <summary>
		/// initValue is the value the data held when the dialog opened. A null return means the
		/// text is valid; any other string is treated as a message key and passed to LocalizeUI.
		/// </summary>
		public abstract string ValidateNameEdit(string initValue, string value);

		public NameEditValidator()
		{
		}
	}
	
	public class NameEditData
	{
		public string title;
		
		public string caption;
		
		public Image icon;
		
		public string value;
		
		public bool showDefaultCheck;
		
		public bool defaultSet;
		
		public NameEditValidator validator;
		
		public NameEditData()
		{
			this.title = null;
			this.caption = null;
			this.icon = null;
			this.value = null;
			this.showDefaultCheck = false;
			this.defaultSet = false;
			this.validator = null;
		}
	}

	public class NameEditF : Form
	{
		private Panel pButtons;

		private Panel pIcon;

		private Button bAccept;

		private Button bCancel;

		private Label lError;

		private CheckBox cbDefault;

		private Panel panel3;

		private PictureBox pbIcon;

		private TextBox tbValue;

		private Label lName;

		private Container components = null;

		private NameEditData data;

		public NameEditF()
		{
			InitializeComponent();
			EditorLocManager.Get.LocalizeForm(this, null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ResourceManager resourceManager = new ResourceManager(typeof(NameEditF));
			pButtons = new Panel();
			lError = new Label();
			bCancel = new Button();
			bAccept = new Button();
			pIcon = new Panel();
			pbIcon = new PictureBox();
			cbDefault = new CheckBox();
			panel3 = new Panel();
			tbValue = new TextBox();
			lName = new Label();
			pButtons.SuspendLayout();
			pIcon.SuspendLayout();
			panel3.SuspendLayout();
			SuspendLayout();
			pButtons.Controls.Add(lError);
			pButtons.Controls.Add(bCancel);
			pButtons.Controls.Add(bAccept);
			pButtons.Dock = DockStyle.Bottom;
			pButtons.Location = new Point(0, 63);
			pButtons.Name = "pButtons";
			pButtons.Size = new Size(362, 40);
			pButtons.TabIndex = 0;
			lError.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
			lError.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
			lError.ForeColor = Color.DarkRed;
			lError.Location = new Point(5, 5);
			lError.Name = "lError";
			lError.Size = new Size(190, 30);
			lError.TabIndex = 5;
			lError.TextAlign = ContentAlignment.MiddleLeft;
			bCancel.Anchor = AnchorStyles.Right;
			bCancel.DialogResult = DialogResult.Cancel;
			bCancel.FlatStyle = FlatStyle.Flat;
			bCancel.Location = new Point(280, 10);
			bCancel.Name = "bCancel";
			bCancel.TabIndex = 4;
			bCancel.Text = "#edCancel";
			bAccept.Anchor = AnchorStyles.Right;
			bAccept.DialogResult = DialogResult.OK;
			bAccept.FlatStyle = FlatStyle.Flat;
			bAccept.Location = new Point(200, 10);
			bAccept.Name = "bAccept";
			bAccept.TabIndex = 3;
			bAccept.Text = "#edOk";
			bAccept.Click += OnAccept;
			pIcon.Controls.Add(pbIcon);
			pIcon.Dock = DockStyle.Left;
			pIcon.Location = new Point(0, 0);
			pIcon.Name = "pIcon";
			pIcon.Size = new Size(60, 63);
			pIcon.TabIndex = 2;
			pIcon.Visible = false;
			pbIcon.BorderStyle = BorderStyle.FixedSingle;
			pbIcon.Location = new Point(5, 5);
			pbIcon.Name = "pbIcon";
			pbIcon.Size = new Size(48, 48);
			pbIcon.TabIndex = 0;
			pbIcon.TabStop = false;
			cbDefault.Dock = DockStyle.Bottom;
			cbDefault.Location = new Point(60, 39);
			cbDefault.Name = "cbDefault";
			cbDefault.Size = new Size(302, 24);
			cbDefault.TabIndex = 3;
			cbDefault.Text = "#nameNoAsk";
			cbDefault.Visible = false;
			panel3.Controls.Add(tbValue);
			panel3.Dock = DockStyle.Fill;
			panel3.Location = new Point(175, 0);
			panel3.Name = "panel3";
			panel3.Size = new Size(187, 39);
			panel3.TabIndex = 5;
			tbValue.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
			tbValue.BorderStyle = BorderStyle.FixedSingle;
			tbValue.Location = new Point(10, 9);
			tbValue.Name = "tbValue";
			tbValue.Size = new Size(170, 20);
			tbValue.TabIndex = 0;
			tbValue.Text = "";
			tbValue.TextChanged += OnValueTextChanged;
			lName.Dock = DockStyle.Left;
			lName.Location = new Point(60, 0);
			lName.Name = "lName";
			lName.Size = new Size(115, 39);
			lName.TabIndex = 4;
			lName.Text = "#nameNew";
			lName.TextAlign = ContentAlignment.MiddleLeft;
			AcceptButton = bAccept;
			AutoScaleBaseSize = new Size(5, 13);
			CancelButton = bCancel;
			ClientSize = new Size(362, 103);
			Controls.Add(panel3);
			Controls.Add(lName);
			Controls.Add(cbDefault);
			Controls.Add(pIcon);
			Controls.Add(pButtons);
			Icon = (Icon)resourceManager.GetObject("$this.Icon");
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new Size(320, 130);
			Name = "NameEditF";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "#nameCaption";
			pButtons.ResumeLayout(false);
			pIcon.ResumeLayout(false);
			panel3.ResumeLayout(false);
			ResumeLayout(false);
		}

		public static bool Show(Form parent, NameEditData data)
		{
			NameEditF nameEditF = new NameEditF();
			if (parent != null)
			{
				nameEditF.Owner = parent;
				parent.AddOwnedForm(nameEditF);
			}
			nameEditF.Init(data);
			// On cancel, data is left untouched.
			bool accepted = nameEditF.ShowDialog() == DialogResult.OK;
			if (accepted)
			{
				data.value = nameEditF.tbValue.Text;
				data.defaultSet = nameEditF.cbDefault.Checked;
			}
			if (parent != null)
			{
				parent.RemoveOwnedForm(nameEditF);
			}
			// ShowDialog does not dispose the form when it closes, so it is disposed here after
			// the results have been read.
			nameEditF.Dispose();
			return accepted;
		}

		private void Init(NameEditData data)
		{
			// data is stored first because setting tbValue.Text below raises TextChanged, and
			// OnValueTextChanged reads data.
			this.data = data;
			if (data.caption != null)
			{
				Text = Module1.LocalizeUI(data.caption);
			}
			if (data.icon != null)
			{
				pIcon.Visible = true;
				pbIcon.Image = data.icon;
			}
			if (data.title != null)
			{
				lName.Text = Module1.LocalizeUI(data.title);
			}
			if (data.value != null)
			{
				tbValue.Text = data.value;
			}
			// When the checkbox stays hidden it stays unchecked, so an accepted dialog writes
			// defaultSet back as false.
			if (data.showDefaultCheck)
			{
				cbDefault.Visible = true;
				cbDefault.Checked = data.defaultSet;
			}
		}

		private void OnAccept(object sender, EventArgs e)
		{
			if (data.validator != null)
			{
				string error = data.validator.ValidateNameEdit(data.value, tbValue.Text);
				if (error != null)
				{
					lError.Text = Module1.LocalizeUI(error);
					// Setting DialogResult to None stops the OK click from closing the dialog, so
					// the user can correct the text.
					DialogResult = DialogResult.None;
				}
			}
		}

		/// <summary>
		/// If the starting value is null, this handler does not run during setup, so OK starts
		/// enabled without having been validated.
		/// </summary>
		private void OnValueTextChanged(object sender, EventArgs e)
		{
			if (data.validator != null)
			{
				string error = data.validator.ValidateNameEdit(data.value, tbValue.Text);
				if (error != null)
				{
					lError.Text = Module1.LocalizeUI(error);
					bAccept.Enabled = false;
				}
				else
				{
					lError.Text = "";
					bAccept.Enabled = true;
				}
			}
			else
			{
				lError.Text = "";
				bAccept.Enabled = true;
			}
		}
	}
}

/*
 * Modal mission save/load dialog that lists mission XML files from a folder under the editor's
 * maps root and returns the path chosen. The constructor first allocates two native strings, then
 * builds the controls and switches captions and tooltips to save or load keys. Load mode makes the
 * name box read-only, so a name can only come from the list. SelectMission fills the list for the
 * checked type, shows the dialog and, on OK, combines missionsPath with the name. The name box and
 * the list keep each other in step, and two flags stop their change events from feeding back into
 * each other.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Drawing.Imaging;
using DataSection;
using Native;

namespace MapEditor2
{
	/// <summary>
	/// Здесь производим загрузку и сохранение миссий
	/// </summary>
	unsafe public partial class SaveLoadSimpleF : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton rbMultiplayer;
		private System.Windows.Forms.RadioButton rbSingle;
		private System.Windows.Forms.TextBox eName;
		private System.Windows.Forms.ListBox lbMissions;
		private System.Windows.Forms.Panel pIcon;
		private System.Windows.Forms.Button bOk;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Label lError;
		private System.Windows.Forms.ToolTip ttMain;
		private System.Windows.Forms.Panel pMissions;
		private System.Windows.Forms.GroupBox gbType;
		private System.Windows.Forms.GroupBox gbName;
		private System.Windows.Forms.GroupBox gbMissions;
		private System.Windows.Forms.Panel pIconAndButtons;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox imgPreview;

		/// <summary>
		/// Result of restoring the saved layout when the form loads.
		/// </summary>
		private bool isLoaded = false;
		/// <summary>
		/// These native strings belong to this form: CreateNativeStrings allocates them and Dispose
		/// destroys and frees them. missionsPath holds the folder the list was last filled from.
		/// </summary>
		private NativeString* campaignName;
		private NativeString* missionsPath;
		/// <summary>
		/// Re-entrancy guards, set while the name box and the list update each other or while the
		/// list is being refilled.
		/// </summary>
		private bool tryingToSelectMission = false;
		private bool changingMissionType = false;

		public SaveLoadSimpleF( bool save)
		{
			// The strings are created before InitializeComponent wires up the event handlers that
			// read missionsPath.
			CreateNativeStrings();
			InitializeComponent();

			if (save)
				InitSave();
			else
				InitLoad();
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
					// Each string is destroyed before its memory is freed. The field is then
					// cleared, so a second Dispose skips it.
					if (campaignName != null)
					{
						NativeModule.DestroyString(campaignName);
						NativeModule.Free(campaignName);
						campaignName = null;
					}
					if (missionsPath != null)
					{
						NativeModule.DestroyString(missionsPath);
						NativeModule.Free(missionsPath);
						missionsPath = null;
					}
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SaveLoadSimpleF));
			this.pMissions = new System.Windows.Forms.Panel();
			this.gbMissions = new System.Windows.Forms.GroupBox();
			this.lbMissions = new System.Windows.Forms.ListBox();
			this.gbName = new System.Windows.Forms.GroupBox();
			this.eName = new System.Windows.Forms.TextBox();
			this.gbType = new System.Windows.Forms.GroupBox();
			this.rbMultiplayer = new System.Windows.Forms.RadioButton();
			this.rbSingle = new System.Windows.Forms.RadioButton();
			this.pIconAndButtons = new System.Windows.Forms.Panel();
            this.lError = new System.Windows.Forms.Label();
			this.bOk = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.pIcon = new System.Windows.Forms.Panel();
			this.ttMain = new System.Windows.Forms.ToolTip(this.components);
            this.imgPreview = new System.Windows.Forms.PictureBox();
			this.pMissions.SuspendLayout();
			this.gbMissions.SuspendLayout();
			this.gbName.SuspendLayout();
			this.gbType.SuspendLayout();
			this.pIconAndButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pMissions
			// 
			this.pMissions.Controls.Add(this.gbMissions);
			this.pMissions.Controls.Add(this.gbName);
			this.pMissions.Controls.Add(this.gbType);
			this.pMissions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pMissions.Location = new System.Drawing.Point(0, 0);
			this.pMissions.Name = "pMissions";
			this.pMissions.Size = new System.Drawing.Size(200, 323);
			this.pMissions.TabIndex = 8;
			// 
			// gbMissions
			// 
			this.gbMissions.Controls.Add(this.lbMissions);
			this.gbMissions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbMissions.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.gbMissions.Location = new System.Drawing.Point(0, 108);
			this.gbMissions.Name = "gbMissions";
			this.gbMissions.Size = new System.Drawing.Size(200, 215);
			this.gbMissions.TabIndex = 8;
			this.gbMissions.TabStop = false;
			this.gbMissions.Text = "Список ранее созданных миссий";
			// 
			// lbMissions
			// 
			this.lbMissions.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbMissions.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbMissions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lbMissions.ItemHeight = 16;
			this.lbMissions.Location = new System.Drawing.Point(3, 16);
			this.lbMissions.Name = "lbMissions";
			this.lbMissions.Size = new System.Drawing.Size(194, 194);
			this.lbMissions.TabIndex = 0;
			this.lbMissions.SelectedIndexChanged += new System.EventHandler(this.lbMissions_SelectedIndexChanged);
			// 
			// gbName
			// 
			this.gbName.Controls.Add(this.eName);
			this.gbName.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbName.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.gbName.Location = new System.Drawing.Point(0, 68);
			this.gbName.Name = "gbName";
			this.gbName.Size = new System.Drawing.Size(200, 40);
			this.gbName.TabIndex = 7;
			this.gbName.TabStop = false;
			this.gbName.Text = "Название миссии";
			// 
			// eName
			// 
			this.eName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.eName.Dock = System.Windows.Forms.DockStyle.Top;
			this.eName.Location = new System.Drawing.Point(3, 16);
			this.eName.Name = "eName";
			this.eName.Size = new System.Drawing.Size(194, 20);
			this.eName.TabIndex = 0;
			this.eName.Text = "";
			this.ttMain.SetToolTip(this.eName, "Название сохраняемой/загружаемой миссии без пробелов");
			this.eName.TextChanged += new System.EventHandler(this.eName_TextChanged);
			this.eName.DoubleClick += new System.EventHandler(this.eName_DoubleClick);
			// 
			// gbType
			// 
			this.gbType.Controls.Add(this.rbMultiplayer);
			this.gbType.Controls.Add(this.rbSingle);
			this.gbType.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.gbType.Location = new System.Drawing.Point(0, 0);
			this.gbType.Name = "gbType";
			this.gbType.Size = new System.Drawing.Size(200, 68);
			this.gbType.TabIndex = 6;
			this.gbType.TabStop = false;
			this.gbType.Text = "Тип миссии";
			// 
			// rbMultiplayer
			// 
			this.rbMultiplayer.Dock = System.Windows.Forms.DockStyle.Top;
			this.rbMultiplayer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.rbMultiplayer.Image = ((System.Drawing.Image)(resources.GetObject("rbMultiplayer.Image")));
			this.rbMultiplayer.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.rbMultiplayer.Location = new System.Drawing.Point(3, 40);
			this.rbMultiplayer.Name = "rbMultiplayer";
			this.rbMultiplayer.Size = new System.Drawing.Size(194, 24);
			this.rbMultiplayer.TabIndex = 1;
			this.rbMultiplayer.Text = "Мультиплеер/хотсит";
			this.ttMain.SetToolTip(this.rbMultiplayer, "Миссия предназначена для игры по сети или хотсита");
			this.rbMultiplayer.CheckedChanged += new System.EventHandler(this.rbMultiplayer_CheckedChanged);
			// 
			// rbSingle
			// 
			this.rbSingle.Checked = true;
			this.rbSingle.Dock = System.Windows.Forms.DockStyle.Top;
			this.rbSingle.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.rbSingle.Image = ((System.Drawing.Image)(resources.GetObject("rbSingle.Image")));
			this.rbSingle.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.rbSingle.Location = new System.Drawing.Point(3, 16);
			this.rbSingle.Name = "rbSingle";
			this.rbSingle.Size = new System.Drawing.Size(194, 24);
			this.rbSingle.TabIndex = 0;
			this.rbSingle.TabStop = true;
			this.rbSingle.Text = "Одиночная миссия";
			this.ttMain.SetToolTip(this.rbSingle, "Миссия предназначена для одиночной игры");
			// 
			// pIconAndButtons
			// 
			this.pIconAndButtons.Controls.Add(this.lError);
			this.pIconAndButtons.Controls.Add(this.bOk);
			this.pIconAndButtons.Controls.Add(this.bCancel);
			this.pIconAndButtons.Controls.Add(this.pIcon);
			this.pIconAndButtons.Dock = System.Windows.Forms.DockStyle.Right;
			this.pIconAndButtons.Location = new System.Drawing.Point(200, 0);
			this.pIconAndButtons.Name = "pIconAndButtons";
			this.pIconAndButtons.Size = new System.Drawing.Size(352, 323);
			this.pIconAndButtons.TabIndex = 9;
			// 
			// lError
			// 
			this.lError.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lError.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.lError.Location = new System.Drawing.Point(0, 283);
			this.lError.Name = "lError";
			this.lError.Size = new System.Drawing.Size(352, 40);
			this.lError.TabIndex = 8;
			this.lError.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// bOk
			// 
			this.bOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bOk.Location = new System.Drawing.Point(272, 8);
			this.bOk.Name = "bOk";
			this.bOk.TabIndex = 7;
			this.bOk.Text = "#edOk";
			this.ttMain.SetToolTip(this.bOk, "Загрузить/сохранить миссию");
			this.bOk.Click += new System.EventHandler(this.OnAccept);
			// 
			// bCancel
			// 
			this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bCancel.Location = new System.Drawing.Point(272, 40);
			this.bCancel.Name = "bCancel";
			this.bCancel.TabIndex = 6;
			this.bCancel.Text = "#edCancel";
			this.ttMain.SetToolTip(this.bCancel, "Отменить загрузку/сохранение");
			// 
			// pIcon
			// 
			this.pIcon.Controls.Add(this.imgPreview);
			this.pIcon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pIcon.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pIcon.Location = new System.Drawing.Point(8, 8);
			this.pIcon.Name = "pIcon";
			this.pIcon.Size = new System.Drawing.Size(256, 256);
			this.pIcon.TabIndex = 5;
			this.ttMain.SetToolTip(this.pIcon, "Иконка выбранной миссии");
            this.imgPreview.Location = new System.Drawing.Point(0, 0);
			this.imgPreview.Name = "imgPreview";
			this.imgPreview.Size = new System.Drawing.Size(256, 256);
			this.imgPreview.TabIndex = 0;
			this.imgPreview.TabStop = false;
            this.imgPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			// 
			// SaveLoadSimpleF
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(552, 323);
			this.Controls.Add(this.pMissions);
			this.Controls.Add(this.pIconAndButtons);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(560, 350);
			this.Name = "SaveLoadSimpleF";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "SaveLoadSimpleF";
			this.TopMost = true;
			this.pMissions.ResumeLayout(false);
			this.gbMissions.ResumeLayout(false);
			this.gbName.ResumeLayout(false);
			this.gbType.ResumeLayout(false);
			this.pIconAndButtons.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		//инициализация
		private void CreateNativeStrings()
		{
			tryingToSelectMission=false;
			changingMissionType=false;
			isLoaded=false;

			// Raw memory is allocated first, then the string is constructed in it. If construction
			// throws, campaignDone stays false and the finally block frees the memory. A null
			// allocation leaves the field null.
			NativeString* campaignMemory = (NativeString*)NativeModule.Allocate((uint)sizeof(NativeString));
			NativeString* createdCampaign = null;
			bool campaignDone = false;
			try
			{
				if (campaignMemory != null)
					createdCampaign = NativeModule.ConstructString(campaignMemory);
				campaignDone = true;
			}
			finally
			{
				if (!campaignDone)
					NativeModule.Free(campaignMemory);
			}
			campaignName = createdCampaign;

			// Same allocate-then-construct pattern as for campaignName.
			NativeString* pathMemory = (NativeString*)NativeModule.Allocate((uint)sizeof(NativeString));
			NativeString* createdPath = null;
			bool pathDone = false;
			try
			{
				if (pathMemory != null)
					createdPath = NativeModule.ConstructString(pathMemory);
				pathDone = true;
			}
			finally
			{
				if (!pathDone)
					NativeModule.Free(pathMemory);
			}
			missionsPath = createdPath;
			// Layout restore is hooked to Load, so it runs when the form is first shown.
			this.Load += new System.EventHandler(this.OnLoad);
		}

		//режим записи
		private void InitSave()
		{
            this.Text = "#saveCaption";
            gbMissions.Text = "#saveMissions";
            gbName.Text = "#saveName";
            ttMain.SetToolTip(eName, "#saveNameTooltip");
            gbType.Text = "#saveMissionType";
            rbMultiplayer.Text = "#slMultiplayer";
            ttMain.SetToolTip(rbMultiplayer, "#slMultiplayerTooltip");
            rbSingle.Text = "#slSingle";
            ttMain.SetToolTip(rbSingle, "#slSingleTooltip");
            bOk.Text = "#saveAccept";
            ttMain.SetToolTip(bOk, "#saveAcceptTooltip");
            ttMain.SetToolTip(bCancel, "#saveCancelTooltip");
            ttMain.SetToolTip(this.pIcon, "#slIcon");
            // Localization runs after the keys above are assigned, so each #key set here is
            // translated.
            Localization.EditorLocManager.Get.LocalizeForm(this, ttMain);
		}

		//режим чтения
		private void InitLoad()
		{
            this.Text = "#loadCaption";
            gbMissions.Text = "#loadMissions";
            gbName.Text = "#loadName";
            ttMain.SetToolTip(eName, "#loadNameTooltip");
            gbType.Text = "#loadMissionType";
            rbMultiplayer.Text = "#slMultiplayer";
            ttMain.SetToolTip(rbMultiplayer, "#slMultiplayerTooltip");
            rbSingle.Text = "#slSingle";
            ttMain.SetToolTip(rbSingle, "#slSingleTooltip");
            bOk.Text = "#loadAccept";
            ttMain.SetToolTip(bOk, "#loadAcceptTooltip");
            ttMain.SetToolTip(bCancel, "#loadCancelTooltip");
            ttMain.SetToolTip(this.pIcon, "#slIcon");
            // In load mode the name can only come from picking a list entry.
            eName.ReadOnly = true;
            Localization.EditorLocManager.Get.LocalizeForm(this, ttMain);
		}

		//принять
		private void OnAccept(object sender, System.EventArgs e)
		{
			if (eName.Text.Length==0)
			{
                // bOk carries DialogResult.OK, which is applied before Click runs. Resetting it to
                // None keeps the dialog open so a name can be entered.
                this.DialogResult = DialogResult.None;
                lError.Text = Localization.EditorLocManager.Get.LocalizeEditorUI("#slEmptyName");
			}
			else
			{
                this.DialogResult = DialogResult.OK;
				// The layout is saved only on a successful accept.
				MapEditor.Get.UserCfg.SaveForm(this);
			}
		}

		//выбор типа миссии
		private void rbMultiplayer_CheckedChanged(object sender, System.EventArgs e)
		{
			// This handler is attached only to rbMultiplayer. Checking either radio button changes
			// rbMultiplayer's state, so it runs for both choices. Type 2 applies only when neither
			// button is checked.
			int type = 2; //все типы
			if (rbSingle.Checked) //одиночная
				type = 0;
			else if (rbMultiplayer.Checked) //мультиплеер
				type = 1;
			FillMissions(type);
		}

		//чтобы ввести название руками, нужно дважды кликнуть в поле
		private void eName_DoubleClick(object sender, System.EventArgs e)
		{
			// Clears the box only when it is editable, that is, in save mode.
			if (!eName.ReadOnly)
				eName.Text = "";
		}

		//загрузка формы
		private void OnLoad(object sender, System.EventArgs e)
		{
			this.isLoaded = MapEditor.Get.UserCfg.LoadForm(this);
		}
	}

	// The other half of SaveLoadSimpleF: the mission list of the missions folder.
	unsafe public partial class SaveLoadSimpleF
	{
		// Missions live in <maps folder>Single and <maps folder>Multi (map files).
		private static string MissionsFolder(int type)
		{
			// The root is the native string stored 56 bytes into the editor config. Type 2 returns
			// the root itself, which FillMissions searches recursively.
			string root = new string(Module1.GetCString((NativeString*)((byte*)Module1.GetEditorConfig() + 56)));
			return type == 2 ? root : System.IO.Path.Combine(root, type == 0 ? "Single" : "Multi");
		}

		/// <summary>
		/// Fills the list with the missions of a type (0 single, 1 multiplayer, 2 all).
		/// </summary>
		private void FillMissions(int type)
		{
			// While this is set, lbMissions_SelectedIndexChanged does not copy a selection into
			// the name box, so clearing and refilling the list keeps the typed name.
			changingMissionType = true;
			// missionsPath follows the shown type, so the preview and SelectMission use the folder
			// just listed.
			Module1.AssignString(missionsPath, MissionsFolder(type));
			lbMissions.Items.Clear();
			string folder = MissionsFolder(type);
			// A missing folder leaves the list empty. Type 2 also searches subfolders, so
			// Single/a.xml and Multi/b.xml both appear, as a and b.
			if (System.IO.Directory.Exists(folder))
				foreach (string file in System.IO.Directory.GetFiles(folder, "*.xml", type == 2 ? System.IO.SearchOption.AllDirectories : System.IO.SearchOption.TopDirectoryOnly))
					lbMissions.Items.Add(System.IO.Path.GetFileNameWithoutExtension(file));
			changingMissionType = false;
			// Re-selects the typed name in the new list and clears the error text.
			eName_TextChanged(null, null);
		}

		// Typing a name selects the mission of that name, if there is one.
		private void eName_TextChanged(object sender, System.EventArgs e)
		{
			// Returns early when the list is writing the name, so the two handlers do not call
			// each other endlessly.
			if (tryingToSelectMission)
				return;
			tryingToSelectMission = true;
			// IndexOf gives -1 when no entry matches exactly, and that clears the selection.
			lbMissions.SelectedIndex = lbMissions.Items.IndexOf(eName.Text);
			tryingToSelectMission = false;
			// Editing the name clears an earlier empty-name error.
			lError.Text = "";
		}

		// Picking a mission takes its name and shows its picture (<name>.png/.bmp beside it).
		private void lbMissions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string name = lbMissions.SelectedIndex >= 0 ? (string)lbMissions.SelectedItem : null;
			// The old preview is cleared first, so an entry without a picture shows none.
			imgPreview.Image = null;
			if (name == null)
				return;
			// The picked name is copied into the box only for a direct pick, not during a refill
			// or a selection made from typed text.
			if (!tryingToSelectMission && !changingMissionType)
			{
				tryingToSelectMission = true;
				eName.Text = name;
				tryingToSelectMission = false;
			}
			// .png is tried before .bmp, and the first file that exists is shown.
			foreach (string ext in new string[] { ".png", ".bmp" })
			{
				string picture = System.IO.Path.Combine(new string(Module1.GetCString(missionsPath)), name + ext);
				if (System.IO.File.Exists(picture))
				{
					imgPreview.Image = Image.FromFile(picture);
					imgPreview.SizeMode = PictureBoxSizeMode.Zoom;
					break;
				}
			}
		}

		/// <summary>
		/// Save or load dialog of the missions folder: the path of the mission file chosen, or
		/// null when cancelled.
		/// </summary>
		public static string SelectMission(Form owner, bool save, string name)
		{
			using (SaveLoadSimpleF f = new SaveLoadSimpleF(save))
			{
				// A null name becomes an empty box.
				f.eName.Text = name ?? "";
				// rbSingle starts checked, so the list opens on single missions.
				f.FillMissions(f.rbSingle.Checked ? 0 : 1);
				if (f.ShowDialog(owner) != DialogResult.OK)
					return null;
				string folder = new string(Module1.GetCString(f.missionsPath));
				// Creates the folder if it is missing so a save can write there; if the folder
				// already exists this does nothing.
				System.IO.Directory.CreateDirectory(folder);
				// For the name m1 with the single type, this yields <root>/Single/m1.xml.
				return System.IO.Path.Combine(folder, f.eName.Text + ".xml");
			}
		}
	}
}

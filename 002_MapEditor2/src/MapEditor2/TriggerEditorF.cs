/*
 * A Windows Forms window for editing map tasks and quests. It has a task tree on the left, a task
 * and quest property area on the right, a mission type and medal timer strip along the top, and
 * menus that switch to the other editor windows. The constructor builds and localizes the
 * controls, and the Load handler adds two StrView controls into placeholder panels. Selecting in
 * the task tree keeps a single top-level branch open. Closing the window only hides it, so the
 * same instance and its state can be shown again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DotNetLib;
using WControls;
using MapEditor2;

namespace MapEditor2
{
	/// <summary>
	/// Editor window for map tasks and quests.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Form")]
	internal class TriggerEditorF : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ImageList imgData;
		public System.Windows.Forms.Button btItemDown;
		public System.Windows.Forms.Button btItemUp;
		public System.Windows.Forms.Button btPropEdit;
		public System.Windows.Forms.Button btPropRemove;
		public System.Windows.Forms.Button btPropAdd;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ContextMenu ctxTaskInfo;
		private System.Windows.Forms.MainMenu mnMain;
		private System.Windows.Forms.MenuItem menuItem1;
		public System.Windows.Forms.MenuItem mFileSave;
		private System.Windows.Forms.MenuItem menuItem3;
		public System.Windows.Forms.MenuItem mFileClose;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem16;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.ToolTip ttMain;
		public System.Windows.Forms.ToolBarButton tbbSave;
		public System.Windows.Forms.ToolBar tools;
		private System.Windows.Forms.ImageList imgTaskList;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.GroupBox groupBox2;
		public System.Windows.Forms.Button btTaskRemove;
		public System.Windows.Forms.Button btTaskAdd;
		private System.Windows.Forms.Panel pTaskProperty;
		public System.Windows.Forms.TreeView tvTasks;
		public System.Windows.Forms.Button btApplyTaskName;
		public System.Windows.Forms.GroupBox grpTaskProperties;
		public System.Windows.Forms.TextBox txtComment;
		/// <summary>
		/// Null until TriggerEditorF_Load runs, because it is created there rather than in
		/// InitializeComponent. The same holds for qObjectStrView.
		/// </summary>
		public DotNetLib.StrView taskStrView;
		public System.Windows.Forms.GroupBox grpQuest;
		public System.Windows.Forms.TextBox edTaskName;
		public System.Windows.Forms.GroupBox grpTaskItems;
		public System.Windows.Forms.TreeView tvTaskInfo;
		public System.Windows.Forms.GroupBox grpAllProperties;
		public DotNetLib.StrView qObjectStrView;
		public System.Windows.Forms.Button btGroupAdd;
		public System.Windows.Forms.ImageList imgTaskParams;
		public System.Windows.Forms.Panel pParamControls;
		public System.Windows.Forms.Label lbDisabled;
		private System.Windows.Forms.Panel pQuestObjectControl;
		private System.Windows.Forms.Panel pTaskProps;
		public System.Windows.Forms.ListBox lstQuests;
		private System.Windows.Forms.MenuItem menuItem9;
		public System.Windows.Forms.MenuItem mmXGMLExport;
		public System.Windows.Forms.CheckBox cbQuestTurns;
		public System.Windows.Forms.NumericUpDown edQuestTurns;
		private System.Windows.Forms.GroupBox groupBox1;
		public System.Windows.Forms.Label lbBronze;
		public System.Windows.Forms.Label lbSilver;
		public System.Windows.Forms.Label lbGold;
		private System.Windows.Forms.Panel panel1;
		public System.Windows.Forms.Label lbMissionType;
		public System.Windows.Forms.Button btMissionTypeChange;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.MenuItem menuItem10;
		public System.Windows.Forms.Button btTaskCopy;
		public System.Windows.Forms.Button btTaskCut;
		public System.Windows.Forms.Button btTaskPaste;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mnLocReload;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public TriggerEditorF()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Runs after InitializeComponent, because localization needs every control to exist
			// before it can reach them.
			Localization.EditorLocManager.Get.LocalizeForm(this, null);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The image lists and the tooltip were created with this.components, so disposing the
			// container releases them too.
			if( disposing )
			{
				if(components != null)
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TriggerEditorF));
			this.imgData = new System.Windows.Forms.ImageList(this.components);
			this.grpAllProperties = new System.Windows.Forms.GroupBox();
			this.grpTaskItems = new System.Windows.Forms.GroupBox();
			this.tvTaskInfo = new System.Windows.Forms.TreeView();
			this.ctxTaskInfo = new System.Windows.Forms.ContextMenu();
			this.imgTaskParams = new System.Windows.Forms.ImageList(this.components);
			this.grpQuest = new System.Windows.Forms.GroupBox();
			this.edQuestTurns = new System.Windows.Forms.NumericUpDown();
			this.cbQuestTurns = new System.Windows.Forms.CheckBox();
			this.pQuestObjectControl = new System.Windows.Forms.Panel();
			this.lstQuests = new System.Windows.Forms.ListBox();
			this.pParamControls = new System.Windows.Forms.Panel();
			this.btItemDown = new System.Windows.Forms.Button();
			this.btItemUp = new System.Windows.Forms.Button();
			this.btPropEdit = new System.Windows.Forms.Button();
			this.btPropRemove = new System.Windows.Forms.Button();
			this.btPropAdd = new System.Windows.Forms.Button();
			this.grpTaskProperties = new System.Windows.Forms.GroupBox();
			this.pTaskProps = new System.Windows.Forms.Panel();
			this.txtComment = new System.Windows.Forms.TextBox();
			this.pTaskProperty = new System.Windows.Forms.Panel();
			this.lbDisabled = new System.Windows.Forms.Label();
			this.btApplyTaskName = new System.Windows.Forms.Button();
			this.edTaskName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.mnMain = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mFileSave = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.mmXGMLExport = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mFileClose = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mnLocReload = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem16 = new System.Windows.Forms.MenuItem();
			this.menuItem17 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.ttMain = new System.Windows.Forms.ToolTip(this.components);
			this.btTaskRemove = new System.Windows.Forms.Button();
			this.btTaskAdd = new System.Windows.Forms.Button();
			this.btGroupAdd = new System.Windows.Forms.Button();
			this.lbMissionType = new System.Windows.Forms.Label();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lbBronze = new System.Windows.Forms.Label();
			this.lbSilver = new System.Windows.Forms.Label();
			this.lbGold = new System.Windows.Forms.Label();
			this.btTaskCopy = new System.Windows.Forms.Button();
			this.btTaskCut = new System.Windows.Forms.Button();
			this.btTaskPaste = new System.Windows.Forms.Button();
			this.tbbSave = new System.Windows.Forms.ToolBarButton();
			this.tools = new System.Windows.Forms.ToolBar();
			this.imgTaskList = new System.Windows.Forms.ImageList(this.components);
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.tvTasks = new System.Windows.Forms.TreeView();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btMissionTypeChange = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.grpAllProperties.SuspendLayout();
			this.grpTaskItems.SuspendLayout();
			this.grpQuest.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edQuestTurns)).BeginInit();
			this.pParamControls.SuspendLayout();
			this.grpTaskProperties.SuspendLayout();
			this.pTaskProperty.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// imgData
			// 
			this.imgData.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imgData.ImageSize = new System.Drawing.Size(16, 16);
			this.imgData.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgData.ImageStream")));
			this.imgData.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// grpAllProperties
			// 
			this.grpAllProperties.Controls.Add(this.grpTaskItems);
			this.grpAllProperties.Controls.Add(this.grpQuest);
			this.grpAllProperties.Controls.Add(this.pParamControls);
			this.grpAllProperties.Controls.Add(this.grpTaskProperties);
			this.grpAllProperties.Controls.Add(this.pTaskProperty);
			this.grpAllProperties.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grpAllProperties.Location = new System.Drawing.Point(303, 83);
			this.grpAllProperties.Name = "grpAllProperties";
			this.grpAllProperties.Size = new System.Drawing.Size(534, 575);
			this.grpAllProperties.TabIndex = 8;
			this.grpAllProperties.TabStop = false;
			this.grpAllProperties.Text = "#trESelectObj";
			// 
			// grpTaskItems
			// 
			this.grpTaskItems.Controls.Add(this.tvTaskInfo);
			this.grpTaskItems.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grpTaskItems.Location = new System.Drawing.Point(3, 360);
			this.grpTaskItems.Name = "grpTaskItems";
			this.grpTaskItems.Size = new System.Drawing.Size(528, 172);
			this.grpTaskItems.TabIndex = 13;
			this.grpTaskItems.TabStop = false;
			this.grpTaskItems.Text = "#trEDevelopAndMovement";
			// 
			// tvTaskInfo
			// 
			this.tvTaskInfo.ContextMenu = this.ctxTaskInfo;
			this.tvTaskInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tvTaskInfo.HideSelection = false;
			this.tvTaskInfo.ImageList = this.imgTaskParams;
			this.tvTaskInfo.Location = new System.Drawing.Point(3, 16);
			this.tvTaskInfo.Name = "tvTaskInfo";
			this.tvTaskInfo.ShowLines = false;
			this.tvTaskInfo.ShowRootLines = false;
			this.tvTaskInfo.Size = new System.Drawing.Size(522, 153);
			this.tvTaskInfo.TabIndex = 1;
			// 
			// imgTaskParams
			// 
			this.imgTaskParams.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imgTaskParams.ImageSize = new System.Drawing.Size(16, 16);
			this.imgTaskParams.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgTaskParams.ImageStream")));
			this.imgTaskParams.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// grpQuest
			// 
			this.grpQuest.Controls.Add(this.edQuestTurns);
			this.grpQuest.Controls.Add(this.cbQuestTurns);
			this.grpQuest.Controls.Add(this.pQuestObjectControl);
			this.grpQuest.Controls.Add(this.lstQuests);
			this.grpQuest.Dock = System.Windows.Forms.DockStyle.Top;
			this.grpQuest.Location = new System.Drawing.Point(3, 230);
			this.grpQuest.Name = "grpQuest";
			this.grpQuest.Size = new System.Drawing.Size(528, 130);
			this.grpQuest.TabIndex = 12;
			this.grpQuest.TabStop = false;
			this.grpQuest.Text = "#trEPropertyQuest";
			// 
			// edQuestTurns
			// 
			this.edQuestTurns.Location = new System.Drawing.Point(275, 100);
			this.edQuestTurns.Name = "edQuestTurns";
			this.edQuestTurns.TabIndex = 31;
			// 
			// cbQuestTurns
			// 
			this.cbQuestTurns.Location = new System.Drawing.Point(10, 100);
			this.cbQuestTurns.Name = "cbQuestTurns";
			this.cbQuestTurns.Size = new System.Drawing.Size(280, 24);
			this.cbQuestTurns.TabIndex = 30;
			this.cbQuestTurns.Text = "#trEShowTimeExecute";
			// 
			// pQuestObjectControl
			// 
			this.pQuestObjectControl.Location = new System.Drawing.Point(270, 20);
			this.pQuestObjectControl.Name = "pQuestObjectControl";
			this.pQuestObjectControl.Size = new System.Drawing.Size(140, 65);
			this.pQuestObjectControl.TabIndex = 27;
			// 
			// lstQuests
			// 
			this.lstQuests.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lstQuests.Location = new System.Drawing.Point(10, 20);
			this.lstQuests.Name = "lstQuests";
			this.lstQuests.Size = new System.Drawing.Size(255, 80);
			this.lstQuests.TabIndex = 29;
			// 
			// pParamControls
			// 
			this.pParamControls.Controls.Add(this.btItemDown);
			this.pParamControls.Controls.Add(this.btItemUp);
			this.pParamControls.Controls.Add(this.btPropEdit);
			this.pParamControls.Controls.Add(this.btPropRemove);
			this.pParamControls.Controls.Add(this.btPropAdd);
			this.pParamControls.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pParamControls.Location = new System.Drawing.Point(3, 532);
			this.pParamControls.Name = "pParamControls";
			this.pParamControls.Size = new System.Drawing.Size(528, 40);
			this.pParamControls.TabIndex = 8;
			// 
			// btItemDown
			// 
			this.btItemDown.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btItemDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btItemDown.Image = ((System.Drawing.Image)(resources.GetObject("btItemDown.Image")));
			this.btItemDown.Location = new System.Drawing.Point(455, 5);
			this.btItemDown.Name = "btItemDown";
			this.btItemDown.Size = new System.Drawing.Size(32, 32);
			this.btItemDown.TabIndex = 10;
			this.ttMain.SetToolTip(this.btItemDown, Module1.LocalizeUI("#trEExecuteLater"));
			// 
			// btItemUp
			// 
			this.btItemUp.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btItemUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btItemUp.Image = ((System.Drawing.Image)(resources.GetObject("btItemUp.Image")));
			this.btItemUp.Location = new System.Drawing.Point(420, 5);
			this.btItemUp.Name = "btItemUp";
			this.btItemUp.Size = new System.Drawing.Size(32, 32);
			this.btItemUp.TabIndex = 9;
			this.ttMain.SetToolTip(this.btItemUp, Module1.LocalizeUI("#trEExecuteBefore"));
			// 
			// btPropEdit
			// 
			this.btPropEdit.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btPropEdit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btPropEdit.Image = ((System.Drawing.Image)(resources.GetObject("btPropEdit.Image")));
			this.btPropEdit.Location = new System.Drawing.Point(385, 5);
			this.btPropEdit.Name = "btPropEdit";
			this.btPropEdit.Size = new System.Drawing.Size(32, 32);
			this.btPropEdit.TabIndex = 8;
			this.ttMain.SetToolTip(this.btPropEdit, Module1.LocalizeUI("#trEPropertysChange"));
			// 
			// btPropRemove
			// 
			this.btPropRemove.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btPropRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btPropRemove.Image = ((System.Drawing.Image)(resources.GetObject("btPropRemove.Image")));
			this.btPropRemove.Location = new System.Drawing.Point(490, 5);
			this.btPropRemove.Name = "btPropRemove";
			this.btPropRemove.Size = new System.Drawing.Size(32, 32);
			this.btPropRemove.TabIndex = 7;
			this.ttMain.SetToolTip(this.btPropRemove, Module1.LocalizeUI("#edDelete"));
			// 
			// btPropAdd
			// 
			this.btPropAdd.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btPropAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btPropAdd.Image = ((System.Drawing.Image)(resources.GetObject("btPropAdd.Image")));
			this.btPropAdd.Location = new System.Drawing.Point(350, 5);
			this.btPropAdd.Name = "btPropAdd";
			this.btPropAdd.Size = new System.Drawing.Size(32, 32);
			this.btPropAdd.TabIndex = 6;
			this.ttMain.SetToolTip(this.btPropAdd, Module1.LocalizeUI("#edAdd"));
			// 
			// grpTaskProperties
			// 
			this.grpTaskProperties.Controls.Add(this.pTaskProps);
			this.grpTaskProperties.Controls.Add(this.txtComment);
			this.grpTaskProperties.Dock = System.Windows.Forms.DockStyle.Top;
			this.grpTaskProperties.Location = new System.Drawing.Point(3, 40);
			this.grpTaskProperties.Name = "grpTaskProperties";
			this.grpTaskProperties.Size = new System.Drawing.Size(528, 190);
			this.grpTaskProperties.TabIndex = 11;
			this.grpTaskProperties.TabStop = false;
			this.grpTaskProperties.Text = "#trEPropertysTask";
			// 
			// pTaskProps
			// 
			this.pTaskProps.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.pTaskProps.Location = new System.Drawing.Point(9, 85);
			this.pTaskProps.Name = "pTaskProps";
			this.pTaskProps.Size = new System.Drawing.Size(510, 95);
			this.pTaskProps.TabIndex = 27;
			// 
			// txtComment
			// 
			this.txtComment.AcceptsReturn = true;
			this.txtComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtComment.AutoSize = false;
			this.txtComment.Location = new System.Drawing.Point(5, 20);
			this.txtComment.Multiline = true;
			this.txtComment.Name = "txtComment";
			this.txtComment.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtComment.Size = new System.Drawing.Size(518, 55);
			this.txtComment.TabIndex = 19;
			this.txtComment.Text = "txtComment";
			// 
			// pTaskProperty
			// 
			this.pTaskProperty.Controls.Add(this.lbDisabled);
			this.pTaskProperty.Controls.Add(this.btApplyTaskName);
			this.pTaskProperty.Controls.Add(this.edTaskName);
			this.pTaskProperty.Controls.Add(this.label2);
			this.pTaskProperty.Dock = System.Windows.Forms.DockStyle.Top;
			this.pTaskProperty.Location = new System.Drawing.Point(3, 16);
			this.pTaskProperty.Name = "pTaskProperty";
			this.pTaskProperty.Size = new System.Drawing.Size(528, 24);
			this.pTaskProperty.TabIndex = 9;
			// 
			// lbDisabled
			// 
			this.lbDisabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lbDisabled.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lbDisabled.ForeColor = System.Drawing.Color.Red;
			this.lbDisabled.Location = new System.Drawing.Point(367, 0);
			this.lbDisabled.Name = "lbDisabled";
			this.lbDisabled.Size = new System.Drawing.Size(160, 23);
			this.lbDisabled.TabIndex = 20;
			this.lbDisabled.Text = "#trEToFail";
			this.lbDisabled.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btApplyTaskName
			// 
			this.btApplyTaskName.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btApplyTaskName.Image = ((System.Drawing.Image)(resources.GetObject("btApplyTaskName.Image")));
			this.btApplyTaskName.Location = new System.Drawing.Point(225, 0);
			this.btApplyTaskName.Name = "btApplyTaskName";
			this.btApplyTaskName.Size = new System.Drawing.Size(30, 20);
			this.btApplyTaskName.TabIndex = 19;
			this.ttMain.SetToolTip(this.btApplyTaskName, Module1.LocalizeUI("#edAdd"));
			// 
			// edTaskName
			// 
			this.edTaskName.Location = new System.Drawing.Point(45, 0);
			this.edTaskName.Name = "edTaskName";
			this.edTaskName.Size = new System.Drawing.Size(180, 20);
			this.edTaskName.TabIndex = 13;
			this.edTaskName.Text = "edTaskName";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(5, 5);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 20);
			this.label2.TabIndex = 11;
			this.label2.Text = "#trEName";
			// 
			// mnMain
			// 
			this.mnMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.menuItem1,
																				   this.menuItem2,
																				   this.menuItem5});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mFileSave,
																					  this.menuItem9,
																					  this.mmXGMLExport,
																					  this.menuItem3,
																					  this.mFileClose});
			this.menuItem1.Text = "#menuFile";
			// 
			// mFileSave
			// 
			this.mFileSave.Index = 0;
			this.mFileSave.Text = "#menuSave";
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 1;
			this.menuItem9.Text = "-";
			// 
			// mmXGMLExport
			// 
			this.mmXGMLExport.Index = 2;
			this.mmXGMLExport.Text = "#trEExportXGML";
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 3;
			this.menuItem3.Text = "-";
			// 
			// mFileClose
			// 
			this.mFileClose.Index = 4;
			this.mFileClose.Text = "#menuClose";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.mnLocReload});
			this.menuItem2.Text = "#menuLocalization";
			// 
			// mnLocReload
			// 
			this.mnLocReload.Index = 0;
			this.mnLocReload.Text = "#menuReload";
			this.mnLocReload.Click += new System.EventHandler(this.mnLocReload_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItem16,
																					   this.menuItem17,
																					   this.menuItem10});
			this.menuItem5.Text = "#trEModule";
			// 
			// menuItem16
			// 
			this.menuItem16.Index = 0;
			this.menuItem16.Shortcut = System.Windows.Forms.Shortcut.F5;
			this.menuItem16.Text = "#menuMapEditor";
			this.menuItem16.Click += new System.EventHandler(this.OnMainFrameShow);
			// 
			// menuItem17
			// 
			this.menuItem17.Checked = true;
			this.menuItem17.Index = 1;
			this.menuItem17.Shortcut = System.Windows.Forms.Shortcut.F6;
			this.menuItem17.Text = "#menuTriggerEditor";
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 2;
			this.menuItem10.Shortcut = System.Windows.Forms.Shortcut.F7;
			this.menuItem10.Text = "#menuDialogEditor";
			this.menuItem10.Click += new System.EventHandler(this.OnDialogsShow);
			// 
			// ttMain
			// 
			this.ttMain.ShowAlways = true;
			// 
			// btTaskRemove
			// 
			this.btTaskRemove.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btTaskRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btTaskRemove.Image = ((System.Drawing.Image)(resources.GetObject("btTaskRemove.Image")));
			this.btTaskRemove.Location = new System.Drawing.Point(260, 535);
			this.btTaskRemove.Name = "btTaskRemove";
			this.btTaskRemove.Size = new System.Drawing.Size(32, 32);
			this.btTaskRemove.TabIndex = 2;
			this.ttMain.SetToolTip(this.btTaskRemove, Module1.LocalizeUI("#trEDelCurrElement"));
			// 
			// btTaskAdd
			// 
			this.btTaskAdd.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btTaskAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btTaskAdd.Image = ((System.Drawing.Image)(resources.GetObject("btTaskAdd.Image")));
			this.btTaskAdd.Location = new System.Drawing.Point(225, 535);
			this.btTaskAdd.Name = "btTaskAdd";
			this.btTaskAdd.Size = new System.Drawing.Size(32, 32);
			this.btTaskAdd.TabIndex = 1;
			this.ttMain.SetToolTip(this.btTaskAdd, Module1.LocalizeUI("#trEAddTask"));
			// 
			// btGroupAdd
			// 
			this.btGroupAdd.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btGroupAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btGroupAdd.Image = ((System.Drawing.Image)(resources.GetObject("btGroupAdd.Image")));
			this.btGroupAdd.Location = new System.Drawing.Point(190, 535);
			this.btGroupAdd.Name = "btGroupAdd";
			this.btGroupAdd.Size = new System.Drawing.Size(32, 32);
			this.btGroupAdd.TabIndex = 4;
			this.ttMain.SetToolTip(this.btGroupAdd, Module1.LocalizeUI("#trEAddGroupTask"));
			// 
			// lbMissionType
			// 
			this.lbMissionType.Dock = System.Windows.Forms.DockStyle.Left;
			this.lbMissionType.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.lbMissionType.ForeColor = System.Drawing.Color.Blue;
			this.lbMissionType.Location = new System.Drawing.Point(0, 0);
			this.lbMissionType.Name = "lbMissionType";
			this.lbMissionType.Size = new System.Drawing.Size(240, 16);
			this.lbMissionType.TabIndex = 0;
			this.lbMissionType.Text = "lbMissionType";
			this.ttMain.SetToolTip(this.lbMissionType, Module1.LocalizeUI("#trECurrTypeMission"));
			// 
			// pictureBox3
			// 
			this.pictureBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
			this.pictureBox3.Location = new System.Drawing.Point(640, 25);
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.Size = new System.Drawing.Size(24, 24);
			this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox3.TabIndex = 31;
			this.pictureBox3.TabStop = false;
			this.ttMain.SetToolTip(this.pictureBox3, Module1.LocalizeUI("#trETimerSilverVictory"));
			// 
			// pictureBox2
			// 
			this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(740, 25);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(24, 24);
			this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox2.TabIndex = 30;
			this.pictureBox2.TabStop = false;
			this.ttMain.SetToolTip(this.pictureBox2, Module1.LocalizeUI("#trETimerBronzeVictory"));
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(540, 25);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(24, 24);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 29;
			this.pictureBox1.TabStop = false;
			this.ttMain.SetToolTip(this.pictureBox1, Module1.LocalizeUI("#trETimerGoldVictory"));
			// 
			// lbBronze
			// 
			this.lbBronze.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lbBronze.Location = new System.Drawing.Point(770, 30);
			this.lbBronze.Name = "lbBronze";
			this.lbBronze.Size = new System.Drawing.Size(55, 15);
			this.lbBronze.TabIndex = 28;
			this.lbBronze.Text = "lbBronze";
			this.ttMain.SetToolTip(this.lbBronze, Module1.LocalizeUI("#trETimerBronzeVictory"));
			// 
			// lbSilver
			// 
			this.lbSilver.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lbSilver.Location = new System.Drawing.Point(670, 30);
			this.lbSilver.Name = "lbSilver";
			this.lbSilver.Size = new System.Drawing.Size(55, 15);
			this.lbSilver.TabIndex = 27;
			this.lbSilver.Text = "lbSilver";
			this.ttMain.SetToolTip(this.lbSilver, Module1.LocalizeUI("#trETimerSilverVictory"));
			// 
			// lbGold
			// 
			this.lbGold.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.lbGold.Location = new System.Drawing.Point(570, 30);
			this.lbGold.Name = "lbGold";
			this.lbGold.Size = new System.Drawing.Size(55, 15);
			this.lbGold.TabIndex = 26;
			this.lbGold.Text = "lbGold";
			this.ttMain.SetToolTip(this.lbGold, Module1.LocalizeUI("#trETimerGoldVictory"));
			// 
			// btTaskCopy
			// 
			this.btTaskCopy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btTaskCopy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btTaskCopy.Image = ((System.Drawing.Image)(resources.GetObject("btTaskCopy.Image")));
			this.btTaskCopy.Location = new System.Drawing.Point(40, 535);
			this.btTaskCopy.Name = "btTaskCopy";
			this.btTaskCopy.Size = new System.Drawing.Size(32, 32);
			this.btTaskCopy.TabIndex = 5;
			this.ttMain.SetToolTip(this.btTaskCopy, Module1.LocalizeUI("#trECopyActiveElement"));
			// 
			// btTaskCut
			// 
			this.btTaskCut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btTaskCut.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btTaskCut.Image = ((System.Drawing.Image)(resources.GetObject("btTaskCut.Image")));
			this.btTaskCut.Location = new System.Drawing.Point(5, 535);
			this.btTaskCut.Name = "btTaskCut";
			this.btTaskCut.Size = new System.Drawing.Size(32, 32);
			this.btTaskCut.TabIndex = 6;
			this.ttMain.SetToolTip(this.btTaskCut, Module1.LocalizeUI("#trEEraseActiveElement"));
			// 
			// btTaskPaste
			// 
			this.btTaskPaste.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btTaskPaste.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btTaskPaste.Image = ((System.Drawing.Image)(resources.GetObject("btTaskPaste.Image")));
			this.btTaskPaste.Location = new System.Drawing.Point(75, 535);
			this.btTaskPaste.Name = "btTaskPaste";
			this.btTaskPaste.Size = new System.Drawing.Size(32, 32);
			this.btTaskPaste.TabIndex = 7;
			this.ttMain.SetToolTip(this.btTaskPaste, Module1.LocalizeUI("#trEInsertTask"));
			// 
			// tbbSave
			// 
			this.tbbSave.ImageIndex = 0;
			this.tbbSave.ToolTipText = "#trESaveMap";
			// 
			// tools
			// 
			this.tools.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tools.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					 this.tbbSave});
			this.tools.ButtonSize = new System.Drawing.Size(18, 18);
			this.tools.DropDownArrows = true;
			this.tools.ImageList = this.imgTaskList;
			this.tools.Location = new System.Drawing.Point(0, 0);
			this.tools.Name = "tools";
			this.tools.ShowToolTips = true;
			this.tools.Size = new System.Drawing.Size(837, 28);
			this.tools.TabIndex = 9;
			// 
			// imgTaskList
			// 
			this.imgTaskList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imgTaskList.ImageSize = new System.Drawing.Size(16, 16);
			this.imgTaskList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgTaskList.ImageStream")));
			this.imgTaskList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// splitter1
			// 
			this.splitter1.Location = new System.Drawing.Point(300, 83);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 575);
			this.splitter1.TabIndex = 10;
			this.splitter1.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.btTaskPaste);
			this.groupBox2.Controls.Add(this.btTaskCut);
			this.groupBox2.Controls.Add(this.btTaskCopy);
			this.groupBox2.Controls.Add(this.btGroupAdd);
			this.groupBox2.Controls.Add(this.tvTasks);
			this.groupBox2.Controls.Add(this.btTaskRemove);
			this.groupBox2.Controls.Add(this.btTaskAdd);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Left;
			this.groupBox2.Location = new System.Drawing.Point(0, 83);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(300, 575);
			this.groupBox2.TabIndex = 11;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "#trETListTasks";
			// 
			// tvTasks
			// 
			this.tvTasks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tvTasks.CheckBoxes = true;
			this.tvTasks.ContextMenu = this.ctxTaskInfo;
			this.tvTasks.FullRowSelect = true;
			this.tvTasks.HideSelection = false;
			this.tvTasks.ImageList = this.imgData;
			this.tvTasks.Location = new System.Drawing.Point(5, 20);
			this.tvTasks.Name = "tvTasks";
			this.tvTasks.ShowLines = false;
			this.tvTasks.Size = new System.Drawing.Size(292, 510);
			this.tvTasks.TabIndex = 3;
			this.tvTasks.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvTasks_AfterSelect);
			this.tvTasks.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvTasks_BeforeCollapse);
			this.tvTasks.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvTasks_BeforeExpand);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.pictureBox3);
			this.groupBox1.Controls.Add(this.pictureBox2);
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Controls.Add(this.lbBronze);
			this.groupBox1.Controls.Add(this.lbSilver);
			this.groupBox1.Controls.Add(this.lbGold);
			this.groupBox1.Controls.Add(this.btMissionTypeChange);
			this.groupBox1.Controls.Add(this.panel1);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.Location = new System.Drawing.Point(0, 28);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(837, 55);
			this.groupBox1.TabIndex = 17;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "#trETypeMissAndTimers";
			// 
			// btMissionTypeChange
			// 
			this.btMissionTypeChange.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btMissionTypeChange.Image = ((System.Drawing.Image)(resources.GetObject("btMissionTypeChange.Image")));
			this.btMissionTypeChange.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btMissionTypeChange.Location = new System.Drawing.Point(255, 25);
			this.btMissionTypeChange.Name = "btMissionTypeChange";
			this.btMissionTypeChange.Size = new System.Drawing.Size(100, 23);
			this.btMissionTypeChange.TabIndex = 25;
			this.btMissionTypeChange.Text = "#trEParameters";
			this.btMissionTypeChange.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.lbMissionType);
			this.panel1.Location = new System.Drawing.Point(10, 25);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(245, 20);
			this.panel1.TabIndex = 21;
			// 
			// TriggerEditorF
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(837, 658);
			this.Controls.Add(this.grpAllProperties);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.tools);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mnMain;
			this.MinimumSize = new System.Drawing.Size(845, 690);
			this.Name = "TriggerEditorF";
			this.Text = "#trECaption";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.TriggerEditorF_Closing);
			this.Load += new System.EventHandler(this.TriggerEditorF_Load);
			this.grpAllProperties.ResumeLayout(false);
			this.grpTaskItems.ResumeLayout(false);
			this.grpQuest.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.edQuestTurns)).EndInit();
			this.pParamControls.ResumeLayout(false);
			this.grpTaskProperties.ResumeLayout(false);
			this.pTaskProperty.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Walks at most one level up from the selected node. For example, if top-level nodes A, B
		/// and C exist and a child of B is selected, cnode becomes B, A and C are collapsed if
		/// open, and B is expanded. Selecting B itself gives the same result.
		/// </summary>
		private void ExpandNodes(TreeNode node)
		{
			TreeNode cnode = node;

			if( cnode.Parent != null )
				cnode = cnode.Parent;

			// Only top-level nodes are checked. Child nodes keep whatever expanded state they
			// already have.
			for(int i=0;i < this.tvTasks.Nodes.Count;i++)
			{
				TreeNode chNode = this.tvTasks.Nodes[i];
				if( chNode != cnode )
				{
					if( chNode.IsExpanded )
						chNode.Collapse();
				}
			}
			// Expand is skipped when the node is already open, so selecting another node in the
			// same branch leaves it as it is.
			if( ! cnode.IsExpanded )
				cnode.Expand();
		}

		private void tvTasks_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			
		}

		private void tvTasks_BeforeCollapse(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
		
		}

		/// <summary>
		/// Fires after each selection change in tvTasks, whether it came from the mouse, the
		/// keyboard or code.
		/// </summary>
		private void tvTasks_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			ExpandNodes(e.Node);
		}

		private void TriggerEditorF_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling the close keeps the form and its controls alive. The Module menu in the
			// other windows can then bring back this instance.
			e.Cancel = true;
			this.Hide();
		}
		private void OnMainFrameShow(object sender, System.EventArgs e)
		{
			// Uses the shared MapEditor instance rather than opening a new window. F5 reaches it
			// from here.
			MapEditor.Get.ShowMainForm();
		}

		private void OnDialogsShow(object sender, System.EventArgs e)
		{
			// Also goes through the shared MapEditor instance, and F7 reaches it from here.
			MapEditor.Get.ShowDialogs();
		}

		private void mnLocReload_Click(object sender, System.EventArgs e)
		{
			// Reloads the localization data for the editor as a whole. Texts already applied to
			// this form are not refreshed by this handler.
			Localization.EditorLocManager.Get.Reload();
		}

		private void TriggerEditorF_Load(object sender, System.EventArgs e)
		{
			// Dock Fill sizes the view to the pTaskProps panel set up in InitializeComponent, so
			// resizing follows that panel's Top, Left and Right anchors.
			taskStrView = new StrView();
			taskStrView.Name = "taskStrView";
			taskStrView.Dock = DockStyle.Fill;
			this.pTaskProps.Controls.Add(taskStrView);

			qObjectStrView = new StrView();
			// The control name is questStrView, while the field is named qObjectStrView. Code that
			// looks the control up by name must use questStrView.
			qObjectStrView.Name = "questStrView";
			qObjectStrView.Dock = DockStyle.Fill;
			// Uses the system Control colour so the quest view blends with the surrounding group
			// box.
			qObjectStrView.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control);
			this.pQuestObjectControl.Controls.Add(qObjectStrView);
		}
	}
}

/*
 * Property dialog for map objects: it edits the name, localized name, faction, division,
 * direction, per-difficulty unit types and experience, perks, spells and artefacts of a unit, a
 * deployment entry, a building or a location. A static Show method builds the form and fills it
 * from a native record, through SetUnit or field by field. It then shows the form modally and, on
 * OK, writes the controls back (StoreUnit or direct assignments). For map units and structures it
 * finally passes the record to the map editor's ChangeProperties. Until then the fields orient,
 * fractionID and selectedDivision hold the edited values, and the combo and orientation handlers
 * keep them in step with the controls. The form owns two native blocks, the division name list and
 * the upgrade table name; SetUpPagesAndLists allocates them and Dispose frees them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Runtime;
//using MapEditor.Classes;
//using Object = Runtime.Object;
using Localization;

namespace MapEditor2
{
	/// <summary>
	/// Summary description for PropertiesF.
	/// </summary>
    [DesignerCategory("Form")]
	public partial class PropertiesF : Form
	{
		private Panel pView;
        private Panel pButtons;
        private OrientBox ob;
        private Panel pDirection;
		private TabControl tabs;
        private TabPage tpCommon;
        private TabPage tpArtefacts;
        private TabPage tpPerks;
        private TabPage tpSpells;
        private GroupBox gbName;
        private GroupBox gbDirection;
        private GroupBox gbFraction;
        private GroupBox gbType;
        private ComboBox cbFraction;
        private ComboBox cbType;
        private Button bAccept;
        private Button bCancel;
        private Label lError;
        private PictureBox pbIcon;
        private TextBox eName;
        private GroupBox gbLocName;
        private TextBox eLocName;
        private Button bLocNameSelect;
        private GroupBox gbDivision;
        private ComboBox cbDivision;
        private Panel pFractionColor;
        private Panel pDivisionColor;
        private GroupBox gbDifficulty;
        private Label lDifficulty;
        private Label lUnitType;
        private Label lExperience;
        private Label lEasy;
        private Label lNormal;
        private Label lHard;
        private TrackBar barDifficultyLevel;
        private ComboBox cbLevelEasy;
        private ComboBox cbLevelNormal;
        private ComboBox cbLevelHard;
        private NumericUpDown edExpEasy;
        private NumericUpDown edExpNormal;
        private NumericUpDown edExpHard;
        private GroupBox gbInitPerks;
        private GroupBox gbLevelUpPerks;
        private GroupBox gbExperience;
        private NumericUpDown edExpDeploy;
        private SourceGrid2.Grid grLevelUpPerks;
        private Button bLevelUpRestore;
        private Button bLevelUpTest;
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Current direction, set by the orientation event and written back to the record on OK.
        /// </summary>
        int orient;
        /// <summary>
        /// Faction id (0 = neutral) last passed to SelectFractionByID; a combo position is not an
        /// id, and GetScenarioEntry maps one to the other.
        /// </summary>
        int fractionID;
        bool ignoreNeutralFraction;

        int perFigureHitPoints;
        /// <summary>
        /// Native string vector owned by the form: allocated in SetUpPagesAndLists, refilled by
        /// FillDivisionList, freed in Dispose.
        /// </summary>
        unsafe StringVector* divNameList;
        /// <summary>
        /// Combo index of the chosen division, clamped by SelectDivision and stored as the unit's
        /// division.
        /// </summary>
        int selectedDivision;

        UnitPerksSelectBox perksBox;
        UnitSpellsSelectBox spellsBox;
        UnitArtefactsSelectBox arsBox;
        int perksCount;
        
        /// <summary>
        /// Native string owned by the form naming the level-up table; SetUnit sets it to the unit
        /// type, and OnRestore and OnTest read it.
        /// </summary>
        unsafe NativeString* upgradeTableName;
        /// <summary>
        /// Display names for perks and spells: slot 0 is a blank, then all perks, then all spells;
        /// UpgradeName indexes into it.
        /// </summary>
        string[] upgradeNames;
        int spellsCount;

        unsafe Logic.Extention.Settlement* building;

		/// <summary>
		/// Order matters: SetUpPagesAndLists needs the designer controls, and localization runs
		/// last, after every control, the orientation box included, exists.
		/// </summary>
		public PropertiesF()
		{
			InitializeComponent();
			SetUpPagesAndLists();
			EditorLocManager.Get.LocalizeForm(this, null);
		}

        protected override unsafe void Dispose(bool disposing)
		{
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The division name list and the upgrade table name are the form's own native blocks.
                if (divNameList != null)
                {
                    Module1.FreeEntries28(divNameList);
                    Module1.delete(divNameList);
                    divNameList = null;
                }
                if (upgradeTableName != null)
                {
                    Module1.DestroyString(upgradeTableName);
                    Module1.delete(upgradeTableName);
                    upgradeTableName = null;
                }
            }
            base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Group boxes docked Top stack in reverse order of Controls.Add, so gbName, added last,
		/// sits at the top of the first page; texts starting with '#' are keys handed to
		/// LocalizeForm in the constructor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PropertiesF));
            this.pView = new System.Windows.Forms.Panel();
            this.pbIcon = new System.Windows.Forms.PictureBox();
            this.pButtons = new System.Windows.Forms.Panel();
            this.lError = new System.Windows.Forms.Label();
            this.bCancel = new System.Windows.Forms.Button();
            this.bAccept = new System.Windows.Forms.Button();
            this.tabs = new System.Windows.Forms.TabControl();
            this.tpCommon = new System.Windows.Forms.TabPage();
            this.gbDivision = new System.Windows.Forms.GroupBox();
            this.pDivisionColor = new System.Windows.Forms.Panel();
            this.cbDivision = new System.Windows.Forms.ComboBox();
            this.gbFraction = new System.Windows.Forms.GroupBox();
            this.pFractionColor = new System.Windows.Forms.Panel();
            this.cbFraction = new System.Windows.Forms.ComboBox();
            this.gbDirection = new System.Windows.Forms.GroupBox();
            this.pDirection = new System.Windows.Forms.Panel();
            this.gbType = new System.Windows.Forms.GroupBox();
            this.gbExperience = new System.Windows.Forms.GroupBox();
            this.cbType = new System.Windows.Forms.ComboBox();
            this.gbDifficulty = new System.Windows.Forms.GroupBox();
            this.edExpHard = new System.Windows.Forms.NumericUpDown();
            this.edExpNormal = new System.Windows.Forms.NumericUpDown();
            this.edExpEasy = new System.Windows.Forms.NumericUpDown();
            this.edExpDeploy = new System.Windows.Forms.NumericUpDown();
            this.cbLevelHard = new System.Windows.Forms.ComboBox();
            this.cbLevelNormal = new System.Windows.Forms.ComboBox();
            this.cbLevelEasy = new System.Windows.Forms.ComboBox();
            this.lHard = new System.Windows.Forms.Label();
            this.lNormal = new System.Windows.Forms.Label();
            this.lEasy = new System.Windows.Forms.Label();
            this.lExperience = new System.Windows.Forms.Label();
            this.lUnitType = new System.Windows.Forms.Label();
            this.lDifficulty = new System.Windows.Forms.Label();
            this.barDifficultyLevel = new System.Windows.Forms.TrackBar();
            this.gbLocName = new System.Windows.Forms.GroupBox();
            this.bLocNameSelect = new System.Windows.Forms.Button();
            this.eLocName = new System.Windows.Forms.TextBox();
            this.gbName = new System.Windows.Forms.GroupBox();
            this.eName = new System.Windows.Forms.TextBox();
            this.tpArtefacts = new System.Windows.Forms.TabPage();
            this.tpPerks = new System.Windows.Forms.TabPage();
            this.gbInitPerks = new System.Windows.Forms.GroupBox();
            this.gbLevelUpPerks = new System.Windows.Forms.GroupBox();
            this.grLevelUpPerks = new SourceGrid2.Grid();
            this.bLevelUpRestore = new System.Windows.Forms.Button();
            this.bLevelUpTest = new System.Windows.Forms.Button();
            this.tpSpells = new System.Windows.Forms.TabPage();
            this.pView.SuspendLayout();
            this.pButtons.SuspendLayout();
            this.tabs.SuspendLayout();
            this.tpCommon.SuspendLayout();
            this.gbDivision.SuspendLayout();
            this.gbFraction.SuspendLayout();
            this.gbDirection.SuspendLayout();
            this.gbType.SuspendLayout();
            this.gbExperience.SuspendLayout();
            this.gbDifficulty.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edExpHard)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edExpNormal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edExpEasy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edExpDeploy)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barDifficultyLevel)).BeginInit();
            this.gbLocName.SuspendLayout();
            this.gbName.SuspendLayout();
            this.tpPerks.SuspendLayout();
            this.gbLevelUpPerks.SuspendLayout();
            this.SuspendLayout();
            // 
            // pView
            // 
            this.pView.Controls.Add(this.pbIcon);
            this.pView.Dock = System.Windows.Forms.DockStyle.Left;
            this.pView.Location = new System.Drawing.Point(0, 0);
            this.pView.Name = "pView";
            this.pView.Size = new System.Drawing.Size(55, 558);
            this.pView.TabIndex = 0;
            // 
            // pbIcon
            // 
            this.pbIcon.Location = new System.Drawing.Point(4, 4);
            this.pbIcon.Name = "pbIcon";
            this.pbIcon.Size = new System.Drawing.Size(48, 48);
            this.pbIcon.TabIndex = 0;
            this.pbIcon.TabStop = false;
            // 
            // pButtons
            // 
            this.pButtons.Controls.Add(this.lError);
            this.pButtons.Controls.Add(this.bCancel);
            this.pButtons.Controls.Add(this.bAccept);
            this.pButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pButtons.Location = new System.Drawing.Point(55, 523);
            this.pButtons.Name = "pButtons";
            this.pButtons.Size = new System.Drawing.Size(627, 35);
            this.pButtons.TabIndex = 1;
            // 
            // lError
            // 
            this.lError.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lError.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lError.ForeColor = System.Drawing.Color.DarkRed;
            this.lError.Location = new System.Drawing.Point(7, 1);
            this.lError.Name = "lError";
            this.lError.Size = new System.Drawing.Size(443, 33);
            this.lError.TabIndex = 2;
            this.lError.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // bCancel
            // 
            this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bCancel.Location = new System.Drawing.Point(542, 5);
            this.bCancel.Name = "bCancel";
            this.bCancel.TabIndex = 1;
            this.bCancel.Text = "#edCancel";
            // 
            // bAccept
            // 
            this.bAccept.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bAccept.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bAccept.Location = new System.Drawing.Point(455, 5);
            this.bAccept.Name = "bAccept";
            this.bAccept.TabIndex = 0;
            this.bAccept.Text = "#propAccept";
            // 
            // tabs
            // 
            this.tabs.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabs.Controls.Add(this.tpCommon);
            this.tabs.Controls.Add(this.tpArtefacts);
            this.tabs.Controls.Add(this.tpPerks);
            this.tabs.Controls.Add(this.tpSpells);
            this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabs.HotTrack = true;
            this.tabs.Location = new System.Drawing.Point(55, 0);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.ShowToolTips = true;
            this.tabs.Size = new System.Drawing.Size(627, 523);
            this.tabs.TabIndex = 3;
            // 
            // tpCommon
            // 
            this.tpCommon.Controls.Add(this.gbDivision);
            this.tpCommon.Controls.Add(this.gbFraction);
            this.tpCommon.Controls.Add(this.gbDirection);
            this.tpCommon.Controls.Add(this.gbExperience);
            this.tpCommon.Controls.Add(this.gbType);
            this.tpCommon.Controls.Add(this.gbDifficulty);
            this.tpCommon.Controls.Add(this.gbLocName);
            this.tpCommon.Controls.Add(this.gbName);
            this.tpCommon.Location = new System.Drawing.Point(4, 25);
            this.tpCommon.Name = "tpCommon";
            this.tpCommon.Size = new System.Drawing.Size(619, 494);
            this.tpCommon.TabIndex = 0;
            this.tpCommon.Text = "#propPropObject";
            // 
            // gbDivision
            // 
            this.gbDivision.Controls.Add(this.pDivisionColor);
            this.gbDivision.Controls.Add(this.cbDivision);
            this.gbDivision.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbDivision.Location = new System.Drawing.Point(0, 435);
            this.gbDivision.Name = "gbDivision";
            this.gbDivision.Size = new System.Drawing.Size(619, 55);
            this.gbDivision.TabIndex = 5;
            this.gbDivision.TabStop = false;
            this.gbDivision.Text = "#propDivision";
            // 
            // pDivisionColor
            // 
            this.pDivisionColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pDivisionColor.Location = new System.Drawing.Point(210, 25);
            this.pDivisionColor.Name = "pDivisionColor";
            this.pDivisionColor.Size = new System.Drawing.Size(35, 20);
            this.pDivisionColor.TabIndex = 1;
            // 
            // cbDivision
            // 
            this.cbDivision.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbDivision.Location = new System.Drawing.Point(10, 25);
            this.cbDivision.Name = "cbDivision";
            this.cbDivision.Size = new System.Drawing.Size(195, 21);
            this.cbDivision.TabIndex = 0;
            this.cbDivision.SelectedIndexChanged += new System.EventHandler(this.OnDivisionChanged);
            // 
            // gbFraction
            // 
            this.gbFraction.Controls.Add(this.pFractionColor);
            this.gbFraction.Controls.Add(this.cbFraction);
            this.gbFraction.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbFraction.Location = new System.Drawing.Point(0, 380);
            this.gbFraction.Name = "gbFraction";
            this.gbFraction.Size = new System.Drawing.Size(619, 55);
            this.gbFraction.TabIndex = 2;
            this.gbFraction.TabStop = false;
            this.gbFraction.Text = "#propFraction";
            // 
            // pFractionColor
            // 
            this.pFractionColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pFractionColor.Location = new System.Drawing.Point(210, 25);
            this.pFractionColor.Name = "pFractionColor";
            this.pFractionColor.Size = new System.Drawing.Size(35, 20);
            this.pFractionColor.TabIndex = 1;
            // 
            // cbFraction
            // 
            this.cbFraction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFraction.Location = new System.Drawing.Point(10, 25);
            this.cbFraction.Name = "cbFraction";
            this.cbFraction.Size = new System.Drawing.Size(195, 21);
            this.cbFraction.TabIndex = 0;
            this.cbFraction.SelectedIndexChanged += new System.EventHandler(this.OnFractionChanged);
            // 
            // gbDirection
            // 
            this.gbDirection.Controls.Add(this.pDirection);
            this.gbDirection.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbDirection.Location = new System.Drawing.Point(0, 285);
            this.gbDirection.Name = "gbDirection";
            this.gbDirection.Size = new System.Drawing.Size(619, 95);
            this.gbDirection.TabIndex = 1;
            this.gbDirection.TabStop = false;
            this.gbDirection.Text = "#propDirection";
            // 
            // pDirection
            // 
            this.pDirection.Location = new System.Drawing.Point(10, 20);
            this.pDirection.Name = "pDirection";
            this.pDirection.Size = new System.Drawing.Size(70, 70);
            this.pDirection.TabIndex = 0;
            // 
            // gbType
            // 
            this.gbType.Controls.Add(this.cbType);
            this.gbType.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbType.Location = new System.Drawing.Point(0, 235);
            this.gbType.Name = "gbType";
            this.gbType.Size = new System.Drawing.Size(619, 50);
            this.gbType.TabIndex = 3;
            this.gbType.TabStop = false;
            this.gbType.Text = "#propTyepObject";
            // 
            // gbExperience
            // 
            this.gbExperience.Controls.Add(this.edExpDeploy);
            this.gbExperience.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbExperience.Location = new System.Drawing.Point(0, 235);
            this.gbExperience.Name = "gbExperience";
            this.gbExperience.Size = new System.Drawing.Size(619, 50);
            this.gbExperience.TabIndex = 3;
            this.gbExperience.TabStop = false;
            this.gbExperience.Text = "#propExperience";
            // 
            // cbType
            // 
            this.cbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbType.Location = new System.Drawing.Point(10, 20);
            this.cbType.Name = "cbType";
            this.cbType.Size = new System.Drawing.Size(235, 21);
            this.cbType.TabIndex = 0;
            this.cbType.SelectedIndexChanged += new System.EventHandler(this.cbUnitType_SelectedIndexChanged);
            // 
            // gbDifficulty
            // 
            this.gbDifficulty.Controls.Add(this.edExpHard);
            this.gbDifficulty.Controls.Add(this.edExpNormal);
            this.gbDifficulty.Controls.Add(this.edExpEasy);
            this.gbDifficulty.Controls.Add(this.cbLevelHard);
            this.gbDifficulty.Controls.Add(this.cbLevelNormal);
            this.gbDifficulty.Controls.Add(this.cbLevelEasy);
            this.gbDifficulty.Controls.Add(this.lHard);
            this.gbDifficulty.Controls.Add(this.lNormal);
            this.gbDifficulty.Controls.Add(this.lEasy);
            this.gbDifficulty.Controls.Add(this.lExperience);
            this.gbDifficulty.Controls.Add(this.lUnitType);
            this.gbDifficulty.Controls.Add(this.lDifficulty);
            this.gbDifficulty.Controls.Add(this.barDifficultyLevel);
            this.gbDifficulty.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbDifficulty.Location = new System.Drawing.Point(0, 110);
            this.gbDifficulty.Name = "gbDifficulty";
            this.gbDifficulty.Size = new System.Drawing.Size(619, 125);
            this.gbDifficulty.TabIndex = 6;
            this.gbDifficulty.TabStop = false;
            this.gbDifficulty.Text = "#propBehaviorUnit";
            // 
            // edExpHard
            // 
            this.edExpHard.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.edExpHard.Location = new System.Drawing.Point(405, 95);
            this.edExpHard.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.edExpHard.Name = "edExpHard";
            this.edExpHard.TabIndex = 15;
            // 
            // edExpNormal
            // 
            this.edExpNormal.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.edExpNormal.Location = new System.Drawing.Point(405, 70);
            this.edExpNormal.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.edExpNormal.Name = "edExpNormal";
            this.edExpNormal.TabIndex = 14;
            // 
            // edExpEasy
            // 
            this.edExpEasy.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.edExpEasy.Location = new System.Drawing.Point(405, 45);
            this.edExpEasy.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.edExpEasy.Name = "edExpEasy";
            this.edExpEasy.TabIndex = 13;
            // 
            // edExpDeploy
            // 
            this.edExpDeploy.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.edExpDeploy.Location = new System.Drawing.Point(10, 20);
            this.edExpDeploy.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.edExpDeploy.Name = "edExpDeploy";
            this.edExpDeploy.TabIndex = 14;
            // 
            // cbLevelHard
            // 
            this.cbLevelHard.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLevelHard.Location = new System.Drawing.Point(160, 95);
            this.cbLevelHard.Name = "cbLevelHard";
            this.cbLevelHard.Size = new System.Drawing.Size(235, 21);
            this.cbLevelHard.TabIndex = 12;
            // 
            // cbLevelNormal
            // 
            this.cbLevelNormal.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLevelNormal.Location = new System.Drawing.Point(160, 70);
            this.cbLevelNormal.Name = "cbLevelNormal";
            this.cbLevelNormal.Size = new System.Drawing.Size(235, 21);
            this.cbLevelNormal.TabIndex = 11;
            // 
            // cbLevelEasy
            // 
            this.cbLevelEasy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLevelEasy.Location = new System.Drawing.Point(160, 45);
            this.cbLevelEasy.Name = "cbLevelEasy";
            this.cbLevelEasy.Size = new System.Drawing.Size(235, 21);
            this.cbLevelEasy.TabIndex = 10;
            // 
            // lHard
            // 
            this.lHard.Location = new System.Drawing.Point(60, 95);
            this.lHard.Name = "lHard";
            this.lHard.TabIndex = 9;
            this.lHard.Text = "#edHard";
            // 
            // lNormal
            // 
            this.lNormal.Location = new System.Drawing.Point(60, 70);
            this.lNormal.Name = "lNormal";
            this.lNormal.TabIndex = 8;
            this.lNormal.Text = "#edNormal";
            // 
            // lEasy
            // 
            this.lEasy.Location = new System.Drawing.Point(60, 45);
            this.lEasy.Name = "lEasy";
            this.lEasy.TabIndex = 7;
            this.lEasy.Text = "#edEasy";
            // 
            // lExperience
            // 
            this.lExperience.Location = new System.Drawing.Point(410, 25);
            this.lExperience.Name = "lExperience";
            this.lExperience.TabIndex = 6;
            this.lExperience.Text = "#propExperience";
            // 
            // lUnitType
            // 
            this.lUnitType.Location = new System.Drawing.Point(160, 25);
            this.lUnitType.Name = "lUnitType";
            this.lUnitType.TabIndex = 5;
            this.lUnitType.Text = "#propTypeUnit";
            // 
            // lDifficulty
            // 
            this.lDifficulty.Location = new System.Drawing.Point(15, 25);
            this.lDifficulty.Name = "lDifficulty";
            this.lDifficulty.Size = new System.Drawing.Size(110, 23);
            this.lDifficulty.TabIndex = 4;
            this.lDifficulty.Text = "#edDifficulty";
            // 
            // barDifficultyLevel
            // 
            this.barDifficultyLevel.Location = new System.Drawing.Point(10, 40);
            this.barDifficultyLevel.Maximum = 2;
            this.barDifficultyLevel.Name = "barDifficultyLevel";
            this.barDifficultyLevel.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.barDifficultyLevel.Size = new System.Drawing.Size(45, 80);
            this.barDifficultyLevel.TabIndex = 3;
            this.barDifficultyLevel.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.barDifficultyLevel.ValueChanged += new System.EventHandler(this.barDifficultyLevel_ValueChanged);
            // 
            // gbLocName
            // 
            this.gbLocName.Controls.Add(this.bLocNameSelect);
            this.gbLocName.Controls.Add(this.eLocName);
            this.gbLocName.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbLocName.Location = new System.Drawing.Point(0, 55);
            this.gbLocName.Name = "gbLocName";
            this.gbLocName.Size = new System.Drawing.Size(619, 55);
            this.gbLocName.TabIndex = 4;
            this.gbLocName.TabStop = false;
            this.gbLocName.Text = "#propLocNameObj";
            // 
            // bLocNameSelect
            // 
            this.bLocNameSelect.Image = ((System.Drawing.Image)(resources.GetObject("bLocNameSelect.Image")));
            this.bLocNameSelect.Location = new System.Drawing.Point(245, 25);
            this.bLocNameSelect.Name = "bLocNameSelect";
            this.bLocNameSelect.Size = new System.Drawing.Size(25, 20);
            this.bLocNameSelect.TabIndex = 3;
            this.bLocNameSelect.Click += new System.EventHandler(this.OnLocNameSelect);
            // 
            // eLocName
            // 
            this.eLocName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.eLocName.Location = new System.Drawing.Point(10, 25);
            this.eLocName.MaxLength = 100;
            this.eLocName.Name = "eLocName";
            this.eLocName.Size = new System.Drawing.Size(230, 20);
            this.eLocName.TabIndex = 1;
            this.eLocName.Text = "";
            // 
            // gbName
            // 
            this.gbName.Controls.Add(this.eName);
            this.gbName.Dock = System.Windows.Forms.DockStyle.Top;
            this.gbName.Location = new System.Drawing.Point(0, 0);
            this.gbName.Name = "gbName";
            this.gbName.Size = new System.Drawing.Size(619, 55);
            this.gbName.TabIndex = 0;
            this.gbName.TabStop = false;
            this.gbName.Text = "#propSysNameObj";
            // 
            // eName
            // 
            this.eName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.eName.Location = new System.Drawing.Point(10, 25);
            this.eName.MaxLength = 100;
            this.eName.Name = "eName";
            this.eName.Size = new System.Drawing.Size(230, 20);
            this.eName.TabIndex = 1;
            this.eName.Text = "";
            this.eName.TextChanged += new System.EventHandler(this.OnNameTextChanged);
            // 
            // tpArtefacts
            // 
            this.tpArtefacts.Location = new System.Drawing.Point(4, 25);
            this.tpArtefacts.Name = "tpArtefacts";
            this.tpArtefacts.Size = new System.Drawing.Size(619, 494);
            this.tpArtefacts.TabIndex = 4;
            this.tpArtefacts.Text = "#propArtifacts";
            // 
            // tpPerks
            // 
            this.tpPerks.Controls.Add(this.gbInitPerks);
            this.tpPerks.Controls.Add(this.gbLevelUpPerks);
            this.tpPerks.Location = new System.Drawing.Point(4, 25);
            this.tpPerks.Name = "tpPerks";
            this.tpPerks.Size = new System.Drawing.Size(619, 494);
            this.tpPerks.TabIndex = 5;
            this.tpPerks.Text = "#propPerks";
            // 
            // gbInitPerks
            // 
            this.gbInitPerks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbInitPerks.Location = new System.Drawing.Point(0, 0);
            this.gbInitPerks.Name = "gbInitPerks";
            this.gbInitPerks.Size = new System.Drawing.Size(619, 389);
            this.gbInitPerks.TabIndex = 5;
            this.gbInitPerks.TabStop = false;
            this.gbInitPerks.Text = "#propPerksGive";
            // 
            // gbLevelUpPerks
            // 
            this.gbLevelUpPerks.Controls.Add(this.grLevelUpPerks);
            this.gbLevelUpPerks.Controls.Add(this.bLevelUpRestore);
            this.gbLevelUpPerks.Controls.Add(this.bLevelUpTest);
            this.gbLevelUpPerks.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gbLevelUpPerks.Location = new System.Drawing.Point(0, 389);
            this.gbLevelUpPerks.Name = "gbLevelUpPerks";
            this.gbLevelUpPerks.Size = new System.Drawing.Size(619, 105);
            this.gbLevelUpPerks.TabIndex = 6;
            this.gbLevelUpPerks.TabStop = false;
            this.gbLevelUpPerks.Text = "#propPerksPropose";
            // 
            // grLevelUpPerks
            // 
            this.grLevelUpPerks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grLevelUpPerks.AutoSizeMinHeight = 10;
            this.grLevelUpPerks.AutoSizeMinWidth = 10;
            this.grLevelUpPerks.AutoStretchColumnsToFitWidth = true;
            this.grLevelUpPerks.AutoStretchRowsToFitHeight = true;
            this.grLevelUpPerks.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.grLevelUpPerks.ContextMenuStyle = SourceGrid2.ContextMenuStyle.None;
            this.grLevelUpPerks.CustomSort = false;
            this.grLevelUpPerks.FocusStyle = SourceGrid2.FocusStyle.None;
            this.grLevelUpPerks.GridToolTipActive = true;
            this.grLevelUpPerks.Location = new System.Drawing.Point(5, 15);
            this.grLevelUpPerks.Name = "grLevelUpPerks";
            this.grLevelUpPerks.Size = new System.Drawing.Size(515, 85);
            this.grLevelUpPerks.SpecialKeys = ((SourceGrid2.GridSpecialKeys)((((((SourceGrid2.GridSpecialKeys.Arrows | SourceGrid2.GridSpecialKeys.Tab) 
            | SourceGrid2.GridSpecialKeys.PageDownUp) 
            | SourceGrid2.GridSpecialKeys.Enter) 
            | SourceGrid2.GridSpecialKeys.Escape) 
            | SourceGrid2.GridSpecialKeys.Control)));
            this.grLevelUpPerks.TabIndex = 0;
            // 
            // bLevelUpRestore
            // 
            this.bLevelUpRestore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bLevelUpRestore.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bLevelUpRestore.Location = new System.Drawing.Point(525, 50);
            this.bLevelUpRestore.Name = "bLevelUpRestore";
            this.bLevelUpRestore.Size = new System.Drawing.Size(90, 23);
            this.bLevelUpRestore.TabIndex = 1;
            this.bLevelUpRestore.Text = "#propRestore";
            this.bLevelUpRestore.Visible = false;
            this.bLevelUpRestore.Click += new System.EventHandler(this.OnRestore);
            // 
            // bLevelUpTest
            // 
            this.bLevelUpTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bLevelUpTest.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bLevelUpTest.Location = new System.Drawing.Point(525, 20);
            this.bLevelUpTest.Name = "bLevelUpTest";
            this.bLevelUpTest.Size = new System.Drawing.Size(90, 23);
            this.bLevelUpTest.TabIndex = 0;
            this.bLevelUpTest.Text = "#propTest";
            this.bLevelUpTest.Click += new System.EventHandler(this.OnTest);
            // 
            // tpSpells
            // 
            this.tpSpells.Location = new System.Drawing.Point(4, 25);
            this.tpSpells.Name = "tpSpells";
            this.tpSpells.Size = new System.Drawing.Size(619, 494);
            this.tpSpells.TabIndex = 6;
            this.tpSpells.Text = "#propSpells";
            // 
            // PropertiesF
            // 
            this.AcceptButton = this.bAccept;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(682, 558);
            this.Controls.Add(this.tabs);
            this.Controls.Add(this.pButtons);
            this.Controls.Add(this.pView);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(540, 565);
            this.Name = "PropertiesF";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "#propCaption";
            this.Closed += new System.EventHandler(this.PropertiesF_Closed);
            this.pView.ResumeLayout(false);
            this.pButtons.ResumeLayout(false);
            this.tabs.ResumeLayout(false);
            this.tpCommon.ResumeLayout(false);
            this.gbDivision.ResumeLayout(false);
            this.gbFraction.ResumeLayout(false);
            this.gbDirection.ResumeLayout(false);
            this.gbType.ResumeLayout(false);
            this.gbExperience.ResumeLayout(false);
            this.gbDifficulty.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.edExpHard)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edExpNormal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edExpEasy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edExpDeploy)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barDifficultyLevel)).EndInit();
            this.gbLocName.ResumeLayout(false);
            this.gbName.ResumeLayout(false);
            this.tpPerks.ResumeLayout(false);
            this.gbLevelUpPerks.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// One-time setup run from the constructor: restores the saved form settings, adds the
        /// orientation box, allocates the two native blocks the form owns and builds the perk and
        /// spell display names. divNameList must exist before FillDivisionList, which touches its
        /// entries first.
        /// </summary>
        unsafe private void SetUpPagesAndLists()
		{
            StringVector* divNames;
            int i;
            int spellCount;
            string[] upgradeNames;
            NativeString* tableNameMemory;
            string upgradeName;

            MapEditor.Get.UserCfg.LoadForm(this);

            //
            // Tab Parameters
            //
            ob = new OrientBox();
            ob.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            ob.Location = new System.Drawing.Point(0, 0);
            ob.Name = "pOrientInfo";
            ob.TabIndex = 20;
            ob.Visible = true;
            ob.OnOrientChanged += new OrientBox.OrientChangeEvent(OnOrientChanged);
            pDirection.Controls.Add(ob);
            //
            // Other...
            //
            this.perksBox = null;
            this.spellsBox = null;
            orient = 0;
            
            perFigureHitPoints = 1;

			// Raw allocation, then three words zeroed (the same start as in OnTest); if anything
			// throws, the block is deleted and the exception rethrown.
			divNames = (StringVector*)Module1.@new((uint)sizeof(StringVector)); 
            try
			{
				if (divNames != null)
				{
					*(int*)((byte*)divNames + 4) = 0;
					*(int*)((byte*)divNames + 8) = 0;
					*(int*)((byte*)divNames + 12) = 0;
				}
				divNameList = divNames;
			}
			catch
			{
				Module1.delete((void*)divNames);
				throw;
			}
            // -1 until a unit is loaded; SelectDivision replaces it with a valid index.
            selectedDivision = -1;
            
            FillFractionList();
            FillDivisionList();
            // Starts on neutral, so dialogs that never set a faction still have one selected.
            SelectFractionByID(0);

            // The string is constructed in place inside the raw block; on an exception the block
            // is freed before rethrowing.
            tableNameMemory = (NativeString*)Module1.@new((uint)sizeof(NativeString));
            try
            {
                if (tableNameMemory != null)
                {
                    this.upgradeTableName = Module1.ConstructString(tableNameMemory);
                }
                else
                {
                    this.upgradeTableName = null;
                }
            }
            catch
            {
                Module1.delete((void*)tableNameMemory);
                throw;
            }
            int perksCount = PerkList.Get.GetInfoCount();
            this.perksCount = perksCount;
            spellCount = SpellList.Get.GetInfoCount();
            this.spellsCount = spellCount;
            // Example: 3 perks and 2 spells give 6 slots: [0] blank, [1..3] perks 0..2, [4..5]
            // spells 0..1.
            upgradeNames = new string[spellCount + perksCount + 1];
            this.upgradeNames = upgradeNames;
            upgradeNames[0] = " ";
            i = 0;
            if (0 < perksCount)
            {
                do
                {
                    upgradeName = new string(Module1.GetCString((NativeString*)PerkList.Get.GetInfo(i)));
                    upgradeNames[i + 1] = upgradeName;
                    i = i + 1;
                }
                while (i < perksCount);
            }
            i = 0;
            if (0 < spellCount)
            {
                do
                {
                    upgradeName = new string(Module1.GetCString((NativeString*)SpellList.Get.GetInfo(i)));
                    upgradeNames[i + perksCount + 1] = upgradeName;
                    i = i + 1;
                }
                while (i < spellCount);
            }
            
            //
            // LevelUp Perks List
            //
            grLevelUpPerks.Selection.EnableMultiSelection = false;
            // One fixed header row, which FillUpgradeTable fills through AddHeader.
            grLevelUpPerks.FixedRows = 1;
        }
		/// <summary>
		/// Hides each group box whose flag is clear and removes, not hides, the tab pages, since a
		/// TabPage's Visible does not hide its tab; removed pages are never re-added. gbName has no
		/// flag and always stays. Example: a location passes 12 (Direction | LocName), so only the
		/// name, localized name and direction remain and the other three tabs go.
		/// </summary>
		private void InitVisibility(int flags)
		{
            gbFraction.Visible = ((flags & (int)Visibility.Fraction) > 0);
            gbDivision.Visible = ((flags & (int)Visibility.Division) > 0);
            gbDirection.Visible = ((flags & (int)Visibility.Direction) > 0);
            gbLocName.Visible = ((flags & (int)Visibility.LocName) > 0);
            gbDifficulty.Visible = ((flags & (int)Visibility.Difficulty) > 0);
            gbType.Visible = ((flags & (int)Visibility.Squads) > 0);
            gbExperience.Visible = ((flags & (int)Visibility.Experience) > 0);
            if ((flags & (int)Visibility.Artefacts) == 0)
            {
                tabs.Controls.Remove(tpArtefacts);
            }
            if ((flags & (int)Visibility.Perks) == 0)
            {
                tabs.Controls.Remove(tpPerks);
            }
            if ((flags & (int)Visibility.Spells) == 0)
            {
                tabs.Controls.Remove(tpSpells);
            }
            // Leaves no page selected after the removals; SetUnit then selects page 0.
            tabs.SelectedTab = null;
        }
        /// <summary>
        /// Handler of the orientation event; the stored value is what StoreUnit and
        /// ShowStructProperties write back.
        /// </summary>
        private void OnOrientChanged(int orient)
        {
            this.orient = orient;
            ob.PushOrientButton(orient);
        }
        /// <summary>
        /// Maps the combo position to a faction id and reselects; the nested SelectedIndex set
        /// inside is skipped because the index already matches.
        /// </summary>
        unsafe private void OnFractionChanged(object sender, EventArgs e)
        {
            SelectFractionByID(Module1.GetScenarioEntry(Module1.GetMapDocument(), cbFraction.SelectedIndex));
        }
        private void OnDivisionChanged(object sender, EventArgs e)
        {
            SelectDivision(cbDivision.SelectedIndex);
        }
        /// <summary>
        /// An unknown d gives no combo and is ignored; an unknown name clears the selection, as
        /// IndexOf returns -1.
        /// </summary>
        private void SelectType(string typeName, int d)
        {
            var cb = GetUnitTypeEdit(d);
            if (cb != null)
                cb.SelectedIndex = cb.Items.IndexOf(typeName);
        }
        /// <summary>
        /// An unknown name leaves cbType at -1, and StoreUnit then keeps the record's old type.
        /// </summary>
        private void SelectType(string typeName)
        {
            cbType.SelectedIndex = cbType.Items.IndexOf(typeName);
        }
        /// <summary>
        /// Rebuilds the level-up table from the stored table name; the designer creates this button
        /// hidden.
        /// </summary>
        unsafe private void OnRestore(object sender, EventArgs e)
        {
            FillUpgradeTable(upgradeTableName);
        }
        private void cbUnitType_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Saves the form settings that SetUpPagesAndLists restored with LoadForm.
        /// </summary>
        private void PropertiesF_Closed(object sender, EventArgs e)
        {
            MapEditor.Get.UserCfg.SaveForm(this);
        }
        /// <summary>
        /// The bar value says from which difficulty on the unit appears, and level is the first
        /// enabled difficulty index. Example: value 2 gives level 0 and enables Easy, Normal and
        /// Hard; value 0 gives level 2 and enables only Hard. Since level is never above 2, Hard is
        /// always enabled, so an enabled combo without a valid selection borrows Hard's.
        /// </summary>
        private void barDifficultyLevel_ValueChanged(object sender, EventArgs e)
        {
            bool enabled;
            int level = 2 - barDifficultyLevel.Value;
            for (int i = 0; i < 3; i++)
            {
                enabled = (i >= level);
                var cb = GetUnitTypeEdit(i);
                cb.Enabled = enabled;
                if (enabled)
                    if (cb.SelectedIndex < 0 || cb.SelectedIndex >= cb.Items.Count)
                        cb.SelectedIndex = GetUnitTypeEdit(2).SelectedIndex;
                var ed = GetExpEdit(i);
                ed.Enabled = enabled;
            }
        }

        /// <summary>
        /// Strips every '#' from the name. Setting Text re-enters this handler inside the loop, so
        /// the text can already be shorter than i afterwards; the Length test guards the index.
        /// Example: 'a#b#' removes index 3, the nested call removes index 1, and 'ab' remains.
        /// </summary>
        private void OnNameTextChanged(object sender, EventArgs e)
        {
            for (int i = eName.Text.Length - 1; i >= 0; i--)
            {
                if (i < eName.Text.Length && eName.Text[i] == '#')
                {
                    eName.Text = eName.Text.Remove(i, 1);
                    eName.SelectionStart = eName.Text.Length;
                    eName.SelectionLength = 0;
                }
            }

        }

    	//
		// Edit controls by difficulty (Easy, Normal, Hard)
		//
		private ComboBox GetUnitTypeEdit(int d)
		{
			// Yields null for any d outside the Difficulty values; the callers here pass only
			// 0..2.
			ComboBox edit = null;
			switch(d)
			{
				case (int)Difficulty.Easy: edit = cbLevelEasy; break;
				case (int)Difficulty.Normal: edit = cbLevelNormal; break;
				case (int)Difficulty.Hard: edit = cbLevelHard; break;
			}
			return edit;
		}

		private NumericUpDown GetExpEdit(int d)
		{
            // Same mapping as GetUnitTypeEdit, for the experience boxes (0..1000 in steps of 50).
            NumericUpDown edit = null;
			switch(d)
			{
                case (int)Difficulty.Easy: edit = edExpEasy; break;
                case (int)Difficulty.Normal: edit = edExpNormal; break;
                case (int)Difficulty.Hard: edit = edExpHard; break;
			}
			return edit;
		}

        
    }


    // Groups of the dialog a caller shows (InitVisibility): map units pass 245 (fraction, direction,
    // the three tabs, per-difficulty types), deploy units 880 (the three tabs, one type, deploy experience).
    [Flags]
    public enum Visibility
    {
        Fraction = 1,
        Division = 2,
        Direction = 4,
        LocName = 8,
        Artefacts = 16,
        Perks = 32,
        Spells = 64,
        Difficulty = 128,
        /// <summary>
        /// Shows gbType, the single unit type combo cbType.
        /// </summary>
        Squads = 256,
        /// <summary>
        /// Shows gbExperience, the deploy experience box.
        /// </summary>
        Experience = 512
    }

    /// <summary>
    /// The values index the per-difficulty combos and experience boxes and the level and experience
    /// arrays of the unit record.
    /// </summary>
    public enum Difficulty
    {
        Easy = 0,
        Normal = 1,
        Hard = 2
    }

    // The other half of PropertiesF: filling the controls from a unit and storing them back.
    // Unit record (Logic.Extention.CommonUnitInfo): player = fraction id, visibility = value of
    // the difficulty bar (0: from hard only .. 2: from easy), level[d] = index of the unit type
    // used at difficulty d (in the unit type list), experience[d] and experience[3] (deploy).
    public partial class PropertiesF
    {
        /// <summary>
        /// Record under edit, not owned by the form: the caller's copy for map units or the
        /// caller's entry for deployment. Only StoreUnit writes to it.
        /// </summary>
        unsafe Logic.Extention.EditorUnitInfo* unit;
        // unit types (resource names) of cbType and the difficulty combos
        string[] typeNames;

        /// <summary>
        /// Edits a unit of the map; on OK the change goes to the map as an undoable action.
        /// </summary>
        public static unsafe bool ShowUnitProperties(Logic.Extention.EditorUnitInfo* mapUnit, int flags)
        {
            // The dialog edits a copy, so Cancel leaves the map unit as it was. On OK the copy
            // goes to ChangeProperties; it is destroyed and freed in every case, so
            // ChangeProperties must take what it needs before returning.
            Logic.Extention.EditorUnitInfo* copy = (Logic.Extention.EditorUnitInfo*)Module1.CopyConstructUnit((Logic.Extention.CommonUnitInfo*)Module1.@new((uint)sizeof(Logic.Extention.EditorUnitInfo)), &mapUnit->common);
            bool ok;
            using (PropertiesF f = new PropertiesF())
            {
                f.SetUnit(copy, flags);
                ok = f.ShowDialog(MapEditor.Get.GetMainF()) == DialogResult.OK;
                if (ok)
                {
                    f.StoreUnit();
                    MapEditor.Get.ChangeProperties(copy);
                }
            }
            Module1.DestroyUnit(&copy->common);
            Module1.delete(copy);
            return ok;
        }

        /// <summary>
        /// Edits a unit kept off the map (a deployment entry, GameUnitInfo* passed as int) in place.
        /// </summary>
        public static unsafe bool ShowDeployUnitProperties(int deployUnit, int flags)
        {
            using (PropertiesF f = new PropertiesF())
            {
                // The int is used as a pointer to the entry, which is edited directly. Cancel
                // returns before StoreUnit and leaves the entry unchanged; the using block
                // disposes the form on both returns.
                f.SetUnit((Logic.Extention.EditorUnitInfo*)deployUnit, flags);
                if (f.ShowDialog(MapEditor.Get.GetMainF()) != DialogResult.OK)
                    return false;
                f.StoreUnit();
                return true;
            }
        }

        /// <summary>
        /// Edits a building (bld) or else a location (loc) of the map: name, localized name, direction and
        /// a building's fraction; on OK the change goes to the map as an undoable action.
        /// </summary>
        public static unsafe bool ShowStructProperties(Logic.Extention.Settlement* bld, Logic.Extention.AltLocation* loc)
        {
            // Exactly one copy is made: a building copy when bld is non-null, else a location copy
            // from loc. name, locName and orient then point into that copy, so the code below
            // serves both.
            Logic.Extention.Settlement* b = bld == null ? null : Module1.ConstructSettlement((Logic.Extention.Settlement*)Module1.@new((uint)sizeof(Logic.Extention.Settlement)), bld);
            Logic.Extention.AltLocation* l = bld != null ? null : Module1.ConstructAltLocation((Logic.Extention.AltLocation*)Module1.@new((uint)sizeof(Logic.Extention.AltLocation)), loc);
            NativeString* name = b != null ? &b->name : &l->name;
            NativeString* locName = b != null ? &b->locName : &l->locName;
            int* orient = b != null ? &b->orient : &l->orient;
            bool ok;
            using (PropertiesF f = new PropertiesF())
            {
                f.building = b;
                // Name, localized name and direction are always shown; faction only for buildings.
                // A location stays on neutral, and its faction is never written.
                f.InitVisibility((int)(Visibility.Direction | Visibility.LocName) | (b != null ? (int)Visibility.Fraction : 0));
                f.eName.Text = new string(Module1.GetCString(name));
                f.eLocName.Text = new string(Module1.GetCString(locName));
                f.SelectFractionByID(b != null ? b->fraction : 0);
                f.orient = *orient;
                f.ob.PushOrientButton(*orient);
                ok = f.ShowDialog(MapEditor.Get.GetMainF()) == DialogResult.OK;
                if (ok)
                {
                    Module1.AssignString(name, f.eName.Text);
                    Module1.AssignString(locName, f.eLocName.Text);
                    *orient = f.orient;
                    // Both change objects carry a copy's address as an int; only the one matching
                    // the copy is submitted, and the other holds null.
                    BuildingPropsChange a = new BuildingPropsChange();
                    LocationPropsChange p = new LocationPropsChange();
                    a.props = (int)b;
                    p.props = (int)l;
                    if (b != null)
                    {
                        b->fraction = f.fractionID;
                        MapEditor.Get.ChangeProperties(&a);
                    }
                    else
                        MapEditor.Get.ChangeProperties(&p);
                }
            }
            // The copy is destroyed whatever the result, after ChangeProperties has run.
            if (b != null)
                Module1.DestroySettlement(b);
            else
                Module1.DestroyAltLocation(l);
            Module1.delete(b != null ? (void*)b : l);
            return ok;
        }

        /// <summary>
        /// Fills every control from the record. Order matters: the type lists must be filled before
        /// SelectType and the difficulty combos, and the upgrade table name must be set before
        /// FillUpgradeTable.
        /// </summary>
        unsafe void SetUnit(Logic.Extention.EditorUnitInfo* u, int flags)
        {
            unit = u;
            Logic.Extention.CommonUnitInfo* c = &u->common;
            InitVisibility(flags);
            tabs.SelectedIndex = 0;     // Mono keeps no page current after SelectedTab = null: tab clicks would not switch

            DocResource_UnitCollection* units = MapEditor.Get.GetUnitsResources();
            // typeNames and the four combos share this order, so a combo index is also an index
            // into typeNames and into the unit type list.
            int count = units->Array->Count(4);
            typeNames = new string[count];
            for (int i = 0; i < count; i++)
                typeNames[i] = new string(Module1.GetCString(&units->View(i)->Name));
            foreach (ComboBox cb in new ComboBox[] { cbType, cbLevelEasy, cbLevelNormal, cbLevelHard })
            {
                cb.Items.Clear();
                cb.Items.AddRange(typeNames);
            }

            eName.Text = new string(Module1.GetCString(&c->name));
            eLocName.Text = new string(Module1.GetCString(&c->remoteName));
            string type = new string(Module1.GetCString(&c->type));
            SelectType(type);
            DocResource_Unit* res = units->findResource(&c->type);
            if (res != null && res->ImageIndex >= 0 && res->ImageIndex < DocResourceRepository.Get.GetBigImages().Images.Count)
                pbIcon.Image = DocResourceRepository.Get.GetBigImages().Images[res->ImageIndex];
            // The level-up table is found by the unit type name.
            Module1.AssignString(upgradeTableName, type);
            FillUpgradeTable(upgradeTableName);

            SelectFractionByID(c->player);
            selectedDivision = c->division;
            // A division outside 0..8 is shown and stored as 0.
            SelectDivision(c->division);
            orient = c->orient;
            ob.PushOrientButton(orient);

            for (int d = 0; d < 3; d++)
            {
                ComboBox cb = GetUnitTypeEdit(d);
                // A stored level outside the list falls back to the unit's own type. If that type
                // is not listed either, IndexOf gives -1, and the difficulty handler below copies
                // Hard's selection into enabled empty combos.
                cb.SelectedIndex = c->level[d] >= 0 && c->level[d] < count ? c->level[d] : cb.Items.IndexOf(type);
                // Example: with the designer range 0..1000, 1200 becomes 1000 and -5 becomes 0.
                GetExpEdit(d).Value = Clamp(GetExpEdit(d), c->experience[d]);
            }
            edExpDeploy.Value = Clamp(edExpDeploy, c->experience[3]);
            // Values outside 0..2 fall back to 2 (all difficulties).
            barDifficultyLevel.Value = c->visibility >= 0 && c->visibility <= 2 ? c->visibility : 2;
            // Called directly because setting Value to the value the bar already holds raises no
            // ValueChanged, yet the combos must still be enabled and filled.
            barDifficultyLevel_ValueChanged(null, null);

            // The select boxes are built per unit from the record. StoreUnit and OnTest use them,
            // so SetUnit must run first.
            perksBox = new UnitPerksSelectBox(c);
            gbInitPerks.Controls.Add(perksBox);
            spellsBox = new UnitSpellsSelectBox(&c->type, c);
            tpSpells.Controls.Add(spellsBox);
            arsBox = new UnitArtefactsSelectBox(c);
            tpArtefacts.Controls.Add(arsBox);
        }

        static decimal Clamp(NumericUpDown ed, int v)
        {
            return Math.Max(ed.Minimum, Math.Min(ed.Maximum, v));
        }

        // Writes the controls back into the unit.
        unsafe void StoreUnit()
        {
            // No selection in cbType keeps the record's type. Levels are stored as combo indices,
            // so an empty combo is written as -1.
            Logic.Extention.CommonUnitInfo* c = &unit->common;
            Module1.AssignString(&c->name, eName.Text);
            Module1.AssignString(&c->remoteName, eLocName.Text);
            if (cbType.SelectedIndex >= 0)
                Module1.AssignString(&c->type, typeNames[cbType.SelectedIndex]);
            c->player = fractionID;
            c->division = selectedDivision;
            c->orient = orient;
            for (int d = 0; d < 3; d++)
            {
                c->level[d] = GetUnitTypeEdit(d).SelectedIndex;
                c->experience[d] = (int)GetExpEdit(d).Value;
            }
            c->experience[3] = (int)edExpDeploy.Value;
            // Stored as the raw bar value, the same scale SetUnit reads back.
            c->visibility = barDifficultyLevel.Value;
            perksBox.Apply(c);
            spellsBox.Apply(&c->spells);
            arsBox.Apply(c);
        }

        // Neutral first (fraction id 0), then the factions of the scenario in their order, as
        // Module1.GetScenarioEntry maps combo positions to ids.
        unsafe void FillFractionList()
        {
            cbFraction.Items.Clear();
            cbFraction.Items.Add(Localization.EditorLocManager.Get.GetLocalized("#propNeutral", false, false));
            Logic.ScenarioFractions* fractions = Module1.GetScenarioFractions(Module1.GetDocumentScenario(Module1.GetMapDocument()));
            for (int i = 0; i < fractions->Count; i++)
            {
                Logic.Fraction* f = fractions->At(i);
                string name = Localization.EditorLocManager.Get.GetLocalized(&f->locName, false, true);
                // Falls back to the raw name when the localized lookup returns an empty string.
                cbFraction.Items.Add(name.Length != 0 ? name : new string(Module1.GetCString(&f->name)));
            }
        }

        // Divisions 1..8 of a faction (0: none); their names are kept in divNameList.
        unsafe void FillDivisionList()
        {
            // Dispose calls the same routine before deleting the vector; here it runs before the
            // nine names are pushed again.
            Module1.FreeEntries28(divNameList);
            cbDivision.Items.Clear();
            // Nine entries: index 0 is '-' (none) and 1..8 are their numbers, so a combo index
            // equals the division number.
            for (int i = 0; i <= 8; i++)
            {
                string name = i == 0 ? "-" : i.ToString();
                Module1.StringVector_push_back(divNameList, name);
                cbDivision.Items.Add(name);
            }
        }

        /// <summary>
        /// Stores the id even when no combo position maps to it; the combo then keeps its old
        /// selection. Neutral shows the system control color.
        /// </summary>
        unsafe void SelectFractionByID(int id)
        {
            fractionID = id;
            for (int i = 0; i < cbFraction.Items.Count; i++)
                if (Module1.GetScenarioEntry(Module1.GetMapDocument(), i) == id)
                {
                    // Setting SelectedIndex raises OnFractionChanged, which calls back here with
                    // the same id; this test stops the second round at once.
                    if (cbFraction.SelectedIndex != i)
                        cbFraction.SelectedIndex = i;
                    break;
                }
            pFractionColor.BackColor = id == 0 ? SystemColors.Control : Module1.GetFractionColor(Module1.GetMapDocument(), id);
        }

        void SelectDivision(int division)
        {
            // Any index outside the list becomes 0 ('-'); the inequality test below ends the round
            // trip through OnDivisionChanged after one step.
            if (division < 0 || division >= cbDivision.Items.Count)
                division = 0;
            selectedDivision = division;
            if (cbDivision.SelectedIndex != division)
                cbDivision.SelectedIndex = division;
        }

        // Level-up table of the unit type: one row per level with the perks/spells offered.
        unsafe void FillUpgradeTable(NativeString* tableName)
        {
            // A type without a table (null) gives 0 levels: only the header row is built and Test
            // is disabled.
            std.LevelList* m = UpgradeInfo.Get.Find(tableName);
            int levels = m == null ? 0 : (int)m->size();
            // One column for the level number plus the largest number of offers on any level.
            // Example: levels offering 3 and 1 items give 4 columns and 3 rows, headed
            // #lvlCurrent, 1, 2, 3.
            int columns = 1;
            for (int l = 1; l <= levels; l++)
                columns = Math.Max(columns, (int)UpgradeInfo.Get.Level(m, l)->size() + 1);
            DotNetLib.GridBuilder gb = new DotNetLib.GridBuilder();
            gb.BeginBuild(grLevelUpPerks, levels + 1, columns);
            gb.AddHeader("#lvlCurrent");
            for (int i = 1; i < columns; i++)
                gb.AddHeader(i.ToString());
            for (int l = 1; l <= levels; l++)
            {
                gb.NewRow();
                gb.AddFixedCell(l.ToString());
                StringVector* offered = UpgradeInfo.Get.Level(m, l);
                for (uint i = 0; i < offered->size(); i++)
                    gb.AddFixedCell(UpgradeName(offered->_First + i));
            }
            gb.EndBuild();
            bLevelUpTest.Enabled = levels > 0;
        }

        // Localized name of a perk or spell (upgradeNames: " ", perks, spells).
        unsafe string UpgradeName(NativeString* name)
        {
            // Perks are searched first, so a name in both lists shows the perk's text; a name in
            // neither list is shown raw.
            int idx = PerkList.Get.FindByName(name);
            if (idx >= 0)
                return upgradeNames[idx + 1];
            idx = SpellList.Get.FindByName(name);
            if (idx >= 0)
                return upgradeNames[perksCount + 1 + idx];
            return new string(Module1.GetCString(name));
        }

        private void OnLocNameSelect(object sender, EventArgs e)
        {
            // Null, meaning the dialog was cancelled, keeps the current text.
            string key = LocKeySelectF.SelectKey(this, eLocName.Text);
            if (key != null)
                eLocName.Text = key;
        }

        // Tries the level-up table with the perks chosen on the Perks tab.
        private unsafe void OnTest(object sender, EventArgs e)
        {
            // Temporary native vector of the selected perks' names, started like divNameList and
            // released after LevelUpF returns. Only SetUnit sets perksBox, and the Perks tab
            // holding this button is removed for dialogs without perks.
            StringVector* perks = (StringVector*)Module1.@new((uint)sizeof(StringVector));
            *(int*)((byte*)perks + 4) = *(int*)((byte*)perks + 8) = *(int*)((byte*)perks + 12) = 0;
            for (int i = 0; i < perksBox.GetSelectedItemsCount(); i++)
                Module1.StringVector_push_back(perks, &PerkList.Get.GetInfo(perksBox.GetSelectedTag(i))->name);
            LevelUpF.ShowLevelUp(UpgradeInfo.Get.Find(upgradeTableName), perks, this);
            Module1.FreeEntries28(perks);
            Module1.delete(perks);
        }
    }
}

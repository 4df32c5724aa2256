namespace MapEditor2
{
    using Microsoft.VisualC;
    using std;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    [DesignerCategory("Form")]
    internal partial class MainF : Form
    {
        private MainMenu mnMain;
        private FolderBrowserDialog dlgFolders;
        private Panel pMain;
        private ImageList imgMainToolbar;
        private ToolBar tbMain;
        private Panel pToolbar;
        private MenuItem mnShowBorder;
        private StatusBar sbMain;
        private StatusBarPanel sbpInfo;
        private StatusBarPanel sbpMousePos;
        private MenuItem mnZoom1x;
        private MenuItem mnZoom2x;
        private MenuItem menuItem32;
        private MenuItem menuItem28;
        private MenuItem menuItem38;
        private MenuItem cmnNameSelect;
        private MenuItem cmnDeleteObject;
        private MenuItem cmnFractionSelect;
        private ContextMenu cmnMap;
        private MenuItem mnEditDiffEasy;
        private MenuItem mnEditDiffNormal;
        private MenuItem mnEditDiffHard;
        private MenuItem mnEditDiffSynchro;
        private MenuItem menuItem29;
        private MenuItem menuItem30;
        private MenuItem menuItem31;
        private MenuItem menuItem34;
        private MenuItem menuItem35;
        private MenuItem menuItem36;
        private MenuItem cmnOrient;
        private MenuItem cmnExpEdit;
        private MenuItem mnFileRunWithGame;
        private MenuItem mnFileSave;
        private MenuItem mnMRUList;
        private MenuItem mnShowNames;
        private MenuItem mnUndo;
        private MenuItem mnRedo;
        private MenuItem mnHistory;
        private MenuItem mnHotKeys;
        private MenuItem mFile;
        private MenuItem mnFileNew;
        private MenuItem mnFileOpen;
        private MenuItem mnFileReopen;
        private MenuItem mnFileGenerate;
        private MenuItem mnFileSaveAs;
        private MenuItem mnFileExit;
        private MenuItem mEdit;
        private MenuItem mDifficulty;
        private MenuItem mnEditPreferences;
        private MenuItem mView;
        private MenuItem mMap;
        private MenuItem mHelp;
        private MenuItem mZoom;
        private MenuItem mnRepaint;
        private MenuItem mnMapSizes;
        private MenuItem mnHelpContents;
        private MenuItem mnAbout;
        private MenuItem mnSeparator0;
        private MenuItem mnSeparator1;
        private MenuItem mnSeparator2;
        private MenuItem mnSeparator3;
        private MenuItem mnSeparator4;
        private MenuItem mnSeparator5;
        private MenuItem mnSeparator6;
        private MenuItem mnSeparator7;
        private MenuItem mnSeparator8;
        private MenuItem mnSeparator9;
        private MenuItem mnMapFractions;
        private MenuItem menuItem1;
        private MenuItem cmdTypeSelect;
        private MenuItem cmnLocTypeSelect;
        private MenuItem cmnCopy;
        private MenuItem cmnCut;
        private MenuItem cmnPaste;
        private MenuItem menuItem2;
        private MenuItem cmnUnit;
        private MenuItem cmnBuilding;
        private MenuItem cmnLocation;
        private MenuItem menuItem5;
        private MenuItem cmnUnitProps;
        private MenuItem cmnUnitCopy;
        private MenuItem cmnUnitCut;
        private MenuItem cmnUnitPaste;
        private MenuItem cmnUnitRemove;
        private MenuItem cmnBuildingProps;
        private MenuItem cmnBuildingCopy;
        private MenuItem cmnBuildingCut;
        private MenuItem cmnBuildingPaste;
        private MenuItem cmnBuildingRemove;
        private MenuItem cmnLocationProps;
        private MenuItem cmnLocationCopy;
        private MenuItem cmnLocationCut;
        private MenuItem cmnLocationPaste;
        private MenuItem cmnLocationRemove;
        private MenuItem cmnBuildingSep1;
        private MenuItem cmnBuildingSep2;
        private MenuItem cmnLocationSep1;
        private MenuItem cmnLocationSep2;
        private MenuItem cmnUnitSep1;
        private MenuItem cmnUnitSep2;
        private MenuItem cmnAir;
        private MenuItem cmnAirProps;
        private MenuItem cmnAirSep1;
        private MenuItem cmnAirCopy;
        private MenuItem cmnAirCut;
        private MenuItem cmnAirPaste;
        private MenuItem cmnAirSep;
        private MenuItem cmnAirRemove;
        private MenuItem mnTestFrame;
        private MenuItem mnMapUnits;
        private MenuItem mnPolicies;
        private MenuItem menuItem3;
        private MenuItem menuItem4;
        private MenuItem menuItem6;
        private Splitter treeSplitter;
        private Panel pLeft;
        private TreeView tvResources;
        private MenuItem menuItem7;
        private MenuItem menuItem8;
        private MenuItem mnLocReload;
        private StatusBarPanel sbpUnitCount;
        private GroupBox grpObjectTree;
        private GroupBox grpInfo;
        private PictureBox imgInfoLandType;
        private Label lbInfoLandPos;
        private Label lbInfoLandType;
        private Panel pInfoTerrain;
        private Panel pInfoStruct;
        private Label lbInfoStructType;
        private PictureBox imgInfoStructType;
        private Panel panel1;
        private PictureBox imgInfoLand;
        private Panel panel2;
        private PictureBox imgInfoAir;
        private Label lbInfoLand;
        private Label lbInfoAir;
        private Panel panel3;
        private ProgressBar pbUnitInfo;
        private Panel pUnitInfo;
        private Label lbUnitInfo;
        private ToolTip ttMain;
        private Label lbTooManyUnits;
        private IContainer components;
        private unsafe MapDocument* document;
        private ToolBarButton tbNew;
        private ToolBarButton tbOpen;
        private ToolBarButton tbOpenRecent;
        private ToolBarButton tbSave;
        private ToolBarButton tbGenerate;
        private ToolBarButton tbPlay;
        private ToolBarButton tbUndo;
        private ToolBarButton tbRedo;
        private ToolBarButton tbZoom1x;
        private ToolBarButton tbZoom2x;
        private ToolBarButton tbShowBorder;
        private ToolBarButton tbRefreshView;
        private ToolBarButton tbShowNames;
        private ToolBarButton tbShowLocNames;
        private ToolBarButton tbShowDeploy;
        private ToolBarButton tbLayerTerrain;
        private ToolBarButton tbLayerDecor;
        private ToolBarButton tbLayerUnitsLand;
        private ToolBarButton tbLayerUnitsAir;
        private ToolBarButton tbLayerUnitsBuild;
        private ToolBarButton tbLayerUnitsDeploy;
        private ToolBarButton tbDiffEasy;
        private ToolBarButton tbDiffNormal;
        private ToolBarButton tbDiffHard;
        private ToolBarButton tbVerHistory;
        private DotNetLib.FormRestore autoRestore;
        private Point msPos;
        private bool leftButton;
        private bool rightButton;
        private int scrollOffs;
        private bool wasScrolled;
        private Point scrollPos;
        private Image ctxTerrain;
        private Image ctxBuild;
        private Image ctxLandUnit;
        private Image ctxAirUnit;

        public MainF()
        {
            this.InitializeComponent();
            this.SetUpMainWindow();
        }

        protected override unsafe void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(typeof(MainF));
            this.mnMain = new MainMenu();
            this.mFile = new MenuItem();
            this.mnFileNew = new MenuItem();
            this.mnFileOpen = new MenuItem();
            this.mnFileReopen = new MenuItem();
            this.mnSeparator0 = new MenuItem();
            this.mnFileGenerate = new MenuItem();
            this.mnFileRunWithGame = new MenuItem();
            this.mnSeparator1 = new MenuItem();
            this.mnFileSave = new MenuItem();
            this.mnFileSaveAs = new MenuItem();
            this.mnSeparator2 = new MenuItem();
            this.mnMRUList = new MenuItem();
            this.mnSeparator3 = new MenuItem();
            this.mnFileExit = new MenuItem();
            this.mEdit = new MenuItem();
            this.mnUndo = new MenuItem();
            this.mnRedo = new MenuItem();
            this.mnSeparator4 = new MenuItem();
            this.mDifficulty = new MenuItem();
            this.mnEditDiffEasy = new MenuItem();
            this.mnEditDiffNormal = new MenuItem();
            this.mnEditDiffHard = new MenuItem();
            this.mnSeparator9 = new MenuItem();
            this.mnEditDiffSynchro = new MenuItem();
            this.mnSeparator5 = new MenuItem();
            this.mnEditPreferences = new MenuItem();
            this.mView = new MenuItem();
            this.mZoom = new MenuItem();
            this.mnZoom1x = new MenuItem();
            this.mnZoom2x = new MenuItem();
            this.mnSeparator6 = new MenuItem();
            this.mnShowBorder = new MenuItem();
            this.mnShowNames = new MenuItem();
            this.mnSeparator7 = new MenuItem();
            this.mnRepaint = new MenuItem();
            this.mMap = new MenuItem();
            this.mnMapSizes = new MenuItem();
            this.mnMapFractions = new MenuItem();
            this.mnMapUnits = new MenuItem();
            this.mnPolicies = new MenuItem();
            this.menuItem8 = new MenuItem();
            this.mnLocReload = new MenuItem();
            this.menuItem3 = new MenuItem();
            this.menuItem4 = new MenuItem();
            this.menuItem6 = new MenuItem();
            this.menuItem7 = new MenuItem();
            this.mHelp = new MenuItem();
            this.mnHelpContents = new MenuItem();
            this.mnHistory = new MenuItem();
            this.mnHotKeys = new MenuItem();
            this.mnSeparator8 = new MenuItem();
            this.mnAbout = new MenuItem();
            this.mnTestFrame = new MenuItem();
            this.dlgFolders = new FolderBrowserDialog();
            this.pMain = new Panel();
            this.imgMainToolbar = new ImageList(this.components);
            this.pToolbar = new Panel();
            this.tbMain = new ToolBar();
            this.panel3 = new Panel();
            this.pUnitInfo = new Panel();
            this.lbTooManyUnits = new Label();
            this.pbUnitInfo = new ProgressBar();
            this.lbUnitInfo = new Label();
            this.sbMain = new StatusBar();
            this.sbpInfo = new StatusBarPanel();
            this.sbpMousePos = new StatusBarPanel();
            this.sbpUnitCount = new StatusBarPanel();
            this.cmnMap = new ContextMenu();
            this.cmnUnit = new MenuItem();
            this.cmnUnitProps = new MenuItem();
            this.cmnUnitSep1 = new MenuItem();
            this.cmnUnitCopy = new MenuItem();
            this.cmnUnitCut = new MenuItem();
            this.cmnUnitPaste = new MenuItem();
            this.cmnUnitSep2 = new MenuItem();
            this.cmnUnitRemove = new MenuItem();
            this.cmnAir = new MenuItem();
            this.cmnAirProps = new MenuItem();
            this.cmnAirSep1 = new MenuItem();
            this.cmnAirCopy = new MenuItem();
            this.cmnAirCut = new MenuItem();
            this.cmnAirPaste = new MenuItem();
            this.cmnAirSep = new MenuItem();
            this.cmnAirRemove = new MenuItem();
            this.cmnBuilding = new MenuItem();
            this.cmnBuildingProps = new MenuItem();
            this.cmnBuildingSep1 = new MenuItem();
            this.cmnBuildingCopy = new MenuItem();
            this.cmnBuildingCut = new MenuItem();
            this.cmnBuildingPaste = new MenuItem();
            this.cmnBuildingSep2 = new MenuItem();
            this.cmnBuildingRemove = new MenuItem();
            this.cmnLocation = new MenuItem();
            this.cmnLocationProps = new MenuItem();
            this.cmnLocationSep1 = new MenuItem();
            this.cmnLocationCopy = new MenuItem();
            this.cmnLocationCut = new MenuItem();
            this.cmnLocationPaste = new MenuItem();
            this.cmnLocationSep2 = new MenuItem();
            this.cmnLocationRemove = new MenuItem();
            this.menuItem5 = new MenuItem();
            this.cmnNameSelect = new MenuItem();
            this.cmnFractionSelect = new MenuItem();
            this.menuItem1 = new MenuItem();
            this.cmdTypeSelect = new MenuItem();
            this.cmnLocTypeSelect = new MenuItem();
            this.menuItem32 = new MenuItem();
            this.cmnOrient = new MenuItem();
            this.menuItem29 = new MenuItem();
            this.menuItem30 = new MenuItem();
            this.menuItem31 = new MenuItem();
            this.menuItem34 = new MenuItem();
            this.menuItem35 = new MenuItem();
            this.menuItem36 = new MenuItem();
            this.menuItem28 = new MenuItem();
            this.cmnExpEdit = new MenuItem();
            this.menuItem38 = new MenuItem();
            this.cmnCopy = new MenuItem();
            this.cmnCut = new MenuItem();
            this.cmnPaste = new MenuItem();
            this.menuItem2 = new MenuItem();
            this.cmnDeleteObject = new MenuItem();
            this.treeSplitter = new Splitter();
            this.pLeft = new Panel();
            this.grpObjectTree = new GroupBox();
            this.tvResources = new TreeView();
            this.grpInfo = new GroupBox();
            this.panel2 = new Panel();
            this.lbInfoAir = new Label();
            this.imgInfoAir = new PictureBox();
            this.panel1 = new Panel();
            this.lbInfoLand = new Label();
            this.imgInfoLand = new PictureBox();
            this.pInfoStruct = new Panel();
            this.lbInfoStructType = new Label();
            this.imgInfoStructType = new PictureBox();
            this.pInfoTerrain = new Panel();
            this.lbInfoLandPos = new Label();
            this.lbInfoLandType = new Label();
            this.imgInfoLandType = new PictureBox();
            this.ttMain = new ToolTip(this.components);
            this.pToolbar.SuspendLayout();
            this.panel3.SuspendLayout();
            this.pUnitInfo.SuspendLayout();
            this.sbpInfo.BeginInit();
            this.sbpMousePos.BeginInit();
            this.sbpUnitCount.BeginInit();
            this.pLeft.SuspendLayout();
            this.grpObjectTree.SuspendLayout();
            this.grpInfo.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pInfoStruct.SuspendLayout();
            this.pInfoTerrain.SuspendLayout();
            base.SuspendLayout();
            MenuItem[] items = new MenuItem[] { this.mFile, this.mEdit, this.mView, this.mMap, this.menuItem8, this.menuItem3, this.mHelp };
            this.mnMain.MenuItems.AddRange(items);
            this.mFile.Index = 0;
            items = new MenuItem[] { this.mnFileNew, this.mnFileOpen, this.mnFileReopen, this.mnSeparator0, this.mnFileGenerate, this.mnFileRunWithGame, this.mnSeparator1, this.mnFileSave, this.mnFileSaveAs, this.mnSeparator2, this.mnMRUList, this.mnSeparator3, this.mnFileExit };
            this.mFile.MenuItems.AddRange(items);
            this.mFile.Text = "#menuFile";
            this.mFile.Popup += new EventHandler(this.RebuildMRUList);
            this.mnFileNew.Index = 0;
            this.mnFileNew.Text = "#mainNew";
            this.mnFileNew.Click += new EventHandler(this.MenuFileNew);
            this.mnFileOpen.Index = 1;
            this.mnFileOpen.Text = "#menuOpen";
            this.mnFileOpen.Click += new EventHandler(this.MenuFileOpen);
            this.mnFileReopen.Enabled = false;
            this.mnFileReopen.Index = 2;
            this.mnFileReopen.Text = "#menuReopen";
            this.mnFileReopen.Click += new EventHandler(this.MenuFileReload);
            this.mnSeparator0.Index = 3;
            this.mnSeparator0.Text = "-";
            this.mnFileGenerate.Index = 4;
            this.mnFileGenerate.Text = "#mainGenerate";
            this.mnFileGenerate.Click += new EventHandler(this.MenuFileGenerate);
            this.mnFileRunWithGame.Index = 5;
            this.mnFileRunWithGame.Text = "#mainPlay";
            this.mnFileRunWithGame.Click += new EventHandler(this.MenuFileRunWithGame);
            this.mnSeparator1.Index = 6;
            this.mnSeparator1.Text = "-";
            this.mnFileSave.Index = 7;
            this.mnFileSave.Text = "#menuSave";
            this.mnFileSave.Click += new EventHandler(this.MenuFileSave);
            this.mnFileSaveAs.Index = 8;
            this.mnFileSaveAs.Text = "#menuSaveAs";
            this.mnFileSaveAs.Click += new EventHandler(this.MenuFileSaveAs);
            this.mnSeparator2.Index = 9;
            this.mnSeparator2.Text = "-";
            this.mnMRUList.Index = 10;
            this.mnMRUList.Text = "#menuRecent";
            this.mnSeparator3.Index = 11;
            this.mnSeparator3.Text = "-";
            this.mnFileExit.Index = 12;
            this.mnFileExit.Text = "#menuClose";
            this.mnFileExit.Click += new EventHandler(this.MenuFileExit);
            this.mEdit.Index = 1;
            items = new MenuItem[] { this.mnUndo, this.mnRedo, this.mnSeparator4, this.mDifficulty, this.mnSeparator5, this.mnEditPreferences };
            this.mEdit.MenuItems.AddRange(items);
            this.mEdit.Text = "#menuEdit";
            this.mnUndo.Index = 0;
            this.mnUndo.Shortcut = Shortcut.CtrlZ;
            this.mnUndo.Text = "#edUndo";
            this.mnUndo.Click += new EventHandler(this.MenuEditUndo);
            this.mnRedo.Index = 1;
            this.mnRedo.Shortcut = Shortcut.CtrlY;
            this.mnRedo.Text = "#edRedo";
            this.mnRedo.Click += new EventHandler(this.MenuEditRedo);
            this.mnSeparator4.Index = 2;
            this.mnSeparator4.Text = "-";
            this.mDifficulty.Index = 3;
            items = new MenuItem[] { this.mnEditDiffEasy, this.mnEditDiffNormal, this.mnEditDiffHard, this.mnSeparator9, this.mnEditDiffSynchro };
            this.mDifficulty.MenuItems.AddRange(items);
            this.mDifficulty.Text = "#mainDifficulty";
            this.mnEditDiffEasy.Index = 0;
            this.mnEditDiffEasy.Text = "#edEasy";
            this.mnEditDiffEasy.Click += new EventHandler(this.MenuEditDiffEasy);
            this.mnEditDiffNormal.Index = 1;
            this.mnEditDiffNormal.Text = "#edNormal";
            this.mnEditDiffNormal.Click += new EventHandler(this.MenuEditDiffNormal);
            this.mnEditDiffHard.Index = 2;
            this.mnEditDiffHard.Text = "#edHard";
            this.mnEditDiffHard.Click += new EventHandler(this.MenuEditDiffHard);
            this.mnSeparator9.Index = 3;
            this.mnSeparator9.Text = "-";
            this.mnEditDiffSynchro.Index = 4;
            this.mnEditDiffSynchro.Text = "#mainDifficultySync";
            this.mnEditDiffSynchro.Click += new EventHandler(this.MenuEditDiffSynchronize);
            this.mnSeparator5.Index = 4;
            this.mnSeparator5.Text = "-";
            this.mnEditPreferences.Index = 5;
            this.mnEditPreferences.Text = "#mainOptions";
            this.mnEditPreferences.Click += new EventHandler(this.MenuEditOptions);
            this.mView.Index = 2;
            items = new MenuItem[] { this.mZoom, this.mnSeparator6, this.mnShowBorder, this.mnShowNames, this.mnSeparator7, this.mnRepaint };
            this.mView.MenuItems.AddRange(items);
            this.mView.Text = "#mainView";
            this.mZoom.Index = 0;
            items = new MenuItem[] { this.mnZoom1x, this.mnZoom2x };
            this.mZoom.MenuItems.AddRange(items);
            this.mZoom.Text = "#mainScale";
            this.mnZoom1x.Index = 0;
            this.mnZoom1x.Text = "#mainScale1";
            this.mnZoom1x.Click += new EventHandler(this.MenuViewZoom1x);
            this.mnZoom2x.Index = 1;
            this.mnZoom2x.Text = "#mainScale2";
            this.mnZoom2x.Click += new EventHandler(this.MenuViewZoom2x);
            this.mnSeparator6.Index = 1;
            this.mnSeparator6.Text = "-";
            this.mnShowBorder.Index = 2;
            this.mnShowBorder.Text = "#mainBorder";
            this.mnShowBorder.Click += new EventHandler(this.MenuViewBorder);
            this.mnShowNames.Index = 3;
            this.mnShowNames.Text = "#mainMessages";
            this.mnShowNames.Click += new EventHandler(this.MenuViewNames);
            this.mnSeparator7.Index = 4;
            this.mnSeparator7.Text = "-";
            this.mnRepaint.Index = 5;
            this.mnRepaint.Shortcut = Shortcut.F5;
            this.mnRepaint.Text = "#mainRefresh";
            this.mnRepaint.Click += new EventHandler(this.MenuViewRefresh);
            this.mMap.Index = 3;
            items = new MenuItem[] { this.mnMapSizes, this.mnMapFractions, this.mnPolicies, this.mnMapUnits };
            this.mMap.MenuItems.AddRange(items);
            this.mMap.Text = "#mainMap";
            this.mnMapSizes.Index = 0;
            this.mnMapSizes.Text = "#mainMapSize";
            this.mnMapSizes.Click += new EventHandler(this.MenuMapSize);
            this.mnMapFractions.Index = 1;
            this.mnMapFractions.Text = "#mainFractions";
            this.mnMapFractions.Click += new EventHandler(this.MenuMapFractions);
            this.mnPolicies.Index = 2;
            this.mnPolicies.Text = "#mainPolicies";
            this.mnPolicies.Click += new EventHandler(this.MenuPolicies);
            this.mnMapUnits.Index = 2;
            this.mnMapUnits.Text = "#mainUnits";
            this.mnMapUnits.Click += new EventHandler(this.MenuMapUnits);
            this.menuItem8.Index = 4;
            items = new MenuItem[] { this.mnLocReload };
            this.menuItem8.MenuItems.AddRange(items);
            this.menuItem8.Text = "#menuLocalization";
            this.mnLocReload.Index = 0;
            this.mnLocReload.Text = "#menuReload";
            this.mnLocReload.Click += new EventHandler(this.mnLocReload_Click);
            this.menuItem3.Index = 5;
            items = new MenuItem[] { this.menuItem4, this.menuItem6, this.menuItem7 };
            this.menuItem3.MenuItems.AddRange(items);
            this.menuItem3.Text = "#menuModule";
            this.menuItem4.Checked = true;
            this.menuItem4.Index = 0;
            this.menuItem4.Shortcut = Shortcut.F5;
            this.menuItem4.Text = "#menuMapEditor";
            this.menuItem6.Index = 1;
            this.menuItem6.Shortcut = Shortcut.F6;
            this.menuItem6.Text = "#menuTriggerEditor";
            this.menuItem6.Click += new EventHandler(this.MenuMapTriggers);
            this.menuItem7.Index = 2;
            this.menuItem7.Shortcut = Shortcut.F7;
            this.menuItem7.Text = "#menuDialogEditor";
            this.menuItem7.Click += new EventHandler(this.MenuMapDialogs);
            this.mHelp.Index = 6;
            items = new MenuItem[] { this.mnHelpContents, this.mnHistory, this.mnHotKeys, this.mnSeparator8, this.mnAbout, this.mnTestFrame };
            this.mHelp.MenuItems.AddRange(items);
            this.mHelp.Text = "#mainHelp";
            this.mnHelpContents.Enabled = true;
            this.mnHelpContents.Index = 0;
            this.mnHelpContents.Text = "#mainHelpContents";
            this.mnHelpContents.Click += new EventHandler(this.MenuHelpContents);
            this.mnHistory.Index = 1;
            this.mnHistory.Text = "#mainHelpNew";
            this.mnHistory.Click += new EventHandler(this.MenuHelpWhatsNew);
            this.mnHotKeys.Enabled = false;
            this.mnHotKeys.Index = 2;
            this.mnHotKeys.Text = "#mainHelpHotKeys";
            this.mnHotKeys.Click += new EventHandler(this.MenuHelpHotkeys);
            this.mnSeparator8.Index = 3;
            this.mnSeparator8.Text = "-";
            this.mnAbout.Index = 4;
            this.mnAbout.Text = "#mainHelpAbout";
            this.mnAbout.Click += new EventHandler(this.MenuHelpAbout);
            this.mnTestFrame.Index = 5;
            this.mnTestFrame.Text = "#mainHelpTest";
            this.mnTestFrame.Visible = false;
            this.mnTestFrame.Click += new EventHandler(this.MenuHelpTest);
            this.dlgFolders.RootFolder = Environment.SpecialFolder.MyComputer;
            this.pMain.AutoScroll = true;
            this.pMain.AutoScrollMargin = new Size(5, 5);
            this.pMain.AutoScrollMinSize = new Size(100, 100);
            this.pMain.Dock = DockStyle.Fill;
            this.pMain.Location = new Point(0xcd, 30);
            this.pMain.Name = "pMain";
            this.pMain.Size = new Size(0x19d, 0x198);
            this.pMain.TabIndex = 1;
            this.imgMainToolbar.ColorDepth = ColorDepth.Depth32Bit;
            this.imgMainToolbar.ImageSize = new Size(0x10, 0x10);
            this.imgMainToolbar.TransparentColor = Color.Silver;
            this.pToolbar.Controls.Add(this.tbMain);
            this.pToolbar.Controls.Add(this.panel3);
            this.pToolbar.Dock = DockStyle.Top;
            this.pToolbar.Location = new Point(0, 0);
            this.pToolbar.Name = "pToolbar";
            this.pToolbar.Size = new Size(0x26a, 30);
            this.pToolbar.TabIndex = 2;
            this.tbMain.Appearance = ToolBarAppearance.Flat;
            this.tbMain.ButtonSize = new Size(0x10, 0x10);
            this.tbMain.Dock = DockStyle.Fill;
            this.tbMain.DropDownArrows = true;
            this.tbMain.ImageList = this.imgMainToolbar;
            this.tbMain.Location = new Point(0, 0);
            this.tbMain.Name = "tbMain";
            this.tbMain.ShowToolTips = true;
            this.tbMain.Size = new Size(0xee, 0x16);
            this.tbMain.TabIndex = 0;
            this.tbMain.ButtonClick += new ToolBarButtonClickEventHandler(this.ToolBarClick);
            this.panel3.BackColor = SystemColors.Control;
            this.panel3.Controls.Add(this.pUnitInfo);
            this.panel3.Controls.Add(this.lbUnitInfo);
            this.panel3.Dock = DockStyle.Right;
            this.panel3.ForeColor = SystemColors.ControlText;
            this.panel3.Location = new Point(0xee, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(380, 30);
            this.panel3.TabIndex = 1;
            this.pUnitInfo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.pUnitInfo.BorderStyle = BorderStyle.Fixed3D;
            this.pUnitInfo.Controls.Add(this.lbTooManyUnits);
            this.pUnitInfo.Controls.Add(this.pbUnitInfo);
            this.pUnitInfo.Location = new Point(0xeb, 5);
            this.pUnitInfo.Name = "pUnitInfo";
            this.pUnitInfo.Size = new Size(140, 20);
            this.pUnitInfo.TabIndex = 1;
            this.lbTooManyUnits.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0xcc);
            this.lbTooManyUnits.ForeColor = Color.Yellow;
            this.lbTooManyUnits.Location = new Point(0, 0);
            this.lbTooManyUnits.Name = "lbTooManyUnits";
            this.lbTooManyUnits.Size = new Size(0x7d, 0x12);
            this.lbTooManyUnits.TabIndex = 1;
            this.lbTooManyUnits.Text = "#mainTooManyUnits";
            this.lbTooManyUnits.Visible = false;
            this.pbUnitInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.pbUnitInfo.Location = new Point(5, 3);
            this.pbUnitInfo.Name = "pbUnitInfo";
            this.pbUnitInfo.Size = new Size(0x7d, 10);
            this.pbUnitInfo.TabIndex = 0;
            this.lbUnitInfo.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
            this.lbUnitInfo.Location = new Point(5, 5);
            this.lbUnitInfo.Name = "lbUnitInfo";
            this.lbUnitInfo.Size = new Size(0xe1, 0x17);
            this.lbUnitInfo.TabIndex = 0;
            this.lbUnitInfo.Text = "lbUnitInfo";
            this.sbMain.Location = new Point(0, 0x1b6);
            this.sbMain.Name = "sbMain";
            StatusBarPanel[] panels = new StatusBarPanel[] { this.sbpInfo, this.sbpMousePos, this.sbpUnitCount };
            this.sbMain.Panels.AddRange(panels);
            this.sbMain.ShowPanels = true;
            this.sbMain.Size = new Size(0x26a, 0x16);
            this.sbMain.TabIndex = 3;
            this.sbpInfo.BorderStyle = StatusBarPanelBorderStyle.None;
            this.sbpInfo.MinWidth = 150;
            this.sbpInfo.Width = 150;
            this.sbpMousePos.AutoSize = StatusBarPanelAutoSize.Contents;
            this.sbpMousePos.MinWidth = 150;
            this.sbpMousePos.Text = "sbpMousePos";
            this.sbpMousePos.Width = 150;
            this.sbpUnitCount.Text = "sbpUnitCount";
            this.sbpUnitCount.Width = 250;
            items = new MenuItem[] { 
                this.cmnUnit, this.cmnAir, this.cmnBuilding, this.cmnLocation, this.menuItem5, this.cmnNameSelect, this.cmnFractionSelect, this.cmdTypeSelect, this.cmnLocTypeSelect, this.menuItem32, this.cmnOrient, this.menuItem28, this.cmnExpEdit, this.menuItem38, this.cmnCopy, this.cmnCut, 
                this.cmnPaste, this.menuItem2, this.cmnDeleteObject
             };
            this.cmnMap.MenuItems.AddRange(items);
            this.cmnUnit.Index = 0;
            items = new MenuItem[] { this.cmnUnitProps, this.cmnUnitSep1, this.cmnUnitCopy, this.cmnUnitCut, this.cmnUnitPaste, this.cmnUnitSep2, this.cmnUnitRemove };
            this.cmnUnit.MenuItems.AddRange(items);
            this.cmnUnit.Text = "#edUnitLand";
            this.cmnUnitProps.Index = 0;
            this.cmnUnitProps.Text = "#edProperties";
            this.cmnUnitProps.Click += new EventHandler(this.MapCtxUnitProps);
            this.cmnUnitSep1.Index = 1;
            this.cmnUnitSep1.Text = "-";
            this.cmnUnitCopy.Index = 2;
            this.cmnUnitCopy.Text = "#edCopy";
            this.cmnUnitCopy.Click += new EventHandler(this.MapCtxGroundUnitCopy);
            this.cmnUnitCut.Index = 3;
            this.cmnUnitCut.Text = "#edCut";
            this.cmnUnitCut.Click += new EventHandler(this.MapCtxGroundUnitCut);
            this.cmnUnitPaste.Index = 4;
            this.cmnUnitPaste.Text = "#edPaste";
            this.cmnUnitPaste.Click += new EventHandler(this.MapCtxGroundUnitPaste);
            this.cmnUnitSep2.Index = 5;
            this.cmnUnitSep2.Text = "-";
            this.cmnUnitRemove.Index = 6;
            this.cmnUnitRemove.Text = "#edDelete";
            this.cmnUnitRemove.Click += new EventHandler(this.MapCtxGroundUnitRemove);
            this.cmnAir.Index = 1;
            items = new MenuItem[] { this.cmnAirProps, this.cmnAirSep1, this.cmnAirCopy, this.cmnAirCut, this.cmnAirPaste, this.cmnAirSep, this.cmnAirRemove };
            this.cmnAir.MenuItems.AddRange(items);
            this.cmnAir.Text = "#edUnitAir";
            this.cmnAirProps.Index = 0;
            this.cmnAirProps.Text = "#edProperties";
            this.cmnAirProps.Click += new EventHandler(this.MapCtxBirdProps);
            this.cmnAirSep1.Index = 1;
            this.cmnAirSep1.Text = "-";
            this.cmnAirCopy.Index = 2;
            this.cmnAirCopy.Text = "#edCopy";
            this.cmnAirCopy.Click += new EventHandler(this.MapCtxBirdCopy);
            this.cmnAirCut.Index = 3;
            this.cmnAirCut.Text = "#edCut";
            this.cmnAirCut.Click += new EventHandler(this.MapCtxBirdCut);
            this.cmnAirPaste.Index = 4;
            this.cmnAirPaste.Text = "#edPaste";
            this.cmnAirPaste.Click += new EventHandler(this.MapCtxBirdPaste);
            this.cmnAirSep.Index = 5;
            this.cmnAirSep.Text = "-";
            this.cmnAirRemove.Index = 6;
            this.cmnAirRemove.Text = "#edDelete";
            this.cmnAirRemove.Click += new EventHandler(this.MapCtxBirdRemove);
            this.cmnBuilding.Index = 2;
            items = new MenuItem[] { this.cmnBuildingProps, this.cmnBuildingSep1, this.cmnBuildingCopy, this.cmnBuildingCut, this.cmnBuildingPaste, this.cmnBuildingSep2, this.cmnBuildingRemove };
            this.cmnBuilding.MenuItems.AddRange(items);
            this.cmnBuilding.Text = "#edBuilding";
            this.cmnBuildingProps.Index = 0;
            this.cmnBuildingProps.Text = "#edProperties";
            this.cmnBuildingProps.Click += new EventHandler(this.MapCtxBuildingProps);
            this.cmnBuildingSep1.Index = 1;
            this.cmnBuildingSep1.Text = "-";
            this.cmnBuildingCopy.Index = 2;
            this.cmnBuildingCopy.Text = "#edCopy";
            this.cmnBuildingCopy.Click += new EventHandler(this.MapCtxBuildingCopy);
            this.cmnBuildingCut.Index = 3;
            this.cmnBuildingCut.Text = "#edCut";
            this.cmnBuildingCut.Click += new EventHandler(this.MapCtxBuildingCut);
            this.cmnBuildingPaste.Index = 4;
            this.cmnBuildingPaste.Text = "#edPaste";
            this.cmnBuildingPaste.Click += new EventHandler(this.MapCtxBuildingPaste);
            this.cmnBuildingSep2.Index = 5;
            this.cmnBuildingSep2.Text = "-";
            this.cmnBuildingRemove.Index = 6;
            this.cmnBuildingRemove.Text = "#edDelete";
            this.cmnBuildingRemove.Click += new EventHandler(this.MapCtxBuildingRemove);
            this.cmnLocation.Index = 3;
            items = new MenuItem[] { this.cmnLocationProps, this.cmnLocationSep1, this.cmnLocationCopy, this.cmnLocationCut, this.cmnLocationPaste, this.cmnLocationSep2, this.cmnLocationRemove };
            this.cmnLocation.MenuItems.AddRange(items);
            this.cmnLocation.Text = "#edLocation";
            this.cmnLocationProps.Index = 0;
            this.cmnLocationProps.Text = "#edProperties";
            this.cmnLocationProps.Click += new EventHandler(this.MapCtxLocationProps);
            this.cmnLocationSep1.Index = 1;
            this.cmnLocationSep1.Text = "-";
            this.cmnLocationCopy.Index = 2;
            this.cmnLocationCopy.Text = "#edCopy";
            this.cmnLocationCopy.Click += new EventHandler(this.MapCtxLocationCopy);
            this.cmnLocationCut.Index = 3;
            this.cmnLocationCut.Text = "#edCut";
            this.cmnLocationCut.Click += new EventHandler(this.MapCtxLocationCut);
            this.cmnLocationPaste.Index = 4;
            this.cmnLocationPaste.Text = "#edPaste";
            this.cmnLocationPaste.Click += new EventHandler(this.MapCtxLocationPaste);
            this.cmnLocationSep2.Index = 5;
            this.cmnLocationSep2.Text = "-";
            this.cmnLocationRemove.Index = 6;
            this.cmnLocationRemove.Text = "#edDelete";
            this.cmnLocationRemove.Click += new EventHandler(this.MapCtxLocationRemove);
            this.menuItem5.Index = 4;
            this.menuItem5.Text = "-";
            this.menuItem5.Visible = false;
            this.cmnNameSelect.Index = 5;
            this.cmnNameSelect.Text = "#mainChangeName";
            this.cmnNameSelect.Visible = false;
            this.cmnNameSelect.Click += new EventHandler(this.MapCtxSelectName);
            this.cmnFractionSelect.Index = 6;
            items = new MenuItem[] { this.menuItem1 };
            this.cmnFractionSelect.MenuItems.AddRange(items);
            this.cmnFractionSelect.Text = "#edOrientation";
            this.cmnFractionSelect.Visible = false;
            this.menuItem1.Index = 0;
            this.menuItem1.Text = "#mainTest";
            this.cmdTypeSelect.Index = 7;
            this.cmdTypeSelect.Text = "#mainChangeBuildingType";
            this.cmdTypeSelect.Visible = false;
            this.cmnLocTypeSelect.Index = 8;
            this.cmnLocTypeSelect.Text = "#mainChangeLocationType";
            this.cmnLocTypeSelect.Visible = false;
            this.menuItem32.Index = 9;
            this.menuItem32.Text = "-";
            this.menuItem32.Visible = false;
            this.cmnOrient.Index = 10;
            items = new MenuItem[] { this.menuItem29, this.menuItem30, this.menuItem31, this.menuItem34, this.menuItem35, this.menuItem36 };
            this.cmnOrient.MenuItems.AddRange(items);
            this.cmnOrient.Text = "#edOrientation";
            this.cmnOrient.Visible = false;
            this.menuItem29.Index = 0;
            this.menuItem29.Text = "0  (12:00)";
            this.menuItem29.Click += new EventHandler(this.MapCtxSelectOrient);
            this.menuItem30.Index = 1;
            this.menuItem30.Text = "60  (1:30)";
            this.menuItem30.Click += new EventHandler(this.MapCtxSelectOrient);
            this.menuItem31.Index = 2;
            this.menuItem31.Text = "120  (4:30)";
            this.menuItem31.Click += new EventHandler(this.MapCtxSelectOrient);
            this.menuItem34.Index = 3;
            this.menuItem34.Text = "180  (6:00)";
            this.menuItem34.Click += new EventHandler(this.MapCtxSelectOrient);
            this.menuItem35.Index = 4;
            this.menuItem35.Text = "240  (7:30)";
            this.menuItem35.Click += new EventHandler(this.MapCtxSelectOrient);
            this.menuItem36.Index = 5;
            this.menuItem36.Text = "300  (10:30)";
            this.menuItem36.Click += new EventHandler(this.MapCtxSelectOrient);
            this.menuItem28.Index = 11;
            this.menuItem28.Text = "-";
            this.menuItem28.Visible = false;
            this.cmnExpEdit.Index = 12;
            this.cmnExpEdit.Text = "#mainChangeExp";
            this.cmnExpEdit.Visible = false;
            this.cmnExpEdit.Click += new EventHandler(this.MapCtxChangedExp);
            this.menuItem38.Index = 13;
            this.menuItem38.Text = "-";
            this.menuItem38.Visible = false;
            this.cmnCopy.Index = 14;
            this.cmnCopy.Text = "#edCopy";
            this.cmnCopy.Visible = false;
            this.cmnCopy.Click += new EventHandler(this.MapCtxCopy);
            this.cmnCut.Index = 15;
            this.cmnCut.Text = "#edCut";
            this.cmnCut.Visible = false;
            this.cmnCut.Click += new EventHandler(this.MapCtxCut);
            this.cmnPaste.Index = 0x10;
            this.cmnPaste.Text = "#edPaste";
            this.cmnPaste.Visible = false;
            this.cmnPaste.Click += new EventHandler(this.MapCtxPaste);
            this.menuItem2.Index = 0x11;
            this.menuItem2.Text = "-";
            this.menuItem2.Visible = false;
            this.cmnDeleteObject.Index = 0x12;
            this.cmnDeleteObject.Text = "#edDelete";
            this.cmnDeleteObject.Visible = false;
            this.cmnDeleteObject.Click += new EventHandler(this.MapCtxRemove);
            this.treeSplitter.BorderStyle = BorderStyle.FixedSingle;
            this.treeSplitter.Location = new Point(200, 30);
            this.treeSplitter.MinSize = 200;
            this.treeSplitter.Name = "treeSplitter";
            this.treeSplitter.Size = new Size(5, 0x198);
            this.treeSplitter.TabIndex = 4;
            this.treeSplitter.TabStop = false;
            this.pLeft.Controls.Add(this.grpObjectTree);
            this.pLeft.Controls.Add(this.grpInfo);
            this.pLeft.Dock = DockStyle.Left;
            this.pLeft.Location = new Point(0, 30);
            this.pLeft.Name = "pLeft";
            this.pLeft.Size = new Size(200, 0x198);
            this.pLeft.TabIndex = 5;
            this.grpObjectTree.Controls.Add(this.tvResources);
            this.grpObjectTree.Dock = DockStyle.Fill;
            this.grpObjectTree.Location = new Point(0, 0);
            this.grpObjectTree.Name = "grpObjectTree";
            this.grpObjectTree.Size = new Size(200, 0xb2);
            this.grpObjectTree.TabIndex = 0;
            this.grpObjectTree.TabStop = false;
            this.grpObjectTree.Text = "#mainResTree";
            this.tvResources.BorderStyle = BorderStyle.FixedSingle;
            this.tvResources.Dock = DockStyle.Fill;
            this.tvResources.FullRowSelect = true;
            this.tvResources.HideSelection = false;
            this.tvResources.ImageIndex = -1;
            this.tvResources.Location = new Point(3, 0x10);
            this.tvResources.Name = "tvResources";
            this.tvResources.SelectedImageIndex = -1;
            this.tvResources.ShowLines = false;
            this.tvResources.Size = new Size(0xc2, 0x9f);
            this.tvResources.TabIndex = 0;
            this.tvResources.AfterSelect += new TreeViewEventHandler(this.tvResources_AfterSelect);
            this.grpInfo.Controls.Add(this.panel2);
            this.grpInfo.Controls.Add(this.panel1);
            this.grpInfo.Controls.Add(this.pInfoStruct);
            this.grpInfo.Controls.Add(this.pInfoTerrain);
            this.grpInfo.Dock = DockStyle.Bottom;
            this.grpInfo.Location = new Point(0, 0xb2);
            this.grpInfo.Name = "grpInfo";
            this.grpInfo.Size = new Size(200, 230);
            this.grpInfo.TabIndex = 1;
            this.grpInfo.TabStop = false;
            this.grpInfo.Text = "#edInformation";
            this.panel2.Controls.Add(this.lbInfoAir);
            this.panel2.Controls.Add(this.imgInfoAir);
            this.panel2.Dock = DockStyle.Top;
            this.panel2.Location = new Point(3, 0xac);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(0xc2, 0x34);
            this.panel2.TabIndex = 3;
            this.lbInfoAir.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lbInfoAir.Location = new Point(60, 5);
            this.lbInfoAir.Name = "lbInfoAir";
            this.lbInfoAir.Size = new Size(130, 40);
            this.lbInfoAir.TabIndex = 1;
            this.lbInfoAir.Text = "lbInfoAir";
            this.lbInfoAir.TextAlign = ContentAlignment.MiddleLeft;
            this.imgInfoAir.BorderStyle = BorderStyle.Fixed3D;
            this.imgInfoAir.Dock = DockStyle.Left;
            this.imgInfoAir.Location = new Point(0, 0);
            this.imgInfoAir.Name = "imgInfoAir";
            this.imgInfoAir.Size = new Size(0x34, 0x34);
            this.imgInfoAir.SizeMode = PictureBoxSizeMode.CenterImage;
            this.imgInfoAir.TabIndex = 0;
            this.imgInfoAir.TabStop = false;
            this.panel1.Controls.Add(this.lbInfoLand);
            this.panel1.Controls.Add(this.imgInfoLand);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(3, 120);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(0xc2, 0x34);
            this.panel1.TabIndex = 2;
            this.lbInfoLand.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lbInfoLand.Location = new Point(60, 5);
            this.lbInfoLand.Name = "lbInfoLand";
            this.lbInfoLand.Size = new Size(130, 40);
            this.lbInfoLand.TabIndex = 1;
            this.lbInfoLand.Text = "lbInfoLand";
            this.lbInfoLand.TextAlign = ContentAlignment.MiddleLeft;
            this.imgInfoLand.BorderStyle = BorderStyle.Fixed3D;
            this.imgInfoLand.Dock = DockStyle.Left;
            this.imgInfoLand.Location = new Point(0, 0);
            this.imgInfoLand.Name = "imgInfoLand";
            this.imgInfoLand.Size = new Size(0x34, 0x34);
            this.imgInfoLand.SizeMode = PictureBoxSizeMode.CenterImage;
            this.imgInfoLand.TabIndex = 0;
            this.imgInfoLand.TabStop = false;
            this.pInfoStruct.Controls.Add(this.lbInfoStructType);
            this.pInfoStruct.Controls.Add(this.imgInfoStructType);
            this.pInfoStruct.Dock = DockStyle.Top;
            this.pInfoStruct.Location = new Point(3, 0x44);
            this.pInfoStruct.Name = "pInfoStruct";
            this.pInfoStruct.Size = new Size(0xc2, 0x34);
            this.pInfoStruct.TabIndex = 1;
            this.lbInfoStructType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lbInfoStructType.Location = new Point(60, 5);
            this.lbInfoStructType.Name = "lbInfoStructType";
            this.lbInfoStructType.Size = new Size(130, 40);
            this.lbInfoStructType.TabIndex = 1;
            this.lbInfoStructType.Text = "lbInfoStructType";
            this.lbInfoStructType.TextAlign = ContentAlignment.MiddleLeft;
            this.imgInfoStructType.BorderStyle = BorderStyle.Fixed3D;
            this.imgInfoStructType.Dock = DockStyle.Left;
            this.imgInfoStructType.Location = new Point(0, 0);
            this.imgInfoStructType.Name = "imgInfoStructType";
            this.imgInfoStructType.Size = new Size(0x34, 0x34);
            this.imgInfoStructType.SizeMode = PictureBoxSizeMode.CenterImage;
            this.imgInfoStructType.TabIndex = 0;
            this.imgInfoStructType.TabStop = false;
            this.pInfoTerrain.Controls.Add(this.lbInfoLandPos);
            this.pInfoTerrain.Controls.Add(this.lbInfoLandType);
            this.pInfoTerrain.Controls.Add(this.imgInfoLandType);
            this.pInfoTerrain.Dock = DockStyle.Top;
            this.pInfoTerrain.Location = new Point(3, 0x10);
            this.pInfoTerrain.Name = "pInfoTerrain";
            this.pInfoTerrain.Size = new Size(0xc2, 0x34);
            this.pInfoTerrain.TabIndex = 0;
            this.lbInfoLandPos.Location = new Point(60, 30);
            this.lbInfoLandPos.Name = "lbInfoLandPos";
            this.lbInfoLandPos.TabIndex = 2;
            this.lbInfoLandPos.Text = "lbInfoLandPos";
            this.lbInfoLandType.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lbInfoLandType.Location = new Point(60, 5);
            this.lbInfoLandType.Name = "lbInfoLandType";
            this.lbInfoLandType.Size = new Size(130, 0x17);
            this.lbInfoLandType.TabIndex = 1;
            this.lbInfoLandType.Text = "lbInfoLandType";
            this.imgInfoLandType.BorderStyle = BorderStyle.Fixed3D;
            this.imgInfoLandType.Dock = DockStyle.Left;
            this.imgInfoLandType.Location = new Point(0, 0);
            this.imgInfoLandType.Name = "imgInfoLandType";
            this.imgInfoLandType.Size = new Size(0x34, 0x34);
            this.imgInfoLandType.SizeMode = PictureBoxSizeMode.CenterImage;
            this.imgInfoLandType.TabIndex = 0;
            this.imgInfoLandType.TabStop = false;
            this.ttMain.AutoPopDelay = 0x3a98;
            this.ttMain.InitialDelay = 500;
            this.ttMain.ReshowDelay = 100;
            this.ttMain.ShowAlways = true;
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(0x26a, 460);
            this.Controls.Add(this.pMain);
            this.Controls.Add(this.treeSplitter);
            this.Controls.Add(this.pLeft);
            this.Controls.Add(this.pToolbar);
            this.Controls.Add(this.sbMain);
            this.Icon = (Icon) manager.GetObject("$this.Icon");
            this.Menu = this.mnMain;
            this.Name = "MainF";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "#mainCaption";
            this.Closing += new CancelEventHandler(this.MainF_Closing);
            this.SizeChanged += new EventHandler(this.MainF_SizeChanged);
            base.Load += new EventHandler(this.MainF_Load);
            base.Closed += new EventHandler(this.MainF_Closed);
            base.Activated += new EventHandler(this.OnActivateEvent);
            this.pToolbar.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.pUnitInfo.ResumeLayout(false);
            this.sbpInfo.EndInit();
            this.sbpMousePos.EndInit();
            this.sbpUnitCount.EndInit();
            this.pLeft.ResumeLayout(false);
            this.grpObjectTree.ResumeLayout(false);
            this.grpInfo.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.pInfoStruct.ResumeLayout(false);
            this.pInfoTerrain.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        private void BuildToolbar()
        {
            this.tbNew = this.AddTBButton("New", "#mainNew");
            this.tbOpen = this.AddTBButton("Open", "#menuOpen");
            this.tbOpenRecent = this.AddTBButton("OpenRecent", "#menuReopen");
            this.AddTBSeparator();
            this.tbSave = this.AddTBButton("Save", "#menuSave");
            this.AddTBSeparator();
            this.tbGenerate = this.AddTBButton("Generate", "#mainGenerate");
            this.tbPlay = this.AddTBButton("Play", "#mainPlay");
            this.AddTBSeparator();
            this.tbUndo = this.AddTBButton("Undo", "#edUndo");
            this.tbRedo = this.AddTBButton("Redo", "#edRedo");
            this.AddTBSeparator();
            this.tbZoom1x = this.AddTBButton("Zoom1x", "#mainScale1");
            this.tbZoom2x = this.AddTBButton("Zoom2x", "#mainScale2");
            this.AddTBSeparator();
            this.tbShowBorder = this.AddTBButton("HideBorder", "#mainBorder");
            this.tbShowNames = this.AddTBButton("ShowNames", "#mainMessages");
            this.tbShowLocNames = this.AddTBButton("ShowLoc", "#mainToggleLocNames");
            this.AddTBSeparator();
            this.tbShowDeploy = this.AddTBButton("Deploy", "#mainTogglePlayerDeploy");
            this.AddTBSeparator();
            this.tbRefreshView = this.AddTBButton("Refresh", "#mainRefresh");
            this.AddTBSeparator();
            this.tbDiffEasy = this.AddTBButton("DEasy", "#edDifficulty: #edEasy");
            this.tbDiffNormal = this.AddTBButton("DNormal", "#edDifficulty: #edNormal");
            this.tbDiffHard = this.AddTBButton("DHard", "#edDifficulty: #edHard");
            this.mnHistory.Enabled = false;
            this.AddTBSeparator();
        }

        private void ToolBarClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (ReferenceEquals(e.Button, this.tbNew))
            {
                this.MenuFileNew(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbOpen))
            {
                this.MenuFileOpen(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbOpenRecent))
            {
                this.MenuFileRecentItem(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbSave))
            {
                this.MenuFileSave(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbPlay))
            {
                this.MenuFileRunWithGame(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbGenerate))
            {
                this.MenuFileGenerate(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbUndo))
            {
                this.MenuEditUndo(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbRedo))
            {
                this.MenuEditRedo(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbShowBorder))
            {
                this.MenuViewBorder(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbRefreshView))
            {
                this.MenuViewRefresh(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbShowNames))
            {
                this.MenuViewNames(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbShowLocNames))
            {
                this.MenuViewLocNames(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbZoom1x))
            {
                this.MenuViewZoom1x(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbZoom2x))
            {
                this.MenuViewZoom2x(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbDiffEasy))
            {
                this.MenuEditDiffEasy(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbDiffNormal))
            {
                this.MenuEditDiffNormal(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbDiffHard))
            {
                this.MenuEditDiffHard(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbVerHistory))
            {
                this.MenuHelpWhatsNew(null, null);
            }
            else if (ReferenceEquals(e.Button, this.tbShowDeploy))
            {
                MapEditor.Get.ForceShowDeploy = !MapEditor.Get.ForceShowDeploy;
            }
        }

        private bool CheckClosing()
        {
            return MapEditor.Get.CheckSave() == 2;
        }

        private void OnAppClose()
        {
            MapEditor.Get.UserCfg.SaveForm(this);
        }

        private unsafe int MenuImage(string name)
        {
            string[] extensions = new string[] { "png", "gif", "bmp", "jpg" };
            int index = 0;
            string filename;
            while (true)
            {
                if (index < 4)
                {
                    filename = string.Format("DataTools/MapEditor2/Menu/{0}.{1}", name, extensions[index]);
                    if (File.Exists(filename))
                    {
                        Image image = Image.FromFile(filename);
                        this.imgMainToolbar.Images.Add(image);
                        return (this.imgMainToolbar.Images.Count - 1);
                    }
                    index++;
                    continue;
                }
                break;
            }
            return -1;
        }

        private void OnModifiedChanged()
        {
            MapEditor.Get.DoUpdateCaptions();
            this.mnFileReopen.Enabled = true;
            this.UpdateUnitCount();
        }

        private void OnNeedRebuildChanged()
        {
            MapEditor.Get.DoUpdateCaptions();
        }

        private void OnMapScaleChanged(int scale)
        {
            this.mnZoom1x.Checked = scale == 0;
            this.mnZoom2x.Checked = scale == 1;
            this.tbZoom1x.Pushed = this.mnZoom1x.Checked;
            this.tbZoom2x.Pushed = this.mnZoom2x.Checked;
        }

        private void OnDifficultyChanged(int difficulty)
        {
            this.tbDiffEasy.Pushed = difficulty == 0;
            this.tbDiffNormal.Pushed = difficulty == 1;
            this.tbDiffHard.Pushed = difficulty == 2;
            this.UpdateUnitCount();
        }

        private void OnShowNamesChanged(bool show_names)
        {
            this.mnShowNames.Checked = show_names;
            this.tbShowNames.Pushed = show_names;
        }

        private void OnShowLocNamesChanged(bool show_loc_names)
        {
            this.tbShowLocNames.Pushed = show_loc_names;
        }

        private void OnShowDeployChanged(bool show_deploy)
        {
            this.tbShowDeploy.Pushed = show_deploy;
        }

        private void OnUndoChanged()
        {
            string undoName = null;
            string redoName = null;
            this.tbUndo.Enabled = MapEditor.Get.IsCanUndoAction(ref undoName);
            this.tbRedo.Enabled = MapEditor.Get.IsCanRedoAction(ref redoName);
            this.mnUndo.Enabled = this.tbUndo.Enabled;
            this.mnRedo.Enabled = this.tbRedo.Enabled;
            this.mnUndo.Text = Module1.LocalizeUI(this.mnUndo.Enabled ? string.Format("#edUndo: {0}", undoName) : "#edUndo");
            this.mnRedo.Text = Module1.LocalizeUI(this.mnRedo.Enabled ? string.Format("#edRedo: {0}", redoName) : "#edRedo");
            this.tbUndo.ToolTipText = this.mnUndo.Text;
            this.tbRedo.ToolTipText = this.mnRedo.Text;
            this.UpdateUnitCount();
        }

        private void OnFractionPropertiesChanged()
        {
            this.UpdateUnitCount();
        }

        private void OnNewMap()
        {
            DocResourceRepository.Get.BuildTree(this.tvResources.Nodes);
            this.mnFileReopen.Enabled = false;
            this.pMain.AutoScrollPosition = new Point(0, 0);
            MapEditor.Get.DoUpdateCaptions();
            this.UpdateUnitCount();
        }

        private void OnMapLoaded()
        {
            DocResourceRepository.Get.BuildTree(this.tvResources.Nodes);
            this.mnFileReopen.Enabled = true;
            this.pMain.AutoScrollPosition = new Point(0, 0);
            this.leftButton = false;
            MapEditor.Get.DoUpdateCaptions();
            this.UpdateUnitCount();
        }

        private void OnMapSaved()
        {
            this.leftButton = false;
            MapEditor.Get.DoUpdateCaptions();
        }

        private void OnBorderChanged(int border)
        {
            this.mnShowBorder.Checked = border == 0;
            this.tbShowBorder.Pushed = this.mnShowBorder.Checked;
        }

        private void OnActivateEvent(object sender, EventArgs e)
        {
            this.MenuViewRefresh(null, null);
        }

        private ToolBarButton AddTBButton(string icon, string tooltip)
        {
            ToolBarButton button = new ToolBarButton();
            button.ImageIndex = this.MenuImage(icon);
            button.ToolTipText = Module1.LocalizeUI(tooltip);
            button.Style = ToolBarButtonStyle.PushButton;
            this.tbMain.Buttons.Add(button);
            return button;
        }

        private void AddTBSeparator()
        {
            ToolBarButton separator = new ToolBarButton();
            separator.Style = ToolBarButtonStyle.Separator;
            this.tbMain.Buttons.Add(separator);
        }

        private unsafe void RebuildMRUList(object sender, EventArgs e)
        {
            this.mnMRUList.MenuItems.Clear();
            StringVector* mruList = (StringVector*) (((IntPtr) MapEditor.Get.AppMRUList) + 4);
            MenuItem item = null;
            uint first = (uint) *(((int*) mruList) + 1);
            if ((first == 0) || (((*(((int*) mruList) + 2) - ((int) first)) / sizeof(NativeString)) == 0))
            {
                item = new MenuItem(Module1.LocalizeUI("#edNone"));
                item.Enabled = false;
                this.mnMRUList.MenuItems.Add(item);
            }
            else
            {
                int index = 0;
                if (0 < Module1.CountEntries28(mruList))
                {
                    int offset = 0;
                    do
                    {
                        item = new MenuItem(new string(Module1.GetCString(offset + *(((int*) mruList) + 1))));
                        item.Click += new EventHandler(this.MenuFileRecentItem);
                        this.mnMRUList.MenuItems.Add(item);
                        index++;
                        offset += sizeof(NativeString);
                    }
                    while (index < Module1.CountEntries28(mruList));
                }
            }
        }

        private void MenuFileOpen(object sender, EventArgs e)
        {
            this.OpenMapWithDialog();
        }

        private void MenuFileSave(object sender, EventArgs e)
        {
            MapEditor.Get.Save(true);
        }

        private void MenuFileSaveAs(object sender, EventArgs e)
        {
            MapEditor.Get.SaveAs();
        }

        private void MenuFileExit(object sender, EventArgs e)
        {
            base.Close();
        }

        private void MenuEditUndo(object sender, EventArgs e)
        {
            MapEditor.Get.UndoAction();
        }

        private void MenuEditRedo(object sender, EventArgs e)
        {
            MapEditor.Get.RedoAction();
        }

        private unsafe void MenuEditOptions(object sender, EventArgs e)
        {
            StringVector* listBefore = (StringVector*) (((IntPtr) MapEditor.Get.AppMRUList) + 4);
            int firstBefore = *(((int*) listBefore) + 1);
            uint countBefore = firstBefore == 0 ? 0 : (uint) ((*(((int*) listBefore) + 2) - firstBefore) / sizeof(NativeString));
            SettingsF.ShowSettings();
            StringVector* listAfter = (StringVector*) (((IntPtr) MapEditor.Get.AppMRUList) + 4);
            int firstAfter = *(((int*) listAfter) + 1);
            uint countAfter = firstAfter == 0 ? 0 : (uint) ((*(((int*) listAfter) + 2) - firstAfter) / sizeof(NativeString));
            if (countBefore != countAfter)
            {
                this.RebuildMRUList(sender, e);
            }
        }

        private void MenuEditDiffSynchronize(object sender, EventArgs e)
        {
        }

        private void MenuMapFractions(object sender, EventArgs e)
        {
            MapEditor.Get.ChangeFractions();
        }

        private void MenuMapUnits(object sender, EventArgs e)
        {
            UnitsF.ShowUnits(this);
        }

        private void MenuPolicies(object sender, EventArgs e)
        {
            PoliciesF.ShowPolicies(this);
        }

        private void MenuMapTriggers(object sender, EventArgs e)
        {
            MapEditor.Get.ShowTriggers();
        }

        private void MenuMapDialogs(object sender, EventArgs e)
        {
            MapEditor.Get.ShowDialogs();
        }

        private void MenuViewBorder(object sender, EventArgs e)
        {
            MapEditor.Get.BorderMode = this.mnShowBorder.Checked ? 1 : 0;
        }

        private void MenuViewZoom1x(object sender, EventArgs e)
        {
            MapEditor.Get.CurrentScaleId = 0;
        }

        private void MenuViewZoom2x(object sender, EventArgs e)
        {
            MapEditor.Get.CurrentScaleId = 1;
        }

        private void MenuViewRefresh(object sender, EventArgs e)
        {
            MapView.Get.RefreshView();
        }

        private void MenuViewNames(object sender, EventArgs e)
        {
            MapEditor.Get.ShowNames = !MapEditor.Get.ShowNames;
        }

        private void MenuViewLocNames(object sender, EventArgs e)
        {
            MapEditor.Get.ShowLocNames = !MapEditor.Get.ShowLocNames;
        }

        private void ShowPalette(bool v)
        {
            PaletteF palette = new PaletteF();
            this.AddOwnedForm(palette);
            MapEditor.Get.Palette = palette;
            palette.Show();
        }

        private void MenuHelpWhatsNew(object sender, EventArgs e)
        {
            HistoryF.ShowHistory();
        }

        private void MenuHelpHotkeys(object sender, EventArgs e)
        {
        }

        private void MenuHelpAbout(object sender, EventArgs e)
        {
            new MapEditAboutF().ShowDialog();
        }

        private void MenuHelpTest(object sender, EventArgs e)
        {
            new TestF().ShowDialog();
        }

        private void MapCtxSelectName(object sender, EventArgs e)
        {
        }

        private void MapCtxSelectFraction(object sender, EventArgs e)
        {
        }

        private void MapCtxSelectOrient(object sender, EventArgs e)
        {
        }

        private void MapCtxChangedExp(object sender, EventArgs e)
        {
        }

        private void MapCtxSelectType(object sender, EventArgs e)
        {
        }

        private void MapCtxCopy(object sender, EventArgs e)
        {
        }

        private void MapCtxCut(object sender, EventArgs e)
        {
        }

        private void MapCtxPaste(object sender, EventArgs e)
        {
        }

        private void MapCtxRemove(object sender, EventArgs e)
        {
        }

        private void CtxFillFractionsList()
        {
        }

        private void CtxFillTypesList()
        {
        }

        private void CtxFillLocTypesList()
        {
        }

        public unsafe void SelectResourceNode(DocResourceNode* node)
        {
            int count = this.tvResources.Nodes.Count;
            bool found = false;
            int index = 0;
            if (0 < count)
            {
                do
                {
                    if (!found && this.SelectResourceNode(node, this.tvResources.Nodes[index]))
                    {
                        found = true;
                    }
                    else
                    {
                        this.tvResources.Nodes[index].Collapse();
                    }
                    index++;
                }
                while (index < count);
            }
        }

        private unsafe bool SelectResourceNode(DocResourceNode* node, TreeNode parent)
        {
            if (((TreeNodeResourceTag) parent.Tag).node == node)
            {
                this.tvResources.SelectedNode = parent;
                return true;
            }
            int count = parent.Nodes.Count;
            int index = 0;
            while (index < count)
            {
                if (this.SelectResourceNode(node, parent.Nodes[index]))
                {
                    return true;
                }
                index++;
            }
            return false;
        }

        private void MainF_Load(object sender, EventArgs e)
        {
            this.FinishStartup();
        }

        private void MainF_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = this.CheckClosing();
        }

        private void MainF_Closed(object sender, EventArgs e)
        {
            MapEditor.Get.DoOnClose();
        }

        private void MainF_SizeChanged(object sender, EventArgs e)
        {
        }

        private void mnLocReload_Click(object sender, EventArgs e)
        {
            Localization.EditorLocManager.Get.Reload();
            DocResourceRepository.Get.BuildTree(this.tvResources.Nodes);
        }

        private void UpdateContextInfo()
        {
            this.UpdateMapTerrain();
            this.UpdateMapStruct();
            this.UpdateUnit(true);
            this.UpdateUnit(false);
        }

        public void SetReloadEnabled(bool enabled)
        {
            this.mnFileReopen.Enabled = enabled;
        }
    }
}

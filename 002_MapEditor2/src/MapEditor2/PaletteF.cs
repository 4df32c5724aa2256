/*
 * Shows the map editor's tool palette, with one tab of toolbar buttons for each editor layer. Each
 * button list is built from the resource collections that MapEditor.Get exposes. A button click
 * only calls SetToolItem; pressed states, the erase picture and the captions are redrawn from the
 * editor's OnToolItemChanged event, so the editor's tool items are the state the form follows.
 * Native remappers record which unit and bird resources got a button, and uaIndices maps rows of
 * the user-area list to area indices. The constructor runs InitializeComponent and then
 * SetUpPalette, and the Load event builds every list and pushes the buttons of the current tools.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using StdLib;
using Logic.Extention;
using Localization;

namespace MapEditor2
{
	internal partial class PaletteF : Form
	{		
		/// <summary>
		/// Page order matters. OnLayerChanged uses the editor layer id as the tab index,
		/// pTabs_DrawItem takes one imgTabs image per tab index, and OnEraseClick maps the tab
		/// index to a tool.
		/// </summary>
		private System.Windows.Forms.TabControl pTabs;
		private System.Windows.Forms.TabPage pTerrain;
		private System.Windows.Forms.TabPage pUnits;
		private System.Windows.Forms.TabPage pBirds;
		private System.Windows.Forms.TabPage pDeploy;
		private System.Windows.Forms.ComboBox cbFraction;
		private System.Windows.Forms.Panel pFractionColor;
		
		/// <summary>
		/// Holds the result of UserCfg.LoadForm; when it is false and there is an owner window, the
		/// palette is placed along the owner's right edge.
		/// </summary>
		bool isLoaded = false;

		private System.Windows.Forms.GroupBox pObjInfo;
		private OrientBox ob;
		/// <summary>
		/// Filled in SetUpPalette, so the order of its file list fixes the image indices that
		/// BuildBrushes (0 to 2) and BuildUA (4 to 7) assign.
		/// </summary>
		private System.Windows.Forms.ImageList imgTools;
		private System.Windows.Forms.PictureBox pbErase;
		private System.Windows.Forms.ToolTip ttInfo;
		private System.Windows.Forms.ToolBar tbTerrain;
		private System.Windows.Forms.Panel pTBTerrain;
		private System.Windows.Forms.Panel pTbBrush;
		private System.Windows.Forms.ToolBar tbBrush;
		private System.Windows.Forms.Panel pTBExtra;
		private System.Windows.Forms.ToolBar tbExtra;
		private System.Windows.Forms.GroupBox gbBirds;
		private System.Windows.Forms.GroupBox gbDeploy;
		private System.Windows.Forms.GroupBox gbUnits;
		private System.Windows.Forms.GroupBox gbHexes;
		private System.Windows.Forms.GroupBox gbExtra;
		private System.Windows.Forms.GroupBox gbBushes;
		private System.Windows.Forms.Panel pUnitFilters;
		private System.Windows.Forms.ToolBar tbUnitsFilters;
		private System.Windows.Forms.Panel pTBUnits;
		private System.Windows.Forms.ToolBar tbUnits;
		private System.Windows.Forms.Panel pBirdFilters;
		private System.Windows.Forms.Panel pTBBirds;
		private System.Windows.Forms.ToolBar tbBirds;
		private System.Windows.Forms.Panel pTBDeploy;
		private System.Windows.Forms.ToolBar tbDeploy;
		private System.Windows.Forms.ToolBar tbBirdFilters;
		private System.Windows.Forms.Label lFraction;
		private System.Windows.Forms.Label lOpInfo;
		private System.Windows.Forms.TabPage pUserArea;
		private System.Windows.Forms.GroupBox gbUAZone;
		private System.Windows.Forms.Panel pTBUAZone;
		private System.Windows.Forms.ToolBar tbUAZone;
		private System.Windows.Forms.GroupBox gbUAAccept;
		private System.Windows.Forms.Button bUARemove;
		private System.Windows.Forms.Button bUAEdit;
		private System.Windows.Forms.Button bUACancel;
		private System.Windows.Forms.Button bUAAccept;
		private System.Windows.Forms.GroupBox gbAddedUAs;
		private System.Windows.Forms.ListBox lbUAs;
		private System.Windows.Forms.TabPage pBuildings;
		private System.Windows.Forms.TabPage pLocations;
		private System.Windows.Forms.ToolBar tbBuildingFilters;
		private System.Windows.Forms.GroupBox gbLocations;
		private System.Windows.Forms.ToolBar tbLocationFilters;
		private System.Windows.Forms.Panel pTBBuildings;
		private System.Windows.Forms.Panel pTBLocations;
		private System.Windows.Forms.ToolBar tbBuildings;
		private System.Windows.Forms.ToolBar tbLocations;
		private System.Windows.Forms.GroupBox gbBuildings;
		private System.Windows.Forms.Panel pTBBuildingFilters;
		private System.Windows.Forms.GroupBox gbUnitInfo;
		private System.Windows.Forms.TextBox tbUnitInfo;
		private System.Windows.Forms.GroupBox gbBirdInfo;
		private System.Windows.Forms.TextBox tbBirdInfo;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Created in SetUpPalette with the components container, so it is disposed with the other
		/// components; it needs one image per tab, in tab order.
		/// </summary>
		private System.Windows.Forms.ImageList imgTabs;
		/// <summary>
		/// Allocated in native memory in SetUpPalette. After BuildUnits, entry i is the resource
		/// shown by button i, which is how SelectResource, GetToolUnit and KeepToolUnit turn
		/// between button numbers and unit types.
		/// </summary>
		private unsafe StdLib.IndexRemapper* unitsRemapper;
		private unsafe StdLib.IndexRemapper* birdsRemapper;
		/// <summary>
		/// Rebuilt by FillMapUAs so that list row n holds the index of the map's n-th user area;
		/// every row access checks the row against its count first.
		/// </summary>
		private unsafe std.IndexVector* uaIndices;
		/// <summary>
		/// True while an outline is being drawn for an area that is not stored yet. OnUAZoneChanged
		/// sets it; accept, selection changes, OnUAsChanged and BuildUA clear it; UACancelClick
		/// clears it only when the map already has areas. UpdateUAsVisibility reads it to choose
		/// the buttons.
		/// </summary>
		private bool addingUA;
		/// <summary>
		/// Set while code itself changes the tab, the faction combo or the tool buttons;
		/// PaletteChanged returns at once while it is set.
		/// </summary>
		private bool toolChanging;

		public PaletteF()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Must come after InitializeComponent, because it fills imgTools, adds buttons to the
			// designer's filter toolbars and puts imgTabs into the components container.
			SetUpPalette();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The components container owns imgTools, ttInfo and imgTabs, so disposing it releases
			// their images.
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PaletteF));
			this.pTabs = new System.Windows.Forms.TabControl();
			this.pTerrain = new System.Windows.Forms.TabPage();
			this.gbHexes = new System.Windows.Forms.GroupBox();
			this.pTBTerrain = new System.Windows.Forms.Panel();
			this.tbTerrain = new System.Windows.Forms.ToolBar();
			this.gbExtra = new System.Windows.Forms.GroupBox();
			this.pTBExtra = new System.Windows.Forms.Panel();
			this.tbExtra = new System.Windows.Forms.ToolBar();
			this.gbBushes = new System.Windows.Forms.GroupBox();
			this.pTbBrush = new System.Windows.Forms.Panel();
			this.tbBrush = new System.Windows.Forms.ToolBar();
			this.imgTools = new System.Windows.Forms.ImageList(this.components);
			this.pBuildings = new System.Windows.Forms.TabPage();
			this.gbBuildings = new System.Windows.Forms.GroupBox();
			this.pTBBuildings = new System.Windows.Forms.Panel();
			this.tbBuildings = new System.Windows.Forms.ToolBar();
			this.pTBBuildingFilters = new System.Windows.Forms.Panel();
			this.tbBuildingFilters = new System.Windows.Forms.ToolBar();
			this.pLocations = new System.Windows.Forms.TabPage();
			this.gbLocations = new System.Windows.Forms.GroupBox();
			this.pTBLocations = new System.Windows.Forms.Panel();
			this.tbLocations = new System.Windows.Forms.ToolBar();
			this.tbLocationFilters = new System.Windows.Forms.ToolBar();
			this.pUnits = new System.Windows.Forms.TabPage();
			this.gbUnits = new System.Windows.Forms.GroupBox();
			this.pTBUnits = new System.Windows.Forms.Panel();
			this.tbUnits = new System.Windows.Forms.ToolBar();
			this.pUnitFilters = new System.Windows.Forms.Panel();
			this.tbUnitsFilters = new System.Windows.Forms.ToolBar();
			this.pBirds = new System.Windows.Forms.TabPage();
			this.gbBirds = new System.Windows.Forms.GroupBox();
			this.pTBBirds = new System.Windows.Forms.Panel();
			this.tbBirds = new System.Windows.Forms.ToolBar();
			this.pBirdFilters = new System.Windows.Forms.Panel();
			this.tbBirdFilters = new System.Windows.Forms.ToolBar();
			this.pDeploy = new System.Windows.Forms.TabPage();
			this.gbDeploy = new System.Windows.Forms.GroupBox();
			this.pTBDeploy = new System.Windows.Forms.Panel();
			this.tbDeploy = new System.Windows.Forms.ToolBar();
			this.pUserArea = new System.Windows.Forms.TabPage();
			this.gbAddedUAs = new System.Windows.Forms.GroupBox();
			this.lbUAs = new System.Windows.Forms.ListBox();
			this.gbUAAccept = new System.Windows.Forms.GroupBox();
			this.bUARemove = new System.Windows.Forms.Button();
			this.bUAEdit = new System.Windows.Forms.Button();
			this.bUACancel = new System.Windows.Forms.Button();
			this.bUAAccept = new System.Windows.Forms.Button();
			this.gbUAZone = new System.Windows.Forms.GroupBox();
			this.pTBUAZone = new System.Windows.Forms.Panel();
			this.tbUAZone = new System.Windows.Forms.ToolBar();
			this.pObjInfo = new System.Windows.Forms.GroupBox();
			this.lFraction = new System.Windows.Forms.Label();
			this.pbErase = new System.Windows.Forms.PictureBox();
			this.lOpInfo = new System.Windows.Forms.Label();
			this.cbFraction = new System.Windows.Forms.ComboBox();
			this.pFractionColor = new System.Windows.Forms.Panel();
			this.gbUnitInfo = new System.Windows.Forms.GroupBox();
			this.tbUnitInfo = new System.Windows.Forms.TextBox();
			this.gbBirdInfo = new System.Windows.Forms.GroupBox();
			this.tbBirdInfo = new System.Windows.Forms.TextBox();
			this.ttInfo = new System.Windows.Forms.ToolTip(this.components);
			this.pTabs.SuspendLayout();
			this.pTerrain.SuspendLayout();
			this.gbHexes.SuspendLayout();
			this.pTBTerrain.SuspendLayout();
			this.gbExtra.SuspendLayout();
			this.pTBExtra.SuspendLayout();
			this.gbBushes.SuspendLayout();
			this.pTbBrush.SuspendLayout();
			this.pBuildings.SuspendLayout();
			this.gbBuildings.SuspendLayout();
			this.pTBBuildings.SuspendLayout();
			this.pTBBuildingFilters.SuspendLayout();
			this.pLocations.SuspendLayout();
			this.gbLocations.SuspendLayout();
			this.pTBLocations.SuspendLayout();
			this.pUnits.SuspendLayout();
			this.gbUnits.SuspendLayout();
			this.pTBUnits.SuspendLayout();
			this.pUnitFilters.SuspendLayout();
			this.pBirds.SuspendLayout();
			this.gbBirds.SuspendLayout();
			this.pTBBirds.SuspendLayout();
			this.pBirdFilters.SuspendLayout();
			this.pDeploy.SuspendLayout();
			this.gbDeploy.SuspendLayout();
			this.pTBDeploy.SuspendLayout();
			this.pUserArea.SuspendLayout();
			this.gbAddedUAs.SuspendLayout();
			this.gbUAAccept.SuspendLayout();
			this.gbUAZone.SuspendLayout();
			this.pTBUAZone.SuspendLayout();
			this.pObjInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// pTabs
			// 
			this.pTabs.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this.pTabs.Controls.Add(this.pTerrain);
			this.pTabs.Controls.Add(this.pBuildings);
			this.pTabs.Controls.Add(this.pLocations);
			this.pTabs.Controls.Add(this.pUnits);
			this.pTabs.Controls.Add(this.pBirds);
			this.pTabs.Controls.Add(this.pDeploy);
			this.pTabs.Controls.Add(this.pUserArea);
			this.pTabs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pTabs.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
			this.pTabs.HotTrack = true;
			this.pTabs.ItemSize = new System.Drawing.Size(26, 21);
			this.pTabs.Location = new System.Drawing.Point(0, 115);
			this.pTabs.Name = "pTabs";
			this.pTabs.SelectedIndex = 0;
			this.pTabs.Size = new System.Drawing.Size(254, 523);
			this.pTabs.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
			this.pTabs.TabIndex = 5;
			this.pTabs.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.pTabs_DrawItem);
			this.pTabs.SelectedIndexChanged += new System.EventHandler(PaletteChanged);
			// 
			// pTerrain
			// 
			this.pTerrain.Controls.Add(this.gbHexes);
			this.pTerrain.Controls.Add(this.gbExtra);
			this.pTerrain.Controls.Add(this.gbBushes);
			this.pTerrain.ImageIndex = 0;
			this.pTerrain.Location = new System.Drawing.Point(4, 25);
			this.pTerrain.Name = "pTerrain";
			this.pTerrain.Size = new System.Drawing.Size(246, 494);
			this.pTerrain.TabIndex = 0;
			this.ttInfo.SetToolTip(this.pTerrain, "#palLand");
			// 
			// gbHexes
			// 
			this.gbHexes.Controls.Add(this.pTBTerrain);
			this.gbHexes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbHexes.Location = new System.Drawing.Point(0, 74);
			this.gbHexes.Name = "gbHexes";
			this.gbHexes.Size = new System.Drawing.Size(246, 340);
			this.gbHexes.TabIndex = 1;
			this.gbHexes.TabStop = false;
			this.gbHexes.Text = "#palLandType";
			// 
			// pTBTerrain
			// 
			this.pTBTerrain.AutoScroll = true;
			this.pTBTerrain.Controls.Add(this.tbTerrain);
			this.pTBTerrain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pTBTerrain.Location = new System.Drawing.Point(3, 16);
			this.pTBTerrain.Name = "pTBTerrain";
			this.pTBTerrain.Size = new System.Drawing.Size(240, 321);
			this.pTBTerrain.TabIndex = 8;
			// 
			// tbTerrain
			// 
			this.tbTerrain.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbTerrain.ButtonSize = new System.Drawing.Size(48, 48);
			this.tbTerrain.Divider = false;
			this.tbTerrain.DropDownArrows = true;
			this.tbTerrain.Location = new System.Drawing.Point(0, 0);
			this.tbTerrain.Name = "tbTerrain";
			this.tbTerrain.ShowToolTips = true;
			this.tbTerrain.Size = new System.Drawing.Size(240, 52);
			this.tbTerrain.TabIndex = 8;
			this.tbTerrain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBarTerrainClick);
			// 
			// gbExtra
			// 
			this.gbExtra.Controls.Add(this.pTBExtra);
			this.gbExtra.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gbExtra.Location = new System.Drawing.Point(0, 414);
			this.gbExtra.Name = "gbExtra";
			this.gbExtra.Size = new System.Drawing.Size(246, 80);
			this.gbExtra.TabIndex = 2;
			this.gbExtra.TabStop = false;
			this.gbExtra.Text = "#palLandExt";
			// 
			// pTBExtra
			// 
			this.pTBExtra.AutoScroll = true;
			this.pTBExtra.Controls.Add(this.tbExtra);
			this.pTBExtra.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pTBExtra.Location = new System.Drawing.Point(3, 16);
			this.pTBExtra.Name = "pTBExtra";
			this.pTBExtra.Size = new System.Drawing.Size(240, 61);
			this.pTBExtra.TabIndex = 0;
			// 
			// tbExtra
			// 
			this.tbExtra.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbExtra.ButtonSize = new System.Drawing.Size(48, 48);
			this.tbExtra.Divider = false;
			this.tbExtra.DropDownArrows = true;
			this.tbExtra.Location = new System.Drawing.Point(0, 0);
			this.tbExtra.Name = "tbExtra";
			this.tbExtra.ShowToolTips = true;
			this.tbExtra.Size = new System.Drawing.Size(240, 52);
			this.tbExtra.TabIndex = 9;
			this.tbExtra.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBarExtraTerrainClick);
			// 
			// gbBushes
			// 
			this.gbBushes.Controls.Add(this.pTbBrush);
			this.gbBushes.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbBushes.Location = new System.Drawing.Point(0, 0);
			this.gbBushes.Name = "gbBushes";
			this.gbBushes.Size = new System.Drawing.Size(246, 74);
			this.gbBushes.TabIndex = 0;
			this.gbBushes.TabStop = false;
			this.gbBushes.Text = "#palLandBrush";
			// 
			// pTbBrush
			// 
			this.pTbBrush.Controls.Add(this.tbBrush);
			this.pTbBrush.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pTbBrush.Location = new System.Drawing.Point(3, 16);
			this.pTbBrush.Name = "pTbBrush";
			this.pTbBrush.Size = new System.Drawing.Size(240, 55);
			this.pTbBrush.TabIndex = 0;
			// 
			// tbBrush
			// 
			this.tbBrush.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbBrush.ButtonSize = new System.Drawing.Size(48, 48);
			this.tbBrush.Divider = false;
			this.tbBrush.DropDownArrows = true;
			this.tbBrush.ImageList = this.imgTools;
			this.tbBrush.Location = new System.Drawing.Point(0, 0);
			this.tbBrush.Name = "tbBrush";
			this.tbBrush.ShowToolTips = true;
			this.tbBrush.Size = new System.Drawing.Size(240, 52);
			this.tbBrush.TabIndex = 8;
			this.tbBrush.Wrappable = false;
			this.tbBrush.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBarBrushClick);
			// 
			// imgTools
			// 
			this.imgTools.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imgTools.ImageSize = new System.Drawing.Size(48, 48);
			this.imgTools.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// pBuildings
			// 
			this.pBuildings.Controls.Add(this.gbBuildings);
			this.pBuildings.ImageIndex = 1;
			this.pBuildings.Location = new System.Drawing.Point(4, 25);
			this.pBuildings.Name = "pBuildings";
			this.pBuildings.Size = new System.Drawing.Size(246, 494);
			this.pBuildings.TabIndex = 1;
			this.ttInfo.SetToolTip(this.pBuildings, "#palBuildHint");
			// 
			// gbBuildings
			// 
			this.gbBuildings.Controls.Add(this.pTBBuildings);
			this.gbBuildings.Controls.Add(this.pTBBuildingFilters);
			this.gbBuildings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbBuildings.Location = new System.Drawing.Point(0, 0);
			this.gbBuildings.Name = "gbBuildings";
			this.gbBuildings.Size = new System.Drawing.Size(246, 494);
			this.gbBuildings.TabIndex = 2;
			this.gbBuildings.TabStop = false;
			this.gbBuildings.Text = "#palBuild";
			// 
			// pTBBuildings
			// 
			this.pTBBuildings.AutoScroll = true;
			this.pTBBuildings.Controls.Add(this.tbBuildings);
			this.pTBBuildings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pTBBuildings.Location = new System.Drawing.Point(3, 38);
			this.pTBBuildings.Name = "pTBBuildings";
			this.pTBBuildings.Size = new System.Drawing.Size(240, 453);
			this.pTBBuildings.TabIndex = 1;
			// 
			// tbBuildings
			// 
			this.tbBuildings.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbBuildings.ButtonSize = new System.Drawing.Size(48, 48);
			this.tbBuildings.Divider = false;
			this.tbBuildings.DropDownArrows = true;
			this.tbBuildings.Location = new System.Drawing.Point(0, 0);
			this.tbBuildings.Name = "tbBuildings";
			this.tbBuildings.ShowToolTips = true;
			this.tbBuildings.Size = new System.Drawing.Size(240, 52);
			this.tbBuildings.TabIndex = 0;
			this.tbBuildings.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBarBuildingClick);
			// 
			// pTBBuildingFilters
			// 
			this.pTBBuildingFilters.Controls.Add(this.tbBuildingFilters);
			this.pTBBuildingFilters.Dock = System.Windows.Forms.DockStyle.Top;
			this.pTBBuildingFilters.Location = new System.Drawing.Point(3, 16);
			this.pTBBuildingFilters.Name = "pTBBuildingFilters";
			this.pTBBuildingFilters.Size = new System.Drawing.Size(240, 22);
			this.pTBBuildingFilters.TabIndex = 2;
			this.pTBBuildingFilters.Visible = false;
			// 
			// tbBuildingFilters
			// 
			this.tbBuildingFilters.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbBuildingFilters.ButtonSize = new System.Drawing.Size(18, 18);
			this.tbBuildingFilters.Divider = false;
			this.tbBuildingFilters.DropDownArrows = true;
			this.tbBuildingFilters.Location = new System.Drawing.Point(0, 0);
			this.tbBuildingFilters.Name = "tbBuildingFilters";
			this.tbBuildingFilters.ShowToolTips = true;
			this.tbBuildingFilters.Size = new System.Drawing.Size(240, 22);
			this.tbBuildingFilters.TabIndex = 1;
			// 
			// pLocations
			// 
			this.pLocations.Controls.Add(this.gbLocations);
			this.pLocations.Location = new System.Drawing.Point(4, 25);
			this.pLocations.Name = "pLocations";
			this.pLocations.Size = new System.Drawing.Size(246, 494);
			this.pLocations.TabIndex = 2;
			this.pLocations.Text = "tabPage1";
			// 
			// gbLocations
			// 
			this.gbLocations.Controls.Add(this.pTBLocations);
			this.gbLocations.Controls.Add(this.tbLocationFilters);
			this.gbLocations.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbLocations.Location = new System.Drawing.Point(0, 0);
			this.gbLocations.Name = "gbLocations";
			this.gbLocations.Size = new System.Drawing.Size(246, 494);
			this.gbLocations.TabIndex = 0;
			this.gbLocations.TabStop = false;
			this.gbLocations.Text = "#palLocations";
			// 
			// pTBLocations
			// 
			this.pTBLocations.AutoScroll = true;
			this.pTBLocations.Controls.Add(this.tbLocations);
			this.pTBLocations.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pTBLocations.Location = new System.Drawing.Point(3, 38);
			this.pTBLocations.Name = "pTBLocations";
			this.pTBLocations.Size = new System.Drawing.Size(240, 453);
			this.pTBLocations.TabIndex = 1;
			// 
			// tbLocations
			// 
			this.tbLocations.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbLocations.ButtonSize = new System.Drawing.Size(48, 48);
			this.tbLocations.Divider = false;
			this.tbLocations.DropDownArrows = true;
			this.tbLocations.Location = new System.Drawing.Point(0, 0);
			this.tbLocations.Name = "tbLocations";
			this.tbLocations.ShowToolTips = true;
			this.tbLocations.Size = new System.Drawing.Size(240, 52);
			this.tbLocations.TabIndex = 0;
			this.tbLocations.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBarLocationClick);
			// 
			// tbLocationFilters
			// 
			this.tbLocationFilters.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbLocationFilters.ButtonSize = new System.Drawing.Size(18, 18);
			this.tbLocationFilters.Divider = false;
			this.tbLocationFilters.DropDownArrows = true;
			this.tbLocationFilters.Location = new System.Drawing.Point(3, 16);
			this.tbLocationFilters.Name = "tbLocationFilters";
			this.tbLocationFilters.ShowToolTips = true;
			this.tbLocationFilters.Size = new System.Drawing.Size(240, 22);
			this.tbLocationFilters.TabIndex = 0;
			this.tbLocationFilters.Visible = false;
			// 
			// pUnits
			// 
			this.pUnits.Controls.Add(this.gbUnits);
			this.pUnits.Controls.Add(this.gbUnitInfo);
			this.pUnits.ImageIndex = 2;
			this.pUnits.Location = new System.Drawing.Point(4, 25);
			this.pUnits.Name = "pUnits";
			this.pUnits.Size = new System.Drawing.Size(246, 494);
			this.pUnits.TabIndex = 3;
			this.ttInfo.SetToolTip(this.pUnits, "#palLandUnitsHint");
			// 
			// gbUnitInfo
			// 
			this.gbUnitInfo.Controls.Add(this.tbUnitInfo);
			this.gbUnitInfo.Location = new System.Drawing.Point(0, 0);
			this.gbUnitInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gbUnitInfo.Name = "pUnitInfo";
			this.gbUnitInfo.Size = new System.Drawing.Size(246, 180);
			this.gbUnitInfo.TabIndex = 4;
			this.gbUnitInfo.Text = "#palBriefInfo";
			// 
			// tbUnitInfo
			// 
			this.tbUnitInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbUnitInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbUnitInfo.Location = new System.Drawing.Point(3, 16);
			this.tbUnitInfo.Multiline = true;
			this.tbUnitInfo.Name = "tbUnitInfo";
			this.tbUnitInfo.ReadOnly = true;
			this.tbUnitInfo.Size = new System.Drawing.Size(240, 180);
			this.tbUnitInfo.TabIndex = 0;
			this.tbUnitInfo.Text = "";
			// 
			// gbUnits
			// 
			this.gbUnits.Controls.Add(this.pTBUnits);
			this.gbUnits.Controls.Add(this.pUnitFilters);
			this.gbUnits.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbUnits.Location = new System.Drawing.Point(0, 0);
			this.gbUnits.Name = "gbUnits";
			this.gbUnits.Size = new System.Drawing.Size(246, 494);
			this.gbUnits.TabIndex = 2;
			this.gbUnits.TabStop = false;
			this.gbUnits.Text = "#palLandUnits";
			// 
			// pTBUnits
			// 
			this.pTBUnits.AutoScroll = true;
			this.pTBUnits.Controls.Add(this.tbUnits);
			this.pTBUnits.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pTBUnits.Location = new System.Drawing.Point(3, 42);
			this.pTBUnits.Name = "pTBUnits";
			this.pTBUnits.Size = new System.Drawing.Size(240, 449);
			this.pTBUnits.TabIndex = 2;
			// 
			// tbUnits
			// 
			this.tbUnits.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbUnits.ButtonSize = new System.Drawing.Size(48, 48);
			this.tbUnits.Divider = false;
			this.tbUnits.DropDownArrows = true;
			this.tbUnits.Location = new System.Drawing.Point(0, 0);
			this.tbUnits.Name = "tbUnits";
			this.tbUnits.ShowToolTips = true;
			this.tbUnits.Size = new System.Drawing.Size(240, 52);
			this.tbUnits.TabIndex = 0;
			this.tbUnits.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBarUnitsClick);
			// 
			// pUnitFilters
			// 
			this.pUnitFilters.AutoScroll = true;
			this.pUnitFilters.Controls.Add(this.tbUnitsFilters);
			this.pUnitFilters.Dock = System.Windows.Forms.DockStyle.Top;
			this.pUnitFilters.Location = new System.Drawing.Point(3, 16);
			this.pUnitFilters.Name = "pUnitFilters";
			this.pUnitFilters.Size = new System.Drawing.Size(240, 26);
			this.pUnitFilters.TabIndex = 0;
			// 
			// tbUnitsFilters
			// 
			this.tbUnitsFilters.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbUnitsFilters.ButtonSize = new System.Drawing.Size(18, 18);
			this.tbUnitsFilters.Divider = false;
			this.tbUnitsFilters.DropDownArrows = true;
			this.tbUnitsFilters.Location = new System.Drawing.Point(0, 0);
			this.tbUnitsFilters.Name = "tbUnitsFilters";
			this.tbUnitsFilters.ShowToolTips = true;
			this.tbUnitsFilters.Size = new System.Drawing.Size(240, 22);
			this.tbUnitsFilters.TabIndex = 1;
			this.tbUnitsFilters.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBarUnitsFiltersClick);
			// 
			// pBirds
			// 
			this.pBirds.Controls.Add(this.gbBirds);
			this.pBirds.Controls.Add(this.gbBirdInfo);
			this.pBirds.ImageIndex = 3;
			this.pBirds.Location = new System.Drawing.Point(4, 25);
			this.pBirds.Name = "pBirds";
			this.pBirds.Size = new System.Drawing.Size(246, 494);
			this.pBirds.TabIndex = 4;
			this.ttInfo.SetToolTip(this.pBirds, "#palAirUnitsHint");
			// 
			// gbBirdInfo
			// 
			this.gbBirdInfo.Controls.Add(this.tbBirdInfo);
			this.gbBirdInfo.Location = new System.Drawing.Point(0, 0);
			this.gbBirdInfo.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gbBirdInfo.Name = "pUnitInfo";
			this.gbBirdInfo.Size = new System.Drawing.Size(246, 180);
			this.gbBirdInfo.TabIndex = 4;
			this.gbBirdInfo.Text = "#palBriefInfo";
			// 
			// tbBirdInfo
			// 
			this.tbBirdInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbBirdInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbBirdInfo.Location = new System.Drawing.Point(3, 16);
			this.tbBirdInfo.Multiline = true;
			this.tbBirdInfo.Name = "tbBirdInfo";
			this.tbBirdInfo.ReadOnly = true;
			this.tbBirdInfo.Size = new System.Drawing.Size(240, 180);
			this.tbBirdInfo.TabIndex = 0;
			this.tbBirdInfo.Text = "";
			// 
			// gbBirds
			// 
			this.gbBirds.Controls.Add(this.pTBBirds);
			this.gbBirds.Controls.Add(this.pBirdFilters);
			this.gbBirds.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbBirds.Location = new System.Drawing.Point(0, 0);
			this.gbBirds.Name = "gbBirds";
			this.gbBirds.Size = new System.Drawing.Size(246, 494);
			this.gbBirds.TabIndex = 1;
			this.gbBirds.TabStop = false;
			this.gbBirds.Text = "#palAirUnits";
			// 
			// pTBBirds
			// 
			this.pTBBirds.AutoScroll = true;
			this.pTBBirds.Controls.Add(this.tbBirds);
			this.pTBBirds.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pTBBirds.Location = new System.Drawing.Point(3, 42);
			this.pTBBirds.Name = "pTBBirds";
			this.pTBBirds.Size = new System.Drawing.Size(240, 449);
			this.pTBBirds.TabIndex = 1;
			// 
			// tbBirds
			// 
			this.tbBirds.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbBirds.ButtonSize = new System.Drawing.Size(48, 48);
			this.tbBirds.Divider = false;
			this.tbBirds.DropDownArrows = true;
			this.tbBirds.Location = new System.Drawing.Point(0, 0);
			this.tbBirds.Name = "tbBirds";
			this.tbBirds.ShowToolTips = true;
			this.tbBirds.Size = new System.Drawing.Size(240, 52);
			this.tbBirds.TabIndex = 1;
			this.tbBirds.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBarBirdsClick);
			// 
			// pBirdFilters
			// 
			this.pBirdFilters.AutoScroll = true;
			this.pBirdFilters.Controls.Add(this.tbBirdFilters);
			this.pBirdFilters.Dock = System.Windows.Forms.DockStyle.Top;
			this.pBirdFilters.Location = new System.Drawing.Point(3, 16);
			this.pBirdFilters.Name = "pBirdFilters";
			this.pBirdFilters.Size = new System.Drawing.Size(240, 26);
			this.pBirdFilters.TabIndex = 0;
			// 
			// tbBirdFilters
			// 
			this.tbBirdFilters.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbBirdFilters.ButtonSize = new System.Drawing.Size(18, 18);
			this.tbBirdFilters.Divider = false;
			this.tbBirdFilters.DropDownArrows = true;
			this.tbBirdFilters.Location = new System.Drawing.Point(0, 0);
			this.tbBirdFilters.Name = "tbBirdFilters";
			this.tbBirdFilters.ShowToolTips = true;
			this.tbBirdFilters.Size = new System.Drawing.Size(240, 22);
			this.tbBirdFilters.TabIndex = 0;
			this.tbBirdFilters.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBarBirdsFiltersClick);
			// 
			// pDeploy
			// 
			this.pDeploy.Controls.Add(this.gbDeploy);
			this.pDeploy.ImageIndex = 4;
			this.pDeploy.Location = new System.Drawing.Point(4, 25);
			this.pDeploy.Name = "pDeploy";
			this.pDeploy.Size = new System.Drawing.Size(246, 494);
			this.pDeploy.TabIndex = 5;
			this.ttInfo.SetToolTip(this.pDeploy, "#palDeployHint");
			// 
			// gbDeploy
			// 
			this.gbDeploy.Controls.Add(this.pTBDeploy);
			this.gbDeploy.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbDeploy.Location = new System.Drawing.Point(0, 0);
			this.gbDeploy.Name = "gbDeploy";
			this.gbDeploy.Size = new System.Drawing.Size(246, 494);
			this.gbDeploy.TabIndex = 1;
			this.gbDeploy.TabStop = false;
			this.gbDeploy.Text = "#palDeploy";
			// 
			// pTBDeploy
			// 
			this.pTBDeploy.AutoScroll = true;
			this.pTBDeploy.Controls.Add(this.tbDeploy);
			this.pTBDeploy.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pTBDeploy.Location = new System.Drawing.Point(3, 16);
			this.pTBDeploy.Name = "pTBDeploy";
			this.pTBDeploy.Size = new System.Drawing.Size(240, 475);
			this.pTBDeploy.TabIndex = 0;
			// 
			// tbDeploy
			// 
			this.tbDeploy.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbDeploy.ButtonSize = new System.Drawing.Size(48, 48);
			this.tbDeploy.Divider = false;
			this.tbDeploy.DropDownArrows = true;
			this.tbDeploy.Location = new System.Drawing.Point(0, 0);
			this.tbDeploy.Name = "tbDeploy";
			this.tbDeploy.ShowToolTips = true;
			this.tbDeploy.Size = new System.Drawing.Size(240, 52);
			this.tbDeploy.TabIndex = 1;
			this.tbDeploy.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBarDeployClick);
			// 
			// pUserArea
			// 
			this.pUserArea.Controls.Add(this.gbAddedUAs);
			this.pUserArea.Controls.Add(this.gbUAAccept);
			this.pUserArea.Controls.Add(this.gbUAZone);
			this.pUserArea.Location = new System.Drawing.Point(4, 25);
			this.pUserArea.Name = "pUserArea";
			this.pUserArea.Size = new System.Drawing.Size(246, 494);
			this.pUserArea.TabIndex = 6;
			this.pUserArea.Text = "#palUA";
			// 
			// gbAddedUAs
			// 
			this.gbAddedUAs.Controls.Add(this.lbUAs);
			this.gbAddedUAs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbAddedUAs.Location = new System.Drawing.Point(0, 75);
			this.gbAddedUAs.Name = "gbAddedUAs";
			this.gbAddedUAs.Size = new System.Drawing.Size(246, 339);
			this.gbAddedUAs.TabIndex = 6;
			this.gbAddedUAs.TabStop = false;
			this.gbAddedUAs.Text = "#palUAList";
			this.gbAddedUAs.Visible = false;
			// 
			// lbUAs
			// 
			this.lbUAs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbUAs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbUAs.Location = new System.Drawing.Point(3, 16);
			this.lbUAs.Name = "lbUAs";
			this.lbUAs.Size = new System.Drawing.Size(240, 320);
			this.lbUAs.TabIndex = 0;
			this.lbUAs.SelectedIndexChanged += new System.EventHandler(this.UASelectedIndexChanged);
			// 
			// gbUAAccept
			// 
			this.gbUAAccept.Controls.Add(this.bUARemove);
			this.gbUAAccept.Controls.Add(this.bUAEdit);
			this.gbUAAccept.Controls.Add(this.bUACancel);
			this.gbUAAccept.Controls.Add(this.bUAAccept);
			this.gbUAAccept.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gbUAAccept.Location = new System.Drawing.Point(0, 414);
			this.gbUAAccept.Name = "gbUAAccept";
			this.gbUAAccept.Size = new System.Drawing.Size(246, 80);
			this.gbUAAccept.TabIndex = 4;
			this.gbUAAccept.TabStop = false;
			this.gbUAAccept.Text = "#palUANew";
			// 
			// bUARemove
			// 
			this.bUARemove.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.bUARemove.Location = new System.Drawing.Point(170, 20);
			this.bUARemove.Name = "bUARemove";
			this.bUARemove.Size = new System.Drawing.Size(54, 54);
			this.bUARemove.TabIndex = 3;
			this.ttInfo.SetToolTip(this.bUARemove, "#edDelete");
			this.bUARemove.Visible = false;
			this.bUARemove.Click += new System.EventHandler(this.OnUARemove);
			// 
			// bUAEdit
			// 
			this.bUAEdit.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.bUAEdit.Location = new System.Drawing.Point(115, 20);
			this.bUAEdit.Name = "bUAEdit";
			this.bUAEdit.Size = new System.Drawing.Size(54, 54);
			this.bUAEdit.TabIndex = 2;
			this.ttInfo.SetToolTip(this.bUAEdit, "#edEdit");
			this.bUAEdit.Visible = false;
			this.bUAEdit.Click += new System.EventHandler(this.OnUAEdit);
			// 
			// bUACancel
			// 
			this.bUACancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.bUACancel.Location = new System.Drawing.Point(60, 20);
			this.bUACancel.Name = "bUACancel";
			this.bUACancel.Size = new System.Drawing.Size(54, 54);
			this.bUACancel.TabIndex = 1;
			this.ttInfo.SetToolTip(this.bUACancel, "#palUACancel");
			this.bUACancel.Visible = false;
			this.bUACancel.Click += new System.EventHandler(this.UACancelClick);
			// 
			// bUAAccept
			// 
			this.bUAAccept.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.bUAAccept.Location = new System.Drawing.Point(5, 20);
			this.bUAAccept.Name = "bUAAccept";
			this.bUAAccept.Size = new System.Drawing.Size(54, 54);
			this.bUAAccept.TabIndex = 0;
			this.ttInfo.SetToolTip(this.bUAAccept, "#palUAAdd");
			this.bUAAccept.Visible = false;
			this.bUAAccept.Click += new System.EventHandler(this.UAAcceptClick);
			// 
			// gbUAZone
			// 
			this.gbUAZone.Controls.Add(this.pTBUAZone);
			this.gbUAZone.Dock = System.Windows.Forms.DockStyle.Top;
			this.gbUAZone.Location = new System.Drawing.Point(0, 0);
			this.gbUAZone.Name = "gbUAZone";
			this.gbUAZone.Size = new System.Drawing.Size(246, 75);
			this.gbUAZone.TabIndex = 1;
			this.gbUAZone.TabStop = false;
			this.gbUAZone.Text = "#palUASelection";
			// 
			// pTBUAZone
			// 
			this.pTBUAZone.Controls.Add(this.tbUAZone);
			this.pTBUAZone.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pTBUAZone.Location = new System.Drawing.Point(3, 16);
			this.pTBUAZone.Name = "pTBUAZone";
			this.pTBUAZone.Size = new System.Drawing.Size(240, 56);
			this.pTBUAZone.TabIndex = 0;
			// 
			// tbUAZone
			// 
			this.tbUAZone.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.tbUAZone.ButtonSize = new System.Drawing.Size(48, 48);
			this.tbUAZone.Divider = false;
			this.tbUAZone.DropDownArrows = true;
			this.tbUAZone.ImageList = this.imgTools;
			this.tbUAZone.Location = new System.Drawing.Point(0, 0);
			this.tbUAZone.Name = "tbUAZone";
			this.tbUAZone.ShowToolTips = true;
			this.tbUAZone.Size = new System.Drawing.Size(240, 52);
			this.tbUAZone.TabIndex = 0;
			this.tbUAZone.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.ToolBarUAClick);
			// 
			// pObjInfo
			// 
			this.pObjInfo.Controls.Add(this.lFraction);
			this.pObjInfo.Controls.Add(this.pbErase);
			this.pObjInfo.Controls.Add(this.lOpInfo);
			this.pObjInfo.Controls.Add(this.cbFraction);
			this.pObjInfo.Controls.Add(this.pFractionColor);
			this.pObjInfo.Dock = System.Windows.Forms.DockStyle.Top;
			this.pObjInfo.Location = new System.Drawing.Point(0, 0);
			this.pObjInfo.Name = "pObjInfo";
			this.pObjInfo.Size = new System.Drawing.Size(254, 115);
			this.pObjInfo.TabIndex = 6;
			this.pObjInfo.TabStop = false;
			this.pObjInfo.Text = "#palNewInfo";
			// 
			// lFraction
			// 
			this.lFraction.AutoSize = true;
			this.lFraction.Location = new System.Drawing.Point(7, 88);
			this.lFraction.Name = "lFraction";
			this.lFraction.Size = new System.Drawing.Size(51, 16);
			this.lFraction.TabIndex = 15;
			this.lFraction.Text = "#palFraction";
			// 
			// pbErase
			// 
			this.pbErase.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbErase.Image = ((System.Drawing.Image)(resources.GetObject("pbErase.Image")));
			this.pbErase.Location = new System.Drawing.Point(8, 23);
			this.pbErase.Name = "pbErase";
			this.pbErase.Size = new System.Drawing.Size(55, 55);
			this.pbErase.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbErase.TabIndex = 14;
			this.pbErase.TabStop = false;
			this.pbErase.MouseEnter += new System.EventHandler(this.OnEraseMouseEnter);
			this.pbErase.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnEraseClick);
			this.pbErase.MouseLeave += new System.EventHandler(this.OnEraseMouseExit);
			// 
			// lOpInfo
			// 
			this.lOpInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lOpInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lOpInfo.Location = new System.Drawing.Point(70, 23);
			this.lOpInfo.Name = "lOpInfo";
			this.lOpInfo.Size = new System.Drawing.Size(103, 52);
			this.lOpInfo.TabIndex = 13;
			this.lOpInfo.Text = "#palErase";
			this.lOpInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbFraction
			// 
			this.cbFraction.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.cbFraction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFraction.Location = new System.Drawing.Point(60, 85);
			this.cbFraction.Name = "cbFraction";
			this.cbFraction.Size = new System.Drawing.Size(153, 21);
			this.cbFraction.TabIndex = 12;
			this.cbFraction.SelectedIndexChanged += new System.EventHandler(FractionChanged);
			// 
			// pFractionColor
			// 
			this.pFractionColor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pFractionColor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pFractionColor.Location = new System.Drawing.Point(218, 85);
			this.pFractionColor.Name = "pFractionColor";
			this.pFractionColor.Size = new System.Drawing.Size(30, 20);
			this.pFractionColor.TabIndex = 11;
			// 
			// ttInfo
			// 
			this.ttInfo.ShowAlways = true;
			// 
			// PaletteF
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(264, 680);
			this.Controls.Add(this.pTabs);
			this.Controls.Add(this.pObjInfo);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(500, 1280);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(264, 520);
			this.Name = "PaletteF";
			this.ShowInTaskbar = false;
			this.Text = "#palCaption";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.PaletteF_Closing);
			this.Load += new System.EventHandler(this.PaletteF_Load);
			this.pTabs.ResumeLayout(false);
			this.pTerrain.ResumeLayout(false);
			this.gbHexes.ResumeLayout(false);
			this.pTBTerrain.ResumeLayout(false);
			this.gbExtra.ResumeLayout(false);
			this.pTBExtra.ResumeLayout(false);
			this.gbBushes.ResumeLayout(false);
			this.pTbBrush.ResumeLayout(false);
			this.pBuildings.ResumeLayout(false);
			this.gbBuildings.ResumeLayout(false);
			this.pTBBuildings.ResumeLayout(false);
			this.pTBBuildingFilters.ResumeLayout(false);
			this.pLocations.ResumeLayout(false);
			this.gbLocations.ResumeLayout(false);
			this.pTBLocations.ResumeLayout(false);
			this.pUnits.ResumeLayout(false);
			this.gbUnits.ResumeLayout(false);
			this.pTBUnits.ResumeLayout(false);
			this.pUnitFilters.ResumeLayout(false);
			this.pBirds.ResumeLayout(false);
			this.gbBirds.ResumeLayout(false);
			this.pTBBirds.ResumeLayout(false);
			this.pBirdFilters.ResumeLayout(false);
			this.pDeploy.ResumeLayout(false);
			this.gbDeploy.ResumeLayout(false);
			this.pTBDeploy.ResumeLayout(false);
			this.pUserArea.ResumeLayout(false);
			this.gbAddedUAs.ResumeLayout(false);
			this.gbUAAccept.ResumeLayout(false);
			this.gbUAZone.ResumeLayout(false);
			this.pTBUAZone.ResumeLayout(false);
			this.pObjInfo.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Runs when the form is first shown, so the button lists are built from the resources of
		/// the map that is current at that moment.
		/// </summary>
		private void PaletteF_Load(object sender, System.EventArgs e)
		{
			RestoreLayoutAndBuildLists();
		}

		/// <summary>
		/// The palette can never be closed by the user; its layout is saved in OnAppClose instead.
		/// </summary>
		private void PaletteF_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// close form canceled
			e.Cancel = true;
		}

		/// <summary>
		/// Rebuilds only the terrain buttons, which also sets the image list of the extra terrain
		/// toolbar.
		/// </summary>
		public void UpdateTerrainList()
		{
			BuildTerrain();
		}

		/// <summary>
		/// Looks for uid in each resource collection in turn and, on a match, pushes that button
		/// and sets the tool item. The search does not stop after the first collection that
		/// matches. Terrain is stored 0-based and the other tools as button index + 1. Units and
		/// birds are searched only among the shown buttons, so a unit that the current filter hides
		/// is not selected.
		/// </summary>
		public unsafe void SelectResource(int uid)
		{
			toolChanging = true;
		
			unsafe
			{
				// TERRAIN TYPES
				{
					DocResource_TerrainCollection* c = MapEditor.Get.GetTerrainResources();
			
					// An empty array gives 0 without subtracting its pointers; otherwise the
					// difference is shifted right by 2, so a difference of 12 gives 3.
					int size = c->Array->Size==0 ? 0 : (int)((c->Array->Last - c->Array->First) >> 2);

					for(int i=0;i!=size;++i)
					{
						// if it is available selected tool
						if(c->View(i)->UID == uid)
						{
							PushTerrainButton(i);
							// The other terrain kind is cleared first. In OnToolItemChanged an
							// EXTRA_TERRAIN value of -1 reaches PushExtraTerrainButton(-2), which
							// pushes the erase picture, and the TERRAIN call after it pops the
							// picture and hides it again.
							MapEditor.Get.SetToolItem((int)t_tool.EXTRA_TERRAIN, -1);
							MapEditor.Get.SetToolItem((int)t_tool.TERRAIN, i);
							break;
						}
					}
				} // end tool select

				// EXTRA TERRAIN TYPES
				{
					DocResource_ExtraTerrainCollection* c = MapEditor.Get.GetExtraTerrainResources();
			
					int size = c->Array->Size==0 ? 0 : (int)((c->Array->Last - c->Array->First) >> 2);

					for(int i=0;i!=size;++i)
					{
						// if it is available selected tool
						if(c->View(i)->UID == uid)
						{
							PushExtraTerrainButton(i);
							MapEditor.Get.SetToolItem((int)t_tool.TERRAIN, -1);
							// Extra terrain is stored as index + 1 because item 0 is the erase
							// item, the value OnEraseClick sets.
							MapEditor.Get.SetToolItem((int)t_tool.EXTRA_TERRAIN, i+1);
							break;
						}
					}
				} // end tool select

				// BUILDINGS
				{
					DocResource_BuildingCollection* c = MapEditor.Get.GetBuildingsResources();
			
					int size = c->Array->Size==0 ? 0 : (int)((c->Array->Last - c->Array->First) >> 2);

					for(int i=0;i!=size;++i)
					{
						// if it is available selected tool
						if(c->View(i)->UID == uid)
						{
							PushBuildingButton(i);
							MapEditor.Get.SetToolItem((int)t_tool.BUILDINGS, i+1);
							break;
						}
					}
				} // end tool select

				// LOCATIONS
				{
					DocResource_LocationCollection* c = MapEditor.Get.GetLocationsResources();
			
					int size = c->Array->Size==0 ? 0 : (int)((c->Array->Last - c->Array->First) >> 2);

					for(int i=0;i!=size;++i)
					{
						// if it is available selected tool
						if(c->View(i)->UID == uid)
						{
							PushLocationButton(i);
							MapEditor.Get.SetToolItem((int)t_tool.LOCATIONS, i+1);
							break;
						}
					}
				} // end tool select
			
				// UNITS & BIRDS
				{
					DocResource_UnitCollection* c = MapEditor.Get.GetUnitsResources();

					// Loops over the remapper rather than the whole collection, so i is a button
					// index that PushUnitButton and SetToolItem can use directly.
					int units_size = unitsRemapper->Count;

					for(int i=0;i!=units_size;++i)
					{
						// if it is available selected tool
						if(Module1.GetResourceUid((DocResource*)unitsRemapper->At(i)) == uid)
						{
							PushUnitButton(i);
							MapEditor.Get.SetToolItem((int)t_tool.UNIT, i+1);
							break;
						}
					}

					std.IndexVector* birds = Module1.GetUnitCollectionList(c);
					uint p0 = birds->Size==0 ? 0 : ((uint)(((birds->Last - birds->First)) >> 2));
					int birds_size = birdsRemapper->Count;

					for(int i=0;i!=birds_size;++i)
					{
						// if it is available selected tool
						if(((DocResource_Unit*)birdsRemapper->At(i))->UID == uid)
						{
							PushBirdButton(i);
							MapEditor.Get.SetToolItem((int)t_tool.BIRD, i+1);
							break;
						}
					}
				} // end tool select

				// DEPLOY
				{
					DocResource_DeployCollection* c = MapEditor.Get.GetDeployResources();
			
					int size = c->Array->Size==0 ? 0 : (int)((c->Array->Last - c->Array->First) >> 2);

					for(int i=0;i!=size;++i)
					{
						// if it is available selected tool
						if(c->View(i)->UID == uid)
						{
							PushDeployButton(i);
							MapEditor.Get.SetToolItem((int)t_tool.DEPLOY, i+1);
							break;
						}
					}
				} // end tool select

				// USER AREA
				{
					DocResource_UAZoneCollection* c = MapEditor.Get.GetUAZonesResources();
			
					int size = c->Array->Size==0 ? 0 : (int)((c->Array->Last - c->Array->First) >> 2);

					for(int i=0;i!=size;++i)
					{
						// if it is available selected tool
						if(c->View(i)->UID == uid)
						{
							PushUAButton(i);
							MapEditor.Get.SetToolItem((int)t_tool.USER_AREA, i+1);
							break;
						}
					}
				} // end tool select

			} // end unsafe

			// Cleared only at the end, so the tab and button changes made above are not sent back
			// to the editor as a layer change.
			toolChanging = false;
		}

		void OnAppClose()
		{
			// Pairs with UserCfg.LoadForm in RestoreLayoutAndBuildLists, which restores what is
			// saved here.
			MapEditor.Get.UserCfg.SaveForm(this);
		}
		
		private unsafe void OnLayerChanged(MapLayer* layer)
		{
			toolChanging = true;

			// The layer id is used directly as the tab index. Setting SelectedIndex raises
			// PaletteChanged, which returns early because of toolChanging, so the change is not
			// sent back through SelectLayer.
			int id = layer->EditorLayer;
			if(id != pTabs.SelectedIndex)
				pTabs.SelectedIndex = id;
			toolChanging = false;
		}
	
		void OnToolItemChanged(int tool_id,int item_index)
		{
			// Turns a stored item back into a button index. TERRAIN and ORIENT items are used as
			// given, and the others have 1 subtracted, so BUILDINGS item 3 pushes button 2 and
			// item 0 (erase) becomes -1, which puts the erase picture into its pushed state.
			switch(tool_id)
			{
				case (int)t_tool.TERRAIN: 
					// The brush bar works only with plain terrain. Choosing a terrain item enables
					// the bar again, and the brush buttons are redrawn because
					// OnTerrainBrushChanged shows a button as pushed only while the bar is
					// enabled.
					if(tbBrush.Enabled == false && item_index != -1) // enable it
					{
						tbBrush.Enabled = true;
						OnTerrainBrushChanged( MapEditor.Get.CurrentTerrainBrush );	
					}
				
					PushTerrainButton( item_index );
					break;

				case (int)t_tool.EXTRA_TERRAIN:
					// Extra terrain disables the brush bar and puts the brush back to 0. When it
					// is already 0 the bar is redrawn directly, so button 0 shows up unpushed on
					// the now disabled bar.
					if(tbBrush.Enabled == true && item_index != -1) // disable it
					{
						tbBrush.Enabled = false;
						if(MapEditor.Get.CurrentTerrainBrush != 0)
							MapEditor.Get.CurrentTerrainBrush = 0;
						else
							OnTerrainBrushChanged( MapEditor.Get.CurrentTerrainBrush );
					}
				
					// Both item 0 and item -1 give a negative index here, and either one pushes
					// the erase picture and releases every extra terrain button.
					PushExtraTerrainButton( item_index - 1 );
					break;

				case (int)t_tool.BUILDINGS:
					PushBuildingButton( item_index - 1);
					break;

				case (int)t_tool.LOCATIONS:
					PushLocationButton( item_index - 1);
					break;

				case (int)t_tool.UNIT:
					PushUnitButton( item_index - 1);
					break;

				case (int)t_tool.BIRD:
					PushBirdButton( item_index - 1);
					break;

				case (int)t_tool.ORIENT:
					ob.PushOrientButton( item_index);
					break;

				case (int)t_tool.DEPLOY:
					PushDeployButton( item_index - 1);
					break;

				case (int)t_tool.USER_AREA:
					PushUAButton( item_index - 1);
					break;
			}
		}
		
		void OnOrientChanged(int orient)
		{
			MapEditor.Get.SetToolItem((int)t_tool.ORIENT,orient);
		}
		
		/// <summary>
		/// Combo rows are positions in the scenario list, so GetScenarioEntry turns the row into a
		/// faction id. There is no toolChanging check, so the SelectedIndex set in
		/// UpdateFractionList also lands here.
		/// </summary>
		unsafe void FractionChanged(object sender, System.EventArgs e)
		{
			int faction = Module1.GetScenarioEntry( Module1.GetMapDocument(), cbFraction.SelectedIndex);
			MapEditor.Get.CurrentFraction = faction;
		}

		//
		// Brushes
		//

		void OnTerrainBrushChanged(int brush)
		{
			// The button whose index is brush is pushed only while the bar is enabled. A brush
			// number with no button leaves all buttons up and the caption unchanged.
			for(int i=0;i!=tbBrush.Buttons.Count;++i)
			{
				ToolBarButton b = tbBrush.Buttons[i];
				if(i == brush)
				{
					b.Pushed = tbBrush.Enabled;
					UpdateBrushInfo( b.ToolTipText );
				}
				else if(b.Pushed) 
					b.Pushed = false;
			}
		}

		void UpdateBrushInfo(string n)
		{
			// There are three captions: the bare key when there is no name, "[none]" when the bar
			// is disabled, and otherwise the brush name. The key and the name are formatted
			// together before LocalizeUI runs.
			string s = n!=null && n.Length!=0 ? ((tbBrush.Enabled ? String.Format("#palLandBrush: {0}",n) : String.Format("#palLandBrush: [none]"))) : "#palLandBrush";
			s = Module1.LocalizeUI(s);

			gbBushes.Text = s;
			lOpInfo.Text = s;
		}

		private void ToolBarBrushClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Brush ids are button positions, 0 to 2, as laid out by BuildBrushes.
			MapEditor.Get.CurrentTerrainBrush = tbBrush.Buttons.IndexOf(e.Button);
		}

		//
		// Extra Terrain
		//

		void PushExtraTerrainButton(int id)
		{
			// update current erase label
			UpdateEraseInfo("#palLandExt");
				
			// A negative id is the erase state. An id past the last button releases every button
			// and leaves the caption as it was.
			if(id<0) // push erase button
			{
				PushEraseButton() ;

				for(int i=0;i!=tbExtra.Buttons.Count;++i)
					tbExtra.Buttons[i].Pushed = false;
			}
			else
			{
				PopEraseButton();

				for(int i=0;i!=tbExtra.Buttons.Count;++i)
				{
					ToolBarButton b = tbExtra.Buttons[i];
					if(i == id)
					{
						b.Pushed = true;
						UpdateExtraTerrainInfo( b.ToolTipText );
					}
					else if(b.Pushed) 
						b.Pushed = false;
				}
			}
		}

		void UpdateExtraTerrainInfo(string n)
		{
			string s = n!=null && n.Length!=0 ? String.Format("#palLandExt: {0}",n) : "#palLandExt";
			s = Module1.LocalizeUI(s);

			gbExtra.Text = s;
			lOpInfo.Text = s;
		}

		/// <summary>
		/// Builds three fixed buttons whose image indices 0 to 2 are the first three images added
		/// to imgTools; the button position is the brush id stored in CurrentTerrainBrush.
		/// </summary>
		void BuildBrushes()
		{
			tbBrush.Buttons.Clear();

			// id = 0
			ToolBarButton b0 = new ToolBarButton(); 
			b0.ToolTipText = Module1.LocalizeUI("#palBrush1");
			b0.ImageIndex = 0;
			b0.Style = ToolBarButtonStyle.PushButton;
			tbBrush.Buttons.Add( b0 );

			// id = 1
			ToolBarButton b1 = new ToolBarButton(); 
			b1.ToolTipText = Module1.LocalizeUI("#palBrush7");
			b1.ImageIndex = 1;
			b1.Style = ToolBarButtonStyle.PushButton;
			tbBrush.Buttons.Add( b1 );
		
			// id = 2
			ToolBarButton b2 = new ToolBarButton(); 
			b2.ToolTipText = Module1.LocalizeUI("#palBrush17");
			b2.ImageIndex = 2;
			b2.Style = ToolBarButtonStyle.PushButton;
			tbBrush.Buttons.Add( b2 );
		}

		/// <summary>
		/// Image indices come from ExtrasImageIndex and point into the list that BuildTerrain gives
		/// tbExtra, so BuildTerrain has to run first, as it does in PaletteChangedByMap.
		/// </summary>
		unsafe void BuildExtraTerrain()
		{
			tbExtra.SuspendLayout();
		
			tbExtra.Buttons.Clear();
		
			DocResource_ExtraTerrainCollection* c = MapEditor.Get.GetExtraTerrainResources();

			int size = c->Array->Size==0 ? 0 : (int)((c->Array->Last - c->Array->First) >> 2);

			for(int i=0;i!=size;++i)
			{
				DocResource_TerrainExtra* t = c->View(i);
				ToolBarButton tbb = new ToolBarButton();
				// The localized "#res" key becomes the tooltip, and PushExtraTerrainButton later
				// puts that text into the captions.
				tbb.ToolTipText = EditorLocManager.Get.LocalizeEditorUI(String.Format("#res{0}",new string(t->Name.c_str())));
				tbb.ImageIndex = t->ExtrasImageIndex;
				tbb.Style = ToolBarButtonStyle.PushButton;

				tbExtra.Buttons.Add( tbb );
			}

			tbExtra.ResumeLayout();
		}

		//
		// Terrain
		//

		void PushTerrainButton(int id)
		{
			// Plain terrain has no erase item, so the erase picture is released and hidden.
			PopEraseButton();
			UpdateEraseInfo(null);
				
			for(int i=0;i!=tbTerrain.Buttons.Count;++i)
			{
				ToolBarButton b = tbTerrain.Buttons[i];
				if(i == id)
				{
					b.Pushed = true;
					UpdateTerrainInfo( b.ToolTipText );
				}
				else if(b.Pushed) 
					b.Pushed = false;
			}
			
			// No button matches a negative id, so the caption is reset to the bare terrain title
			// here.
			if(id<0)
				UpdateTerrainInfo(null);
		}

		void UpdateTerrainInfo(string n)
		{
			string s = n!=null && n.Length!=0 ? String.Format("#palLandType: {0}",n) : "#palLandType";
			s = Module1.LocalizeUI(s);

			gbHexes.Text = s;
			lOpInfo.Text = s;
		}

		
		//
		// Buildings
		//

		unsafe void BuildBuildings()
		{
			pTBBuildings.SuspendLayout();
			tbBuildings.SuspendLayout();
		
			tbBuildings.Buttons.Clear();

			DocResource_BuildingCollection* c = MapEditor.Get.GetBuildingsResources();
			int size = c->Array->Size==0 ? 0 : (int)((c->Array->Last - c->Array->First) >> 2);

			// The image list is replaced only when the repository returns a different one, so a
			// rebuild for the same list keeps the toolbar's images in place.
			ImageList l = DocResourceRepository.Get.GetBigImages();
			if(l != tbBuildings.ImageList) tbBuildings.ImageList = l;
		
			for(int i=0;i!=size;++i)
			{
				DocResource_Building* t = c->View(i);
				ToolBarButton tbb = new ToolBarButton();
				tbb.ToolTipText = new string(t->Name.c_str());
				tbb.ImageIndex = t->ImageIndex;
				tbb.Style = ToolBarButtonStyle.PushButton;

				tbBuildings.Buttons.Add( tbb );
			}

			tbBuildings.ResumeLayout();
			pTBBuildings.ResumeLayout();
		}

		/// <summary>
		/// Buildings and locations share one erase tooltip key, so both tabs show the same erase
		/// text.
		/// </summary>
		void PushBuildingButton(int id)
		{
			// update current erase label
			UpdateEraseInfo("#palBuildAndLoc");
				
			if(id<0) // push erase button
			{
				PushEraseButton() ;

				for(int i=0;i!=tbBuildings.Buttons.Count;++i)
					tbBuildings.Buttons[i].Pushed = false;
			}
			else
			{
				PopEraseButton();

				for(int i=0;i!=tbBuildings.Buttons.Count;++i)
				{
					ToolBarButton b = tbBuildings.Buttons[i];
					if(i == id)
					{
						b.Pushed = true;
						UpdateBuildingInfo( b.ToolTipText );
					}
					else if(b.Pushed) 
						b.Pushed = false;
				}
			}
		}

		void UpdateBuildingInfo(string n)
		{
			// Without a name the caption falls back to the group title instead of the building
			// prefix.
			string s = n!=null && n.Length!=0 ? String.Format("#edBuilding: {0}",n) : "#palBuild";
			s = Module1.LocalizeUI(s);

			gbBuildings.Text = s;
			lOpInfo.Text = s;
		}

		//
		// Locations
		//

		unsafe void BuildLocations()
		{
			pTBLocations.SuspendLayout();
			tbLocations.SuspendLayout();
		
			tbLocations.Buttons.Clear();
		
			DocResource_LocationCollection* c = MapEditor.Get.GetLocationsResources();

			int size = c->Array->Size==0 ? 0 : (int)((c->Array->Last - c->Array->First) >> 2);

			ImageList l = DocResourceRepository.Get.GetBigImages();
			if(l != tbLocations.ImageList) tbLocations.ImageList = l;

			for(int i=0;i!=size;++i)
			{
				DocResource_Location* t = c->View(i);
				ToolBarButton tbb = new ToolBarButton();
				tbb.ToolTipText = new string(t->Name.c_str());
				tbb.ImageIndex = t->ImageIndex;
				tbb.Style = ToolBarButtonStyle.PushButton;

				tbLocations.Buttons.Add( tbb );
			}

			tbLocations.ResumeLayout();
			pTBLocations.ResumeLayout();
		}

		void PushLocationButton(int id)
		{
			// update current erase label
			UpdateEraseInfo("#palBuildAndLoc");
				
			if(id<0) // push erase button
			{
				PushEraseButton() ;

				for(int i=0;i!=tbLocations.Buttons.Count;++i)
					tbLocations.Buttons[i].Pushed = false;
			}
			else
			{
				PopEraseButton();

				for(int i=0;i!=tbLocations.Buttons.Count;++i)
				{
					ToolBarButton b = tbLocations.Buttons[i];
					if(i == id)
					{
						b.Pushed = true;
						UpdateLocationInfo( b.ToolTipText );
					}
					else if(b.Pushed) 
						b.Pushed = false;
				}
			}
		}

		void UpdateLocationInfo(string n)
		{
			string s = n!=null && n.Length!=0 ? String.Format("#edLocation: {0}",n) : "#palLocations";
			s = Module1.LocalizeUI(s);

			gbLocations.Text = s;
			lOpInfo.Text = s;
		}
		
		//
		// Units/Birds
		//

		unsafe void BuildUnits()
		{
			pTBUnits.SuspendLayout();
			tbUnits.SuspendLayout();
		
			tbUnits.Buttons.Clear();

			ImageList l0 = DocResourceRepository.Get.GetBigImages();
			if(l0 != tbUnits.ImageList) tbUnits.ImageList = l0;

			// BUILD FILTERED LIST
			StdLib.IndexRemapper* remap = unitsRemapper;
			// The remapper is reset before each rebuild. AddIfMatches(t) != -1 decides which units
			// get a button, so the button index can differ from the faction index whenever entries
			// are filtered out.
			remap->Clear();
			// Count is what SelectResource, GetToolUnit and KeepToolUnit loop over, so it is also
			// reset to 0 before the list is refilled.
			remap->Count = 0;

			DocResource_UnitCollection* c = MapEditor.Get.GetUnitsResources();
			// Units are listed from the collection's Faction index vector and read with
			// ViewFaction, not from the full unit array.
			int size = (int)Module1.GetIndexVectorCount(&c->Faction);

			for(int i=0;i!=size;++i)
			{
				DocResource_Unit* t = c->ViewFaction(i);
				// A result of -1 means the current filter rejected the unit. Buttons are added
				// only for accepted units, so the button count stays equal to the remapper's
				// Count.
				if(unitsRemapper->AddIfMatches(t) != -1)
				{
					ToolBarButton tbb = new ToolBarButton();
					// The tooltip is the localized "#<name>_name" text; PushUnitButton uses it as
					// the unit's caption name.
					tbb.ToolTipText = EditorLocManager.Get.GetLocalized(String.Format("#{0}_name",new string(t->Name.c_str())), false, false);
					tbb.ImageIndex = t->ImageIndex;
					tbb.Style = ToolBarButtonStyle.PushButton;

					tbUnits.Buttons.Add( tbb );
				}
			}

			tbUnits.ResumeLayout();
			pTBUnits.ResumeLayout();
		}

		void UpdateUnitInfo(string unitName)
		{
			// Control.Visible reads false whenever a parent is hidden, so while another tab is
			// shown this writes the no-units caption instead of the unit name.
			string s = pTBUnits.Visible==false ? "#palNoUnits" : ( unitName!=null && unitName.Length!=0 ? String.Format("#edUnitLand: {0}",unitName) : "#palLandUnits");
			s = Module1.LocalizeUI(s);

			gbUnits.Text = s;
			lOpInfo.Text = s;
		}

		unsafe void BuildBirds()
		{
			pTBBirds.SuspendLayout();
			tbBirds.SuspendLayout();
		
			tbBirds.Buttons.Clear();

			ImageList l0 = DocResourceRepository.Get.GetBigImages();
			if(l0 != tbBirds.ImageList) tbBirds.ImageList = l0;

			// BUILD FILTERED LIST
			StdLib.IndexRemapper* remap = birdsRemapper;
			remap->Clear();
			remap->Count = 0;

			DocResource_UnitCollection* c = MapEditor.Get.GetUnitsResources();
			// Birds come from the collection's Birds vector, counted the same way as the other
			// arrays: an empty vector gives 0, otherwise the pointer difference is shifted right
			// by 2.
			int size = c->Birds.Size==0 ? 0 : (int)((c->Birds.Last - c->Birds.First) >> 2);

			for(int i=0;i!=size;++i)
			{
				DocResource_Unit* t = c->ViewBird(i);
				if(birdsRemapper->AddIfMatches(t) != -1)
				{
					ToolBarButton tbb = new ToolBarButton();
					tbb.ToolTipText = EditorLocManager.Get.GetLocalized(String.Format("#{0}_name",new string(t->Name.c_str())), false, false);
					tbb.ImageIndex = t->ImageIndex;
					tbb.Style = ToolBarButtonStyle.PushButton;

					tbBirds.Buttons.Add( tbb );
				}
			}

			tbBirds.ResumeLayout();
			pTBBirds.ResumeLayout();
		}

		void UpdateBirdInfo(string birdName)
		{
			string s = pTBBirds.Visible==false ? "#palNoUnits" : ( birdName!=null && birdName.Length!=0 ? String.Format("#edUnitAir: {0}",birdName) : "#palAirUnits");
			s = Module1.LocalizeUI(s);

			gbBirds.Text = s;
			lOpInfo.Text = s;
		}

		//
		// Deployment Zones
		//

		unsafe void BuildDeploy()
		{
			tbDeploy.SuspendLayout();
		
			tbDeploy.Buttons.Clear();
		
			DocResource_DeployCollection* c = MapEditor.Get.GetDeployResources();

			int size = c->Array->Size==0 ? 0 : (int)((c->Array->Last - c->Array->First) >> 2);

			ImageList l = DocResourceRepository.Get.GetBigImages();
			if(l != tbDeploy.ImageList) tbDeploy.ImageList = l;

			for(int i=0;i!=size;++i)
			{
				DocResource_Deploy* t = c->View(i);
				ToolBarButton tbb = new ToolBarButton();
				tbb.ToolTipText = Module1.LocalizeUI(new string(t->Name.c_str()));
				tbb.ImageIndex = t->ImageIndex;
				tbb.Style = ToolBarButtonStyle.PushButton;

				tbDeploy.Buttons.Add( tbb );
			}

			tbDeploy.ResumeLayout();
		}

		void UpdateDeployInfo(string name)
		{
			// Like UpdateUnitInfo, a hidden deploy page gives the hint key; CompareTo("") is
			// nonzero for any non-empty name.
			string s = pTBDeploy.Visible==false ? "#palDeployHint" : ( name!=null && name.CompareTo("")!=0 ? String.Format("#palDeploy: {0}",name) : "#palDeploy");
			s = Module1.LocalizeUI(s);

			gbDeploy.Text = s;
			lOpInfo.Text = s;
		}

		void PushDeployButton(int id)
		{
			// update current erase label
			UpdateEraseInfo("#palDeploy");
				
			if(id<0) // push erase button
			{
				PushEraseButton() ;

				for(int i=0;i!=tbDeploy.Buttons.Count;++i)
					tbDeploy.Buttons[i].Pushed = false;
			}
			else
			{
				PopEraseButton();

				for(int i=0;i!=tbDeploy.Buttons.Count;++i)
				{
					ToolBarButton b = tbDeploy.Buttons[i];
					if(i == id)
					{
						b.Pushed = true;
						UpdateDeployInfo( b.ToolTipText );
					}
					else if(b.Pushed) 
						b.Pushed = false;
				}
			}
		}

		//
		// User Areas (UAs) Deployment Zones
		//

		unsafe void BuildUA()
		{
			tbUAZone.SuspendLayout();
		
			tbUAZone.Buttons.Clear();
		
			DocResource_UAZoneCollection* c = MapEditor.Get.GetUAZonesResources();

			// Zone types are counted like the other arrays. Button i is zone type i, and
			// UAAcceptClick reads it back as the tool item minus 1.
			int size = c->Array->Size==0 ? 0 : (int)((c->Array->Last - c->Array->First) >> 2);

			ImageList l = DocResourceRepository.Get.GetBigImages();
			if(l != tbUAZone.ImageList) tbUAZone.ImageList = l;

			for(int i=0;i!=size;++i)
			{
				DocResource_UAZone* t = c->View(i);
				ToolBarButton tbb = new ToolBarButton();
				tbb.ToolTipText = Module1.LocalizeUI(new string(t->Name.c_str()));
				tbb.ImageIndex = t->ImageIndex;
				tbb.Style = ToolBarButtonStyle.PushButton;

				tbUAZone.Buttons.Add( tbb );
			}

			tbUAZone.ResumeLayout();
		
			// Image indices 4 to 7 are the Ok, Cancel, Edit and Remove pictures that SetUpPalette
			// adds to imgTools.
			bUAAccept.ImageList = imgTools;
			bUAAccept.ImageIndex = 4;	// ok
		
			bUACancel.ImageList = imgTools;
			bUACancel.ImageIndex = 5;	// cancel

			bUAEdit.ImageList = imgTools;
			bUAEdit.ImageIndex = 6;		// edit
		
			bUARemove.ImageList = imgTools;
			bUARemove.ImageIndex = 7;	// remove

			// A rebuild drops any outline that was in progress, as far as this form is concerned.
			addingUA = false;
		}

		unsafe void UpdateUAInfo(bool multi)
		{
			if(addingUA && !multi)
			{
				// if we're creating an area and it is single
				// delete temporal area, only allows one at a time
				AreaOutline* o = &Module1.GetMapDocument()->UserAreas;
				// Here the pointer difference is shifted right by 4, so a difference of 32 gives 2
				// points, which is more than 1 and clears the zone.
				uint pointCount = o->Points.Size==0 ? 0 : ((uint)(((o->Points.Last - o->Points.First)) >> 4));
				if(pointCount > 1)      // we already have the buffering point (+1)
					MapEditor.Get.ClearUAZone();
			}
		}

		/// <summary>
		/// Button 0 draws a single area and the other buttons draw multi areas, which is why
		/// UpdateUAInfo gets i&gt;0.
		/// </summary>
		unsafe void PushUAButton(int id)
		{
			// update current erase label
			UpdateEraseInfo("#palUA");
				
			if(id<0) // push erase button
			{
				PushEraseButton() ;

				for(int i=0;i!=tbUAZone.Buttons.Count;++i)
					tbUAZone.Buttons[i].Pushed = false;
			}
			else
			{
				PopEraseButton();

				// we are choosing an area tool.
				// all public ares needs to be deselected
				if(lbUAs.SelectedIndex>=0 && lbUAs.SelectedIndex<Module1.GetIndexVectorCount(uaIndices))
				{
					if(id==0) // NEW
						lbUAs.SelectedIndex = -1;
				}

				for(int i=0;i!=tbUAZone.Buttons.Count;++i)
				{
					ToolBarButton b = tbUAZone.Buttons[i];
					if(i == id)
					{
						b.Pushed = true;
						UpdateUAInfo(i>0);
					}
					else if(b.Pushed) 
						b.Pushed = false;
				}
			}
		}
	
		unsafe void UACancelClick(object sender, System.EventArgs e)
		{
			MapEditor.Get.ClearUAZone();
			lbUAs.SelectedIndex = -1;

			// Only when the map already holds areas is the tool set back to item 0 with addingUA
			// cleared; otherwise addingUA keeps its value.
			if(Module1.CountUserAreas( Module1.GetUserAreaVector( Module1.GetMapDocument()->map ) ) > 0) // we have area for adding
			{
				addingUA = false; // it will be a new (single or multi)
				MapEditor.Get.SetToolItem((int)t_tool.USER_AREA,0);
			}
		
			UpdateUAsVisibility();
		}

		/// <summary>
		/// There are three cases. An empty outline drops the list selection. An outline with a row
		/// selected is written back into that area through UpdateUserArea. An outline with no row
		/// selected starts a new area: addingUA is set and the tool becomes item 2, which is button
		/// 1.
		/// </summary>
		unsafe void OnUAZoneChanged()
		{
			AreaOutline* o = &Module1.GetMapDocument()->UserAreas;
			uint pointCount = o->Points.Size==0 ? 0 : ((uint)(((o->Points.Last - o->Points.First)) >> 4));
			bool hasOutlnie = pointCount > 0;

			bool hasIndex = lbUAs.SelectedIndex>=0 && lbUAs.SelectedIndex < Module1.GetIndexVectorCount(uaIndices);
		
			if(hasOutlnie==false) // no outline! FORGET
			{
				lbUAs.SelectedIndex = -1;
			}
			else if(addingUA==false)
			{
				if(hasIndex)
				{
					int* i = &uaIndices->First[lbUAs.SelectedIndex];
					Module1.UpdateUserArea( Module1.GetMapDocument() , *i);
				}
				else
				{
					addingUA = true;
					MapEditor.Get.SetToolItem((int)t_tool.USER_AREA,2);
					PushUAButton(1);
				}
			}

			gbAddedUAs.Visible = hasIndex;
			UpdateUAsVisibility();
		}

		void OnUAsChanged()
		{
			// The area list has changed, so any outline in progress no longer counts as a pending
			// new area.
			addingUA=false;

			// update public ares list
			FillMapUAs();
			
			UpdateUAsVisibility();
		}
		
		unsafe void UASelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A valid row copies its area into the editor's outline and sets the user-area tool to
			// item 0. Any other index clears the outline. In both cases the group caption switches
			// between the change text and the new-area text.
			if(lbUAs.SelectedIndex>=0 && lbUAs.SelectedIndex<Module1.GetIndexVectorCount(uaIndices))
			{
				// get UA
				int* i = &uaIndices->First[ lbUAs.SelectedIndex ];

				UserArea* o = Module1.GetUserArea( Module1.GetMapDocument() , *i);

				// copy UA into temp
				MapEditor.Get.SetUAZone(o);
			
				gbUAAccept.Text = Module1.LocalizeUI("#palUAChange");
			
				MapEditor.Get.SetToolItem((int)t_tool.USER_AREA,0);
			}
			else
			{
				// other wise clear AU
				MapEditor.Get.ClearUAZone();

				gbUAAccept.Text = Module1.LocalizeUI("#palUANew");
			}
			addingUA = false;

			UpdateUAsVisibility();
		}

		/// <summary>
		/// The list is shown when not adding and it has rows. Edit and remove need a selected row
		/// and no adding. Cancel needs adding plus an outline or stored areas. Accept needs adding
		/// and an outline.
		/// </summary>
		unsafe void UpdateUAsVisibility()
		{
			bool selected = this.lbUAs.SelectedIndex >= 0 && this.lbUAs.SelectedIndex < Module1.GetIndexVectorCount(uaIndices);
			AreaOutline* o = &Module1.GetMapDocument()->UserAreas;
			uint pointCount = o->Points.Size==0 ? 0 : ((uint)(((o->Points.Last - o->Points.First)) >> 4));
			bool hasOutline = pointCount > 0;

			gbAddedUAs.Visible=!addingUA && lbUAs.Items.Count>0;
		
			bUAEdit.Visible = selected && !addingUA;
			bUARemove.Visible = selected && !addingUA;
			bUACancel.Visible = addingUA && (hasOutline || Module1.CountUserAreas( Module1.GetUserAreaVector( Module1.GetMapDocument()->map ) ) > 0) ;
			bUAAccept.Visible = hasOutline && addingUA;
		}
			
		void PushEraseButton()
		{
			// A pushed erase state is shown only by the 3D border; PopEraseButton puts the flat
			// border back.
			pbErase.BorderStyle = BorderStyle.Fixed3D;
		}

		void PopEraseButton()
		{
			pbErase.BorderStyle = BorderStyle.FixedSingle;
		}

		void OnEraseMouseEnter(object sender, System.EventArgs e)
		{

		}

		void OnEraseMouseExit(object sender, System.EventArgs e)
		{
		}


		/// <summary>
		/// The tabs are owner-drawn as images only, and their names appear only in tooltips. The
		/// image is centred in the tab rectangle: a 26-wide tab with a 16-wide image (the ImageList
		/// default size, since imgTabs sets none) gives left = r.Left + 13 - 8 = r.Left + 5.
		/// </summary>
		private unsafe void pTabs_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			Graphics g = e.Graphics;
			
			Rectangle r = pTabs.GetTabRect(e.Index);
			Image image = imgTabs.Images[e.Index];

			int left = r.Left + (r.Width/2 - image.Width/2);
			int top = r.Top + (r.Height/2 - image.Height/2);
			
			g.DrawImage(image,left,top);
		}


		//
		// Start-up
		//

		private unsafe void SetUpPalette()
		{
			// The remappers live in native memory from Module1.@new, so the pointers stored in the
			// fields are not moved by the garbage collector.
			unitsRemapper = (StdLib.IndexRemapper*)Module1.@new((uint)sizeof(StdLib.IndexRemapper));
			birdsRemapper = (StdLib.IndexRemapper*)Module1.@new((uint)sizeof(StdLib.IndexRemapper));
			*unitsRemapper = new StdLib.IndexRemapper();
			*birdsRemapper = new StdLib.IndexRemapper();
			// Units and birds each get their own allowed-units filter, and allFilter is the one
			// both remappers switch to when their "all" filter button is pushed.
			unitsFilter = NewFilter<UnitsFilter>();
			birdsFilter = NewFilter<BirdsFilter>();
			allFilter = NewFilter<UnitsTrueFilter>();
			unitsRemapper->SetFilter(unitsFilter);
			birdsRemapper->SetFilter(birdsFilter);
			uaIndices = (std.IndexVector*)Module1.@new((uint)sizeof(std.IndexVector));
			*(int*)((byte*)uaIndices + 4) = *(int*)((byte*)uaIndices + 8) = *(int*)((byte*)uaIndices + 12) = 0;

			// brushes 0..2, then ok, cancel, edit, remove at 4..7 (3 is the erase picture)
			string[] tools = { "Brush1", "Brush7", "Brush17", "Erase", "Ok", "Cancel", "Edit", "Remove" };
			// Every name adds exactly one image, even when its file is missing, so the image
			// indices stay in this order.
			foreach (string t in tools)
				imgTools.Images.Add(ToolImage(t, imgTools.ImageSize));
			// Must list the pages in pTabs order, because pTabs_DrawItem takes the image at the
			// tab's index.
			string[] tabs = { "TabTerrain", "TabBuildings", "TabLocations", "TabUnits", "TabBirds", "TabDeploy", "TabUserArea" };
			imgTabs = new ImageList(components);
			imgTabs.ColorDepth = ColorDepth.Depth32Bit;
			foreach (string t in tabs)
				imgTabs.Images.Add(ToolImage(t, imgTabs.ImageSize));

			// the orientation of placed buildings, locations and units, below the tabs
			ob = new OrientBox();
			ob.Dock = DockStyle.Bottom;
			ob.OnOrientChanged += new OrientBox.OrientChangeEvent(OnOrientChanged);
			Controls.Add(ob);

			// Button 0 (allowed) starts pushed, matching the filters set on the remappers above;
			// the click handlers treat button 0 as allowed and button 1 as all.
			AddFilterButton(tbUnitsFilters, "#palFilterAllowed", true);
			AddFilterButton(tbUnitsFilters, "#palFilterAll", false);
			AddFilterButton(tbBirdFilters, "#palFilterAllowed", true);
			AddFilterButton(tbBirdFilters, "#palFilterAll", false);

			// After this point the palette changes only in response to these editor events; for
			// example, a new or loaded map rebuilds every list through PaletteChangedByMap.
			MapEditor e = MapEditor.Get;
			e.OnAppClose += new NotifyEvent(OnAppClose);
			e.OnLayerChanged += new LayerChangedEvent(OnLayerChanged);
			e.OnToolItemChanged += new ToolItemChangedEvent(OnToolItemChanged);
			e.OnTerrainBrushChanged += new TerrainBrushChangedEvent(OnTerrainBrushChanged);
			e.OnUAZoneChanged += new NotifyEvent(OnUAZoneChanged);
			e.OnUAsChanged += new NotifyEvent(OnUAsChanged);
			e.OnFractionPropertiesChanged += new NotifyEvent(UpdateFractionList);
			e.OnFractionChanged += new FractionChangedEvent(OnFractionChanged);
			e.OnNewMap += new NotifyEvent(PaletteChangedByMap);
			e.OnMapLoaded += new NotifyEvent(PaletteChangedByMap);
			// Runs last, so the orientation control and the filter buttons added above are already
			// part of the form it gets.
			EditorLocManager.Get.LocalizeForm(this, ttInfo);
		}

		unsafe UnitsFilter* unitsFilter;
		unsafe BirdsFilter* birdsFilter;
		unsafe UnitsTrueFilter* allFilter;

		/// <summary>
		/// Allocates the filter in native memory, writes 0 to its first int and constructs a native
		/// string 4 bytes into it. The unmanaged constraint is what allows sizeof(T) and T*.
		/// </summary>
		static unsafe T* NewFilter<T>() where T : unmanaged
		{
			T* f = (T*)Module1.@new((uint)sizeof(T));
			*(int*)f = 0;
			Module1.ConstructString((std.NativeString*)((byte*)f + 4));
			return f;
		}

		// a picture from DataTools/MapEditor2/ToolButtons, blank when the file is missing
		static Image ToolImage(string name, Size size)
		{
			// The path is relative, so it is resolved against the current directory. A missing
			// file yields a blank bitmap of the list's image size, which keeps the image indices
			// in place.
			string file = String.Format("DataTools/MapEditor2/ToolButtons/{0}.png", name);
			return System.IO.File.Exists(file) ? Image.FromFile(file) : new Bitmap(size.Width, size.Height);
		}

		static void AddFilterButton(ToolBar tb, string tip, bool pushed)
		{
			// The localized text becomes the button's caption, and the ToggleButton style lets the
			// click handlers set Pushed themselves.
			ToolBarButton b = new ToolBarButton(Module1.LocalizeUI(tip));
			b.Style = ToolBarButtonStyle.ToggleButton;
			b.Pushed = pushed;
			tb.Buttons.Add(b);
		}

		private void RestoreLayoutAndBuildLists()
		{
			// Runs at load time rather than in the constructor, when Owner is available for
			// placing the window if no saved layout exists.
			isLoaded = MapEditor.Get.UserCfg.LoadForm(this);
			if (!isLoaded && Owner != null)
				Location = new Point(Owner.Right, Owner.Top);
			// The brush buttons have to exist before NotifyTools, whose OnTerrainBrushChanged call
			// pushes one of them.
			BuildBrushes();
			PaletteChangedByMap();
			NotifyTools();
		}

		// rebuilds every list from the resources of the current map
		void PaletteChangedByMap()
		{
			// Must precede BuildExtraTerrain, because it is the step that gives tbExtra its image
			// list.
			BuildTerrain();
			BuildExtraTerrain();
			BuildBuildings();
			BuildLocations();
			BuildUnits();
			BuildBirds();
			BuildDeploy();
			BuildUA();
			UpdateFractionList();
			FillMapUAs();
			// These captions depend on whether their pages are visible, and are refreshed again
			// whenever a button of that tab is pushed.
			UpdateUnitInfo(null);
			UpdateBirdInfo(null);
			UpdateDeployInfo(null);
		}

		void NotifyTools()
		{
			// The brush buttons are pushed before the tool items are announced again, so the
			// terrain tab shows both the brush and the terrain choice.
			OnTerrainBrushChanged(MapEditor.Get.CurrentTerrainBrush);
			MapEditor.Get.NotifyToolItems();
		}

		// the user picked another tab: the editor layer follows
		unsafe void PaletteChanged(object sender, System.EventArgs e)
		{
			// Returns early when the tab change came from OnLayerChanged or SelectResource rather
			// than from the user.
			if (toolChanging)
				return;
			MapEditor.Get.SelectLayer(pTabs.SelectedIndex);
			// the shown tab's buttons and captions follow the current tool items
			MapEditor.Get.NotifyToolItems();
		}

		unsafe void OnFractionChanged(int fraction)
		{
			pFractionColor.BackColor = Module1.GetFractionColor(Module1.GetMapDocument(), fraction);
			// the allowed units are those of the faction; a chosen unit still shown stays chosen
			DocResource_Unit* unit = GetToolUnit(false, MapEditor.Get.GetToolItem((int)t_tool.UNIT) - 1);
			DocResource_Unit* bird = GetToolUnit(true, MapEditor.Get.GetToolItem((int)t_tool.BIRD) - 1);
			BuildUnits();
			BuildBirds();
			KeepToolUnit(false, unit);
			KeepToolUnit(true, bird);
		}

		/// <summary>
		/// Finds the unit in the rebuilt list and selects it again as button index + 1, or item 0
		/// when it is no longer shown. For example, a unit that was item 3 and is now at position 0
		/// becomes item 1. The loop does not break, so the last match wins.
		/// </summary>
		unsafe void KeepToolUnit(bool air, DocResource_Unit* u)
		{
			StdLib.IndexRemapper* remap = air ? birdsRemapper : unitsRemapper;
			int item = 0;
			for(int i=0;i<remap->Count;++i)
				if((DocResource_Unit*)remap->At(i) == u)
					item = i + 1;
			int tool = air ? (int)t_tool.BIRD : (int)t_tool.UNIT;
			// the rebuilt buttons are all up: the event pushes the right one again
			MapEditor.Get.SetToolItem(tool, -1);
			MapEditor.Get.SetToolItem(tool, item);
		}

		unsafe void BuildTerrain()
		{
			tbTerrain.SuspendLayout();
			tbTerrain.Buttons.Clear();

			ImageList l = DocResourceRepository.Get.GetBigImages();
			if(l != tbTerrain.ImageList) tbTerrain.ImageList = l;
			// The extra terrain toolbar gets the same image list here, which BuildExtraTerrain
			// relies on.
			if(l != tbExtra.ImageList) tbExtra.ImageList = l;

			DocResource_TerrainCollection* c = MapEditor.Get.GetTerrainResources();
			// An empty array gives 0; otherwise the pointer difference shifted right by 2 is the
			// button count, and button i shows resource i.
			int size = c->Array->Size==0 ? 0 : (int)((c->Array->Last - c->Array->First) >> 2);
			for(int i=0;i!=size;++i)
			{
				DocResource_Terrain* t = c->View(i);
				ToolBarButton tbb = new ToolBarButton();
				tbb.ToolTipText = EditorLocManager.Get.LocalizeEditorUI(String.Format("#res{0}",new string(t->Name.c_str())));
				tbb.ImageIndex = t->ImageIndex;
				tbb.Style = ToolBarButtonStyle.PushButton;
				tbTerrain.Buttons.Add( tbb );
			}
			tbTerrain.ResumeLayout();
		}

		// the faction combo lists the scenario factions in scenario order (0 is neutral)
		public unsafe void UpdateFractionList()
		{
			toolChanging = true;
			cbFraction.Items.Clear();
			int count = Module1.GetFractionCount(Module1.GetMapDocument());
			int selected = 0;
			// The loop runs from 0 to count inclusive, so a count of 2 gives three rows. Row 0 is
			// always labelled neutral, whatever its id.
			for(int i=0;i<=count;++i)
			{
				int id = Module1.GetScenarioEntry(Module1.GetMapDocument(), i);
				cbFraction.Items.Add(i==0 ? Module1.LocalizeUI("#edNeutral") : Module1.GetFractionName(Module1.GetMapDocument(), id));
				if(id == MapEditor.Get.CurrentFraction)
					selected = i;
			}
			// After Items.Clear the index is -1, so this assignment raises FractionChanged. If no
			// id matched CurrentFraction, row 0 is chosen and CurrentFraction becomes row 0's id.
			cbFraction.SelectedIndex = selected;
			pFractionColor.BackColor = Module1.GetFractionColor(Module1.GetMapDocument(), MapEditor.Get.CurrentFraction);
			toolChanging = false;
		}

		unsafe void PushUnitButton(int id)
		{
			UpdateEraseInfo("#palLandUnits");
			// A negative id pushes the erase picture, and the button loop below then leaves every
			// unit button up.
			if(id<0)
				PushEraseButton();
			else
				PopEraseButton();
			for(int i=0;i!=tbUnits.Buttons.Count;++i)
			{
				ToolBarButton b = tbUnits.Buttons[i];
				b.Pushed = i == id;
				if(i == id)
					UpdateUnitInfo( b.ToolTipText );
			}
			// The description box is filled through the same remapper the buttons were built from,
			// and is emptied for the erase state.
			tbUnitInfo.Text = id < 0 ? "" : UnitDescription(unitsRemapper, id);
		}

		unsafe void PushBirdButton(int id)
		{
			UpdateEraseInfo("#palAirUnits");
			if(id<0)
				PushEraseButton();
			else
				PopEraseButton();
			for(int i=0;i!=tbBirds.Buttons.Count;++i)
			{
				ToolBarButton b = tbBirds.Buttons[i];
				b.Pushed = i == id;
				if(i == id)
					UpdateBirdInfo( b.ToolTipText );
			}
			tbBirdInfo.Text = id < 0 ? "" : UnitDescription(birdsRemapper, id);
		}

		// the unit type of a unit/bird button (the remapper keeps the shown types in button order)
		public unsafe DocResource_Unit* GetToolUnit(bool air, int id)
		{
			StdLib.IndexRemapper* remap = air ? birdsRemapper : unitsRemapper;
			// Any id outside the shown buttons, including the -1 of the erase state, gives null.
			return id >= 0 && id < remap->Count ? (DocResource_Unit*)remap->At(id) : null;
		}

		unsafe string UnitDescription(StdLib.IndexRemapper* remap, int id)
		{
			// Which list the id belongs to is told by comparing the remapper pointer, and that
			// choice is passed on as the air flag.
			DocResource_Unit* t = GetToolUnit(remap == birdsRemapper, id);
			if(t == null)
				return "";
			// Returns the localized "#<name>_desc" text, or an empty string when GetToolUnit
			// returns null for the id.
			return EditorLocManager.Get.GetLocalized(String.Format("#{0}_desc",new string(t->Name.c_str())), false, false);
		}

		// the erase picture selects item 0 (erase) of the current tool
		void OnEraseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Indexed by tab. Tab 0 is handled separately as EXTRA_TERRAIN, so its -1 slot is
			// never read. For example, on tab 3 the UNIT tool gets item 0, and PushUnitButton(-1)
			// then shows the erase state.
			int[] tools = { -1, (int)t_tool.BUILDINGS, (int)t_tool.LOCATIONS, (int)t_tool.UNIT, (int)t_tool.BIRD, (int)t_tool.DEPLOY, (int)t_tool.USER_AREA };
			int tool = pTabs.SelectedIndex == 0 ? (int)t_tool.EXTRA_TERRAIN : tools[pTabs.SelectedIndex];
			// Plain terrain is cleared first, because terrain and extra terrain exclude each other
			// and only extra terrain has an erase item.
			if(tool == (int)t_tool.EXTRA_TERRAIN)
				MapEditor.Get.SetToolItem((int)t_tool.TERRAIN, -1);
			MapEditor.Get.SetToolItem(tool, 0);
		}

		void UpdateEraseInfo(string n)
		{
			// A null name hides the erase picture, which is how the terrain tab shows that it has
			// no erase item.
			pbErase.Visible = n != null;
			ttInfo.SetToolTip(pbErase, n != null ? Module1.LocalizeUI(String.Format("#palErase: {0}", n)) : "");
		}

		// the list of user areas on the map; uaIndices maps list rows to area indices
		unsafe void FillMapUAs()
		{
			lbUAs.Items.Clear();
			*(int*)((byte*)uaIndices + 8) = *(int*)((byte*)uaIndices + 4);
			// Rows are added in the map's area order, and row i is paired with area index i
			// through uaIndices.
			UserAreaVector* list = Module1.GetUserAreaVector(Module1.GetMapDocument()->map);
			for(int i=0;i<list->Count;++i)
			{
				UserArea* ua = list->At(i);
				lbUAs.Items.Add(new string(Module1.GetCString(&ua->name)));
				((MapEditor2.RawVector*)uaIndices)->Push(i);
			}
		}

		// stores the drawn outline as a new user area of the pushed zone type
		unsafe void UAAcceptClick(object sender, System.EventArgs e)
		{
			// The zone type is the tool item minus 1. Item 0 or any value past the last type falls
			// back to type 0, the single-area type.
			int type = MapEditor.Get.GetToolItem((int)t_tool.USER_AREA) - 1;
			DocResource_UAZoneCollection* c = MapEditor.Get.GetUAZonesResources();
			if(type < 0 || type >= c->Array->Count(4))
				type = 0;
			NameEditData data = new NameEditData();
			data.title = data.caption = Module1.LocalizeUI("#palUANew");
			// The suggested name is the zone type's name plus one more than the current row count,
			// so with two areas listed it ends in " 3".
			data.value = String.Format("{0} {1}", Module1.LocalizeUI(new string(Module1.GetCString(&c->View(type)->Name))), lbUAs.Items.Count + 1);
			// If the name dialog is cancelled, the outline and addingUA are left as they are, so
			// drawing can continue.
			if(!NameEditF.Show(this, data))
				return;

			// the area takes the outline's hexes; the map keeps a copy of it
			UserArea* ua = Module1.CreateUserAreaFromOutline(Module1.GetMapDocument(), Module1.NewNativeString(data.value));
			if(ua != null)
			{
				// Type 0, button 0, makes a single area; any later type makes a multi area.
				ua->multi = type > 0 ? 1 : 0;
				Module1.AddUserArea(Module1.GetMapDocument(), ua);
				Module1.DestroyUserArea(ua, 1u);
			}
			addingUA = false;
			MapEditor.Get.ClearUAZone();
			UpdateUAsVisibility();
		}

		// takes the selected area's hexes into the outline for editing
		unsafe void OnUAEdit(object sender, System.EventArgs e)
		{
			// With the outline loaded and a row still selected, addingUA stays false, so later
			// outline changes reach OnUAZoneChanged's branch that writes them back into this area.
			if(lbUAs.SelectedIndex>=0 && lbUAs.SelectedIndex<Module1.GetIndexVectorCount(uaIndices))
			{
				int i = uaIndices->First[lbUAs.SelectedIndex];
				MapEditor.Get.SetUAZone(Module1.GetUserArea(Module1.GetMapDocument(), i));
				MapEditor.Get.SetToolItem((int)t_tool.USER_AREA, 2);
			}
		}

		unsafe void OnUARemove(object sender, System.EventArgs e)
		{
			if(lbUAs.SelectedIndex>=0 && lbUAs.SelectedIndex<Module1.GetIndexVectorCount(uaIndices))
			{
				int i = uaIndices->First[lbUAs.SelectedIndex];
				// The outline is cleared before the area it was taken from is removed.
				MapEditor.Get.ClearUAZone();
				Module1.RemoveUserArea(Module1.GetMapDocument(), i);
			}
		}

		//
		// Toolbar clicks: terrain is stored 0-based, the others as index + 1
		//

		private void ToolBarTerrainClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			MapEditor.Get.SetToolItem((int)t_tool.EXTRA_TERRAIN, -1);
			// If the button is not in the toolbar, IndexOf returns -1, which the TERRAIN case
			// treats as no terrain.
			MapEditor.Get.SetToolItem((int)t_tool.TERRAIN, tbTerrain.Buttons.IndexOf(e.Button));
		}

		private void ToolBarExtraTerrainClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			MapEditor.Get.SetToolItem((int)t_tool.TERRAIN, -1);
			MapEditor.Get.SetToolItem((int)t_tool.EXTRA_TERRAIN, tbExtra.Buttons.IndexOf(e.Button) + 1);
		}

		private void ToolBarBuildingClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			MapEditor.Get.SetToolItem((int)t_tool.BUILDINGS, tbBuildings.Buttons.IndexOf(e.Button) + 1);
		}

		private void ToolBarLocationClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			MapEditor.Get.SetToolItem((int)t_tool.LOCATIONS, tbLocations.Buttons.IndexOf(e.Button) + 1);
		}

		private void ToolBarUnitsClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			MapEditor.Get.SetToolItem((int)t_tool.UNIT, tbUnits.Buttons.IndexOf(e.Button) + 1);
		}

		private void ToolBarBirdsClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			MapEditor.Get.SetToolItem((int)t_tool.BIRD, tbBirds.Buttons.IndexOf(e.Button) + 1);
		}

		private void ToolBarDeployClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			MapEditor.Get.SetToolItem((int)t_tool.DEPLOY, tbDeploy.Buttons.IndexOf(e.Button) + 1);
		}

		private void ToolBarUAClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			MapEditor.Get.SetToolItem((int)t_tool.USER_AREA, tbUAZone.Buttons.IndexOf(e.Button) + 1);
		}

		// filter buttons: allowed units of the map (0) or all units (1)
		private unsafe void ToolBarUnitsFiltersClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			int id = tbUnitsFilters.Buttons.IndexOf(e.Button);
			// The two toggle buttons are made to act as a pair: only the clicked one stays pushed.
			for(int i=0;i!=tbUnitsFilters.Buttons.Count;++i)
				tbUnitsFilters.Buttons[i].Pushed = i == id;
			if(id == 0)
				unitsRemapper->SetFilter(unitsFilter);
			else
				unitsRemapper->SetFilter(allFilter);
			BuildUnits();
			// The rebuilt list can put different units at each position, so the tool item is reset
			// to 0 rather than kept.
			MapEditor.Get.SetToolItem((int)t_tool.UNIT, 0);
		}

		private unsafe void ToolBarBirdsFiltersClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			int id = tbBirdFilters.Buttons.IndexOf(e.Button);
			for(int i=0;i!=tbBirdFilters.Buttons.Count;++i)
				tbBirdFilters.Buttons[i].Pushed = i == id;
			if(id == 0)
				birdsRemapper->SetFilter(birdsFilter);
			else
				birdsRemapper->SetFilter(allFilter);
			BuildBirds();
			// The bird tool is reset to item 0 for the same reason as the unit filter: button
			// positions change with the filter.
			MapEditor.Get.SetToolItem((int)t_tool.BIRD, 0);
		}
	}
}

/*
 * Shows a modal dialog that edits a native MapInfo record, either for a new map or for changing an
 * existing one. CreateNewMap and ChangeMapProps build the form, enable or hide pages and controls,
 * and hand the record pointer to ShowForm. ShowForm stores the pointer, shows the dialog and
 * writes the control values back only on OK. On Load, ShowMapInfo copies the record into the
 * controls. Choosing a different preset later resets sky and water to that preset's defaults. The
 * anchor picked in the AnchorBox is kept in resizeAnchor and copied to the static LastResizeAnchor
 * when the dialog is accepted.
 */
namespace MapEditor2
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;

    using SourceGrid2;
    using Logic;

    public partial class NewMapF : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button bOk;
        private System.Windows.Forms.Button bCancel;
        private System.Windows.Forms.TabControl tabs;
        private System.Windows.Forms.TabPage tpSizes;
        private System.Windows.Forms.TabPage tpPresets;
        private System.Windows.Forms.TabPage tpImage;
        private System.Windows.Forms.GroupBox gbSizes;
        private System.Windows.Forms.Label lHeight;
        private System.Windows.Forms.Label lWidth;
        private System.Windows.Forms.GroupBox gbBorderSize;
        private System.Windows.Forms.Label lBorderHeight;
        private System.Windows.Forms.Label lBorderWidth;
        /// <summary>
        /// Width and height allow 4 to 64 and the two border fields allow 0 to 20, each stepping by
        /// 4. All four swallow typed characters through textXSize_KeyPress.
        /// </summary>
        private System.Windows.Forms.NumericUpDown textXSize;
        private System.Windows.Forms.NumericUpDown textYSize;
        private System.Windows.Forms.NumericUpDown textYBorder;
        private System.Windows.Forms.NumericUpDown textXBorder;
        private System.Windows.Forms.Label lResizeAnchor;
        private System.Windows.Forms.Panel pAnchor;
        private System.Windows.Forms.Panel pResizeOpts;
        private System.Windows.Forms.ComboBox cbTileset;
        private System.Windows.Forms.GroupBox gbPreset;
        private System.Windows.Forms.GroupBox bgSky;
        private System.Windows.Forms.GroupBox gbWater;
        private System.Windows.Forms.ComboBox cbSky;
        private System.Windows.Forms.ComboBox cbWater;
        private System.Windows.Forms.GroupBox gbRiver;
        private System.Windows.Forms.ComboBox cbRiver;
        private System.Windows.Forms.GroupBox gbGrass;
        private System.Windows.Forms.ComboBox cbGrass;
        private System.Windows.Forms.GroupBox gbSong;
        private System.Windows.Forms.GroupBox gbPlaylist;
        private System.Windows.Forms.ComboBox cbSong;
        private System.Windows.Forms.ComboBox cbPlaylist;
        private System.Windows.Forms.Label lImageFile;
        private System.Windows.Forms.PictureBox imgPreview;
        private System.Windows.Forms.Button bLoadImage;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Set only through ShowForm; ShowMapInfo dereferences it on form Load, so it must point to a
        /// live MapInfo before the form is shown.
        /// </summary>
        unsafe private MapInfo* mapInfo = null;

        public NewMapF()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Needs the controls from InitializeComponent, because it puts the anchor box into
            // pAnchor and fills the combo boxes. mapInfo is still null here, so nothing is
            // selected yet.
            AddAnchorBoxAndFillLists();

            Localization.EditorLocManager.Get.LocalizeForm(this, null);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(NewMapF));
            this.pResizeOpts = new System.Windows.Forms.Panel();
            this.lResizeAnchor = new System.Windows.Forms.Label();
            this.lImageFile = new System.Windows.Forms.Label();
            this.pAnchor = new System.Windows.Forms.Panel();
            this.gbBorderSize = new System.Windows.Forms.GroupBox();
            this.textYBorder = new System.Windows.Forms.NumericUpDown();
            this.textXBorder = new System.Windows.Forms.NumericUpDown();
            this.lBorderHeight = new System.Windows.Forms.Label();
            this.lBorderWidth = new System.Windows.Forms.Label();
            this.gbPreset = new System.Windows.Forms.GroupBox();
            this.cbTileset = new System.Windows.Forms.ComboBox();
            this.gbSizes = new System.Windows.Forms.GroupBox();
            this.textYSize = new System.Windows.Forms.NumericUpDown();
            this.textXSize = new System.Windows.Forms.NumericUpDown();
            this.lHeight = new System.Windows.Forms.Label();
            this.lWidth = new System.Windows.Forms.Label();
            this.bOk = new System.Windows.Forms.Button();
            this.bCancel = new System.Windows.Forms.Button();
            this.bLoadImage = new System.Windows.Forms.Button();
            this.tabs = new System.Windows.Forms.TabControl();
            this.tpSizes = new System.Windows.Forms.TabPage();
            this.tpPresets = new System.Windows.Forms.TabPage();
            this.tpImage = new System.Windows.Forms.TabPage();
            this.gbPlaylist = new System.Windows.Forms.GroupBox();
            this.cbPlaylist = new System.Windows.Forms.ComboBox();
            this.gbSong = new System.Windows.Forms.GroupBox();
            this.cbSong = new System.Windows.Forms.ComboBox();
            this.gbGrass = new System.Windows.Forms.GroupBox();
            this.cbGrass = new System.Windows.Forms.ComboBox();
            this.bgSky = new System.Windows.Forms.GroupBox();
            this.cbSky = new System.Windows.Forms.ComboBox();
            this.gbWater = new System.Windows.Forms.GroupBox();
            this.cbWater = new System.Windows.Forms.ComboBox();
            this.gbRiver = new System.Windows.Forms.GroupBox();
            this.cbRiver = new System.Windows.Forms.ComboBox();
            this.imgPreview = new System.Windows.Forms.PictureBox();
            this.pResizeOpts.SuspendLayout();
            this.gbBorderSize.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textYBorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textXBorder)).BeginInit();
            this.gbPreset.SuspendLayout();
            this.gbSizes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textYSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textXSize)).BeginInit();
            this.tabs.SuspendLayout();
            this.tpSizes.SuspendLayout();
            this.tpPresets.SuspendLayout();
            this.tpImage.SuspendLayout();
            this.gbPlaylist.SuspendLayout();
            this.gbSong.SuspendLayout();
            this.gbGrass.SuspendLayout();
            this.bgSky.SuspendLayout();
            this.gbWater.SuspendLayout();
            this.gbRiver.SuspendLayout();
            this.SuspendLayout();
            // 
            // pResizeOpts
            // 
            this.pResizeOpts.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right;
            this.pResizeOpts.Controls.Add(this.lResizeAnchor);
            this.pResizeOpts.Controls.Add(this.pAnchor);
            this.pResizeOpts.Location = new System.Drawing.Point(5, 85);
            this.pResizeOpts.Name = "pResizeOpts";
            this.pResizeOpts.Size = new System.Drawing.Size(305, 78);
            this.pResizeOpts.TabIndex = 15;
            this.pResizeOpts.Visible = false;
            // 
            // lResizeAnchor
            // 
            this.lResizeAnchor.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.lResizeAnchor.Location = new System.Drawing.Point(5, 15);
            this.lResizeAnchor.Name = "lResizeAnchor";
            this.lResizeAnchor.Size = new System.Drawing.Size(215, 45);
            this.lResizeAnchor.TabIndex = 16;
            this.lResizeAnchor.Text = "#newPoint";
            this.lResizeAnchor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pAnchor
            // 
            this.pAnchor.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.pAnchor.Location = new System.Drawing.Point(224, 0);
            this.pAnchor.Name = "pAnchor";
            this.pAnchor.Size = new System.Drawing.Size(76, 76);
            this.pAnchor.TabIndex = 15;
            // 
            // gbBorderSize
            // 
            this.gbBorderSize.Controls.Add(this.textYBorder);
            this.gbBorderSize.Controls.Add(this.textXBorder);
            this.gbBorderSize.Controls.Add(this.lBorderHeight);
            this.gbBorderSize.Controls.Add(this.lBorderWidth);
            this.gbBorderSize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.gbBorderSize.Location = new System.Drawing.Point(150, 5);
            this.gbBorderSize.Name = "gbBorderSize";
            this.gbBorderSize.Size = new System.Drawing.Size(160, 75);
            this.gbBorderSize.TabIndex = 12;
            this.gbBorderSize.TabStop = false;
            this.gbBorderSize.Text = "#newBorderSize";
            // 
            // textYBorder
            // 
            this.textYBorder.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.textYBorder.Increment = new System.Decimal(new int[] {
                                                                  4,
                                                                  0,
                                                                  0,
                                                                  0});
            this.textYBorder.Location = new System.Drawing.Point(80, 45);
            this.textYBorder.Maximum = new System.Decimal(new int[] {
                                                                20,
                                                                0,
                                                                0,
                                                                0});
            this.textYBorder.Name = "textYBorder";
            this.textYBorder.Size = new System.Drawing.Size(75, 20);
            this.textYBorder.TabIndex = 20;
            this.textYBorder.Value = new System.Decimal(new int[] {
                                                              4,
                                                              0,
                                                              0,
                                                              0});
            this.textYBorder.KeyPress += new KeyPressEventHandler(textXSize_KeyPress);
            // 
            // textXBorder
            // 
            this.textXBorder.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.textXBorder.Increment = new System.Decimal(new int[] {
                                                                  4,
                                                                  0,
                                                                  0,
                                                                  0});
            this.textXBorder.Location = new System.Drawing.Point(80, 20);
            this.textXBorder.Maximum = new System.Decimal(new int[] {
                                                                20,
                                                                0,
                                                                0,
                                                                0});
            this.textXBorder.Name = "textXBorder";
            this.textXBorder.Size = new System.Drawing.Size(75, 20);
            this.textXBorder.TabIndex = 19;
            this.textXBorder.Value = new System.Decimal(new int[] {
                                                              4,
                                                              0,
                                                              0,
                                                              0});
            this.textXBorder.KeyPress += new KeyPressEventHandler(textXSize_KeyPress);
            // 
            // lBorderHeight
            // 
            this.lBorderHeight.AutoSize = true;
            this.lBorderHeight.Location = new System.Drawing.Point(10, 45);
            this.lBorderHeight.Name = "lBorderHeight";
            this.lBorderHeight.Size = new System.Drawing.Size(59, 16);
            this.lBorderHeight.TabIndex = 13;
            this.lBorderHeight.Text = "#newByHeight";
            // 
            // lBorderWidth
            // 
            this.lBorderWidth.AutoSize = true;
            this.lBorderWidth.Location = new System.Drawing.Point(10, 20);
            this.lBorderWidth.Name = "lBorderWidth";
            this.lBorderWidth.Size = new System.Drawing.Size(62, 16);
            this.lBorderWidth.TabIndex = 12;
            this.lBorderWidth.Text = "#newByWidth";
            // 
            // gbPreset
            // 
            this.gbPreset.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.gbPreset.Controls.Add(this.cbTileset);
            this.gbPreset.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.gbPreset.Location = new System.Drawing.Point(5, 5);
            this.gbPreset.Name = "gbPreset";
            this.gbPreset.Size = new System.Drawing.Size(300, 50);
            this.gbPreset.TabIndex = 11;
            this.gbPreset.TabStop = false;
            this.gbPreset.Text = "#newSeasons";
            // 
            // cbTileset
            // 
            this.cbTileset.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.cbTileset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTileset.Location = new System.Drawing.Point(10, 20);
            this.cbTileset.Name = "cbTileset";
            this.cbTileset.Size = new System.Drawing.Size(280, 20);
            this.cbTileset.TabIndex = 0;
            this.cbTileset.SelectedIndexChanged += new System.EventHandler(this.cbTileset_SelectedIndexChanged);
            // 
            // gbSizes
            // 
            this.gbSizes.Controls.Add(this.textYSize);
            this.gbSizes.Controls.Add(this.textXSize);
            this.gbSizes.Controls.Add(this.lHeight);
            this.gbSizes.Controls.Add(this.lWidth);
            this.gbSizes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.gbSizes.Location = new System.Drawing.Point(5, 5);
            this.gbSizes.Name = "gbSizes";
            this.gbSizes.Size = new System.Drawing.Size(140, 75);
            this.gbSizes.TabIndex = 7;
            this.gbSizes.TabStop = false;
            this.gbSizes.Text = "#newZone";
            // 
            // textYSize
            // 
            this.textYSize.Increment = new System.Decimal(new int[] {
                                                              4,
                                                              0,
                                                              0,
                                                              0});
            this.textYSize.Location = new System.Drawing.Point(60, 45);
            this.textYSize.Maximum = new System.Decimal(new int[] {
                                                            64,
                                                            0,
                                                            0,
                                                            0});
            this.textYSize.Minimum = new System.Decimal(new int[] {
                                                            4,
                                                            0,
                                                            0,
                                                            0});
            this.textYSize.Name = "textYSize";
            this.textYSize.Size = new System.Drawing.Size(75, 20);
            this.textYSize.TabIndex = 20;
            this.textYSize.Value = new System.Decimal(new int[] {
                                                          4,
                                                          0,
                                                          0,
                                                          0});
            this.textYSize.KeyPress += new KeyPressEventHandler(textXSize_KeyPress);
            // 
            // textXSize
            // 
            this.textXSize.Increment = new System.Decimal(new int[] {
                                                              4,
                                                              0,
                                                              0,
                                                              0});
            this.textXSize.Location = new System.Drawing.Point(60, 20);
            this.textXSize.Maximum = new System.Decimal(new int[] {
                                                            64,
                                                            0,
                                                            0,
                                                            0});
            this.textXSize.Minimum = new System.Decimal(new int[] {
                                                            4,
                                                            0,
                                                            0,
                                                            0});
            this.textXSize.Name = "textXSize";
            this.textXSize.Size = new System.Drawing.Size(75, 20);
            this.textXSize.TabIndex = 19;
            this.textXSize.Value = new System.Decimal(new int[] {
                                                          4,
                                                          0,
                                                          0,
                                                          0});
            this.textXSize.KeyPress += new KeyPressEventHandler(textXSize_KeyPress);
            // 
            // lHeight
            // 
            this.lHeight.AutoSize = true;
            this.lHeight.Location = new System.Drawing.Point(10, 45);
            this.lHeight.Name = "lHeight";
            this.lHeight.Size = new System.Drawing.Size(43, 16);
            this.lHeight.TabIndex = 13;
            this.lHeight.Text = "#newHeight";
            // 
            // lWidth
            // 
            this.lWidth.AutoSize = true;
            this.lWidth.Location = new System.Drawing.Point(10, 20);
            this.lWidth.Name = "lWidth";
            this.lWidth.Size = new System.Drawing.Size(45, 16);
            this.lWidth.TabIndex = 12;
            this.lWidth.Text = "#newWidth";
            // 
            // bOk
            // 
            this.bOk.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.bOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bOk.Location = new System.Drawing.Point(325, 5);
            this.bOk.Name = "bOk";
            this.bOk.TabIndex = 1;
            this.bOk.Text = "#edOk";
            // 
            // bCancel
            // 
            this.bCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bCancel.Location = new System.Drawing.Point(325, 35);
            this.bCancel.Name = "bCancel";
            this.bCancel.TabIndex = 2;
            this.bCancel.Text = "#edCancel";
            // 
            // tabs
            // 
            this.tabs.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tabs.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabs.Controls.Add(this.tpSizes);
            this.tabs.Controls.Add(this.tpPresets);
            this.tabs.Controls.Add(this.tpImage);
            this.tabs.Location = new System.Drawing.Point(5, 5);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(320, 438);
            this.tabs.TabIndex = 4;
            // 
            // tpSizes
            // 
            this.tpSizes.Controls.Add(this.gbSizes);
            this.tpSizes.Controls.Add(this.gbBorderSize);
            this.tpSizes.Controls.Add(this.pResizeOpts);
            this.tpSizes.Location = new System.Drawing.Point(4, 25);
            this.tpSizes.Name = "tpSizes";
            this.tpSizes.Size = new System.Drawing.Size(312, 409);
            this.tpSizes.TabIndex = 0;
            this.tpSizes.Text = "#newMapSize";
            // 
            // tpPresets
            // 
            this.tpPresets.Controls.Add(this.gbPlaylist);
            this.tpPresets.Controls.Add(this.gbSong);
            this.tpPresets.Controls.Add(this.gbGrass);
            this.tpPresets.Controls.Add(this.gbPreset);
            this.tpPresets.Controls.Add(this.bgSky);
            this.tpPresets.Controls.Add(this.gbWater);
            this.tpPresets.Controls.Add(this.gbRiver);
            this.tpPresets.Location = new System.Drawing.Point(4, 25);
            this.tpPresets.Name = "tpPresets";
            this.tpPresets.Size = new System.Drawing.Size(312, 409);
            this.tpPresets.TabIndex = 1;
            this.tpPresets.Text = "#newLegalization";
            // 
            // tpImage
            // 
            this.tpImage.Controls.Add(this.lImageFile);
            this.tpImage.Controls.Add(this.imgPreview);
            this.tpImage.Controls.Add(this.bLoadImage);
            this.tpImage.Location = new System.Drawing.Point(4, 25);
            this.tpImage.Name = "tpImage";
            this.tpImage.Size = new System.Drawing.Size(312, 409);
            this.tpImage.TabIndex = 2;
            this.tpImage.Text = "#newMapImage";
            // 
            //  lImageFile
            //
            this.lImageFile.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right;
            this.lImageFile.Location = new System.Drawing.Point(2, 2);
            this.lImageFile.Name = "lImageFile";
            this.lImageFile.Size = new System.Drawing.Size(215, 20);
            this.lImageFile.TabIndex = 16;
            this.lImageFile.Text = "#newMapImageFile";
            this.lImageFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // imgPreview
            //
            this.imgPreview.Location = new System.Drawing.Point(2, 35);
            this.imgPreview.Name = "imgPreview";
            this.imgPreview.Size = new System.Drawing.Size(256, 256);
            this.imgPreview.TabIndex = 0;
            this.imgPreview.TabStop = false;
            this.imgPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            //
            // bLoadImage
            //
            this.bLoadImage.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.bLoadImage.FlatStyle = FlatStyle.Flat;
            this.bLoadImage.Location = new System.Drawing.Point(250, 5);
            this.bLoadImage.Size = new System.Drawing.Size(60, 23);
            this.bLoadImage.Name = "bLoadImage";
            this.bLoadImage.TabIndex = 1;
            this.bLoadImage.Text = "...";
            this.bLoadImage.Click += new EventHandler(this.OnLoadImage);
            //
            // gbPlaylist
            // 
            this.gbPlaylist.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.gbPlaylist.Controls.Add(this.cbPlaylist);
            this.gbPlaylist.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.gbPlaylist.Location = new System.Drawing.Point(5, 350);
            this.gbPlaylist.Name = "gbPlaylist";
            this.gbPlaylist.Size = new System.Drawing.Size(300, 50);
            this.gbPlaylist.TabIndex = 12;
            this.gbPlaylist.TabStop = false;
            this.gbPlaylist.Text = "#newPlaylist";
            // 
            // cbPlaylist
            // 
            this.cbPlaylist.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.cbPlaylist.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPlaylist.DropDownWidth = 280;
            this.cbPlaylist.Location = new System.Drawing.Point(10, 20);
            this.cbPlaylist.Name = "cbPlaylist";
            this.cbPlaylist.Size = new System.Drawing.Size(280, 20);
            this.cbPlaylist.TabIndex = 0;
            // 
            // gbSong
            // 
            this.gbSong.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.gbSong.Controls.Add(this.cbSong);
            this.gbSong.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.gbSong.Location = new System.Drawing.Point(5, 285);
            this.gbSong.Name = "gbSong";
            this.gbSong.Size = new System.Drawing.Size(300, 50);
            this.gbSong.TabIndex = 12;
            this.gbSong.TabStop = false;
            this.gbSong.Text = "#newSong";
            // 
            // cbSong
            // 
            this.cbSong.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.cbSong.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSong.DropDownWidth = 280;
            this.cbSong.Location = new System.Drawing.Point(10, 20);
            this.cbSong.Name = "cbSong";
            this.cbSong.Size = new System.Drawing.Size(280, 20);
            this.cbSong.TabIndex = 0;
            // 
            // gbGrass
            // 
            this.gbGrass.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.gbGrass.Controls.Add(this.cbGrass);
            this.gbGrass.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.gbGrass.Location = new System.Drawing.Point(5, 225);
            this.gbGrass.Name = "gbGrass";
            this.gbGrass.Size = new System.Drawing.Size(300, 50);
            this.gbGrass.TabIndex = 12;
            this.gbGrass.TabStop = false;
            this.gbGrass.Text = "#newGrass";
            // 
            // cbGrass
            // 
            this.cbGrass.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.cbGrass.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbGrass.DropDownWidth = 280;
            this.cbGrass.Location = new System.Drawing.Point(10, 20);
            this.cbGrass.Name = "cbGrass";
            this.cbGrass.Size = new System.Drawing.Size(280, 20);
            this.cbGrass.TabIndex = 0;
            // 
            // bgSky
            // 
            this.bgSky.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.bgSky.Controls.Add(this.cbSky);
            this.bgSky.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bgSky.Location = new System.Drawing.Point(5, 60);
            this.bgSky.Name = "bgSky";
            this.bgSky.Size = new System.Drawing.Size(300, 50);
            this.bgSky.TabIndex = 11;
            this.bgSky.TabStop = false;
            this.bgSky.Text = "#newSky";
            // 
            // cbSky
            // 
            this.cbSky.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.cbSky.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSky.Location = new System.Drawing.Point(10, 20);
            this.cbSky.Name = "cbSky";
            this.cbSky.Size = new System.Drawing.Size(280, 20);
            this.cbSky.TabIndex = 0;
            // 
            // gbWater
            // 
            this.gbWater.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.gbWater.Controls.Add(this.cbWater);
            this.gbWater.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.gbWater.Location = new System.Drawing.Point(5, 115);
            this.gbWater.Name = "gbWater";
            this.gbWater.Size = new System.Drawing.Size(300, 50);
            this.gbWater.TabIndex = 11;
            this.gbWater.TabStop = false;
            this.gbWater.Text = "#newSea";
            // 
            // cbWater
            // 
            this.cbWater.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.cbWater.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbWater.Location = new System.Drawing.Point(10, 20);
            this.cbWater.Name = "cbWater";
            this.cbWater.Size = new System.Drawing.Size(280, 20);
            this.cbWater.TabIndex = 0;
            // 
            // gbRiver
            // 
            this.gbRiver.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.gbRiver.Controls.Add(this.cbRiver);
            this.gbRiver.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.gbRiver.Location = new System.Drawing.Point(5, 170);
            this.gbRiver.Name = "gbRiver";
            this.gbRiver.Size = new System.Drawing.Size(300, 50);
            this.gbRiver.TabIndex = 11;
            this.gbRiver.TabStop = false;
            this.gbRiver.Text = "#newRiver";
            // 
            // cbRiver
            // 
            this.cbRiver.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right;
            this.cbRiver.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRiver.Location = new System.Drawing.Point(10, 20);
            this.cbRiver.Name = "cbRiver";
            this.cbRiver.Size = new System.Drawing.Size(280, 20);
            this.cbRiver.TabIndex = 0;
            // 
            // NewMapF
            // 
            this.AcceptButton = this.bOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.bCancel;
            this.ClientSize = new System.Drawing.Size(404, 448);
            this.Controls.Add(this.tabs);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.bOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(410, 230);
            this.Name = "NewMapF";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "#newCaptionNew";
            this.Load += new System.EventHandler(this.NewMapF_Load);
            this.pResizeOpts.ResumeLayout(false);
            this.gbBorderSize.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textYBorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textXBorder)).EndInit();
            this.gbPreset.ResumeLayout(false);
            this.gbSizes.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.textYSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textXSize)).EndInit();
            this.tabs.ResumeLayout(false);
            this.tpSizes.ResumeLayout(false);
            this.tpPresets.ResumeLayout(false);
            this.tpImage.ResumeLayout(false);
            this.gbPlaylist.ResumeLayout(false);
            this.gbSong.ResumeLayout(false);
            this.gbGrass.ResumeLayout(false);
            this.bgSky.ResumeLayout(false);
            this.gbWater.ResumeLayout(false);
            this.gbRiver.ResumeLayout(false);
            this.ResumeLayout(false);	
        }
        #endregion

        unsafe private void ShowMapInfo()
        {
            Logic.Extention.PresetManager* mngr = TheEditor.PresetManager();
            // The index starts at -1, so setting it to a preset index raises SelectedIndexChanged.
            // That runs OnTilesetChanged(true), which loads the preset's sky and water. The
            // OnTilesetChanged(false) call below then restores the values stored in the record, so
            // this order matters.
            cbTileset.SelectedIndex = mngr->FindPreset(&mapInfo->preset);
            // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum. For
            // example, a stored height of 100 or a border of 24 would fail here.
            textYSize.Value = (decimal)mapInfo->mapSize.height;
            textXSize.Value = (decimal)mapInfo->mapSize.width;
            textXBorder.Value = (decimal)mapInfo->mapBorderWidth;
            textYBorder.Value = (decimal)mapInfo->mapBorderHeight;
            OnTilesetChanged(false);
        }

        /// <summary>
        /// Returns true only when the user accepted and res_info was filled in. The image page is
        /// hidden, while the preset stays selectable and the resize options stay hidden.
        /// </summary>
        unsafe static public bool CreateNewMap(MapInfo* res_info)
        {
            NewMapF mapf = new NewMapF();
            mapf.Text = Logic.string_funcs.fromSbyte("#newCaptionNew");
            mapf.tpImage.Enabled = false;
            mapf.tpImage.Visible = false;
            return mapf.ShowForm(res_info);
        }

        /// <summary>
        /// The preset is locked and the resize anchor panel is shown. The image page appears only
        /// when the editor's smudges are not empty. After a true result, LastResizeAnchor holds the
        /// chosen anchor.
        /// </summary>
        unsafe static public bool ChangeMapProps(MapInfo* res_info)
        {
            NewMapF mapf = new NewMapF();
            mapf.Text = Logic.string_funcs.fromSbyte("#newCaptionChange");
            mapf.cbTileset.Enabled = false;
            mapf.ShowResizeOpts();
            if (TheEditor.Smudges()->Empty())
            {
                mapf.tpImage.Enabled = false;
                mapf.tpImage.Visible = false;
            }
            return mapf.ShowForm(res_info);
        }

        public void ShowResizeOpts()
        {
            pResizeOpts.Visible = true;
        }

        private AnchorBox ab;
        /// <summary>
        /// Stays 0 until the AnchorBox reports a change.
        /// </summary>
        private int resizeAnchor;


        public int GetResizeAnchor()
        {
            return resizeAnchor;
        }

        /// <summary>
        /// Handler wired to the AnchorBox event in AddAnchorBoxAndFillLists.
        /// </summary>
        public void OnAnchorChanged(int anchor)
        {
            resizeAnchor = anchor;
        }

        #region Events
        /// <summary>
        /// Runs on the first show inside ShowDialog, after ShowForm has set mapInfo.
        /// </summary>
        private void NewMapF_Load(object sender, System.EventArgs e)
        {
            ShowMapInfo();
        }

        /// <summary>
        /// Dropping every typed character means the values only change through the spin buttons or
        /// arrow keys, which stay inside the fields' ranges.
        /// </summary>
        private void textXSize_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Fires both when the user picks a preset and when ShowMapInfo sets the index in code.
        /// </summary>
        private void cbTileset_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            OnTilesetChanged(true);
        }


        #endregion
    }

    // The other half of NewMapF: filling the lists, preset defaults and storing the result.
    public partial class NewMapF
    {
        // map image file chosen on the image page ("" = none)
        private string imageFile = "";

        // Resize anchor (AnchorBox: row * 3 + column) chosen in the last accepted dialog, for
        // callers of the static ChangeMapProps.
        public static int LastResizeAnchor;

        private unsafe void AddAnchorBoxAndFillLists()
        {
            ab = new AnchorBox();
            ab.Location = new System.Drawing.Point(2, 2);
            ab.OnAnchorChanged += new AnchorBox.AnchorChangeEvent(OnAnchorChanged);
            pAnchor.Controls.Add(ab);
            // The form has a fixed size: on Mono the right anchors would stretch the pages' boxes past the page
            foreach (TabPage page in tabs.TabPages)
                foreach (Control c in page.Controls)
                    c.Anchor = AnchorStyles.Top | AnchorStyles.Left;

            Logic.Extention.PresetManager* mngr = TheEditor.PresetManager();
            // Items are added in preset manager order, so combo index i is preset i. ShowMapInfo,
            // OnTilesetChanged and ShowForm all rely on this.
            for (int i = 0; i < mngr->Count; i++)
                cbTileset.Items.Add(Localization.EditorLocManager.Get.GetLocalized(&mngr->At(i)->name, false, false));

            FillCombo(cbSky, SkyList.Get.Names());
            FillCombo(cbWater, WaterList.Get.Names());
            FillCombo(cbGrass, GrassList.Get.Names());
            System.Collections.Generic.List<string> rivers = new System.Collections.Generic.List<string>();
            // Keeps the first column of rows whose trimmed second column is "0". For example,
            // {"Lake", " 0 "} adds "Lake", while {"Lake", "1"} and single-column rows are skipped.
            foreach (string[] row in Module1.GetGameResources("extraterrain"))
                if (row.Length > 1 && row[1].Trim() == "0")
                    rivers.Add(row[0]);
            FillCombo(cbRiver, rivers.ToArray());
            DocResource_SoundCollection* sounds = MapEditor.Get.GetSoundsResources();
            FillCombo(cbSong, Names(&sounds->primary));
            // When the secondary collection is empty, the playlist list falls back to the primary
            // names, the same ones the song list shows.
            FillCombo(cbPlaylist, Names(sounds->secondary.size() != 0 ? &sounds->secondary : &sounds->primary));
        }

        private static unsafe string[] Names(StringVector* v)
        {
            // Reads each entry by pointer offset from _First. An empty vector gives an empty
            // array.
            string[] names = new string[v->size()];
            for (uint i = 0; i < v->size(); i++)
                names[i] = new string(Module1.GetCString(v->_First + i));
            return names;
        }

        // An empty entry (none) first, then the names.
        private static void FillCombo(ComboBox cb, string[] names)
        {
            // Entry 0 is always the blank choice. Null or empty names and duplicates are skipped,
            // so {"a", "", "a", "b"} gives "", "a", "b".
            cb.Items.Clear();
            cb.Items.Add("");
            foreach (string name in names)
                if (!String.IsNullOrEmpty(name) && !cb.Items.Contains(name))
                    cb.Items.Add(name);
        }

        // Selects the entry with this text, adding it when the list does not have it.
        private static unsafe void Select(ComboBox cb, NativeString* value)
        {
            string text = new string(Module1.GetCString(value));
            // The match is an exact string comparison. An empty value selects the blank entry, and
            // a value not in the list is appended and selected, so ShowForm writes it back
            // unchanged.
            int index = cb.Items.IndexOf(text);
            if (index < 0)
                index = cb.Items.Add(text);
            cb.SelectedIndex = index;
        }

        /// <summary>
        /// reset: the preset just changed, so sky and water take its defaults; otherwise the
        /// look stored in the map info is shown.
        /// </summary>
        private unsafe void OnTilesetChanged(bool reset)
        {
            // Nothing can be shown or reset until ShowForm has attached a record.
            if (mapInfo == null)
                return;
            Logic.Extention.PresetManager* mngr = TheEditor.PresetManager();
            if (reset)
            {
                // SelectedIndex may be -1 when no preset is selected.
                if (cbTileset.SelectedIndex >= 0 && cbTileset.SelectedIndex < mngr->Count)
                {
                    Logic.Extention.Preset* preset = mngr->At(cbTileset.SelectedIndex);
                    Select(cbSky, &preset->sky);
                    Select(cbWater, &preset->water);
                }
                // Only sky and water follow the preset. River, grass, song, playlist and image
                // keep their current values.
                return;
            }
            Select(cbSky, &mapInfo->sky);
            Select(cbWater, &mapInfo->ocean);
            Select(cbRiver, &mapInfo->river);
            Select(cbGrass, &mapInfo->grass);
            Select(cbSong, &mapInfo->startSong);
            Select(cbPlaylist, &mapInfo->playlist);
            imageFile = new string(Module1.GetCString(&mapInfo->image));
            ShowImage();
        }

        private void ShowImage()
        {
            // An empty path or a file that does not exist clears the preview. Zoom scales the
            // image into the 256×256 box.
            imgPreview.Image = imageFile.Length != 0 && System.IO.File.Exists(imageFile) ? Image.FromFile(imageFile) : null;
            imgPreview.SizeMode = PictureBoxSizeMode.Zoom;
        }

        private void OnLoadImage(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                // Two filter entries: the listed image types, and all files.
                dlg.Filter = "Images (*.bmp;*.png;*.jpg;*.tga)|*.bmp;*.png;*.jpg;*.tga|*.*|*.*";
                if (imageFile.Length != 0)
                    dlg.FileName = imageFile;
                // Cancelling keeps the previous imageFile and preview.
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                imageFile = dlg.FileName;
                ShowImage();
            }
        }

        /// <summary>
        /// Shows the dialog for res_info; on OK the sizes, preset and look go back into it.
        /// </summary>
        private unsafe bool ShowForm(MapInfo* res_info)
        {
            // Must be set before ShowDialog, because the Load handler reads the record through
            // this pointer.
            mapInfo = res_info;
            // Any result other than OK leaves the record untouched.
            if (ShowDialog() != DialogResult.OK)
                return false;
            mapInfo->mapSize.width = (int)textXSize.Value;
            mapInfo->mapSize.height = (int)textYSize.Value;
            mapInfo->mapBorderWidth = (int)textXBorder.Value;
            mapInfo->mapBorderHeight = (int)textYBorder.Value;
            Logic.Extention.PresetManager* mngr = TheEditor.PresetManager();
            // With no valid preset selected, the record keeps its previous preset name.
            if (cbTileset.SelectedIndex >= 0 && cbTileset.SelectedIndex < mngr->Count)
                Module1.AssignString(&mapInfo->preset, &mngr->At(cbTileset.SelectedIndex)->name);
            // Combo Text is written as shown, so the blank entry stores an empty string.
            Module1.AssignString(&mapInfo->sky, cbSky.Text);
            Module1.AssignString(&mapInfo->ocean, cbWater.Text);
            Module1.AssignString(&mapInfo->river, cbRiver.Text);
            Module1.AssignString(&mapInfo->grass, cbGrass.Text);
            Module1.AssignString(&mapInfo->startSong, cbSong.Text);
            Module1.AssignString(&mapInfo->playlist, cbPlaylist.Text);
            Module1.AssignString(&mapInfo->image, imageFile);
            // Static so the value outlives the form. It is overwritten on every accepted dialog,
            // including when a new map is created.
            LastResizeAnchor = resizeAnchor;
            return true;
        }
    }
}

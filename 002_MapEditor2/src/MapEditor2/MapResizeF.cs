/*
 * A modal dialog that shows a map's old and new size and lists the units, settlements and
 * alternate locations whose positions would land outside the resized grid. ShowDlg creates the
 * form, makes it owned by the parent, fills it through Init and returns true only when the user
 * presses OK. Init works out how far existing positions move for the chosen anchor. It then passes
 * every object to AddDropped, which adds a grid row only for positions that end up outside the new
 * bounds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using SourceGrid2;
using Localization;

namespace MapEditor2
{
	public partial class MapResizeF : Form
	{
		private Panel panel1;

		private GroupBox gbResizeInfo;

		private GroupBox gbDropped;

		private Button bAccept;

		private Button bCancel;

		private Label lWarn;

		private Label lOldWidth;

		private Label lOldHeight;

		private Label label1;

		private Label label2;

		private TextBox tbOldWidth;

		private TextBox tbOldHeight;

		private TextBox tbNewHeight;

		private TextBox tbNewWidth;

		private Grid grid;

		private PictureBox pictureBox1;

		private Container components = null;

		public MapResizeF()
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
			ResourceManager resourceManager = new ResourceManager(typeof(MapResizeF));
			panel1 = new Panel();
			lWarn = new Label();
			bCancel = new Button();
			bAccept = new Button();
			gbResizeInfo = new GroupBox();
			pictureBox1 = new PictureBox();
			tbNewHeight = new TextBox();
			tbNewWidth = new TextBox();
			tbOldHeight = new TextBox();
			tbOldWidth = new TextBox();
			label1 = new Label();
			label2 = new Label();
			lOldHeight = new Label();
			lOldWidth = new Label();
			gbDropped = new GroupBox();
			grid = new Grid();
			panel1.SuspendLayout();
			gbResizeInfo.SuspendLayout();
			gbDropped.SuspendLayout();
			SuspendLayout();
			panel1.Controls.Add(lWarn);
			panel1.Controls.Add(bCancel);
			panel1.Controls.Add(bAccept);
			panel1.Dock = DockStyle.Bottom;
			panel1.Location = new Point(0, 313);
			panel1.Name = "panel1";
			panel1.Size = new Size(492, 35);
			panel1.TabIndex = 1;
			lWarn.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			lWarn.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 204);
			lWarn.ForeColor = Color.Maroon;
			lWarn.Location = new Point(5, 0);
			lWarn.Name = "lWarn";
			lWarn.Size = new Size(285, 30);
			lWarn.TabIndex = 2;
			lWarn.Text = "#resizeWarn";
			lWarn.TextAlign = ContentAlignment.MiddleLeft;
			bCancel.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			bCancel.DialogResult = DialogResult.Cancel;
			bCancel.FlatStyle = FlatStyle.Flat;
			bCancel.Location = new Point(415, 5);
			bCancel.Name = "bCancel";
			bCancel.TabIndex = 1;
			bCancel.Text = "#edCancel";
			bAccept.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			bAccept.DialogResult = DialogResult.OK;
			bAccept.FlatStyle = FlatStyle.Flat;
			bAccept.Location = new Point(295, 5);
			bAccept.Name = "bAccept";
			bAccept.Size = new Size(115, 23);
			bAccept.TabIndex = 0;
			bAccept.Text = "#edOk";
			gbResizeInfo.Controls.Add(pictureBox1);
			gbResizeInfo.Controls.Add(tbNewHeight);
			gbResizeInfo.Controls.Add(tbNewWidth);
			gbResizeInfo.Controls.Add(tbOldHeight);
			gbResizeInfo.Controls.Add(tbOldWidth);
			gbResizeInfo.Controls.Add(label1);
			gbResizeInfo.Controls.Add(label2);
			gbResizeInfo.Controls.Add(lOldHeight);
			gbResizeInfo.Controls.Add(lOldWidth);
			gbResizeInfo.Dock = DockStyle.Top;
			gbResizeInfo.Location = new Point(0, 0);
			gbResizeInfo.Name = "gbResizeInfo";
			gbResizeInfo.Size = new Size(492, 70);
			gbResizeInfo.TabIndex = 2;
			gbResizeInfo.TabStop = false;
			gbResizeInfo.Text = "#resizeSize";
			pictureBox1.Anchor = AnchorStyles.Top;
			pictureBox1.Image = (Image)resourceManager.GetObject("pictureBox1.Image");
			pictureBox1.Location = new Point(218, 25);
			pictureBox1.Name = "pictureBox1";
			pictureBox1.Size = new Size(32, 32);
			pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
			pictureBox1.TabIndex = 8;
			pictureBox1.TabStop = false;
			tbNewHeight.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			tbNewHeight.BackColor = SystemColors.Window;
			tbNewHeight.BorderStyle = BorderStyle.FixedSingle;
			tbNewHeight.Location = new Point(343, 45);
			tbNewHeight.Name = "tbNewHeight";
			tbNewHeight.ReadOnly = true;
			tbNewHeight.Size = new Size(120, 20);
			tbNewHeight.TabIndex = 7;
			tbNewHeight.Text = "";
			tbNewWidth.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			tbNewWidth.BackColor = SystemColors.Window;
			tbNewWidth.BorderStyle = BorderStyle.FixedSingle;
			tbNewWidth.Location = new Point(343, 20);
			tbNewWidth.Name = "tbNewWidth";
			tbNewWidth.ReadOnly = true;
			tbNewWidth.Size = new Size(120, 20);
			tbNewWidth.TabIndex = 6;
			tbNewWidth.Text = "";
			tbOldHeight.BackColor = SystemColors.Window;
			tbOldHeight.BorderStyle = BorderStyle.FixedSingle;
			tbOldHeight.Location = new Point(70, 45);
			tbOldHeight.Name = "tbOldHeight";
			tbOldHeight.ReadOnly = true;
			tbOldHeight.Size = new Size(120, 20);
			tbOldHeight.TabIndex = 5;
			tbOldHeight.Text = "";
			tbOldWidth.BackColor = SystemColors.Window;
			tbOldWidth.BorderStyle = BorderStyle.FixedSingle;
			tbOldWidth.Location = new Point(70, 20);
			tbOldWidth.Name = "tbOldWidth";
			tbOldWidth.ReadOnly = true;
			tbOldWidth.Size = new Size(120, 20);
			tbOldWidth.TabIndex = 4;
			tbOldWidth.Text = "";
			label1.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			label1.AutoSize = true;
			label1.Location = new Point(278, 45);
			label1.Name = "label1";
			label1.Size = new Size(43, 16);
			label1.TabIndex = 3;
			label1.Text = "#resizeH";
			label2.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			label2.AutoSize = true;
			label2.Location = new Point(278, 20);
			label2.Name = "label2";
			label2.Size = new Size(45, 16);
			label2.TabIndex = 2;
			label2.Text = "#resizeW";
			lOldHeight.AutoSize = true;
			lOldHeight.Location = new Point(10, 45);
			lOldHeight.Name = "lOldHeight";
			lOldHeight.Size = new Size(43, 16);
			lOldHeight.TabIndex = 1;
			lOldHeight.Text = "#resizeH";
			lOldWidth.AutoSize = true;
			lOldWidth.Location = new Point(10, 20);
			lOldWidth.Name = "lOldWidth";
			lOldWidth.Size = new Size(45, 16);
			lOldWidth.TabIndex = 0;
			lOldWidth.Text = "#resizeW";
			gbDropped.Controls.Add(grid);
			gbDropped.Dock = DockStyle.Fill;
			gbDropped.Location = new Point(0, 70);
			gbDropped.Name = "gbDropped";
			gbDropped.Size = new Size(492, 243);
			gbDropped.TabIndex = 3;
			gbDropped.TabStop = false;
			gbDropped.Text = "#resizeDeleted";
			grid.AutoSizeMinHeight = 10;
			grid.AutoSizeMinWidth = 10;
			grid.AutoStretchColumnsToFitWidth = true;
			grid.AutoStretchRowsToFitHeight = false;
			grid.BorderStyle = BorderStyle.FixedSingle;
			grid.ContextMenuStyle = ContextMenuStyle.None;
			grid.CustomSort = false;
			grid.Dock = DockStyle.Fill;
			grid.FocusStyle = FocusStyle.None;
			grid.GridToolTipActive = true;
			grid.Location = new Point(3, 16);
			grid.Name = "grid";
			grid.Size = new Size(486, 224);
			grid.SpecialKeys = GridSpecialKeys.Default;
			grid.TabIndex = 4;
			AcceptButton = bAccept;
			AutoScaleBaseSize = new Size(5, 13);
			CancelButton = bCancel;
			ClientSize = new Size(492, 348);
			Controls.Add(gbDropped);
			Controls.Add(gbResizeInfo);
			Controls.Add(panel1);
			Icon = (Icon)resourceManager.GetObject("$this.Icon");
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new Size(460, 280);
			Name = "MapResizeF";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "#resizeCaption";
			panel1.ResumeLayout(false);
			gbResizeInfo.ResumeLayout(false);
			gbDropped.ResumeLayout(false);
			ResumeLayout(false);
		}

		/// <summary>
		/// Shows the old and new sizes and lists the objects that fall off the map with this
		/// resize (the grid keeps its place at the anchor, as the engine resizes it).
		/// </summary>
		private unsafe void Init(MapResizeData* data)
		{
			tbOldWidth.Text = data->oldWidth.ToString();
			tbOldHeight.Text = data->oldHeight.ToString();
			tbNewWidth.Text = data->newWidth.ToString();
			tbNewHeight.Text = data->newHeight.ToString();

			MapDocument* doc = Module1.GetMapDocument();
			int bw = doc->MapInfo.mapBorderWidth, bh = doc->MapInfo.mapBorderHeight;
			// The new grid spans the playable size plus a border on each side, so a 100-wide map
			// with a 10-wide border gives gridW 120.
			int gridW = data->newWidth + 2 * data->newBorderWidth, gridH = data->newHeight + 2 * data->newBorderHeight;
			// anchor % 3 selects the column (0, 1 or 2), so the width gain is shifted by none,
			// half or all of it. The result is then rounded down to an even number: a gain of 10
			// with column 1 gives 5, which becomes 4.
			int dx = ((gridW - data->oldWidth - 2 * bw) * (data->anchor % 3) / 2) & ~1;
			// anchor / 3 selects the row in the same way, but the vertical shift is not forced
			// even.
			int dy = (gridH - data->oldHeight - 2 * bh) * (data->anchor / 3) / 2;

			DotNetLib.GridBuilder gb = new DotNetLib.GridBuilder();
			gb.BeginBuild(grid, 1, 3);
			gb.AddHeader("#resizeObject");
			gb.AddHeader("#resizeName");
			gb.AddHeader("#resizePos");
			Logic.Extention.UnitManager* units = (Logic.Extention.UnitManager*)doc->unitManager;
			// When the map has no unit manager, the unit loop is skipped and only settlements and
			// locations are checked.
			for (int p = 0; units != null && p < Logic.Extention.UnitManager.MaxPlayers; p++)
			{
				UnitList* list = units->Player(p);
				// The count is the list's byte span divided by the unit record size. A list whose
				// start pointer is 0 counts as empty.
				int count = list->_Myfirst == 0 ? 0 : (list->_Mylast - list->_Myfirst) / Logic.Extention.CommonUnitInfo.SizeOf;
				for (int i = 0; i < count; i++)
				{
					Logic.Extention.CommonUnitInfo* u = &(list->First + i)->common;
					AddDropped(gb, "#resizeUnit", &u->name, &u->type, &u->pos, dx, dy, gridW, gridH);
				}
			}
			for (int i = 0; i < Module1.GetSettlementCount(doc->map); i++)
			{
				Logic.Extention.Settlement* b = Module1.GetSettlementAt(doc->map, i);
				AddDropped(gb, "#resizeBuilding", &b->name, &b->type, &b->pos, dx, dy, gridW, gridH);
			}
			for (int i = 0; i < Module1.GetAltLocationCount(doc->map); i++)
			{
				Logic.Extention.AltLocation* l = Module1.GetAltLocationAt(doc->map, i);
				AddDropped(gb, "#resizeLocation", &l->name, &l->type, &l->pos, dx, dy, gridW, gridH);
			}
			gb.EndBuild();
		}

		// One row for an object whose hex leaves the grid (name, or its type when unnamed).
		private static unsafe void AddDropped(DotNetLib.GridBuilder gb, string kind, std.NativeString* name, std.NativeString* type, Base.Index* pos, int dx, int dy, int gridW, int gridH)
		{
			// The bounds test uses the shifted position, but the row built below shows the
			// unshifted position pos.
			int x = pos->x + dx, y = pos->y + dy;
			if (x >= 0 && y >= 0 && x < gridW && y < gridH)
				return;
			gb.NewRow();
			gb.AddFixedCell(kind);
			gb.AddFixedCell(new string(Module1.GetCString(Module1.IsEmpty(name) ? type : name)));
			gb.AddFixedCell(String.Format("{0}, {1}", pos->x, pos->y));
		}

		public unsafe static bool ShowDlg(MapResizeData* resizeData, Form parent)
		{
			// The using block disposes the form once ShowDialog returns, whichever button closed
			// it.
			using (MapResizeF mapResizeF = new MapResizeF())
			{
				mapResizeF.Owner = parent;
				parent.AddOwnedForm(mapResizeF);
				mapResizeF.Init(resizeData);
				return mapResizeF.ShowDialog() == DialogResult.OK;
			}
		}
	}
}

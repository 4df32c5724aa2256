// Stands in for the third-party SourceGrid2 grid control (not served by NuGet): a small working
// Control that lays out, paints, selects and edits cells (text, numeric, combo box), with only the
// members the editor calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SourceLibrary.ComponentModel.Validator;
using SourceLibrary.Windows.Forms;

namespace SourceGrid2
{
	[Flags]
	public enum EditableMode
	{
		None = 0,
		DoubleClick = 1,
		F2Key = 2,
		SingleClick = 4,
		AnyKey = 8,
		Focus = 16,
		Default = DoubleClick | F2Key | AnyKey,
	}

	[Flags]
	public enum GridSpecialKeys
	{
		None = 0,
		Control = 1,
		Shift = 2,
		Arrows = 4,
		Tab = 8,
		PageDownUp = 16,
		Enter = 32,
		Escape = 64,
		Delete = 128,
		ShiftTab = 256,
		Space = 512,
		Default = Control | Shift | Arrows | Tab | PageDownUp | Enter | Escape | Delete | ShiftTab | Space,
	}

	public enum FocusStyle { None = 0, RemoveFocusCellOnLeave = 1, RemoveSelectionOnLeave = 2 }

	public enum ContextMenuStyle { None = 0, ColumnResize = 1, RowResize = 2, AutoSize = 4 }

	public enum GridSelectionMode { Cell = 0, Row = 1, Column = 2 }

	[Flags]
	public enum AutoSizeMode { None = 0, EnableAutoSize = 1, EnableStretch = 2, Default = EnableAutoSize | EnableStretch }

	public class Selection
	{
		/// <summary>
		/// This flag is only stored in this stub, which keeps a single selected cell (or its row).
		/// SourceGrid2 can select several cells at once.
		/// </summary>
		public bool EnableMultiSelection = true;
		public GridSelectionMode SelectionMode = GridSelectionMode.Cell;
	}

	public class ColumnInfo
	{
		public int Width = 80;
		public AutoSizeMode AutoSizeMode = AutoSizeMode.Default;
	}

	public class RowInfo
	{
		public int Height = 20;
	}

	public class ColumnInfoCollection : List<ColumnInfo> { }
	public class RowInfoCollection : List<RowInfo> { }

	public static class Utility
	{
		/// <summary>A text-box editor for values of type t.</summary>
		public static DataModels.IDataModel CreateDataModel(Type t)
		{
			// In this stub, every type gets a plain text-box editor, so numbers, enums and
			// booleans are typed as text and converted with Convert.ChangeType. SourceGrid2
			// instead picks a numeric, combo-box or other editor to suit the type.
			return new DataModels.EditorTextBox(t);
		}
	}

	/// <summary>The grid control: rows × columns of cells, the first FixedRows rows stay on top.</summary>
	public class Grid : Control
	{
		Cells.Real.Cell[,] cells = new Cells.Real.Cell[0, 0];
		readonly ColumnInfoCollection columns = new ColumnInfoCollection();
		readonly RowInfoCollection rows = new RowInfoCollection();
		/// <summary>
		/// This stub has only a vertical scroll bar, so columns wider than the control are cut off.
		/// SourceGrid2 also scrolls horizontally.
		/// </summary>
		readonly VScrollBar vScroll = new VScrollBar();
		int firstRow;
		int selRow = -1, selCol = -1;
		Control editor;
		Cells.Real.Cell editCell;

		public int AutoSizeMinHeight = 10;
		public int AutoSizeMinWidth = 10;
		public bool AutoStretchColumnsToFitWidth;
		public bool AutoStretchRowsToFitHeight;
		public BorderStyle BorderStyle = BorderStyle.None;
		public ContextMenuStyle ContextMenuStyle;
		public bool CustomSort;
		public FocusStyle FocusStyle;
		public bool GridToolTipActive;
		public GridSpecialKeys SpecialKeys = GridSpecialKeys.Default;
		public int FixedRows;
		public readonly Selection Selection = new Selection();

		public Grid()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			vScroll.Dock = DockStyle.Right;
			vScroll.Visible = false;
			vScroll.Scroll += (s, e) => { firstRow = vScroll.Value; Invalidate(); };
			Controls.Add(vScroll);
		}

		public ColumnInfoCollection Columns { get { return columns; } }
		public RowInfoCollection Rows { get { return rows; } }

		/// <summary>Resizes to rowsCount × colsCount keeping the cells that still fit.</summary>
		public void Redim(int rowsCount, int colsCount)
		{
			EndEdit(false);
			Cells.Real.Cell[,] resized = new Cells.Real.Cell[rowsCount, colsCount];
			for (int r = 0; r < Math.Min(rowsCount, cells.GetLength(0)); r++)
				for (int c = 0; c < Math.Min(colsCount, cells.GetLength(1)); c++)
					resized[r, c] = cells[r, c];
			cells = resized;
			while (rows.Count < rowsCount) rows.Add(new RowInfo { Height = Font.Height + 6 });
			if (rows.Count > rowsCount) rows.RemoveRange(rowsCount, rows.Count - rowsCount);
			while (columns.Count < colsCount) columns.Add(new ColumnInfo());
			if (columns.Count > colsCount) columns.RemoveRange(colsCount, columns.Count - colsCount);
			if (selRow >= rowsCount || selCol >= colsCount) selRow = selCol = -1;
			UpdateScroll();
			Invalidate();
		}

		public Cells.Real.Cell this[int row, int col]
		{
			get { return cells[row, col]; }
			set
			{
				cells[row, col] = value;
				if (value != null) value.Grid = this;
				Invalidate();
			}
		}

		public Cells.Real.Cell GetCell(int row, int col)
		{
			return cells[row, col];
		}

		/// <summary>Sizes every auto-size column to its widest text and every row to the font.</summary>
		public void AutoSizeAll()
		{
			using (Graphics g = CreateGraphics())
			{
				for (int c = 0; c < columns.Count; c++)
				{
					if ((columns[c].AutoSizeMode & AutoSizeMode.EnableAutoSize) == 0) continue;
					int w = AutoSizeMinWidth;
					for (int r = 0; r < rows.Count; r++)
						if (cells[r, c] != null)
							w = Math.Max(w, (int)g.MeasureString(cells[r, c].DisplayText, Font).Width + 8);
					columns[c].Width = w;
				}
			}
			foreach (RowInfo r in rows) r.Height = Math.Max(AutoSizeMinHeight, Font.Height + 6);
			UpdateScroll();
			Invalidate();
		}

		/// <summary>Spreads the spare width over the stretchable columns (and height over rows when asked).</summary>
		public void StretchColumnsToFitWidth()
		{
			int avail = ClientSize.Width - (vScroll.Visible ? vScroll.Width : 0);
			int used = 0, stretch = 0;
			foreach (ColumnInfo c in columns) { used += c.Width; if ((c.AutoSizeMode & AutoSizeMode.EnableStretch) != 0) stretch++; }
			if (stretch > 0 && avail > used)
			{
				int extra = (avail - used) / stretch;
				foreach (ColumnInfo c in columns) if ((c.AutoSizeMode & AutoSizeMode.EnableStretch) != 0) c.Width += extra;
			}
			if (AutoStretchRowsToFitHeight && rows.Count > 0)
			{
				int h = 0;
				foreach (RowInfo r in rows) h += r.Height;
				if (ClientSize.Height > h)
				{
					int extra = (ClientSize.Height - h) / rows.Count;
					foreach (RowInfo r in rows) r.Height += extra;
				}
			}
			UpdateScroll();
			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (AutoStretchColumnsToFitWidth && columns.Count > 0) StretchColumnsToFitWidth();
			UpdateScroll();
		}

		void UpdateScroll()
		{
			int h = 0;
			foreach (RowInfo r in rows) h += r.Height;
			bool need = h > ClientSize.Height && rows.Count > FixedRows;
			vScroll.Visible = need;
			if (need)
			{
				vScroll.Minimum = FixedRows;
				vScroll.Maximum = rows.Count - 1;
				vScroll.LargeChange = Math.Max(1, VisibleScrollRows());
				if (firstRow < FixedRows) firstRow = FixedRows;
				vScroll.Value = Math.Min(Math.Max(firstRow, vScroll.Minimum), vScroll.Maximum);
			}
			else firstRow = FixedRows;
		}

		int VisibleScrollRows()
		{
			int h = ClientSize.Height, n = 0;
			for (int r = 0; r < FixedRows && r < rows.Count; r++) h -= rows[r].Height;
			for (int r = Math.Max(firstRow, FixedRows); r < rows.Count && h >= rows[r].Height; r++) { h -= rows[r].Height; n++; }
			return n;
		}

		/// <summary>Screen rectangle of a cell, or Empty when it is scrolled away.</summary>
		public Rectangle CellRect(int row, int col)
		{
			if (row < 0 || col < 0 || row >= rows.Count || col >= columns.Count) return Rectangle.Empty;
			if (row >= FixedRows && row < firstRow) return Rectangle.Empty;
			int y = 0;
			for (int r = 0; r < FixedRows && r < row; r++) y += rows[r].Height;
			if (row >= FixedRows) for (int r = Math.Max(firstRow, FixedRows); r < row; r++) y += rows[r].Height;
			int x = 0;
			for (int c = 0; c < col; c++) x += columns[c].Width;
			return new Rectangle(x, y, columns[col].Width, rows[row].Height);
		}

		bool HitTest(Point p, out int row, out int col)
		{
			for (row = 0; row < rows.Count; row++)
				for (col = 0; col < columns.Count; col++)
					if (CellRect(row, col).Contains(p)) return true;
			row = col = -1;
			return false;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			for (int r = 0; r < rows.Count; r++)
				for (int c = 0; c < columns.Count; c++)
				{
					Rectangle rc = CellRect(r, c);
					if (rc.IsEmpty || rc.Top > ClientSize.Height) continue;
					Cells.Real.Cell cell = cells[r, c];
					bool sel = r == selRow && (c == selCol || Selection.SelectionMode == GridSelectionMode.Row) && !(cell is Cells.Real.Header);
					VisualModels.IVisualModel vm = cell == null ? null : cell.VisualModel;
					Color back = sel ? SystemColors.Highlight : vm != null && !vm.BackColor.IsEmpty ? vm.BackColor : BackColor;
					Color fore = sel ? SystemColors.HighlightText : vm != null && !vm.ForeColor.IsEmpty ? vm.ForeColor : ForeColor;
					using (Brush b = new SolidBrush(back)) g.FillRectangle(b, rc);
					g.DrawRectangle(SystemPens.ControlDark, rc.X, rc.Y, rc.Width - 1, rc.Height - 1);
					if (cell == null || cell == editCell) continue;
					TextFormatFlags f = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine;
					ContentAlignment a = vm != null ? vm.TextAlignment : ContentAlignment.MiddleLeft;
					if (a == ContentAlignment.MiddleCenter || a == ContentAlignment.TopCenter || a == ContentAlignment.BottomCenter) f |= TextFormatFlags.HorizontalCenter;
					else if (a == ContentAlignment.MiddleRight || a == ContentAlignment.TopRight || a == ContentAlignment.BottomRight) f |= TextFormatFlags.Right;
					TextRenderer.DrawText(g, cell.DisplayText, Font, Rectangle.Inflate(rc, -3, 0), fore, f);
				}
			if (BorderStyle != BorderStyle.None)
				ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
		}

		void Select(int row, int col)
		{
			if (row < 0 || col < 0 || row >= rows.Count || col >= columns.Count) return;
			Cells.Real.Cell cell = cells[row, col];
			if (cell != null && cell.BehaviorModel is BehaviorModels.Unselectable) return;
			EndEdit(true);
			selRow = row;
			selCol = col;
			if (row >= FixedRows && vScroll.Visible)
			{
				if (row < firstRow) firstRow = row;
				while (CellRect(row, col).IsEmpty || CellRect(row, col).Bottom > ClientSize.Height) { if (firstRow >= row) break; firstRow++; }
				vScroll.Value = Math.Min(Math.Max(firstRow, vScroll.Minimum), vScroll.Maximum);
			}
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			int r, c;
			if (!HitTest(e.Location, out r, out c)) return;
			bool same = r == selRow && c == selCol;
			Select(r, c);
			if (r != selRow || c != selCol) return;
			EditableMode m = EditModeOf(cells[r, c]);
			if ((m & EditableMode.SingleClick) != 0 || (m & EditableMode.Focus) != 0 && !same) BeginEdit(null);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			if (selRow >= 0 && (EditModeOf(cells[selRow, selCol]) & EditableMode.DoubleClick) != 0) BeginEdit(null);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (!vScroll.Visible) return;
			firstRow = Math.Min(Math.Max(firstRow - Math.Sign(e.Delta) * 3, vScroll.Minimum), Math.Max(vScroll.Minimum, vScroll.Maximum - vScroll.LargeChange + 1));
			vScroll.Value = firstRow;
			EndEdit(true);
			Invalidate();
		}

		static EditableMode EditModeOf(Cells.Real.Cell cell)
		{
			return cell == null || cell.DataModel == null || cell is Cells.Real.Header ? EditableMode.None : cell.DataModel.EditableMode;
		}

		protected override bool IsInputKey(Keys keyData)
		{
			Keys k = keyData & Keys.KeyCode;
			if ((k == Keys.Up || k == Keys.Down || k == Keys.Left || k == Keys.Right) && (SpecialKeys & GridSpecialKeys.Arrows) != 0) return true;
			if (k == Keys.Tab && (SpecialKeys & (GridSpecialKeys.Tab | GridSpecialKeys.ShiftTab)) != 0) return true;
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (selRow < 0) { if (rows.Count > FixedRows && columns.Count > 0) Select(FixedRows, 0); return; }
			bool arrows = (SpecialKeys & GridSpecialKeys.Arrows) != 0;
			switch (e.KeyCode)
			{
				case Keys.Up: if (arrows && selRow > FixedRows) Select(selRow - 1, selCol); break;
				case Keys.Down: if (arrows) Select(selRow + 1, selCol); break;
				case Keys.Left: if (arrows) Select(selRow, selCol - 1); break;
				case Keys.Right: if (arrows) Select(selRow, selCol + 1); break;
				case Keys.PageUp: if ((SpecialKeys & GridSpecialKeys.PageDownUp) != 0) Select(Math.Max(FixedRows, selRow - VisibleScrollRows()), selCol); break;
				case Keys.PageDown: if ((SpecialKeys & GridSpecialKeys.PageDownUp) != 0) Select(Math.Min(rows.Count - 1, selRow + VisibleScrollRows()), selCol); break;
				case Keys.Tab:
					if (e.Shift ? (SpecialKeys & GridSpecialKeys.ShiftTab) != 0 : (SpecialKeys & GridSpecialKeys.Tab) != 0)
					{
						if (e.Shift) { if (selCol > 0) Select(selRow, selCol - 1); else if (selRow > FixedRows) Select(selRow - 1, columns.Count - 1); }
						else if (selCol < columns.Count - 1) Select(selRow, selCol + 1); else Select(selRow + 1, 0);
					}
					break;
				case Keys.F2: if ((EditModeOf(cells[selRow, selCol]) & EditableMode.F2Key) != 0) BeginEdit(null); break;
				case Keys.Enter: if ((SpecialKeys & GridSpecialKeys.Enter) != 0 && EditModeOf(cells[selRow, selCol]) != EditableMode.None) BeginEdit(null); break;
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (selRow >= 0 && !char.IsControl(e.KeyChar) && (EditModeOf(cells[selRow, selCol]) & EditableMode.AnyKey) != 0)
			{
				BeginEdit(e.KeyChar.ToString());
				e.Handled = true;
			}
		}

		/// <summary>Opens the editor of the selected cell, starting with typed text when given.</summary>
		void BeginEdit(string typed)
		{
			if (editor != null || selRow < 0) return;
			Cells.Real.Cell cell = cells[selRow, selCol];
			if (EditModeOf(cell) == EditableMode.None) return;
			editCell = cell;
			Rectangle rc = CellRect(selRow, selCol);
			Cells.Real.ComboBox cmb = cell as Cells.Real.ComboBox;
			if (cmb != null)
			{
				System.Windows.Forms.ComboBox cb = new System.Windows.Forms.ComboBox();
				cb.DropDownStyle = cmb.LimitToList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
				cb.Items.AddRange(cmb.Items);
				if (cmb.LimitToList) cb.SelectedItem = cmb.DisplayText; else cb.Text = cmb.DisplayText;
				cb.SelectionChangeCommitted += (s, e) => EndEdit(true);
				editor = cb;
			}
			else
			{
				TextBox tb = new TextBox();
				tb.BorderStyle = System.Windows.Forms.BorderStyle.None;
				tb.Text = typed ?? cell.DisplayText;
				editor = tb;
			}
			editor.Bounds = Rectangle.Inflate(rc, -1, -1);
			editor.Font = Font;
			editor.KeyDown += (s, e) =>
			{
				if (e.KeyCode == Keys.Enter) { e.Handled = e.SuppressKeyPress = true; EndEdit(true); }
				else if (e.KeyCode == Keys.Escape) { e.Handled = e.SuppressKeyPress = true; EndEdit(false); }
			};
			editor.Leave += (s, e) => EndEdit(true);
			Controls.Add(editor);
			editor.Focus();
			if (editor is TextBox t) t.SelectionStart = t.Text.Length;
			Invalidate();
		}

		/// <summary>Closes the editor; with commit a valid text becomes the cell's value (invalid text is dropped).</summary>
		void EndEdit(bool commit)
		{
			if (editor == null) return;
			Control ed = editor;
			Cells.Real.Cell cell = editCell;
			editor = null;
			editCell = null;
			if (commit)
			{
				object value;
				if (cell.DataModel.TryParse(ed.Text, out value)) cell.Value = value;
			}
			// The editor may be inside its own event: hide it now, remove it once that event is over.
			bool focused = ed.ContainsFocus;
			ed.Visible = false;
			if (focused) Focus();
			if (IsHandleCreated) BeginInvoke((Action)(() => { Controls.Remove(ed); ed.Dispose(); }));
			else { Controls.Remove(ed); ed.Dispose(); }
			Invalidate();
		}
	}
}

namespace SourceGrid2.VisualModels
{
	public interface IVisualModel
	{
		Color BackColor { get; set; }
		Color ForeColor { get; set; }
		ContentAlignment TextAlignment { get; set; }
	}

	/// <summary>Plain colours and alignment of a cell.</summary>
	public class Common : IVisualModel
	{
		public Common(bool readOnly)
		{
			ReadOnly = readOnly;
		}

		public bool ReadOnly { get; set; }
		public Color BackColor { get; set; } = Color.Empty;
		public Color ForeColor { get; set; } = Color.Empty;
		public ContentAlignment TextAlignment { get; set; } = ContentAlignment.MiddleLeft;
	}
}

namespace SourceGrid2.BehaviorModels
{
	public interface IBehaviorModel { }

	/// <summary>Cells with this behaviour can't be selected (headers).</summary>
	public class Unselectable : IBehaviorModel { }
}

namespace SourceGrid2.DataModels
{
	public interface IDataModel : IValidator
	{
		EditableMode EditableMode { get; set; }
		/// <summary>Text shown for a value.</summary>
		string ValueToDisplayString(object value);
	}

	/// <summary>Text-box editor: converts typed text into ValueType.</summary>
	public class EditorTextBox : IDataModel
	{
		public EditorTextBox(Type type)
		{
			ValueType = type;
		}

		public EditableMode EditableMode { get; set; } = EditableMode.Default;
		public bool AllowNull { get; set; } = true;
		public bool AllowStringConversion { get; set; } = true;
		public Type ValueType { get; private set; }

		public virtual string ValueToDisplayString(object value)
		{
			return value == null ? "" : Convert.ToString(value, CultureInfo.CurrentCulture);
		}

		public virtual bool TryParse(string text, out object value)
		{
			value = null;
			if (string.IsNullOrEmpty(text)) return AllowNull || ValueType == typeof(string);
			try { value = ValueType == typeof(string) ? text : Convert.ChangeType(text, ValueType, CultureInfo.CurrentCulture); }
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { return false; }
			return true;
		}
	}

	/// <summary>Numeric editor: only numbers within MinimumValue..MaximumValue (when set) are taken.</summary>
	public class EditorTextBoxNumeric : EditorTextBox
	{
		public EditorTextBoxNumeric(Type type) : base(type) { }

		public NumericCharStyle NumericCharStyle { get; set; }
		public object MinimumValue { get; set; }
		public object MaximumValue { get; set; }

		public override bool TryParse(string text, out object value)
		{
			if (!base.TryParse(text, out value)) return false;
			if (value == null) return true;
			double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			if (d < 0 && NumericCharStyle != NumericCharStyle.NegativeToLeft) return false;
			if (MinimumValue != null && d < Convert.ToDouble(MinimumValue, CultureInfo.InvariantCulture)) return false;
			if (MaximumValue != null && d > Convert.ToDouble(MaximumValue, CultureInfo.InvariantCulture)) return false;
			return true;
		}
	}

	/// <summary>Combo-box editor: a value from StandardValues; with AllowStringConversion off, only those.</summary>
	public class EditorComboBox : EditorTextBox
	{
		public EditorComboBox(Type type, string[] standardValues, bool exclusive) : base(type)
		{
			StandardValues = standardValues;
			StandardValuesExclusive = exclusive;
		}

		public string[] StandardValues { get; private set; }
		public bool StandardValuesExclusive { get; set; }

		public override bool TryParse(string text, out object value)
		{
			if ((StandardValuesExclusive || !AllowStringConversion) && Array.IndexOf(StandardValues, text) < 0)
			{
				value = null;
				return false;
			}
			return base.TryParse(text, out value);
		}
	}
}

namespace SourceGrid2.Cells.Real
{
	/// <summary>A cell: its value, editor (data model), look and behaviour.</summary>
	public class Cell
	{
		object value;

		public Cell(object value, DataModels.IDataModel dataModel, VisualModels.IVisualModel visualModel)
		{
			this.value = value;
			DataModel = dataModel;
			VisualModel = visualModel;
		}

		public Cell(object value) : this(value, null, null) { }

		public Grid Grid { get; internal set; }
		public DataModels.IDataModel DataModel { get; set; }
		public VisualModels.IVisualModel VisualModel { get; set; }
		public BehaviorModels.IBehaviorModel BehaviorModel { get; set; }

		public object Value
		{
			get { return value; }
			set
			{
				this.value = value;
				if (Grid != null) Grid.Invalidate();
			}
		}

		public string DisplayText
		{
			get { return DataModel != null ? DataModel.ValueToDisplayString(value) : value == null ? "" : value.ToString(); }
		}
	}

	/// <summary>A read-only caption cell.</summary>
	public class Header : Cell
	{
		public Header(object value, VisualModels.IVisualModel visualModel, BehaviorModels.IBehaviorModel behaviorModel) : base(value, null, visualModel)
		{
			BehaviorModel = behaviorModel;
		}
	}

	/// <summary>A cell edited by picking one of items (limitToList: only those).</summary>
	public class ComboBox : Cell
	{
		public ComboBox(object value, Type type, string[] items, bool limitToList)
			: base(value, new DataModels.EditorComboBox(type, items, limitToList), null)
		{
			Items = items;
			LimitToList = limitToList;
		}

		public string[] Items { get; private set; }
		public bool LimitToList { get; private set; }
	}
}

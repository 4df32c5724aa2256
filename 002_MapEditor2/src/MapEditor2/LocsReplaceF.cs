/*
 * Dialog listing the map's buildings, locations and units whose type is not among the known
 * resource names, with one row per object offering no change, removal, or a known type.
 * Construction loads the known names and allocates four native uid vectors. ReplaceLocations fills
 * the grid, recording each row's uid in the vector for its kind, and shows the dialog only when
 * there is at least one row. On OK, ReplaceNames walks the vectors in the same order as the rows,
 * reads each row's choice, and rewrites or removes the object.
 */
namespace MapEditor2
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for LocsReplaceF.
	/// </summary>
	public partial class LocsReplaceF : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button bAccept;
		private System.Windows.Forms.Button bCancel;
		private SourceGrid2.Grid grid;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Known type names per kind, taken from the resources; air units go to birds and ground
		/// units to units.
		/// </summary>
		private string[] buildings;
		private string[] locs;
		private string[] units;
		private string[] birds;

		/// <summary>
		/// Localized texts of the two fixed choices; Apply compares the cell text against them.
		/// </summary>
		private string sNoChange;
		private string sRemove;

		/// <summary>
		/// Uids of the listed objects, filled by FillLocations and read back by ReplaceNames in
		/// grid row order.
		/// </summary>
		private unsafe std.UidVectorBase* wrongBs;
		private unsafe std.UidListBase* wrongLocs;
		private unsafe std.UidArrayBase* wrongGround;
		private unsafe std.UidArrayBase* wrongFly;

		public LocsReplaceF()
		{
			// Runs before InitializeComponent; it only reads resources and allocates vectors, and
			// does not touch the controls.
			LoadReplacementChoices();
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Localization.EditorLocManager.Get.LocalizeForm( this, null );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.bAccept = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.grid = new SourceGrid2.Grid();
			this.SuspendLayout();
			// 
			// bAccept
			// 
			this.bAccept.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.bAccept.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bAccept.Location = new System.Drawing.Point(495, 15);
			this.bAccept.Name = "bAccept";
			this.bAccept.TabIndex = 0;
			this.bAccept.Text = "#edOk";
			// 
			// bCancel
			// 
			this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bCancel.Location = new System.Drawing.Point(495, 45);
			this.bCancel.Name = "bCancel";
			this.bCancel.TabIndex = 1;
			this.bCancel.Text = "#edCancel";
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(5, 5);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(485, 45);
			this.label1.TabIndex = 2;
			this.label1.Text = "#locsInfo";
			// 
			// grid
			// 
			this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.grid.AutoSizeMinHeight = 10;
			this.grid.AutoSizeMinWidth = 10;
			this.grid.AutoStretchColumnsToFitWidth = true;
			this.grid.AutoStretchRowsToFitHeight = false;
			this.grid.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.grid.ContextMenuStyle = SourceGrid2.ContextMenuStyle.None;
			this.grid.CustomSort = false;
			this.grid.FocusStyle = SourceGrid2.FocusStyle.None;
			this.grid.GridToolTipActive = true;
			this.grid.Location = new System.Drawing.Point(5, 50);
			this.grid.Name = "grid";
			this.grid.Size = new System.Drawing.Size(485, 260);
			this.grid.SpecialKeys = ((SourceGrid2.GridSpecialKeys)((((((SourceGrid2.GridSpecialKeys.Tab | SourceGrid2.GridSpecialKeys.ShiftTab) 
				| SourceGrid2.GridSpecialKeys.Space) 
				| SourceGrid2.GridSpecialKeys.Escape) 
				| SourceGrid2.GridSpecialKeys.Arrows) 
				| SourceGrid2.GridSpecialKeys.PageDownUp)));
			this.grid.TabIndex = 3;
			// 
			// LocsReplaceF
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(572, 318);
			this.Controls.Add(this.grid);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.bCancel);
			this.Controls.Add(this.bAccept);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "LocsReplaceF";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "#locsCaption";
			this.Load += new System.EventHandler(this.LocsReplaceF_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Load

		private void LocsReplaceF_Load(object sender, EventArgs e)
		{
			grid.Selection.EnableMultiSelection = false;
			grid.Selection.SelectionMode = SourceGrid2.GridSelectionMode.Row;
			// Row 0 holds the headers written by FillLocations.
			grid.FixedRows = 1;
			grid.Columns[0].AutoSizeMode = SourceGrid2.AutoSizeMode.None;
			grid.Columns[0].Width = 40;

			grid.Columns[1].Width = 160;
			grid.Columns[2].Width = 100;
			grid.Columns[3].Width = 160;
		}

		#endregion

		#region Import/Export

		/// <summary>
		/// Returns true whenever the dialog is accepted, even if every row was left unchanged; data
		/// may be null.
		/// </summary>
		unsafe static public bool
		ReplaceLocations( ReplaceInitData* data )
		{
			using( LocsReplaceF frame = new LocsReplaceF() )
			{
				frame.FillLocations( data );
				// A count of 1 means only the header row was built.
				if( frame.grid.Rows.Count <= 1 )	// nothing unknown
					return false;
				if( frame.ShowDialog() == DialogResult.OK )
				{
					frame.ReplaceNames();
					return true;
				}
			}

			return false;
		}

		#endregion

	}

	// The other half of LocsReplaceF: objects of the map whose type the resources do not know
	// (buildings, locations, ground and air units) get a new type or are removed.
	public unsafe partial class LocsReplaceF
	{
		/// <summary>
		/// Converts each element of v, read as a DocResource pointer, into a managed string of its
		/// Name.
		/// </summary>
		private static string[] Names(RawVector* v)
		{
			int count = v->Count(4);
			string[] names = new string[count];
			for (int i = 0; i < count; i++)
				names[i] = new string(Module1.GetCString(&((DocResource*)v->At(i))->Name));
			return names;
		}

		// Replacement choices per kind: no change, remove, then the known types.
		private void LoadReplacementChoices()
		{
			sNoChange = Localization.EditorLocManager.Get.LocalizeEditorUI("#locsNoChange");
			sRemove = Localization.EditorLocManager.Get.LocalizeEditorUI("#locsRemove");
			buildings = Names(MapEditor.Get.GetBuildingsResources()->Array);
			locs = Names(MapEditor.Get.GetLocationsResources()->Array);
			DocResource_UnitCollection* units = MapEditor.Get.GetUnitsResources();
			System.Collections.Generic.List<string> ground = new System.Collections.Generic.List<string>(), air = new System.Collections.Generic.List<string>();
			// Splits the unit types by a nonzero isAir into air and ground lists.
			for (int i = 0; i < units->Array->Count(4); i++)
				(units->View(i)->isAir != 0 ? air : ground).Add(new string(Module1.GetCString(&units->View(i)->Name)));
			this.units = ground.ToArray();
			birds = air.ToArray();
			wrongBs = (std.UidVectorBase*)NewVector();
			wrongLocs = (std.UidListBase*)NewVector();
			wrongGround = (std.UidArrayBase*)NewVector();
			wrongFly = (std.UidArrayBase*)NewVector();
		}

		private static RawVector* NewVector()
		{
			RawVector* v = (RawVector*)Module1.@new((uint)sizeof(RawVector));
			// All three pointers at zero mark an empty vector.
			v->First = v->Last = v->End = 0;
			return v;
		}

		/// <summary>
		/// Puts the two fixed choices in front of the names, e.g. {"A","B"} becomes {noChange,
		/// remove, "A", "B"}, so index 0 is the no-change choice.
		/// </summary>
		private static string[] Choices(string[] names, string noChange, string remove)
		{
			string[] items = new string[names.Length + 2];
			items[0] = noChange;
			items[1] = remove;
			Array.Copy(names, 0, items, 2, names.Length);
			return items;
		}

		private void AddRow(DotNetLib.GridBuilder gb, string kind, std.NativeString* name, std.NativeString* type, string[] names)
		{
			gb.NewRow();
			gb.AddFixedCell(kind);
			// The name column falls back to the type when the object has no name.
			gb.AddFixedCell(new string(Module1.GetCString(Module1.IsEmpty(name) ? type : name)));
			gb.AddFixedCell(new string(Module1.GetCString(type)));
			// Every row's combo box starts at index 0, the no-change choice.
			gb.AddComboBox(0, Choices(names, sNoChange, sRemove));
		}

		/// <summary>
		/// Lists the map objects with unknown types (the uids go to the wrong* lists, in grid row
		/// order: buildings, locations, ground units, air units). data->locations, when it holds
		/// entries, limits the locations to those.
		/// </summary>
		private void FillLocations(ReplaceInitData* data)
		{
			MapDocument* doc = Module1.GetMapDocument();
			DotNetLib.GridBuilder gb = new DotNetLib.GridBuilder();
			// Sized for the header row only; the builder adds a row for each object.
			gb.BeginBuild(grid, 1, 4);
			gb.AddHeader(" ");
			gb.AddHeader("#locsName");
			gb.AddHeader("#locsType");
			gb.AddHeader("#locsReplace");
			for (int i = 0; i < Module1.GetSettlementCount(doc->map); i++)
			{
				Logic.Extention.Settlement* b = Module1.GetSettlementAt(doc->map, i);
				if (Array.IndexOf(buildings, new string(Module1.GetCString(&b->type))) >= 0)
					continue;
				((RawVector*)wrongBs)->Push(b->uid);
				AddRow(gb, "#edBuilding", &b->name, &b->type, buildings);
			}
			for (int i = 0; i < Module1.GetAltLocationCount(doc->map); i++)
			{
				Logic.Extention.AltLocation* l = Module1.GetAltLocationAt(doc->map, i);
				// With no data, or an empty location list, every location qualifies; otherwise
				// only those whose address matches an entry, e.g. two entries admit just those two
				// locations.
				bool listed = data == null || data->locations.Count(4) == 0;
				for (int k = 0; !listed && k < data->locations.Count(4); k++)
					listed = data->locations.At(k) == (int)l;
				if (!listed || Array.IndexOf(locs, new string(Module1.GetCString(&l->type))) >= 0)
					continue;
				((RawVector*)wrongLocs)->Push(l->uid);
				AddRow(gb, "#edLocation", &l->name, &l->type, locs);
			}
			Logic.Extention.UnitManager* um = (Logic.Extention.UnitManager*)doc->unitManager;
			// The outer pass runs twice, so the ground units of all players are listed before any
			// air unit, matching the order of the vectors in ReplaceNames.
			for (int air = 0; air < 2; air++)
			for (int p = 0; um != null && p < Logic.Extention.UnitManager.MaxPlayers; p++)
			{
				UnitList* list = um->Player(p);
				// The unit count is the byte span divided by the unit size, e.g. a span of 3 times
				// SizeOf gives 3; a null first pointer counts as empty.
				int count = list->_Myfirst == 0 ? 0 : (list->_Mylast - list->_Myfirst) / Logic.Extention.CommonUnitInfo.SizeOf;
				for (int i = 0; i < count; i++)
				{
					Logic.Extention.CommonUnitInfo* u = &(list->First + i)->common;
					string[] names = u->isAir ? birds : units;
					// A unit is skipped in the pass that does not match its isAir flag, and in
					// either pass when its type is known.
					if (u->isAir != (air == 1) || Array.IndexOf(names, new string(Module1.GetCString(&u->type))) >= 0)
						continue;
					((RawVector*)(u->isAir ? wrongFly : wrongGround))->Push(u->uid);
					AddRow(gb, u->isAir ? "#edUnitAir" : "#edUnitLand", &u->name, &u->type, names);
				}
			}
			gb.EndBuild();
		}

		// Applies the choice of one row to a type string; true when the object is to be removed.
		private bool Apply(int row, std.NativeString* type, ref bool changed)
		{
			string choice = Module1.GetCellText(grid, row, 3);
			if (choice == sRemove)
				return true;
			if (choice != sNoChange && choice.Length != 0)
			{
				Module1.AssignString(type, choice);
				changed = true;
			}
			return false;
		}

		/// <summary>
		/// The row counter starts at 1, below the header, and keeps counting across all four loops.
		/// Example: with 2 buildings and 1 location, rows 1 and 2 are the buildings and row 3 the
		/// location.
		/// </summary>
		private void ReplaceNames()
		{
			MapDocument* doc = Module1.GetMapDocument();
			bool changed = false;
			int row = 1;
			RawVector* bs = (RawVector*)wrongBs;
			for (int i = 0; i < bs->Count(4); i++, row++)
				if (Apply(row, &Module1.FindSettlementByUid(doc->map, bs->At(i))->type, ref changed))
					changed |= Module1.RemoveSettlement(doc->map, bs->At(i));
			RawVector* ls = (RawVector*)wrongLocs;
			for (int i = 0; i < ls->Count(4); i++, row++)
				if (Apply(row, &Module1.FindAltLocationByUid(doc->map, ls->At(i))->type, ref changed))
					changed |= Module1.RemoveAltLocation(doc->map, ls->At(i));
			foreach (RawVector* us in new RawVector*[] { (RawVector*)wrongGround, (RawVector*)wrongFly })
				for (int i = 0; i < us->Count(4); i++, row++)
					if (Apply(row, &Module1.FindUnitByUid(doc->unitManager, us->At(i))->common.type, ref changed))
						changed |= Module1.RemoveUnitByUid(doc->unitManager, us->At(i));
			// With nothing changed, the document keeps its modified flag as it was and the views
			// are not refreshed.
			if (!changed)
				return;
			Module1.SetModified(doc, true);
			MapView.Get.UpdateAllBuildings();
			MapView.Get.UpdateAllLocations();
			MapEditor.Get.UpdateUnitView(true);
		}
	}
}

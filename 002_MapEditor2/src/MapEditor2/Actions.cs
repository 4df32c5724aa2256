/*
 * Defines the map editor's undoable actions as fixed-layout structs in native memory, each
 * beginning with an EditorAction header at offset 0, and registers for each kind a table of
 * callbacks that cast that header pointer back to the full struct. Painting actions for terrain,
 * rivers, roads, impassable hexes and deploy zones record what they changed while Draw is called
 * during a stroke. Apply replays those records forward on execute or in reverse on undo. Property,
 * erase and place actions hold heap copies of units, settlements and locations as int handles,
 * which ActionObjects allocates, frees, and puts on or takes off the current map document. Map
 * redraws are batched between MapView's BeginUpdateHex and EndUpdateHex.
 */
using System;
using System.Runtime.InteropServices;
using Base;
using Logic.Extention;

namespace MapEditor2
{
	/// <summary>Terrain painting: the hexes touched (12 bytes each: hex, previous terrain) and the new terrain.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 28)]
	public unsafe partial struct ActionDrawTerrain
	{
		/// <summary>
		/// One record per changed hex: the hex at offset 0 and an int at offset 8. ActionDeploy
		/// reuses this layout, with the int holding the hex's previous fraction.
		/// </summary>
		[StructLayout(LayoutKind.Explicit, Size = 12)]
		public struct HexInfo
		{
			[FieldOffset(0)] public Index hex;
			/// <summary>
			/// Terrain index found before painting; a negative value is skipped when undoing.
			/// </summary>
			[FieldOffset(8)] public int terrain;
		}

		/// <summary>
		/// The header must stay at offset 0, because the registered callbacks receive a pointer to
		/// it and cast that pointer to this struct.
		/// </summary>
		[FieldOffset(0)] public EditorAction action;
		/// <summary>
		/// Growing buffer of HexInfo records; the code takes their number as
		/// Count(sizeof(HexInfo)).
		/// </summary>
		[FieldOffset(4)] public RawVector hexes;
		[FieldOffset(20)] public int terrain;
		/// <summary>
		/// Passed with the centre hex to MapView.GetBrushHexes to choose the painted hexes.
		/// </summary>
		[FieldOffset(24)] public int brush;
	}

	/// <summary>
	/// Rivers/roads/impassable hexes: mode 4 (0 river, 1 road, 2 impassable), flag 8 (rivers and
	/// roads: remove the link; impassable: block the hex - see ApplyTerrainAction), segments
	/// (16 bytes: from, to) 12.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 28)]
	public unsafe partial struct ActionExtTerrain
	{
		[StructLayout(LayoutKind.Explicit, Size = 16)]
		public struct SegmentInfo
		{
			[FieldOffset(0)] public Index from;
			[FieldOffset(8)] public Index to;
		}

		[FieldOffset(0)] public EditorAction action;
		/// <summary>
		/// 0 is river, 1 is road, and any other value is impassable, as GetName reads it.
		/// </summary>
		[FieldOffset(4)] public int mode;
		/// <summary>
		/// Set by Create; Apply flips it for the length of an undo and then flips it back.
		/// </summary>
		[FieldOffset(8)] public byte flag;
		[FieldOffset(12)] public RawVector segments;
	}

	/// <summary>Deploy zone painting: fraction 4, records (hex, previous fraction) 8.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	public unsafe partial struct ActionDeploy
	{
		[FieldOffset(0)] public EditorAction action;
		[FieldOffset(4)] public int fraction;
		/// <summary>
		/// HexInfo records, whose int field holds the fraction the hex had before.
		/// </summary>
		[FieldOffset(8)] public ActionRecordVector records;
	}

	/// <summary>Unit property change: copies of the unit before (4) and after (8).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 12)]
	public unsafe partial struct ActionUnitProps
	{
		[FieldOffset(0)] public EditorAction action;
		/// <summary>
		/// Pointer to a copy made by ActionObjects, stored as an int; 0 means no copy and is
		/// skipped when freed.
		/// </summary>
		[FieldOffset(4)] public int before;
		[FieldOffset(8)] public int after;
	}

	/// <summary>Location property change: copies before (4) and after (8).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 12)]
	public unsafe partial struct ActionLocationProps
	{
		[FieldOffset(0)] public EditorAction action;
		[FieldOffset(4)] public int before;
		[FieldOffset(8)] public int after;
	}

	/// <summary>Building property change: copies before (4) and after (8).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 12)]
	public unsafe partial struct ActionBuildingProps
	{
		[FieldOffset(0)] public EditorAction action;
		[FieldOffset(4)] public int before;
		[FieldOffset(8)] public int after;
	}

	/// <summary>Building removal: a copy of the building (4).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 8)]
	public unsafe partial struct ActionEraseBuilding
	{
		[FieldOffset(0)] public EditorAction action;
		[FieldOffset(4)] public int copy;
	}

	/// <summary>Location removal: a copy of the location (4).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 8)]
	public unsafe partial struct ActionEraseLocation
	{
		[FieldOffset(0)] public EditorAction action;
		[FieldOffset(4)] public int copy;
	}

	/// <summary>Unit removal (UnitsF allocates 244 bytes): a copy of the unit (4).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 244)]
	public unsafe partial struct ActionEraseUnit
	{
		[FieldOffset(0)] public EditorAction action;
		[FieldOffset(4)] public int copy;
	}
}

namespace MapEditor2
{
	public unsafe partial struct ActionDrawTerrain
	{
		/// <summary>
		/// IsEmpty reports a stroke that changed no hex.
		/// </summary>
		static readonly int Kind = EditorAction.Register(new ActionKind {
			Execute = a => ((ActionDrawTerrain*)a)->Apply(false),
			Undo = a => ((ActionDrawTerrain*)a)->Apply(true),
			Destroy = a => ((ActionDrawTerrain*)a)->hexes.Free(),
			GetName = a => "#undoTerrain",
			IsEmpty = a => ((ActionDrawTerrain*)a)->hexes.Count(sizeof(HexInfo)) == 0 });

		public static ActionDrawTerrain* Create(int terrain, int brush)
		{
			// New allocates the whole struct with this kind in its header; only terrain and brush
			// are set here.
			ActionDrawTerrain* a = (ActionDrawTerrain*)EditorAction.New(sizeof(ActionDrawTerrain), Kind);
			a->terrain = terrain;
			a->brush = brush;
			return a;
		}

		/// <summary>Paints the brush around hex, recording each hex that changed and its old terrain.</summary>
		public void Draw(Index* center)
		{
			MapDocument* doc = Module1.GetMapDocument();
			DocResource_TerrainCollection* res = MapEditor.Get.GetTerrainResources();
			DocResource_Terrain* t = res->View(terrain);
			foreach (Index h in MapView.GetBrushHexes(center, brush))
			{
				// A copy is needed because the address of the foreach variable can't be taken.
				Index hex = h;
				// Brush hexes off the map's grid, such as those past an edge, are skipped.
				if (!Module1.IsHexOnGrid(doc->map, &hex))
					continue;
				Logic.Extention.HexCell* cell = (Logic.Extention.HexCell*)Module1.GetHexCell(doc->map, &hex);
				// The old terrain is read before placing, because placing overwrites the cell.
				int old = Module1.FindTerrainIndex(res, &cell->type, &cell->subType);
				// Only hexes where placement succeeded are recorded, so undo touches just the
				// hexes that changed.
				if (Module1.TryPlaceTerrain(doc, &hex, &t->Name, &t->SubType))
				{
					HexInfo* rec = (HexInfo*)hexes.Push((uint)sizeof(HexInfo));
					rec->hex = hex;
					rec->terrain = old;
				}
			}
		}

		void Apply(bool undo)
		{
			MapDocument* doc = Module1.GetMapDocument();
			DocResource_TerrainCollection* res = MapEditor.Get.GetTerrainResources();
			int n = hexes.Count(sizeof(HexInfo));
			MapView.Get.BeginUpdateHex();
			for (int i = 0; i < n; i++)
			{
				// Undo walks the records from last to first. With n = 3, i = 0, 1, 2 reads records
				// 2, 1, 0, so a hex recorded twice ends on its earliest old terrain.
				HexInfo* rec = (HexInfo*)(hexes.First + sizeof(HexInfo) * (undo ? n - 1 - i : i));
				// Execute puts the action's terrain on every recorded hex; undo puts back each
				// record's old terrain.
				int idx = undo ? rec->terrain : terrain;
				if (idx < 0)
					continue;
				DocResource_Terrain* t = res->View(idx);
				Module1.TryPlaceTerrain(doc, &rec->hex, &t->Name, &t->SubType);
				MapView.Get.UpdateHex(&rec->hex);
			}
			MapView.Get.EndUpdateHex();
		}
	}

	public unsafe partial struct ActionExtTerrain
	{
		/// <summary>
		/// The undo name follows mode: river, road, or impassable.
		/// </summary>
		static readonly int Kind = EditorAction.Register(new ActionKind {
			Execute = a => ((ActionExtTerrain*)a)->Apply(false),
			Undo = a => ((ActionExtTerrain*)a)->Apply(true),
			Destroy = a => ((ActionExtTerrain*)a)->segments.Free(),
			GetName = a => ((ActionExtTerrain*)a)->mode == 0 ? "#undoRiver" : ((ActionExtTerrain*)a)->mode == 1 ? "#undoRoad" : "#undoImpassable",
			IsEmpty = a => ((ActionExtTerrain*)a)->segments.Count(sizeof(SegmentInfo)) == 0 });

		public static ActionExtTerrain* Create(int mode, bool erase)
		{
			ActionExtTerrain* a = (ActionExtTerrain*)EditorAction.New(sizeof(ActionExtTerrain), Kind);
			a->mode = mode;
			// flag is erase XOR (mode == 2). Drawing a river or road gives 0 and erasing gives 1
			// (remove the link). Drawing impassable gives 1 (block the hex) and erasing it gives
			// 0.
			a->flag = (byte)(erase != (mode == 2) ? 1 : 0);
			return a;
		}

		/// <summary>Links (or unlinks) the two hexes; the segment is recorded when that changed the map.</summary>
		public void Draw(Index* from, Index* to)
		{
			// ApplyTerrainAction takes a pointer to this action and reads mode and flag from it;
			// fixed yields that pointer.
			fixed (ActionExtTerrain* self = &this)
				if (Module1.ApplyTerrainAction(self, from, to))
				{
					// The segment is kept only when ApplyTerrainAction reports that the map
					// changed.
					SegmentInfo* s = (SegmentInfo*)segments.Push((uint)sizeof(SegmentInfo));
					s->from = *from;
					s->to = *to;
				}
		}

		// undo applies the opposite operation, last segment first
		void Apply(bool undo)
		{
			int n = segments.Count(sizeof(SegmentInfo));
			if (undo)
				flag ^= 1;
			MapView.Get.BeginUpdateHex();
			fixed (ActionExtTerrain* self = &this)
				for (int i = 0; i < n; i++)
				{
					// The same reverse walk as the terrain undo, so the last segment is undone
					// first.
					SegmentInfo* s = (SegmentInfo*)(segments.First + sizeof(SegmentInfo) * (undo ? n - 1 - i : i));
					Module1.ApplyTerrainAction(self, &s->from, &s->to);
					MapView.Get.UpdateHex(&s->from);
					// Both ends of the segment are redrawn, since a link shows on both hexes.
					MapView.Get.UpdateHex(&s->to);
				}
			MapView.Get.EndUpdateHex();
			// Restores the flag so a later redo runs the original operation.
			if (undo)
				flag ^= 1;
		}
	}

	public unsafe partial struct ActionDeploy
	{
		static readonly int Kind = EditorAction.Register(new ActionKind {
			Execute = a => ((ActionDeploy*)a)->Apply(false),
			Undo = a => ((ActionDeploy*)a)->Apply(true),
			Destroy = a => ((ActionDeploy*)a)->records.v.Free(),
			GetName = a => "#undoDeploy",
			IsEmpty = a => ((ActionDeploy*)a)->records.v.Count(sizeof(ActionDrawTerrain.HexInfo)) == 0 });

		/// <summary>Deploy painting for a fraction; fraction 0 erases the deploy zone.</summary>
		public static ActionDeploy* Create(int fraction)
		{
			ActionDeploy* a = (ActionDeploy*)EditorAction.New(sizeof(ActionDeploy), Kind);
			// fraction 0 takes hexes out of every deploy zone.
			a->fraction = fraction;
			return a;
		}

		public void Draw(Index* hex)
		{
			MapDocument* doc = Module1.GetMapDocument();
			if (!Module1.IsHexOnGrid(doc->map, hex))
				return;
			// The hex's current zone is kept in the record's terrain field as the value to
			// restore.
			int prev = ZoneFraction(doc, hex);
			// The hex is recorded only when SetFraction reports a change; painting a hex already
			// in the fraction's zone records nothing.
			if (SetFraction(doc, hex, prev, fraction))
			{
				ActionDrawTerrain.HexInfo* rec = (ActionDrawTerrain.HexInfo*)records.v.Push((uint)sizeof(ActionDrawTerrain.HexInfo));
				rec->hex = *hex;
				rec->terrain = prev;
			}
		}

		// the fraction whose deploy zone holds the hex (0: none)
		static int ZoneFraction(MapDocument* doc, Index* hex)
		{
			// Fractions come from scenario entries 1 through the fraction count, inclusive. The
			// first zone holding the hex wins.
			for (int i = 1; i <= Module1.GetFractionCount(doc); i++)
			{
				int f = Module1.GetScenarioEntry(doc, i);
				if (Module1.IsHexInDeployZone(doc, hex, f))
					return f;
			}
			return 0;
		}

		// moves the hex into the zone of fraction 'to' (0: out of every zone)
		static bool SetFraction(MapDocument* doc, Index* hex, int from, int to)
		{
			// No move is needed, and returning false keeps Draw from recording the hex.
			if (from == to)
				return false;
			if (to != 0)
				return Module1.TryAssignFraction(doc, hex, to);
			// A zero target removes the hex from the zone of from. When the hex isn't in that
			// zone, nothing changes and false is returned.
			if (!Module1.ZoneRemove(Module1.GetDeployZone(doc->map, from), hex))
				return false;
			Module1.SetModified(doc, true);
			return true;
		}

		void Apply(bool undo)
		{
			MapDocument* doc = Module1.GetMapDocument();
			int n = records.v.Count(sizeof(ActionDrawTerrain.HexInfo));
			MapView.Get.BeginUpdateHex();
			for (int i = 0; i < n; i++)
			{
				ActionDrawTerrain.HexInfo* rec = (ActionDrawTerrain.HexInfo*)(records.v.First + sizeof(ActionDrawTerrain.HexInfo) * (undo ? n - 1 - i : i));
				// Execute moves each hex from its old fraction to the action's; undo moves it
				// back. A hex in zone 2 painted for fraction 1 is undone by SetFraction(1, 2). One
				// that had no zone is undone by SetFraction(1, 0), which removes it from zone 1.
				SetFraction(doc, &rec->hex, undo ? fraction : rec->terrain, undo ? rec->terrain : fraction);
				MapView.Get.UpdateHex(&rec->hex);
			}
			MapView.Get.EndUpdateHex();
		}
	}

	/// <summary>Copies of map objects kept by the actions, and putting them back.</summary>
	static unsafe class ActionObjects
	{
		public static int CopyUnit(EditorUnitInfo* unit)
		{
			// Allocates sizeof(EditorUnitInfo) bytes, copy-constructs the unit's common part into
			// them and returns the address as an int handle.
			return (int)Module1.CopyConstructUnit((CommonUnitInfo*)Module1.@new((uint)sizeof(EditorUnitInfo)), &unit->common);
		}

		public static void FreeUnit(int unit)
		{
			// 0 is the empty handle. Otherwise the unit is destroyed before its memory is
			// released, pairing with CopyUnit.
			if (unit == 0)
				return;
			Module1.DestroyUnit((CommonUnitInfo*)unit);
			Module1.delete((void*)unit);
		}

		public static int CopySettlement(Settlement* s)
		{
			// The same allocate-and-construct pattern, for settlements.
			return (int)Module1.ConstructSettlement((Settlement*)Module1.@new((uint)sizeof(Settlement)), s);
		}

		public static void FreeSettlement(int s)
		{
			if (s == 0)
				return;
			Module1.DestroySettlement((Settlement*)s);
			Module1.delete((void*)s);
		}

		public static int CopyLocation(AltLocation* l)
		{
			// The same allocate-and-construct pattern, for locations.
			return (int)Module1.ConstructAltLocation((AltLocation*)Module1.@new((uint)sizeof(AltLocation)), l);
		}

		public static void FreeLocation(int l)
		{
			if (l == 0)
				return;
			Module1.DestroyAltLocation((AltLocation*)l);
			Module1.delete((void*)l);
		}

		// a unit copy onto the map (over the unit of the same uid, if there is one), or off it
		public static void PutUnit(EditorUnitInfo* unit, bool place)
		{
			MapDocument* doc = Module1.GetMapDocument();
			// The live unit with the copy's uid is looked up before anything changes.
			GameUnitInfo* now = Module1.FindUnitByUid(doc->unitManager, unit->common.uid);
			if (!place)
				Module1.RemoveUnitByUid(doc->unitManager, unit->common.uid);
			else if (now != null)
			{
				// The live unit's old position is redrawn before it is overwritten, because the
				// copy may stand elsewhere; Changed then redraws the copy's position.
				MapView.Get.BeginUpdateHex();
				MapView.Get.UpdateHex(&now->common.pos);
				MapView.Get.EndUpdateHex();
				Module1.AssignUnit(&now->common, &unit->common);
			}
			else
				Module1.AddUnit(doc->unitManager, unit);
			Changed(doc, &unit->common.pos);
			MapEditor.Get.UpdateUnitView(true);
		}

		public static void PutSettlement(Settlement* s, bool place)
		{
			MapDocument* doc = Module1.GetMapDocument();
			// Removing by uid first makes placing replace any settlement with the same uid instead
			// of adding a second; without place, only the removal happens.
			Module1.RemoveSettlement(doc->map, s->uid);
			if (place)
				Module1.AddSettlement(doc->map, s);
			Changed(doc, &s->pos);
		}

		public static void PutLocation(AltLocation* l, bool place)
		{
			MapDocument* doc = Module1.GetMapDocument();
			Module1.RemoveAltLocation(doc->map, l->uid);
			if (place)
				Module1.AddAltLocation(doc->map, l);
			Changed(doc, &l->pos);
		}

		/// <summary>
		/// Marks the document modified and redraws one hex in a batch of its own.
		/// </summary>
		static void Changed(MapDocument* doc, Index* hex)
		{
			Module1.SetModified(doc, true);
			MapView.Get.BeginUpdateHex();
			MapView.Get.UpdateHex(hex);
			MapView.Get.EndUpdateHex();
		}
	}

	public unsafe partial struct ActionUnitProps
	{
		/// <summary>
		/// Both directions place a copy over the unit with the same uid: execute places the after
		/// copy, undo the before copy, and Destroy frees both.
		/// </summary>
		internal static readonly int Kind = EditorAction.Register(new ActionKind {
			Execute = a => ActionObjects.PutUnit((EditorUnitInfo*)((ActionUnitProps*)a)->after, true),
			Undo = a => ActionObjects.PutUnit((EditorUnitInfo*)((ActionUnitProps*)a)->before, true),
			Destroy = a => { ActionObjects.FreeUnit(((ActionUnitProps*)a)->before); ActionObjects.FreeUnit(((ActionUnitProps*)a)->after); },
			GetName = a => "#undoUnitProps" });
	}

	public unsafe partial struct ActionLocationProps
	{
		internal static readonly int Kind = EditorAction.Register(new ActionKind {
			Execute = a => ActionObjects.PutLocation((AltLocation*)((ActionLocationProps*)a)->after, true),
			Undo = a => ActionObjects.PutLocation((AltLocation*)((ActionLocationProps*)a)->before, true),
			Destroy = a => { ActionObjects.FreeLocation(((ActionLocationProps*)a)->before); ActionObjects.FreeLocation(((ActionLocationProps*)a)->after); },
			GetName = a => "#undoLocationProps" });
	}

	public unsafe partial struct ActionBuildingProps
	{
		internal static readonly int Kind = EditorAction.Register(new ActionKind {
			Execute = a => ActionObjects.PutSettlement((Settlement*)((ActionBuildingProps*)a)->after, true),
			Undo = a => ActionObjects.PutSettlement((Settlement*)((ActionBuildingProps*)a)->before, true),
			Destroy = a => { ActionObjects.FreeSettlement(((ActionBuildingProps*)a)->before); ActionObjects.FreeSettlement(((ActionBuildingProps*)a)->after); },
			GetName = a => "#undoBuildingProps" });
	}

	public unsafe partial struct ActionEraseBuilding
	{
		/// <summary>
		/// Execute takes the building off the map by the copy's uid; undo puts the copy back.
		/// </summary>
		internal static readonly int Kind = EditorAction.Register(new ActionKind {
			Execute = a => ActionObjects.PutSettlement((Settlement*)((ActionEraseBuilding*)a)->copy, false),
			Undo = a => ActionObjects.PutSettlement((Settlement*)((ActionEraseBuilding*)a)->copy, true),
			Destroy = a => ActionObjects.FreeSettlement(((ActionEraseBuilding*)a)->copy),
			GetName = a => "#undoEraseBuilding" });
		// placing with the map tools: the same copy, put on the map by Execute, taken off by Undo
		internal static readonly int PlaceKind = EditorAction.Register(new ActionKind {
			Execute = a => ActionObjects.PutSettlement((Settlement*)((ActionEraseBuilding*)a)->copy, true),
			Undo = a => ActionObjects.PutSettlement((Settlement*)((ActionEraseBuilding*)a)->copy, false),
			Destroy = a => ActionObjects.FreeSettlement(((ActionEraseBuilding*)a)->copy),
			GetName = a => "#undoPlaceBuilding" });
	}

	public unsafe partial struct ActionEraseLocation
	{
		internal static readonly int Kind = EditorAction.Register(new ActionKind {
			Execute = a => ActionObjects.PutLocation((AltLocation*)((ActionEraseLocation*)a)->copy, false),
			Undo = a => ActionObjects.PutLocation((AltLocation*)((ActionEraseLocation*)a)->copy, true),
			Destroy = a => ActionObjects.FreeLocation(((ActionEraseLocation*)a)->copy),
			GetName = a => "#undoEraseLocation" });
		// placing with the map tools: the same copy, put on the map by Execute, taken off by Undo
		internal static readonly int PlaceKind = EditorAction.Register(new ActionKind {
			Execute = a => ActionObjects.PutLocation((AltLocation*)((ActionEraseLocation*)a)->copy, true),
			Undo = a => ActionObjects.PutLocation((AltLocation*)((ActionEraseLocation*)a)->copy, false),
			Destroy = a => ActionObjects.FreeLocation(((ActionEraseLocation*)a)->copy),
			GetName = a => "#undoPlaceLocation" });
	}

	public unsafe partial struct ActionEraseUnit
	{
		/// <summary>
		/// As with buildings, erase removes the unit by uid and undo restores it, while PlaceKind
		/// runs the same steps the other way.
		/// </summary>
		internal static readonly int Kind = EditorAction.Register(new ActionKind {
			Execute = a => ActionObjects.PutUnit((EditorUnitInfo*)((ActionEraseUnit*)a)->copy, false),
			Undo = a => ActionObjects.PutUnit((EditorUnitInfo*)((ActionEraseUnit*)a)->copy, true),
			Destroy = a => ActionObjects.FreeUnit(((ActionEraseUnit*)a)->copy),
			GetName = a => "#undoEraseUnit" });
		// placing with the map tools: the same copy, put on the map by Execute, taken off by Undo
		internal static readonly int PlaceKind = EditorAction.Register(new ActionKind {
			Execute = a => ActionObjects.PutUnit((EditorUnitInfo*)((ActionEraseUnit*)a)->copy, true),
			Undo = a => ActionObjects.PutUnit((EditorUnitInfo*)((ActionEraseUnit*)a)->copy, false),
			Destroy = a => ActionObjects.FreeUnit(((ActionEraseUnit*)a)->copy),
			GetName = a => "#undoPlaceUnit" });
	}
}

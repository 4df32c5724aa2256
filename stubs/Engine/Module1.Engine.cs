// Stand-in for the game engine library: the engine calls of Module1 (map hexes, roads, rivers,
// settlements, locations, user areas, deploy zones, the unit manager, the scenario, presets,
// faction templates) and the game data the engine serves, read from the plain files under
// DataTools/MapEditor2/Engine/. Native objects come from the arena (Module1.@new); what no caller
// reads natively (link sets, per-hex lookups) is kept in a managed store per map.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Base;
using Logic;
using Logic.Extention;

internal unsafe partial class Module1
{
	// ---------------------------------------------------------------- game data files

	static readonly Dictionary<string, List<string[]>> gameResources = new Dictionary<string, List<string[]>>();

	/// <summary>
	/// Rows of DataTools/MapEditor2/Engine/&lt;kind&gt;.txt: tab-separated columns; empty lines and
	/// lines starting with ';' are skipped. A missing file gives no rows.
	/// </summary>
	internal static List<string[]> GetGameResources(string kind)
	{
		List<string[]> rows;
		if (gameResources.TryGetValue(kind, out rows))
			return rows;
		rows = new List<string[]>();
		string dir = Path.Combine(Path.Combine("DataTools", "MapEditor2"), "Engine");
		if (!Directory.Exists(dir))
			dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir);
		string file = Path.Combine(dir, kind + ".txt");
		if (File.Exists(file))
			foreach (string line in File.ReadAllLines(file))
				if (line.Trim().Length != 0 && !line.StartsWith(";"))
					rows.Add(line.Split('\t'));
		gameResources[kind] = rows;
		return rows;
	}

	/// <summary>A number of rules.txt (rows: name, value), or def when it is not there.</summary>
	internal static int GetGameRule(string name, int def)
	{
		int v;
		foreach (string[] row in GetGameResources("rules"))
			if (row.Length > 1 && row[0] == name && int.TryParse(row[1], out v))
				return v;
		return def;
	}

	// ---------------------------------------------------------------- native helpers

	/// <summary>The engine's id counter (InitUidRange hands out ranges of it); ids start at 1.</summary>
	internal static int UidCounter = 1;

	static void* EngAlloc(int size)
	{
		byte* p = (byte*)@new((uint)size);
		for (int i = 0; i < size; i++) p[i] = 0;
		return p;
	}

	/// <summary>Count of a vector whose first/last/end slots start at f.</summary>
	static int VecCount(int* f, int elemSize) { return f[0] == 0 ? 0 : (f[1] - f[0]) / elemSize; }

	/// <summary>Appends one zeroed element to the vector at f (first, last, end) and returns it.</summary>
	static byte* VecPush(int* f, int elemSize)
	{
		if (f[1] == f[2])
		{
			int n = VecCount(f, elemSize), cap = n < 4 ? 4 : n * 2;
			byte* buf = (byte*)EngAlloc(cap * elemSize);
			if (n != 0)
				Buffer.MemoryCopy((void*)f[0], buf, cap * elemSize, n * elemSize);
			if (f[0] != 0) delete((void*)f[0]);
			f[0] = (int)buf; f[1] = (int)(buf + n * elemSize); f[2] = (int)(buf + cap * elemSize);
		}
		byte* slot = (byte*)f[1];
		for (int i = 0; i < elemSize; i++) slot[i] = 0;
		f[1] += elemSize;
		return slot;
	}

	/// <summary>Removes element i (already destroyed) and moves the tail down.</summary>
	static void VecErase(int* f, int elemSize, int i)
	{
		byte* p = (byte*)f[0] + i * elemSize;
		long tail = (byte*)f[1] - p - elemSize;
		if (tail > 0) Buffer.MemoryCopy(p + elemSize, p, tail, tail);
		f[1] -= elemSize;
	}

	static void VecFree(int* f)
	{
		if (f[0] != 0) delete((void*)f[0]);
		f[0] = f[1] = f[2] = 0;
	}

	/// <summary>Constructs dst as a copy of the string vector src.</summary>
	static void CopyStrings(std.StringVector* dst, std.StringVector* src)
	{
		int* d = (int*)((byte*)dst + 4), s = (int*)((byte*)src + 4);
		d[0] = d[1] = d[2] = 0;
		for (int i = 0; i < VecCount(s, sizeof(std.NativeString)); i++)
			ConstructString((std.NativeString*)VecPush(d, sizeof(std.NativeString)), (std.NativeString*)(s[0] + sizeof(std.NativeString) * i));
	}

	static void FreeStrings(std.StringVector* v)
	{
		int* f = (int*)((byte*)v + 4);
		for (int i = 0; i < VecCount(f, sizeof(std.NativeString)); i++)
			DestroyString((std.NativeString*)(f[0] + sizeof(std.NativeString) * i));
		VecFree(f);
	}

	static void AddString(std.StringVector* v, string text)
	{
		std.NativeString* s = (std.NativeString*)VecPush((int*)((byte*)v + 4), sizeof(std.NativeString));
		ConstructString(s);
		AssignString(s, text);
	}

	static long HexKey(Index* h) { return ((long)h->x << 32) | (uint)h->y; }

	static long LinkKey(Index* a, Index* b)
	{
		return ((long)(ushort)a->x << 48) | ((long)(ushort)a->y << 32) | ((long)(ushort)b->x << 16) | (ushort)b->y;
	}

	/// <summary>Neighbour of a hex in direction 0..5 (flat-topped hexes, odd columns lower).</summary>
	static Index HexNeighbourOf(Index* h, int dir)
	{
		int odd = h->x & 1;
		int[] dx = { 1, 1, 0, -1, -1, 0 };
		int[] dy = { odd - 1, odd, 1, odd, odd - 1, -1 };
		Index n;
		n.x = h->x + dx[dir];
		n.y = h->y + dy[dir];
		return n;
	}

	// ---------------------------------------------------------------- the map

	/// <summary>What the map keeps beside its native part.</summary>
	sealed class MapStore
	{
		public HashSet<long> roads = new HashSet<long>(), rivers = new HashSet<long>();
		public List<int> settlements = new List<int>(), locations = new List<int>(), zones = new List<int>();
	}

	static readonly List<MapStore> mapStores = new List<MapStore>();

	static Map* AsMap(int map) { return (Map*)map; }
	static MapStore StoreOf(int handle) { return mapStores[handle - 1]; }

	/// <summary>A new map of the size and preset of info; every hex gets the preset's terrain.</summary>
	internal static int CreateMap(MapEditor2.MapInfo* info)
	{
		Map* m = (Map*)EngAlloc(sizeof(Map));
		m->width = info->mapSize.width;
		m->height = info->mapSize.height;
		m->borderWidth = info->mapBorderWidth;
		m->borderHeight = info->mapBorderHeight;
		mapStores.Add(new MapStore());
		m->handle = mapStores.Count;
		m->roads.handle = m->handle;
		m->rivers.handle = m->handle;
		m->nextUid = 1;
		ConstructString(&m->preset);
		AssignString(&m->preset, &info->preset);
		string[] row = DefaultTerrain(m);
		int count = m->core.GridWidth * m->core.GridHeight;
		m->hexes = (int)EngAlloc(count * sizeof(HexCell));
		for (int i = 0; i < count; i++)
		{
			HexCell* c = (HexCell*)m->hexes + i;
			ConstructString(&c->type);
			ConstructString(&c->subType);
			if (row != null)
			{
				AssignString(&c->type, row[0]);
				AssignString(&c->subType, row.Length > 1 ? row[1] : "");
				c->tileIndex = GetGameResources("terrain").IndexOf(row);
			}
		}
		return (int)m;
	}

	/// <summary>The terrain row new hexes of the map get: the default terrain of its preset.</summary>
	static string[] DefaultTerrain(Map* m)
	{
		Preset* preset = FindPresetByName(GetPresetManager(), &m->preset);
		return FindTerrainRow(preset != null ? ToStringFromEntry(&preset->terrain) : "");
	}

	/// <summary>The terrain.txt row of that type (its first sub type), else the first row.</summary>
	static string[] FindTerrainRow(string type)
	{
		List<string[]> rows = GetGameResources("terrain");
		foreach (string[] r in rows)
			if (r[0] == type) return r;
		return rows.Count != 0 ? rows[0] : null;
	}

	static void DestroyHexes(Map* m)
	{
		int count = m->core.GridWidth * m->core.GridHeight;
		for (int i = 0; i < count; i++)
		{
			DestroyString(&((HexCell*)m->hexes + i)->type);
			DestroyString(&((HexCell*)m->hexes + i)->subType);
		}
		delete((void*)m->hexes);
		m->hexes = 0;
	}

	internal static void DestroyMap(int map)
	{
		Map* m = AsMap(map);
		if (m == null) return;
		DestroyHexes(m);
		MapStore st = StoreOf(m->handle);
		foreach (int s in st.settlements) { DestroySettlement((Settlement*)s); delete((void*)s); }
		foreach (int l in st.locations) { DestroyAltLocation((AltLocation*)l); delete((void*)l); }
		foreach (int z in st.zones) { VecFree(&((FractionZone*)z)->first); delete((void*)z); }
		mapStores[m->handle - 1] = new MapStore();
		UserAreaVector* ua = &m->userAreas;
		for (int i = 0; i < ua->Count; i++) DestroyUserArea(ua->At(i), 0u);
		VecFree(&ua->first);
		DestroyString(&m->preset);
		delete(m);
	}

	/// <summary>Whether the hex lies on the grid (border included).</summary>
	internal static bool IsHexOnGrid(int map, Index* hex) { return isPointInRect(AsMap(map), hex); }

	internal static bool isPointInRect(Map* map, Index* hex)
	{
		return hex->x >= 0 && hex->y >= 0 && hex->x < map->core.GridWidth && hex->y < map->core.GridHeight;
	}

	/// <summary>Whether the hex lies on the playable field (inside the border).</summary>
	internal static bool isPointInHexZone(MapCore* core, Index* hex)
	{
		return hex->x >= core->borderWidth && hex->y >= core->borderHeight
			&& hex->x < core->borderWidth + core->width && hex->y < core->borderHeight + core->height;
	}

	/// <summary>The hex record (callers check IsHexOnGrid first).</summary>
	internal static HexCell* GetHexCell(int map, Index* hex)
	{
		Map* m = AsMap(map);
		return (HexCell*)m->hexes + hex->y * m->core.GridWidth + hex->x;
	}

	/// <summary>Sets the terrain of a hex; false when it is off the grid or already that terrain.</summary>
	internal static bool SetHexTerrain(int map, Index* hex, std.NativeString* type, std.NativeString* subType, int tileIndex, Preset* preset)
	{
		if (!IsHexOnGrid(map, hex))
			return false;
		HexCell* c = GetHexCell(map, hex);
		if (AreStringsEqual(&c->type, type) && AreStringsEqual(&c->subType, subType) && c->tileIndex == tileIndex)
			return false;
		AssignString(&c->type, type);
		AssignString(&c->subType, subType);
		c->tileIndex = tileIndex;
		return true;
	}

	internal static bool IsHexImpassable(MapEditor2.MapDocument* doc, Index* hex)
	{
		return IsHexOnGrid(doc->map, hex) && GetHexCell(doc->map, hex)->blocked;
	}

	/// <summary>The map's preset name.</summary>
	internal static std.NativeString* GetMapPresetName(int map) { return &AsMap(map)->preset; }

	internal static Logic.Extention.RoadLinks* GetMapRoads(int map) { return &AsMap(map)->roads; }
	internal static Logic.Extention.RiverLinks* GetMapRivers(int map) { return &AsMap(map)->rivers; }

	/// <summary>Adds the road link from -> to; false when it is there already.</summary>
	internal static bool AddRoadLink(Logic.Extention.RoadLinks* roads, Index* from, Index* to) { return StoreOf(roads->handle).roads.Add(LinkKey(from, to)); }
	/// <summary>Adds the river link from -> to; false when it is there already.</summary>
	internal static bool AddRiverLink(Logic.Extention.RiverLinks* rivers, Index* from, Index* to) { return StoreOf(rivers->handle).rivers.Add(LinkKey(from, to)); }
	internal static bool RemoveRoadLink(Logic.Extention.RoadLinks* roads, Index* from, Index* to) { return StoreOf(roads->handle).roads.Remove(LinkKey(from, to)); }
	internal static bool RemoveRiverLink(Logic.Extention.RiverLinks* rivers, Index* from, Index* to) { return StoreOf(rivers->handle).rivers.Remove(LinkKey(from, to)); }

	internal static bool HasRoad(MapEditor2.MapDocument* doc, Index* a, Index* b)
	{
		MapStore st = StoreOf(AsMap(doc->map)->handle);
		return st.roads.Contains(LinkKey(a, b)) || st.roads.Contains(LinkKey(b, a));
	}

	internal static bool HasRiver(MapEditor2.MapDocument* doc, Index* a, Index* b)
	{
		MapStore st = StoreOf(AsMap(doc->map)->handle);
		return st.rivers.Contains(LinkKey(a, b)) || st.rivers.Contains(LinkKey(b, a));
	}

	/// <summary>
	/// Gives the map the size of info; the old grid keeps its place at the anchor (0..8: left,
	/// centre, right in rows top, middle, bottom). What falls off the grid is dropped.
	/// </summary>
	internal static void ResizeMap(int map, int unitManager, MapEditor2.MapInfo* info, int anchor)
	{
		Map* m = AsMap(map);
		MapCore old = m->core;
		MapCore now;
		now.width = info->mapSize.width;
		now.height = info->mapSize.height;
		now.borderWidth = info->mapBorderWidth;
		now.borderHeight = info->mapBorderHeight;
		int dx = (now.GridWidth - old.GridWidth) * (anchor % 3) / 2;
		int dy = (now.GridHeight - old.GridHeight) * (anchor / 3) / 2;
		dx &= ~1; // keeps the column parity, so neighbours stay neighbours
		HexCell* cells = (HexCell*)EngAlloc(now.GridWidth * now.GridHeight * sizeof(HexCell));
		string[] row = DefaultTerrain(m);
		for (int y = 0; y < now.GridHeight; y++)
			for (int x = 0; x < now.GridWidth; x++)
			{
				HexCell* c = cells + y * now.GridWidth + x;
				int ox = x - dx, oy = y - dy;
				ConstructString(&c->type);
				ConstructString(&c->subType);
				if (ox >= 0 && oy >= 0 && ox < old.GridWidth && oy < old.GridHeight)
				{
					HexCell* o = (HexCell*)m->hexes + oy * old.GridWidth + ox;
					AssignString(&c->type, &o->type);
					AssignString(&c->subType, &o->subType);
					c->tileIndex = o->tileIndex; c->extraTerrain = o->extraTerrain;
					c->fraction = o->fraction; c->height = o->height; c->blocked = o->blocked;
				}
				else if (row != null)
				{
					AssignString(&c->type, row[0]);
					AssignString(&c->subType, row.Length > 1 ? row[1] : "");
					c->tileIndex = GetGameResources("terrain").IndexOf(row);
				}
			}
		DestroyHexes(m);
		m->hexes = (int)cells;
		m->core = now;
		MapStore st = StoreOf(m->handle);
		st.roads = ShiftLinks(m, st.roads, dx, dy);
		st.rivers = ShiftLinks(m, st.rivers, dx, dy);
		for (int i = st.settlements.Count - 1; i >= 0; i--)
			if (!ShiftIndex(m, &((Settlement*)st.settlements[i])->pos, dx, dy))
				RemoveSettlement(map, ((Settlement*)st.settlements[i])->uid);
		for (int i = st.locations.Count - 1; i >= 0; i--)
			if (!ShiftIndex(m, &((AltLocation*)st.locations[i])->pos, dx, dy))
				RemoveAltLocation(map, ((AltLocation*)st.locations[i])->uid);
		foreach (int z in st.zones)
			ShiftIndexVector(m, &((FractionZone*)z)->first, dx, dy);
		for (int i = 0; i < m->userAreas.Count; i++)
			ShiftIndexVector(m, &m->userAreas.At(i)->hexFirst, dx, dy);
		UnitManager* um = (UnitManager*)unitManager;
		if (um != null)
			for (int p = 0; p < UnitManager.MaxPlayers; p++)
			{
				std.UnitList* list = um->Player(p);
				for (int i = VecCount(&list->_Myfirst, CommonUnitInfo.SizeOf) - 1; i >= 0; i--)
					if (!ShiftIndex(m, &(list->First + i)->common.pos, dx, dy))
						RemoveUnitByUid(unitManager, (list->First + i)->common.uid);
			}
	}

	static bool ShiftIndex(Map* m, Index* h, int dx, int dy)
	{
		h->x += dx;
		h->y += dy;
		return isPointInRect(m, h);
	}

	static HashSet<long> ShiftLinks(Map* m, HashSet<long> links, int dx, int dy)
	{
		HashSet<long> res = new HashSet<long>();
		foreach (long k in links)
		{
			Index a, b;
			a.x = (short)(k >> 48) + dx; a.y = (short)(k >> 32) + dy;
			b.x = (short)(k >> 16) + dx; b.y = (short)k + dy;
			if (isPointInRect(m, &a) && isPointInRect(m, &b))
				res.Add(LinkKey(&a, &b));
		}
		return res;
	}

	/// <summary>Moves the hexes of an Index vector (first at f) and drops those off the grid.</summary>
	static void ShiftIndexVector(Map* m, int* f, int dx, int dy)
	{
		for (int i = VecCount(f, sizeof(Index)) - 1; i >= 0; i--)
			if (!ShiftIndex(m, (Index*)f[0] + i, dx, dy))
				VecErase(f, sizeof(Index), i);
	}

	// ---------------------------------------------------------------- presets

	/// <summary>A new preset manager holding the presets of presets.txt (rows: name, sky, water, terrain).</summary>
	internal static PresetManager* LoadPresets()
	{
		PresetManager* pm = (PresetManager*)EngAlloc(sizeof(PresetManager));
		foreach (string[] row in GetGameResources("presets"))
		{
			Preset* p = (Preset*)EngAlloc(sizeof(Preset));
			ConstructString(&p->name); ConstructString(&p->sky); ConstructString(&p->water); ConstructString(&p->terrain);
			AssignString(&p->name, row[0]);
			AssignString(&p->sky, row.Length > 1 ? row[1] : "");
			AssignString(&p->water, row.Length > 2 ? row[2] : "");
			AssignString(&p->terrain, row.Length > 3 ? row[3] : "");
			p->index = pm->Count;
			*(int*)VecPush(&pm->first, 4) = (int)p;
		}
		return pm;
	}

	/// <summary>The preset of that name, or null.</summary>
	internal static Preset* FindPresetByName(PresetManager* pm, std.NativeString* name)
	{
		int i = pm->FindPreset(name);
		return i < 0 ? null : pm->At(i);
	}

	// ---------------------------------------------------------------- settlements and locations

	/// <summary>Default constructor of a settlement (no uid, neutral, orient 0).</summary>
	internal static Settlement* InitSettlement(Settlement* s)
	{
		for (int i = 0; i < sizeof(Settlement); i++) ((byte*)s)[i] = 0;
		ConstructString(&s->type); ConstructString(&s->name); ConstructString(&s->locName);
		return s;
	}

	/// <summary>Copy constructor.</summary>
	internal static Settlement* ConstructSettlement(Settlement* dst, Settlement* src)
	{
		Buffer.MemoryCopy(src, dst, sizeof(Settlement), sizeof(Settlement));
		ConstructString(&dst->type, &src->type); ConstructString(&dst->name, &src->name); ConstructString(&dst->locName, &src->locName);
		return dst;
	}

	internal static void DestroySettlement(Settlement* s)
	{
		DestroyString(&s->type); DestroyString(&s->name); DestroyString(&s->locName);
	}

	internal static AltLocation* InitAltLocation(AltLocation* l)
	{
		for (int i = 0; i < sizeof(AltLocation); i++) ((byte*)l)[i] = 0;
		ConstructString(&l->type); ConstructString(&l->name); ConstructString(&l->locName);
		return l;
	}

	internal static AltLocation* ConstructAltLocation(AltLocation* dst, AltLocation* src)
	{
		Buffer.MemoryCopy(src, dst, sizeof(AltLocation), sizeof(AltLocation));
		ConstructString(&dst->type, &src->type); ConstructString(&dst->name, &src->name); ConstructString(&dst->locName, &src->locName);
		return dst;
	}

	internal static void DestroyAltLocation(AltLocation* l)
	{
		DestroyString(&l->type); DestroyString(&l->name); DestroyString(&l->locName);
	}

	/// <summary>The location's resource name (building or location type).</summary>
	internal static std.NativeString* GetAltLocationType(AltLocation* l) { return &l->type; }
	/// <summary>Whether the location is a building-type one (matched against the buildings).</summary>
	internal static bool IsAltLocationBuilding(AltLocation* l) { return l->isBuilding; }
	internal static void SetAltLocationResourceIndex(AltLocation* l, int resIndex) { l->resIndex = resIndex; }

	internal static int GetSettlementOrient(Settlement* s) { return s->orient; }
	internal static int GetSettlementFraction(Settlement* s) { return s->fraction; }

	/// <summary>
	/// Puts a copy of s on the map and returns it; a uid of 0 gets a new one.
	/// </summary>
	static Settlement* InsertSettlement(int map, Settlement* s)
	{
		Settlement* n = ConstructSettlement((Settlement*)@new((uint)sizeof(Settlement)), s);
		if (n->uid == 0) n->uid = AsMap(map)->nextUid++;
		else if (n->uid >= AsMap(map)->nextUid) AsMap(map)->nextUid = n->uid + 1;
		StoreOf(AsMap(map)->handle).settlements.Add((int)n);
		return n;
	}

	/// <summary>Puts a copy of the settlement on the map, keeping its uid.</summary>
	internal static bool AddSettlement(int map, Settlement* s) { return InsertSettlement(map, s) != null; }

	internal static bool RemoveSettlement(int map, int uid)
	{
		List<int> list = StoreOf(AsMap(map)->handle).settlements;
		for (int i = 0; i < list.Count; i++)
			if (((Settlement*)list[i])->uid == uid)
			{
				DestroySettlement((Settlement*)list[i]);
				delete((void*)list[i]);
				list.RemoveAt(i);
				return true;
			}
		return false;
	}

	internal static int GetSettlementCount(int map) { return StoreOf(AsMap(map)->handle).settlements.Count; }
	internal static Settlement* GetSettlementAt(int map, int i) { return (Settlement*)StoreOf(AsMap(map)->handle).settlements[i]; }

	/// <summary>The settlement with that uid, or null.</summary>
	internal static Settlement* FindSettlementByUid(int map, int uid)
	{
		foreach (int s in StoreOf(AsMap(map)->handle).settlements)
			if (((Settlement*)s)->uid == uid) return (Settlement*)s;
		return null;
	}

	static Settlement* FindSettlementAt(int map, Index* hex)
	{
		foreach (int s in StoreOf(AsMap(map)->handle).settlements)
			if (((Settlement*)s)->pos.x == hex->x && ((Settlement*)s)->pos.y == hex->y) return (Settlement*)s;
		return null;
	}

	internal static Settlement* FindSettlement(MapEditor2.MapDocument* doc, Index* hex) { return FindSettlementAt(doc->map, hex); }

	static AltLocation* InsertAltLocation(int map, AltLocation* l)
	{
		AltLocation* n = ConstructAltLocation((AltLocation*)@new((uint)sizeof(AltLocation)), l);
		if (n->uid == 0) n->uid = AsMap(map)->nextUid++;
		else if (n->uid >= AsMap(map)->nextUid) AsMap(map)->nextUid = n->uid + 1;
		StoreOf(AsMap(map)->handle).locations.Add((int)n);
		return n;
	}

	/// <summary>Puts a copy of the location on the map, keeping its uid.</summary>
	internal static bool AddAltLocation(int map, AltLocation* l) { return InsertAltLocation(map, l) != null; }

	internal static bool RemoveAltLocation(int map, int uid)
	{
		List<int> list = StoreOf(AsMap(map)->handle).locations;
		for (int i = 0; i < list.Count; i++)
			if (((AltLocation*)list[i])->uid == uid)
			{
				DestroyAltLocation((AltLocation*)list[i]);
				delete((void*)list[i]);
				list.RemoveAt(i);
				return true;
			}
		return false;
	}

	internal static int GetAltLocationCount(int map) { return StoreOf(AsMap(map)->handle).locations.Count; }
	internal static AltLocation* GetAltLocationAt(int map, int i) { return (AltLocation*)StoreOf(AsMap(map)->handle).locations[i]; }

	internal static AltLocation* FindAltLocationByUid(int map, int uid)
	{
		foreach (int l in StoreOf(AsMap(map)->handle).locations)
			if (((AltLocation*)l)->uid == uid) return (AltLocation*)l;
		return null;
	}

	static AltLocation* FindAltLocationAt(int map, Index* hex)
	{
		foreach (int l in StoreOf(AsMap(map)->handle).locations)
			if (((AltLocation*)l)->pos.x == hex->x && ((AltLocation*)l)->pos.y == hex->y) return (AltLocation*)l;
		return null;
	}

	internal static AltLocation* FindAltLocation(MapEditor2.MapDocument* doc, Index* hex) { return FindAltLocationAt(doc->map, hex); }

	// ---------------------------------------------------------------- placing with the map tools

	/// <summary>Takes whatever building or location stands on the hex off the map.</summary>
	static void ClearStructureAt(int map, Index* hex)
	{
		Settlement* s = FindSettlementAt(map, hex);
		if (s != null) RemoveSettlement(map, s->uid);
		AltLocation* l = FindAltLocationAt(map, hex);
		if (l != null) RemoveAltLocation(map, l->uid);
	}

	/// <summary>A new building of that type on the hex (replacing a building or location there).</summary>
	internal static Settlement* PlaceSettlement(MapEditor2.MapDocument* doc, Index* hex, MapEditor2.DocResource_Building* type, int fraction, int orient)
	{
		Settlement s;
		InitSettlement(&s);
		s.pos = *hex;
		s.fraction = fraction;
		s.orient = orient;
		s.level = 1;
		AssignString(&s.type, &type->Name);
		UpdateBuildingIndex(doc, &s);
		Settlement* n = PlaceSettlementCopy(doc, hex, &s);
		DestroySettlement(&s);
		return n;
	}

	/// <summary>A copy of src on the hex with a new uid (replacing a building or location there).</summary>
	internal static Settlement* PlaceSettlementCopy(MapEditor2.MapDocument* doc, Index* hex, Settlement* src)
	{
		if (!IsHexOnGrid(doc->map, hex)) return null;
		ClearStructureAt(doc->map, hex);
		Settlement* n = InsertSettlement(doc->map, src);
		n->pos = *hex;
		n->uid = AsMap(doc->map)->nextUid++;
		return n;
	}

	/// <summary>A new location of that type on the hex (replacing a building or location there).</summary>
	internal static AltLocation* PlaceAltLocation(MapEditor2.MapDocument* doc, Index* hex, MapEditor2.DocResource_Location* type, int orient)
	{
		AltLocation l;
		InitAltLocation(&l);
		l.pos = *hex;
		l.orient = orient;
		AssignString(&l.type, &type->Name);
		UpdateLocationIndex(doc, &l);
		AltLocation* n = PlaceAltLocationCopy(doc, hex, &l);
		DestroyAltLocation(&l);
		return n;
	}

	internal static AltLocation* PlaceAltLocationCopy(MapEditor2.MapDocument* doc, Index* hex, AltLocation* src)
	{
		if (!IsHexOnGrid(doc->map, hex)) return null;
		ClearStructureAt(doc->map, hex);
		AltLocation* n = InsertAltLocation(doc->map, src);
		n->pos = *hex;
		n->uid = AsMap(doc->map)->nextUid++;
		return n;
	}

	/// <summary>
	/// A new unit of that type on the hex for the current difficulty, owned by the fraction; null
	/// when a unit of the same layer (ground or air) stands there.
	/// </summary>
	internal static GameUnitInfo* PlaceUnit(MapEditor2.MapDocument* doc, Index* hex, MapEditor2.DocResource_Unit* type, int fraction, int orient)
	{
		EditorUnitInfo u;
		InitUnit(&u.common);
		u.common.player = fraction;
		u.common.orient = orient;
		u.common.isAir = type->isAir != 0;
		u.common.level[0] = u.common.level[1] = u.common.level[2] = -1; // -1: its own type at every difficulty (PropertiesF)
		AssignString(&u.common.type, &type->Name);
		GameUnitInfo* n = PlaceUnitCopy(doc, hex, &u);
		DestroyUnit(&u.common);
		return n;
	}

	/// <summary>A copy of src on the hex for the current difficulty with a new uid; null when the place is taken.</summary>
	internal static GameUnitInfo* PlaceUnitCopy(MapEditor2.MapDocument* doc, Index* hex, EditorUnitInfo* src)
	{
		if (!IsHexOnGrid(doc->map, hex) || FindUnitAt(doc->unitManager, hex, src->common.isAir, doc->documentId) != null)
			return null;
		GameUnitInfo* n = InsertUnit(doc->unitManager, src);
		n->common.pos = *hex;
		n->common.uid = AsUnits(doc->unitManager)->nextUid++;
		if (n->common.difficulty != PlayerSlot(doc->documentId))
		{
			// the copy belongs to the list of the current difficulty
			EditorUnitInfo moved;
			ConstructEditorUnitInfo(&moved, &n->unitData);
			moved.common.difficulty = doc->documentId;
			RemoveUnitByUid(doc->unitManager, n->common.uid);
			n = InsertUnit(doc->unitManager, &moved);
			DestroyUnit(&moved.common);
		}
		return n;
	}

	// ---------------------------------------------------------------- user areas

	internal static UserAreaVector* GetUserAreaVector(int map) { return &AsMap(map)->userAreas; }
	internal static UserArea* GetUserAreaAt(UserAreaVector* list, int i) { return list->At(i); }

	/// <summary>Appends a copy of the area.</summary>
	internal static void AppendUserArea(UserAreaVector* list, UserArea* ua)
	{
		CopyUserArea((UserArea*)VecPush(&list->first, sizeof(UserArea)), ua);
	}

	/// <summary>Removes area i.</summary>
	internal static void RemoveUserAreaAt(UserAreaVector* list, int i)
	{
		DestroyUserArea(list->At(i), 0u);
		VecErase(&list->first, sizeof(UserArea), i);
	}

	/// <summary>Copy constructor of a user area.</summary>
	static void CopyUserArea(UserArea* dst, UserArea* src)
	{
		Buffer.MemoryCopy(src, dst, sizeof(UserArea), sizeof(UserArea));
		ConstructString(&dst->name, &src->name);
		dst->hexFirst = dst->hexLast = dst->hexEnd = 0;
		for (int i = 0; i < src->HexCount; i++)
			*(Index*)VecPush(&dst->hexFirst, sizeof(Index)) = *src->Hex(i);
	}

	/// <summary>Destructor of a user area; bit 0 of flags frees the area itself too.</summary>
	internal static void* DestroyUserArea(UserArea* ua, uint flags)
	{
		DestroyString(&ua->name);
		VecFree(&ua->hexFirst);
		if ((flags & 1u) != 0u)
			delete(ua);
		return ua;
	}

	internal static int GetUserAreaCount(MapEditor2.MapDocument* doc) { return CountUserAreas(GetUserAreaVector(doc->map)); }
	internal static std.NativeString* GetUserAreaName(UserArea* ua) { return &ua->name; }

	/// <summary>A new area (arena) with that name and the hexes of the drawn outline; null for no hexes.</summary>
	internal static UserArea* CreateUserAreaFromOutline(MapEditor2.MapDocument* doc, std.NativeString* name)
	{
		MapEditor2.AreaOutline* o = &doc->UserAreas;
		int n = o->Points.Count(sizeof(MapEditor2.AreaOutline.HexAndNeighbours));
		if (n == 0)
			return null;
		UserArea* ua = (UserArea*)EngAlloc(sizeof(UserArea));
		ConstructString(&ua->name, name);
		ua->id = GetUserAreaCount(doc) + 1;
		for (int i = 0; i < n; i++)
			*(Index*)VecPush(&ua->hexFirst, sizeof(Index)) = ((MapEditor2.AreaOutline.HexAndNeighbours*)o->Points.First + i)->hex;
		return ua;
	}

	/// <summary>Writes the drawn outline back into area idx and marks the map modified.</summary>
	internal static void UpdateUserArea(MapEditor2.MapDocument* doc, int idx)
	{
		UserArea* ua = GetUserArea(doc, idx);
		MapEditor2.AreaOutline* o = &doc->UserAreas;
		ua->hexLast = ua->hexFirst;
		for (int i = 0; i < o->Points.Count(sizeof(MapEditor2.AreaOutline.HexAndNeighbours)); i++)
			*(Index*)VecPush(&ua->hexFirst, sizeof(Index)) = ((MapEditor2.AreaOutline.HexAndNeighbours*)o->Points.First + i)->hex;
		NextVersion(doc);
		if (doc->modified != 1)
		{
			doc->modified = 1;
			MapEditor2.MapEditor.Get.DoModifiedChanged();
		}
	}

	/// <summary>Replaces the drawn outline by the hexes of the area, with their neighbour flags.</summary>
	internal static void SetAreaOutline(MapEditor2.MapDocument* doc, UserArea* ua)
	{
		MapEditor2.AreaOutline* o = &doc->UserAreas;
		ClearAreaOutline(o);
		int n = ua->HexCount;
		if (n == 0)
			return;
		HashSet<long> set = new HashSet<long>();
		for (int i = 0; i < n; i++) set.Add(HexKey(ua->Hex(i)));
		MapEditor2.AreaOutline.HexAndNeighbours* buf = (MapEditor2.AreaOutline.HexAndNeighbours*)EngAlloc(sizeof(MapEditor2.AreaOutline.HexAndNeighbours) * n);
		for (int i = 0; i < n; i++)
		{
			buf[i].hex = *ua->Hex(i);
			for (int d = 0; d < 6; d++)
			{
				Index nb = HexNeighbourOf(ua->Hex(i), d);
				buf[i].neighbours[d] = (byte)(set.Contains(HexKey(&nb)) ? 1 : 0);
			}
		}
		o->Points.First = (int)buf;
		o->Points.Last = (int)(buf + n);
		o->Points.End = (int)(buf + n);
	}

	internal static bool OutlineContains(MapEditor2.AreaOutline* o, Index* hex)
	{
		for (int i = 0; i < o->Points.Count(sizeof(MapEditor2.AreaOutline.HexAndNeighbours)); i++)
		{
			Index* h = &((MapEditor2.AreaOutline.HexAndNeighbours*)o->Points.First + i)->hex;
			if (h->x == hex->x && h->y == hex->y) return true;
		}
		return false;
	}

	/// <summary>Whether the hex is outside the drawn area but next to it.</summary>
	internal static bool IsHexBesideOutline(MapEditor2.AreaOutline* o, Index* hex)
	{
		if (OutlineContains(o, hex)) return false;
		for (int d = 0; d < 6; d++)
		{
			Index nb = HexNeighbourOf(hex, d);
			if (OutlineContains(o, &nb)) return true;
		}
		return false;
	}

	/// <summary>Whether the hex is on the edge of the drawn area (in it, with a neighbour outside).</summary>
	internal static bool IsHexOnOutlineEdge(MapEditor2.AreaOutline* o, Index* hex)
	{
		if (!OutlineContains(o, hex)) return false;
		for (int d = 0; d < 6; d++)
		{
			Index nb = HexNeighbourOf(hex, d);
			if (!OutlineContains(o, &nb)) return true;
		}
		return false;
	}

	// ---------------------------------------------------------------- deploy zones

	/// <summary>The deploy zone of a faction (made on first use).</summary>
	internal static FractionZone* GetDeployZone(int map, int fraction)
	{
		MapStore st = StoreOf(AsMap(map)->handle);
		foreach (int z in st.zones)
			if (((FractionZone*)z)->fraction == fraction) return (FractionZone*)z;
		FractionZone* n = (FractionZone*)EngAlloc(sizeof(FractionZone));
		n->fraction = fraction;
		n->handle = AsMap(map)->handle;
		st.zones.Add((int)n);
		return n;
	}

	static int ZoneIndexOf(FractionZone* z, Index* hex)
	{
		for (int i = 0; i < VecCount(&z->first, sizeof(Index)); i++)
			if (((Index*)z->first)[i].x == hex->x && ((Index*)z->first)[i].y == hex->y) return i;
		return -1;
	}

	internal static bool ZoneContains(FractionZone* z, Index* hex) { return ZoneIndexOf(z, hex) >= 0; }

	internal static bool ZoneRemove(FractionZone* z, Index* hex)
	{
		int i = ZoneIndexOf(z, hex);
		if (i < 0) return false;
		VecErase(&z->first, sizeof(Index), i);
		return true;
	}

	/// <summary>Adds the hex to the zone and takes it from the other factions' zones.</summary>
	internal static void AssignHexToZone(FractionZone* z, Index* hex)
	{
		foreach (int other in StoreOf(z->handle).zones)
			if ((FractionZone*)other != z) ZoneRemove((FractionZone*)other, hex);
		if (!ZoneContains(z, hex))
			*(Index*)VecPush(&z->first, sizeof(Index)) = *hex;
	}

	internal static bool IsHexDeployed(MapEditor2.MapDocument* doc, Index* hex, int fraction)
	{
		foreach (int z in StoreOf(AsMap(doc->map)->handle).zones)
			if (((FractionZone*)z)->fraction == fraction) return ZoneContains((FractionZone*)z, hex);
		return false;
	}

	// ---------------------------------------------------------------- units

	internal static int CreateUnitManager(int map)
	{
		UnitManager* um = (UnitManager*)EngAlloc(sizeof(UnitManager));
		um->map = map;
		um->nextUid = 1;
		return (int)um;
	}

	internal static void DestroyUnitManager(int mgr)
	{
		if (mgr == 0) return;
		RemoveAllUnits(mgr);
		delete((void*)mgr);
	}

	/// <summary>Default constructor of a unit record.</summary>
	internal static CommonUnitInfo* InitUnit(CommonUnitInfo* u)
	{
		for (int i = 0; i < CommonUnitInfo.SizeOf; i++) ((byte*)u)[i] = 0;
		ConstructString(&u->name); ConstructString(&u->remoteName); ConstructString(&u->type);
		return u;
	}

	/// <summary>Copy constructor of a unit record (into raw memory).</summary>
	internal static CommonUnitInfo* CopyConstructUnit(CommonUnitInfo* dst, CommonUnitInfo* src)
	{
		Buffer.MemoryCopy(src, dst, CommonUnitInfo.SizeOf, CommonUnitInfo.SizeOf);
		ConstructString(&dst->name, &src->name); ConstructString(&dst->remoteName, &src->remoteName); ConstructString(&dst->type, &src->type);
		CopyStrings(&dst->perks, &src->perks);
		CopyStrings(&dst->spells, &src->spells);
		CopyStrings(&dst->artefacts, &src->artefacts);
		return dst;
	}

	internal static EditorUnitInfo* ConstructEditorUnitInfo(EditorUnitInfo* mem, EditorUnitInfo* src)
	{
		return (EditorUnitInfo*)CopyConstructUnit(&mem->common, &src->common);
	}

	internal static void DestroyUnit(CommonUnitInfo* u)
	{
		DestroyString(&u->name); DestroyString(&u->remoteName); DestroyString(&u->type);
		FreeStrings(&u->perks); FreeStrings(&u->spells); FreeStrings(&u->artefacts);
	}

	/// <summary>Assignment: dst becomes a copy of src (the difficulty list of dst is kept).</summary>
	internal static void AssignUnit(CommonUnitInfo* dst, CommonUnitInfo* src)
	{
		if (dst == src) return;
		int difficulty = dst->difficulty;
		DestroyUnit(dst);
		CopyConstructUnit(dst, src);
		dst->difficulty = difficulty;
	}

	/// <summary>Destroys the units of the vector and frees it.</summary>
	internal static void ReleaseGameUnits(std.UnitList* list)
	{
		for (int i = 0; i < VecCount(&list->_Myfirst, CommonUnitInfo.SizeOf); i++)
			DestroyUnit(&(list->First + i)->common);
		VecFree(&list->_Myfirst);
	}

	static UnitManager* AsUnits(int mgr) { return (UnitManager*)mgr; }

	static int PlayerSlot(int player) { return player < 0 ? 0 : player >= UnitManager.MaxPlayers ? UnitManager.MaxPlayers - 1 : player; }

	/// <summary>The units of a player.</summary>
	internal static std.UnitList* GetPlayerUnits(int mgr, int player) { return AsUnits(mgr)->Player(PlayerSlot(player)); }

	/// <summary>Removes every unit of every player.</summary>
	internal static void RemoveAllUnits(int mgr)
	{
		for (int p = 0; p < UnitManager.MaxPlayers; p++)
			ReleaseGameUnits(AsUnits(mgr)->Player(p));
	}

	/// <summary>
	/// Puts a copy of the unit in the list of its difficulty and returns it; a uid of 0 gets a new
	/// one.
	/// </summary>
	static GameUnitInfo* InsertUnit(int mgr, EditorUnitInfo* unit)
	{
		std.UnitList* list = GetPlayerUnits(mgr, unit->common.difficulty);
		GameUnitInfo* n = (GameUnitInfo*)VecPush(&list->_Myfirst, CommonUnitInfo.SizeOf);
		ConstructEditorUnitInfo(&n->unitData, unit);
		n->common.difficulty = PlayerSlot(unit->common.difficulty);
		if (n->common.uid == 0) n->common.uid = AsUnits(mgr)->nextUid++;
		else if (n->common.uid >= AsUnits(mgr)->nextUid) AsUnits(mgr)->nextUid = n->common.uid + 1;
		return n;
	}

	/// <summary>Puts a copy of the unit on the map, keeping its uid.</summary>
	internal static bool AddUnit(int mgr, EditorUnitInfo* unit) { return InsertUnit(mgr, unit) != null; }

	/// <summary>The unit with that uid in any player's list, or null.</summary>
	internal static GameUnitInfo* FindUnitByUid(int mgr, int uid)
	{
		for (int p = 0; p < UnitManager.MaxPlayers; p++)
		{
			std.UnitList* list = AsUnits(mgr)->Player(p);
			for (int i = 0; i < VecCount(&list->_Myfirst, CommonUnitInfo.SizeOf); i++)
				if ((list->First + i)->common.uid == uid) return list->First + i;
		}
		return null;
	}

	/// <summary>The unit of the player on that hex and layer (ground or air), or null.</summary>
	internal static GameUnitInfo* FindUnitAt(int mgr, Index* hex, bool isAir, int player)
	{
		std.UnitList* list = GetPlayerUnits(mgr, player);
		for (int i = 0; i < VecCount(&list->_Myfirst, CommonUnitInfo.SizeOf); i++)
		{
			CommonUnitInfo* u = &(list->First + i)->common;
			if (u->pos.x == hex->x && u->pos.y == hex->y && u->isAir == isAir) return list->First + i;
		}
		return null;
	}

	/// <summary>Copy-constructs the unit with that uid into info; false when there is none.</summary>
	internal static bool TryCopyUnitByUid(int mgr, int uid, EditorUnitInfo* info)
	{
		GameUnitInfo* u = FindUnitByUid(mgr, uid);
		if (u == null) return false;
		ConstructEditorUnitInfo(info, &u->unitData);
		return true;
	}

	/// <summary>Whether no unit of any player stands on that hex and layer.</summary>
	internal static bool IsHexFreeOfUnits(int mgr, Index* hex, bool isAir)
	{
		for (int p = 0; p < UnitManager.MaxPlayers; p++)
			if (FindUnitAt(mgr, hex, isAir, p) != null) return false;
		return true;
	}

	/// <summary>Removes the unit with the uid of unit.</summary>
	internal static bool RemoveUnit(int mgr, EditorUnitInfo* unit) { return RemoveUnitByUid(mgr, unit->common.uid); }

	internal static bool RemoveUnitByUid(int mgr, int uid)
	{
		for (int p = 0; p < UnitManager.MaxPlayers; p++)
		{
			std.UnitList* list = AsUnits(mgr)->Player(p);
			for (int i = 0; i < VecCount(&list->_Myfirst, CommonUnitInfo.SizeOf); i++)
				if ((list->First + i)->common.uid == uid)
				{
					DestroyUnit(&(list->First + i)->common);
					VecErase(&list->_Myfirst, CommonUnitInfo.SizeOf, i);
					return true;
				}
		}
		return false;
	}

	internal static int GetUnitCount(MapEditor2.MapDocument* doc)
	{
		int n = 0;
		for (int p = 0; p < UnitManager.MaxPlayers; p++)
			n += VecCount(&AsUnits(doc->unitManager)->Player(p)->_Myfirst, CommonUnitInfo.SizeOf);
		return n;
	}

	internal static int GetMaxUnitCount(MapEditor2.MapDocument* doc) { return GetGameRule("maxunits", 100); }

	/// <summary>
	/// Reads a unit from the attributes of a node: type, name, remote, player, division, orient,
	/// air (0/1), level and experience (per difficulty, comma-separated), perks, spells, artefacts
	/// (comma-separated names). Attributes that are not there leave the field as it is.
	/// </summary>
	internal static void ReadUnitAttributes(GameUnitInfo* unit, TXML.Node* node)
	{
		CommonUnitInfo* u = &unit->common;
		string v;
		if ((v = TXML.Node.GetAttr(node, "type")) != null) AssignString(&u->type, v);
		if ((v = TXML.Node.GetAttr(node, "name")) != null) AssignString(&u->name, v);
		if ((v = TXML.Node.GetAttr(node, "remote")) != null) AssignString(&u->remoteName, v);
		ReadInt(node, "player", &u->player);
		ReadInt(node, "division", &u->division);
		ReadInt(node, "orient", &u->orient);
		int air = u->isAir ? 1 : 0;
		ReadInt(node, "air", &air);
		u->isAir = air != 0;
		ReadInts(TXML.Node.GetAttr(node, "level"), u->level, 3);
		ReadInts(TXML.Node.GetAttr(node, "experience"), u->experience, 4);
		ReadNames(TXML.Node.GetAttr(node, "perks"), &u->perks);
		ReadNames(TXML.Node.GetAttr(node, "spells"), &u->spells);
		ReadNames(TXML.Node.GetAttr(node, "artefacts"), &u->artefacts);
	}

	static void ReadInt(TXML.Node* node, string name, int* field)
	{
		int v;
		if (int.TryParse(TXML.Node.GetAttr(node, name), out v)) *field = v;
	}

	static void ReadInts(string text, int* fields, int count)
	{
		if (text == null) return;
		string[] parts = text.Split(',');
		for (int i = 0; i < count && i < parts.Length; i++)
			int.TryParse(parts[i], out fields[i]);
	}

	static void ReadNames(string text, std.StringVector* list)
	{
		if (text == null) return;
		FreeStrings(list);
		foreach (string s in text.Split(','))
			if (s.Length != 0) AddString(list, s);
	}

	// ---------------------------------------------------------------- scenario and factions

	internal static void InitScenario(Scenario* s)
	{
		for (int i = 0; i < sizeof(Scenario); i++) ((byte*)s)[i] = 0;
		s->fractions.nextId = 1;
	}

	internal static void ClearScenario(Scenario* s)
	{
		ScenarioFractions* f = &s->fractions;
		for (int i = 0; i < f->Count; i++)
			DestroyFraction(f->At(i));
		VecFree(&f->first);
		VecFree(&s->policiesFirst);
		InitScenario(s);
	}

	static void DestroyFraction(Fraction* f)
	{
		DestroyString(&f->name); DestroyString(&f->locName);
		DestroyFractionTemplateID(&f->templateId);
	}

	/// <summary>The id of a faction record.</summary>
	internal static int GetFractionId(int fraction) { return ((Fraction*)fraction)->id; }

	/// <summary>A new faction made from a template (its own team, neutral policy to all).</summary>
	internal static Fraction* AddFraction(Scenario* s, FractionTemplateID* tpl, int color)
	{
		int n = s->fractions.Count;
		int[] policies = ReadPolicies(s);
		Fraction* f = (Fraction*)VecPush(&s->fractions.first, sizeof(Fraction));
		f->id = s->fractions.nextId++;
		ConstructString(&f->name, &tpl->name);
		ConstructString(&f->locName, &tpl->locName);
		ConstructString(&f->templateId.name); ConstructString(&f->templateId.locName); ConstructString(&f->templateId.side);
		AssignFractionTemplateID(&f->templateId, tpl);
		f->color = color;
		f->team = f->id;
		f->player = n;
		WritePolicies(s, policies, n, n + 1, -1);
		return f;
	}

	internal static void RemoveFraction(Scenario* s, int index)
	{
		int n = s->fractions.Count;
		int[] policies = ReadPolicies(s);
		DestroyFraction(s->fractions.At(index));
		VecErase(&s->fractions.first, sizeof(Fraction), index);
		WritePolicies(s, policies, n, n - 1, index);
	}

	/// <summary>Makes dst (raw memory or cleared) a deep copy of src: factions with their ids, policies.</summary>
	internal static void CopyScenario(Scenario* dst, Scenario* src)
	{
		InitScenario(dst);
		dst->difficulty = src->difficulty;
		dst->fractions.nextId = src->fractions.nextId;
		for (int i = 0; i < src->fractions.Count; i++)
		{
			Fraction* f = src->fractions.At(i), d = (Fraction*)VecPush(&dst->fractions.first, sizeof(Fraction));
			*d = *f;
			ConstructString(&d->name, &f->name); ConstructString(&d->locName, &f->locName);
			ConstructString(&d->templateId.name, &f->templateId.name); ConstructString(&d->templateId.locName, &f->templateId.locName); ConstructString(&d->templateId.side, &f->templateId.side);
		}
		WritePolicies(dst, ReadPolicies(src), src->policySize, src->policySize, -1);
	}

	static int[] ReadPolicies(Scenario* s)
	{
		int[] p = new int[VecCount(&s->policiesFirst, 4)];
		for (int i = 0; i < p.Length; i++) p[i] = ((int*)s->policiesFirst)[i];
		return p;
	}

	/// <summary>Rebuilds the n x n matrix from the old one, without the faction at removed.</summary>
	static void WritePolicies(Scenario* s, int[] old, int oldN, int n, int removed)
	{
		VecFree(&s->policiesFirst);
		s->policySize = n;
		for (int i = 0; i < n; i++)
			for (int j = 0; j < n; j++)
			{
				int oi = removed >= 0 && i >= removed ? i + 1 : i, oj = removed >= 0 && j >= removed ? j + 1 : j;
				*(int*)VecPush(&s->policiesFirst, 4) = oi < oldN && oj < oldN && oi * oldN + oj < old.Length ? old[oi * oldN + oj] : 1;
			}
	}

	/// <summary>Relation of faction i to faction j (positions in the faction list).</summary>
	internal static int GetPolicy(Scenario* s, int i, int j) { return ((int*)s->policiesFirst)[i * s->policySize + j]; }
	internal static void SetPolicy(Scenario* s, int i, int j, int policy) { ((int*)s->policiesFirst)[i * s->policySize + j] = policy; }

	static Scenario* ScenarioOf(MapEditor2.MapDocument* doc) { return (Scenario*)((byte*)doc + 396); }

	internal static Fraction* FindFraction(Scenario* s, int id)
	{
		for (int i = 0; i < s->fractions.Count; i++)
			if (s->fractions.At(i)->id == id) return s->fractions.At(i);
		return null;
	}

	internal static int GetFractionCount(MapEditor2.MapDocument* doc) { return ScenarioOf(doc)->fractions.Count; }

	/// <summary>The shown name of a faction: its localized name key resolved, else its name.</summary>
	internal static string GetFractionName(MapEditor2.MapDocument* doc, int id)
	{
		Fraction* f = FindFraction(ScenarioOf(doc), id);
		if (f == null) return "";
		return GetStringLength(&f->locName) != 0 ? LocalizeUI(ToStringFromEntry(&f->locName)) : ToStringFromEntry(&f->name);
	}

	/// <summary>The colour of a faction; neutral (no faction) is gray.</summary>
	internal static System.Drawing.Color GetFractionColor(MapEditor2.MapDocument* doc, int id)
	{
		Fraction* f = FindFraction(ScenarioOf(doc), id);
		return f == null ? System.Drawing.Color.Gray : System.Drawing.Color.FromArgb(f->color);
	}

	internal static void AssignFractionTemplateID(FractionTemplateID* dst, FractionTemplateID* src)
	{
		AssignString(&dst->name, &src->name);
		AssignString(&dst->locName, &src->locName);
		AssignString(&dst->side, &src->side);
	}

	internal static void DestroyFractionTemplateID(FractionTemplateID* id)
	{
		DestroyString(&id->name); DestroyString(&id->locName); DestroyString(&id->side);
	}

	/// <summary>
	/// Fills the list with the templates of fractions.txt (rows: name, localized name key, side,
	/// colour as 0x ARGB): id at 0, colour at 84, row index at 88.
	/// </summary>
	internal static FractionTemplateList* ConstructFractionTemplateList(FractionTemplateList* list)
	{
		list->first = list->last = list->end = 0;
		foreach (string[] row in GetGameResources("fractions"))
		{
			byte* p = VecPush(&list->first, sizeof(MapEditor2.FractionTemplateProxy));
			FractionTemplateID* id = (FractionTemplateID*)p;
			ConstructString(&id->name); ConstructString(&id->locName); ConstructString(&id->side);
			AssignString(&id->name, row[0]);
			AssignString(&id->locName, row.Length > 1 ? row[1] : "");
			AssignString(&id->side, row.Length > 2 ? row[2] : "");
			int color;
			string hex = row.Length > 3 ? row[3].Trim().Replace("0x", "") : "";
			*(int*)(p + 84) = int.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out color) ? color : unchecked((int)0xFF808080);
			*(int*)(p + 88) = list->Count - 1;
		}
		return list;
	}

	internal static void DestructFractionTemplateList(FractionTemplateList* list)
	{
		for (int i = 0; i < list->Count; i++)
			DestroyFractionTemplateID(list->At(i));
		VecFree(&list->first);
	}

	/// <summary>Destroys a vector of Fraction records and frees it.</summary>
	internal static void DestructFractionVector(std.FractionVector* v)
	{
		for (int i = 0; i < VecCount(&v->_Myfirst, sizeof(Fraction)); i++)
			DestroyFraction((Fraction*)v->_Myfirst + i);
		VecFree(&v->_Myfirst);
	}

	// ---------------------------------------------------------------- small helpers of StdLib

	/// <summary>Splits text at the separator characters into the parts (empty parts skipped).</summary>
	internal static void SeparateString(StdLib.StringSeparator* self, sbyte* text, int length)
	{
		string seps = ToStringFromEntry(&self->separators);
		string s = new string(text, 0, length);
		FreeStrings(&self->parts);
		foreach (string part in s.Split(seps.ToCharArray()))
			if (part.Length != 0) AddString(&self->parts, part);
	}

	/// <summary>Empties the queue of hexes to redraw.</summary>
	internal static void clear_DelayedStack(std.DelayedDrawVector* v) { v->_Mylast = v->_Myfirst; }

	/// <summary>
	/// Ends every walk over the list before its storage goes: the list reads as empty from here on.
	/// </summary>
	internal static void invalidate_iterators(std.NativeList* list) { list->_Mylast = list->_Myfirst; }

	// ---------------------------------------------------------------- the engine's map file part

	static string Esc(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

	static string Unesc(string s)
	{
		StringBuilder b = new StringBuilder();
		for (int i = 0; i < s.Length; i++)
		{
			if (s[i] == '\\' && i + 1 < s.Length)
			{
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			else b.Append(s[i]);
		}
		return b.ToString();
	}

	static string S(std.NativeString* s) { return Esc(ToStringFromEntry(s)); }

	static string Hexes(Index* first, int count)
	{
		StringBuilder b = new StringBuilder();
		for (int i = 0; i < count; i++)
			b.Append(i == 0 ? "" : ";").Append(first[i].x).Append(',').Append(first[i].y);
		return b.ToString();
	}

	static string Names(std.StringVector* v)
	{
		StringBuilder b = new StringBuilder();
		int* f = (int*)((byte*)v + 4);
		for (int i = 0; i < VecCount(f, sizeof(std.NativeString)); i++)
			b.Append(i == 0 ? "" : ",").Append(ToStringFromEntry((std.NativeString*)(f[0] + sizeof(std.NativeString) * i)));
		return Esc(b.ToString());
	}

	static string Ints(int* v, int count)
	{
		string[] s = new string[count];
		for (int i = 0; i < count; i++) s[i] = v[i].ToString();
		return string.Join(",", s);
	}

	/// <summary>
	/// Writes the engine part of a map: one tab-separated line per record, the record kind first
	/// (map, hex, road, river, building, location, area, zone, unit, scenario, fraction, policy).
	/// </summary>
	internal static void WriteEngineData(MapEditor2.MapDocument* doc, TextWriter w)
	{
		Map* m = AsMap(doc->map);
		MapStore st = StoreOf(m->handle);
		w.WriteLine("map\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}", m->width, m->height, m->borderWidth, m->borderHeight, S(&m->preset), m->nextUid);
		for (int y = 0; y < m->core.GridHeight; y++)
			for (int x = 0; x < m->core.GridWidth; x++)
			{
				HexCell* c = (HexCell*)m->hexes + y * m->core.GridWidth + x;
				w.WriteLine("hex\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}", x, y, S(&c->type), S(&c->subType), c->tileIndex, c->extraTerrain, c->fraction, c->height, c->blocked ? 1 : 0);
			}
		foreach (long k in st.roads)
			w.WriteLine("road\t{0}\t{1}\t{2}\t{3}", (short)(k >> 48), (short)(k >> 32), (short)(k >> 16), (short)k);
		foreach (long k in st.rivers)
			w.WriteLine("river\t{0}\t{1}\t{2}\t{3}", (short)(k >> 48), (short)(k >> 32), (short)(k >> 16), (short)k);
		foreach (int p in st.settlements)
		{
			Settlement* s = (Settlement*)p;
			w.WriteLine("building\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}", s->pos.x, s->pos.y, s->uid, s->fraction, s->level, s->orient,
				s->garrison, s->flags, s->income, s->resIndex, s->visibility, S(&s->type), S(&s->name), S(&s->locName), "");
		}
		foreach (int p in st.locations)
		{
			AltLocation* l = (AltLocation*)p;
			w.WriteLine("location\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}", l->pos.x, l->pos.y, l->uid, l->isBuilding ? 1 : 0, l->flags, l->fraction, l->orient,
				l->resIndex, l->visibility, S(&l->type), S(&l->name), S(&l->locName));
		}
		for (int i = 0; i < m->userAreas.Count; i++)
		{
			UserArea* ua = m->userAreas.At(i);
			w.WriteLine("area\t{0}\t{1}\t{2}\t{3}\t{4}", S(&ua->name), ua->id, ua->multi, ua->color, Hexes((Index*)ua->hexFirst, ua->HexCount));
		}
		foreach (int p in st.zones)
		{
			FractionZone* z = (FractionZone*)p;
			w.WriteLine("zone\t{0}\t{1}", z->fraction, Hexes((Index*)z->first, VecCount(&z->first, sizeof(Index))));
		}
		UnitManager* um = AsUnits(doc->unitManager);
		w.WriteLine("units\t{0}", um->nextUid);
		for (int pl = 0; pl < UnitManager.MaxPlayers; pl++)
		{
			std.UnitList* list = um->Player(pl);
			for (int i = 0; i < VecCount(&list->_Myfirst, CommonUnitInfo.SizeOf); i++)
			{
				CommonUnitInfo* u = &(list->First + i)->common;
				w.WriteLine("unit\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t{12}\t{13}\t{14}\t{15}\t{16}\t{17}", u->uid, u->player, u->division, u->orient, u->visibility, u->flags,
					u->pos.x, u->pos.y, u->isAir ? 1 : 0, Ints(u->level, 3), Ints(u->experience, 4), S(&u->name), S(&u->remoteName), S(&u->type),
					Names(&u->perks), Names(&u->spells), Names(&u->artefacts), u->difficulty);
			}
		}
		Scenario* sc = ScenarioOf(doc);
		w.WriteLine("scenario\t{0}\t{1}", sc->difficulty, sc->fractions.nextId);
		for (int i = 0; i < sc->fractions.Count; i++)
		{
			Fraction* f = sc->fractions.At(i);
			w.WriteLine("fraction\t{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}", f->id, S(&f->name), S(&f->locName), f->color, f->team, f->player, f->gold, f->flags,
				S(&f->templateId.name), S(&f->templateId.locName), S(&f->templateId.side));
		}
		int[] pol = ReadPolicies(sc);
		string[] ps = new string[pol.Length];
		for (int i = 0; i < pol.Length; i++) ps[i] = pol[i].ToString();
		w.WriteLine("policy\t{0}\t{1}", sc->policySize, string.Join(",", ps));
	}

	static int I(string[] f, int i) { int v; return i < f.Length && int.TryParse(f[i], out v) ? v : 0; }
	static string T(string[] f, int i) { return i < f.Length ? Unesc(f[i]) : ""; }

	static void ParseHexes(string text, int* vec)
	{
		foreach (string p in text.Split(';'))
		{
			string[] xy = p.Split(',');
			if (xy.Length != 2) continue;
			Index* h = (Index*)VecPush(vec, sizeof(Index));
			h->x = I(xy, 0);
			h->y = I(xy, 1);
		}
	}

	/// <summary>
	/// Reads what WriteEngineData wrote: makes a new map and unit manager for doc (the old ones are
	/// destroyed) and refills the scenario at 396. False when there is no map line.
	/// </summary>
	internal static bool ReadEngineData(MapEditor2.MapDocument* doc, TextReader r)
	{
		DestroyUnitManager(doc->unitManager);
		doc->unitManager = 0;
		DestroyMap(doc->map);
		doc->map = 0;
		Scenario* sc = ScenarioOf(doc);
		ClearScenario(sc);
		int map = 0;
		string line;
		while ((line = r.ReadLine()) != null)
		{
			string[] f = line.Split('\t');
			if (f[0] == "map")
			{
				MapEditor2.MapInfo info;
				for (int i = 0; i < sizeof(MapEditor2.MapInfo); i++) ((byte*)&info)[i] = 0;
				info.mapSize.width = I(f, 1);
				info.mapSize.height = I(f, 2);
				info.mapBorderWidth = I(f, 3);
				info.mapBorderHeight = I(f, 4);
				ConstructString(&info.preset);
				AssignString(&info.preset, T(f, 5));
				map = CreateMap(&info);
				DestroyString(&info.preset);
				AsMap(map)->nextUid = I(f, 6);
				doc->map = map;
				doc->unitManager = CreateUnitManager(map);
			}
			else if (map == 0)
				continue;
			else if (f[0] == "hex")
			{
				Index h; h.x = I(f, 1); h.y = I(f, 2);
				if (!IsHexOnGrid(map, &h)) continue;
				HexCell* c = GetHexCell(map, &h);
				AssignString(&c->type, T(f, 3));
				AssignString(&c->subType, T(f, 4));
				c->tileIndex = I(f, 5); c->extraTerrain = I(f, 6); c->fraction = I(f, 7); c->height = I(f, 8); c->blocked = I(f, 9) != 0;
			}
			else if (f[0] == "road" || f[0] == "river")
			{
				Index a, b; a.x = I(f, 1); a.y = I(f, 2); b.x = I(f, 3); b.y = I(f, 4);
				if (f[0] == "road") AddRoadLink(GetMapRoads(map), &a, &b); else AddRiverLink(GetMapRivers(map), &a, &b);
			}
			else if (f[0] == "building")
			{
				Settlement s;
				InitSettlement(&s);
				s.pos.x = I(f, 1); s.pos.y = I(f, 2); s.uid = I(f, 3); s.fraction = I(f, 4); s.level = I(f, 5); s.orient = I(f, 6);
				s.garrison = I(f, 7); s.flags = I(f, 8); s.income = I(f, 9); s.resIndex = I(f, 10); s.visibility = I(f, 11);
				AssignString(&s.type, T(f, 12)); AssignString(&s.name, T(f, 13)); AssignString(&s.locName, T(f, 14));
				AddSettlement(map, &s);
				DestroySettlement(&s);
			}
			else if (f[0] == "location")
			{
				AltLocation l;
				InitAltLocation(&l);
				l.pos.x = I(f, 1); l.pos.y = I(f, 2); l.uid = I(f, 3); l.isBuilding = I(f, 4) != 0; l.flags = I(f, 5); l.fraction = I(f, 6);
				l.orient = I(f, 7); l.resIndex = I(f, 8); l.visibility = I(f, 9);
				AssignString(&l.type, T(f, 10)); AssignString(&l.name, T(f, 11)); AssignString(&l.locName, T(f, 12));
				AddAltLocation(map, &l);
				DestroyAltLocation(&l);
			}
			else if (f[0] == "area")
			{
				UserArea* ua = (UserArea*)VecPush(&AsMap(map)->userAreas.first, sizeof(UserArea));
				ConstructString(&ua->name);
				AssignString(&ua->name, T(f, 1));
				ua->id = I(f, 2); ua->multi = I(f, 3); ua->color = I(f, 4);
				ParseHexes(T(f, 5), &ua->hexFirst);
			}
			else if (f[0] == "zone")
				ParseHexes(T(f, 2), &GetDeployZone(map, I(f, 1))->first);
			else if (f[0] == "units")
				AsUnits(doc->unitManager)->nextUid = I(f, 1);
			else if (f[0] == "unit")
			{
				EditorUnitInfo u;
				InitUnit(&u.common);
				u.common.uid = I(f, 1); u.common.player = I(f, 2); u.common.division = I(f, 3); u.common.orient = I(f, 4);
				u.common.visibility = I(f, 5); u.common.flags = I(f, 6); u.common.pos.x = I(f, 7); u.common.pos.y = I(f, 8);
				u.common.isAir = I(f, 9) != 0;
				ReadInts(T(f, 10), u.common.level, 3);
				ReadInts(T(f, 11), u.common.experience, 4);
				AssignString(&u.common.name, T(f, 12)); AssignString(&u.common.remoteName, T(f, 13)); AssignString(&u.common.type, T(f, 14));
				ReadNames(T(f, 15), &u.common.perks); ReadNames(T(f, 16), &u.common.spells); ReadNames(T(f, 17), &u.common.artefacts);
				u.common.difficulty = I(f, 18);
				AddUnit(doc->unitManager, &u);
				DestroyUnit(&u.common);
			}
			else if (f[0] == "scenario")
			{
				sc->difficulty = I(f, 1);
				sc->fractions.nextId = I(f, 2);
			}
			else if (f[0] == "fraction")
			{
				Fraction* fr = (Fraction*)VecPush(&sc->fractions.first, sizeof(Fraction));
				fr->id = I(f, 1);
				ConstructString(&fr->name); ConstructString(&fr->locName);
				ConstructString(&fr->templateId.name); ConstructString(&fr->templateId.locName); ConstructString(&fr->templateId.side);
				AssignString(&fr->name, T(f, 2)); AssignString(&fr->locName, T(f, 3));
				fr->color = I(f, 4); fr->team = I(f, 5); fr->player = I(f, 6); fr->gold = I(f, 7); fr->flags = I(f, 8);
				AssignString(&fr->templateId.name, T(f, 9)); AssignString(&fr->templateId.locName, T(f, 10)); AssignString(&fr->templateId.side, T(f, 11));
			}
			else if (f[0] == "policy")
			{
				sc->policySize = I(f, 1);
				foreach (string p in T(f, 2).Split(','))
					if (p.Length != 0) *(int*)VecPush(&sc->policiesFirst, 4) = I(new string[] { p }, 0);
			}
		}
		return map != 0;
	}
}

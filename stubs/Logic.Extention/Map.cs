// Stand-in for the game engine library (Logic::Extention::Map): the map the editor edits.
// Native object from the arena; the hex grid is a native array (callers read hex records),
// the rest (roads, rivers, settlements, locations, faction zones) lives in a managed store
// the map's handle points to (see Module1.Engine.cs).
using System.Runtime.InteropServices;

namespace Logic.Extention
{
	[StructLayout(LayoutKind.Explicit, Size = 80)]
	public unsafe struct Map
	{
		[FieldOffset(0)] public Base.MapCore core;
		[FieldOffset(0)] public int width;
		[FieldOffset(4)] public int height;
		[FieldOffset(8)] public int borderWidth;
		[FieldOffset(12)] public int borderHeight;
		/// <summary>HexCell array of GridWidth x GridHeight, row by row.</summary>
		[FieldOffset(16)] public int hexes;
		/// <summary>Index of the managed store (roads, rivers, settlements, locations, zones).</summary>
		[FieldOffset(20)] public int handle;
		[FieldOffset(24)] public RoadLinks roads;
		[FieldOffset(28)] public RiverLinks rivers;
		/// <summary>The user areas (vector of 68-byte UserArea).</summary>
		[FieldOffset(32)] public UserAreaVector userAreas;
		[FieldOffset(48)] public std.NativeString preset;
		[FieldOffset(76)] public int nextUid;
	}

	/// <summary>One hex of the grid (88 bytes): terrain type 0, sub type 28, tile 56, flag 84.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 88)]
	public unsafe struct HexCell
	{
		[FieldOffset(0)] public std.NativeString type;
		[FieldOffset(28)] public std.NativeString subType;
		[FieldOffset(56)] public int tileIndex;
		[FieldOffset(60)] public int extraTerrain;
		[FieldOffset(64)] public int fraction;
		[FieldOffset(68)] public int height;
		[FieldOffset(84)] public bool blocked;
	}

	/// <summary>The roads of a map (links between neighbour hexes); holds the map's handle.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 4)]
	public unsafe struct RoadLinks
	{
		[FieldOffset(0)] public int handle;
	}

	/// <summary>The rivers (paths) of a map; holds the map's handle.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 4)]
	public unsafe struct RiverLinks
	{
		[FieldOffset(0)] public int handle;
	}

	/// <summary>A road link (16 bytes): from 0, to 8.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct Road
	{
		[FieldOffset(0)] public Base.Index from;
		[FieldOffset(8)] public Base.Index to;
	}

	/// <summary>A river link (16 bytes): from 0, to 8.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct River
	{
		[FieldOffset(0)] public Base.Index from;
		[FieldOffset(8)] public Base.Index to;
	}

	/// <summary>
	/// A user area (68 bytes): name 0, hexes 28 (vector of Base.Index: first 32, last 36, end 40),
	/// id 44, multi 48, color 52.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 68)]
	public unsafe struct UserArea
	{
		[FieldOffset(0)] public std.NativeString name;
		[FieldOffset(32)] public int hexFirst;
		[FieldOffset(36)] public int hexLast;
		[FieldOffset(40)] public int hexEnd;
		[FieldOffset(44)] public int id;
		[FieldOffset(48)] public int multi;
		[FieldOffset(52)] public int color;

		public int HexCount { get { return hexFirst == 0 ? 0 : (hexLast - hexFirst) >> 3; } }
		public Base.Index* Hex(int i) { return (Base.Index*)(hexFirst + 8 * i); }
	}

	/// <summary>
	/// The hexes of one faction's deploy zone (24 bytes): fraction 0, map handle 4, vector of
	/// Base.Index at 8 (first 12, last 16, end 20).
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	public unsafe struct FractionZone
	{
		[FieldOffset(0)] public int fraction;
		[FieldOffset(4)] public int handle;
		[FieldOffset(12)] public int first;
		[FieldOffset(16)] public int last;
		[FieldOffset(20)] public int end;
	}

	/// <summary>Settings the editor reads beside the map (game type, difficulty).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 8)]
	public unsafe struct ExtraParams
	{
		[FieldOffset(0)] public int gameType;
		[FieldOffset(4)] public int difficulty;
	}
}

// Stand-in for the game engine library (Logic::Extention): the units placed on a map and the unit
// manager that keeps them, one list per player. Native layouts; one unit record (216 bytes) is
// seen as CommonUnitInfo, EditorUnitInfo or GameUnitInfo, as the callers do.
using System.Runtime.InteropServices;

namespace Logic.Extention
{
	/// <summary>Local and remote (localized key) name of a unit (56 bytes).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 56)]
	public unsafe struct UnitName
	{
		[FieldOffset(0)] public std.NativeString local;
		[FieldOffset(28)] public std.NativeString remote;
	}

	[StructLayout(LayoutKind.Explicit, Size = 56)]
	public unsafe struct UnitCommonData
	{
		[FieldOffset(0)] public UnitName dataName;
	}

	/// <summary>
	/// A unit (216 bytes): uid 0, owner fraction (player) 4, division 8, orient 12, visibility 16, flags 20,
	/// difficulty (the unit manager list it is in) 24, hex 32, air 40,
	/// level per difficulty 44, experience per difficulty 56 (easy, normal, hard, deploy),
	/// name 84 (local) and 112 (remote), unit type 140, perks 168, spells 184, artefacts 200.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 216)]
	public unsafe struct CommonUnitInfo
	{
		public const int SizeOf = 216;
		[FieldOffset(0)] public int uid;
		[FieldOffset(4)] public int player;
		[FieldOffset(8)] public int division;
		[FieldOffset(12)] public int orient;
		[FieldOffset(16)] public int visibility;
		[FieldOffset(20)] public int flags;
		[FieldOffset(24)] public int difficulty;
		[FieldOffset(32)] public Base.Index pos;
		[FieldOffset(40)] public bool isAir;
		[FieldOffset(44)] public fixed int level[3];
		[FieldOffset(56)] public fixed int experience[4];
		[FieldOffset(84)] public std.NativeString name;
		[FieldOffset(112)] public std.NativeString remoteName;
		[FieldOffset(140)] public std.NativeString type;
		[FieldOffset(168)] public std.StringVector perks;
		[FieldOffset(184)] public std.StringVector spells;
		[FieldOffset(200)] public std.StringVector artefacts;
	}

	/// <summary>The editable view of a unit record.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 216)]
	public unsafe struct EditorUnitInfo
	{
		[FieldOffset(0)] public CommonUnitInfo common;
		[FieldOffset(84)] public UnitCommonData commonData;
	}

	/// <summary>A unit as the map keeps it.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 216)]
	public unsafe struct GameUnitInfo
	{
		[FieldOffset(0)] public CommonUnitInfo common;
		[FieldOffset(0)] public EditorUnitInfo unitData;
	}

	/// <summary>The unit manager (document + 376): one unit vector (std.UnitList) per "player" (difficulty level).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 8 + 16 * UnitManager.MaxPlayers)]
	public unsafe struct UnitManager
	{
		public const int MaxPlayers = 16;
		[FieldOffset(0)] public int map;
		[FieldOffset(4)] public int nextUid;
		[FieldOffset(8)] public std.UnitList players;

		public std.UnitList* Player(int i)
		{
			fixed (std.UnitList* p = &players) return p + i;
		}
	}
}

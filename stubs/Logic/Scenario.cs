// Stand-in for the game engine library (Logic): the scenario part of a map (factions, teams,
// policies) and the faction templates the game ships. Native layouts, 32-bit slots.
using System.Runtime.InteropServices;

namespace Logic
{
	/// <summary>A faction template id (84 bytes): name 0, localized name key 28, side 56.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 84)]
	public unsafe struct FractionTemplateID
	{
		[FieldOffset(0)] public std.NativeString name;
		[FieldOffset(28)] public std.NativeString locName;
		[FieldOffset(56)] public std.NativeString side;
	}

	/// <summary>The faction templates (vector of 92-byte FractionTemplateProxy: id, colour 84, index 88).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct FractionTemplateList
	{
		[FieldOffset(4)] public int first;
		[FieldOffset(8)] public int last;
		[FieldOffset(12)] public int end;

		public int Count { get { return first == 0 ? 0 : (last - first) / sizeof(MapEditor2.FractionTemplateProxy); } }
		public FractionTemplateID* At(int i) { return (FractionTemplateID*)(first + sizeof(MapEditor2.FractionTemplateProxy) * i); }
	}

	/// <summary>One faction of the scenario (184 bytes); team is the id of the team it belongs to.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 184)]
	public unsafe struct Fraction
	{
		[FieldOffset(0)] public int id;
		[FieldOffset(4)] public std.NativeString name;
		[FieldOffset(32)] public std.NativeString locName;
		[FieldOffset(60)] public int color;
		[FieldOffset(64)] public int team;
		[FieldOffset(68)] public FractionTemplateID templateId;
		[FieldOffset(152)] public int player;
		[FieldOffset(156)] public int gold;
		[FieldOffset(160)] public int flags;
	}

	/// <summary>The factions of a scenario: a vector of Fraction at 4 (first 8, last 12).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 20)]
	public unsafe struct ScenarioFractions
	{
		[FieldOffset(0)] public int nextId;
		[FieldOffset(8)] public int first;
		[FieldOffset(12)] public int last;
		[FieldOffset(16)] public int end;

		public int Count { get { return first == 0 ? 0 : (last - first) / sizeof(Fraction); } }
		public Fraction* At(int i) { return (Fraction*)(first + sizeof(Fraction) * i); }
	}

	/// <summary>The scenario embedded in the map document at 396 (68 bytes up to the area outline).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 68)]
	public unsafe struct Scenario
	{
		[FieldOffset(0)] public int difficulty;
		[FieldOffset(4)] public ScenarioFractions fractions;
		/// <summary>Policy matrix between the factions (by position): vector of ints, n x n.</summary>
		[FieldOffset(28)] public int policiesFirst;
		[FieldOffset(32)] public int policiesLast;
		[FieldOffset(36)] public int policiesEnd;
		[FieldOffset(40)] public int policySize;
	}

	/// <summary>string helpers of the engine.</summary>
	public static unsafe class string_funcs
	{
		public static string fromSbyte(string s) { return s; }
	}
}

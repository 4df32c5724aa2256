// Stand-in for the game engine library (Logic::Extention): settlements (buildings) and
// alternative locations placed on the map. Native objects from the arena.
using System.Runtime.InteropServices;

namespace Logic.Extention
{
	/// <summary>A building on a hex (128 bytes): hex 0, type name 28, resource index 120.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 128)]
	public unsafe struct Settlement
	{
		[FieldOffset(0)] public Base.Index pos;
		[FieldOffset(8)] public int fraction;
		[FieldOffset(12)] public int level;
		[FieldOffset(16)] public int orient;
		[FieldOffset(20)] public int garrison;
		[FieldOffset(24)] public int flags;
		[FieldOffset(28)] public std.NativeString type;
		[FieldOffset(56)] public std.NativeString name;
		[FieldOffset(84)] public std.NativeString locName;
		[FieldOffset(112)] public int uid;
		[FieldOffset(116)] public int income;
		[FieldOffset(120)] public int resIndex;
		[FieldOffset(124)] public int visibility;
	}

	/// <summary>
	/// A location on a hex (120 bytes): hex 0, is-building flag 8, resource name 16, name 44,
	/// localized name key 72, fraction 100, orient 104, resource index 108, uid 112.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 120)]
	public unsafe struct AltLocation
	{
		[FieldOffset(0)] public Base.Index pos;
		[FieldOffset(8)] public bool isBuilding;
		[FieldOffset(12)] public int flags;
		[FieldOffset(16)] public std.NativeString type;
		[FieldOffset(44)] public std.NativeString name;
		[FieldOffset(72)] public std.NativeString locName;
		[FieldOffset(100)] public int fraction;
		[FieldOffset(104)] public int orient;
		[FieldOffset(108)] public int resIndex;
		[FieldOffset(112)] public int uid;
		[FieldOffset(116)] public int visibility;
	}
}

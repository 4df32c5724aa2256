// Stand-in for the game engine library: native containers the engine hands to the editor
// (unqualified in the code). Layouts are the 32-bit MSVC ones (vector: first/last/end at 4/8/12).
using System.Runtime.InteropServices;

/// <summary>The map's user areas: vector of 68-byte Logic.Extention.UserArea.</summary>
[StructLayout(LayoutKind.Explicit, Size = 16)]
public unsafe struct UserAreaVector
{
	[FieldOffset(4)] public int first;
	[FieldOffset(8)] public int last;
	[FieldOffset(12)] public int end;

	public int Count { get { return first == 0 ? 0 : (last - first) / sizeof(Logic.Extention.UserArea); } }
	public Logic.Extention.UserArea* At(int i) { return (Logic.Extention.UserArea*)(first + sizeof(Logic.Extention.UserArea) * i); }
}

/// <summary>The command line: vector of std::string (28-byte entries).</summary>
[StructLayout(LayoutKind.Explicit, Size = 16)]
public unsafe struct CommandLine
{
	[FieldOffset(4)] public int first;
	[FieldOffset(8)] public int last;
	[FieldOffset(12)] public int end;
}

/// <summary>A texture coordinate record of a .tuv file (16 bytes: u, v, width, height).</summary>
[StructLayout(LayoutKind.Explicit, Size = 16)]
public unsafe struct TuvItem
{
	[FieldOffset(0)] public int u;
	[FieldOffset(4)] public int v;
	[FieldOffset(8)] public int width;
	[FieldOffset(12)] public int height;
}

/// <summary>A .tuv file: vector of TuvItem.</summary>
[StructLayout(LayoutKind.Explicit, Size = 16)]
public unsafe struct TuvFile
{
	[FieldOffset(4)] public int first;
	[FieldOffset(8)] public int last;
	[FieldOffset(12)] public int end;
}

/// <summary>A parsed texture name (its file name first).</summary>
[StructLayout(LayoutKind.Explicit, Size = 32)]
public unsafe struct ParsedTex
{
	[FieldOffset(0)] public std.NativeString name;
	[FieldOffset(28)] public int frame;
}

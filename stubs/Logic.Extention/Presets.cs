// Stand-in for the game engine library (Logic::Extention): terrain presets (tilesets, seasons)
// the game ships; loaded from DataTools/MapEditor2/Engine/presets.txt.
using System.Runtime.InteropServices;

namespace Logic.Extention
{
	/// <summary>A preset (116 bytes): name 0, sky 28, water 56, default terrain 84, index 112.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 116)]
	public unsafe struct Preset
	{
		[FieldOffset(0)] public std.NativeString name;
		[FieldOffset(28)] public std.NativeString sky;
		[FieldOffset(56)] public std.NativeString water;
		[FieldOffset(84)] public std.NativeString terrain;
		[FieldOffset(112)] public int index;
	}

	/// <summary>The presets: vector of Preset* (first 4, last 8, end 12).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct PresetManager
	{
		[FieldOffset(4)] public int first;
		[FieldOffset(8)] public int last;
		[FieldOffset(12)] public int end;

		public int Count { get { return first == 0 ? 0 : (last - first) >> 2; } }
		public Preset* At(int i) { return (Preset*)((int*)first)[i]; }

		/// <summary>A new manager with the presets of the game data (Module1.LoadPresets).</summary>
		public static PresetManager* Create() { return Module1.LoadPresets(); }

		/// <summary>Position of the preset with that name, or -1.</summary>
		public int FindPreset(std.NativeString* name)
		{
			for (int i = 0; i < Count; i++)
				if (Module1.AreStringsEqual(&At(i)->name, name)) return i;
			return -1;
		}
	}
}

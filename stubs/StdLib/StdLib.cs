// Stand-in for the game engine library (StdLib): small helpers the editor uses - the editor layer
// of a resource, the palette's filtered index remapper, a string splitter, a native colour and
// the quest type read from a mission.
using System.Runtime.InteropServices;

namespace StdLib
{
	/// <summary>The layer a resource is drawn on; EditorLayer is the palette tab index.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 4)]
	public unsafe struct MapLayer
	{
		[FieldOffset(0)] public int EditorLayer;
	}

	/// <summary>32-bit ARGB colour.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 4)]
	public unsafe struct Color
	{
		[FieldOffset(0)] public int argb;
	}

	/// <summary>The quest (mission) type at the start of a mission record.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 4)]
	public unsafe struct QuestTypeData
	{
		[FieldOffset(0)] public int type;
	}

	/// <summary>
	/// Splits a string at any of its separator characters (0) into the parts vector at 56
	/// (vector of std::string). Empty parts are skipped.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 72)]
	public unsafe struct StringSeparator
	{
		[FieldOffset(0)] public std.NativeString separators;
		[FieldOffset(28)] public std.NativeString source;
		[FieldOffset(56)] public std.StringVector parts;
	}

	/// <summary>
	/// Keeps the items that pass a palette filter, in order: AddIfMatches(item) adds a passing item
	/// and returns its new position, or -1. At(i) gives the item (DocResource_Unit*) of position i.
	/// Items: vector of 4-byte pointers (first 12, last 16, end 20).
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	internal unsafe struct IndexRemapper
	{
		public const int FilterUnits = 0, FilterBirds = 1, FilterAll = 2;
		[FieldOffset(0)] public int filterKind;
		[FieldOffset(4)] public int filter;
		[FieldOffset(12)] public int first;
		[FieldOffset(16)] public int last;
		[FieldOffset(20)] public int end;

		public int Count
		{
			get { return first == 0 ? 0 : (last - first) >> 2; }
			set { if (first != 0) last = first + 4 * System.Math.Min(value, Count); }
		}

		public void SetFilter(MapEditor2.UnitsFilter* f) { filterKind = FilterUnits; filter = (int)f; }
		public void SetFilter(MapEditor2.BirdsFilter* f) { filterKind = FilterBirds; filter = (int)f; }
		public void SetFilter(MapEditor2.UnitsTrueFilter* f) { filterKind = FilterAll; filter = (int)f; }

		public void Clear()
		{
			if (first != 0) Module1.delete((void*)first);
			first = last = end = 0;
		}

		public int At(int i) { return ((int*)first)[i]; }

		public int AddIfMatches(MapEditor2.DocResource_Unit* item)
		{
			bool pass;
			if (filterKind == FilterUnits) pass = Module1.UnitsFilterMatches((MapEditor2.UnitsFilter*)filter, item);
			else if (filterKind == FilterBirds) pass = Module1.BirdsFilterMatches((MapEditor2.BirdsFilter*)filter, item);
			else pass = Module1.UnitsTrueFilterMatches((MapEditor2.UnitsTrueFilter*)filter, item);
			if (!pass) return -1;
			if (last == end)
			{
				int n = Count, cap = n < 8 ? 8 : n * 2;
				int* buf = (int*)Module1.@new((uint)(cap * 4));
				for (int k = 0; k < n; k++) buf[k] = ((int*)first)[k];
				if (first != 0) Module1.delete((void*)first);
				first = (int)buf; last = first + 4 * n; end = first + 4 * cap;
			}
			*(int*)last = (int)item;
			last += 4;
			return Count - 1;
		}
	}
}

// Stand-in for the game engine library (Base::MapCore): the grid bounds every map starts with.
// Hexes are indexed over the whole grid, border included; the playable field lies inside the border.
using System.Runtime.InteropServices;

namespace Base
{
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct MapCore
	{
		/// <summary>Playable field size and border widths (the grid is width + 2 * borderWidth wide).</summary>
		[FieldOffset(0)] public int width;
		[FieldOffset(4)] public int height;
		[FieldOffset(8)] public int borderWidth;
		[FieldOffset(12)] public int borderHeight;

		public int GridWidth { get { return width + 2 * borderWidth; } }
		public int GridHeight { get { return height + 2 * borderHeight; } }
	}
}

using System;
using System.Runtime.InteropServices;

namespace MapEditor2
{
    public delegate void MultiSelectionChangeEvent(MultiSelectBox sender);

    // Entry of the "all" list of a multi-select box (arena memory): display name, image index
    // (-1: none) and the owner's tag (resource index, unit id ...).
    [StructLayout(LayoutKind.Explicit, Size = 36)]
    public unsafe struct MultiSelectReserveItem
    {
        [FieldOffset(0)] public std.NativeString name;
        [FieldOffset(28)] public int image;
        [FieldOffset(32)] public int tag;
    }

    // Entry of the "selected" list: index of the reserve item at 4 (-1: not from the reserve),
    // owner id at 8, image index at 12. Unit entries (UnitSelectSelectedItem) add the unit at 16.
    [StructLayout(LayoutKind.Explicit, Size = 16)]
    public unsafe struct MultiSelectSelectedItem
    {
        [FieldOffset(0)] public int kind;
        [FieldOffset(4)] public int reserveIndex;
        [FieldOffset(8)] public int owner;
        [FieldOffset(12)] public int image;
    }

    [StructLayout(LayoutKind.Explicit, Size = 20)]
    public unsafe struct UnitSelectSelectedItem
    {
        [FieldOffset(0)] public MultiSelectSelectedItem item;
        [FieldOffset(16)] public int unit;
    }
}

// Unqualified native STL helper types of Module1.Undo.cs (32-bit MSVC shapes: allocators empty, vectors 16 bytes,
// iterators a 4-byte pointer, std::string slots 28 bytes, id ranges 12 bytes).
using System.Runtime.InteropServices;

/// <summary>
/// These allocator shapes declare no fields; an empty C# struct still takes one byte, so none of
/// them is placed as a field inside the explicit layouts below, whose bytes 0-3 are simply left
/// undeclared.
/// </summary>
public struct EditorActionAllocator { }
public struct FolderAllocator { }
public struct HexInfoAllocator { }
public struct NodeAllocator { }
public struct SegmentInfoAllocator { }
/// <summary>
/// The three slots hold raw 32-bit element addresses stored as int; for 4-byte items, first 0x1000
/// and last 0x1010 mean 16 / 4 = 4 items.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 16)] public struct EditorActionVectorBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
[StructLayout(LayoutKind.Explicit, Size = 16)] public struct FolderVectorBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
[StructLayout(LayoutKind.Explicit, Size = 16)] public struct NodeVectorBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
[StructLayout(LayoutKind.Explicit, Size = 16)] public struct PointerVectorBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
/// <summary>
/// One address slot, 4 bytes like a native pointer.
/// </summary>
public struct FolderIterator { public int _Ptr; }
public struct FolderConstIterator { public int _Ptr; }
public struct HistoryIterator { public int _Ptr; }
public struct NodePointer { public int _Ptr; }
[StructLayout(LayoutKind.Explicit, Size = 12)] public struct UidRange { [FieldOffset(0)] public int start; [FieldOffset(4)] public int current; [FieldOffset(8)] public int end; }

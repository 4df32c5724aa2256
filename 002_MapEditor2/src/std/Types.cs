// Stand-in shapes of the 32-bit MSVC STL types the editor reaches through pointers: tags and allocators (empty),
// vectors (16 bytes: first 4, last 8, end 12), lists/trees (12 bytes: head 4, size 8), iterators (a 4-byte pointer),
// element types with the sizes the Module1 code steps by. All raw reads go through byte offsets.
using System.Runtime.InteropServices;

namespace std
{
	/// <summary>
	/// Like the allocators below, these tags declare no fields and serve only as type names.
	/// </summary>
	public struct _Nonscalar_ptr_iterator_tag { }
	public struct _Range_checked_iterator_tag { }
	public struct _Swap_move_tag { }
	public struct _Undefined_move_tag { }
	public struct random_access_iterator_tag { }
	/// <summary>
	/// Allocator shapes are empty; sizeof of an empty C# struct is 1, so none of them sits as a
	/// field inside the 12- and 16-byte layouts that follow, which leave their leading 4 bytes
	/// undeclared instead.
	/// </summary>
	public struct AttackInfoAllocator { }
	public struct ChangeItemAllocator { }
	public struct DelayedDrawAllocator { }
	public struct FractionTemplateAllocator { }
	public struct HexNeighbourAllocator { }
	public struct HistoryEntryAllocator { }
	public struct NamedItemAllocator { }
	public struct OutlineAllocator { }
	public struct ReserveItemDeallocator { }
	public struct ResourceAllocator { }
	public struct ResourceInfoAllocator { }
	public struct SelectedItemAllocator { }
	public struct StringMapNodeAllocator { }
	public struct UintAllocator { }
	public struct DialogSlotAllocator { }
	public struct DialogMessageAllocator { }
	public struct TuvItemAllocator { }
	public struct XmlValueAllocator { }
	public struct PerkPropertyAllocator { }
	public struct LoadResultAllocator { }
	public struct PairTreeNodeAllocator { }
	public struct CategoryInfoAllocator { }
	public struct DialogAllocator { }
	public struct UserAreaAllocator { }
	public struct TaskGroupPointerAllocator { }
	/// <summary>
	/// Every 16-byte vector header here repeats one layout: bytes 0-3 have no field, and _Myfirst,
	/// _Mylast and _Myend are addresses stored as int. The count is (_Mylast - _Myfirst) divided by
	/// the element size, and a zero _Myfirst reads as empty; for 20-byte OutlineItem records, first
	/// 0x2000 and last 0x203C give 60 / 20 = 3.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct AttackInfoVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct ChangeItemVectorBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	/// <summary>
	/// clear_DelayedStack empties this vector by setting _Mylast to _Myfirst: the count drops to 0
	/// while the buffer and _Myend stay, so later appends reuse the same storage.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct DelayedDrawVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct FractionTemplateVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	/// <summary>
	/// DestructFractionVector walks this header from _Myfirst in steps of sizeof(Fraction),
	/// destroys each faction's strings, then frees the buffer and zeroes all three slots.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct FractionVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct HistoryEntryVectorBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	/// <summary>
	/// IntVector is also embedded in OutlineItem at offset 4, so its 16 bytes occupy bytes 4-19 of
	/// each outline record.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct IntVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct ItemVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct ListBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct NamedItemVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	/// <summary>
	/// invalidate_iterators sets _Mylast to _Myfirst on this header, so the list reads as empty
	/// while its buffer is left in place.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct NativeList { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct OutlineVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct PairVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct PerkPropertyVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct ResourceVectorBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct UidArrayBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct UidListBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct UidVectorBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct Record16Vector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct PlainIntVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct WrongMoveVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct XmlValueVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct LoadResultVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct Record4Vector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct OpaqueVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct TuvItemVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct PlainVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct TaskGroupVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct CategoryInfoVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct DialogSlotVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct DialogMessageVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	/// <summary>
	/// List and tree headers are 12 bytes: nothing at 0-3, the head node address at 4 and an
	/// unsigned count at 8, so the size is read directly without walking nodes.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct NodeListBase { [FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize; }
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct TreeRootHolder { [FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize; }
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct PairTree { [FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize; }
	/// <summary>
	/// StringMap keeps the same 12-byte header; its nested iterator types add nothing to that size,
	/// because nested type declarations are not fields.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct StringMap
	{
		[FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize;
		/// <summary>
		/// Both iterator kinds share one shape, so an iterator and a const_iterator holding the
		/// same _Ptr refer to the same element.
		/// </summary>
		public struct iterator { public int _Ptr; }
		public struct const_iterator { public int _Ptr; }
	}
	/// <summary>
	/// RoadList, SettlementList, AltLocationList and RiverList share this header; they differ only
	/// in the name of their nested iterator type.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct RoadList
	{
		[FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize;
		public struct ListNodeLink { public int _Ptr; }
	}
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct SettlementList
	{
		[FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize;
		public struct SettlementIterator { public int _Ptr; }
	}
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct AltLocationList
	{
		[FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize;
		public struct MapIterator { public int _Ptr; }
	}
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct RiverList
	{
		[FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize;
		public struct TreeIterator { public int _Ptr; }
	}
	/// <summary>
	/// Iterators from here on are bare 4-byte addresses with no link to their container; one stays
	/// usable only while the storage it points into is not reallocated or freed.
	/// </summary>
	public struct DocResourceIterator { public int _Ptr; }
	public struct FractionTemplateConstIterator { public int _Ptr; }
	public struct FractionTemplateIterator { public int _Ptr; }
	public struct IndexIterator { public int _Ptr; }
	public struct PairVectorIterator { public int _Ptr; }
	public struct ResourceInfoIterator { public int _Ptr; }
	/// <summary>
	/// BitReference keeps only the word address; the bit position that BitIterator carries in
	/// _Myoff is not part of it.
	/// </summary>
	public struct BitReference { public int _Ptr; }
	public struct StringIterator { public int _Ptr; }
	public struct StringConstIterator { public int _Ptr; }
	public struct OpaqueIteratorA { public int _Ptr; }
	public struct OpaqueIteratorB { public int _Ptr; }
	public struct OpaqueIteratorC { public int _Ptr; }
	public struct IntIterator { public int _Ptr; }
	public struct OpaqueIteratorD { public int _Ptr; }
	public struct LoadResultIterator { public int _Ptr; }
	public struct LoadResultConstIterator { public int _Ptr; }
	public struct OpaqueIteratorE { public int _Ptr; }
	public struct OpaqueIteratorF { public int _Ptr; }
	public struct OpaqueIteratorG { public int _Ptr; }
	public struct OpaqueIteratorH { public int _Ptr; }
	public struct KeyIterator { public int _Ptr; }
	public struct UserAreaIterator { public int _Ptr; }
	public struct OpaqueIteratorI { public int _Ptr; }
	public struct HistoryEntryConstIterator { public int _Ptr; }
	public struct StateIterator { public int _Ptr; }
	public struct TuvItemConstIterator { public int _Ptr; }
	public struct NodeIterator { public int _Ptr; }
	public struct CategoryInfoConstIterator { public int _Ptr; }
	public struct SpanIterator { public int _Ptr; }
	/// <summary>
	/// OpaqueIteratorGBase has the 16-byte vector header layout, not the one-slot iterator layout
	/// used by OpaqueIteratorG above.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct OpaqueIteratorGBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	/// <summary>vector&lt;bool&gt; iterator: word pointer 0, bit offset 4.</summary>
	public struct BitIterator { public int _Ptr; public int _Myoff; }
	/// <summary>Tree node: links at 0/4/8, value from 12.</summary>
	public struct StringMapNodes { public struct _Node { public int _Left, _Parent, _Right; } }
	/// <summary>
	/// TreeNodeBase and PairTreeNodes repeat the StringMapNodes link layout, so code walking _Left,
	/// _Parent and _Right works the same on all three trees; nothing past the links is declared.
	/// </summary>
	public struct TreeNodeBase { public struct _Node { public int _Left, _Parent, _Right; } }
	public struct PairTreeNodes { public struct _Node { public int _Left, _Parent, _Right; } }
	/// <summary>
	/// NamedItem is 32 bytes though name fills only 0-27; bytes 28-31 have no field but still count
	/// in the element stride, so 3 items span 96 bytes, not 84.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 32)] public struct NamedItem { [FieldOffset(0)] public NativeString name; }
	/// <summary>
	/// OutlineItem puts id at 0 and a full 16-byte IntVector header at 4, ending at 20 with no
	/// spare bytes; the points themselves live in the buffer that header addresses, not in the
	/// record.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 20)] public struct OutlineItem { [FieldOffset(0)] public int id; [FieldOffset(4)] public IntVector points; }
	/// <summary>
	/// MapKey adds nothing to the string: its 28-byte size equals NativeString's, so a MapKey
	/// address can be read as a NativeString address.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 28)] public struct MapKey { [FieldOffset(0)] public NativeString key; }
	/// <summary>
	/// value follows the 28-byte key directly at offset 28, giving 32 bytes with no padding; the
	/// int is read from the entry address plus 28.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 32)] public struct MapEntry { [FieldOffset(0)] public NativeString key; [FieldOffset(28)] public int value; }
}

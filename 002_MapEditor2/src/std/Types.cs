// Stand-in shapes of the 32-bit MSVC STL types the editor reaches through pointers: tags and allocators (empty),
// vectors (16 bytes: first 4, last 8, end 12), lists/trees (12 bytes: head 4, size 8), iterators (a 4-byte pointer),
// element types with the sizes the Module1 code steps by. All raw reads go through byte offsets.
using System.Runtime.InteropServices;

namespace std
{
	public struct _Nonscalar_ptr_iterator_tag { }
	public struct _Range_checked_iterator_tag { }
	public struct _Swap_move_tag { }
	public struct _Undefined_move_tag { }
	public struct random_access_iterator_tag { }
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
	public struct NativeBlockOne { }
	public struct NativeBlockTwo { }
	public struct NativeSlot { }
	public struct ac { }
	public struct gx { }
	public struct gz { }
	public struct sc { }
	public struct st { }
	public struct tw { }
	public struct mw { }
	public struct NativeValue { }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct AttackInfoVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct ChangeItemVectorBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct DelayedDrawVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct FractionTemplateVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct FractionVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct HistoryEntryVectorBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct IntVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct ItemVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct ListBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct NamedItemVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct NativeList { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct OutlineVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct PairVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct PerkPropertyVector { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct ResourceVectorBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct UidArrayBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct UidListBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct UidVectorBase { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct cv { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct cx { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct cz { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct ej { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct fn { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct ge { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct gj { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct gu { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct ia { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct ms { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct qb { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct sj { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct sm { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct sp { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct tq { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct tr { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct NodeListBase { [FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize; }
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct TreeRootHolder { [FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize; }
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct cl { [FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize; }
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct hm { [FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize; }
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct ho { [FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize; }
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct rx { [FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize; }
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct StringMap
	{
		[FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize;
		public struct iterator { public int _Ptr; }
		public struct const_iterator { public int _Ptr; }
	}
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct CommandStringBase
	{
		[FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize;
		public struct ListNodeLink { public int _Ptr; }
	}
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct ConfigNameBase
	{
		[FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize;
		public struct mg { public int _Ptr; }
	}
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct ConfigPathBase
	{
		[FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize;
		public struct MapIterator { public int _Ptr; }
		public struct mf { public int _Ptr; }
	}
	[StructLayout(LayoutKind.Explicit, Size = 12)] public struct ConfigStringBase
	{
		[FieldOffset(4)] public int _Myhead; [FieldOffset(8)] public uint _Mysize;
		public struct TreeIterator { public int _Ptr; }
	}
	public struct DocResourceIterator { public int _Ptr; }
	public struct FractionTemplateConstIterator { public int _Ptr; }
	public struct FractionTemplateIterator { public int _Ptr; }
	public struct IndexIterator { public int _Ptr; }
	public struct PairVectorIterator { public int _Ptr; }
	public struct ResourceInfoIterator { public int _Ptr; }
	public struct BitReference { public int _Ptr; }
	public struct bn { public int _Ptr; }
	public struct cb { public int _Ptr; }
	public struct cc { public int _Ptr; }
	public struct cd { public int _Ptr; }
	public struct et { public int _Ptr; }
	public struct fw { public int _Ptr; }
	public struct gr { public int _Ptr; }
	public struct gv { public int _Ptr; }
	public struct gw { public int _Ptr; }
	public struct hn { public int _Ptr; }
	public struct hp { public int _Ptr; }
	public struct iq { public int _Ptr; }
	public struct iz { public int _Ptr; }
	public struct kv { public int _Ptr; }
	public struct ml { public int _Ptr; }
	public struct rj { public int _Ptr; }
	public struct rk { public int _Ptr; }
	public struct sd { public int _Ptr; }
	public struct se { public int _Ptr; }
	public struct sn { public int _Ptr; }
	public struct sq { public int _Ptr; }
	public struct ss { public int _Ptr; }
	[StructLayout(LayoutKind.Explicit, Size = 16)] public struct mq { [FieldOffset(4)] public int _Myfirst; [FieldOffset(8)] public int _Mylast; [FieldOffset(12)] public int _Myend; }
	/// <summary>vector&lt;bool&gt; iterator: word pointer 0, bit offset 4.</summary>
	public struct BitIterator { public int _Ptr; public int _Myoff; }
	/// <summary>Tree node: links at 0/4/8, value from 12.</summary>
	public struct StringMapNodes { public struct _Node { public int _Left, _Parent, _Right; } }
	public struct TreeNodeBase { public struct _Node { public int _Left, _Parent, _Right; } }
	public struct sb { public struct _Node { public int _Left, _Parent, _Right; } }
	[StructLayout(LayoutKind.Explicit, Size = 32)] public struct NamedItem { [FieldOffset(0)] public NativeString name; }
	[StructLayout(LayoutKind.Explicit, Size = 20)] public struct OutlineItem { [FieldOffset(0)] public int id; [FieldOffset(4)] public IntVector points; }
	[StructLayout(LayoutKind.Explicit, Size = 28)] public struct MapKey { [FieldOffset(0)] public NativeString key; }
	[StructLayout(LayoutKind.Explicit, Size = 32)] public struct MapEntry { [FieldOffset(0)] public NativeString key; [FieldOffset(28)] public int value; }
}

// Native (32-bit MSVC) std::string and the vector/list/iterator shapes the editor reads through pointers.
using System.Runtime.InteropServices;

namespace std
{
	/// <summary>std::string, 28 bytes: allocator 0, buffer (16 chars) or pointer at 4, size 20, capacity 24.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 28)]
	public unsafe struct NativeString
	{
		[FieldOffset(4)] public int _Bx;
		[FieldOffset(20)] public uint _Mysize;
		[FieldOffset(24)] public uint _Myres;

		public sbyte* c_str()
		{
			fixed (NativeString* s = &this) return Module1.GetCString(s);
		}
		public bool empty { get { return _Mysize == 0; } }
		public bool Equals(NativeString* other)
		{
			fixed (NativeString* s = &this) return Module1.AreStringsEqual(s, other);
		}
		public void assign(NativeString* other)
		{
			fixed (NativeString* s = &this) Module1.AssignString(s, other);
		}
	}

	/// <summary>vector&lt;std::string&gt; (16 bytes): first 4, last 8, end 12 as 4-byte slots.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct StringVector
	{
		[FieldOffset(4)] int first;
		[FieldOffset(8)] int last;
		[FieldOffset(12)] int end;
		public NativeString* _First { get { return (NativeString*)(uint)first; } set { first = (int)value; } }
		public NativeString* _Last { get { return (NativeString*)(uint)last; } set { last = (int)value; } }
		public NativeString* _End { get { return (NativeString*)(uint)end; } set { end = (int)value; } }
		public uint size() { return first == 0 ? 0u : (uint)((last - first) / 28); }
	}

	/// <summary>End slot of a vector of 4-byte items: subtracting the first pointer gives the byte span.</summary>
	public unsafe struct SlotEnd
	{
		public int p;
		public static int operator -(SlotEnd e, int* first) { return e.p - (int)first; }
	}

	/// <summary>vector&lt;int&gt; (16 bytes) read as First (int*), Last (byte span against First) and Size.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct IndexVector
	{
		[FieldOffset(4)] int first;
		[FieldOffset(8)] public SlotEnd Last;
		[FieldOffset(12)] int end;
		public int* First { get { return (int*)(uint)first; } }
		public uint Size { get { return first == 0 ? 0u : (uint)((Last.p - first) >> 2); } }
	}

	/// <summary>vector&lt;GameUnitInfo&gt; of a player (16 bytes); First is the typed first element.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct UnitList
	{
		[FieldOffset(4)] public int _Myfirst;
		[FieldOffset(8)] public int _Mylast;
		[FieldOffset(12)] public int _Myend;
		internal Logic.Extention.GameUnitInfo* First { get { return (Logic.Extention.GameUnitInfo*)(uint)_Myfirst; } }
	}

	/// <summary>Per-level lists (vector of 16-byte vectors of perk names).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct LevelList
	{
		[FieldOffset(4)] int first;
		[FieldOffset(8)] int last;
		public uint size() { return first == 0 ? 0u : (uint)((last - first) >> 4); }
	}

	/// <summary>Managed owner of a native vector of 4-byte item pointers (16-byte arena header).</summary>
	public unsafe class PointerList
	{
		public byte* v = (byte*)Module1.@new(16u);
		~PointerList() { if (v != null) { TriggerSystem.NativeVector.Free(v); Module1.delete(v); v = null; } }
		public int size() { return TriggerSystem.NativeVector.Count(v, 4); }
		public int this[int i] { get { return *(int*)TriggerSystem.NativeVector.At(v, 4, i); } set { *(int*)TriggerSystem.NativeVector.At(v, 4, i) = value; } }
		public void push_back(int item) { *(int*)TriggerSystem.NativeVector.Append(v, 4) = item; }
		public void insert(int at, int item) { *(int*)TriggerSystem.NativeVector.InsertAt(v, 4, at) = item; }
		public void erase(int at) { TriggerSystem.NativeVector.RemoveAt(v, 4, at); }
		public void clear() { *(int*)(v + 8) = *(int*)(v + 4); }
	}

	/// <summary>vector&lt;MultiSelectReserveItem*&gt;.</summary>
	public class ItemList : PointerList { }

	/// <summary>vector&lt;MultiSelectSelectedItem*&gt;.</summary>
	public class SelectedItemBuffer : PointerList { }
}

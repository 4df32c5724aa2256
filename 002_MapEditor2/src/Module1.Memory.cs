using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using GameDialogs;
using MapEditor2;
using TriggerSystem;

/// <summary>
/// The program's native memory (operator new/delete over one arena mapped below 2 GB, so every
/// address fits the 4-byte pointer slots of the 32-bit layouts), std::string (28 bytes) and the
/// MSVC vector/list/tree helpers that the other Module1 parts call.
/// </summary>
internal partial class Module1
{
	#region Arena

	[DllImport("libc", SetLastError = true)]
	static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

	[DllImport("libc")]
	static extern int munmap(IntPtr addr, UIntPtr length);

	// 512 MB of address space; pages are only committed when first touched.
	const uint ArenaSize = 0x20000000;
	static unsafe byte* arenaTop, arenaEnd;
	static readonly Dictionary<uint, Stack<uint>> freeBlocks = new Dictionary<uint, Stack<uint>>();
	static readonly object arenaLock = new object();

	/// <summary>
	/// Maps the arena at the first free 256 MB step from 0x10000000 whose whole range stays below
	/// 2 GB. MAP_FIXED_NOREPLACE never replaces an existing mapping; a kernel that does not know the
	/// flag takes the address as a hint, so any other result is unmapped and the next step tried.
	/// The flag values are the same on x86-64 and arm64 Linux.
	/// </summary>
	static unsafe void MapArena()
	{
		const int PROT_READ_WRITE = 3, MAP_PRIVATE = 0x02, MAP_ANONYMOUS = 0x20, MAP_NORESERVE = 0x4000, MAP_FIXED_NOREPLACE = 0x100000;
		for (long at = 0x10000000; at + ArenaSize <= 0x80000000L; at += 0x10000000)
		{
			IntPtr p = mmap((IntPtr)at, (UIntPtr)ArenaSize, PROT_READ_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_NORESERVE | MAP_FIXED_NOREPLACE, -1, IntPtr.Zero);
			if (p == (IntPtr)at)
			{
				arenaTop = (byte*)p;
				arenaEnd = arenaTop + ArenaSize;
				return;
			}
			if (p != (IntPtr)(-1))
				munmap(p, (UIntPtr)ArenaSize);
		}
		throw new OutOfMemoryException("no free address range below 2 GB for the native arena");
	}

	/// <summary>
	/// operator new: a zeroed block from the arena. Each block has an 8-byte header holding its
	/// size class (multiples of 8 up to 512 bytes, powers of two above); freed blocks go to the
	/// list of their class and are handed out again first.
	/// </summary>
	internal static unsafe void* @new(uint size)
	{
		uint sizeClass = 8;
		if (size > 512)
			while (sizeClass < size) sizeClass <<= 1;
		else if (size > 8)
			sizeClass = (size + 7) & ~7u;
		lock (arenaLock)
		{
			Stack<uint> free;
			if (freeBlocks.TryGetValue(sizeClass, out free) && free.Count > 0)
			{
				ulong* p = (ulong*)free.Pop();
				for (uint i = 0; i < sizeClass / 8; i++)
					p[i] = 0;
				return p;
			}
			if (arenaTop == null)
				MapArena();
			if ((ulong)(arenaEnd - arenaTop) < (ulong)sizeClass + 8)
				throw new OutOfMemoryException("native arena exhausted");
			byte* block = arenaTop + 8;
			*(uint*)arenaTop = sizeClass;
			arenaTop = block + sizeClass;
			return block;
		}
	}

	/// <summary>operator delete: returns the block to the free list of its size class.</summary>
	internal static unsafe void delete(void* p)
	{
		if (p == null)
			return;
		uint sizeClass = *(uint*)((byte*)p - 8);
		lock (arenaLock)
		{
			Stack<uint> free;
			if (!freeBlocks.TryGetValue(sizeClass, out free))
				freeBlocks[sizeClass] = free = new Stack<uint>();
			free.Push((uint)p);
		}
	}

	internal static unsafe void delete(int p) { delete((void*)(uint)p); }

	internal static unsafe void delete(uint p) { delete((void*)p); }

	/// <summary>memmove_s: 0 on success, EINVAL (22) for a null pointer, ERANGE (34) when count exceeds the destination.</summary>
	internal static unsafe int memmove_s(void* dest, uint destSize, void* src, uint count)
	{
		if (count == 0)
			return 0;
		if (dest == null || src == null)
			return 22;
		if (count > destSize)
			return 34;
		// Mono's Buffer.MemoryCopy is not safe for an overlapping move up: that one copies from the end.
		if (dest > src && dest < (byte*)src + count)
			for (uint i = count; i-- > 0;)
				((byte*)dest)[i] = ((byte*)src)[i];
		else
			Buffer.MemoryCopy(src, dest, destSize, count);
		return 0;
	}

	/// <summary>allocator::allocate: count elements of size bytes (bad_alloc when the byte count overflows 32 bits).</summary>
	static unsafe byte* Allocate(uint count, uint size)
	{
		if (count != 0 && uint.MaxValue / count < size)
			throw new OutOfMemoryException("bad allocation");
		return (byte*)@new(count * size);
	}

	#endregion

	#region std::string

	// 28 bytes: characters inline at 4 while the capacity (24) is below 16, else a pointer at 4;
	// size at 20. A zeroed string is a valid empty one.

	internal static unsafe std.NativeString* ConstructString(std.NativeString* s)
	{
		*(uint*)((byte*)s + 24) = 15;
		*(uint*)((byte*)s + 20) = 0;
		*((byte*)s + 4) = 0;
		return s;
	}

	internal static unsafe std.NativeString* ConstructString(std.NativeString* s, std.NativeString* src)
	{
		return AssignString(ConstructString(s), src);
	}

	internal static unsafe void DestroyString(std.NativeString* s)
	{
		if (*(uint*)((byte*)s + 24) >= 16)
			delete(*(uint*)((byte*)s + 4));
		ConstructString(s);
	}

	internal static unsafe sbyte* GetCString(std.NativeString* s)
	{
		return *(uint*)((byte*)s + 24) < 16 ? (sbyte*)s + 4 : (sbyte*)*(uint*)((byte*)s + 4);
	}

	internal static unsafe sbyte* GetCString(int s) { return GetCString((std.NativeString*)(uint)s); }

	internal static unsafe uint GetStringLength(std.NativeString* s) { return *(uint*)((byte*)s + 20); }

	/// <summary>
	/// Replaces the contents with n characters from p. A longer text gets a new buffer (at least
	/// 1.5 times the old capacity) that is filled before the old one is freed, so p may point into it.
	/// </summary>
	internal static unsafe std.NativeString* AssignChars(std.NativeString* s, sbyte* p, uint n)
	{
		uint res = Math.Max(*(uint*)((byte*)s + 24), 15u);
		sbyte* dst = GetCString(s);
		if (n > res)
		{
			uint cap = n | 15;
			if (cap < res + res / 2)
				cap = res + res / 2;
			dst = (sbyte*)@new(cap + 1);
			Buffer.MemoryCopy(p, dst, cap, n);
			if (res >= 16)
				delete(*(uint*)((byte*)s + 4));
			*(int*)((byte*)s + 4) = (int)dst;
			*(uint*)((byte*)s + 24) = cap;
		}
		else if (n != 0)
			Buffer.MemoryCopy(p, dst, res, n);
		dst[n] = 0;
		*(uint*)((byte*)s + 20) = n;
		return s;
	}

	internal static unsafe std.NativeString* AssignString(std.NativeString* s, std.NativeString* src)
	{
		return s == src ? s : AssignChars(s, GetCString(src), GetStringLength(src));
	}

	/// <summary>Managed text into a constructed string, in the encoding new string(sbyte*) reads back.</summary>
	internal static unsafe std.NativeString* AssignString(std.NativeString* s, string text)
	{
		byte[] bytes = Encoding.Default.GetBytes(text ?? "");
		fixed (byte* p = bytes)
			return AssignChars(s, (sbyte*)p, (uint)bytes.Length);
	}

	/// <summary>A new string in the arena holding text.</summary>
	internal static unsafe std.NativeString* NewNativeString(string text)
	{
		return AssignString(ConstructString((std.NativeString*)@new(28)), text);
	}

	internal static unsafe bool AreStringsEqual(std.NativeString* a, std.NativeString* b)
	{
		uint n = GetStringLength(a);
		if (n != GetStringLength(b))
			return false;
		sbyte* p = GetCString(a), q = GetCString(b);
		for (uint i = 0; i < n; i++)
			if (p[i] != q[i])
				return false;
		return true;
	}

	internal static unsafe bool IsStringDifferent(std.NativeString* a, std.NativeString* b) { return !AreStringsEqual(a, b); }

	internal static unsafe bool IsEmpty(std.NativeString* s) { return GetStringLength(s) == 0; }

	internal static unsafe bool IsEmpty(byte* s) { return IsEmpty((std.NativeString*)s); }

	/// <summary>clear(): empty, keeping the buffer.</summary>
	internal static unsafe void ClearString(std.NativeString* s)
	{
		*(uint*)((byte*)s + 20) = 0;
		*GetCString(s) = 0;
	}

	static unsafe std.NativeString* emptyString;

	internal static unsafe std.NativeString* GET_EMPTY_STRING()
	{
		if (emptyString == null)
			emptyString = ConstructString((std.NativeString*)@new(28));
		return emptyString;
	}

	/// <summary>vector&lt;string&gt;::push_back (copy of s).</summary>
	internal static unsafe void StringVector_push_back(std.StringVector* v, std.NativeString* s)
	{
		ConstructString((std.NativeString*)NativeVector.Append(v, 28), s);
	}

	/// <summary>vector&lt;string&gt;::push_back of a copy of a managed string.</summary>
	internal static unsafe void StringVector_push_back(std.StringVector* v, string text)
	{
		std.NativeString* s = (std.NativeString*)@new(28u);
		ConstructString(s);
		AssignString(s, text);
		StringVector_push_back(v, s);
		DestroyString(s);
		delete(s);
	}

	/// <summary>vector&lt;string&gt;::erase of the string at index.</summary>
	internal static unsafe void StringVector_erase(std.StringVector* v, int index)
	{
		DestroyString((std.NativeString*)NativeVector.At(v, 28, index));
		NativeVector.RemoveAt(v, 28, index);
	}

	#endregion

	#region Vector internals

	unsafe delegate void RangeFn(byte* first, byte* last, byte* dest);

	static unsafe byte* First(void* v) { return (byte*)*(uint*)((byte*)v + 4); }

	static unsafe byte* Last(void* v) { return (byte*)*(uint*)((byte*)v + 8); }

	static unsafe void SetVector(void* v, byte* first, byte* last, byte* end)
	{
		*(int*)((byte*)v + 4) = (int)first;
		*(int*)((byte*)v + 8) = (int)last;
		*(int*)((byte*)v + 12) = (int)end;
	}

	/// <summary>
	/// vector::operator= for records of elem bytes: the old records are destroyed (destroy may be
	/// null for plain records) and their buffer freed, then a copy of src's records is built in
	/// zeroed storage (zeroed strings and vectors are valid empty ones, so assign builds them).
	/// </summary>
	static unsafe void AssignVector(void* dst, void* src, uint elem, RangeFn destroy, RangeFn assign)
	{
		if (dst == src)
			return;
		byte* f = First(dst);
		if (f != null)
		{
			if (destroy != null)
				destroy(f, Last(dst), null);
			delete(f);
		}
		SetVector(dst, null, null, null);
		byte* sf = First(src);
		uint n = sf == null ? 0 : (uint)(Last(src) - sf) / elem;
		if (n == 0)
			return;
		byte* b = Allocate(n, elem);
		assign(sf, sf + n * elem, b);
		SetVector(dst, b, b + n * elem, b + n * elem);
	}

	static unsafe void CopyBytes(byte* first, byte* last, byte* dest)
	{
		Buffer.MemoryCopy(first, dest, last - first, last - first);
	}

	static unsafe void AssignStrings(byte* first, byte* last, byte* dest)
	{
		for (; first != last; first += 28, dest += 28)
			AssignString((std.NativeString*)dest, (std.NativeString*)first);
	}

	static unsafe void DestroyStrings(byte* first, byte* last, byte* unused)
	{
		DestroyRange28(null, (std.NativeString*)first, (std.NativeString*)last);
	}

	/// <summary>vector::clear(): destroys nothing (plain records) and keeps the buffer.</summary>
	static unsafe void ClearVector(void* v) { *(int*)((byte*)v + 8) = *(int*)((byte*)v + 4); }

	/// <summary>_Tidy(): frees the buffer of plain records and leaves an empty vector.</summary>
	internal static unsafe void ClearIndexVector(std.IndexVector* v) { NativeVector.Free(v); }

	// length_error thrower of the vectors (_Xlen)
	internal static void ThrowLengthError() { throw new InvalidOperationException("vector<T> too long"); }

	// allocators: count elements of the element size
	internal static unsafe std.NativeString* AllocateStringBuffer(std.StringAllocator* a, uint count) { return (std.NativeString*)Allocate(count, 28); }
	internal static unsafe std.StringVector* AllocateStringVectorBuffer(std.StringVectorAllocator* a, uint count) { return (std.StringVector*)Allocate(count, 16); }
	internal static unsafe int* AllocateIntBuffer(std.PlainIntAllocator* a, uint count) { return (int*)Allocate(count, 4); }
	internal static unsafe int* AllocateIntBuffer(std.IndexVectorAllocator* a, uint count) { return (int*)Allocate(count, 4); }
	internal static unsafe uint* AllocateUintBuffer(std.UintAllocator* a, uint count) { return (uint*)Allocate(count, 4); }
	internal static unsafe PerkProperty* AllocatePerkPropertyBuffer(std.PerkPropertyAllocator* a, uint count) { return (PerkProperty*)Allocate(count, 84); }
	internal static unsafe Logic.Extention.UserArea* AllocateUserAreaBuffer(std.UserAreaAllocator* a, uint count) { return (Logic.Extention.UserArea*)Allocate(count, 68); }
	internal static unsafe DocResource** AllocateDocResourcePointerBuffer(std.ResourceAllocator* a, uint count) { return (DocResource**)Allocate(count, 4); }
	internal static unsafe DocResourceFolder** AllocateFolderPointerBuffer(FolderAllocator* a, uint count) { return (DocResourceFolder**)Allocate(count, 4); }
	internal static unsafe TaskGroup** AllocateTaskGroupPointerBuffer(std.TaskGroupPointerAllocator* a, uint count) { return (TaskGroup**)Allocate(count, 4); }
	internal static unsafe ChangeItem* AllocateChangeItemBuffer(std.ChangeItemAllocator* a, uint count) { return (ChangeItem*)Allocate(count, 32); }
	internal static unsafe DialogSlot* AllocateDialogSlotBuffer(std.DialogSlotAllocator* a, uint count) { return (DialogSlot*)Allocate(count, 56); }
	internal static unsafe DialogMessage* AllocateDialogMessageBuffer(std.DialogMessageAllocator* a, uint count) { return (DialogMessage*)Allocate(count, 32); }
	internal static unsafe AttackInfo* AllocateAttackInfos(std.AttackInfoAllocator* a, uint count) { return (AttackInfo*)Allocate(count, 44); }

	/// <summary>Destroys 84-byte perk properties: name 0, value text 36, child properties 64.</summary>
	internal static unsafe void DestroyPerkProperties(PerkProperty* first, PerkProperty* last, std.PerkPropertyAllocator* a, std._Nonscalar_ptr_iterator_tag tag)
	{
		for (byte* p = (byte*)first; p != (byte*)last; p += 84)
		{
			DestroyString((std.NativeString*)p);
			DestroyString((std.NativeString*)(p + 36));
			ClearAndFreePerksBuffer((std.PerkPropertyVector*)(p + 64));
		}
	}

	/// <summary>Destroys 20-byte outline items (id 0, int vector 4).</summary>
	internal static unsafe void DestroyOutlineItems(std.OutlineItem* first, std.OutlineItem* last, std.OutlineAllocator* a, std._Nonscalar_ptr_iterator_tag tag)
	{
		for (byte* p = (byte*)first; p != (byte*)last; p += 20)
			NativeVector.Free(p + 4);
	}

	/// <summary>Destroys 56-byte dialog slots (two strings).</summary>
	internal static unsafe void DestroyDialogSlots(std.DialogSlotVector* v, DialogSlot* first, DialogSlot* last)
	{
		DestroyRange28(null, (std.NativeString*)first, (std.NativeString*)last);
	}

	/// <summary>Destroys a range of plain 4-byte records: nothing to release.</summary>
	internal static unsafe void DestroyRange4(std.OpaqueVector* v, uint first, int last)
	{
	}

	// uninitialized copies of plain records (Base.Index 8, folder pointers 4, tuv items 16)
	internal static unsafe Base.Index* UninitializedCopyIndexes(std.IndexIterator first, std.IndexIterator last, Base.Index* dest, std.HexIndexAllocator* a)
	{
		CopyBytes((byte*)(uint)first._Ptr, (byte*)(uint)last._Ptr, (byte*)dest);
		return (Base.Index*)((byte*)dest + (last._Ptr - first._Ptr));
	}

	internal static unsafe Base.Index* CopyIndexRangeToBuffer(std.PairVector* v, Base.Index* first, Base.Index* last, Base.Index* dest)
	{
		CopyBytes((byte*)first, (byte*)last, (byte*)dest);
		return (Base.Index*)((byte*)dest + ((byte*)last - (byte*)first));
	}

	internal static unsafe DocResourceFolder** UninitializedCopyFolderPointers(FolderConstIterator first, FolderConstIterator last, DocResourceFolder** dest, FolderAllocator* a)
	{
		CopyBytes((byte*)(uint)first._Ptr, (byte*)(uint)last._Ptr, (byte*)dest);
		return (DocResourceFolder**)((byte*)dest + (last._Ptr - first._Ptr));
	}

	internal static unsafe TuvItem* UninitializedCopyTuvItems(std.TuvItemConstIterator first, std.TuvItemConstIterator last, TuvItem* dest, std.TuvItemAllocator* a)
	{
		CopyBytes((byte*)(uint)first._Ptr, (byte*)(uint)last._Ptr, (byte*)dest);
		return (TuvItem*)((byte*)dest + (last._Ptr - first._Ptr));
	}

	/// <summary>Copy-constructs 36-byte history entries: 20 plain bytes, then the change items (kind, string) at 20.</summary>
	internal static unsafe HistoryEntry* UninitializedCopyHistoryEntries(std.HistoryEntryConstIterator first, std.HistoryEntryConstIterator last, HistoryEntry* dest, std.HistoryEntryAllocator* a)
	{
		byte* d = (byte*)dest;
		for (byte* s = (byte*)(uint)first._Ptr; s != (byte*)(uint)last._Ptr; s += 36, d += 36)
		{
			CopyBytes(s, s + 20, d);
			SetVector(d + 20, null, null, null);
			AssignVector(d + 20, s + 20, 32, null, (f, l, t) => MoveChangeItems((ChangeItem*)f, (ChangeItem*)l, (ChangeItem*)t));
		}
		return (HistoryEntry*)d;
	}

	/// <summary>Copy-constructs 60-byte category infos: strings 0 and 28, int 56.</summary>
	internal static unsafe ParamEditorInfo.CategoryInfo* UninitializedCopyCategoryInfos(std.CategoryInfoConstIterator first, std.CategoryInfoConstIterator last, ParamEditorInfo.CategoryInfo* dest, std.CategoryInfoAllocator* a)
	{
		byte* d = (byte*)dest;
		for (byte* s = (byte*)(uint)first._Ptr; s != (byte*)(uint)last._Ptr; s += 60, d += 60)
		{
			ConstructString((std.NativeString*)d, (std.NativeString*)s);
			ConstructString((std.NativeString*)(d + 28), (std.NativeString*)(s + 28));
			*(int*)(d + 56) = *(int*)(s + 56);
		}
		return (ParamEditorInfo.CategoryInfo*)d;
	}

	/// <summary>Copy-constructs 92-byte fraction templates: the id (over zeroed memory), ints 84 and 88.</summary>
	internal static unsafe FractionTemplateProxy* UninitializedCopyFractionTemplates(std.FractionTemplateConstIterator first, std.FractionTemplateConstIterator last, FractionTemplateProxy* dest, std.FractionTemplateAllocator* a)
	{
		byte* d = (byte*)dest;
		for (byte* s = (byte*)(uint)first._Ptr; s != (byte*)(uint)last._Ptr; s += 92, d += 92)
		{
			for (int i = 0; i < 92; i++)
				d[i] = 0;
			AssignFractionTemplateID((Logic.FractionTemplateID*)d, (Logic.FractionTemplateID*)s);
			*(int*)(d + 84) = *(int*)(s + 84);
			*(int*)(d + 88) = *(int*)(s + 88);
		}
		return (FractionTemplateProxy*)d;
	}

	/// <summary>Copy-constructs a vector of strings.</summary>
	internal static unsafe void CopyConstructStringVector(std.StringVector* dst, std.StringVector* src)
	{
		SetVector(dst, null, null, null);
		AssignVector(dst, src, 28, null, AssignStrings);
	}

	/// <summary>Copy-constructs a vector of ints.</summary>
	internal static unsafe void CopyConstructIntVector(std.IntVector* dst, std.IntVector* src)
	{
		SetVector(dst, null, null, null);
		AssignVector(dst, src, 4, null, CopyBytes);
	}

	/// <summary>Assigns a vector of strings.</summary>
	internal static unsafe std.StringVector* AssignStringVector(std.StringVector* dst, std.StringVector* src)
	{
		AssignVector(dst, src, 28, DestroyStrings, AssignStrings);
		return dst;
	}

	internal static unsafe std.PerkPropertyVector* AssignPerkPropertyVector(std.PerkPropertyVector* dst, std.PerkPropertyVector* src)
	{
		AssignVector(dst, src, 84,
			(f, l, u) => DestroyPerkProperties((PerkProperty*)f, (PerkProperty*)l, null, default(std._Nonscalar_ptr_iterator_tag)),
			(f, l, t) => CopyPerkProperties((PerkProperty*)f, (PerkProperty*)l, (PerkProperty*)t));
		return dst;
	}

	internal static unsafe std.AttackInfoVector* AssignAttackInfoVector(std.AttackInfoVector* dst, std.AttackInfoVector* src)
	{
		AssignVector(dst, src, 44, (f, l, u) => DestroyAttackInfoRange(null, (AttackInfo*)f, (AttackInfo*)l),
			(f, l, t) => CopyAttackInfos((AttackInfo*)f, (AttackInfo*)l, (AttackInfo*)t, default(std.random_access_iterator_tag), default(std._Nonscalar_ptr_iterator_tag), default(std._Range_checked_iterator_tag)));
		return dst;
	}

	/// <summary>Iterator assignment (the node pointer).</summary>
	internal static unsafe void AssignIterator(std.OpaqueIteratorGBase* dst, std.OpaqueIteratorGBase* src) { *(int*)dst = *(int*)src; }

	/// <summary>Copy-constructs a 20-byte selected unit item (plain data).</summary>
	internal static unsafe UnitSelectSelectedItem* CopyConstructUnitSelectItem(UnitSelectSelectedItem* dst, UnitSelectSelectedItem* src)
	{
		CopyBytes((byte*)src, (byte*)src + 20, (byte*)dst);
		return dst;
	}

	/// <summary>size() of a vector of 8-byte indexes.</summary>
	internal static unsafe uint CountIndexes(std.PairVector* v)
	{
		return First(v) == null ? 0 : (uint)(Last(v) - First(v)) >> 3;
	}

	/// <summary>_Buy: fresh storage for count 8-byte indexes; false for zero.</summary>
	internal static unsafe bool AllocateIndexes(std.PairVector* v, uint count)
	{
		SetVector(v, null, null, null);
		if (count == 0)
			return false;
		if (count > 0x1FFFFFFF)
			ThrowLengthError();
		byte* b = Allocate(count, 8);
		SetVector(v, b, b, b + count * 8);
		return true;
	}

	/// <summary>resize(newSize, value) of a vector of ints.</summary>
	internal static unsafe void ResizeIntVector(std.WrongMoveVector* v, uint newSize, int value)
	{
		uint n = (uint)NativeVector.Count(v, 4);
		if (newSize < n)
			*(int*)((byte*)v + 8) = (int)(First(v) + newSize * 4);
		for (; n < newSize; n++)
			*(int*)NativeVector.Append(v, 4) = value;
	}

	/// <summary>Empties the undo stack's action vector, deleting every action it owns.</summary>
	internal static unsafe void DeleteEditorActions(EditorActionVectorBase* v)
	{
		for (byte* p = First(v); p != Last(v); p += 4)
			EditorAction.Delete((EditorAction*)*(uint*)p);
		ClearVector(v);
	}

	/// <summary>
	/// Cuts the undo stack (actions 4, position 20, max size 24, save index 28, clean index 32) to
	/// its max size by deleting the oldest actions. The indexes move down with them; a saved or
	/// clean state before the first kept action (-1) can no longer be reached (-3).
	/// </summary>
	internal static unsafe void TrimUndoStack(UndoStack* stack)
	{
		byte* v = (byte*)stack + 4;
		int max = *(int*)((byte*)stack + 24);
		while (max >= 0 && NativeVector.Count(v, 4) > max)
		{
			int n = NativeVector.Count(v, 4);
			if (*(int*)((byte*)stack + 20) < n - 1)
			{
				// undone actions go first, so the applied ones stay undoable
				EditorAction.Delete((EditorAction*)NativeVector.PtrAt(v, n - 1));
				NativeVector.RemoveAt(v, 4, n - 1);
				for (int at = 28; at <= 32; at += 4)
					if (*(int*)((byte*)stack + at) == n - 1)
						*(int*)((byte*)stack + at) = -3;
				continue;
			}
			EditorAction.Delete((EditorAction*)NativeVector.PtrAt(v, 0));
			NativeVector.RemoveAt(v, 4, 0);
			*(int*)((byte*)stack + 20) -= 1;
			for (int at = 28; at <= 32; at += 4)
			{
				int idx = *(int*)((byte*)stack + at);
				*(int*)((byte*)stack + at) = idx >= 0 ? idx - 1 : idx == -1 ? -3 : idx;
			}
		}
	}

	#endregion

	#region List and tree internals

	// list node: next 0, prev 4, value 8; the head node sits at +4 of the list, size at +8.
	// tree node: left 0, parent 4, right 8, value 12; the head node's parent link is the root and
	// every empty child link points back to the head.

	/// <summary>list::clear(): frees every node but the head (destroying values first) and relinks the head to itself.</summary>
	static unsafe void ClearList(void* list, Action<IntPtr> destroyValue)
	{
		byte* head = First(list);
		if (head == null)
			return;
		byte* node = (byte*)*(uint*)head;
		while (node != head)
		{
			byte* next = (byte*)*(uint*)node;
			if (destroyValue != null)
				destroyValue((IntPtr)(node + 8));
			delete(node);
			node = next;
		}
		*(int*)head = (int)head;
		*(int*)(head + 4) = (int)head;
		*(int*)((byte*)list + 8) = 0;
	}

	/// <summary>Frees the list's head node after clearing it.</summary>
	static unsafe void FreeList(void* list, Action<IntPtr> destroyValue)
	{
		ClearList(list, destroyValue);
		delete(First(list));
		*(int*)((byte*)list + 4) = 0;
	}

	static unsafe void EraseTree(byte* node, byte* head)
	{
		while (node != head)
		{
			EraseTree((byte*)*(uint*)(node + 8), head);
			byte* next = (byte*)*(uint*)node;
			delete(node);
			node = next;
		}
	}

	/// <summary>Tree destructor (_Tidy): frees every node and the head.</summary>
	static unsafe void ReleaseTree(void* tree)
	{
		byte* head = First(tree);
		if (head == null)
			return;
		EraseTree((byte*)*(uint*)(head + 4), head);
		delete(head);
		*(int*)((byte*)tree + 4) = 0;
		*(int*)((byte*)tree + 8) = 0;
	}

	// lists of roads and rivers (plain 16-byte links), settlements and locations (with strings)
	internal static unsafe void ClearRoadList(std.RoadList* list) { ClearList(list, null); }
	internal static unsafe void ClearRiverList(std.RiverList* list) { ClearList(list, null); }
	internal static unsafe void ClearSettlementList(std.SettlementList* list) { ClearList(list, DestroySettlementValue); }
	internal static unsafe void ClearAltLocationList(std.AltLocationList* list) { ClearList(list, DestroyAltLocationValue); }
	internal static unsafe void FreeRiverList(std.RiverList* list) { FreeList(list, null); }
	internal static unsafe void FreeSettlementList(std.SettlementList* list) { FreeList(list, DestroySettlementValue); }
	internal static unsafe void FreeAltLocationList(std.AltLocationList* list) { FreeList(list, DestroyAltLocationValue); }

	static unsafe void DestroySettlementValue(IntPtr p)
	{
		Logic.Extention.Settlement* s = (Logic.Extention.Settlement*)p;
		DestroyString(&s->type);
		DestroyString(&s->name);
		DestroyString(&s->locName);
	}

	static unsafe void DestroyAltLocationValue(IntPtr p)
	{
		Logic.Extention.AltLocation* l = (Logic.Extention.AltLocation*)p;
		DestroyString(&l->type);
		DestroyString(&l->name);
		DestroyString(&l->locName);
	}

	// string map nodes: nil flag at 49
	static unsafe byte* Link(byte* node, int at) { return (byte*)*(uint*)(node + at); }

	static unsafe bool IsNil(byte* node) { return node[49] != 0; }

	/// <summary>++ of a map iterator: the leftmost node of the right subtree, else the first ancestor reached from a left child.</summary>
	internal static unsafe void IncrementMapIterator(std.StringMap.const_iterator* it)
	{
		byte* node = (byte*)(uint)it->_Ptr;
		if (IsNil(node))
			return;
		if (!IsNil(Link(node, 8)))
		{
			node = Link(node, 8);
			while (!IsNil(Link(node, 0)))
				node = Link(node, 0);
		}
		else
		{
			byte* parent;
			while (!IsNil(parent = Link(node, 4)) && node == Link(parent, 8))
				node = parent;
			node = parent;
		}
		it->_Ptr = (int)node;
	}

	/// <summary>-- of a map iterator; from end() it moves to the rightmost node.</summary>
	internal static unsafe void DecrementMapIterator(std.StringMap.const_iterator* it)
	{
		byte* node = (byte*)(uint)it->_Ptr;
		if (IsNil(node))
			node = Link(node, 8);
		else if (!IsNil(Link(node, 0)))
		{
			node = Link(node, 0);
			while (!IsNil(Link(node, 8)))
				node = Link(node, 8);
		}
		else
		{
			byte* parent;
			while (!IsNil(parent = Link(node, 4)) && node == Link(parent, 0))
				node = parent;
			if (!IsNil(node))
				node = parent;
		}
		it->_Ptr = (int)node;
	}

	#endregion
}

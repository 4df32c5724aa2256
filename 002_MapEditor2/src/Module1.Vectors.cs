/*
 * Helpers for native vector-like records and for fields of native map-document objects, each
 * addressed by raw byte offsets. Every vector record keeps three 32-bit pointer slots at offsets
 * 4, 8 and 12: the first element, the end of the used elements, and the end of the reserved
 * capacity. Count helpers divide the byte distance between the first two slots by the element
 * stride. Allocators clear the header, check a size limit, then fill all three slots. Free
 * routines destroy each element where it owns a string, delete the block, and zero the header so
 * the record reads as empty. The remaining helpers compare or step iterators that hold one
 * pointer, read document fields at fixed offsets, and run unit filters against the current map
 * document.
 */
using System;

internal partial class Module1
{
	/// <summary>
	/// Marks the vector empty by zeroing the first, last and capacity-end slots. Nothing is
	/// released, so this fits only storage that does not yet own a buffer.
	/// </summary>
	internal static unsafe std.StringVector* ResetPointers(std.StringVector* self)
	{
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
		return self;
	}

	/// <summary>
	/// After this returns, the vector is in the same zeroed-header state that ResetPointers
	/// produces.
	/// </summary>
	internal static unsafe void DisposeBuffer(std.StringVector* self)
	{
		FreeEntries28(self);
	}

	/// <summary>
	/// The iterator is a single int slot. It receives the raw first-element pointer, which is 0 for
	/// a vector with no buffer.
	/// </summary>
	internal static unsafe std.StringIterator* GetBeginPointer(std.StringVector* self, std.StringIterator* result)
	{
		*(int*)result = *(int*)((long)self + 4L);
		return result;
	}

	/// <summary>
	/// The iterator receives the used-end pointer. Begin and end compare equal when the vector is
	/// empty.
	/// </summary>
	internal static unsafe std.StringIterator* GetEndPointer(std.StringVector* self, std.StringIterator* result)
	{
		*(int*)result = *(int*)((long)self + 8L);
		return result;
	}

	/// <summary>
	/// A null first pointer gives 0 without reading the last slot. Otherwise the count is the byte
	/// distance divided by the entry size.
	/// </summary>
	internal static unsafe uint CountEntries28(std.StringVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) / sizeof(std.NativeString)) : 0);
	}

	/// <summary>
	/// For each 16-byte element in the used range, the strings and buffer of that element are
	/// released. The outer block is then deleted, and the header is zeroed even when no block was
	/// held.
	/// </summary>
	internal static unsafe void ClearAndFreeBuffer(std.LevelList* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		if (first != 0U)
		{
			// The inner buffers are released before the outer block is deleted, because the
			// headers that point to them live inside that block.
			Module1.FreeRangeBuffers((std.StringVector*)first, (std.StringVector*)(*(int*)((long)self + 8L)), (std.StringVectorAllocator*)self, default(std._Nonscalar_ptr_iterator_tag));
			// The block is released through the first pointer, which is reread from the header and
			// not taken from the local first.
			Module1.delete((void*)(*(int*)((long)self + 4L)));
		}
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
	}

	/// <summary>
	/// Two iterators are equal only when they hold the same address. The pointed-to strings are not
	/// compared.
	/// </summary>
	internal static unsafe bool NotEqualStringConstIterator(std.StringConstIterator* self, std.StringConstIterator* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	/// <summary>
	/// The header is cleared before the capacity is checked. A zero request therefore leaves a
	/// valid empty vector and returns false without allocating.
	/// </summary>
	internal static unsafe bool AllocateEntries28(std.StringVector* self, uint _Capacity)
	{
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
		if (_Capacity == 0U)
		{
			return false;
		}
		else
		{
			// 153391689 is the largest count whose size in 28-byte entries still fits in 32 bits
			// (153391689 * 28 = 4294967292). Larger requests go to ThrowLengthError before anything is
			// allocated.
			if (153391689U < _Capacity)
			{
				Module1.ThrowLengthError();
			}
			// On success the first and last slots both point at the new block, so the vector is
			// empty. The capacity end is 28 bytes per entry beyond the block; for example, 5
			// entries put it 140 bytes past entries.
			std.NativeString* entries = Module1.AllocateStringBuffer((std.StringAllocator*)self, _Capacity);
			*(int*)((long)self + 4L) = (int)entries;
			*(int*)((long)self + 8L) = (int)entries;
			*(int*)((long)self + 12L) = (int)((long)(_Capacity * 28U) + (long)entries);
			return true;
		}
	}

	/// <summary>
	/// Calls DestroyString on each 28-byte entry from _First up to, but not including, _Last. The
	/// memory itself stays allocated, and self is not read.
	/// </summary>
	internal static unsafe void DestroyRange28(std.StringVector* self, std.NativeString* _First, std.NativeString* _Last)
	{
		std.NativeString* current = _First;
		// An empty range skips the do-while loop. Without this check the loop would destroy _First
		// before testing against _Last.
		if (_First != _Last)
		{
			do
			{
				Module1.DestroyString(current);
				current = (std.NativeString*)((long)current + 28L);
			}
			while (current != _Last);
		}
	}

	/// <summary>
	/// Combines DestroyRange28 over the used entries with deleting the block. Afterwards all three
	/// header slots are zero, so a second call finds a null first pointer and does nothing.
	/// </summary>
	internal static unsafe void FreeEntries28(std.StringVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		if (first != 0U)
		{
			std.NativeString* last = (std.NativeString*)(*(int*)((long)self + 8L));
			std.NativeString* current = (std.NativeString*)first;
			if (current != last)
			{
				do
				{
					Module1.DestroyString(current);
					current = (std.NativeString*)((long)current + 28L);
				}
				while (current != last);
			}
			Module1.delete((void*)(*(int*)((long)self + 4L)));
		}
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
	}

	/// <summary>
	/// The count is ignored. The whole block goes to delete in one call.
	/// </summary>
	internal static unsafe void DeallocateEntries28(std.StringAllocator* self, std.NativeString* _Ptr, uint count)
	{
		Module1.delete((void*)_Ptr);
	}

	/// <summary>
	/// Elements are 16 bytes wide, so the byte distance is shifted right by 4. For example, first
	/// 0x2000 and last 0x2030 give 48 &gt;&gt; 4 = 3.
	/// </summary>
	internal static unsafe uint CountEntries16(std.LevelList* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) >> 4) : 0);
	}

	/// <summary>
	/// This follows the same pattern as AllocateEntries28, with 16-byte elements that are
	/// themselves string vectors.
	/// </summary>
	internal static unsafe bool AllocateEntries16(std.LevelList* self, uint _Capacity)
	{
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
		if (_Capacity == 0U)
		{
			return false;
		}
		else
		{
			// 268435455 * 16 = 4294967280, the largest 16-byte total that still fits in 32 bits.
			// Larger counts reach ThrowLengthError before allocation.
			if (268435455U < _Capacity)
			{
				Module1.ThrowLengthError();
			}
			std.StringVector* entries = Module1.AllocateStringVectorBuffer((std.StringVectorAllocator*)self, _Capacity);
			*(int*)((long)self + 4L) = (int)entries;
			*(int*)((long)self + 8L) = (int)entries;
			*(int*)((long)self + 12L) = (int)((long)(_Capacity * 16U) + (long)entries);
			return true;
		}
	}

	/// <summary>
	/// Releases the nested string vectors in the given range through FreeRangeBuffers. The outer
	/// buffer is not freed and the outer header is not changed.
	/// </summary>
	internal static unsafe void AssignRange16(std.LevelList* self, std.StringVector* _First, std.StringVector* _Last)
	{
		Module1.FreeRangeBuffers(_First, _Last, (std.StringVectorAllocator*)self, default(std._Nonscalar_ptr_iterator_tag));
	}

	/// <summary>
	/// This has the same steps as ClearAndFreeBuffer: inner vectors are freed first, then the outer
	/// block is deleted, then the header is zeroed.
	/// </summary>
	internal static unsafe void ClearAndFreeBuffer16(std.LevelList* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		if (first != 0U)
		{
			Module1.FreeRangeBuffers((std.StringVector*)first, (std.StringVector*)(*(int*)((long)self + 8L)), (std.StringVectorAllocator*)self, default(std._Nonscalar_ptr_iterator_tag));
			Module1.delete((void*)(*(int*)((long)self + 4L)));
		}
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
	}

	/// <summary>
	/// The count is ignored and the block is deleted as a whole.
	/// </summary>
	internal static unsafe void DeallocateEntries16(std.StringVectorAllocator* self, std.StringVector* _Ptr, uint count)
	{
		Module1.delete((void*)_Ptr);
	}

	/// <summary>
	/// Returns the address stored in the iterator, which is the current 28-byte entry.
	/// </summary>
	internal static unsafe std.NativeString* GetPointerValue(std.StringConstIterator* self)
	{
		return (std.NativeString*)(*(int*)self);
	}

	/// <summary>
	/// Steps to the next entry by adding one entry width in place, and returns the same iterator so
	/// calls can be chained.
	/// </summary>
	internal static unsafe std.StringConstIterator* AdvancePointer28(std.StringConstIterator* self)
	{
		*(int*)self += 28;
		return self;
	}

	/// <summary>
	/// Treats each 16-byte element as a string vector with its own header at offsets 4, 8 and 12.
	/// Each element's strings are destroyed, its buffer is deleted, and its header is zeroed. The
	/// allocator and tag arguments are not read.
	/// </summary>
	internal static unsafe void FreeRangeBuffers(std.StringVector* _First, std.StringVector* _Last, std.StringVectorAllocator* _Al, std._Nonscalar_ptr_iterator_tag tag)
	{
		if (_First != _Last)
		{
			do
			{
				uint firstEntry = (uint)(*(int*)((long)_First + 4L));
				// An element whose first slot is null owns no buffer. Its header is still zeroed
				// below.
				if (firstEntry != 0U)
				{
					std.NativeString* lastEntry = (std.NativeString*)(*(int*)((long)_First + 8L));
					std.NativeString* current = (std.NativeString*)firstEntry;
					if (current != lastEntry)
					{
						do
						{
							Module1.DestroyString(current);
							current = (std.NativeString*)((long)current + 28L);
						}
						while (current != lastEntry);
					}
					Module1.delete((void*)(*(int*)((long)_First + 4L)));
				}
				*(int*)((long)_First + 4L) = 0;
				*(int*)((long)_First + 8L) = 0;
				*(int*)((long)_First + 12L) = 0;
				// Moves to the next nested vector header, 16 bytes on, until _Last is reached.
				_First = (std.StringVector*)((long)_First + 16L);
			}
			while (_First != _Last);
		}
	}

	/// <summary>
	/// Elements are 4-byte ints, so the byte distance is shifted right by 2.
	/// </summary>
	internal static unsafe uint CountEntries4(std.PlainIntVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) >> 2) : 0);
	}

	/// <summary>
	/// Follows the same reset-check-allocate steps as the other allocators, with 4-byte elements.
	/// </summary>
	internal static unsafe bool AllocateEntries4(std.PlainIntVector* self, uint _Capacity)
	{
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
		if (_Capacity == 0U)
		{
			return false;
		}
		else
		{
			// 1073741823 * 4 = 4294967292, which is the largest 4-byte total that fits in 32 bits.
			if (1073741823U < _Capacity)
			{
				Module1.ThrowLengthError();
			}
			int* entries = Module1.AllocateIntBuffer((std.PlainIntAllocator*)self, _Capacity);
			*(int*)((long)self + 4L) = (int)entries;
			*(int*)((long)self + 8L) = (int)entries;
			*(int*)((long)self + 12L) = (int)((long)(_Capacity * 4U) + (long)entries);
			return true;
		}
	}

	/// <summary>
	/// Compares the single stored addresses of two iterators.
	/// </summary>
	internal static unsafe bool NotEqualOpaqueIteratorA(std.OpaqueIteratorA* self, std.OpaqueIteratorA* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	/// <summary>
	/// A null _Ptr skips construction but still counts as success, so the finally block has nothing
	/// to undo.
	/// </summary>
	internal static unsafe void ConstructEntry28(std.StringAllocator* self, std.NativeString* _Ptr, std.NativeString* _Val)
	{
		bool constructed = false;
		// constructed is set only after construction returns. If ConstructString throws, the finally block calls
		// the placement delete, which does nothing, so the exception passes on with no memory
		// released here.
		try
		{
			if (_Ptr != null)
			{
				Module1.ConstructString(_Ptr, _Val);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				Module1.delete((void*)_Ptr, (void*)_Ptr);
			}
		}
	}

	/// <summary>
	/// Copy-constructs a nested string vector in place. It follows the same null and failure
	/// handling as ConstructEntry28.
	/// </summary>
	internal static unsafe void ConstructEntry16(std.StringVectorAllocator* self, std.StringVector* _Ptr, std.StringVector* _Val)
	{
		bool constructed = false;
		try
		{
			if (_Ptr != null)
			{
				Module1.CopyConstructStringVector(_Ptr, _Val);
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				Module1.delete((void*)_Ptr, (void*)_Ptr);
			}
		}
	}

	internal static unsafe bool NotEqualOpaqueIteratorB(std.OpaqueIteratorB* self, std.OpaqueIteratorB* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	/// <summary>
	/// Plain ints need no per-element destruction, so only the block is deleted before the header
	/// is zeroed.
	/// </summary>
	internal static unsafe void ClearAndFreeBuffer4(std.PlainIntVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		if (first != 0U)
		{
			Module1.delete((void*)first);
		}
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
	}

	/// <summary>
	/// A const-iterator overload of GetBeginPointer. It copies the same first-element slot.
	/// </summary>
	internal static unsafe std.StringConstIterator* GetBeginPointer(std.StringVector* self, std.StringConstIterator* result)
	{
		*(int*)result = *(int*)((long)self + 4L);
		return result;
	}

	/// <summary>
	/// A const-iterator overload of GetEndPointer. It copies the used-end slot.
	/// </summary>
	internal static unsafe std.StringConstIterator* GetEndPointer(std.StringVector* self, std.StringConstIterator* result)
	{
		*(int*)result = *(int*)((long)self + 8L);
		return result;
	}

	/// <summary>
	/// This two-argument overload is reached only from the failure paths of ConstructEntry28 and
	/// ConstructEntry16. Its empty body leaves the target storage with whoever owns it.
	/// </summary>
	internal static unsafe void delete(void* pointer, void* place)
	{
	}

	/// <summary>
	/// Copies the native text into a new managed string. Later changes to the native string do not
	/// show in the result.
	/// </summary>
	internal static unsafe string ToStringFromEntry(std.NativeString* s)
	{
		return new string(GetCString(s));
	}

	/// <summary>
	/// Copies both 4-byte coordinates of the index and returns self for chaining.
	/// </summary>
	internal static unsafe Base.Index* CopyIndex(Base.Index* self, Base.Index* i)
	{
		*(int*)self = *(int*)i;
		*(int*)((long)self + 4L) = *(int*)((long)i + 4L);
		return self;
	}

	/// <summary>
	/// A vector counts as empty when it has no buffer or when its first and last slots are equal. A
	/// buffer with reserved capacity but no used entries is still empty.
	/// </summary>
	internal static unsafe bool IsEmptyEntries28(std.StringVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return first == 0U || (*(int*)((long)self + 8L) - (int)first) / sizeof(std.NativeString) == 0;
	}

	/// <summary>
	/// No bounds check is made, so the caller must keep _Pos below the count. For example, _Pos 2
	/// gives the first pointer plus 56.
	/// </summary>
	internal static unsafe std.NativeString* GetEntryAt28(std.StringVector* self, uint _Pos)
	{
		return (std.NativeString*)((int)(_Pos * 28U) + *(int*)((long)self + 4L));
	}

	/// <summary>
	/// Counts 4-byte elements. This, and the count helpers that follow with a right shift by 2,
	/// divide the byte span by 4 and return 0 for a null first pointer.
	/// </summary>
	internal static unsafe uint CountWrongMoves(std.WrongMoveVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) >> 2) : 0);
	}

	internal static unsafe uint GetUidVectorCount(std.UidVectorBase* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) >> 2) : 0);
	}

	internal static unsafe uint GetUidListCount(std.UidListBase* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) >> 2) : 0);
	}

	/// <summary>
	/// Compares the two stored int addresses.
	/// </summary>
	internal static unsafe bool NotEqualIntIterator(std.IntIterator* self, std.IntIterator* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	internal static unsafe uint GetIndexVectorCount(std.IndexVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) >> 2) : 0);
	}

	/// <summary>
	/// Has the same size limit and header setup as AllocateEntries4, with allocation going through
	/// the index-vector allocator.
	/// </summary>
	internal static unsafe bool AllocateIndexVector(std.IndexVector* self, uint _Capacity)
	{
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
		if (_Capacity == 0U)
		{
			return false;
		}
		else
		{
			if (1073741823U < _Capacity)
			{
				Module1.ThrowLengthError();
			}
			int* entries = Module1.AllocateIntBuffer((std.IndexVectorAllocator*)self, _Capacity);
			*(int*)((long)self + 4L) = (int)entries;
			*(int*)((long)self + 8L) = (int)entries;
			*(int*)((long)self + 12L) = (int)((long)(_Capacity * 4U) + (long)entries);
			return true;
		}
	}

	/// <summary>
	/// Writes the value that _Val points to into _Count consecutive ints. The value is reread on
	/// every pass. The result is one past the last slot written; for example, _Ptr 0x100 and _Count
	/// 3 return 0x10C. A zero count returns _Ptr unchanged.
	/// </summary>
	internal static unsafe int* FillInts(std.IndexVector* self, int* _Ptr, uint _Count, int* _Val)
	{
		uint remaining = _Count;
		int* current = _Ptr;
		if (0U < _Count)
		{
			do
			{
				*current = *_Val;
				remaining -= 1U;
				current = (int*)((long)current + 4L);
			}
			while (remaining > 0U);
		}
		return (int*)((long)(_Count * 4U) + (long)_Ptr);
	}

	/// <summary>
	/// Steps an int iterator forward by one element, 4 bytes, in place.
	/// </summary>
	internal static unsafe std.IntIterator* AdvanceInt(std.IntIterator* self)
	{
		*(int*)self += 4;
		return self;
	}

	/// <summary>
	/// The count is ignored, and the block is deleted as a whole.
	/// </summary>
	internal static unsafe void DeallocateInts(std.IndexVectorAllocator* self, int* _Ptr, uint count)
	{
		Module1.delete((void*)_Ptr);
	}

	/// <summary>
	/// Copies the ints from _First to _Last to _Ptr in one memmove_s call. The destination size
	/// given equals the bytes copied. The return value is the end of the destination; for example,
	/// a 12-byte range returns _Ptr + 12.
	/// </summary>
	internal static unsafe int* MoveInts(std.IndexVector* self, int* _First, int* _Last, int* _Ptr)
	{
		uint count = (uint)((long)_Last - (long)_First >> 2);
		int byteCount = (int)count * 4;
		long end = byteCount + (long)_Ptr;
		// With a zero count, no copy is made, and the return value is _Ptr itself.
		if (count != 0U)
		{
			memmove_s((void*)_Ptr, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (int*)end;
	}

	/// <summary>
	/// Places the copied block so that it ends at _Dest and returns its start. For example, 3 ints
	/// with _Dest at 0x1010 land at 0x1004. memmove_s allows the source and destination to overlap.
	/// </summary>
	internal static unsafe int* MoveIntsBackward(int* _First, int* _Last, int* _Dest)
	{
		int count = (int)((long)_Last - (long)_First >> 2);
		int byteCount = count * 4;
		int* start = (int*)((long)_Dest - (long)byteCount);
		if (count > 0)
		{
			memmove_s((void*)start, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return start;
	}

	/// <summary>
	/// Assigns entries from the back toward the front. When the destination lies later in the same
	/// buffer, each source entry is read before the walk can overwrite it. The return value is the
	/// first destination entry written, or _Dest if the range is empty.
	/// </summary>
	internal static unsafe std.NativeString* MoveEntriesBackward28(std.NativeString* _First, std.NativeString* _Last, std.NativeString* _Dest)
	{
		std.NativeString* dest = _Dest;
		std.NativeString* source = _Last;
		if (_First != _Last)
		{
			do
			{
				source = (std.NativeString*)((long)source - 28L);
				dest = (std.NativeString*)((long)dest - 28L);
				Module1.AssignString(dest, source);
			}
			while (source != _First);
		}
		return dest;
	}

	/// <summary>
	/// Builds a managed string from a null-terminated byte string.
	/// </summary>
	internal static unsafe string ToStringFromBytes(sbyte* s)
	{
		return new string(s);
	}

	/// <summary>
	/// Counts pointer-sized slots of 4 bytes each, and returns 0 when no buffer is held.
	/// </summary>
	internal static unsafe uint CountXmlValues(std.XmlValueVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) >> 2) : 0);
	}

	/// <summary>
	/// The child array's first and last slots sit at offsets 36 and 40 of the node. The count is
	/// returned as int rather than uint.
	/// </summary>
	internal static unsafe int CountChildNodes(TXML.Node* self)
	{
		uint first = (uint)(*(int*)((long)self + 36L));
		return (first != 0U) ? ((*(int*)((long)self + 40L) - (int)first) >> 2) : 0;
	}

	/// <summary>
	/// Reads the pointer stored at offset 372. The map lives outside the document object.
	/// </summary>
	internal static unsafe Logic.Extention.Map* GetDocumentMap(MapEditor2.MapDocument* self)
	{
		return (Logic.Extention.Map*)(*(int*)((long)self + 372L));
	}

	/// <summary>
	/// Returns an address inside the document itself, so the info lives and dies with the document.
	/// </summary>
	internal static unsafe MapEditor2.MapInfo* GetDocumentInfo(MapEditor2.MapDocument* self)
	{
		return (MapEditor2.MapInfo*)((long)self + 4L);
	}

	/// <summary>
	/// Reports a change when either of the two flag bytes at offsets 333 and 334 is nonzero.
	/// </summary>
	internal static unsafe bool HasDocumentChanges(MapEditor2.MapDocument* self)
	{
		return *(sbyte*)((long)self + 333L) != 0 || *(sbyte*)((long)self + 334L) != 0;
	}

	/// <summary>
	/// Like the info and name accessors, this returns the address of a part embedded in the
	/// document, not a stored pointer.
	/// </summary>
	internal static unsafe Logic.Scenario* GetDocumentScenario(MapEditor2.MapDocument* self)
	{
		return (Logic.Scenario*)((long)self + 396L);
	}

	internal static unsafe std.NativeString* GetDocumentName(MapEditor2.MapDocument* self)
	{
		return (std.NativeString*)((long)self + 344L);
	}

	/// <summary>
	/// Returns the address embedded at offset 36 of the node.
	/// </summary>
	internal static unsafe MapEditor2.IconInfo* GetResourceIcon(MapEditor2.DocResourceNode* self)
	{
		return (MapEditor2.IconInfo*)((long)self + 36L);
	}

	/// <summary>
	/// The resource array's slots sit at offsets 184 and 188 of the collection, with 4 bytes per
	/// entry.
	/// </summary>
	internal static unsafe int CountResources(MapEditor2.DocResourceCollection* self)
	{
		uint first = (uint)(*(int*)((long)self + 184L));
		return (first != 0U) ? ((*(int*)((long)self + 188L) - (int)first) >> 2) : 0;
	}

	internal static unsafe int GetResourceId(MapEditor2.DocResource* self)
	{
		return *(int*)((long)self + 52L);
	}

	/// <summary>
	/// Destroys only the node embedded at offset 4. The object's own memory is not freed.
	/// </summary>
	internal static unsafe void DestroyBuildingPropsChange(MapEditor2.BuildingPropsChange* self)
	{
		Module1.DestroyNode((TXML.Node*)((long)self + 4L));
	}

	/// <summary>
	/// Always destroys the embedded node. When bit 1 of flags is set, the object's memory is also
	/// deleted. The same address is returned in both cases.
	/// </summary>
	internal static unsafe void* DeleteLocationPropsChange(MapEditor2.LocationPropsChange* self, uint flags)
	{
		Module1.DestroyNode((TXML.Node*)((long)self + 4L));
		if ((flags & 1U) != 0U)
		{
			Module1.delete((void*)self);
		}
		return (void*)self;
	}

	/// <summary>
	/// This is the non-freeing form of DeleteLocationPropsChange.
	/// </summary>
	internal static unsafe void DestroyLocationPropsChange(MapEditor2.LocationPropsChange* self)
	{
		Module1.DestroyNode((TXML.Node*)((long)self + 4L));
	}

	internal static unsafe uint CountResourceInfos(std.NativeList* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) >> 2) : 0);
	}

	/// <summary>
	/// Leaves the vector empty with a zeroed header after destroying each perk.
	/// </summary>
	internal static unsafe void ClearAndFreePerks(std.PerkPropertyVector* self)
	{
		Module1.ClearAndFreePerksBuffer(self);
	}

	internal static unsafe uint CountDocResources(std.ResourceVectorBase* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) >> 2) : 0);
	}

	/// <summary>
	/// Zeroes the header without releasing anything, as ResetPointers does, and returns self.
	/// </summary>
	internal static unsafe std.LoadResultVector* InitEmptyLoadResults(std.LoadResultVector* self)
	{
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
		return self;
	}

	internal static unsafe void ClearLoadResults(std.LoadResultVector* self)
	{
		Module1.FreeLoadResults(self);
	}

	internal static unsafe std.LoadResultIterator* GetLoadResultsBegin(std.LoadResultVector* self, std.LoadResultIterator* result)
	{
		*(int*)result = *(int*)((long)self + 4L);
		return result;
	}

	internal static unsafe std.LoadResultIterator* GetLoadResultsEnd(std.LoadResultVector* self, std.LoadResultIterator* result)
	{
		*(int*)result = *(int*)((long)self + 8L);
		return result;
	}

	/// <summary>
	/// Load results are 32 bytes wide, so the byte distance is shifted right by 5 before it is
	/// tested against zero.
	/// </summary>
	internal static unsafe bool IsLoadResultsEmpty(std.LoadResultVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return first == 0U || (*(int*)((long)self + 8L) - (int)first) >> 5 == 0;
	}

	/// <summary>
	/// Returns the address held by the iterator as the current load result.
	/// </summary>
	internal static unsafe MapEditor2.MapLoadResultInfo* GetLoadResultPointer(std.LoadResultConstIterator* self)
	{
		return (MapEditor2.MapLoadResultInfo*)(*(int*)self);
	}

	/// <summary>
	/// Moves forward one 32-byte load result in place.
	/// </summary>
	internal static unsafe std.LoadResultConstIterator* AdvanceLoadResult(std.LoadResultConstIterator* self)
	{
		*(int*)self += 32;
		return self;
	}

	internal static unsafe bool NotEqualLoadResultConstIterator(std.LoadResultConstIterator* self, std.LoadResultConstIterator* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	/// <summary>
	/// The count divides the byte span by the size of the perk type. AllocatePerks reserves 84
	/// bytes for each perk.
	/// </summary>
	internal static unsafe uint CountPerks(std.PerkPropertyVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) / sizeof(MapEditor2.PerkProperty)) : 0);
	}

	internal static unsafe bool AllocatePerks(std.PerkPropertyVector* self, uint _Capacity)
	{
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
		if (_Capacity == 0U)
		{
			return false;
		}
		else
		{
			// 51130563 * 84 = 4294967292, the largest 84-byte total that fits in 32 bits.
			if (51130563U < _Capacity)
			{
				Module1.ThrowLengthError();
			}
			MapEditor2.PerkProperty* perks = Module1.AllocatePerkPropertyBuffer((std.PerkPropertyAllocator*)self, _Capacity);
			*(int*)((long)self + 4L) = (int)perks;
			*(int*)((long)self + 8L) = (int)perks;
			*(int*)((long)self + 12L) = (int)((long)(_Capacity * 84U) + (long)perks);
			return true;
		}
	}

	internal static unsafe void ClearAndFreePerksBuffer(std.PerkPropertyVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		if (first != 0U)
		{
			// Each perk is destroyed before the block that holds it is deleted.
			Module1.DestroyPerkProperties((MapEditor2.PerkProperty*)first, (MapEditor2.PerkProperty*)(*(int*)((long)self + 8L)), (std.PerkPropertyAllocator*)self, default(std._Nonscalar_ptr_iterator_tag));
			Module1.delete((void*)(*(int*)((long)self + 4L)));
		}
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
	}

	/// <summary>
	/// Divides the byte span by 32 with a right shift of 5. For example, 96 bytes gives 3.
	/// </summary>
	internal static unsafe uint CountLoadResults(std.LoadResultVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) >> 5) : 0);
	}

	/// <summary>
	/// In each 32-byte record, only the string at offset 4 is destroyed. The block is then deleted
	/// and the header zeroed.
	/// </summary>
	internal static unsafe void FreeLoadResults(std.LoadResultVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		if (first != 0U)
		{
			MapEditor2.MapLoadResultInfo* last = (MapEditor2.MapLoadResultInfo*)(*(int*)((long)self + 8L));
			MapEditor2.MapLoadResultInfo* current = (MapEditor2.MapLoadResultInfo*)first;
			if (current != last)
			{
				do
				{
					Module1.DestroyString((std.NativeString*)((long)current + 4L));
					current = (MapEditor2.MapLoadResultInfo*)((long)current + 32L);
				}
				while (current != last);
			}
			Module1.delete((void*)(*(int*)((long)self + 4L)));
		}
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
	}

	/// <summary>
	/// Destroys the perks in the given range without freeing their storage or changing the vector's
	/// header.
	/// </summary>
	internal static unsafe void AssignPerkRange(std.PerkPropertyVector* self, MapEditor2.PerkProperty* _First, MapEditor2.PerkProperty* _Last)
	{
		Module1.DestroyPerkProperties(_First, _Last, (std.PerkPropertyAllocator*)self, default(std._Nonscalar_ptr_iterator_tag));
	}

	internal static unsafe void DeallocatePerks(std.PerkPropertyAllocator* self, MapEditor2.PerkProperty* _Ptr, uint count)
	{
		Module1.delete((void*)_Ptr);
	}

	/// <summary>
	/// Destroys the string at offset 4 in each 32-byte record from _First up to _Last. No memory is
	/// freed.
	/// </summary>
	internal static unsafe void DestroyLoadResultRange(std.LoadResultVector* self, MapEditor2.MapLoadResultInfo* _First, MapEditor2.MapLoadResultInfo* _Last)
	{
		MapEditor2.MapLoadResultInfo* current = _First;
		if (_First != _Last)
		{
			do
			{
				Module1.DestroyString((std.NativeString*)((long)current + 4L));
				current = (MapEditor2.MapLoadResultInfo*)((long)current + 32L);
			}
			while (current != _Last);
		}
	}

	internal static unsafe void DeallocateLoadResults(std.LoadResultAllocator* self, MapEditor2.MapLoadResultInfo* _Ptr, uint count)
	{
		Module1.delete((void*)_Ptr);
	}

	/// <summary>
	/// Destroys the single owned string of one load result. This is the same step FreeLoadResults
	/// takes for each record.
	/// </summary>
	internal static unsafe void DestroyLoadResult(std.LoadResultAllocator* self, MapEditor2.MapLoadResultInfo* _Ptr)
	{
		Module1.DestroyString((std.NativeString*)((long)_Ptr + 4L));
	}

	internal static unsafe void DestroyLoadResultEntry(MapEditor2.MapLoadResultInfo* self)
	{
		Module1.DestroyString((std.NativeString*)((long)self + 4L));
	}

	internal static unsafe bool NotEqualOpaqueIteratorD(std.OpaqueIteratorD* self, std.OpaqueIteratorD* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	/// <summary>
	/// Reads the first 4 bytes of the native color as one int. FromArgb treats the high byte as
	/// alpha.
	/// </summary>
	internal static unsafe System.Drawing.Color ToDrawingColor(StdLib.Color* color)
	{
		return System.Drawing.Color.FromArgb(*(int*)color);
	}

	/// <summary>
	/// Stores the same pointer into _Count slots. Every slot refers to one shared value, and no
	/// value is copied. The result is one past the last slot written.
	/// </summary>
	internal static unsafe TXML.IValue** FillValues(std.XmlValueVector* self, TXML.IValue** _Ptr, uint _Count, TXML.IValue** _Val)
	{
		uint remaining = _Count;
		TXML.IValue** current = _Ptr;
		if (0U < _Count)
		{
			do
			{
				*(int*)current = *(int*)_Val;
				remaining -= 1U;
				current = (TXML.IValue**)((long)current + 4L);
			}
			while (remaining > 0U);
		}
		return (TXML.IValue**)((long)(_Count * 4U) + (long)_Ptr);
	}

	internal static unsafe void DeallocateValues(std.XmlValueAllocator* self, TXML.IValue** _Ptr, uint count)
	{
		Module1.delete((void*)_Ptr);
	}

	/// <summary>
	/// This is the pointer-slot form of MoveInts: one memmove_s call, returning the end of the
	/// destination, with no copy when the count is zero.
	/// </summary>
	internal static unsafe TXML.IValue** MoveValues(std.XmlValueVector* self, TXML.IValue** _First, TXML.IValue** _Last, TXML.IValue** _Ptr)
	{
		uint count = (uint)((long)_Last - (long)_First >> 2);
		int byteCount = (int)count * 4;
		long end = byteCount + (long)_Ptr;
		if (count != 0U)
		{
			memmove_s((void*)_Ptr, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (TXML.IValue**)end;
	}

	/// <summary>
	/// This is the pointer-slot form of MoveIntsBackward: the block ends at _Dest, and its start is
	/// returned.
	/// </summary>
	internal static unsafe TXML.IValue** MoveValuesBackward(TXML.IValue** _First, TXML.IValue** _Last, TXML.IValue** _Dest)
	{
		int count = (int)((long)_Last - (long)_First >> 2);
		int byteCount = count * 4;
		TXML.IValue** start = (TXML.IValue**)((long)_Dest - (long)byteCount);
		if (count > 0)
		{
			memmove_s((void*)start, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return start;
	}

	/// <summary>
	/// Returns true as soon as either coordinate differs. It is the exact negation of IndexEquals.
	/// </summary>
	internal static unsafe bool IndexNotEquals(Base.Index* self, Base.Index* i)
	{
		return *(int*)i != *(int*)self || *(int*)((long)i + 4L) != *(int*)((long)self + 4L);
	}

	internal static unsafe bool IndexEquals(Base.Index* self, Base.Index* i)
	{
		return *(int*)i == *(int*)self && *(int*)((long)i + 4L) == *(int*)((long)self + 4L);
	}

	/// <summary>
	/// Writes sx into the first slot and sy into the second, and returns self.
	/// </summary>
	internal static unsafe Base.Index* SetIndex(Base.Index* self, int sx, int sy)
	{
		*(int*)self = sx;
		*(int*)((long)self + 4L) = sy;
		return self;
	}

	internal static unsafe bool NotEqualOpaqueIteratorE(std.OpaqueIteratorE* self, std.OpaqueIteratorE* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	internal static unsafe bool NotEqualOpaqueIteratorF(std.OpaqueIteratorF* self, std.OpaqueIteratorF* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	internal static unsafe bool NotEqualOpaqueIteratorC(std.OpaqueIteratorC* self, std.OpaqueIteratorC* _Right)
	{
		return *(int*)self != *(int*)_Right;
	}

	/// <summary>
	/// Returns the outline embedded at offset 464 of the document.
	/// </summary>
	internal static unsafe MapEditor2.AreaOutline* GetDocumentAreaOutline(MapEditor2.MapDocument* self)
	{
		return (MapEditor2.AreaOutline*)((long)self + 464L);
	}

	internal static unsafe int GetResourceUid(MapEditor2.DocResource* self)
	{
		return *(int*)((long)self + 48L);
	}

	internal static unsafe std.NativeString* GetResourceName(MapEditor2.DocResource* self)
	{
		return (std.NativeString*)((long)self + 56L);
	}

	internal static unsafe std.IndexVector* GetUnitCollectionList(MapEditor2.DocResource_UnitCollection* self)
	{
		return (std.IndexVector*)((long)self + 212L);
	}

	internal static unsafe std.NativeString* GetUnitsFilterValue(MapEditor2.UnitsFilter* self)
	{
		return (std.NativeString*)((long)self + 4L);
	}

	/// <summary>
	/// GetUnitsFilterValue, GetBirdsFilterValue and GetUnitsTrueFilterValue all return the string
	/// embedded at offset 4 of their filter.
	/// </summary>
	internal static unsafe bool UnitsFilterMatches(MapEditor2.UnitsFilter* self, MapEditor2.DocResource_Unit* item)
	{
		// The filter's own value is not used. The item's string at offset 56 is checked against
		// the value returned by GetMapDocument.
		return Module1.IsGroundUnitAllowed(Module1.GetMapDocument(), (std.NativeString*)((long)item + 56L));
	}

	internal static unsafe std.NativeString* GetBirdsFilterValue(MapEditor2.BirdsFilter* self)
	{
		return (std.NativeString*)((long)self + 4L);
	}

	/// <summary>
	/// Uses the same unit string as UnitsFilterMatches, but checks it with the flying-unit test
	/// against the current map document.
	/// </summary>
	internal static unsafe bool BirdsFilterMatches(MapEditor2.BirdsFilter* self, MapEditor2.DocResource_Unit* item)
	{
		return Module1.IsFlyingUnitAllowed(Module1.GetMapDocument(), (std.NativeString*)((long)item + 56L));
	}

	internal static unsafe std.NativeString* GetUnitsTrueFilterValue(MapEditor2.UnitsTrueFilter* self)
	{
		return (std.NativeString*)((long)self + 4L);
	}

	/// <summary>
	/// Accepts every item. Neither the filter nor the item is read.
	/// </summary>
	internal static unsafe bool UnitsTrueFilterMatches(MapEditor2.UnitsTrueFilter* self, MapEditor2.DocResource_Unit* item)
	{
		return true;
	}

	/// <summary>
	/// Counts 184-byte elements by plain division. For example, 368 bytes gives 2.
	/// </summary>
	internal static unsafe uint CountEntries184(std.FractionVector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) / 184) : 0);
	}

	internal static unsafe uint CountRecord16Entries(std.Record16Vector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) >> 4) : 0);
	}

	/// <summary>
	/// Has the same copy and return as MoveInts, with no owning vector. The count is signed, so a
	/// reversed range copies nothing.
	/// </summary>
	internal static unsafe int* MoveIntsForward(int* _First, int* _Last, int* _Dest)
	{
		int count = (int)((long)_Last - (long)_First >> 2);
		int byteCount = count * 4;
		long end = byteCount + (long)_Dest;
		if (count > 0)
		{
			memmove_s((void*)_Dest, (uint)byteCount, (void*)_First, (uint)byteCount);
		}
		return (int*)end;
	}

	/// <summary>
	/// The elements need no destruction, so only the block is deleted before all three header slots
	/// are zeroed.
	/// </summary>
	internal static unsafe void ClearAndFreeRecord4Buffer(std.Record4Vector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		if (first != 0U)
		{
			Module1.delete((void*)first);
		}
		*(int*)((long)self + 4L) = 0;
		*(int*)((long)self + 8L) = 0;
		*(int*)((long)self + 12L) = 0;
	}

	internal static unsafe uint CountRecord4Entries(std.Record4Vector* self)
	{
		uint first = (uint)(*(int*)((long)self + 4L));
		return (uint)((first != 0U) ? ((*(int*)((long)self + 8L) - (int)first) >> 2) : 0);
	}
}

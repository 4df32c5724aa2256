/*
 * Low-level helpers behind the map view's selection lists, delayed-draw queue, area outlines and
 * map bounds checks. They work directly on raw memory at fixed byte offsets. Vector-like headers
 * keep three 32-bit words at offsets 4, 8 and 12: the first element, one past the last element,
 * and the end of capacity. Counts come from the byte distance between the first two words, divided
 * by the element size. Clear routines free the first pointer and then zero all three words. The
 * list, tree and map iterators are a single 32-bit node address, and each element value sits 8
 * bytes into its node. The bounds tests compare hex coordinates with the document's border and
 * size, using half-open ranges.
 */
using System;

internal partial class Module1
{
    /// <summary>
    /// Writes the 4-byte word at _Val into _Count consecutive 4-byte slots starting at _Ptr, and
    /// returns the slot just past them. For example, _Count 3 fills _Ptr, _Ptr+4 and _Ptr+8, then
    /// returns _Ptr+12.
    /// </summary>
    internal static 
	unsafe MapEditor2.MultiSelectReserveItem** FillReserveItems(std.ItemList* a, MapEditor2.MultiSelectReserveItem** _Ptr, uint _Count, MapEditor2.MultiSelectReserveItem** _Val)  
    {	// copy _Count copies of _Val to raw memory at _Ptr, return end
    	uint _Cnt = _Count;
    	MapEditor2.MultiSelectReserveItem** _Next = _Ptr;
    	// The guard is needed because the do-while always runs its body once. With _Count 0 and no
    	// guard, it would write a slot and _Cnt would wrap to 4294967295.
    	if (0u < _Count)
    		do
    			{	// copy value to uninitialized array
    			*(int*)_Next = *(int*)_Val;
    			_Cnt = _Cnt - 1u;
    			_Next = (MapEditor2.MultiSelectReserveItem**)((int*)_Next + 1);
    			} while (0u < _Cnt);
    	// The end is computed from _Count rather than from _Next, but the two are equal once the
    	// loop finishes.
    	return (MapEditor2.MultiSelectReserveItem**)((int*)_Ptr + _Count);
    	}

    /// <summary>
    /// Releases the block at _Ptr through delete.
    /// </summary>
    internal static 
	unsafe void FreeSelectedItems(std.SelectedItemAllocator* a, MapEditor2.MultiSelectSelectedItem** _Ptr, uint __unnamed001)  
    {	// destroy object at _Ptr
    	delete(_Ptr);
    	}

    internal static 
	unsafe void FreeReserveItems(std.ReserveItemDeallocator* a, MapEditor2.MultiSelectReserveItem** _Ptr, uint __unnamed001)  
    {	// destroy object at _Ptr
    	delete(_Ptr);
    	}

    /// <summary>
    /// Works out the element count as the byte distance divided by 4, since each slot is one 32-bit
    /// pointer. It then moves the bytes with memmove_s, which tolerates overlapping ranges, and
    /// returns one past the last slot written. For example, ranges 12 bytes apart give _Num 3,
    /// _Count 12, and a result of _Ptr+12.
    /// </summary>
    internal static 
	unsafe MapEditor2.MultiSelectSelectedItem** CopySelectedItems(std.SelectedItemBuffer* a, MapEditor2.MultiSelectSelectedItem** _First, MapEditor2.MultiSelectSelectedItem** _Last, MapEditor2.MultiSelectSelectedItem** _Ptr)  
    {	// move [_First, _Last) to raw memory at _Ptr, destroying [_First, _Last)
    	uint _Num = (uint)(int)((nint)_Last - (nint)_First >> 2);
    	int _Count = (int)_Num * 4;
    	// An empty range skips memmove_s and returns _Ptr unchanged.
    	if (_Num > 0u)
    		memmove_s(_Ptr, (uint)_Count, _First, (uint)_Count);
    	return ((MapEditor2.MultiSelectSelectedItem**)((nint)_Ptr + _Count));
    	}

    /// <summary>
    /// The destination ends at _Dest, so it begins _Count bytes earlier, and that start is
    /// returned. For example, two slots with _Dest at address 100 are written to 92..99 and 92 is
    /// returned. This suits shifting a tail right to open a gap.
    /// </summary>
    internal static 
	unsafe MapEditor2.MultiSelectSelectedItem** CopySelectedItemsBackward(MapEditor2.MultiSelectSelectedItem** _First, MapEditor2.MultiSelectSelectedItem** _Last, MapEditor2.MultiSelectSelectedItem** _Dest)  
    {	// move [_First, _Last) backwards to [..., _Dest), destroying [_First, _Last)
    	int _Num = (int)((nint)_Last - (nint)_First >> 2);
    	int _Count = _Num * 4;
    	MapEditor2.MultiSelectSelectedItem** _Ptr = 
    		(MapEditor2.MultiSelectSelectedItem**)((nint)_Dest - _Count);
    	if (_Num > 0)
    		memmove_s(_Ptr, (uint)_Count, _First, (uint)_Count);
    	return (_Ptr);
    	}

    /// <summary>
    /// Same computation as CopySelectedItems, applied to reserve-item slots.
    /// </summary>
    internal static 
	unsafe MapEditor2.MultiSelectReserveItem** CopyReserveItems(std.ItemList* a, MapEditor2.MultiSelectReserveItem** _First, MapEditor2.MultiSelectReserveItem** _Last, MapEditor2.MultiSelectReserveItem** _Ptr)  
    {	// move [_First, _Last) to raw memory at _Ptr, destroying [_First, _Last)
    	uint _Num = (uint)(int)((nint)_Last - (nint)_First >> 2);
    	int _Count = (int)_Num * 4;
    	if (_Num > 0u)
    		memmove_s(_Ptr, (uint)_Count, _First, (uint)_Count);
    	return ((MapEditor2.MultiSelectReserveItem**)((nint)_Ptr + _Count));
    	}

    /// <summary>
    /// Same computation as CopySelectedItemsBackward, applied to reserve-item slots; it returns
    /// _Dest minus the moved byte count.
    /// </summary>
    internal static 
	unsafe MapEditor2.MultiSelectReserveItem** CopyReserveItemsBackward(MapEditor2.MultiSelectReserveItem** _First, MapEditor2.MultiSelectReserveItem** _Last, MapEditor2.MultiSelectReserveItem** _Dest)  
    {	// move [_First, _Last) backwards to [..., _Dest), destroying [_First, _Last)
    	int _Num = (int)((nint)_Last - (nint)_First >> 2);
    	int _Count = _Num * 4;
    	MapEditor2.MultiSelectReserveItem** _Ptr = 
    		(MapEditor2.MultiSelectReserveItem**)((nint)_Dest - _Count);
    	if (_Num > 0)
    		memmove_s(_Ptr, (uint)_Count, _First, (uint)_Count);
    	return (_Ptr);
    	}

    /// <summary>
    /// The cell must be a SourceGrid2.Cells.Real.Cell. Otherwise the cast throws
    /// InvalidCastException, and a null Value makes ToString throw.
    /// </summary>
    internal static 
	string GetCellText(SourceGrid2.Grid grid, int row, int col)  
    {
        return (((SourceGrid2.Cells.Real.Cell)grid.GetCell(row, col)).Value.ToString());
    }

    /// <summary>
    /// Parsing for XML
    /// </summary>
    internal static 
	unsafe void ApplyUnitResource(MapEditor2.UnitSelectSelectedItem* item, TXML.Node* node)  
    {
        // Read the unit data from XML
        ReadUnitAttributes((Logic.Extention.GameUnitInfo*)(*(int*)((nint)item + 16)), node);
        // Set Owner Id
        MapEditor2.DocResource_Unit* unitDocRes = 
            FindUnit(MapEditor2.MapEditor.Get.GetUnitsResources(), *(int*)((nint)item + 16));
        *(int*)((nint)item + 8) = *(int*)((nint)unitDocRes + 40);
    }

    /// <summary>
    /// Allocates a 20-byte item and copy-constructs it from item. If the constructor throws, the
    /// finally block frees the raw block so it does not leak. A null allocation yields a null
    /// result without calling the constructor.
    /// </summary>
    internal static 
	unsafe MapEditor2.MultiSelectSelectedItem* CreateUnitSelectItem(MapEditor2.UnitSelectSelectedItem* item)  
    {
        MapEditor2.UnitSelectSelectedItem* block = 
            (MapEditor2.UnitSelectSelectedItem*)@new(20u);
        bool constructed = false;
        MapEditor2.UnitSelectSelectedItem* result;
        try
        {
            result = block != null ? CopyConstructUnitSelectItem(block, item) : null;
            constructed = true;
        }
        finally
        {
            if (!constructed)
                delete(block);
        }
        // The pointer keeps the same address and is only retyped to MultiSelectSelectedItem for
        // the caller.
        return ((MapEditor2.MultiSelectSelectedItem*)result);
    	}

    /// <summary>
    /// Property dialog
    /// </summary>
    internal static 
	unsafe bool EditUnitDeployment(MapEditor2.UnitSelectSelectedItem* item)  
    {
        // The dialog gets the 32-bit value at offset 16 of the item, along with the constant 880.
        // Only when it returns true does the method look up that value's DocResource_Unit and copy
        // that resource's word at offset 40 into the item's offset 8. On false the item is left
        // unchanged.
        if (MapEditor2.PropertiesF.ShowDeployUnitProperties(*(int*)((nint)item + 16), 880))
        {
            MapEditor2.DocResource_Unit* unitDocRes = FindUnit(MapEditor2.MapEditor.Get.GetUnitsResources(), *(int*)((nint)item + 16));
            *(int*)((nint)item + 8) = *(int*)((nint)unitDocRes + 40);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The map spans the half-open range [mapBorderWidth, mapBorderWidth + mapSize.width). For example, with mapBorderWidth
    /// 2 and width 10, x from 2 to 11 is inside and 12 is outside.
    /// </summary>
    internal static 
	unsafe bool IsOutOfMapX(int x)  
    {
        MapEditor2.MapInfo* mapInfo = &GetMapDocument()->MapInfo;
        int _Left = mapInfo->mapBorderWidth;
        return !(x >= _Left && x < (int)mapInfo->mapSize.width + _Left);
    }

    /// <summary>
    /// The same half-open rule applies vertically, using mapBorderHeight and mapSize.height.
    /// </summary>
    internal static 
	unsafe bool IsOutOfMapY(int y)  
    {
        MapEditor2.MapInfo* mapInfo = &GetMapDocument()->MapInfo;
        int _Top = mapInfo->mapBorderHeight;
        // Example: with mapBorderHeight 1 and height 8, y from 1 to 8 is inside, while 0 and 9 are
        // outside.
        return !(y >= _Top && y < (int)mapInfo->mapSize.height + _Top);
    }

    /// <summary>
    /// Whether the hex position lies outside the map
    /// </summary>
    internal static 
	unsafe bool IsOutOfMap(int x, int y)  
    {
        // Combines the X and Y half-open tests for the current document's map. If x is left of the
        // border, the method returns true before reading any of the height fields. Example: border
        // 2×1 and size 10×8 give inside for (2,1) and (11,8), and outside for (12,1) and (2,9).
        MapEditor2.MapInfo* mapInfo = &GetMapDocument()->MapInfo;
        int _Left = mapInfo->mapBorderWidth;
        if (x >= _Left) {
            int _Top = mapInfo->mapBorderHeight;
            if (y >= _Top && x < (int)mapInfo->mapSize.width + _Left && y < (int)mapInfo->mapSize.height + _Top) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same test as the two-integer overload, but against a supplied MapInfo and Index instead of
    /// GetMapDocument().
    /// </summary>
    internal static 
	unsafe bool IsOutOfMap(MapEditor2.MapInfo* mapInfo, Base.Index* hex_index)  
    {
        int _Left = mapInfo->mapBorderWidth;
        if (hex_index->x >= _Left) {
            int _Top = mapInfo->mapBorderHeight;
            int _Y = hex_index->y;
            if (_Y >= _Top && hex_index->x < (int)mapInfo->mapSize.width + _Left && _Y < (int)mapInfo->mapSize.height + _Top) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Writes left minus right into result and returns result, so the call can be chained.
    /// </summary>
    internal static 
	unsafe Base.Index* SubtractIndexes(Base.Index* left, Base.Index* result, Base.Index* right)  
    {
        result->x = left->x - right->x;
        result->y = left->y - right->y;
        return result;
    }

    /// <summary>
    /// Returns the 32-bit integer stored at byte offset 184 of the terrain record.
    /// </summary>
    internal static 
	unsafe int GetTerrainFlags(MapEditor2.DocResource_Terrain* terrain)  
    {
        return (*(int*)((nint)terrain + 184));
    }

    /// <summary>
    /// Change the transparency of color
    /// </summary>
    internal static 
	System.Drawing.Color ScaleColorAlpha(System.Drawing.Color color, float factor)  
    {
        // The alpha is multiplied in double precision, truncated through uint, and then masked
        // with & 255 so only its low eight bits remain. Red, green and blue are kept as they are.
        // Example: A 200 with factor 0.5 gives alpha 100.
        return (System.Drawing.Color.FromArgb((int)(uint)(color.A * (double)factor) & 255, 
            color.R, 
            color.G, 
            color.B));
    }

    /// <summary>
    /// Copies the 32-bit word at offset 4 of the list into the caller's iterator, and returns that
    /// iterator so calls can be chained.
    /// </summary>
    internal static 
	unsafe std.RoadList.ListNodeLink* ReadListHead(std.RoadList* list, std.RoadList.ListNodeLink* iterator)  
    {
    	*(int*)iterator = *(int*)((nint)list + 4);
    	return (iterator);
    	}

    /// <summary>
    /// Same as ReadListHead: the word at offset 4 of the tree becomes the iterator's node address.
    /// </summary>
    internal static 
	unsafe std.RiverList.TreeIterator* ReadTreeRoot(std.RiverList* tree, std.RiverList.TreeIterator* iterator)  
    {
    	*(int*)iterator = *(int*)((nint)tree + 4);
    	return (iterator);
    	}

    /// <summary>
    /// Same pattern for the location map: the iterator is loaded from offset 4.
    /// </summary>
    internal static 
	unsafe std.AltLocationList.MapIterator* ReadMapRoot(std.AltLocationList* map, std.AltLocationList.MapIterator* iterator)  
    {
    	*(int*)iterator = *(int*)((nint)map + 4);
    	return (iterator);
    	}

    /// <summary>
    /// The first-element pointer lives at offset 4 of the vector header.
    /// </summary>
    internal static 
	unsafe std.PairVectorIterator* ReadFirstIterator(std.PairVector* vector, std.PairVectorIterator* iterator)  
    {	// make begin iterator
    	*(int*)iterator = *(int*)((nint)vector + 4);
    	return (iterator);
    	}

    /// <summary>
    /// The one-past-last pointer lives at offset 8, so comparing it with the begin iterator bounds
    /// a walk over the pairs.
    /// </summary>
    internal static 
	unsafe std.PairVectorIterator* ReadLastIterator(std.PairVector* vector, std.PairVectorIterator* iterator)  
    {	// make end iterator
    	*(int*)iterator = *(int*)((nint)vector + 8);
    	return (iterator);
    	}

    /// <summary>
    /// A null first pointer means no storage has been allocated, so the count is 0. Otherwise the
    /// byte span is shifted right by 4, because each DelayedDraw occupies 16 bytes. Example: a span
    /// of 48 bytes gives 3.
    /// </summary>
    internal static 
	unsafe uint GetDelayedDrawCount(std.DelayedDrawVector* vector)  
    {	// return length of sequence
    	uint _First = (uint)(*(int*)((nint)vector + 4));
    	if (_First == 0u)
    		return (0u);
    	else
    		return ((uint)(*(int*)((nint)vector + 8) - (int)_First >> 4));
    	}

    /// <summary>
    /// Empty either when no storage exists or when the span holds no whole 16-byte element.
    /// </summary>
    internal static 
	unsafe bool IsDelayedDrawEmpty(std.DelayedDrawVector* vector)  
    {	// test if sequence is empty
    	uint _First = (uint)(*(int*)((nint)vector + 4));
    	return (_First == 0u || (*(int*)((nint)vector + 8) - (int)_First >> 4) == 0);
    	}

    /// <summary>
    /// The element address is the first pointer plus _Pos×16, so _Pos 2 gives first+32. _Pos must
    /// be below GetDelayedDrawCount for the address to fall inside the elements.
    /// </summary>
    internal static 
	unsafe MapEditor2.MapView.DelayedDraw* GetDelayedDrawAt(std.DelayedDrawVector* vector, uint _Pos)  
    {	// subscript sequence
    	return ((MapEditor2.MapView.DelayedDraw*)((nint)(*(int*)((nint)vector + 4)) + (nint)(_Pos * 16u)));
    	}

    /// <summary>
    /// The iterator holds a node address, and the River value starts 8 bytes into that node.
    /// </summary>
    internal static 
	unsafe Logic.Extention.River* GetRiverFromIterator(std.RiverList.TreeIterator* iterator)  
    {	// return reference to value
    	return ((Logic.Extention.River*)(*(int*)iterator + 8));
    	}

    /// <summary>
    /// Two iterators are equal only when they hold the same node address; the values are not
    /// compared.
    /// </summary>
    internal static 
	unsafe bool IsTreeIteratorNotEqual(std.RiverList.TreeIterator* a, std.RiverList.TreeIterator* _Right)  
    {	// compare for non-equality
    	return (*(int*)a != *(int*)_Right);
    	}

    /// <summary>
    /// Same layout as the river tree: the Road value sits 8 bytes into the list node.
    /// </summary>
    internal static 
	unsafe Logic.Extention.Road* GetRoadFromIterator(std.RoadList.ListNodeLink* iterator)  
    {	// return reference to value
    	return ((Logic.Extention.Road*)(*(int*)iterator + 8));
    	}

    internal static 
	unsafe bool IsListIteratorNotEqual(std.RoadList.ListNodeLink* a, std.RoadList.ListNodeLink* _Right)  
    {	// compare for non-equality
    	return (*(int*)a != *(int*)_Right);
    	}

    /// <summary>
    /// The AltLocation value also sits at offset 8 of its node.
    /// </summary>
    internal static 
	unsafe Logic.Extention.AltLocation* GetAltLocationFromIterator(std.AltLocationList.MapIterator* iterator)  
    {	// return reference to value
    	return ((Logic.Extention.AltLocation*)(*(int*)iterator + 8));
    	}

    internal static 
	unsafe bool IsMapIteratorNotEqual(std.AltLocationList.MapIterator* a, std.AltLocationList.MapIterator* _Right)  
    {	// compare for non-equality
    	return (*(int*)a != *(int*)_Right);
    	}

    /// <summary>
    /// Tree nodes keep their left link at offset 0, parent link at offset 4 and right link at
    /// offset 8. These accessors return the address of each slot, so callers can rewrite links in
    /// place.
    /// </summary>
    internal static 
	unsafe std.TreeNodeBase._Node** GetParentLink(std.TreeNodeBase._Node* _Pnode)  
        {return ((std.TreeNodeBase._Node**)((nint)_Pnode + 4));}

    internal static 
	unsafe std.TreeNodeBase._Node** GetLeftLink(std.TreeNodeBase._Node* _Pnode)  
        {return ((std.TreeNodeBase._Node**)_Pnode);}

    internal static 
	unsafe std.TreeNodeBase._Node** GetRightLink(std.TreeNodeBase._Node* _Pnode)  
        {return ((std.TreeNodeBase._Node**)((nint)_Pnode + 8));}

    /// <summary>
    /// Points at the single byte at offset 33 of the node, read as the node's nil marker.
    /// </summary>
    internal static 
	unsafe sbyte* GetIsNilFlag(std.TreeNodeBase._Node* _Pnode)  
        {return ((sbyte*)((nint)_Pnode + 33));}

    /// <summary>
    /// The head node's address is stored at offset 4 of the tree. The root is kept in the head
    /// node's parent slot at offset 4, the same slot GetParentLink would return for the head.
    /// </summary>
    internal static 
	unsafe std.TreeNodeBase._Node** GetRootLink(std.TreeRootHolder* tree)  
    {	// return pointer to root link of head node
    	return ((std.TreeNodeBase._Node**)(*(int*)((nint)tree + 4) + 4));
    	}

    internal static 
	unsafe void FreeDelayedDraws(std.DelayedDrawAllocator* a, MapEditor2.MapView.DelayedDraw* _Ptr, uint __unnamed001)  
    {	// destroy object at _Ptr
    	delete(_Ptr);
    	}

    /// <summary>
    /// Copies 16-byte records front to back as four 32-bit words each, and returns the end of the
    /// written range. Because it reads forward, a destination that overlaps the source and starts
    /// after _First would overwrite source elements before they are read. CopyDelayedDrawsBackward
    /// covers that direction.
    /// </summary>
    internal static 
	unsafe MapEditor2.MapView.DelayedDraw* CopyDelayedDraws(MapEditor2.MapView.DelayedDraw* _First, MapEditor2.MapView.DelayedDraw* _Last, MapEditor2.MapView.DelayedDraw* _Dest)  
    {	// move [_First, _Last) forwards to _Dest
    	MapEditor2.MapView.DelayedDraw* _Next = _Dest;
    	for (MapEditor2.MapView.DelayedDraw* _Ptr = _First; (nint)_Ptr != (nint)_Last; 
    		_Ptr = (MapEditor2.MapView.DelayedDraw*)((nint)_Ptr + 16))
    		{	// move next element
    		int* _Src = (int*)_Ptr;
    		int* _Dst = (int*)_Next;
    		_Dst[0] = _Src[0];
    		_Dst[1] = _Src[1];
    		_Dst[2] = _Src[2];
    		_Dst[3] = _Src[3];
    		_Next = (MapEditor2.MapView.DelayedDraw*)((nint)_Next + 16);
    		}
    	return (_Next);
    	}

    /// <summary>
    /// Writes the four words of _Val into every 16-byte slot in [_First, _Last); an empty range
    /// writes nothing.
    /// </summary>
    internal static 
	unsafe void FillDelayedDraws(MapEditor2.MapView.DelayedDraw* _First, MapEditor2.MapView.DelayedDraw* _Last, MapEditor2.MapView.DelayedDraw* _Val)  
    {	// copy _Val through [_First, _Last)
    	int* _Src = (int*)_Val;
    	while ((nint)_First != (nint)_Last)
    		{	// copy value _Val to [_First, ...) element
    		int* _Dst = (int*)_First;
    		_Dst[0] = _Src[0];
    		_Dst[1] = _Src[1];
    		_Dst[2] = _Src[2];
    		_Dst[3] = _Src[3];
    		_First = (MapEditor2.MapView.DelayedDraw*)((nint)_First + 16);
    		}
    	}

    /// <summary>
    /// Both pointers step back 16 bytes before each copy, so the last element is moved first and
    /// the lowest written address is returned. Example: two elements with _Dest at offset 64 are
    /// written to 48..63, then 32..47, and 32 is returned.
    /// </summary>
    internal static 
	unsafe MapEditor2.MapView.DelayedDraw* CopyDelayedDrawsBackward(MapEditor2.MapView.DelayedDraw* _First, MapEditor2.MapView.DelayedDraw* _Last, MapEditor2.MapView.DelayedDraw* _Dest, std.random_access_iterator_tag _First_dest_cat, std._Undefined_move_tag __unnamed004, std._Range_checked_iterator_tag __unnamed005)  
    {	// move [_First, _Last) backwards to [..., _Dest)
    	MapEditor2.MapView.DelayedDraw* _Next = _Dest;
    	MapEditor2.MapView.DelayedDraw* _Ptr = _Last;
    	if ((nint)_First != (nint)_Last)
    		do
    			{	// move prev element
    			_Ptr = (MapEditor2.MapView.DelayedDraw*)((nint)_Ptr - 16);
    			_Next = (MapEditor2.MapView.DelayedDraw*)((nint)_Next - 16);
    			int* _Src = (int*)_Ptr;
    			int* _Dst = (int*)_Next;
    			_Dst[0] = _Src[0];
    			_Dst[1] = _Src[1];
    			_Dst[2] = _Src[2];
    			_Dst[3] = _Src[3];
    			} while ((nint)_Ptr != (nint)_First);
    	return (_Next);
    	}

    /// <summary>
    /// A null _Ptr skips the copy but still counts as done. The finally block frees the storage
    /// only if the copy did not complete.
    /// </summary>
    internal static 
	unsafe void ConstructDelayedDraw(std.DelayedDrawAllocator* a, MapEditor2.MapView.DelayedDraw* _Ptr, MapEditor2.MapView.DelayedDraw* _Val)  
    {	// construct object at _Ptr with _Val
    	void* _Vptr = _Ptr;
    	bool _Done = false;
    	try {
    		if (_Ptr != null)
    			{
    			int* _Dst = (int*)_Ptr;
    			int* _Src = (int*)_Val;
    			_Dst[0] = _Src[0];
    			_Dst[1] = _Src[1];
    			_Dst[2] = _Src[2];
    			_Dst[3] = _Src[3];
    			}
    		_Done = true;
    		}
    	finally
    		{	// delete storage if construction failed
    		if (!_Done)
    			delete(_Ptr, _Vptr);
    		}
    	}

    /// <summary>
    /// Each axis is checked against the half-open range from 0 to size. Example: size (10,5)
    /// accepts (9,4) but rejects (10,0) and (-1,0).
    /// </summary>
    internal static 
	unsafe bool IsIndexInBounds(Base.Index* size, Base.Index* idx)  
    {	// test if idx in [0, size)
    	int _Left = idx->x;
    	int _Top = idx->y;
    	return (0 <= _Left && 0 <= _Top && _Left < size->x && _Top < size->y);
    	}

    /// <summary>
    /// Zeros the three pointer words without freeing anything, so it fits only an outline whose
    /// words do not yet own a buffer. It returns outline for chaining.
    /// </summary>
    internal static 
	unsafe MapEditor2.AreaOutline* ResetAreaOutline(MapEditor2.AreaOutline* outline)  
    {
        *(int*)((nint)outline + 4) = 0;
        *(int*)((nint)outline + 8) = 0;
        *(int*)((nint)outline + 12) = 0;
        return (outline);
    }

    /// <summary>
    /// Frees the buffer at offset 4 when it is non-null, then zeros all three words. A second call
    /// therefore sees a null pointer and frees nothing.
    /// </summary>
    internal static 
	unsafe void ClearAreaOutline(MapEditor2.AreaOutline* outline)  
    {
        uint _Ptr = (uint)(*(int*)((nint)outline + 4));
        if (_Ptr != 0u)
            delete((void*)_Ptr);
        *(int*)((nint)outline + 4) = 0;
        *(int*)((nint)outline + 8) = 0;
        *(int*)((nint)outline + 12) = 0;
    }

    /// <summary>
    /// Pair elements are 8 bytes wide, hence the shift by 3 when measuring the span.
    /// </summary>
    internal static 
	unsafe bool IsPairVectorEmpty(std.PairVector* vector)  
    {	// test if vector is empty
    	uint _First = (uint)(*(int*)((nint)vector + 4));
    	return (_First == 0u || (*(int*)((nint)vector + 8) - (int)_First >> 3) == 0);
    	}

    /// <summary>
    /// Each outline item owns an IntVector at offset 4, so DestroyOutlineItems runs over [first,
    /// last) before the array itself is deleted. The vector header doubles as the allocator
    /// argument.
    /// </summary>
    internal static 
	unsafe void ClearOutlineVector(std.OutlineVector* vector)  
    {	// destroy and deallocate array
    	uint _Ptr = (uint)(*(int*)((nint)vector + 4));
    	if (_Ptr != 0u)
    		{	// something to deallocate
    		DestroyOutlineItems((std.OutlineItem*)_Ptr, (std.OutlineItem*)(*(int*)((nint)vector + 8)), (std.OutlineAllocator*)vector, default(std._Nonscalar_ptr_iterator_tag));
    		delete((void*)(*(int*)((nint)vector + 4)));
    		}
    	*(int*)((nint)vector + 4) = 0;
    	*(int*)((nint)vector + 8) = 0;
    	*(int*)((nint)vector + 12) = 0;
    	}

    /// <summary>
    /// Integer elements need no per-element teardown, so only the array is deleted before the
    /// header is zeroed.
    /// </summary>
    internal static 
	unsafe void ClearIntVector(std.IntVector* vector)  
    {	// destroy and deallocate array
    	uint _Ptr = (uint)(*(int*)((nint)vector + 4));
    	if (_Ptr != 0u)
    		{
    		delete((void*)_Ptr);
    		}
    	*(int*)((nint)vector + 4) = 0;
    	*(int*)((nint)vector + 8) = 0;
    	*(int*)((nint)vector + 12) = 0;
    	}

    internal static 
	unsafe void FreeHexNeighbours(std.HexNeighbourAllocator* a, MapEditor2.AreaOutline.HexAndNeighbours* _Ptr, uint __unnamed001)  
    {	// destroy object at _Ptr
    	delete(_Ptr);
    	}

    /// <summary>
    /// Outline items are 20 bytes, which is not a power of two, so the span is divided rather than
    /// shifted. Example: a span of 60 bytes gives 3.
    /// </summary>
    internal static 
	unsafe uint GetOutlineCount(std.OutlineVector* vector)  
    {	// return length of sequence
    	uint _First = (uint)(*(int*)((nint)vector + 4));
    	if (_First == 0u)
    		return (0u);
    	else
    		return ((uint)((*(int*)((nint)vector + 8) - (int)_First) / 20));
    	}

    /// <summary>
    /// Only runs DestroyOutlineItems over [_First, _Last); it neither assigns values nor frees the
    /// array.
    /// </summary>
    internal static 
	unsafe void AssignOutlineRange(std.OutlineVector* vector, std.OutlineItem* _First, std.OutlineItem* _Last)  
    {	// destroy [_First, _Last)
    	DestroyOutlineItems(_First, _Last, (std.OutlineAllocator*)vector, default(std._Nonscalar_ptr_iterator_tag));
    	}

    internal static 
	unsafe void FreeOutlineItems(std.OutlineAllocator* a, std.OutlineItem* _Ptr, uint __unnamed001)  
    {	// destroy object at _Ptr
    	delete(_Ptr);
    	}

    /// <summary>
    /// Elements are 4 bytes, so the span is shifted right by 2; a null first pointer yields 0.
    /// </summary>
    internal static 
	unsafe uint GetIntVectorCount(std.IntVector* vector)  
    {	// return length of sequence
    	uint _First = (uint)(*(int*)((nint)vector + 4));
    	if (_First == 0u)
    		return (0u);
    	else
    		return ((uint)(*(int*)((nint)vector + 8) - (int)_First >> 2));
    	}

    /// <summary>
    /// The header is zeroed first, so a zero capacity or a thrown length error leaves a valid empty
    /// vector. Zero capacity returns false without allocating. The limit 1073741823 keeps
    /// _Capacity×4 bytes within 32 bits. On success the first and last pointers both point at the
    /// buffer and the end pointer at buffer+_Capacity, giving size 0.
    /// </summary>
    internal static 
	unsafe bool AllocateIntVector(std.IntVector* vector, uint _Capacity)  
    {	// allocate array with _Capacity elements
    	*(int*)((nint)vector + 4) = 0;
    	*(int*)((nint)vector + 8) = 0;
    	*(int*)((nint)vector + 12) = 0;
    	if (_Capacity == 0u)
    		return (false);
    	if (1073741823u < _Capacity)
    		ThrowLengthError();
    		// result too long
    	uint* _Ptr = AllocateUintBuffer((std.UintAllocator*)vector, _Capacity);
    	*(int*)((nint)vector + 4) = (int)_Ptr;
    	*(int*)((nint)vector + 8) = (int)_Ptr;
    	*(int*)((nint)vector + 12) = (int)(_Ptr + _Capacity);
    		// allocated _Ptr array, then set end
    	return (true);
    	}

    /// <summary>
    /// Same teardown as ClearIntVector: delete a non-null array, then zero all three words.
    /// </summary>
    internal static 
	unsafe void FreeIntVector(std.IntVector* vector)  
    {	// destroy and deallocate array
    	uint _Ptr = (uint)(*(int*)((nint)vector + 4));
    	if (_Ptr != 0u)
    		{	// something to deallocate
    		delete((void*)_Ptr);
    		}
    	*(int*)((nint)vector + 4) = 0;
    	*(int*)((nint)vector + 8) = 0;
    	*(int*)((nint)vector + 12) = 0;
    	}

    internal static 
	unsafe void FreeUintBuffer(std.UintAllocator* a, uint* _Ptr, uint __unnamed001)  
    {	// destroy object at _Ptr
    	delete(_Ptr);
    	}

    /// <summary>
    /// The iterator holds a word pointer at offset 0 and a bit offset from 0 to 31 at offset 4. A
    /// forward move adds _Off to the bit offset, advances the pointer by four bytes per whole 32
    /// bits, and keeps the remainder. Example: bit 30 plus 5 gives 35, so the pointer moves one
    /// word and the bit becomes 3.
    /// </summary>
    internal static 
	unsafe std.BitIterator* AdvanceBitIterator(std.BitIterator* a, int _Off)  
    {	// add _Off, crossing word boundaries as needed
    	if (_Off == 0)
    		return (a);
    	uint _Newoff;
    	if (_Off < 0)
    		{	// subtract
    		uint _Xoff = (uint)(*(int*)((nint)a + 4));
    		// This branch runs only when the step back passes below bit 0 of the current word. If
    		// it stays in the word, for example bit 10 with _Off -4, the simple add below gives
    		// bit 6.
    		if (_Xoff < (uint)(-_Off))
    			{	// cross unit boundary
    			// The new offset is negative when viewed as signed. The pointer moves back 1 +
    			// ((-1 - _Newoff) >> 5) words, and the bit becomes _Newoff & 31. Example: bit 3
    			// with _Off -5 gives -2, so one word back and bit 30. Bit 3 with _Off -40 gives
    			// -37, so two words back and bit 27.
    			_Newoff = (uint)_Off + _Xoff;
    			*(int*)a += -4 - (int)((uint)(-1 - (int)_Newoff) >> 5 << 2);
    			*(int*)((nint)a + 4) = (int)(_Newoff & 31u);
    			return (a);
    			}
    		}
    		// a simple add, fall through
    	_Newoff = (uint)(_Off + *(int*)((nint)a + 4));
    	*(int*)a += (int)(_Newoff >> 5 << 2);
    	*(int*)((nint)a + 4) = (int)(_Newoff & 31u);
    	return (a);
    	}

    /// <summary>
    /// Compares only the word pointers at offset 0; the bit positions are not compared.
    /// </summary>
    internal static 
	unsafe bool BitReferencesDiffer(std.BitReference* a, std.BitReference* _Right)  
    {	// compare pointers, inequality
    	return (*(int*)a != *(int*)_Right);
    	}

    /// <summary>
    /// Same fill loop as FillReserveItems, for 32-bit unsigned values; _Count 0 writes nothing and
    /// returns _Ptr.
    /// </summary>
    internal static 
	unsafe uint* FillUints(std.IntVector* a, uint* _Ptr, uint _Count, uint* _Val)  
    {	// copy _Count copies of _Val to raw memory at _Ptr, return end
    	uint _Cnt = _Count;
    	uint* _Next = _Ptr;
    	if (0u < _Count)
    		do
    			{	// copy value to uninitialized array
    			*_Next = *_Val;
    			_Cnt = _Cnt - 1u;
    			_Next = _Next + 1;
    			} while (0u < _Cnt);
    	return (_Ptr + _Count);
    	}

    /// <summary>
    /// Hands the copy to UninitializedCopyIndexes, passing the pair vector as its allocator.
    /// </summary>
    internal static 
	unsafe Base.Index* MoveIndexRangeToBuffer(std.PairVector* a, std.IndexIterator _First, std.IndexIterator _Last, Base.Index* _Ptr)  
    {	// move [_First, _Last) to raw memory at _Ptr
    	return (UninitializedCopyIndexes(_First, _Last, _Ptr, (std.HexIndexAllocator*)a));
    	}

    /// <summary>
    /// Copies each 8-byte Index as its x and y words, front to back, and returns the end of the
    /// destination range.
    /// </summary>
    internal static 
	unsafe Base.Index* CopyIndexRange(Base.Index* _First, Base.Index* _Last, Base.Index* _Dest)  
    {	// move [_First, _Last) forwards to _Dest
    	Base.Index* _Ptr = _Dest;
    	if ((nint)_First != (nint)_Last)
    		do
    			{	// move value to [_Dest, ...)
    			*(int*)_Ptr = *(int*)_First;
    			*(int*)((nint)_Ptr + 4) = *(int*)((nint)_First + 4);
    			_Ptr = (Base.Index*)((nint)_Ptr + 8);
    			_First = (Base.Index*)((nint)_First + 8);
    			} while ((nint)_First != (nint)_Last);
    	return (_Ptr);
    	}

    /// <summary>
    /// Each 20-byte item's first word is copied directly, and its IntVector at offset 4 goes
    /// through CopyAssignVector. That is assignment into an existing vector, unlike the copy
    /// construction in ConstructOutlineItem.
    /// </summary>
    internal static 
	unsafe std.OutlineItem* CopyOutlineRange(std.OutlineItem* _First, std.OutlineItem* _Last, std.OutlineItem* _Dest)  
    {	// move [_First, _Last) forwards to _Dest
    	std.OutlineItem* _Ptr = _Dest;
    	if ((nint)_First != (nint)_Last)
    		do
    			{	// move value to [_Dest, ...)
    			*(int*)_Ptr = *(int*)_First;
    			CopyAssignVector((std.IntVector*)((nint)_Ptr + 4), (std.IntVector*)((nint)_First + 4));
    			_Ptr = (std.OutlineItem*)((nint)_Ptr + 20);
    			_First = (std.OutlineItem*)((nint)_First + 20);
    			} while ((nint)_First != (nint)_Last);
    	return (_Ptr);
    	}

    /// <summary>
    /// Moves whole 32-bit values with memmove_s, so overlapping ranges are allowed, and returns
    /// _Dest plus the byte count.
    /// </summary>
    internal static 
	unsafe uint* CopyUintsForward(uint* _First, uint* _Last, uint* _Dest)  
    {	// move [_First, _Last) forwards to _Dest
    	int _Num = (int)((nint)_Last - (nint)_First >> 2);
    	int _Count = _Num * 4;
    	if (_Num > 0)
    		memmove_s(_Dest, (uint)_Count, _First, (uint)_Count);
    	return ((uint*)((nint)_Dest + _Count));
    	}

    /// <summary>
    /// Same as CopyUintsForward; the vector argument is only there for the allocator-style
    /// signature.
    /// </summary>
    internal static 
	unsafe uint* CopyUintsToPointer(std.IntVector* a, uint* _First, uint* _Last, uint* _Ptr)  
    {	// move [_First, _Last) to raw memory at _Ptr
    	uint _Num = (uint)(int)((nint)_Last - (nint)_First >> 2);
    	int _Count = (int)_Num * 4;
    	if (_Num > 0u)
    		memmove_s(_Ptr, (uint)_Count, _First, (uint)_Count);
    	return ((uint*)((nint)_Ptr + _Count));
    	}

    /// <summary>
    /// The destination ends at _Dest and starts _Count bytes before it, which is the pointer
    /// returned.
    /// </summary>
    internal static 
	unsafe uint* CopyUintsBackward(uint* _First, uint* _Last, uint* _Dest)  
    {	// move [_First, _Last) backwards to [..., _Dest), destroying [_First, _Last)
    	int _Num = (int)((nint)_Last - (nint)_First >> 2);
    	int _Count = _Num * 4;
    	uint* _Ptr = (uint*)((nint)_Dest - _Count);
    	if (_Num > 0)
    		memmove_s(_Ptr, (uint)_Count, _First, (uint)_Count);
    	return (_Ptr);
    	}

    /// <summary>
    /// Each 16-byte record is copied as two 32-bit words at offsets 0 and 4, plus six single bytes
    /// at offsets 8 through 13. It returns the end of the destination.
    /// </summary>
    internal static 
	unsafe MapEditor2.AreaOutline.HexAndNeighbours* CopyHexNeighbours(MapEditor2.AreaOutline.HexAndNeighbours* _First, 
		MapEditor2.AreaOutline.HexAndNeighbours* _Last, 
		MapEditor2.AreaOutline.HexAndNeighbours* _Dest, std.random_access_iterator_tag __unnamed003, 
		std._Nonscalar_ptr_iterator_tag __unnamed004, std._Range_checked_iterator_tag __unnamed005)  
    {	// move [_First, _Last) forwards to _Dest
    	for (; (nint)_First != (nint)_Last; 
    		_First = (MapEditor2.AreaOutline.HexAndNeighbours*)((nint)_First + 16))
    		{	// move a value
    		*(int*)_Dest = *(int*)_First;
    		*(int*)((nint)_Dest + 4) = *(int*)((nint)_First + 4);
    		*(byte*)((nint)_Dest + 8) = *(byte*)((nint)_First + 8);
    		*(byte*)((nint)_Dest + 9) = *(byte*)((nint)_First + 9);
    		*(byte*)((nint)_Dest + 10) = *(byte*)((nint)_First + 10);
    		*(byte*)((nint)_Dest + 11) = *(byte*)((nint)_First + 11);
    		*(byte*)((nint)_Dest + 12) = *(byte*)((nint)_First + 12);
    		*(byte*)((nint)_Dest + 13) = *(byte*)((nint)_First + 13);
    		_Dest = (MapEditor2.AreaOutline.HexAndNeighbours*)((nint)_Dest + 16);
    		}
    	return (_Dest);
    	}

    /// <summary>
    /// Writes the same fields as CopyHexNeighbours from _Val into every record in the range.
    /// </summary>
    internal static 
	unsafe void FillHexNeighbours(MapEditor2.AreaOutline.HexAndNeighbours* _First, MapEditor2.AreaOutline.HexAndNeighbours* _Last, 
		MapEditor2.AreaOutline.HexAndNeighbours* _Val)  
    {	// assign _Val through [_First, _Last)
    	for (; (nint)_First != (nint)_Last; 
    		_First = (MapEditor2.AreaOutline.HexAndNeighbours*)((nint)_First + 16))
    		{	// assign a value
    		*(int*)_First = *(int*)_Val;
    		*(int*)((nint)_First + 4) = *(int*)((nint)_Val + 4);
    		*(byte*)((nint)_First + 8) = *(byte*)((nint)_Val + 8);
    		*(byte*)((nint)_First + 9) = *(byte*)((nint)_Val + 9);
    		*(byte*)((nint)_First + 10) = *(byte*)((nint)_Val + 10);
    		*(byte*)((nint)_First + 11) = *(byte*)((nint)_Val + 11);
    		*(byte*)((nint)_First + 12) = *(byte*)((nint)_Val + 12);
    		*(byte*)((nint)_First + 13) = *(byte*)((nint)_Val + 13);
    		}
    	}

    /// <summary>
    /// Walks both ranges back from their ends in 20-byte steps. Per item it swaps the word at
    /// offset 0 and the words at offsets 8, 12 and 16. It returns the lowest _Dest position
    /// reached. Example: one item with _Dest at 40 swaps with the item at 20..39 and returns 20.
    /// </summary>
    internal static 
	unsafe std.OutlineItem* SwapOutlineRanges(std.OutlineItem* _First, std.OutlineItem* _Last, std.OutlineItem* _Dest, std.random_access_iterator_tag __unnamed003, 
		std._Swap_move_tag __unnamed004, std._Range_checked_iterator_tag __unnamed005)  
    {	// swap [_First, _Last) backwards with [..., _Dest)
    	if ((nint)_First != (nint)_Last)
    		do
    			{	// swap a pair of elements
    			_Last = (std.OutlineItem*)((nint)_Last - 20);
    			_Dest = (std.OutlineItem*)((nint)_Dest - 20);
    			int _Temp1 = *(int*)_Dest;
    			*(int*)_Dest = *(int*)_Last;
    			*(int*)_Last = _Temp1;
    			int _Temp2 = *(int*)((nint)_Dest + 8);
    			*(int*)((nint)_Dest + 8) = *(int*)((nint)_Last + 8);
    			*(int*)((nint)_Last + 8) = _Temp2;
    			int _Temp3 = *(int*)((nint)_Dest + 12);
    			*(int*)((nint)_Dest + 12) = *(int*)((nint)_Last + 12);
    			*(int*)((nint)_Last + 12) = _Temp3;
    			int _Temp4 = *(int*)((nint)_Dest + 16);
    			*(int*)((nint)_Dest + 16) = *(int*)((nint)_Last + 16);
    			*(int*)((nint)_Last + 16) = _Temp4;
    			} while ((nint)_Last != (nint)_First);
    	return (_Dest);
    	}

    /// <summary>
    /// Copies the first word, then copy-constructs the IntVector at offset 4. If that throws, the
    /// finally block deletes the storage. A null _Ptr constructs nothing.
    /// </summary>
    internal static 
	unsafe void ConstructOutlineItem(std.OutlineAllocator* a, std.OutlineItem* _Ptr, std.OutlineItem* _Val)  
    {	// construct object at _Ptr with _Val
    	void* _Vptr = _Ptr;
    	bool _Done = false;
    	try {
    		if (_Ptr != null)
    			{
    			*(int*)_Ptr = *(int*)_Val;
    			CopyConstructIntVector((std.IntVector*)((nint)_Ptr + 4), (std.IntVector*)((nint)_Val + 4));
    			}
    		_Done = true;
    		}
    	finally
    		{	// delete storage if construction failed
    		if (!_Done)
    			delete(_Ptr, _Vptr);
    		}
    	}
}

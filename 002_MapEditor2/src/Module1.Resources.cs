internal partial class Module1
{
    /// <summary>
    /// Writes the pointer stored at *_Val into each of _Count consecutive 4-byte slots starting at
    /// _Ptr, then returns the slot just past the last one written. For example, with _Count = 3 the
    /// slots _Ptr, _Ptr+4 and _Ptr+8 receive the value, and the result is _Ptr+12. With _Count = 0
    /// nothing is written and _Ptr itself is returned.
    /// </summary>
    internal static unsafe MapEditor2.ResourceInfo** FillResourceInfos(std.NativeList* self, MapEditor2.ResourceInfo** _Ptr, uint _Count, MapEditor2.ResourceInfo** _Val)
    {
        MapEditor2.ResourceInfo** cursor;
        uint remaining = _Count;
        cursor = _Ptr;
        // The do/while runs its body before testing, so this guard is what keeps a zero count from
        // writing one slot and wrapping remaining below zero.
        if (0u < _Count)
        {
            do
            {
                *(int*)cursor = *(int*)_Val;
                remaining = remaining - 1u;
                cursor = (MapEditor2.ResourceInfo**)((nint)cursor + 4);
            } while (remaining > 0u);
        }

        // The result is computed from _Count rather than from cursor, so it is correct whether or
        // not the loop ran.
        return (MapEditor2.ResourceInfo**)((int)(_Count * 4u) + (nint)_Ptr);
    }

    /// <summary>
    /// Frees the whole pointer buffer with delete; count is not consulted, so the caller must pass
    /// the pointer exactly as it was allocated.
    /// </summary>
    internal static unsafe void DeallocateResourceInfos(std.ResourceInfoAllocator* self, MapEditor2.ResourceInfo** _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Copies the pointer range [_First, _Last) to _Ptr with memmove_s, which tolerates overlapping
    /// source and destination. It returns the end of the written block. The element count is the
    /// byte distance shifted right by 2, because each element is a 4-byte pointer. For example, a
    /// 20-byte span is 5 pointers, which copies 20 bytes and returns _Ptr+20.
    /// </summary>
    internal static unsafe MapEditor2.ResourceInfo** CopyResourceInfos(std.NativeList* self, MapEditor2.ResourceInfo** _First, MapEditor2.ResourceInfo** _Last, MapEditor2.ResourceInfo** _Ptr)
    {
        int byteCount;
        uint count = (uint)(int)((nint)_Last - (nint)_First >> 2);
        byteCount = (int)count * 4;
        nint end = byteCount + (nint)_Ptr;
        // An empty range skips memmove_s but still returns _Ptr+0, so callers can chain the
        // result.
        if (count > 0u) {
            memmove_s(_Ptr, (uint)byteCount, _First, (uint)byteCount);
        }

        return (MapEditor2.ResourceInfo**)end;
    }

    /// <summary>
    /// Treats _Dest as the end of the destination and places the block so that it finishes there.
    /// It returns where the block now starts. For example, 3 pointers copied to _Dest yield start =
    /// _Dest-12. Because memmove_s handles overlap, this works when shifting elements toward higher
    /// addresses within one buffer.
    /// </summary>
    internal static unsafe MapEditor2.ResourceInfo** CopyResourceInfosBackward(MapEditor2.ResourceInfo** _First, MapEditor2.ResourceInfo** _Last, MapEditor2.ResourceInfo** _Dest)
    {
        int byteCount;
        MapEditor2.ResourceInfo** start;
        int count = (int)((nint)_Last - (nint)_First >> 2);
        byteCount = count * 4;
        start = (MapEditor2.ResourceInfo**)((nint)_Dest - byteCount);
        if (count > 0) {
            memmove_s(start, (uint)byteCount, _First, (uint)byteCount);
        }

        return start;
    }

    /// <summary>
    /// Two iterators differ exactly when the element pointer held in their first 4 bytes differs.
    /// No other state is compared.
    /// </summary>
    internal static unsafe bool ResourceInfoIteratorsDiffer(std.ResourceInfoIterator* self, std.ResourceInfoIterator* _Right)
    {
        return *(int*)self != *(int*)_Right;
    }

    /// <summary>
    /// A proxy's cleanup consists only of destroying the FractionTemplateID at its start. The ints
    /// that follow it need no teardown.
    /// </summary>
    internal static unsafe void DestroyFractionTemplateProxy(MapEditor2.FractionTemplateProxy* self)
    {
        DestroyFractionTemplateID((Logic.FractionTemplateID*)self);
    }

    /// <summary>
    /// The vector keeps three pointers: first at +4, last at +8 and end of storage at +12. Elements
    /// are 92 bytes each, so the count is (last-first)/92. For example, a 184-byte span gives 2. A
    /// null first pointer means no buffer was ever allocated and counts as 0.
    /// </summary>
    internal static unsafe uint CountFractionTemplates(std.FractionTemplateVector* self)
    {
        uint first = (uint)(*(int*)((nint)self + 4));
        if (first == 0u) {
            return 0u;
        }

        return (uint)((*(int*)((nint)self + 8) - (int)first) / 92);
    }

    internal static unsafe bool FractionTemplateIteratorsDiffer(std.FractionTemplateIterator* self, std.FractionTemplateIterator* _Right)
    {
        return *(int*)self != *(int*)_Right;
    }

    /// <summary>
    /// Runs the ID destructor on every 92-byte element in [_First, _Last) without freeing memory.
    /// The caller keeps ownership of the storage and must release it separately.
    /// </summary>
    internal static unsafe void DestroyFractionTemplateRange(std.FractionTemplateVector* self, MapEditor2.FractionTemplateProxy* _First, MapEditor2.FractionTemplateProxy* _Last)
    {
        MapEditor2.FractionTemplateProxy* cursor = _First;
        if ((nint)_First != (nint)_Last)
        {
            do
            {
               DestroyFractionTemplateID((Logic.FractionTemplateID*)cursor);
               cursor = (MapEditor2.FractionTemplateProxy*)((nint)cursor + 92);
            } while ((nint)cursor != (nint)_Last);
        }
    }

    /// <summary>
    /// Destroys every live element, frees the buffer and then resets first, last and end to null.
    /// After this the vector reads as empty with no storage, and CountFractionTemplates returns 0.
    /// </summary>
    internal static unsafe void ClearFractionTemplates(std.FractionTemplateVector* self)
    {
        MapEditor2.FractionTemplateProxy* cursor;
        MapEditor2.FractionTemplateProxy* start;
        MapEditor2.FractionTemplateProxy* end;

        uint first = (uint)(*(int*)((nint)self + 4));
        if (first != 0u)
        {
            end = (MapEditor2.FractionTemplateProxy*)*(int*)((nint)self + 8);
            start = (MapEditor2.FractionTemplateProxy*)first;
            cursor = start;
            if ((nint)start != (nint)end)
            {
                do
                {
                    DestroyFractionTemplateID((Logic.FractionTemplateID*)cursor);
                    cursor = (MapEditor2.FractionTemplateProxy*)((nint)cursor + 92);
                } while ((nint)cursor != (nint)end);
            }

            // The buffer is freed only after every element has been destroyed, because the
            // destructors read memory inside it.
            delete(*(int*)((nint)self + 4));
        }

        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(int*)((nint)self + 12) = 0;
    }

    /// <summary>
    /// Releases a proxy buffer with delete. The count argument is ignored.
    /// </summary>
    internal static unsafe void DeallocateFractionTemplates(std.FractionTemplateAllocator* self, MapEditor2.FractionTemplateProxy* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Hands the copy to UninitializedCopyFractionTemplates, passing the vector itself as its
    /// allocator, and returns whatever end pointer that call produces.
    /// </summary>
    internal static unsafe MapEditor2.FractionTemplateProxy* CopyFractionTemplatesTo(std.FractionTemplateVector* self, std.FractionTemplateConstIterator _First, std.FractionTemplateConstIterator _Last, MapEditor2.FractionTemplateProxy* _Ptr)
    {
        return UninitializedCopyFractionTemplates(_First, _Last, _Ptr, (std.FractionTemplateAllocator*)(self));
    }

    /// <summary>
    /// Assigns *_Val to every element in [_First, _Last). The ID goes through
    /// AssignFractionTemplateID, and the two plain ints at +84 and +88 are copied directly. The
    /// pointers into _Val are computed once, outside the loop.
    /// </summary>
    internal static unsafe void FillFractionTemplates(MapEditor2.FractionTemplateProxy* _First, MapEditor2.FractionTemplateProxy* _Last, MapEditor2.FractionTemplateProxy* _Val)
    {
        MapEditor2.FractionTemplateProxy* cursor = _First;
        if ((nint)_First != (nint)_Last)
        {
            MapEditor2.FractionTemplateProxy* secondValue;
            MapEditor2.FractionTemplateProxy* firstValue;
            firstValue = (MapEditor2.FractionTemplateProxy*)((nint)_Val + 84);
            secondValue = (MapEditor2.FractionTemplateProxy*)((nint)_Val + 88);
            do
            {
                AssignFractionTemplateID((Logic.FractionTemplateID*)cursor, (Logic.FractionTemplateID*)_Val);
                *(int*)((nint)cursor + 88 - 4) = *(int*)firstValue;
                *(int*)((nint)cursor + 88) = *(int*)secondValue;
                cursor = (MapEditor2.FractionTemplateProxy*)((nint)cursor + 92);
            } while ((nint)cursor != (nint)_Last);
        }
    }

    /// <summary>
    /// Copies [_First, _Last) so that it ends at _Dest, working from the last element down. This
    /// order makes it correct when the destination overlaps the source at a higher address. It
    /// returns the first destination element. The source and target cursors move in lockstep, so
    /// target+offset, where offset = _Last-_Dest, always addresses the current source element.
    /// Reading +84 through that sum is therefore the same as reading source+84.
    /// </summary>
    internal static unsafe MapEditor2.FractionTemplateProxy* CopyFractionTemplatesBackward(MapEditor2.FractionTemplateProxy* _First, MapEditor2.FractionTemplateProxy* _Last, MapEditor2.FractionTemplateProxy* _Dest, std.random_access_iterator_tag category, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag checkedTag)
    {
        MapEditor2.FractionTemplateProxy* target = _Dest;
        MapEditor2.FractionTemplateProxy* source = _Last;
        // An empty range returns _Dest unchanged, because the loop never runs.
        if ((nint)_First != (nint)_Last)
        {
            int offset = (int)((nint)_Last - (nint)_Dest);
            do
            {
                source = (MapEditor2.FractionTemplateProxy*)((nint)source - 92);
                target = (MapEditor2.FractionTemplateProxy*)((nint)target - 92);
                AssignFractionTemplateID((Logic.FractionTemplateID*)target, (Logic.FractionTemplateID*)source);
                *(int*)((nint)target + 84) = *(int*)((nint)target + offset + 84);
                *(int*)((nint)target + 88) = *(int*)((nint)source + 88);
            } while ((nint)source != (nint)_First);
        }

        return target;
    }

    internal static unsafe void DestroyEffectType(MapEditor2.EffectType* self)
    {
        DestroyString((std.NativeString*)(self));
    }

    /// <summary>
    /// Copies a value field by field: int at +0, float at +4, string at +8, PerkPropertyVector at
    /// +36 and int at +52. The string and vector use their own assignment routines so that their
    /// owned buffers are duplicated rather than aliased. Returns self so that calls can be chained.
    /// </summary>
    internal static unsafe MapEditor2.PerkProperty.PropertyValue* AssignPropertyValue(MapEditor2.PerkProperty.PropertyValue* self, MapEditor2.PerkProperty.PropertyValue* other)
    {
        *(int*)((nint)self) = *(int*)((nint)other);
        *(float*)((nint)self + 4) = *(float*)((nint)other + 4);
        AssignString((std.NativeString*)((nint)self + 8), (std.NativeString*)((nint)other + 8));
        AssignPerkPropertyVector((std.PerkPropertyVector*)((nint)self + 36), (std.PerkPropertyVector*)((nint)other + 36));
        *(int*)((nint)self + 52) = *(int*)((nint)other + 52);
        return self;
    }

    /// <summary>
    /// Perk properties are 84 bytes each, laid out as a 28-byte string followed by a 56-byte
    /// PropertyValue. The vector is empty when it has no buffer or when last equals first.
    /// </summary>
    internal static unsafe bool IsPerkPropertyVectorEmpty(std.PerkPropertyVector* self)
    {
        uint first = (uint)(*(int*)((nint)self + 4));
        return first == 0u || (*(int*)((nint)self + 8) - (int)first) / 84 == 0;
    }

    /// <summary>
    /// Forward element-wise copy of [_First, _Last) to _Dest, which returns the destination end.
    /// Because target and source advance together, target+offset, with offset = _First-_Dest, is
    /// the current source. The value at +28 is therefore taken from the source element. Forward
    /// order suits a destination that lies before or apart from the source.
    /// </summary>
    internal static unsafe MapEditor2.PerkProperty* CopyPerkProperties(MapEditor2.PerkProperty* _First, MapEditor2.PerkProperty* _Last, MapEditor2.PerkProperty* _Dest)
    {
        MapEditor2.PerkProperty* target = _Dest;
        MapEditor2.PerkProperty* source = _First;
        if ((nint)_First != (nint)_Last)
        {
            int offset = (int)((nint)_First - (nint)_Dest);
            do
            {
                AssignString((std.NativeString*)target, (std.NativeString*)source);
                AssignPropertyValue((MapEditor2.PerkProperty.PropertyValue*)((nint)target + 28), (MapEditor2.PerkProperty.PropertyValue*)((nint)target + offset + 28));
                target = (MapEditor2.PerkProperty*)((nint)target + 84);
                source = (MapEditor2.PerkProperty*)((nint)source + 84);
            } while ((nint)source != (nint)_Last);
        }

        return target;
    }

    /// <summary>
    /// Assigns *_Val to every element in [_First, _Last). target points at +36 of the current
    /// element, the string inside its PropertyValue (+28, then +8). Relative to it, target-8 is the
    /// int at +28, target-4 is the float at +32, target+28 is the vector at +64 and target+44 is
    /// the int at +80. This matches the PropertyValue layout used by AssignPropertyValue.
    /// </summary>
    internal static unsafe void FillPerkProperties(MapEditor2.PerkProperty* _First, MapEditor2.PerkProperty* _Last, MapEditor2.PerkProperty* _Val)
    {
        if ((nint)_First != (nint)_Last)
        {
            MapEditor2.PerkProperty* target;
            MapEditor2.PerkProperty.PropertyValue* value = (MapEditor2.PerkProperty.PropertyValue*)((nint)_Val + 28);
            MapEditor2.PerkProperty.PropertyValue* lastField, children, text;
            MapEditor2.PerkProperty.PropertyValue* amount = (MapEditor2.PerkProperty.PropertyValue*)((nint)value + 4);
            text = (MapEditor2.PerkProperty.PropertyValue*)((nint)value + 8);
            children = (MapEditor2.PerkProperty.PropertyValue*)((nint)value + 36);
            lastField = (MapEditor2.PerkProperty.PropertyValue*)((nint)value + 52);
            target = (MapEditor2.PerkProperty*)((nint)_First + 36);
            do
            {
                AssignString((std.NativeString*)_First, (std.NativeString*)_Val);
                *(int*)((nint)target - 8) = *(int*)value;
                *(float*)((nint)target - 4) = *(float*)amount;
                AssignString((std.NativeString*)target, (std.NativeString*)text);
                AssignPerkPropertyVector((std.PerkPropertyVector*)((nint)target + 28), (std.PerkPropertyVector*)children);
                *(int*)((nint)target + 44) = *(int*)lastField;
                // _First and target both step by one 84-byte element, so target keeps the fixed
                // +36 offset into whichever element _First is on.
                _First = (MapEditor2.PerkProperty*)((nint)_First + 84);
                target = (MapEditor2.PerkProperty*)((nint)target + 84);
            } while ((nint)_First != (nint)_Last);
        }
    }

    /// <summary>
    /// Backward element-wise copy that finishes at _Dest and returns the new first destination
    /// element. source and target are kept 36 bytes ahead of _Last and _Dest, at the inner string
    /// field. The -8, -4, +28 and +44 offsets around them therefore reach the PropertyValue int,
    /// float, vector and trailing int of each element.
    /// </summary>
    internal static unsafe MapEditor2.PerkProperty* CopyPerkPropertiesBackward(MapEditor2.PerkProperty* _First, MapEditor2.PerkProperty* _Last, MapEditor2.PerkProperty* _Dest, std.random_access_iterator_tag category, std._Nonscalar_ptr_iterator_tag pointerTag, std._Range_checked_iterator_tag checkedTag)
    {
        if ((nint)_First != (nint)_Last)
        {
            MapEditor2.PerkProperty* source;
            MapEditor2.PerkProperty* target = (MapEditor2.PerkProperty*)((nint)_Dest + 36);
            source = (MapEditor2.PerkProperty*)((nint)_Last + 36);
            do
            {
                _Last = (MapEditor2.PerkProperty*)((nint)_Last - 84);
                source = (MapEditor2.PerkProperty*)((nint)source - 84);
                _Dest = (MapEditor2.PerkProperty*)((nint)_Dest - 84);
                target = (MapEditor2.PerkProperty*)((nint)target - 84);
                AssignString((std.NativeString*)_Dest, (std.NativeString*)_Last);
                *(int*)((nint)target - 8) = *(int*)((nint)source - 8);
                *(float*)((nint)target - 4) = *(float*)((nint)source - 4);
                AssignString((std.NativeString*)target, (std.NativeString*)source);
                AssignPerkPropertyVector((std.PerkPropertyVector*)((nint)target + 28), (std.PerkPropertyVector*)((nint)source + 28));
                *(int*)((nint)target + 44) = *(int*)((nint)source + 44);
            } while ((nint)_Last != (nint)_First);
        }

        return _Dest;
    }

    /// <summary>
    /// Linear scan over an array of 32-byte EffectType records, returning the first one whose
    /// string equals effectName byte for byte. The comparison is case-sensitive. Returns null when
    /// nothing matches or when effectTypesCount is 0.
    /// </summary>
    internal static unsafe MapEditor2.EffectType* FindEffectType(MapEditor2.EffectType* effectTypes, uint effectTypesCount, sbyte* effectName)
    {
        MapEditor2.EffectType* effectType = effectTypes;
        for (uint index = 0u; index < effectTypesCount; index++)
        {
            sbyte* candidate = GetCString((std.NativeString*)(effectType));
            sbyte* name = effectName;
            // The loop continues while the bytes agree. Reaching a zero in name here means both
            // strings ended together, which is a full match. Any mismatch, including one string
            // being a prefix of the other, exits the loop and moves on to the next record.
            while (*name == *candidate)
            {
                if (*name == 0)
                    return effectType;
                name = (sbyte*)((nint)name + 1);
                candidate = (sbyte*)((nint)candidate + 1);
            }

            effectType = (MapEditor2.EffectType*)((nint)effectType + 32);
        }

        return null;
    }

    /// <summary>
    /// Sets both 4-byte fields to -1 and returns self, so the call can be used inside an
    /// initialization expression.
    /// </summary>
    internal static unsafe MapEditor2.IconInfo* InitIconInfo(MapEditor2.IconInfo* self)
    {
        *(int*)((nint)self) = -1;
        *(int*)((nint)self + 4) = -1;
        return self;
    }

    /// <summary>
    /// The name is always stored at +56. It is copied into the string at +4 only while that string
    /// is empty, so a value already present at +4 is kept.
    /// </summary>
    internal static unsafe void SetDocResourceName(MapEditor2.DocResource* self, std.NativeString* theName)
    {
        AssignString((std.NativeString*)((nint)self + 56), theName);
        if (IsEmpty((std.NativeString*)((nint)self + 4)))
            AssignString((std.NativeString*)((nint)self + 4), theName);
    }

    internal static unsafe void DestroyNamedItem(std.NamedItem* self)
    {
        DestroyString((std.NativeString*)(self));
    }

    /// <summary>
    /// Forwards the resource to the MapEditor singleton's DocResourceSelected handler.
    /// </summary>
    internal static unsafe void SelectDocResource(MapEditor2.DocResource* self)
    {
        MapEditor2.MapEditor.Get.DocResourceSelected(self);
    }

    /// <summary>
    /// Named items are 32 bytes each, so shifting the byte span right by 5 divides it by 32. For
    /// example, 96 bytes gives 3 items. A null first pointer gives 0.
    /// </summary>
    internal static unsafe uint CountNamedItems(std.NamedItemVector* self)
    {
        uint first = (uint)(*(int*)((nint)self + 4));
        if (first == 0u) {
            return 0u;
        }

        return (uint)(*(int*)((nint)self + 8) - (int)first >> 5);
    }

    /// <summary>
    /// Destroys the string at the start of each 32-byte item, frees the buffer and nulls first,
    /// last and end so the vector is empty and reusable.
    /// </summary>
    internal static unsafe void ClearNamedItems(std.NamedItemVector* self)
    {
        std.NamedItem* cursor;
        std.NamedItem* start;
        std.NamedItem* end;

        uint first = (uint)(*(int*)((nint)self + 4));
        if (first != 0u)
        {
            end = (std.NamedItem*)*(int*)((nint)self + 8);
            start = (std.NamedItem*)first;
            cursor = start;
            if ((nint)start != (nint)end)
            {
                do
                {
                    DestroyString((std.NativeString*)(cursor));
                    cursor = (std.NamedItem*)((nint)cursor + 32);
                } while ((nint)cursor != (nint)end);
            }

            delete(*(int*)((nint)self + 4));
        }

        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(int*)((nint)self + 12) = 0;
    }

    /// <summary>
    /// Destroys each item's string in [_First, _Last) but leaves the memory allocated for the
    /// caller to release.
    /// </summary>
    internal static unsafe void DestroyNamedItemRange(std.NamedItemVector* self, std.NamedItem* _First, std.NamedItem* _Last)
    {
        std.NamedItem* cursor = _First;
        if ((nint)_First != (nint)_Last)
        {
            do
            {
                DestroyString((std.NativeString*)(cursor));
                cursor = (std.NamedItem*)((nint)cursor + 32);
            } while ((nint)cursor != (nint)_Last);
        }
    }

    internal static unsafe void DeallocateNamedItems(std.NamedItemAllocator* self, std.NamedItem* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Copies 32-byte items from the back so that they end at _Dest, copying the string and the int
    /// at +28, and returns the first destination item. target+offset, with offset = _Last-_Dest,
    /// equals the current source, so the int comes from the source item.
    /// </summary>
    internal static unsafe std.NamedItem* CopyNamedItemsBackward(std.NamedItem* _First, std.NamedItem* _Last, std.NamedItem* _Dest)
    {
        std.NamedItem* target = _Dest;
        std.NamedItem* source = _Last;
        if ((nint)_First != (nint)_Last)
        {
            int offset = (int)((nint)_Last - (nint)_Dest);
            do
            {
                source = (std.NamedItem*)((nint)source - 32);
                target = (std.NamedItem*)((nint)target - 32);
                AssignString((std.NativeString*)target, (std.NativeString*)source);
                *(int*)((nint)target + 28) = *(int*)((nint)target + offset + 28);
            } while ((nint)source != (nint)_First);
        }

        return target;
    }

    /// <summary>
    /// Stores id in the int field at +52 of the resource.
    /// </summary>
    internal static unsafe void SetDocResourceId(MapEditor2.DocResource* self, int id)
    {
        *(int*)((nint)self + 52) = id;
    }

    internal static unsafe void DestroyMapKey(std.MapKey* self)
    {
        DestroyString((std.NativeString*)(self));
    }

    internal static unsafe void DestroyMapEntry(std.MapEntry* self)
    {
        DestroyString((std.NativeString*)(self));
    }

    /// <summary>
    /// The head node's left link (the leftmost node; the head itself when the map is empty) is
    /// returned as the begin position.
    /// </summary>
    internal static unsafe std.StringMap.iterator* GetMapBegin(std.StringMap* self, std.StringMap.iterator* result)
    {
        *(int*)(result) = *(int*)*(int*)((nint)self + 4);
        return result;
    }

    internal static unsafe bool MapIteratorsDiffer(std.StringMap.const_iterator* self, std.StringMap.const_iterator* _Right)
    {
        return *(int*)self != *(int*)_Right;
    }

    /// <summary>
    /// Same fill pattern as FillResourceInfos, applied to DocResource pointer slots. Writes *_Val
    /// into _Count slots and returns _Ptr+_Count*4.
    /// </summary>
    internal static unsafe MapEditor2.DocResource** FillDocResources(std.ResourceVectorBase* self, MapEditor2.DocResource** _Ptr, uint _Count, MapEditor2.DocResource** _Val)
    {
        MapEditor2.DocResource** cursor;
        uint remaining = _Count;
        cursor = _Ptr;
        if (0u < _Count)
        {
            do
            {
                *(int*)cursor = *(int*)_Val;
                remaining = remaining - 1u;
                cursor = (MapEditor2.DocResource**)((nint)cursor + 4);
            } while (remaining > 0u);
        }

        return (MapEditor2.DocResource**)((int)(_Count * 4u) + (nint)_Ptr);
    }

    /// <summary>
    /// Node layout: left link at +0, parent at +4, right at +8, stored entry at +12, color byte at
    /// +48 and nil flag at +49. This accessor returns the address of the nil flag byte, which is
    /// nonzero for the sentinel head node.
    /// </summary>
    internal static unsafe sbyte* GetNodeIsNil(std.StringMapNodes._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 49);
    }

    internal static unsafe std.NativeString* GetNodeValue(std.StringMapNodes._Node* _Pnode)
    {
        return (std.NativeString*)((nint)_Pnode + 12);
    }

    internal static unsafe std.StringMapNodes._Node** GetNodeLeft(std.StringMapNodes._Node* _Pnode)
    {
        return (std.StringMapNodes._Node**)(_Pnode);
    }

    internal static unsafe std.StringMapNodes._Node** GetNodeRight(std.StringMapNodes._Node* _Pnode)
    {
        return (std.StringMapNodes._Node**)((nint)_Pnode + 8);
    }

    /// <summary>
    /// The map stores its head node pointer at +4. The head's parent slot (+4) holds the tree root,
    /// so this returns the address of that slot.
    /// </summary>
    internal static unsafe std.StringMapNodes._Node** GetMapRoot(std.StringMap* self)
    {
        return (std.StringMapNodes._Node**)(*(int*)((nint)self + 4) + 4);
    }

    internal static unsafe std.NativeString* GetMapEntryKey(std.MapEntry* _Val)
    {
        return (std.NativeString*)(_Val);
    }

    /// <summary>
    /// Advances in place through IncrementMapIterator and returns the same iterator, giving prefix
    /// ++ semantics.
    /// </summary>
    internal static unsafe std.StringMap.iterator* PreIncrementMapIterator(std.StringMap.iterator* self)
    {
        IncrementMapIterator((std.StringMap.const_iterator*)(self));
        return self;
    }

    internal static unsafe bool MapIteratorsEqual(std.StringMap.const_iterator* self, std.StringMap.const_iterator* _Right)
    {
        return *(int*)self == *(int*)_Right;
    }

    internal static unsafe std.StringMapNodes._Node* GetIteratorNode(std.StringMap.const_iterator* self)
    {
        return (std.StringMapNodes._Node*)*(int*)(self);
    }

    internal static unsafe sbyte* GetNodeColor(std.StringMapNodes._Node* _Pnode)
    {
        return (sbyte*)((nint)_Pnode + 48);
    }

    internal static unsafe std.StringMapNodes._Node** GetNodeParent(std.StringMapNodes._Node* _Pnode)
    {
        return (std.StringMapNodes._Node**)((nint)_Pnode + 4);
    }

    /// <summary>
    /// Returns the address of the head's right-link slot (+8), which the tree uses to track its
    /// rightmost node.
    /// </summary>
    internal static unsafe std.StringMapNodes._Node** GetMapRightmost(std.StringMap* self)
    {
        return (std.StringMapNodes._Node**)(*(int*)((nint)self + 4) + 8);
    }

    /// <summary>
    /// Frees one node with delete. The entry inside it must already have been destroyed, because
    /// the count argument is ignored and no destructor runs here.
    /// </summary>
    internal static unsafe void DeallocateMapNode(std.StringMapNodeAllocator* self, std.StringMapNodes._Node* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Steps back in place through DecrementMapIterator and returns the same iterator, giving
    /// prefix -- semantics.
    /// </summary>
    internal static unsafe std.StringMap.iterator* PreDecrementMapIterator(std.StringMap.iterator* self)
    {
        DecrementMapIterator((std.StringMap.const_iterator*)(self));
        return self;
    }

    internal static unsafe void DeallocateDocResources(std.ResourceAllocator* self, MapEditor2.DocResource** _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Frees a whole subtree without rebalancing. Each right subtree is erased recursively, and the
    /// left chain is followed in a loop, so recursion depth is bounded by right-branch nesting
    /// rather than by node count. It stops at any node whose nil flag at +49 is set. Passing the
    /// head node therefore does nothing.
    /// </summary>
    internal static unsafe void EraseMapSubtree(std.StringMap* self, std.StringMapNodes._Node* _Rootnode)
    {
        std.StringMapNodes._Node* next = _Rootnode;
        if (*(sbyte*)((nint)_Rootnode + 49) == 0)
        {
            do
            {
                EraseMapSubtree(self, (std.StringMapNodes._Node*)*(int*)((nint)next + 8));
                // The left link must be read before the node is deleted, because after the delete
                // on the next lines its memory can no longer be used.
                next = (std.StringMapNodes._Node*)*(int*)(next);
                // The entry at +12 is destroyed before the node itself is freed, so the strings it
                // owns are released first.
                DestroyMapEntry((std.MapEntry*)((nint)_Rootnode + 12));
                delete((void*)(_Rootnode));
                _Rootnode = next;
            } while (*(sbyte*)((nint)next + 49) == 0);
        }
    }

    /// <summary>
    /// Same overlap-tolerant forward block copy as CopyResourceInfos, applied to DocResource
    /// pointers. It returns the destination end.
    /// </summary>
    internal static unsafe MapEditor2.DocResource** CopyDocResources(std.ResourceVectorBase* self, MapEditor2.DocResource** _First, MapEditor2.DocResource** _Last, MapEditor2.DocResource** _Ptr)
    {
        int byteCount;
        uint count = (uint)(int)((nint)_Last - (nint)_First >> 2);
        byteCount = (int)count * 4;
        nint end = byteCount + (nint)_Ptr;
        if (count > 0u) {
            memmove_s(_Ptr, (uint)byteCount, _First, (uint)byteCount);
        }

        return (MapEditor2.DocResource**)end;
    }

    /// <summary>
    /// Same backward block placement as CopyResourceInfosBackward. The block ends at _Dest, and the
    /// function returns where it starts.
    /// </summary>
    internal static unsafe MapEditor2.DocResource** CopyDocResourcesBackward(MapEditor2.DocResource** _First, MapEditor2.DocResource** _Last, MapEditor2.DocResource** _Dest)
    {
        int byteCount;
        MapEditor2.DocResource** start;
        int count = (int)((nint)_Last - (nint)_First >> 2);
        byteCount = count * 4;
        start = (MapEditor2.DocResource**)((nint)_Dest - byteCount);
        if (count > 0) {
            memmove_s(start, (uint)byteCount, _First, (uint)byteCount);
        }

        return start;
    }

    /// <summary>
    /// Reads the int stored at +112 of the AltLocation.
    /// </summary>
    internal static unsafe int GetAltLocationId(Logic.Extention.AltLocation* self)
    {
        return *(int*)((nint)self + 112);
    }

    internal static unsafe std.StringVector* GetSeparatorCommand(StdLib.StringSeparator* self)
    {
        return (std.StringVector*)((nint)self + 56);
    }

    /// <summary>
    /// Forwards to the overload that takes a character pointer and a length. Passing the length
    /// explicitly lets that overload work without scanning for a terminator.
    /// </summary>
    internal static unsafe void SeparateString(StdLib.StringSeparator* self, std.NativeString* str)
    {
        SeparateString(self, GetCString(str), (int)GetStringLength(str));
    }

    /// <summary>
    /// The two sound-command vectors sit back to back at +196 and +212, 16 bytes apart, which is
    /// the size of one vector header.
    /// </summary>
    internal static unsafe std.StringVector* GetPrimarySoundCommand(MapEditor2.DocResource_SoundCollection* self)
    {
        return (std.StringVector*)((nint)self + 196);
    }

    internal static unsafe std.StringVector* GetSecondarySoundCommand(MapEditor2.DocResource_SoundCollection* self)
    {
        return (std.StringVector*)((nint)self + 212);
    }

    /// <summary>
    /// Overwrites the string at the start of the unit info with the name GetLayerName returns for
    /// the air flag.
    /// </summary>
    internal static unsafe void SetUnitLayer(MapEditor2.UnitInfo2* self, bool air)
    {
        AssignString((std.NativeString*)(self), GetLayerName(air));
    }

    /// <summary>
    /// The unit's UnitInfo2 is embedded at +128, and it is replaced through a deep field-by-field
    /// copy.
    /// </summary>
    internal static unsafe void SetUnitInfo(MapEditor2.DocResource_Unit* self, MapEditor2.UnitInfo2* anInfo)
    {
        AssignUnitInfo((MapEditor2.UnitInfo2*)((nint)self + 128), anInfo);
    }

    /// <summary>
    /// Deep-copies every field of a 268-byte UnitInfo2. That is a string at +0, IndexVectors at
    /// +28, +44 and +60, an AttackInfoVector at +76, five 28-byte strings from +92 to +204, and
    /// nine plain ints from +232 to +264. Owned containers go through their assignment routines so
    /// that self and other never share buffers.
    /// </summary>
    internal static unsafe MapEditor2.UnitInfo2* AssignUnitInfo(MapEditor2.UnitInfo2* self, MapEditor2.UnitInfo2* other)
    {
        AssignString((std.NativeString*)(self), (std.NativeString*)(other));
        AssignIndexVector((std.IndexVector*)((nint)self + 28), (std.IndexVector*)((nint)other + 28));
        AssignIndexVector((std.IndexVector*)((nint)self + 44), (std.IndexVector*)((nint)other + 44));
        AssignIndexVector((std.IndexVector*)((nint)self + 60), (std.IndexVector*)((nint)other + 60));
        AssignAttackInfoVector((std.AttackInfoVector*)((nint)self + 76), (std.AttackInfoVector*)((nint)other + 76));
        AssignString((std.NativeString*)((nint)self + 92), (std.NativeString*)((nint)other + 92));
        AssignString((std.NativeString*)((nint)self + 120), (std.NativeString*)((nint)other + 120));
        AssignString((std.NativeString*)((nint)self + 148), (std.NativeString*)((nint)other + 148));
        AssignString((std.NativeString*)((nint)self + 176), (std.NativeString*)((nint)other + 176));
        AssignString((std.NativeString*)((nint)self + 204), (std.NativeString*)((nint)other + 204));
        *(int*)((nint)self + 232) = *(int*)((nint)other + 232);
        *(int*)((nint)self + 236) = *(int*)((nint)other + 236);
        *(int*)((nint)self + 240) = *(int*)((nint)other + 240);
        *(int*)((nint)self + 244) = *(int*)((nint)other + 244);
        *(int*)((nint)self + 248) = *(int*)((nint)other + 248);
        *(int*)((nint)self + 252) = *(int*)((nint)other + 252);
        *(int*)((nint)self + 256) = *(int*)((nint)other + 256);
        *(int*)((nint)self + 260) = *(int*)((nint)other + 260);
        *(int*)((nint)self + 264) = *(int*)((nint)other + 264);
        return self;
    }

    /// <summary>
    /// Makes self hold a copy of _Right's ints, reusing existing storage where it can. Assigning a
    /// vector to itself returns immediately, because the later branches would free or overwrite the
    /// very buffer being read.
    /// </summary>
    internal static unsafe std.IndexVector* AssignIndexVector(std.IndexVector* self, std.IndexVector* _Right)
    {
        if ((nint)self != (nint)_Right)
        {
            int* rightFirst = (int*)*(int*)((nint)_Right + 4);
            int* rightLast = null;
            int rightCount = 0;
            if (rightFirst != null)
            {
                rightLast = (int*)*(int*)((nint)_Right + 8);
                rightCount = (int)((nint)rightLast - (nint)rightFirst >> 2);
            }

            // An empty source clears self completely, which also frees its buffer.
            if (rightCount == 0)
            {
                ClearIndexVector(self);
            }
            else
            {
                int* first = (int*)*(int*)((nint)self + 4);
                int size = first == null ? 0 : (int)((nint)(*(int*)((nint)self + 8)) - (nint)first >> 2);
                // If the source fits within self's current element count, it is copied over the
                // front and last is pulled back. For example, with size 5 and rightCount 3, last
                // becomes first+12.
                if ((uint)rightCount <= (uint)size)
                {
                    MoveIntsForward(rightFirst, rightLast, first);
                    // Right's count is computed again from its own pointers. last is then set to
                    // first plus that many 4-byte elements.
                    int* rightStart = (int*)*(int*)((nint)_Right + 4);
                    int copied = rightStart == null ? 0 : (int)((nint)(*(int*)((nint)_Right + 8)) - (nint)rightStart >> 2);
                    *(int*)((nint)self + 8) = (int)((nint)(*(int*)((nint)self + 4)) + copied * 4);
                }
                else
                {
                    // Capacity is (end-first)/4, where end is the slot at +12. When the source is
                    // larger than the current size but still within capacity, the existing
                    // elements are overwritten and the remainder is appended. For example, with
                    // size 2, capacity 8 and rightCount 5, middle = rightFirst+8, 2 ints are
                    // overwritten and 3 are copied after the old last. last then ends at first+20.
                    int capacity = first == null ? 0 : (int)((nint)(*(int*)((nint)self + 12)) - (nint)first >> 2);
                    if ((uint)rightCount <= (uint)capacity)
                    {
                        // middle is rightFirst advanced by GetIndexVectorCount(self) elements, at 4
                        // bytes each. It splits the source into a part that overwrites and a part
                        // that is appended.
                        int* middle = (int*)((nint)rightFirst + (nint)(GetIndexVectorCount(self) * 4u));
                        MoveIntsForward(rightFirst, middle, first);
                        *(int*)((nint)self + 8) = (int)CopyInts(self, middle, (int*)*(int*)((nint)_Right + 8), (int*)*(int*)((nint)self + 8));
                    }
                    else
                    {
                        // The capacity is too small, so the old buffer is released before new
                        // storage is allocated. If AllocateIndexVector returns false, nothing is
                        // copied.
                        if (first != null)
                            delete(first);

                        if (AllocateIndexVector(self, GetIndexVectorCount(_Right)))
                            *(int*)((nint)self + 8) = (int)CopyInts(self, (int*)*(int*)((nint)_Right + 4), (int*)*(int*)((nint)_Right + 8), (int*)*(int*)((nint)self + 4));
                    }
                }
            }
        }

        return self;
    }

    /// <summary>
    /// Destroying the vector means clearing it: every element's string is destroyed and the buffer
    /// is freed.
    /// </summary>
    internal static unsafe void DestroyAttackInfos(std.AttackInfoVector* self)
    {
        ClearAttackInfos(self);
    }

    /// <summary>
    /// Attack infos are 44 bytes each, a 28-byte string followed by four ints, so the count is the
    /// byte span divided by 44. For example, 132 bytes gives 3.
    /// </summary>
    internal static unsafe uint CountAttackInfos(std.AttackInfoVector* self)
    {
        uint first = (uint)(*(int*)((nint)self + 4));
        if (first == 0u) {
            return 0u;
        }

        return (uint)((*(int*)((nint)self + 8) - (int)first) / 44);
    }

    /// <summary>
    /// Resets first, last and end to null before doing anything else, so a zero request leaves a
    /// valid empty vector and returns false. Otherwise it allocates room for _Capacity elements
    /// with last equal to first (no elements yet) and end at storage+_Capacity*44.
    /// </summary>
    internal static unsafe bool AllocateAttackInfoVector(std.AttackInfoVector* self, uint _Capacity)
    {
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(int*)((nint)self + 12) = 0;
        if (_Capacity == 0u)
            return false;

        // 97612893 × 44 = 4294967292, the largest multiple of 44 that fits in 32 bits. Any larger
        // capacity would overflow the byte size, so a length error is thrown instead.
        if (97612893u < _Capacity)
            ThrowLengthError();

        MapEditor2.AttackInfo* storage = AllocateAttackInfos((std.AttackInfoAllocator*)(self), _Capacity);
        *(int*)((nint)self + 4) = (int)storage;
        *(int*)((nint)self + 8) = (int)storage;
        *(int*)((nint)self + 12) = (int)((int)_Capacity * 44 + (nint)storage);
        return true;
    }

    /// <summary>
    /// Only the string at the start of each 44-byte element needs destruction. The four trailing
    /// ints are left as they are, and the memory is not freed.
    /// </summary>
    internal static unsafe void DestroyAttackInfoRange(std.AttackInfoVector* self, MapEditor2.AttackInfo* _First, MapEditor2.AttackInfo* _Last)
    {
        MapEditor2.AttackInfo* cursor = _First;
        if ((nint)_First != (nint)_Last)
        {
            do
            {
                DestroyString((std.NativeString*)(cursor));
                cursor = (MapEditor2.AttackInfo*)((nint)cursor + 44);
            } while ((nint)cursor != (nint)_Last);
        }
    }

    /// <summary>
    /// Same teardown as the other Clear routines, using a 44-byte stride. Strings are destroyed,
    /// the buffer is deleted, and the three pointers are nulled.
    /// </summary>
    internal static unsafe void ClearAttackInfos(std.AttackInfoVector* self)
    {
        MapEditor2.AttackInfo* cursor;
        MapEditor2.AttackInfo* start;
        MapEditor2.AttackInfo* end;

        uint first = (uint)(*(int*)((nint)self + 4));
        if (first != 0u)
        {
            end = (MapEditor2.AttackInfo*)*(int*)((nint)self + 8);
            start = (MapEditor2.AttackInfo*)first;
            cursor = start;
            if ((nint)start != (nint)end)
            {
                do
                {
                    DestroyString((std.NativeString*)(cursor));
                    cursor = (MapEditor2.AttackInfo*)((nint)cursor + 44);
                } while ((nint)cursor != (nint)end);
            }

            delete(*(int*)((nint)self + 4));
        }

        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(int*)((nint)self + 12) = 0;
    }

    internal static unsafe void DeallocateAttackInfos(std.AttackInfoAllocator* self, MapEditor2.AttackInfo* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    /// <summary>
    /// Overlap-tolerant copy of the ints in [_First, _Last) to _Ptr. It returns _Ptr plus the
    /// copied bytes, which AssignIndexVector stores as the vector's new last pointer.
    /// </summary>
    internal static unsafe int* CopyInts(std.IndexVector* self, int* _First, int* _Last, int* _Ptr)
    {
        int byteCount;
        uint count = (uint)(int)((nint)_Last - (nint)_First >> 2);
        byteCount = (int)count * 4;
        nint end = byteCount + (nint)_Ptr;
        if (count > 0u) {
            memmove_s(_Ptr, (uint)byteCount, _First, (uint)byteCount);
        }

        return (int*)end;
    }

    /// <summary>
    /// Forward element-wise copy of 44-byte attack infos, copying the string and the ints at +28,
    /// +32, +36 and +40. It returns the destination end. An empty range returns _Dest unchanged.
    /// </summary>
    internal static unsafe MapEditor2.AttackInfo* CopyAttackInfos(MapEditor2.AttackInfo* _First, MapEditor2.AttackInfo* _Last, MapEditor2.AttackInfo* _Dest, std.random_access_iterator_tag category, std._Nonscalar_ptr_iterator_tag pointerTag, std._Range_checked_iterator_tag checkedTag)
    {
        if ((nint)_First != (nint)_Last)
        {
            do
            {
                AssignString((std.NativeString*)(_Dest), (std.NativeString*)(_First));
                *(int*)((nint)_Dest + 28) = *(int*)((nint)_First + 28);
                *(int*)((nint)_Dest + 32) = *(int*)((nint)_First + 32);
                *(int*)((nint)_Dest + 36) = *(int*)((nint)_First + 36);
                *(int*)((nint)_Dest + 40) = *(int*)((nint)_First + 40);
                _Dest = (MapEditor2.AttackInfo*)((nint)_Dest + 44);
                _First = (MapEditor2.AttackInfo*)((nint)_First + 44);
            } while ((nint)_First != (nint)_Last);
        }

        return _Dest;
    }

    internal static unsafe void DestroyAttackInfo(MapEditor2.AttackInfo* self)
    {
        DestroyString((std.NativeString*)(self));
    }

    /// <summary>
    /// The lookup key is the string stored at +140 of the game unit info. The search itself is done
    /// by the overload that takes a string.
    /// </summary>
    internal static unsafe MapEditor2.DocResource_Unit* FindUnit(MapEditor2.DocResource_UnitCollection* self, Logic.Extention.GameUnitInfo* unit)
    {
        return FindUnit(self, (std.NativeString*)((nint)unit + 140));
    }

    internal static unsafe bool DocResourceIteratorsDiffer(std.DocResourceIterator* self, std.DocResourceIterator* _Right)
    {
        return *(int*)self != *(int*)_Right;
    }

    /// <summary>
    /// Assigns *_Val to each element of [_First, _Last). The addresses of _Val's four ints are
    /// computed once, and each is copied into the matching offset of every element.
    /// </summary>
    internal static unsafe void FillAttackInfos(MapEditor2.AttackInfo* _First, MapEditor2.AttackInfo* _Last, MapEditor2.AttackInfo* _Val)
    {
        if ((nint)_First != (nint)_Last)
        {
            MapEditor2.AttackInfo* fourth, third, second;
            MapEditor2.AttackInfo* first = (MapEditor2.AttackInfo*)((nint)_Val + 28);
            second = (MapEditor2.AttackInfo*)((nint)_Val + 32);
            third = (MapEditor2.AttackInfo*)((nint)_Val + 36);
            fourth = (MapEditor2.AttackInfo*)((nint)_Val + 40);
            do
            {
                AssignString((std.NativeString*)_First, (std.NativeString*)_Val);
                *(int*)((nint)_First + 28) = *(int*)first;
                *(int*)((nint)_First + 32) = *(int*)second;
                *(int*)((nint)_First + 36) = *(int*)third;
                *(int*)((nint)_First + 40) = *(int*)fourth;
                _First = (MapEditor2.AttackInfo*)((nint)_First + 44);
            } while ((nint)_First != (nint)_Last);
        }
    }

    /// <summary>
    /// Backward element-wise copy that ends at _Dest and returns the first destination element.
    /// Working from the top down keeps the copy correct when the destination overlaps the source at
    /// a higher address.
    /// </summary>
    internal static unsafe MapEditor2.AttackInfo* CopyAttackInfosBackward(MapEditor2.AttackInfo* _First, MapEditor2.AttackInfo* _Last, MapEditor2.AttackInfo* _Dest, std.random_access_iterator_tag category, std._Nonscalar_ptr_iterator_tag pointerTag, std._Range_checked_iterator_tag checkedTag)
    {
        if ((nint)_First != (nint)_Last)
        {
            do
            {
                _Last = (MapEditor2.AttackInfo*)((nint)_Last - 44);
                _Dest = (MapEditor2.AttackInfo*)((nint)_Dest - 44);
                AssignString((std.NativeString*)_Dest, (std.NativeString*)_Last);
                *(int*)((nint)_Dest + 28) = *(int*)((nint)_Last + 28);
                *(int*)((nint)_Dest + 32) = *(int*)((nint)_Last + 32);
                *(int*)((nint)_Dest + 36) = *(int*)((nint)_Last + 36);
                *(int*)((nint)_Dest + 40) = *(int*)((nint)_Last + 40);
            } while ((nint)_Last != (nint)_First);
        }

        return _Dest;
    }
}

/*
 * Low-level helpers for the editor's native containers, reached through raw pointers and fixed
 * byte offsets: vectors whose begin, last and capacity-end pointers sit at offsets 4, 8 and 12, a
 * linked tree of nodes, and flat records made of ints and embedded native strings. Count methods
 * derive element counts from the begin-to-last byte distance, and Allocate methods reset the three
 * pointers before sizing a new buffer. Release and Clear methods free the block, first destroying
 * element strings where the elements own any, and then zero the pointers. Move and Fill methods
 * assign into records that already hold constructed strings, while Construct methods build a copy
 * in raw storage. Two SetStringProperty overloads write a string property by reflection only when
 * it differs from its current value.
 */
using System;
using System.Reflection;
using GameDialogs;
using MapEditor2;
using TriggerSystem;
using TXML;

internal sealed partial class Module1
{
    /// <summary>
    /// Walks a range of 32-byte change items and runs DestroyString on the string field at offset 4 of each.
    /// The storage itself is not freed here. An empty range (first == last) does nothing.
    /// </summary>
    internal static unsafe void DestroyChangeItemRange(std.ChangeItemVectorBase* vector, ChangeItem* first, ChangeItem* last)
    {
        for (ChangeItem* item = first; item != last; item = (ChangeItem*)((byte*)item + 32))
        {
            // Only the string at offset 4 is destroyed; the int at offset 0 owns nothing.
            DestroyString((std.NativeString*)((byte*)item + 4));
        }
    }

    internal static unsafe void DeallocateChangeItem(std.ChangeItemAllocator* allocator, ChangeItem* item, uint count)
    {
        @delete((void*)item);
    }

    /// <summary>
    /// Two iterators compare unequal when the first 32-bit value each holds differs; nothing else
    /// in them is looked at.
    /// </summary>
    internal static unsafe bool NotEqualOpaqueIteratorI(std.OpaqueIteratorI* left, std.OpaqueIteratorI* right)
    {
        return *(int*)left != *(int*)right;
    }

    /// <summary>
    /// Copy-constructs [first, last) into raw storage at dest through
    /// UninitializedCopyHistoryEntries, passing the vector itself as the allocator, and returns
    /// what that helper returns.
    /// </summary>
    internal static unsafe HistoryEntry* CopyHistoryEntries(std.HistoryEntryVectorBase* vector, std.HistoryEntryConstIterator first, std.HistoryEntryConstIterator last, HistoryEntry* dest)
    {
        return UninitializedCopyHistoryEntries(first, last, dest, (std.HistoryEntryAllocator*)vector);
    }

    /// <summary>
    /// Copies backward: both cursors step back 32 bytes before each copy, so the last item lands
    /// just before dest and the returned pointer is the start of the written range. Example: with 3
    /// items and dest equal to last + 32, three items are written and first + 32 is returned.
    /// Working from the end means a destination overlapping the source further along is read before
    /// it is overwritten. Each target must already hold a constructed string, because AssignString
    /// assigns rather than constructs.
    /// </summary>
    internal static unsafe ChangeItem* MoveBackwardChangeItems(ChangeItem* first, ChangeItem* last, ChangeItem* dest)
    {
        ChangeItem* target = dest;
        ChangeItem* source = last;
        while (source != first)
        {
            source = (ChangeItem*)((byte*)source - 32);
            target = (ChangeItem*)((byte*)target - 32);
            *(int*)target = *(int*)source;
            AssignString((std.NativeString*)((byte*)target + 4), (std.NativeString*)((byte*)source + 4));
        }
        return target;
    }

    /// <summary>
    /// Copy-constructs value into raw storage at item: the int at offset 0 is copied and the string
    /// at offset 4 is built by ConstructString. A null item skips the copy and still counts as
    /// constructed. If ConstructString throws, constructed stays false and the finally block
    /// deletes the storage before the exception continues outward.
    /// </summary>
    internal static unsafe void ConstructChangeItem(std.ChangeItemAllocator* allocator, ChangeItem* item, ChangeItem* value)
    {
        bool constructed = false;
        try
        {
            if (item != null)
            {
                *(int*)item = *(int*)value;
                ConstructString((std.NativeString*)((byte*)item + 4), (std.NativeString*)((byte*)value + 4));
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                @delete((void*)item, (void*)item);
            }
        }
    }

    /// <summary>
    /// The string at offset 4 is the only part of a ChangeItem that owns anything; the item's
    /// memory is released separately.
    /// </summary>
    internal static unsafe void DestroyChangeItem(std.ChangeItemAllocator* allocator, ChangeItem* item)
    {
        DestroyString((std.NativeString*)((byte*)item + 4));
    }

    /// <summary>
    /// The entry's change-item vector sits at offset 20, and releasing it is the only teardown done
    /// for an entry.
    /// </summary>
    internal static unsafe void DestroyHistoryEntry(std.HistoryEntryAllocator* allocator, HistoryEntry* entry)
    {
        ReleaseChangeItems((std.ChangeItemVectorBase*)((byte*)entry + 20));
    }

    /// <summary>
    /// Forward counterpart of MoveBackwardChangeItems: copies from first toward last and returns
    /// one past the last written item. A destination overlapping the source further along would be
    /// overwritten before it is read, so that case needs the backward version.
    /// </summary>
    internal static unsafe ChangeItem* MoveChangeItems(ChangeItem* first, ChangeItem* last, ChangeItem* dest)
    {
        ChangeItem* target = dest;
        for (ChangeItem* source = first; source != last; source = (ChangeItem*)((byte*)source + 32))
        {
            *(int*)target = *(int*)source;
            AssignString((std.NativeString*)((byte*)target + 4), (std.NativeString*)((byte*)source + 4));
            target = (ChangeItem*)((byte*)target + 32);
        }
        return target;
    }

    /// <summary>
    /// Looks up a public property by name and does nothing if it is missing or not of type string.
    /// The setter runs only when the current value is non-null and CompareTo reports a difference,
    /// so a property that is currently null stays null and an equal value causes no setter call.
    /// </summary>
    internal static void SetStringProperty(object instance, string propName, string newValue)
    {
        PropertyInfo property = instance.GetType().GetProperty(propName);
        if (property != null && property.PropertyType.Equals(typeof(string)))
        {
            string current = property.GetValue(instance, null) as string;
            if (current != null && current.CompareTo(newValue) != 0)
            {
                property.SetValue(instance, newValue, null);
            }
        }
    }

    internal static unsafe bool NotEqualOpaqueIteratorH(std.OpaqueIteratorH* left, std.OpaqueIteratorH* right)
    {
        return *(int*)left != *(int*)right;
    }

    /// <summary>
    /// The node accessors below return addresses inside a node: pointer links at offsets 0, 4 and
    /// 8, a flag byte at 20 and the value from byte 21 on. Callers read or write through the
    /// returned pointers.
    /// </summary>
    internal static unsafe sbyte* GetNodeValueStart(std.PairTreeNodes._Node* node)
    {
        return (sbyte*)((byte*)node + 21);
    }

    internal static unsafe std.PairTreeNodes._Node** GetNodeParentLink(std.PairTreeNodes._Node* node)
    {
        return (std.PairTreeNodes._Node**)node;
    }

    internal static unsafe std.PairTreeNodes._Node** GetNodeRightLink(std.PairTreeNodes._Node* node)
    {
        return (std.PairTreeNodes._Node**)((byte*)node + 8);
    }

    /// <summary>
    /// Works in two steps: reads the pointer stored at tree + 4, then returns the address 4 bytes
    /// into the object it points to, so that pointer must already be set.
    /// </summary>
    internal static unsafe std.PairTreeNodes._Node** GetTreeHead(std.PairTree* tree)
    {
        return (std.PairTreeNodes._Node**)((byte*)*(int*)((byte*)tree + 4) + 4);
    }

    internal static unsafe sbyte* GetNodeIsNil(std.PairTreeNodes._Node* node)
    {
        return (sbyte*)((byte*)node + 20);
    }

    internal static unsafe std.PairTreeNodes._Node** GetNodeLeftLink(std.PairTreeNodes._Node* node)
    {
        return (std.PairTreeNodes._Node**)((byte*)node + 4);
    }

    /// <summary>
    /// Frees one node block; count is ignored and the node's value is not destroyed.
    /// </summary>
    internal static unsafe void DeallocateTreeNode(std.PairTreeNodeAllocator* allocator, std.PairTreeNodes._Node* node, uint count)
    {
        @delete((void*)node);
    }

    internal static unsafe void DestroyTree(std.PairTree* tree, std.PairTreeNodes._Node* rootNode)
    {
        std.PairTreeNodes._Node* node = rootNode;
        while (*(sbyte*)((byte*)node + 21) == 0)
        {
            DestroyTree(tree, (std.PairTreeNodes._Node*)*(int*)((byte*)node + 8));
            std.PairTreeNodes._Node* next = (std.PairTreeNodes._Node*)*(int*)node;
            @delete((void*)node);
            node = next;
        }
    }

    internal static unsafe bool KeyIteratorsDiffer(std.KeyIterator* left, std.KeyIterator* right)
    {
        return *(int*)left != *(int*)right;
    }

    /// <summary>
    /// The texture's string sits at offset 0, so the struct pointer itself is passed as the string.
    /// </summary>
    internal static unsafe void DestroyParsedTex(ParsedTex* tex)
    {
        DestroyString((std.NativeString*)tex);
    }

    internal static unsafe bool StateIteratorsDiffer(std.StateIterator* left, std.StateIterator* right)
    {
        return *(int*)left != *(int*)right;
    }

    /// <summary>
    /// Zeroes the three pointers without freeing anything, which suits raw storage that holds no
    /// buffer yet. Returns the same pointer so the call can be chained.
    /// </summary>
    internal static unsafe TuvFile* ResetTuvFile(TuvFile* file)
    {
        *(int*)((byte*)file + 4) = 0;
        *(int*)((byte*)file + 8) = 0;
        *(int*)((byte*)file + 12) = 0;
        return file;
    }

    /// <summary>
    /// Frees the buffer at offset 4 if there is one, then zeroes all three pointers so a repeat
    /// call finds null and frees nothing.
    /// </summary>
    internal static unsafe void ReleaseTuvFile(TuvFile* file)
    {
        void* buffer = (void*)*(int*)((byte*)file + 4);
        if (buffer != null)
        {
            @delete(buffer);
        }
        *(int*)((byte*)file + 4) = 0;
        *(int*)((byte*)file + 8) = 0;
        *(int*)((byte*)file + 12) = 0;
    }

    /// <summary>
    /// Counts 16-byte items from the begin-to-last distance; a null begin yields 0. Example: begin
    /// at 0x1000 and last at 0x1030 give 48 bytes, and 48 &gt;&gt; 4 = 3.
    /// </summary>
    internal static unsafe uint GetTuvItemCount(std.TuvItemVector* vector)
    {
        byte* begin = (byte*)*(int*)((byte*)vector + 4);
        if (begin == null)
        {
            return 0u;
        }
        return (uint)((int)((byte*)*(int*)((byte*)vector + 8) - begin) >> 4);
    }

    /// <summary>
    /// Frees the block; count is ignored.
    /// </summary>
    internal static unsafe void DeallocateTuvItem(std.TuvItemAllocator* allocator, TuvItem* item, uint count)
    {
        @delete((void*)item);
    }

    /// <summary>
    /// Same pattern as CopyHistoryEntries: copy-constructs into raw storage with the vector passed
    /// as the allocator.
    /// </summary>
    internal static unsafe TuvItem* InsertTuvItemRange(std.TuvItemVector* vector, std.TuvItemConstIterator first, std.TuvItemConstIterator last, TuvItem* dest)
    {
        return UninitializedCopyTuvItems(first, last, dest, (std.TuvItemAllocator*)vector);
    }

    /// <summary>
    /// Plain four-int copy per 16-byte item, with no construction involved; returns one past the
    /// last written item. Overlap with the destination further along needs MoveTuvItemsBackward
    /// instead.
    /// </summary>
    internal static unsafe TuvItem* MoveTuvItemsForward(TuvItem* first, TuvItem* last, TuvItem* dest)
    {
        TuvItem* target = dest;
        for (TuvItem* source = first; source != last; source = (TuvItem*)((byte*)source + 16))
        {
            *(int*)target = *(int*)source;
            *(int*)((byte*)target + 4) = *(int*)((byte*)source + 4);
            *(int*)((byte*)target + 8) = *(int*)((byte*)source + 8);
            *(int*)((byte*)target + 12) = *(int*)((byte*)source + 12);
            target = (TuvItem*)((byte*)target + 16);
        }
        return target;
    }

    /// <summary>
    /// Overwrites each 16-byte item in [first, last) with the four ints of value; an empty range
    /// writes nothing.
    /// </summary>
    internal static unsafe void FillTuvItems(TuvItem* first, TuvItem* last, TuvItem* value)
    {
        for (TuvItem* item = first; item != last; item = (TuvItem*)((byte*)item + 16))
        {
            *(int*)item = *(int*)value;
            *(int*)((byte*)item + 4) = *(int*)((byte*)value + 4);
            *(int*)((byte*)item + 8) = *(int*)((byte*)value + 8);
            *(int*)((byte*)item + 12) = *(int*)((byte*)value + 12);
        }
    }

    /// <summary>
    /// Same backward walk as MoveBackwardChangeItems with a 16-byte stride; the three tag arguments
    /// are not used by the body.
    /// </summary>
    internal static unsafe TuvItem* MoveTuvItemsBackward(TuvItem* first, TuvItem* last, TuvItem* dest, std.random_access_iterator_tag destCategory, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag checkedTag)
    {
        TuvItem* target = dest;
        TuvItem* source = last;
        while (source != first)
        {
            source = (TuvItem*)((byte*)source - 16);
            target = (TuvItem*)((byte*)target - 16);
            *(int*)target = *(int*)source;
            *(int*)((byte*)target + 4) = *(int*)((byte*)source + 4);
            *(int*)((byte*)target + 8) = *(int*)((byte*)source + 8);
            *(int*)((byte*)target + 12) = *(int*)((byte*)source + 12);
        }
        return target;
    }

    /// <summary>
    /// Same guarded pattern as ConstructChangeItem, copying the four ints; a null item writes
    /// nothing and counts as constructed.
    /// </summary>
    internal static unsafe void ConstructTuvItem(std.TuvItemAllocator* allocator, TuvItem* item, TuvItem* value)
    {
        bool constructed = false;
        try
        {
            if (item != null)
            {
                *(int*)item = *(int*)value;
                *(int*)((byte*)item + 4) = *(int*)((byte*)value + 4);
                *(int*)((byte*)item + 8) = *(int*)((byte*)value + 8);
                *(int*)((byte*)item + 12) = *(int*)((byte*)value + 12);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                @delete((void*)item, (void*)item);
            }
        }
    }

    /// <summary>
    /// Overwrites only the cut-scene block at offset 344 of the mission: its leading byte and the
    /// strings at +4 and +32. Other mission fields keep their values, and both target strings must
    /// already be constructed.
    /// </summary>
    internal static unsafe void CopyMissionCutScene(MissionType* mission, MissionCompleteCutScene* data)
    {
        MissionCompleteCutScene* cutScene = (MissionCompleteCutScene*)((byte*)mission + 344);
        *(byte*)cutScene = *(byte*)data;
        AssignString((std.NativeString*)((byte*)cutScene + 4), (std.NativeString*)((byte*)data + 4));
        AssignString((std.NativeString*)((byte*)cutScene + 32), (std.NativeString*)((byte*)data + 32));
    }

    /// <summary>
    /// Member-wise assignment into an already constructed MissionType: two ints, three VictoryType
    /// blocks 60 bytes apart at 8, 68 and 128, the string at 188, then four blocks at 216, 248, 280
    /// and 312, each copied as a leading byte plus a string at +4, and the cut scene at 344. Bytes
    /// 1 to 3 of each of those blocks are not copied. Returns target so the call can be chained.
    /// </summary>
    internal static unsafe MissionType* CopyMissionType(MissionType* target, MissionType* source)
    {
        *(int*)target = *(int*)source;
        *(int*)((byte*)target + 4) = *(int*)((byte*)source + 4);
        CopyVictoryType((VictoryType*)((byte*)target + 8), (VictoryType*)((byte*)source + 8));
        CopyVictoryType((VictoryType*)((byte*)target + 68), (VictoryType*)((byte*)source + 68));
        CopyVictoryType((VictoryType*)((byte*)target + 128), (VictoryType*)((byte*)source + 128));
        AssignString((std.NativeString*)((byte*)target + 188), (std.NativeString*)((byte*)source + 188));

        MissionCompleteDialog* sourceDialog = (MissionCompleteDialog*)((byte*)source + 216);
        MissionCompleteDialog* targetDialog = (MissionCompleteDialog*)((byte*)target + 216);
        *(byte*)targetDialog = *(byte*)sourceDialog;
        AssignString((std.NativeString*)((byte*)targetDialog + 4), (std.NativeString*)((byte*)sourceDialog + 4));

        MissionCompleteMessage* sourceMessage = (MissionCompleteMessage*)((byte*)source + 248);
        MissionCompleteMessage* targetMessage = (MissionCompleteMessage*)((byte*)target + 248);
        *(byte*)targetMessage = *(byte*)sourceMessage;
        AssignString((std.NativeString*)((byte*)targetMessage + 4), (std.NativeString*)((byte*)sourceMessage + 4));

        sourceDialog = (MissionCompleteDialog*)((byte*)source + 280);
        targetDialog = (MissionCompleteDialog*)((byte*)target + 280);
        *(byte*)targetDialog = *(byte*)sourceDialog;
        AssignString((std.NativeString*)((byte*)targetDialog + 4), (std.NativeString*)((byte*)sourceDialog + 4));

        sourceMessage = (MissionCompleteMessage*)((byte*)source + 312);
        targetMessage = (MissionCompleteMessage*)((byte*)target + 312);
        *(byte*)targetMessage = *(byte*)sourceMessage;
        AssignString((std.NativeString*)((byte*)targetMessage + 4), (std.NativeString*)((byte*)sourceMessage + 4));

        MissionCompleteCutScene* sourceCutScene = (MissionCompleteCutScene*)((byte*)source + 344);
        MissionCompleteCutScene* targetCutScene = (MissionCompleteCutScene*)((byte*)target + 344);
        *(byte*)targetCutScene = *(byte*)sourceCutScene;
        AssignString((std.NativeString*)((byte*)targetCutScene + 4), (std.NativeString*)((byte*)sourceCutScene + 4));
        AssignString((std.NativeString*)((byte*)targetCutScene + 32), (std.NativeString*)((byte*)sourceCutScene + 32));
        return target;
    }

    /// <summary>
    /// Dialog and message blocks own only their string at offset 4, so destroying that string is
    /// their whole teardown.
    /// </summary>
    internal static unsafe void DestroyMissionCompleteDialog(MissionCompleteDialog* dialog)
    {
        DestroyString((std.NativeString*)((byte*)dialog + 4));
    }

    internal static unsafe void DestroyMissionCompleteMessage(MissionCompleteMessage* message)
    {
        DestroyString((std.NativeString*)((byte*)message + 4));
    }

    /// <summary>
    /// Copies two ints, then hands the sub-objects at offset 8 and the reward at 24 (at its own
    /// offsets 4 and 20) to AssignStringVector, leaving out the bytes in between.
    /// </summary>
    internal static unsafe VictoryType* CopyVictoryType(VictoryType* target, VictoryType* source)
    {
        *(int*)target = *(int*)source;
        *(int*)((byte*)target + 4) = *(int*)((byte*)source + 4);
        AssignStringVector((std.StringVector*)((byte*)target + 8), (std.StringVector*)((byte*)source + 8));
        VictoryReward* sourceReward = (VictoryReward*)((byte*)source + 24);
        VictoryReward* targetReward = (VictoryReward*)((byte*)target + 24);
        *(int*)targetReward = *(int*)sourceReward;
        AssignStringVector((std.StringVector*)((byte*)targetReward + 4), (std.StringVector*)((byte*)sourceReward + 4));
        AssignStringVector((std.StringVector*)((byte*)targetReward + 20), (std.StringVector*)((byte*)sourceReward + 20));
        return target;
    }

    /// <summary>
    /// Frees the raw buffer without destroying any element, which fits vectors of plain values; the
    /// zeroed pointers make a repeat call free nothing.
    /// </summary>
    internal static unsafe void ReleaseBuffer(std.PlainVector* vector)
    {
        void* buffer = (void*)*(int*)((byte*)vector + 4);
        if (buffer != null)
        {
            @delete(buffer);
        }
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
    }

    internal static unsafe bool SpanIteratorsDiffer(std.SpanIterator* left, std.SpanIterator* right)
    {
        return *(int*)left != *(int*)right;
    }

    /// <summary>
    /// Records are 60 bytes, so the byte distance is divided by 60: 180 bytes give 3 records.
    /// </summary>
    internal static unsafe uint GetCategoryInfoCount(std.CategoryInfoVector* vector)
    {
        byte* begin = (byte*)*(int*)((byte*)vector + 4);
        if (begin == null)
        {
            return 0u;
        }
        return (uint)((int)((byte*)*(int*)((byte*)vector + 8) - begin) / 60);
    }

    /// <summary>
    /// Frees the block; count is ignored.
    /// </summary>
    internal static unsafe void DeallocateCategoryInfo(std.CategoryInfoAllocator* allocator, ParamEditorInfo.CategoryInfo* info, uint count)
    {
        @delete((void*)info);
    }

    /// <summary>
    /// Same pattern as CopyHistoryEntries, for 60-byte CategoryInfo records.
    /// </summary>
    internal static unsafe ParamEditorInfo.CategoryInfo* InsertCategoryInfoRange(std.CategoryInfoVector* vector, std.CategoryInfoConstIterator first, std.CategoryInfoConstIterator last, ParamEditorInfo.CategoryInfo* dest)
    {
        return UninitializedCopyCategoryInfos(first, last, dest, (std.CategoryInfoAllocator*)vector);
    }

    /// <summary>
    /// Assigns the same value into every existing record. The strings go through AssignString, so the
    /// targets must already be constructed.
    /// </summary>
    internal static unsafe void FillCategoryInfos(ParamEditorInfo.CategoryInfo* first, ParamEditorInfo.CategoryInfo* last, ParamEditorInfo.CategoryInfo* value)
    {
        for (ParamEditorInfo.CategoryInfo* info = first; info != last; info = (ParamEditorInfo.CategoryInfo*)((byte*)info + 60))
        {
            AssignString((std.NativeString*)info, (std.NativeString*)value);
            AssignString((std.NativeString*)((byte*)info + 28), (std.NativeString*)((byte*)value + 28));
            *(int*)((byte*)info + 56) = *(int*)((byte*)value + 56);
        }
    }

    /// <summary>
    /// Backward copy in 60-byte steps: strings at 0 and 28 through AssignString and the int at 56,
    /// so every target must be constructed. Returns the start of the written range.
    /// </summary>
    internal static unsafe ParamEditorInfo.CategoryInfo* MoveCategoryInfosBackward(ParamEditorInfo.CategoryInfo* first, ParamEditorInfo.CategoryInfo* last, ParamEditorInfo.CategoryInfo* dest, std.random_access_iterator_tag destCategory, std._Undefined_move_tag moveTag, std._Range_checked_iterator_tag checkedTag)
    {
        ParamEditorInfo.CategoryInfo* target = dest;
        ParamEditorInfo.CategoryInfo* source = last;
        while (source != first)
        {
            source = (ParamEditorInfo.CategoryInfo*)((byte*)source - 60);
            target = (ParamEditorInfo.CategoryInfo*)((byte*)target - 60);
            AssignString((std.NativeString*)target, (std.NativeString*)source);
            AssignString((std.NativeString*)((byte*)target + 28), (std.NativeString*)((byte*)source + 28));
            *(int*)((byte*)target + 56) = *(int*)((byte*)source + 56);
        }
        return target;
    }

    /// <summary>
    /// Returns an address 4 bytes into the given object, so writes through it change that object.
    /// </summary>
    internal static unsafe std.FractionVector* GetFractionsStorage(Logic.ScenarioFractions* fractions)
    {
        return (std.FractionVector*)((byte*)fractions + 4);
    }

    /// <summary>
    /// Likewise an interior address, 4 bytes into the scenario.
    /// </summary>
    internal static unsafe Logic.ScenarioFractions* GetScenarioFractions(Logic.Scenario* scenario)
    {
        return (Logic.ScenarioFractions*)((byte*)scenario + 4);
    }

    /// <summary>
    /// Empty means the int at offset 8 is zero; nothing else is looked at.
    /// </summary>
    internal static unsafe bool IsEmptyQueue(std.SettlementList* queue)
    {
        return *(int*)((byte*)queue + 8) == 0;
    }

    internal static unsafe bool IsEmptyStack(std.AltLocationList* stack)
    {
        return *(int*)((byte*)stack + 8) == 0;
    }

    internal static unsafe bool NodeIteratorsDiffer(std.NodeIterator* left, std.NodeIterator* right)
    {
        return *(int*)left != *(int*)right;
    }

    /// <summary>
    /// Compares the item's name, read from its string at offset 4, with a zero-terminated byte
    /// string one byte at a time. Returns true only when both end at the same position with every
    /// byte equal; a null otherName gives false. Example: "ab" against "abc" matches two bytes,
    /// then 0 differs from 'c' and the result is false.
    /// </summary>
    internal static unsafe bool NameEquals(TXMLItem* item, sbyte* otherName)
    {
        if (otherName == null)
        {
            return false;
        }
        sbyte* name = GetCString((std.NativeString*)((byte*)item + 4));
        sbyte* other = otherName;
        while (*name == *other)
        {
            if (*name == 0)
            {
                return true;
            }
            name++;
            other++;
        }
        return false;
    }

    /// <summary>
    /// Like the managed-string overload, but converts the native string through GetCString only
    /// after the property check passes, then applies the same non-null and differs rule before
    /// setting.
    /// </summary>
    internal static unsafe void SetStringProperty(object instance, string propName, std.NativeString* newValue)
    {
        PropertyInfo property = instance.GetType().GetProperty(propName);
        if (property != null && property.PropertyType.Equals(typeof(string)))
        {
            string current = property.GetValue(instance, null) as string;
            string value = new string(GetCString(newValue));
            if (current != null && current.CompareTo(value) != 0)
            {
                property.SetValue(instance, value, null);
            }
        }
    }

    /// <summary>
    /// Frees only the pointer array; the TaskGroup objects its entries point to are not deleted
    /// here.
    /// </summary>
    internal static unsafe void ReleaseTaskStorage(std.TaskGroupVector* storage)
    {
        void* buffer = (void*)*(int*)((byte*)storage + 4);
        if (buffer != null)
        {
            @delete(buffer);
        }
        *(int*)((byte*)storage + 4) = 0;
        *(int*)((byte*)storage + 8) = 0;
        *(int*)((byte*)storage + 12) = 0;
    }

    /// <summary>
    /// The pointers are reset first so that a zero capacity, or a failure later on, leaves an empty
    /// vector. With capacity 3 the buffer holds 3 pointers: begin and last equal the buffer and the
    /// capacity end is 12 bytes past it.
    /// </summary>
    internal static unsafe bool AllocateTaskGroups(std.TaskGroupVector* storage, uint capacity)
    {
        *(int*)((byte*)storage + 4) = 0;
        *(int*)((byte*)storage + 8) = 0;
        *(int*)((byte*)storage + 12) = 0;
        if (capacity == 0u)
        {
            return false;
        }
        // The limit is 1073741823, which is 0x3FFFFFFF. With 4-byte entries, 1073741823 * 4 =
        // 4294967292, which still fits in 32 bits. Any larger capacity would make the end pointer
        // wrap, so ThrowLengthError is called first.
        if (1073741823u < capacity)
        {
            ThrowLengthError();
        }
        TaskGroup** groups = AllocateTaskGroupPointerBuffer((std.TaskGroupPointerAllocator*)storage, capacity);
        *(int*)((byte*)storage + 4) = (int)groups;
        *(int*)((byte*)storage + 8) = (int)groups;
        *(int*)((byte*)storage + 12) = (int)((byte*)groups + capacity * 4u);
        return true;
    }

    /// <summary>
    /// Same steps as ReleaseTaskStorage; only the pointer array is freed.
    /// </summary>
    internal static unsafe void ReleaseTaskGroups(std.TaskGroupVector* storage)
    {
        void* buffer = (void*)*(int*)((byte*)storage + 4);
        if (buffer != null)
        {
            @delete(buffer);
        }
        *(int*)((byte*)storage + 4) = 0;
        *(int*)((byte*)storage + 8) = 0;
        *(int*)((byte*)storage + 12) = 0;
    }

    /// <summary>
    /// Uses the 60-byte stride that DestroyDialogs walks, so 120 bytes give 2 records.
    /// </summary>
    internal static unsafe uint GetItemCount(std.ListBase* list)
    {
        byte* begin = (byte*)*(int*)((byte*)list + 4);
        if (begin == null)
        {
            return 0u;
        }
        return (uint)((int)((byte*)*(int*)((byte*)list + 8) - begin) / 60);
    }

    /// <summary>
    /// Shifting by 5 divides by the 32-byte message size: 96 bytes give 3 messages.
    /// </summary>
    internal static unsafe uint GetEntryCount(std.DialogMessageVector* vector)
    {
        byte* begin = (byte*)*(int*)((byte*)vector + 4);
        if (begin == null)
        {
            return 0u;
        }
        return (uint)((int)((byte*)*(int*)((byte*)vector + 8) - begin) >> 5);
    }

    /// <summary>
    /// Slots are 56 bytes: 112 bytes give 2 slots.
    /// </summary>
    internal static unsafe uint GetSlotCount(std.DialogSlotVector* vector)
    {
        byte* begin = (byte*)*(int*)((byte*)vector + 4);
        if (begin == null)
        {
            return 0u;
        }
        return (uint)((int)((byte*)*(int*)((byte*)vector + 8) - begin) / 56);
    }

    /// <summary>
    /// Destroys only the string at offset 4 of each message; the memory is freed elsewhere.
    /// </summary>
    internal static unsafe void DestroyDialogMessages(std.DialogMessageVector* vector, DialogMessage* first, DialogMessage* last)
    {
        for (DialogMessage* message = first; message != last; message = (DialogMessage*)((byte*)message + 32))
        {
            DestroyString((std.NativeString*)((byte*)message + 4));
        }
    }

    /// <summary>
    /// Walks 60-byte Dialog records and hands each to DestroyDialog; the storage itself is not
    /// freed.
    /// </summary>
    internal static unsafe void DestroyDialogs(std.ListBase* list, Dialog* first, Dialog* last)
    {
        for (Dialog* dialog = first; dialog != last; dialog = (Dialog*)((byte*)dialog + 60))
        {
            DestroyDialog(dialog);
        }
    }

    internal static unsafe void DestroyDialogMessage(DialogMessage* message)
    {
        DestroyString((std.NativeString*)((byte*)message + 4));
    }

    /// <summary>
    /// A null begin skips destruction and freeing and goes straight to zeroing the pointers.
    /// </summary>
    internal static unsafe void ReleaseDialogSlots(std.DialogSlotVector* vector)
    {
        DialogSlot* begin = (DialogSlot*)*(int*)((byte*)vector + 4);
        if (begin != null)
        {
            // The slots in [begin, last) are handled by DestroyDialogSlots before the block is freed, because
            // their strings live inside that block.
            DestroyDialogSlots(vector, begin, (DialogSlot*)*(int*)((byte*)vector + 8));
            @delete(*(int*)((byte*)vector + 4));
        }
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
    }

    internal static unsafe void DeallocateDialogSlot(std.DialogSlotAllocator* allocator, DialogSlot* slot, uint count)
    {
        @delete((void*)slot);
    }

    internal static unsafe void DeallocateDialogMessage(std.DialogMessageAllocator* allocator, DialogMessage* message, uint count)
    {
        @delete((void*)message);
    }

    internal static unsafe void DeallocateDialog(std.DialogAllocator* allocator, Dialog* dialog, uint count)
    {
        @delete((void*)dialog);
    }

    /// <summary>
    /// The limit works out as 76695844 * 56 = 4294967264, the largest count whose byte size still
    /// fits in 32 bits; 76695845 would need 4294967320. A zero capacity returns false and leaves
    /// all three pointers null.
    /// </summary>
    internal static unsafe bool AllocateDialogSlots(std.DialogSlotVector* vector, uint capacity)
    {
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
        if (capacity == 0u)
        {
            return false;
        }
        if (76695844u < capacity)
        {
            ThrowLengthError();
        }
        DialogSlot* slots = AllocateDialogSlotBuffer((std.DialogSlotAllocator*)vector, capacity);
        *(int*)((byte*)vector + 4) = (int)slots;
        *(int*)((byte*)vector + 8) = (int)slots;
        *(int*)((byte*)vector + 12) = (int)((byte*)slots + capacity * 56u);
        return true;
    }

    /// <summary>
    /// Same steps as ReleaseDialogSlots: destroys the slots, frees the block and zeroes the
    /// pointers.
    /// </summary>
    internal static unsafe void ClearDialogSlots(std.DialogSlotVector* vector)
    {
        DialogSlot* begin = (DialogSlot*)*(int*)((byte*)vector + 4);
        if (begin != null)
        {
            DestroyDialogSlots(vector, begin, (DialogSlot*)*(int*)((byte*)vector + 8));
            @delete(*(int*)((byte*)vector + 4));
        }
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
    }

    /// <summary>
    /// The limit gives 134217727 * 32 = 4294967264; one more would reach 4294967296, which
    /// overflows 32 bits. As with the other Allocate methods, zero capacity returns false with null
    /// pointers.
    /// </summary>
    internal static unsafe bool AllocateDialogMessages(std.DialogMessageVector* vector, uint capacity)
    {
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
        if (capacity == 0u)
        {
            return false;
        }
        if (134217727u < capacity)
        {
            ThrowLengthError();
        }
        DialogMessage* messages = AllocateDialogMessageBuffer((std.DialogMessageAllocator*)vector, capacity);
        *(int*)((byte*)vector + 4) = (int)messages;
        *(int*)((byte*)vector + 8) = (int)messages;
        *(int*)((byte*)vector + 12) = (int)((byte*)messages + capacity * 32u);
        return true;
    }

    /// <summary>
    /// Destroys each message string inline in 32-byte steps, the same work DestroyDialogMessages
    /// does, before freeing the block.
    /// </summary>
    internal static unsafe void ReleaseDialogMessages(std.DialogMessageVector* vector)
    {
        DialogMessage* begin = (DialogMessage*)*(int*)((byte*)vector + 4);
        if (begin != null)
        {
            DialogMessage* end = (DialogMessage*)*(int*)((byte*)vector + 8);
            for (DialogMessage* message = begin; message != end; message = (DialogMessage*)((byte*)message + 32))
            {
                DestroyString((std.NativeString*)((byte*)message + 4));
            }
            @delete(*(int*)((byte*)vector + 4));
        }
        *(int*)((byte*)vector + 4) = 0;
        *(int*)((byte*)vector + 8) = 0;
        *(int*)((byte*)vector + 12) = 0;
    }

    /// <summary>
    /// A slot holds two strings, at 0 and 28, and nothing else is copied; returns one past the last
    /// written slot, and every target must be constructed.
    /// </summary>
    internal static unsafe DialogSlot* MoveDialogSlotsForward(DialogSlot* first, DialogSlot* last, DialogSlot* dest)
    {
        DialogSlot* target = dest;
        for (DialogSlot* source = first; source != last; source = (DialogSlot*)((byte*)source + 56))
        {
            AssignString((std.NativeString*)target, (std.NativeString*)source);
            AssignString((std.NativeString*)((byte*)target + 28), (std.NativeString*)((byte*)source + 28));
            target = (DialogSlot*)((byte*)target + 56);
        }
        return target;
    }

    /// <summary>
    /// Copies the int at offset 0 and assigns the string at 4 for each 32-byte message; returns one
    /// past the last written message.
    /// </summary>
    internal static unsafe DialogMessage* MoveDialogMessagesForward(DialogMessage* first, DialogMessage* last, DialogMessage* dest)
    {
        DialogMessage* target = dest;
        for (DialogMessage* source = first; source != last; source = (DialogMessage*)((byte*)source + 32))
        {
            *(int*)target = *(int*)source;
            AssignString((std.NativeString*)((byte*)target + 4), (std.NativeString*)((byte*)source + 4));
            target = (DialogMessage*)((byte*)target + 32);
        }
        return target;
    }

    /// <summary>
    /// Assigns value's two strings into every slot in [first, last), so the slots must already be
    /// constructed; an empty range does nothing.
    /// </summary>
    internal static unsafe void FillDialogSlots(DialogSlot* first, DialogSlot* last, DialogSlot* value)
    {
        for (DialogSlot* slot = first; slot != last; slot = (DialogSlot*)((byte*)slot + 56))
        {
            AssignString((std.NativeString*)slot, (std.NativeString*)value);
            AssignString((std.NativeString*)((byte*)slot + 28), (std.NativeString*)((byte*)value + 28));
        }
    }

    /// <summary>
    /// Backward copy in 56-byte steps, so a destination overlapping the source further along is
    /// read before it is written; returns the start of the written range.
    /// </summary>
    internal static unsafe DialogSlot* MoveDialogSlotsBackward(DialogSlot* first, DialogSlot* last, DialogSlot* dest)
    {
        DialogSlot* target = dest;
        DialogSlot* source = last;
        while (source != first)
        {
            source = (DialogSlot*)((byte*)source - 56);
            target = (DialogSlot*)((byte*)target - 56);
            AssignString((std.NativeString*)target, (std.NativeString*)source);
            AssignString((std.NativeString*)((byte*)target + 28), (std.NativeString*)((byte*)source + 28));
        }
        return target;
    }
}

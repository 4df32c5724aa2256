/*
 * Provides low-level helpers for the editor's native containers and undo history, reading every
 * record as raw 32-bit fields at fixed byte offsets. Each vector-like struct here keeps its first
 * pointer at offset 4, its last pointer (one past the used elements) at 8 and the end of its
 * allocated storage at 12. Size is therefore (last − first) divided by the element size, and a
 * first of 0 means empty. Reserve helpers zero that triple and then allocate, Release helpers free
 * the block and zero the triple, and the copy and fill helpers move pointer or small-struct ranges
 * in between. The undo stack keeps an action-pointer vector at offset 4, the current index at 20
 * and marker indices at 28 and 32, which ResetUndoStack, CanUndo, CanRedo and the Update helpers
 * read and write.
 */
using System;
using Base;
using Logic.Extention;
using MapEditor2;
using Native;
using StdLib;

internal unsafe partial class Module1
{
    /// <summary>
    /// The string's data and length are passed to TryParseInt, which writes through value and returns whether
    /// it succeeded.
    /// </summary>
    internal static bool TryParseStringAsInt(NativeString* str, int* value)
    {
        return TryParseInt(GetCString(str), (int) GetStringLength(str), value);
    }
    
    /// <summary>
    /// Releases the two vectors embedded in a folder record: the folder-pointer vector at offset
    /// 104 and the resource-pointer vector at 120. Only their pointer blocks are freed; the folders
    /// and resources they point to are not touched here.
    /// </summary>
    internal static void ReleaseFolderBuffers(DocResourceFolder* folder)
    {
        ReleaseFolderVector((FolderVectorBase*) ((byte*) folder + 104));
        ReleaseResourceVector((ResourceVectorBase*) ((byte*) folder + 120));
        return;
    }
    
    internal static void ReleaseFolderVector(FolderVectorBase* vector)
    {
        // A zero first pointer means no block was ever allocated, so delete is skipped. The triple
        // is zeroed either way, leaving an empty vector that can be reserved again.
        uint buffer = (uint) (*((int*) ((byte*) vector + 4)));
        if (buffer != 0)
        {
            delete(buffer);
        }
        
        *((int*) ((byte*) vector + 4)) = 0;
        *((int*) ((byte*) vector + 8)) = 0;
        *((int*) ((byte*) vector + 12)) = 0;
        return;
    }
    
    internal static void ReleaseResourceVector(ResourceVectorBase* vector)
    {
        // Same pattern as ReleaseFolderVector, applied to a resource-pointer vector: free the
        // block if there is one, then zero first, last and end.
        uint buffer = (uint) (*((int*) ((byte*) vector + 4)));
        if (buffer != 0)
        {
            delete(buffer);
        }
        
        *((int*) ((byte*) vector + 4)) = 0;
        *((int*) ((byte*) vector + 8)) = 0;
        *((int*) ((byte*) vector + 12)) = 0;
        return;
    }
    
    /// <summary>
    /// Two iterators compare only by their first 32-bit field; any later fields are ignored.
    /// </summary>
    internal static bool FolderIteratorsDiffer(FolderIterator* iterator, FolderIterator* _Right)
    {
        return *((int*) iterator) != *((int*) _Right);
    }
    
    internal static uint FolderVectorSize(FolderVectorBase* vector)
    {
        // Elements are 4-byte pointers, so the byte span is shifted right by 2. For example, first
        // at 1000 and last at 1012 give 3.
        uint first = (uint) (*((int*) ((byte*) vector + 4)));
        if (first == 0)
        {
            return 0;
        }
        
        return (uint) ((*((int*) ((byte*) vector + 8)) - (int) first) >> 2);
    }
    
    /// <summary>
    /// Zeroes first/last/end before anything else, so a zero request leaves a valid empty vector
    /// and returns false. 1073741823 is the largest count whose 4-byte total still fits in 32 bits;
    /// above it, ThrowLengthError is called.
    /// </summary>
    internal static bool ReserveFolderVector(FolderVectorBase* vector, uint _Capacity)
    {
        *((int*) ((byte*) vector + 4)) = 0;
        *((int*) ((byte*) vector + 8)) = 0;
        *((int*) ((byte*) vector + 12)) = 0;
        if (_Capacity == 0)
        {
            return false;
        }
        
        if (1073741823 < _Capacity)
        {
            ThrowLengthError();
        }
        
        // The buffer comes from the vector's own allocator. Last starts equal to first, so the
        // vector is empty, and end marks the capacity. For _Capacity 10 and a buffer at 2000,
        // first and last are 2000 and end is 2040.
        DocResourceFolder** buffer = AllocateFolderPointerBuffer((FolderAllocator*) vector, _Capacity);
        *((int*) ((byte*) vector + 4)) = (int) buffer;
        *((int*) ((byte*) vector + 8)) = (int) buffer;
        *((int*) ((byte*) vector + 12)) = (int) _Capacity * 4 + (int) buffer;
        return true;
    }
    
    /// <summary>
    /// Has the same effect as ReleaseFolderVector: it drops a folder-pointer vector's block and
    /// resets the vector to empty.
    /// </summary>
    internal static void ReleaseFolderVectorStorage(FolderVectorBase* vector)
    {
        uint buffer = (uint) (*((int*) ((byte*) vector + 4)));
        if (buffer != 0)
        {
            delete(buffer);
        }
        
        *((int*) ((byte*) vector + 4)) = 0;
        *((int*) ((byte*) vector + 8)) = 0;
        *((int*) ((byte*) vector + 12)) = 0;
        return;
    }
    
    /// <summary>
    /// Writes _Count copies of the pointer stored at _Val into consecutive slots from _Ptr and
    /// returns the slot just past the last one written. The vector argument is not read, and a zero
    /// count writes nothing and returns _Ptr.
    /// </summary>
    internal static DocResourceFolder** FillFolderPointers(FolderVectorBase* vector, DocResourceFolder** _Ptr, uint _Count, DocResourceFolder** _Val)
    {
        DocResourceFolder** current = _Ptr;
        for (uint remaining = _Count; 0 < remaining; remaining = (remaining - 1))
        {
            *((int*) current) = *((int*) _Val);
            current = (DocResourceFolder**) ((byte*) current + 4);
        }
        
        return (DocResourceFolder**) ((byte*) _Ptr + (int) (_Count * 4));
    }
    
    internal static bool ReserveResourceVector(ResourceVectorBase* vector, uint _Capacity)
    {
        *((int*) ((byte*) vector + 4)) = 0;
        *((int*) ((byte*) vector + 8)) = 0;
        *((int*) ((byte*) vector + 12)) = 0;
        if (_Capacity == 0)
        {
            return false;
        }
        
        if (1073741823 < _Capacity)
        {
            ThrowLengthError();
        }
        
        DocResource** buffer = AllocateDocResourcePointerBuffer((ResourceAllocator*) vector, _Capacity);
        *((int*) ((byte*) vector + 4)) = (int) buffer;
        *((int*) ((byte*) vector + 8)) = (int) buffer;
        *((int*) ((byte*) vector + 12)) = (int) _Capacity * 4 + (int) buffer;
        return true;
    }
    
    internal static void ReleaseResourceVectorStorage(ResourceVectorBase* vector)
    {
        uint buffer = (uint) (*((int*) ((byte*) vector + 4)));
        if (buffer != 0)
        {
            delete(buffer);
        }
        
        *((int*) ((byte*) vector + 4)) = 0;
        *((int*) ((byte*) vector + 8)) = 0;
        *((int*) ((byte*) vector + 12)) = 0;
        return;
    }
    
    /// <summary>
    /// The allocator and count are not read; the whole block is handed to delete.
    /// </summary>
    internal static void FreeFolderPointers(FolderAllocator* allocator, DocResourceFolder** _Ptr, uint count)
    {
        delete((void*) _Ptr);
        return;
    }
    
    /// <summary>
    /// Copies the pointers in [_First, _Last) so they start at _Dest and returns _Dest plus the
    /// same byte count. memmove_s keeps the copy correct when source and destination overlap. With
    /// 3 pointers, 12 bytes move and the result is _Dest + 12 bytes.
    /// </summary>
    internal static DocResourceFolder** MoveFoldersForward(DocResourceFolder** _First, DocResourceFolder** _Last, DocResourceFolder** _Dest)
    {
        int count = (int) (((byte*) _Last - (byte*) _First) >> 2);
        int bytes = count * 4;
        byte* end = (byte*) _Dest + bytes;
        // An empty range skips the call. Because bytes is 0, the function still returns _Dest.
        if (0 < count)
        {
            memmove_s((void*) _Dest, (uint) bytes, (void*) _First, (uint) bytes);
        }
        
        return (DocResourceFolder**) end;
    }
    
    /// <summary>
    /// Performs the same memmove_s copy as MoveFoldersForward and returns the end of the written
    /// range; the vector argument is not read.
    /// </summary>
    internal static DocResourceFolder** CopyFoldersForward(FolderVectorBase* vector, DocResourceFolder** _First, DocResourceFolder** _Last, DocResourceFolder** _Ptr)
    {
        uint count = (uint) (int) (((byte*) _Last - (byte*) _First) >> 2);
        int bytes = (int) count * 4;
        byte* end = (byte*) _Ptr + bytes;
        if (0 < count)
        {
            memmove_s((void*) _Ptr, (uint) bytes, (void*) _First, (uint) bytes);
        }
        
        return (DocResourceFolder**) end;
    }
    
    /// <summary>
    /// Places [_First, _Last) so that it ends at _Dest and returns the new start. For 4 pointers,
    /// bytes is 16 and the block lands at _Dest − 16 bytes.
    /// </summary>
    internal static DocResourceFolder** MoveFoldersBackward(DocResourceFolder** _First, DocResourceFolder** _Last, DocResourceFolder** _Dest)
    {
        int count = (int) (((byte*) _Last - (byte*) _First) >> 2);
        int bytes = count * 4;
        DocResourceFolder** start = (DocResourceFolder**) ((byte*) _Dest - bytes);
        if (0 < count)
        {
            memmove_s((void*) start, (uint) bytes, (void*) _First, (uint) bytes);
        }
        
        return start;
    }
    
    /// <summary>
    /// Releases the collection's resource vector at offset 180, then the two vectors of the folder
    /// record embedded at 44. Those two sit at 148 and 164 in the collection (44 + 104 and 44 +
    /// 120).
    /// </summary>
    internal static void ReleaseCollectionBuffers(DocResourceCollection* collection)
    {
        ReleaseResourceVector((ResourceVectorBase*) ((byte*) collection + 180));
        ReleaseFolderBuffers((DocResourceFolder*) ((byte*) collection + 44));
        return;
    }
    
    /// <summary>
    /// Self-assignment is a no-op. Three cases: the source fits in the current size, it fits in the
    /// capacity, or storage is reallocated. An empty source clears the target through ClearVector.
    /// </summary>
    internal static FolderVectorBase* AssignFolderVector(FolderVectorBase* vector, FolderVectorBase* _Right)
    {
        if (vector != _Right)
        {
            uint source = (uint) (*((int*) ((byte*) _Right + 4)));
            int sourceLast = 0;
            int sourceCount = 0;
            // A null source first means zero elements. In that case sourceLast stays 0 and is
            // never used.
            if (source != 0)
            {
                sourceLast = *((int*) ((byte*) _Right + 8));
                sourceCount = (sourceLast - (int) source) >> 2;
            }
            
            if (sourceCount == 0)
            {
                ClearVector(vector);
            }
            else
            {
                uint target = (uint) (*((int*) ((byte*) vector + 4)));
                int size;
                if (target == 0)
                {
                    size = 0;
                }
                else
                {
                    size = (*((int*) ((byte*) vector + 8)) - (int) target) >> 2;
                }
                
                // In this case the target already holds at least as many elements as the source.
                // The source is copied over the front and last is cut back to first + source
                // count. For a target of 5 and a source of 3, slots 0–2 are overwritten and last
                // moves to first + 12 bytes.
                if ((uint) sourceCount <= (uint) size)
                {
                    MoveFoldersForward((DocResourceFolder**) source, (DocResourceFolder**) sourceLast, (DocResourceFolder**) target);
                    uint rightFirst = (uint) (*((int*) ((byte*) _Right + 4)));
                    int rightCount;
                    if (rightFirst == 0)
                    {
                        rightCount = 0;
                    }
                    else
                    {
                        rightCount = (*((int*) ((byte*) _Right + 8)) - (int) rightFirst) >> 2;
                    }
                    
                    *((int*) ((byte*) vector + 8)) = rightCount * 4 + *((int*) ((byte*) vector + 4));
                }
                else
                {
                    int capacity;
                    if (target == 0)
                    {
                        capacity = 0;
                    }
                    else
                    {
                        capacity = (*((int*) ((byte*) vector + 12)) - (int) target) >> 2;
                    }
                    
                    // In this case the source is longer than the target's size but fits in its
                    // capacity. The first size elements overwrite existing slots and the rest are
                    // appended after the current last; the returned end becomes the new last. For
                    // size 2, capacity 8 and source 5, two pointers are overwritten, three are
                    // appended, and last becomes first + 20 bytes.
                    if ((uint) sourceCount <= (uint) capacity)
                    {
                        // middle is the source element at index equal to the target's current
                        // size. It splits the source into the part that overwrites and the part
                        // that extends.
                        DocResourceFolder** middle = (DocResourceFolder**) ((byte*) source + FolderVectorSize(vector) * 4);
                        MoveFoldersForward((DocResourceFolder**) source, middle, (DocResourceFolder**) target);
                        *((int*) ((byte*) vector + 8)) = (int) CopyFolderRange(vector, middle, (DocResourceFolder**) *((int*) ((byte*) _Right + 8)), (DocResourceFolder**) *((int*) ((byte*) vector + 8)));
                    }
                    else
                    {
                        // In this case the source exceeds the target's capacity. The old block is
                        // deleted, then ReserveFolderVector zeroes the triple and allocates
                        // exactly the source's size, and the whole source is copied in starting at
                        // the new first.
                        if (target != 0)
                        {
                            delete(target);
                        }
                        
                        // ReserveFolderVector returns false only for a zero size. That cannot
                        // happen here because sourceCount is non-zero on this path, so the copy
                        // runs.
                        if (ReserveFolderVector(vector, FolderVectorSize(_Right)))
                        {
                            *((int*) ((byte*) vector + 8)) = (int) CopyFolderRange(vector, (DocResourceFolder**) *((int*) ((byte*) _Right + 4)), (DocResourceFolder**) *((int*) ((byte*) _Right + 8)), (DocResourceFolder**) *((int*) ((byte*) vector + 4)));
                        }
                        
                    }
                    
                }
                
            }
            
        }
        
        // Returns the target vector in every case, including self-assignment and clearing.
        return vector;
    }
    
    /// <summary>
    /// Frees a node vector's block when one exists and zeroes first, last and end.
    /// </summary>
    internal static void ReleaseNodeVector(NodeVectorBase* vector)
    {
        uint buffer = (uint) (*((int*) ((byte*) vector + 4)));
        if (buffer != 0)
        {
            delete(buffer);
        }
        
        *((int*) ((byte*) vector + 4)) = 0;
        *((int*) ((byte*) vector + 8)) = 0;
        *((int*) ((byte*) vector + 12)) = 0;
        return;
    }
    
    internal static uint NodeVectorSize(NodeVectorBase* vector)
    {
        uint first = (uint) (*((int*) ((byte*) vector + 4)));
        if (first == 0)
        {
            return 0;
        }
        
        // The shift by 3 divides the byte span by 8, the size of each node entry; a 40-byte span
        // gives 5.
        return (uint) ((*((int*) ((byte*) vector + 8)) - (int) first) >> 3);
    }
    
    /// <summary>
    /// Allocator and count are ignored; only the block is deleted.
    /// </summary>
    internal static void FreeNodePointers(NodeAllocator* allocator, NodePointer* _Ptr, uint count)
    {
        delete((void*) _Ptr);
        return;
    }
    
    /// <summary>
    /// Has the same effect as CopyFoldersForward: a memmove_s of the pointer range to _Ptr,
    /// returning the end of what was written. AssignFolderVector uses it to append the remainder or
    /// to fill a freshly reserved buffer.
    /// </summary>
    internal static DocResourceFolder** CopyFolderRange(FolderVectorBase* vector, DocResourceFolder** _First, DocResourceFolder** _Last, DocResourceFolder** _Ptr)
    {
        uint count = (uint) (int) (((byte*) _Last - (byte*) _First) >> 2);
        int bytes = (int) count * 4;
        byte* end = (byte*) _Ptr + bytes;
        if (0 < count)
        {
            memmove_s((void*) _Ptr, (uint) bytes, (void*) _First, (uint) bytes);
        }
        
        return (DocResourceFolder**) end;
    }
    
    /// <summary>
    /// Forwards the const-iterator bounds to UninitializedCopyFolderPointers, passing the vector as
    /// its allocator, and returns that call's result.
    /// </summary>
    internal static DocResourceFolder** CopyFolderConstRange(FolderVectorBase* vector, FolderConstIterator _First, FolderConstIterator _Last, DocResourceFolder** _Ptr)
    {
        return UninitializedCopyFolderPointers(_First, _Last, _Ptr, (FolderAllocator*) vector);
    }
    
    /// <summary>
    /// Hands the node straight to the editor singleton's DocResourceNodeSelected without checking
    /// it here.
    /// </summary>
    internal static void SelectDocResourceNode(DocResourceNode* node)
    {
        MapEditor.Get.DocResourceNodeSelected(node);
        return;
    }
    
    /// <summary>
    /// Hands out consecutive id ranges from the shared counter UidCounter. The start is stored twice and
    /// the end is start+length. For example, UidCounter 100 with length 5 gives {100, 100, 105} and leaves
    /// UidCounter at 105.
    /// </summary>
    internal static UidRange* InitUidRange(UidRange* range, int length)
    {
        *((int*) range) = UidCounter;
        *((int*) ((byte*) range + 4)) = UidCounter;
        int end = (length + UidCounter);
        *((int*) ((byte*) range + 8)) = end;
        // The counter advances to end, so the next call's range starts where this one stops.
        UidCounter = end;
        return range;
    }
    
    /// <summary>
    /// The vector counts as empty when no storage exists or when (last − first) / 68 is 0, since
    /// user areas are 68 bytes each.
    /// </summary>
    internal static bool IsUserAreaVectorEmpty(UserAreaVector* list)
    {
        uint first = (uint) (*((int*) ((byte*) list + 4)));
        return first == 0 || (*((int*) ((byte*) list + 8)) - (int) first) / 68 == 0;
    }
    
    /// <summary>
    /// Uses a 68-byte stride, so a 340-byte span gives 5 user areas.
    /// </summary>
    internal static int CountUserAreas(UserAreaVector* list)
    {
        uint first = (uint) (*((int*) ((byte*) list + 4)));
        if (first == 0)
        {
            return 0;
        }
        
        return (*((int*) ((byte*) list + 8)) - (int) first) / 68;
    }
    
    /// <summary>
    /// Treats the command line as a string vector and passes it to FreeEntries28, which handles its
    /// entries.
    /// </summary>
    internal static void ClearCommandLine(CommandLine* commandLine)
    {
        FreeEntries28((StringVector*) commandLine);
        return;
    }
    
    /// <summary>
    /// Each argument occupies 28 bytes, so an 84-byte span gives 3 arguments.
    /// </summary>
    internal static int CommandLineArgCount(CommandLine* commandLine)
    {
        uint first = (uint) (*((int*) ((byte*) commandLine + 4)));
        if (first == 0)
        {
            return 0;
        }
        
        return (*((int*) ((byte*) commandLine + 8)) - (int) first) / 28;
    }
    
    /// <summary>
    /// Uses the same emptiness test and 68-byte stride as IsUserAreaVectorEmpty.
    /// </summary>
    internal static bool IsNodeListEmpty(NodeListBase* list)
    {
        uint first = (uint) (*((int*) ((byte*) list + 4)));
        return first == 0 || (*((int*) ((byte*) list + 8)) - (int) first) / 68 == 0;
    }
    
    /// <summary>
    /// Frees the uid vector's block if present, then zeroes first, last and end so the vector reads
    /// as empty.
    /// </summary>
    internal static void ReleaseUidVector(UidVectorBase* vector)
    {
        uint buffer = (uint) (*((int*) ((byte*) vector + 4)));
        if (buffer != 0)
        {
            delete(buffer);
        }
        
        *((int*) ((byte*) vector + 4)) = 0;
        *((int*) ((byte*) vector + 8)) = 0;
        *((int*) ((byte*) vector + 12)) = 0;
        return;
    }
    
    /// <summary>
    /// Same free-and-zero pattern for a uid list, using the first, last and end fields at offsets
    /// 4, 8 and 12.
    /// </summary>
    internal static void ReleaseUidList(UidListBase* list)
    {
        uint buffer = (uint) (*((int*) ((byte*) list + 4)));
        if (buffer != 0)
        {
            delete(buffer);
        }
        
        *((int*) ((byte*) list + 4)) = 0;
        *((int*) ((byte*) list + 8)) = 0;
        *((int*) ((byte*) list + 12)) = 0;
        return;
    }
    
    /// <summary>
    /// Action records are 12 bytes, so a 36-byte span gives 3.
    /// </summary>
    internal static uint ActionRecordCount(ActionRecordVector* vector)
    {
        uint first = (uint) (*((int*) ((byte*) vector + 4)));
        if (first == 0)
        {
            return 0;
        }
        
        return (uint) ((*((int*) ((byte*) vector + 8)) - (int) first) / 12);
    }
    
    /// <summary>
    /// The shift by 4 divides by the 16-byte element size, so 64 bytes gives 4.
    /// </summary>
    internal static uint PointerVectorCount(PointerVectorBase* vector)
    {
        uint first = (uint) (*((int*) ((byte*) vector + 4)));
        if (first == 0)
        {
            return 0;
        }
        
        return (uint) ((*((int*) ((byte*) vector + 8)) - (int) first) >> 4);
    }

    /// <summary>
    /// Plain fields are copied as ints. The strings go through AssignString one by one, so each keeps its
    /// own storage. The string at 72 is copied last.
    /// </summary>
    internal static MapInfo* CopyMapInfo(MapInfo* info, MapInfo* other)
    {
        *((int*) info) = *((int*) other);
        *((int*) ((byte*) info + 4)) = *((int*) ((byte*) other + 4));
        *((int*) ((byte*) info + 8)) = *((int*) ((byte*) other + 8));
        *((int*) ((byte*) info + 8 + 4)) = *((int*) ((byte*) other + 8 + 4));
        AssignString((NativeString*) ((byte*) info + 16), (NativeString*) ((byte*) other + 16));
        AssignString((NativeString*) ((byte*) info + 44), (NativeString*) ((byte*) other + 44));
        *((int*) ((byte*) info + 100)) = *((int*) ((byte*) other + 100));
        // Strings sit 28 bytes apart (16, 44, 72). The string at 72 ends at 100, where the plain
        // int copied above lives, and the strings resume at 104.
        AssignString((NativeString*) ((byte*) info + 104), (NativeString*) ((byte*) other + 104));
        AssignString((NativeString*) ((byte*) info + 132), (NativeString*) ((byte*) other + 132));
        AssignString((NativeString*) ((byte*) info + 160), (NativeString*) ((byte*) other + 160));
        AssignString((NativeString*) ((byte*) info + 188), (NativeString*) ((byte*) other + 188));
        AssignString((NativeString*) ((byte*) info + 216), (NativeString*) ((byte*) other + 216));
        AssignString((NativeString*) ((byte*) info + 244), (NativeString*) ((byte*) other + 244));
        AssignString((NativeString*) ((byte*) info + 72), (NativeString*) ((byte*) other + 72));
        return info;
    }
    
    /// <summary>
    /// Writes the caption and message as one line to the stream returned by StdLog.
    /// </summary>
    internal static void LogToStdLog(sbyte* caption, NativeString* message)
    {
        WriteLogLine(StdLog(), caption, message);
        return;
    }
    
    /// <summary>
    /// HideStartupFrame is called before the line goes to StdErr, so callers get both effects from
    /// this single call.
    /// </summary>
    internal static void ReportToStdErr(sbyte* caption, NativeString* message)
    {
        MapEditor.Get.HideStartupFrame();
        WriteLogLine(StdErr(), caption, message);
        return;
    }
    
    /// <summary>
    /// Deletes the stack's actions through DeleteEditorActions, then sets the current index to -1,
    /// the field at 28 to -1 and the field at 32 to -2. UpdateUndoCleanState checks that -2 to
    /// decide whether the field at 32 follows the current index.
    /// </summary>
    internal static void ResetUndoStack(UndoStack* stack)
    {
        DeleteEditorActions((EditorActionVectorBase*) ((byte*) stack + 4));
        *((int*) ((byte*) stack + 20)) = -1;
        *((int*) ((byte*) stack + 28)) = -1;
        *((int*) ((byte*) stack + 32)) = -2;
        return;
    }
    
    /// <summary>
    /// Undo is possible when the current index at 20 is 0 or more. After ResetUndoStack the index
    /// is -1, so this returns false.
    /// </summary>
    internal static bool CanUndo(UndoStack* stack)
    {
        return *((int*) ((byte*) stack + 20)) >= 0;
    }
    
    /// <summary>
    /// Redo is possible when the current index is below the last action's index. With 3 actions,
    /// index 1 gives 1 &lt; 2, which is true; index 2 gives false. With no actions the limit is -1,
    /// so even index -1 yields false.
    /// </summary>
    internal static bool CanRedo(UndoStack* stack)
    {
        int count;
        // The action vector starts at offset 4 of the stack, so its first pointer is at 8 and its
        // last at 12.
        uint first = (uint) (*((int*) ((byte*) stack + 4 + 4)));
        if (first == 0)
        {
            count = 0;
        }
        else
        {
            count = (*((int*) ((byte*) stack + 4 + 8)) - (int) first) >> 2;
        }
        
        return *((int*) ((byte*) stack + 20)) < count - 1;
    }
    
    /// <summary>
    /// Copies the current index into the field at 28 only when document bytes 333 and 334 are both
    /// zero; otherwise that field keeps its earlier value.
    /// </summary>
    internal static void UpdateUndoSavePoint(UndoStack* stack)
    {
        MapDocument* document = GetMapDocument();
        if (*((byte*) document + 333) == 0 && *((byte*) document + 334) == 0)
        {
            *((int*) ((byte*) stack + 28)) = *((int*) ((byte*) stack + 20));
        }
        
        return;
    }
    
    /// <summary>
    /// When document byte 335 is zero, the field at 32 follows the current index unless it holds
    /// -2, the value ResetUndoStack leaves. When that byte is non-zero and the index is -1, the
    /// field becomes -1. For example, after a reset, a call with byte 335 set gives -1, and a later
    /// call with it clear and index 3 gives 3.
    /// </summary>
    internal static void UpdateUndoCleanState(UndoStack* stack)
    {
        MapDocument* document = GetMapDocument();
        if (*((byte*) document + 335) == 0)
        {
            if (*((int*) ((byte*) stack + 32)) > -2)
            {
                *((int*) ((byte*) stack + 32)) = *((int*) ((byte*) stack + 20));
            }
            
        }
        else
        {
            if (*((int*) ((byte*) stack + 20)) == -1)
            {
                *((int*) ((byte*) stack + 32)) = -1;
            }
            
        }
        
        return;
    }
    
    /// <summary>
    /// Calls TrimUndoStack only when the count really changes, so setting the same value twice triggers
    /// nothing.
    /// </summary>
    internal static void SetUndoCount(UndoStack* stack, int count)
    {
        if (*((int*) ((byte*) stack + 24)) != count)
        {
            *((int*) ((byte*) stack + 24)) = count;
            // TrimUndoStack runs after the new value is stored, so it sees the updated count at
            // offset 24.
            TrimUndoStack(stack);
        }
        
        return;
    }
    
    /// <summary>
    /// Frees only the pointer block; the EditorAction objects it points to are not touched by this
    /// function.
    /// </summary>
    internal static void ReleaseEditorActionVector(EditorActionVectorBase* vector)
    {
        uint buffer = (uint) (*((int*) ((byte*) vector + 4)));
        if (buffer != 0)
        {
            delete(buffer);
        }
        
        *((int*) ((byte*) vector + 4)) = 0;
        *((int*) ((byte*) vector + 8)) = 0;
        *((int*) ((byte*) vector + 12)) = 0;
        return;
    }
    
    /// <summary>
    /// Elements are pointers, so the byte span is shifted right by 2. CanRedo computes this same
    /// count inline.
    /// </summary>
    internal static uint EditorActionCount(EditorActionVectorBase* vector)
    {
        uint first = (uint) (*((int*) ((byte*) vector + 4)));
        if (first == 0)
        {
            return 0;
        }
        
        return (uint) ((*((int*) ((byte*) vector + 8)) - (int) first) >> 2);
    }
    
    /// <summary>
    /// Stores _Count copies of the action pointer at _Val from _Ptr onward and returns _Ptr
    /// advanced by _Count slots. The vector argument is unused.
    /// </summary>
    internal static EditorAction** FillEditorActions(EditorActionVectorBase* vector, EditorAction** _Ptr, uint _Count, EditorAction** _Val)
    {
        EditorAction** current = _Ptr;
        for (uint remaining = _Count; 0 < remaining; remaining = (remaining - 1))
        {
            *((int*) current) = *((int*) _Val);
            current = (EditorAction**) ((byte*) current + 4);
        }
        
        return (EditorAction**) ((byte*) _Ptr + (int) (_Count * 4));
    }
    
    /// <summary>
    /// Allocator and count are not read; the whole block goes to delete.
    /// </summary>
    internal static void FreeEditorActions(EditorActionAllocator* allocator, EditorAction** _Ptr, uint count)
    {
        delete((void*) _Ptr);
        return;
    }
    
    /// <summary>
    /// Copies the action pointers in [_First, _Last) to _Ptr with memmove_s and returns the end of
    /// the written range, or _Ptr itself for an empty range.
    /// </summary>
    internal static EditorAction** CopyEditorActionsForward(EditorActionVectorBase* vector, EditorAction** _First, EditorAction** _Last, EditorAction** _Ptr)
    {
        uint count = (uint) (int) (((byte*) _Last - (byte*) _First) >> 2);
        int bytes = (int) count * 4;
        byte* end = (byte*) _Ptr + bytes;
        if (0 < count)
        {
            memmove_s((void*) _Ptr, (uint) bytes, (void*) _First, (uint) bytes);
        }
        
        return (EditorAction**) end;
    }
    
    /// <summary>
    /// Places [_First, _Last) so that it ends at _Dest and returns its new start. With 2 pointers,
    /// the block starts 8 bytes before _Dest.
    /// </summary>
    internal static EditorAction** CopyEditorActionsBackward(EditorAction** _First, EditorAction** _Last, EditorAction** _Dest)
    {
        int count = (int) (((byte*) _Last - (byte*) _First) >> 2);
        int bytes = count * 4;
        EditorAction** start = (EditorAction**) ((byte*) _Dest - bytes);
        if (0 < count)
        {
            memmove_s((void*) start, (uint) bytes, (void*) _First, (uint) bytes);
        }
        
        return start;
    }
    
    /// <summary>
    /// The int at offset 4 selects the kind and the byte at 8 selects the direction: non-zero
    /// unlinks or turns the flag on, zero links or turns it off. Mode 1 works on roads, mode 0 on
    /// paths, and mode 2 sets a hex flag on end only, ignoring start. Any other mode returns false
    /// without touching the document.
    /// </summary>
    internal static bool ApplyTerrainAction(ActionExtTerrain* action, Index* start, Index* end)
    {
        int mode = *((int*) ((byte*) action + 4));
        if (mode == 1)
        {
            if (*((byte*) action + 8) != 0)
            {
                return TryUnlinkRoads(GetMapDocument(), start, end);
            }
            else
            {
                return TryLinkRoads(GetMapDocument(), start, end);
            }
        }
        
        if (mode == 0)
        {
            if (*((byte*) action + 8) != 0)
            {
                return TryUnlinkPaths(GetMapDocument(), start, end);
            }
            else
            {
                return TryLinkPaths(GetMapDocument(), start, end);
            }
        }
        
        if (mode == 2)
        {
            if (*((byte*) action + 8) != 0)
            {
                return TrySetHexFlagOn(GetMapDocument(), end);
            }
            else
            {
                return TrySetHexFlagOff(GetMapDocument(), end);
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Allocator and count are ignored; the hex info block is deleted whole.
    /// </summary>
    internal static void FreeHexInfos(HexInfoAllocator* allocator, ActionDrawTerrain.HexInfo* _Ptr, uint count)
    {
        delete((void*) _Ptr);
        return;
    }
    
    /// <summary>
    /// Allocator and count are ignored; the segment info block is deleted whole.
    /// </summary>
    internal static void FreeSegmentInfos(SegmentInfoAllocator* allocator, ActionExtTerrain.SegmentInfo* _Ptr, uint count)
    {
        delete((void*) _Ptr);
        return;
    }
    
    /// <summary>
    /// Writes the 12-byte value at _Val into every slot of [_First, _Last), three ints per slot.
    /// The range must be a whole number of 12-byte steps, because the loop stops only when current
    /// equals _Last exactly.
    /// </summary>
    internal static void FillHexInfos(ActionDrawTerrain.HexInfo* _First, ActionDrawTerrain.HexInfo* _Last, ActionDrawTerrain.HexInfo* _Val)
    {
        ActionDrawTerrain.HexInfo* current = _First;
        if (_First != _Last)
        {
            int* second = (int*) ((byte*) _Val + 4);
            int* third = (int*) ((byte*) _Val + 8);
            do
            {
                *((int*) current) = *((int*) _Val);
                *((int*) ((byte*) current + 4)) = *second;
                *((int*) ((byte*) current + 8)) = *third;
                current = (ActionDrawTerrain.HexInfo*) ((byte*) current + 12);
            }
            while (current != _Last);
        }
        return;
    }
    
    /// <summary>
    /// Copies 12-byte elements from the back of [_First, _Last) into the slots ending at _Dest,
    /// walking downward, and returns the start of the written range. Walking backward keeps the
    /// copy correct when the destination overlaps the source at a higher address. With 2 elements,
    /// the result is 24 bytes below _Dest.
    /// </summary>
    internal static ActionDrawTerrain.HexInfo* MoveHexInfosBackward(ActionDrawTerrain.HexInfo* _First, ActionDrawTerrain.HexInfo* _Last, ActionDrawTerrain.HexInfo* _Dest)
    {
        ActionDrawTerrain.HexInfo* target = _Dest;
        ActionDrawTerrain.HexInfo* source = _Last;
        if (_First != _Last)
        {
            do
            {
                source = (ActionDrawTerrain.HexInfo*) ((byte*) source - 12);
                target = (ActionDrawTerrain.HexInfo*) ((byte*) target - 12);
                *((int*) target) = *((int*) source);
                *((int*) ((byte*) target + 4)) = *((int*) ((byte*) source + 4));
                *((int*) ((byte*) target + 8)) = *((int*) ((byte*) source + 8));
            }
            while (source != _First);
        }
        
        return target;
    }
    
    /// <summary>
    /// Writes the 16-byte value at _Val into each slot of [_First, _Last) as four ints taken from
    /// offsets 0, 4, 8 and 12 of the value. As with FillHexInfos, the range length must be a
    /// multiple of 16 bytes.
    /// </summary>
    internal static void FillSegmentInfos(ActionExtTerrain.SegmentInfo* _First, ActionExtTerrain.SegmentInfo* _Last, ActionExtTerrain.SegmentInfo* _Val)
    {
        if (_First != _Last)
        {
            int* second = (int*) ((byte*) _Val + 4);
            Index* startIndex = (Index*) ((byte*) _Val + 8);
            Index* endIndex = (Index*) ((byte*) startIndex + 4);
            ActionExtTerrain.SegmentInfo* current = _First;
            do
            {
                *((int*) current) = *((int*) _Val);
                *((int*) ((byte*) current + 4)) = *second;
                *((int*) ((byte*) current + 8)) = *((int*) startIndex);
                *((int*) ((byte*) current + 12)) = *((int*) endIndex);
                current = (ActionExtTerrain.SegmentInfo*) ((byte*) current + 16);
            }
            while (current != _Last);
        }
        return;
    }
    
    /// <summary>
    /// Performs the same backward copy as MoveHexInfosBackward with a 16-byte stride; the three tag
    /// arguments are not read. With 3 elements, the result is _Dest minus 48 bytes.
    /// </summary>
    internal static ActionExtTerrain.SegmentInfo* MoveSegmentInfosBackward(ActionExtTerrain.SegmentInfo* _First, ActionExtTerrain.SegmentInfo* _Last, ActionExtTerrain.SegmentInfo* _Dest, random_access_iterator_tag _First_dest_cat, _Undefined_move_tag moveTag, _Range_checked_iterator_tag checkedTag)
    {
        ActionExtTerrain.SegmentInfo* target = _Dest;
        ActionExtTerrain.SegmentInfo* source = _Last;
        if (_First != _Last)
        {
            do
            {
                source = (ActionExtTerrain.SegmentInfo*) ((byte*) source - 16);
                target = (ActionExtTerrain.SegmentInfo*) ((byte*) target - 16);
                *((int*) target) = *((int*) source);
                *((int*) ((byte*) target + 4)) = *((int*) ((byte*) source + 4));
                *((int*) ((byte*) target + 8)) = *((int*) ((byte*) source + 8));
                *((int*) ((byte*) target + 12)) = *((int*) ((byte*) source + 12));
            }
            while (source != _First);
        }
        
        return target;
    }
    
    /// <summary>
    /// Copies the 12-byte value into the slot at _Ptr and skips the copy when _Ptr is null. If the
    /// copy does not complete, the finally block calls the placement form of delete on the slot. A
    /// finished or skipped copy sets constructed, so the finally block then does nothing.
    /// </summary>
    internal static void ConstructHexInfo(HexInfoAllocator* allocator, ActionDrawTerrain.HexInfo* _Ptr, ActionDrawTerrain.HexInfo* _Val)
    {
        ActionDrawTerrain.HexInfo* place = _Ptr;
        void* memory = (void*) _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *((int*) _Ptr) = *((int*) _Val);
                *((int*) ((byte*) _Ptr + 4)) = *((int*) ((byte*) _Val + 4));
                *((int*) ((byte*) _Ptr + 8)) = *((int*) ((byte*) _Val + 8));
            }
            
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) place, memory);
            }
            
        }
        
        return;
    }
    
    /// <summary>
    /// Follows the same construct-in-place pattern as ConstructHexInfo for a 16-byte segment info,
    /// copying four ints.
    /// </summary>
    internal static void ConstructSegmentInfo(SegmentInfoAllocator* allocator, ActionExtTerrain.SegmentInfo* _Ptr, ActionExtTerrain.SegmentInfo* _Val)
    {
        ActionExtTerrain.SegmentInfo* place = _Ptr;
        void* memory = (void*) _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *((int*) _Ptr) = *((int*) _Val);
                *((int*) ((byte*) _Ptr + 4)) = *((int*) ((byte*) _Val + 4));
                *((int*) ((byte*) _Ptr + 8)) = *((int*) ((byte*) _Val + 8));
                *((int*) ((byte*) _Ptr + 8 + 4)) = *((int*) ((byte*) _Val + 8 + 4));
            }
            
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*) place, memory);
            }
            
        }
        
        return;
    }
    
    /// <summary>
    /// Destroys only the string at offset 4 of the item; the item's own memory stays with whatever
    /// vector holds it.
    /// </summary>
    internal static void ReleaseChangeItemData(ChangeItem* item)
    {
        DestroyString((NativeString*) (((byte*) item) + 4));
        return;
    }
    
    /// <summary>
    /// Releases the change-item vector embedded at offset 20 of the entry, including each item's
    /// string.
    /// </summary>
    internal static void ReleaseHistoryEntryChanges(HistoryEntry* entry)
    {
        ReleaseChangeItems((ChangeItemVectorBase*) ((byte*) entry + 20));
        return;
    }
    
    /// <summary>
    /// Forwards to ReleaseHistoryEntryStorage, which releases every entry's change items before
    /// freeing the entry block.
    /// </summary>
    internal static void ReleaseHistoryEntries(HistoryEntryVectorBase* entries)
    {
        ReleaseHistoryEntryStorage(entries);
        return;
    }
    
    /// <summary>
    /// Two history iterators are equal exactly when their first 32-bit fields match.
    /// </summary>
    internal static bool HistoryIteratorsDiffer(HistoryIterator* iterator, HistoryIterator* _Right)
    {
        return *((int*) iterator) != *((int*) _Right);
    }
    
    /// <summary>
    /// Change items are 32 bytes, hence the shift by 5; 96 bytes gives 3.
    /// </summary>
    internal static uint ChangeItemCount(ChangeItemVectorBase* vector)
    {
        uint first = (uint) (*((int*) ((byte*) vector + 4)));
        if (first == 0)
        {
            return 0;
        }
        
        return (uint) ((*((int*) ((byte*) vector + 8)) - (int) first) >> 5);
    }
    
    /// <summary>
    /// Follows ReserveFolderVector's pattern with 32-byte items: the triple is zeroed first, so a
    /// zero request returns false and leaves an empty vector.
    /// </summary>
    internal static bool ReserveChangeItems(ChangeItemVectorBase* vector, uint _Capacity)
    {
        *((int*) ((byte*) vector + 4)) = 0;
        *((int*) ((byte*) vector + 8)) = 0;
        *((int*) ((byte*) vector + 12)) = 0;
        if (_Capacity == 0)
        {
            return false;
        }
        
        // 134217727 is the largest count whose 32-byte total still fits in 32 bits; any larger
        // count goes to ThrowLengthError.
        if (134217727 < _Capacity)
        {
            ThrowLengthError();
        }
        
        // End is first + _Capacity × 32. For 4 items and a buffer at 5000, it is 5128.
        ChangeItem* buffer = AllocateChangeItemBuffer((ChangeItemAllocator*) vector, _Capacity);
        *((int*) ((byte*) vector + 4)) = (int) buffer;
        *((int*) ((byte*) vector + 8)) = (int) buffer;
        *((int*) ((byte*) vector + 12)) = (int) _Capacity * 32 + (int) buffer;
        return true;
    }
    
    /// <summary>
    /// Each 32-byte item's string at offset 4 is released through DestroyString before the block is freed.
    /// Freeing the block alone would skip them.
    /// </summary>
    internal static void ReleaseChangeItems(ChangeItemVectorBase* vector)
    {
        uint first = (uint) (*((int*) ((byte*) vector + 4)));
        if (first != 0)
        {
            ChangeItem* last = (ChangeItem*) *((int*) ((byte*) vector + 8));
            ChangeItem* item = (ChangeItem*) first;
            if (item != last)
            {
                do
                {
                    DestroyString((NativeString*) ((byte*) item + 4));
                    item = (ChangeItem*) ((byte*) item + 32);
                }
                while (item != last);
            }
            
            // The block is freed through the pointer reread from offset 4, which still equals
            // first because the loop does not change it.
            delete(*((int*) ((byte*) vector + 4)));
        }
        
        *((int*) ((byte*) vector + 4)) = 0;
        *((int*) ((byte*) vector + 8)) = 0;
        *((int*) ((byte*) vector + 12)) = 0;
        return;
    }
    
    /// <summary>
    /// History entries are 36 bytes, so a 108-byte span gives 3.
    /// </summary>
    internal static uint HistoryEntryCount(HistoryEntryVectorBase* entries)
    {
        uint first = (uint) (*((int*) ((byte*) entries + 4)));
        if (first == 0)
        {
            return 0;
        }
        
        return (uint) ((*((int*) ((byte*) entries + 8)) - (int) first) / 36);
    }
    
    /// <summary>
    /// Releases the change items inside each 36-byte entry of [_First, _Last) but frees no entry
    /// storage. The range must be a whole number of entries, since the loop stops only on an exact
    /// match with _Last.
    /// </summary>
    internal static void ReleaseHistoryEntryRange(HistoryEntryVectorBase* entries, HistoryEntry* _First, HistoryEntry* _Last)
    {
        HistoryEntry* entry = _First;
        if (_First != _Last)
        {
            do
            {
                ReleaseChangeItems((ChangeItemVectorBase*) ((byte*) entry + 20));
                entry = (HistoryEntry*) ((byte*) entry + 36);
            }
            while (entry != _Last);
        }
        return;
    }
    
    /// <summary>
    /// Runs the same per-entry release as ReleaseHistoryEntryRange from first to last, then deletes
    /// the block and zeroes the triple. With no storage, only the zeroing happens.
    /// </summary>
    internal static void ReleaseHistoryEntryStorage(HistoryEntryVectorBase* entries)
    {
        uint first = (uint) (*((int*) ((byte*) entries + 4)));
        if (first != 0)
        {
            HistoryEntry* last = (HistoryEntry*) *((int*) ((byte*) entries + 8));
            HistoryEntry* entry = (HistoryEntry*) first;
            if (entry != last)
            {
                do
                {
                    ReleaseChangeItems((ChangeItemVectorBase*) ((byte*) entry + 20));
                    entry = (HistoryEntry*) ((byte*) entry + 36);
                }
                while (entry != last);
            }
            
            delete(*((int*) ((byte*) entries + 4)));
        }
        
        *((int*) ((byte*) entries + 4)) = 0;
        *((int*) ((byte*) entries + 8)) = 0;
        *((int*) ((byte*) entries + 12)) = 0;
        return;
    }
    
    /// <summary>
    /// Allocator and count are unused; the block is deleted as a whole.
    /// </summary>
    internal static void FreeHistoryEntries(HistoryEntryAllocator* allocator, HistoryEntry* _Ptr, uint count)
    {
        delete((void*) _Ptr);
        return;
    }
}

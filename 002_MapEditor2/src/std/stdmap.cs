/*
 * Declares ten unsafe structs in namespace std with no fields of their own. Each has one static
 * method taking a destination and a source pointer of its own type, and every method body is
 * empty, so a call changes nothing at either address. Callers may pass any pointers, null
 * included, since neither is read or written.
 */
namespace std
{
    #region VCBridge
    //----------------------------------------------------------------------
    //--------------------------------------------------------------------------------
    unsafe struct StringAllocator
    {
        /// <summary>
        /// The struct has no fields, so there is no state to copy to dest.
        /// </summary>
        public static void AssignBlockA( StringAllocator* dest, StringAllocator* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockC
    {
        public static void AssignBlockC( NativeBlockC* dest, NativeBlockC* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockG
    {
        /// <summary>
        /// Leaves dest as it was; src is not read.
        /// </summary>
        public static void AssignBlockG( NativeBlockG* dest, NativeBlockG* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockK
    {
        public static void AssignBlockK( NativeBlockK* dest, NativeBlockK* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockP
    {
        public static void AssignBlockP( NativeBlockP* dest, NativeBlockP* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct HexIndexAllocator
    {
        /// <summary>
        /// No copy takes place; HexIndexAllocator holds no data.
        /// </summary>
        public static void AssignBlockT( HexIndexAllocator* dest, HexIndexAllocator* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct StringVectorAllocator
    {
        public static void AssignBlockV( StringVectorAllocator* dest, StringVectorAllocator* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockX
    {
        public static void AssignBlockX( NativeBlockX* dest, NativeBlockX* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct PlainIntAllocator
    {
        /// <summary>
        /// Empty body: dest stays unchanged whatever src holds.
        /// </summary>
        public static void AssignBlockE( PlainIntAllocator* dest, PlainIntAllocator* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct IndexVectorAllocator
    {
        /// <summary>
        /// Ignores both pointers; there is nothing in the struct to assign.
        /// </summary>
        public static void AssignBlockF( IndexVectorAllocator* dest, IndexVectorAllocator* src ) { }
    }

    #endregion // VCBridge


}

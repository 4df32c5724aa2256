namespace std
{
    #region VCBridge
    //----------------------------------------------------------------------
    //--------------------------------------------------------------------------------
    unsafe struct NativeBlockA
    {
        /// <summary>
        /// These assign helpers have empty bodies, so calling them copies nothing and leaves dest
        /// unchanged.
        /// </summary>
        public static void AssignBlockA( NativeBlockA* dest, NativeBlockA* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockC
    {
        /// <summary>
        /// Empty body; dest is not changed.
        /// </summary>
        public static void AssignBlockC( NativeBlockC* dest, NativeBlockC* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockG
    {
        /// <summary>
        /// Empty body; dest is not changed.
        /// </summary>
        public static void AssignBlockG( NativeBlockG* dest, NativeBlockG* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockK
    {
        /// <summary>
        /// Empty body; dest is not changed.
        /// </summary>
        public static void AssignBlockK( NativeBlockK* dest, NativeBlockK* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockP
    {
        /// <summary>
        /// Empty body; dest is not changed.
        /// </summary>
        public static void AssignBlockP( NativeBlockP* dest, NativeBlockP* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockT
    {
        /// <summary>
        /// Empty body; dest is not changed.
        /// </summary>
        public static void AssignBlockT( NativeBlockT* dest, NativeBlockT* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockV
    {
        /// <summary>
        /// Empty body; dest is not changed.
        /// </summary>
        public static void AssignBlockV( NativeBlockV* dest, NativeBlockV* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockX
    {
        /// <summary>
        /// Empty body; dest is not changed.
        /// </summary>
        public static void AssignBlockX( NativeBlockX* dest, NativeBlockX* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockE
    {
        /// <summary>
        /// Empty body; dest is not changed.
        /// </summary>
        public static void AssignBlockE( NativeBlockE* dest, NativeBlockE* src ) { }
    }

    //----------------------------------------------------------------------
    unsafe struct NativeBlockF
    {
        /// <summary>
        /// Empty body; dest is not changed.
        /// </summary>
        public static void AssignBlockF( NativeBlockF* dest, NativeBlockF* src ) { }
    }

    #endregion // VCBridge


}

/*
 * Holds an x and y pair as two 32-bit ints in one 8-byte sequential block, and AssignIndex copies
 * both words from src to dest through raw pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace Base
{
    #region VCBridge
    //-----------------------------------------------------
    [StructLayout( LayoutKind.Sequential, Size = 8 )]
    public unsafe struct Index
    {
        public int x;
        public int y;

        public static void AssignIndex( Index* dest, Index* src )
        {
            *(int*)dest = *(int*)src;
            *((int*)dest + 1) = *((int*)src + 1);
        }
    }

    #endregion // VCBridge
}

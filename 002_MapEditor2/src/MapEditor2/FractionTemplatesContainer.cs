/*
 * Owns two natively allocated objects, a fraction template list and a fraction vector, both made
 * in the constructor through Module1's allocator and freed in Dispose. A single shared instance is
 * built by a static initializer and reached through Get, and GetFractionTemplateList hands out the
 * native list pointer.
 */
using System;
using Logic;

namespace MapEditor2
{
    #region VCBridge
    // logical fraction
    internal class FractionTemplatesContainer : IDisposable
    {
        unsafe std.FractionVector* fractions;
        unsafe Logic.FractionTemplateList* templates;

        public unsafe FractionTemplatesContainer()
        {
            Logic.FractionTemplateList* mem = (Logic.FractionTemplateList*)Module1.@new( (uint)sizeof(Logic.FractionTemplateList) );
            try
            {
                // If construction throws, the raw block is freed before the exception goes on; if
                // allocation gave null, templates stays null.
                templates = mem != null ? Module1.ConstructFractionTemplateList( mem ) : null;
            }
            catch
            {
                Module1.delete( mem );
                throw;
            }

            std.FractionVector* vec = (std.FractionVector*)Module1.@new( (uint)sizeof(std.FractionVector) );
            if( vec != null )
            {
                // empty vector: first, last and end pointers
                int* slots = (int*)vec;
                slots[1] = 0;
                slots[2] = 0;
                slots[3] = 0;
            }
            fractions = vec;
        }

        /// <summary>
        /// Each pointer is nulled once freed, so a second Dispose call frees nothing twice.
        /// </summary>
        public virtual unsafe void Dispose()
        {
            if( templates != null )
            {
                Module1.DestructFractionTemplateList( templates );
                Module1.delete( templates );
                templates = null;
            }

            if( fractions != null )
            {
                Module1.DestructFractionVector( fractions );
                Module1.delete( fractions );
                fractions = null;
            }
        }

        public void Release()
        {
        }

        public unsafe Logic.FractionTemplateList* GetFractionTemplateList()
        {
            return templates;
        }

        /// <summary>
        /// Created when the class is first used, before any caller can reach Get.
        /// </summary>
        static FractionTemplatesContainer g_FractionList = new FractionTemplatesContainer();
        public static FractionTemplatesContainer Get { get { return g_FractionList; } }

    }

    #endregion // VCBridge
}

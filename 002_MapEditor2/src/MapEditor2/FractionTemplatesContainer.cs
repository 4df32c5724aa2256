using System;
using Logic;

namespace MapEditor2
{
    #region VCBridge
    // logical fraction
    internal class FractionTemplatesContainer : IDisposable
    {
        /// <summary>
        /// Both pointers own native memory released in Dispose.
        /// </summary>
        unsafe std.FractionVector* fractions;
        unsafe Logic.FractionTemplateList* templates;

        public unsafe FractionTemplatesContainer()
        {
            // If the constructor throws, the raw block is freed before rethrowing so it does not
            // leak.
            Logic.FractionTemplateList* mem = (Logic.FractionTemplateList*)Module1.@new( 16u );
            try
            {
                templates = mem != null ? Module1.ConstructFractionTemplateList( mem ) : null;
            }
            catch
            {
                Module1.delete( mem );
                throw;
            }

            // A 16-byte block whose last three slots are zeroed to form an empty vector.
            std.FractionVector* vec = (std.FractionVector*)Module1.@new( 16u );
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
        /// Each pointer is nulled after release, so calling Dispose again does nothing.
        /// </summary>
        public virtual unsafe void Dispose()
        {
            Logic.FractionTemplateList* t1 = templates;
            if( t1 != null )
            {
                Logic.FractionTemplateList* t2 = t1;
                Module1.DestructFractionTemplateList( t2 );
                Module1.delete( t2 );
                templates = null;
            }

            std.FractionVector* f1 = fractions;
            if( f1 != null )
            {
                std.FractionVector* f2 = f1;
                Module1.DestructFractionVector( f2 );
                Module1.delete( f2 );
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
        /// Created once per process; nothing shown here disposes it.
        /// </summary>
        static FractionTemplatesContainer g_FractionList = new FractionTemplatesContainer();
        public static FractionTemplatesContainer Get { get { return g_FractionList; } }

    }

    #endregion // VCBridge
}

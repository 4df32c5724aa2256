namespace MapEditor2
{
    partial class SpellList : BaseResourceList
    {
        /// <summary>
        /// Single shared instance, built when the class is first touched; Get always returns this
        /// one object.
        /// </summary>
        static private SpellList spellList = new SpellList();

        // public methods
        public static SpellList Get
        {
            get { return spellList; }
        }

        // public destructors
        public override void Dispose()
        {
        }

        // constructors
        public SpellList()
            : base()
        {
        }
    }
}

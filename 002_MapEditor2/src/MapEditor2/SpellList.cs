/*
 * Singleton list of spells read from the game data table "spells". Each record extends the base
 * resource record with a use count and a target text. Construction fills and localizes the list at
 * once through Init. The empty Dispose override leaves the records, and the base class's
 * localization subscription, in place.
 */
namespace MapEditor2
{
    partial class SpellList : BaseResourceList
    {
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
            Init();
        }

        // Loads the spells of the game data (rows: name, image file, uses, target) once.
        public override unsafe bool Init()
        {
            // The count guard keeps a second Init from adding the rows again, while Localize still
            // runs each time.
            if (GetInfoCount() == 0)
                foreach (string[] row in Module1.GetGameResources("spells"))
                {
                    // A row without a second column passes no image file, so the record gets the
                    // default picture or -1.
                    SpellInfo* info = (SpellInfo*)AddInfo(row[0], row.Length > 1 ? row[1] : null, (uint)sizeof(SpellInfo));
                    int uses;
                    // A missing or non-numeric third column gives 0 uses.
                    info->uses = row.Length > 2 && int.TryParse(row[2], out uses) ? uses : 0;
                    // The target string is constructed here because AddInfo constructs only the
                    // base record's strings.
                    Module1.ConstructString(&info->target);
                    Module1.AssignString(&info->target, row.Length > 3 ? row[3] : "");
                }
            Localize();
            // True when the table gave at least one spell.
            return GetInfoCount() != 0;
        }

        /// <summary>
        /// Hides the base GetInfo with a typed result; it still returns null for an index out of
        /// range.
        /// </summary>
        public new unsafe SpellInfo* GetInfo(int index)
        {
            return (SpellInfo*)base.GetInfo(index);
        }
    }
}

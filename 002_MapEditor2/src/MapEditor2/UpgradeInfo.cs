using System;
using System.Collections.Generic;

namespace MapEditor2
{
    // Level-up tables of the game data (rows: table name = unit type, level 1..n, names of the
    // perks or spells offered at that level). A table is a std.LevelList (vector of
    // vector<string>, 16-byte elements) in arena memory, built once.
    internal unsafe class UpgradeInfo
    {
        static private UpgradeInfo upgradeInfo = new UpgradeInfo();
        private Dictionary<string, IntPtr> tables = new Dictionary<string, IntPtr>();

        public static UpgradeInfo Get
        {
            get { return upgradeInfo; }
        }

        private UpgradeInfo()
        {
            Dictionary<string, List<string[]>> rows = new Dictionary<string, List<string[]>>();
            foreach (string[] row in Module1.GetGameResources("upgrades"))
            {
                int level;
                if (row.Length < 2 || !int.TryParse(row[1], out level) || level < 1)
                    continue;
                List<string[]> levels;
                if (!rows.TryGetValue(row[0], out levels))
                    rows[row[0]] = levels = new List<string[]>();
                while (levels.Count < level)
                    levels.Add(new string[0]);
                string[] names = new string[row.Length - 2];
                Array.Copy(row, 2, names, 0, names.Length);
                levels[level - 1] = names;
            }
            foreach (KeyValuePair<string, List<string[]>> table in rows)
            {
                int* list = (int*)Module1.@new((uint)sizeof(std.LevelList));
                int* buffer = (int*)Module1.@new((uint)(sizeof(StringVector) * table.Value.Count));
                for (int i = 0; i < table.Value.Count; i++)
                    FillStrings((StringVector*)(buffer + 4 * i), table.Value[i]);
                list[1] = (int)buffer;
                list[2] = list[3] = (int)(buffer + 4 * table.Value.Count);
                tables[table.Key] = (IntPtr)list;
            }
        }

        // Makes v (16 bytes) a vector holding copies of the names.
        private static void FillStrings(StringVector* v, string[] names)
        {
            int* header = (int*)v;
            header[1] = header[2] = header[3] = 0;
            if (names.Length == 0)
                return;
            NativeString* first = (NativeString*)Module1.@new((uint)(sizeof(NativeString) * names.Length));
            for (int i = 0; i < names.Length; i++)
            {
                Module1.ConstructString(first + i);
                Module1.AssignString(first + i, names[i]);
            }
            header[1] = (int)first;
            header[2] = header[3] = (int)(first + names.Length);
        }

        // The table of a unit type, null when it has none.
        public std.LevelList* Find(NativeString* tableName)
        {
            IntPtr table;
            if (tableName == null || !tables.TryGetValue(new string(Module1.GetCString(tableName)), out table))
                return null;
            return (std.LevelList*)table;
        }

        // Level entries (vector<string>) of a table.
        public StringVector* Level(std.LevelList* m, int level)
        {
            return (StringVector*)(*(int*)((byte*)m + 4) + 16 * (level - 1));
        }

        // New vector (arena; the caller frees it with FreeEntries28 + delete) of the names offered
        // at `level` (1-based) that are not in havePerks yet.
        public StringVector* PerkRequest(std.LevelList* m, StringVector* havePerks, int level)
        {
            if (m == null || level < 1 || level > m->size())
                return null;
            StringVector* offered = Level(m, level);
            List<string> names = new List<string>();
            for (uint i = 0; i < offered->size(); i++)
            {
                bool have = false;
                for (uint j = 0; havePerks != null && j < havePerks->size() && !have; j++)
                    have = Module1.AreStringsEqual(havePerks->_First + j, offered->_First + i);
                if (!have)
                    names.Add(new string(Module1.GetCString(offered->_First + i)));
            }
            StringVector* result = (StringVector*)Module1.@new((uint)sizeof(StringVector));
            FillStrings(result, names.ToArray());
            return result;
        }
    }
}

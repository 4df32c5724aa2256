using System;
using System.Runtime.InteropServices;

namespace MapEditor2
{
    // Perk and spell records of the resource lists: name 0, localized name 28, description 56,
    // image index 84.
    [StructLayout(LayoutKind.Explicit, Size = 88)]
    public unsafe struct PerkInfo
    {
        [FieldOffset(0)] public std.NativeString name;
        [FieldOffset(28)] public std.NativeString locName;
        [FieldOffset(56)] public std.NativeString desc;
        [FieldOffset(84)] public int image;
    }

    // A spell adds its number of uses (88) and its target kind (92).
    [StructLayout(LayoutKind.Explicit, Size = 120)]
    public unsafe struct SpellInfo
    {
        [FieldOffset(0)] public std.NativeString name;
        [FieldOffset(28)] public std.NativeString locName;
        [FieldOffset(56)] public std.NativeString desc;
        [FieldOffset(84)] public int image;
        [FieldOffset(88)] public int uses;
        [FieldOffset(92)] public std.NativeString target;
    }

    partial class PerkList : BaseResourceList
    {
        static private PerkList perkList = new PerkList();

        public static PerkList Get
        {
            get { return perkList; }
        }

        public override void Dispose()
        {
        }

        public PerkList()
            : base()
        {
            Init();
        }

        // Loads the perks of the game data (rows: name, image file) once.
        public override unsafe bool Init()
        {
            if (GetInfoCount() == 0)
                foreach (string[] row in Module1.GetGameResources("perks"))
                    AddInfo(row[0], row.Length > 1 ? row[1] : null, (uint)sizeof(PerkInfo));
            Localize();
            return GetInfoCount() != 0;
        }

        public new unsafe PerkInfo* GetInfo(int index)
        {
            return (PerkInfo*)base.GetInfo(index);
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace MapEditor2
{
    // Editor-wide objects the dialogs reach by name: the terrain presets and the map image
    // ("smudges" layer: the image file named in the map info).
    internal static unsafe class TheEditor
    {
        public static Logic.Extention.PresetManager* PresetManager()
        {
            return Module1.GetPresetManager();
        }

        public static MapSmudges* Smudges()
        {
            return (MapSmudges*)&Module1.GetMapDocument()->MapInfo.image;
        }
    }

    // The map image of the document (its file name, a std::string).
    [StructLayout(LayoutKind.Explicit, Size = 28)]
    internal unsafe struct MapSmudges
    {
        [FieldOffset(0)] public std.NativeString image;

        public bool Empty()
        {
            fixed (MapSmudges* self = &this)
                return Module1.IsEmpty(&self->image);
        }
    }
}

using System;

using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace MapEditor2
{
    /// <summary>
    /// Base class for list of resourcies (Units, Texts, Spells, etc).
    /// </summary>
    abstract partial class BaseResourceList : IDisposable
    {
        // private data
        unsafe protected std.NativeList* list;
        private ImageList bigImages;
        private ImageList smallImages;

        // public methods
        public unsafe BaseResourceList()
        {
            // create list
            list = (std.NativeList*)Module1.@new((uint)sizeof(std.NativeList));
            // Offsets 4, 8 and 12 are zeroed so the list starts empty and GetInfoCount returns 0
            // before anything is added.
            if (list != null)
            {
                *(int*)((byte*)list + 4) = 0;
                *(int*)((byte*)list + 8) = 0;
                *(int*)((byte*)list + 12) = 0;
            }

            // create images
            bigImages = new ImageList();
            bigImages.ColorDepth = ColorDepth.Depth24Bit;
            bigImages.ImageSize = new System.Drawing.Size(48, 48);
            smallImages = new ImageList();
            smallImages.ColorDepth = ColorDepth.Depth24Bit;
            smallImages.ImageSize = new System.Drawing.Size(16, 16);

            // add 'No Image' picture
            string prefix = new String(Module1.GetCString((std.NativeString*)Module1.getGameType()));
            string noImageFile = String.Format("{0}_NoImage.bmp", prefix);
            // When the file is absent no picture is added, so image indices start at 0 with the
            // first real resource instead of the placeholder.
            if (File.Exists(noImageFile))
            {
                Image noImage = Image.FromFile(noImageFile);
                AddImage(noImage);
            }

            // setup localization
            Localization.EditorLocManager.Get.OnAfterManagerReload += new Localization.LocManagerEvent(Localize);
        }

        public abstract bool Init();

        public virtual unsafe void Dispose()
        {
            Localization.EditorLocManager.Get.OnAfterManagerReload -= new Localization.LocManagerEvent(Localize);
            if (list != null)
            {
                // Iterators are invalidated before the storage at offset 4 is freed; after that
                // the fields are zeroed and the list itself is released.
                Module1.invalidate_iterators(list);
                void* storage = (void*)*(int*)((byte*)list + 4);
                if (storage != null)
                {
                    Module1.delete(storage);
                }
                *(int*)((byte*)list + 4) = 0;
                *(int*)((byte*)list + 8) = 0;
                *(int*)((byte*)list + 12) = 0;
                Module1.delete(list);
                // Cleared so a second Dispose call finds null and does nothing.
                list = (std.NativeList*)0;
            }
        }

        unsafe public int GetInfoCount()
        {
            // Offset 4 holds the start pointer and offset 8 the end pointer of a native array of
            // 4-byte entries; a zero start means no storage yet, so the count is 0.
            int start = *(int*)((byte*)list + 4);
            if (start == 0)
                return 0;
            // Bytes between end and start divided by 4, e.g. start 1000 and end 1012 give 3
            // entries.
            return (*(int*)((byte*)list + 8) - start) >> 2;
        }

        // Record index (position in the list), or null when out of range.
        unsafe public ResourceInfo* GetInfo(int index)
        {
            if (index < 0 || index >= GetInfoCount())
                return null;
            return (ResourceInfo*)((int*)*(int*)((byte*)list + 4))[index];
        }

        // Index of the record with this name, -1 when there is none.
        unsafe public int FindByName(std.NativeString* name)
        {
            int count = GetInfoCount();
            for (int i = 0; i < count; i++)
                if (Module1.AreStringsEqual((std.NativeString*)GetInfo(i), name))
                    return i;
            return -1;
        }

        // Index of the record with this name, -1 when there is none.
        unsafe public int FindByName(string name)
        {
            int count = GetInfoCount();
            for (int i = 0; i < count; i++)
                if (new string(Module1.GetCString((std.NativeString*)GetInfo(i))) == name)
                    return i;
            return -1;
        }

        // Re-reads the localized names ("#<name>_name") and descriptions ("#<name>_desc"); a key
        // with no entry leaves the text empty, so callers fall back to the name.
        protected unsafe void Localize()
        {
            int count = GetInfoCount();
            for (int i = 0; i < count; i++)
            {
                ResourceInfo* info = GetInfo(i);
                string name = new string(Module1.GetCString(&info->name));
                Module1.AssignString(&info->locName, Localization.EditorLocManager.Get.GetLocalized("#" + name + "_name", false, true));
                Module1.AssignString(&info->desc, Localization.EditorLocManager.Get.GetLocalized("#" + name + "_desc", false, true));
            }
        }

        // Adds a record of `size` bytes (>= 88; the tail is zeroed) for a game data row: name and
        // image file (loaded when it exists, else the 'No Image' picture or -1).
        protected unsafe ResourceInfo* AddInfo(string name, string imageFile, uint size)
        {
            ResourceInfo* info = (ResourceInfo*)Module1.@new(size);
            for (uint k = 84; k < size; k++)
                ((byte*)info)[k] = 0;
            Module1.ConstructString(&info->name);
            Module1.ConstructString(&info->locName);
            Module1.ConstructString(&info->desc);
            Module1.AssignString(&info->name, name);
            info->image = bigImages.Images.Count > 0 ? 0 : -1;
            if (!String.IsNullOrEmpty(imageFile))
            {
                string file = Path.Combine("DataTools/MapEditor2/Engine", imageFile);
                if (File.Exists(file))
                    info->image = AddImage(Image.FromFile(file));
            }
            ((RawVector*)list)->Push((int)info);
            return info;
        }

        public ImageList GetBigImages()
        {
            return bigImages;
        }

        public ImageList GetSmallImages()
        {
            return smallImages;
        }

        unsafe public Image GetBigImage(ResourceInfo* info)
        {
            return bigImages.Images[info->image];
        }

        unsafe public Image GetSmallImage(ResourceInfo* info)
        {
            return smallImages.Images[info->image];
        }

        // protected methods
        protected int AddImage(Image img)
        {
            // The same image goes into both lists so one index selects the matching big and small
            // picture; the return value is that shared index.
            bigImages.Images.Add(img);
            smallImages.Images.Add(img);
            return bigImages.Images.Count - 1;
        }
    }
}

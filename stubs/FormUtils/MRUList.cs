// Stands in for the game's FormUtils library MRUList: the list of recently opened files (newest
// first), a native record whose std::string vector is read directly by MainF, kept in a text file.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using TriggerSystem;

namespace FormUtils
{
	/// <summary>20 bytes: maxCount 0, vector of 28-byte std::string at 4 (first 8, last 12, end 16).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 20)]
	public unsafe struct MRUList
	{
		[FieldOffset(0)] public int maxCount;
		[FieldOffset(4)] public std.StringVector files;

		public static MRUList* Create(int maxCount)
		{
			MRUList* l = (MRUList*)NativeVector.Alloc(sizeof(MRUList));
			l->maxCount = maxCount;
			return l;
		}

		public int Count { get { fixed (MRUList* self = &this) return NativeVector.Count((byte*)self + 4, sizeof(std.NativeString)); } }

		public string this[int i] { get { fixed (MRUList* self = &this) return new string(Module1.GetCString((std.NativeString*)NativeVector.At((byte*)self + 4, sizeof(std.NativeString), i))); } }

		/// <summary>Puts path at the front (taken out of its old place), dropping the oldest beyond maxCount.</summary>
		public void Add(sbyte* path)
		{
			Add(new string(path));
		}

		public void Add(string path)
		{
			fixed (MRUList* self = &this)
			{
				byte* vec = (byte*)self + 4;
				for (int i = Count - 1; i >= 0; i--)
					if (string.Equals(this[i], path, StringComparison.OrdinalIgnoreCase)) RemoveAt(i);
				std.NativeString* s = (std.NativeString*)NativeVector.InsertAt(vec, sizeof(std.NativeString), 0);
				Module1.ConstructString(s);
				Module1.AssignString(s, path);
				while (maxCount > 0 && Count > maxCount) RemoveAt(Count - 1);
			}
		}

		public void RemoveAt(int i)
		{
			fixed (MRUList* self = &this)
			{
				std.NativeString* s = (std.NativeString*)NativeVector.At((byte*)self + 4, sizeof(std.NativeString), i);
				if (s == null) return;
				Module1.DestroyString(s);
				NativeVector.RemoveAt((byte*)self + 4, sizeof(std.NativeString), i);
			}
		}

		/// <summary>Reads the list from file (one path per line, newest first); a missing file leaves it empty.</summary>
		public void Load(sbyte* file)
		{
			string name = new string(file);
			while (Count > 0) RemoveAt(Count - 1);
			if (!File.Exists(name)) return;
			string[] lines = File.ReadAllLines(name, Encoding.UTF8);
			for (int i = lines.Length - 1; i >= 0; i--)
				if (lines[i].Length > 0) Add(lines[i]);
		}

		public void Save(sbyte* file)
		{
			string[] lines = new string[Count];
			for (int i = 0; i < lines.Length; i++) lines[i] = this[i];
			File.WriteAllLines(new string(file), lines, Encoding.UTF8);
		}
	}
}

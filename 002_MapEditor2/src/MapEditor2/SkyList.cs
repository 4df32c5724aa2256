using System;
using TXML;

namespace MapEditor2
{
	internal class SkyList : IDisposable
	{
		private static SkyList skyList = new SkyList();

		private unsafe Document *doc;

		public static SkyList Get
		{
			get
			{
				return skyList;
			}
		}

		// Loads the list file named in the config (GetEditorConfig + 112); a missing file leaves it empty.
		public unsafe SkyList()
		{
			Document *memory = (Document *)Module1.@new((uint)sizeof(Document));
			doc = Module1.ConstructDocument(memory);
			Module1.LoadXmlDocument(doc, (std.NativeString *)((byte *)Module1.GetEditorConfig() + 112), 2, false);
		}

		public unsafe string[] Names()
		{
			return GrassList.Names(doc);
		}

		/// <summary>
		/// Does nothing when no native document was created; DestroyDocument runs before the memory is freed.
		/// </summary>
		public unsafe virtual void Dispose()
		{
			if (doc != null)
			{
				Module1.DestroyDocument(doc);
				Module1.delete((void *)doc);
			}
		}
	}
}

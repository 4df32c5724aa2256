using System;
using TXML;

namespace MapEditor2
{
	internal class WaterList : IDisposable
	{
		private static WaterList waterList = new WaterList();

		private unsafe Document *doc;

		public static WaterList Get
		{
			get
			{
				return waterList;
			}
		}

		// Loads the list file named in the config (GetEditorConfig + 140); a missing file leaves it empty.
		public unsafe WaterList()
		{
			Document *memory = (Document *)Module1.@new((uint)sizeof(Document));
			doc = Module1.ConstructDocument(memory);
			Module1.LoadXmlDocument(doc, (std.NativeString *)((byte *)Module1.GetEditorConfig() + 140), 2, false);
		}

		public unsafe string[] Names()
		{
			return GrassList.Names(doc);
		}

		/// <summary>
		/// Skipped when doc is null; DestroyDocument must run on the document before delete frees it.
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

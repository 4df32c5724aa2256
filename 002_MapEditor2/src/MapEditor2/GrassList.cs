using System;
using Native;
using TXML;

namespace MapEditor2
{
	internal class GrassList : IDisposable
	{
		private static GrassList grassList = new GrassList();

		private unsafe Document *doc;

		public static GrassList Get
		{
			get
			{
				return grassList;
			}
		}

		public unsafe GrassList()
		{
			Document *mem = (Document *)Module1.@new((uint)sizeof(Document));
			Document *created;
			// If ConstructDocument throws, the raw 32-byte block is freed and the exception rethrown. A failed
			// allocation leaves created null.
			try
			{
				created = (mem != null) ? Module1.ConstructDocument(mem) : null;
			}
			catch
			{
				Module1.delete((void *)mem);
				throw;
			}
			doc = created;
			Module1.LoadXmlDocument(doc, (NativeString *)((byte *)Module1.GetEditorConfig() + 168), 2, false);
		}

		public unsafe string[] Names()
		{
			return Names(doc);
		}

		// "name" attributes of the root's children (the entries of a list file).
		internal static unsafe string[] Names(Document *doc)
		{
			Node *root = doc->root;
			int count = root == null ? 0 : Node.ChildCount(root);
			string[] names = new string[count];
			for (int i = 0; i < count; i++)
				names[i] = Node.GetAttr(Node.ChildAt(root, i), "name");
			return names;
		}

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

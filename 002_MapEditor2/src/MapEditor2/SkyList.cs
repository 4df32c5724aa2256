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

		/// <summary>
		/// Does nothing when no native document was created; fjc runs before the memory is freed.
		/// </summary>
		public unsafe virtual void Dispose()
		{
			if (doc != null)
			{
				Module1.fjc(doc);
				Module1.delete((void *)doc);
			}
		}
	}
}

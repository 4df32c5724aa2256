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

		/// <summary>
		/// Skipped when doc is null; fjc must run on the document before delete frees it.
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

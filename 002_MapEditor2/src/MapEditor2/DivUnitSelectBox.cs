using System;
using System.Windows.Forms;


using Ini;
using Models;
using Units;
using Engine;

namespace MapEditor2
{
	/// <summary>
	/// Summary description for DivUnitSelectBox.
	/// </summary>
	internal class DivUnitSelectBox : MultiSelectBox
	{
		/// <summary>
		/// Builds the child controls in the constructor, before any caller can change the options
		/// of the shared box.
		/// </summary>
		public DivUnitSelectBox()
		{
			_Init();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{}

		/// <summary>
		/// Skips the finalizer and runs the non-disposing path at once; here the override does
		/// nothing, so the base panel's cleanup is not reached.
		/// </summary>
		public void FinalizeNow()
		{
			System.GC.SuppressFinalize(this);
			Dispose(false);
		}
	}
}

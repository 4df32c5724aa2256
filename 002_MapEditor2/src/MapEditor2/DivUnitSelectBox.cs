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
			AddAllUnitTypes();
		}

		// Offers every unit type of the resources (tag: index in the unit collection); the same
		// type may be picked more than once.
		private unsafe void AddAllUnitTypes()
		{
			SetDuplicatesEnabled(true);
			SetRemoveFromAll(false);
			SetImages(DocResourceRepository.Get.GetSmallImages());
			DocResource_UnitCollection* units = MapEditor.Get.GetUnitsResources();
			int count = units->Array->Count(4);
			for (int i = 0; i < count; i++)
			{
				DocResource_Unit* unit = units->View(i);
				AddItem(new string(Module1.GetCString(&unit->Name)), unit->ImageIndex, i);
			}
			RefreshAllView();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Skips the finalizer and runs the non-disposing path at once.
		/// </summary>
		public void FinalizeNow()
		{
			System.GC.SuppressFinalize(this);
			Dispose(false);
		}
	}
}

using System;
using System.Windows.Forms;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MapEditor2.Tests")]

namespace MapEditor2
{
	static class Program
	{
		// MapEditor.Init creates the main window; the window creates the map view and the palette.
		[STAThread]
		static void Main()
		{
			MapEditor.Get.Init();
			Application.Run(MapEditor.Get.GetMainF());
		}
	}
}

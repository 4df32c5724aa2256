/*
 * Builds a read-only, scrollable text box and fills it once, in the constructor, with counts from
 * the editor's resource lists, the perk and spell lists, and the current map document. The text is
 * not refreshed while the window stays open.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace MapEditor2
{
    // Help > Test: a check of what the editor has loaded (resources, game data lists, the map).
    public unsafe class TestF : Form
    {
        public TestF()
        {
            TextBox tb = new TextBox();
            tb.Multiline = true;
            tb.ReadOnly = true;
            tb.ScrollBars = ScrollBars.Vertical;
            tb.Dock = DockStyle.Fill;
            // The report is built before LocalizeForm runs, from the editor and document state at
            // the moment the window is created.
            tb.Text = Report();
            Controls.Add(tb);
            ClientSize = new Size(420, 300);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "#mainHelpTest";
            Localization.EditorLocManager.Get.LocalizeForm(this, null);
        }

        private static string Report()
        {
            MapEditor e = MapEditor.Get;
            MapDocument* doc = Module1.GetMapDocument();
            StringBuilder sb = new StringBuilder();
            // The resource arrays are counted with an element size of 4.
            sb.AppendFormat("Units: {0}\r\n", e.GetUnitsResources()->Array->Count(4));
            sb.AppendFormat("Buildings: {0}\r\n", e.GetBuildingsResources()->Array->Count(4));
            sb.AppendFormat("Locations: {0}\r\n", e.GetLocationsResources()->Array->Count(4));
            sb.AppendFormat("Terrain: {0}\r\n", e.GetTerrainResources()->Array->Count(4));
            sb.AppendFormat("Perks: {0}\r\n", PerkList.Get.GetInfoCount());
            sb.AppendFormat("Spells: {0}\r\n", SpellList.Get.GetInfoCount());
            sb.AppendFormat("Map: {0} x {1}, border {2} x {3}\r\n", doc->MapInfo.mapSize.width, doc->MapInfo.mapSize.height,
                doc->MapInfo.mapBorderWidth, doc->MapInfo.mapBorderHeight);
            // Unit and faction totals come from Module1 for the current map document, not from the
            // resource lists above.
            sb.AppendFormat("Map units: {0}\r\n", Module1.GetUnitCount(doc));
            sb.AppendFormat("Factions: {0}\r\n", Module1.GetFractionCount(doc));
            return sb.ToString();
        }
    }
}

/*
 * Exercises the Map menu: resizing through NewMapF and MapResizeF, adding and removing factions,
 * the policy matrix, and the units list. Each test runs a menu item through Answer, which hands
 * each modal window that opens to the next step function and returns the windows' type names. The
 * static helpers read the document's unit vector directly, place spearmen and resize through
 * MapEditor.ResizeMap with a copied MapInfo. Tests start with Clean or note the faction count, and
 * their finally blocks restore size, factions and the modified flag, because all of them use the
 * document from the shared fixture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Base;
using Logic.Extention;
using MapEditor2;
using Xunit;
using static TestUi;

// The Map menu - map size (NewMapF, AnchorBox, MapResizeF), factions, policies, units list.
[Collection("Editor")]
public unsafe class MapMenuTests
{
    readonly MainF main;
    public MapMenuTests(EditorFixture f) => main = f.Main;

    /// <summary>
    /// Read again on every use, so it always follows the current document.
    /// </summary>
    static Logic.Scenario* Scenario => Module1.GetDocumentScenario(Doc);
    void Menu(string item) => Get<MenuItem>(main, item).PerformClick();

    static GameUnitInfo* PlaceUnit(int x, int y) => TestUi.PlaceUnit("spearman", x, y);

    static std.UnitList* Units => Module1.GetPlayerState(Doc);
    /// <summary>
    /// An empty vector has a null start and counts 0; otherwise the span is divided by the unit
    /// size, so 96 bytes with a 48-byte unit gives 2.
    /// </summary>
    static int UnitCount => Units->_Myfirst == 0 ? 0 : (Units->_Mylast - Units->_Myfirst) / CommonUnitInfo.SizeOf;
    /// <summary>
    /// Positions as "x,y" strings in vector order.
    /// </summary>
    static List<string> UnitPositions() =>
        Enumerable.Range(0, UnitCount).Select(i => (Units->First + i)->common.pos.x + "," + (Units->First + i)->common.pos.y).ToList();

    // No units, no undo history, not modified.
    static void Clean()
    {
        while (UnitCount > 0) Module1.RemoveUnitByUid(Doc->unitManager, Units->First->common.uid);
        MapEditor.Get.ClearActions();
        Module1.SetModified(Doc, false);
    }

    /// <summary>
    /// Copies the document's map info into a native buffer, sets size and border, resizes with the
    /// anchor, then destructs and frees the copy.
    /// </summary>
    static void SetSize(int w, int h, int anchor, int border = 4)
    {
        var info = Module1.ConstructMapInfo((MapInfo*)Module1.@new((uint)sizeof(MapInfo)));
        Module1.CopyMapInfo(info, &Doc->MapInfo);
        info->mapSize.width = w; info->mapSize.height = h;
        info->mapBorderWidth = info->mapBorderHeight = border;
        MapEditor.Get.ResizeMap(info, anchor);
        Module1.DestructMapInfo(info);
        Module1.delete(info);
    }

    // Runs act; each modal window it opens gets the next step (a window with no step is closed). Returns their types.
    static List<string> Answer(Action act, params Action<Form>[] steps) => AnswerPosted(act, true, OnError.Throw, steps);

    /// <summary>
    /// Clicks the form's own CancelButton so the dialog's cancel handler runs.
    /// </summary>
    static void Cancel(Form f) => ((Button)f.CancelButton).PerformClick();

    // NewMapF shows the current size; sets 24 x 24 and the anchor (AnchorBox button) and accepts.
    static Action<Form> Size24(int anchor, List<string> shown) => f =>
    {
        NumericUpDown w = Get<NumericUpDown>(f, "textXSize"), h = Get<NumericUpDown>(f, "textYSize");
        var preset = Get<ComboBox>(f, "cbTileset");
        Control page = Get<TabPage>(f, "tpSizes"), ab = Get<AnchorBox>(f, "ab");
        // Records whether the anchor box lies inside the sizes page, the shown size and border,
        // and the preset's text when it is locked.
        shown.Add(page.RectangleToScreen(page.ClientRectangle).Contains(ab.RectangleToScreen(ab.ClientRectangle)) + " "
            + w.Value + "x" + h.Value + "/" + Get<NumericUpDown>(f, "textXBorder").Value + (preset.Enabled ? "" : " locked " + preset.Text));
        w.Value = h.Value = 24;
        // Selects the anchor through the AnchorBox's buttons array, index 8 being the corner kept
        // below.
        Click(Get<CheckBox[]>(ab, "buttons")[anchor]);
        Accept(f);
    };

    [Fact]
    public void MapSize_SmallerWithAnchor_ListsLostObjects_OkResizesKeepingTheRest_CancelKeepsAll()
    {
        Clean();
        int resized = 0;
        NotifyEvent onResized = () => resized++;
        MapEditor.Get.OnMapResized += onResized;
        try
        {
            PlaceUnit(5, 5);     // falls off when the bottom-right corner is kept (grid 40 -> 32: shift -8)
            PlaceUnit(35, 30);   // kept, moves to 27, 22
            var shown = new List<string>();
            List<string> lost = null;
            // Exactly two windows open; the resize warning is cancelled after its rows are read.
            Assert.Equal(new[] { "NewMapF", "MapResizeF" }, Answer(() => Menu("mnMapSizes"), Size24(8, shown), f =>
            {
                var g = Get<SourceGrid2.Grid>(f, "grid");
                // Rows from 1, past the header; columns 1 and 2 hold the unit name and position.
                lost = Enumerable.Range(1, g.Rows.Count - 1).Select(r => Module1.GetCellText(g, r, 1) + " " + Module1.GetCellText(g, r, 2)).ToList();
                lost.Add(Get<TextBox>(f, "tbOldWidth").Text + ">" + Get<TextBox>(f, "tbNewWidth").Text);
                Cancel(f);
            }));
            Assert.Matches("^True 32x32/4 locked .+", shown[0]);   // anchor box in sight; the preset shown, not changeable
            Assert.Equal(new[] { "spearman 5, 5", "32>24" }, lost);
            Assert.Equal(32, Doc->MapInfo.mapSize.width);
            Assert.Equal(new[] { "5,5", "35,30" }, UnitPositions());
            // A cancelled resize changes neither size nor units and raises no resize event.
            Assert.Equal(0, resized);

            // Accepting the warning applies the resize: 35,30 moves by -8 to 27,22 and the unit at
            // 5,5 is dropped.
            Assert.Equal(2, Answer(() => Menu("mnMapSizes"), Size24(8, shown), Accept).Count);
            Assert.Equal(24, Doc->MapInfo.mapSize.width);
            Assert.Equal(24, Doc->MapInfo.mapSize.height);
            Assert.Equal(new[] { "27,22" }, UnitPositions());
            Assert.Equal(1, resized);
            var h = H(27, 22);                              // an undone change after it leaves the map modified
            MapEditor.Get.RemoveUnit(&h, false);
            MapEditor.Get.UndoAction();
            Assert.True(Module1.HasDocumentChanges(Doc));
        }
        finally
        {
            MapEditor.Get.OnMapResized -= onResized;
            SetSize(32, 32, 8);
            Clean();
        }
    }

    // FractionsF: chooses the template of that name and adds it.
    static void AddFraction(Form f, string template)
    {
        var cb = Get<ComboBox>(f, "cbTemplate");
        // Matches a template's text with spaces turned to underscores, ignoring case; with no
        // match FindIndex gives -1, which clears the selection.
        cb.SelectedIndex = cb.Items.Cast<string>().ToList().FindIndex(t => string.Equals(t.Replace(' ', '_'), template, StringComparison.OrdinalIgnoreCase)); // name or its text
        Get<Button>(f, "bAdd").PerformClick();
    }

    [Fact]
    public void Fractions_AddRemoveOnACopy_OkPutsThemInTheScenarioAndPalette_CancelChangesNothing()
    {
        var palette = Get<ComboBox>(main.OwnedForms.OfType<PaletteF>().Single(), "cbFraction");
        int n = Scenario->fractions.Count, items = palette.Items.Count;
        try
        {
            int listed = 0;
            // The dialog's list shows the added faction, but cancelling leaves the scenario and
            // modified state alone.
            Answer(() => Menu("mnMapFractions"), f => { AddFraction(f, "horde"); listed = Get<ListView>(f, "lv").Items.Count; Cancel(f); });
            Assert.Equal(n + 1, listed);
            Assert.Equal(n, Scenario->fractions.Count);
            Assert.False(Module1.HasDocumentChanges(Doc));

            // Both additions reach the scenario in order, horde at index n.
            Answer(() => Menu("mnMapFractions"), f => { AddFraction(f, "horde"); AddFraction(f, "kingdom"); Accept(f); });
            Assert.Equal(n + 2, Scenario->fractions.Count);
            var horde = Scenario->fractions.At(n);
            Assert.Equal("horde dark", S(&horde->templateId.name) + " " + S(&horde->templateId.side));
            Assert.Equal(unchecked((int)0xFFC03030), horde->color);
            Assert.Equal(items + 2, palette.Items.Count);
            // The palette's combo gains the new factions under their document names.
            Assert.Equal(Module1.GetFractionName(Doc, horde->id), palette.Items[items]);
            Assert.True(Module1.HasDocumentChanges(Doc));
        }
        finally
        {
            while (Scenario->fractions.Count > n) Module1.RemoveFraction(Scenario, n);
            main.OwnedForms.OfType<PaletteF>().Single().UpdateFractionList();
            Module1.SetModified(Doc, false);
        }
    }

    [Fact]
    public void Policies_ShowsTheMatrix_OkWritesItToTheScenario_CancelKeepsIt()
    {
        var tpl = FractionTemplatesContainer.Get.GetFractionTemplateList();
        int n = Scenario->fractions.Count;
        // Two factions with colour 0, giving a matrix with n + 2 factions.
        Module1.AddFraction(Scenario, tpl->At(0), 0);
        Module1.AddFraction(Scenario, tpl->At(2), 0);
        try
        {
            var shown = new List<string>();
            Action<Form> setWar = f =>
            {
                var g = Get<SourceGrid2.Grid>(f, "gPolicyMatrix");
                var names = Get<string[]>(f, "policyNames");
                // rows, a new faction's policy to the other (neutral), the description
                shown.Add(g.Rows.Count + " " + Array.IndexOf(names, Module1.GetCellText(g, n + 1, n + 2)) + " " + Get<Label>(f, "lDesc").Text);
                g[n + 1, n + 2].Value = names[0];
            };
            Answer(() => Menu("mnPolicies"), f => { setWar(f); Cancel(f); });
            // n + 3 rows, the new pair starting at policy 1.
            Assert.Equal((n + 3) + " 1 #polDesc", shown[0]);
            Assert.Equal(1, Module1.GetPolicy(Scenario, n, n + 1));
            Assert.False(Module1.HasDocumentChanges(Doc));

            Answer(() => Menu("mnPolicies"), f => { setWar(f); Accept(f); });
            // Only the edited direction changes; n + 1 toward n keeps policy 1.
            Assert.Equal(0, Module1.GetPolicy(Scenario, n, n + 1));
            Assert.Equal(1, Module1.GetPolicy(Scenario, n + 1, n));
            Assert.True(Module1.HasDocumentChanges(Doc));
        }
        finally
        {
            while (Scenario->fractions.Count > n) Module1.RemoveFraction(Scenario, n);
            Module1.SetModified(Doc, false);
        }
    }

    [Fact]
    public void Units_ListsTheUnits_AutoNames_PropertiesAndDoubleClickOpenProps_DeleteUndoable_DeleteAll()
    {
        Clean();
        try
        {
            PlaceUnit(3, 3); PlaceUnit(5, 5);
            // The third unit is named spearman_1, so the auto names skip that number.
            Module1.AssignString(&PlaceUnit(4, 4)->common.name, "spearman_1");   // auto names skip it and its number
            var rows = new List<string>();
            // Lists the rows' texts, writing "-" for units with no name.
            Func<Form, string> list = f => string.Join(" ", Get<ListView>(f, "lv").Items.Cast<ListViewItem>().Select(i => i.Text == "" ? "-" : i.Text));
            var seen = Answer(() => Menu("mnMapUnits"), f =>
            {
                var lv = Get<ListView>(f, "lv");
                rows.Add(list(f));
                Get<Button>(f, "bAutoNames").PerformClick();
                rows.Add(list(f));
                // The second row is opened twice, by button and by double-click, then removed.
                lv.Items[1].Selected = true;
                Get<Button>(f, "bOpen").PerformClick();
                typeof(ListView).GetMethod("OnDoubleClick", Any).Invoke(lv, new object[] { EventArgs.Empty });
                Get<Button>(f, "bRemove").PerformClick();
                rows.Add(list(f) + " " + UnitCount);
                Get<Button>(f, "bRemoveAll").PerformClick();   // answered No, then Yes
                Get<Button>(f, "bRemoveAll").PerformClick();
                rows.Add(list(f) + " " + UnitCount);
                f.Close();
            }, Cancel, Cancel, Press("No"), Press("Yes"));
            Assert.Equal(new[] { "UnitsF", "PropertiesF", "PropertiesF" }, seen.Take(3));
            Assert.Equal(5, seen.Count);
            // Auto names give spearman_2 and spearman_3; removing row 1 leaves two units; delete
            // all empties the list, leaving the text " 0".
            Assert.Equal(new[] { "- - spearman_1", "spearman_2 spearman_3 spearman_1", "spearman_2 spearman_1 2", " 0" }, rows);
            MapEditor.Get.UndoAction();   // each removal is its own undo step
            Assert.Equal(new[] { "3,3" }, UnitPositions());   // Delete all erased the last row first
        }
        finally { Clean(); }
    }

    [Fact]
    public void Resize_GrowThenShrinkBackAtTheCentre_MovesTerrainRoadsAndUnitsWithTheMap()
    {
        Clean();
        // a and b move to a2 and b2 when the map grows by 4 on each side.
        Index a = new Index { x = 10, y = 10 }, b = new Index { x = 11, y = 10 }, a2 = new Index { x = 14, y = 14 }, b2 = new Index { x = 15, y = 14 }, corner = default;
        string old = S(&Module1.GetHexCell(Doc->map, &a)->type);
        Module1.AssignString(&Module1.GetHexCell(Doc->map, &a)->type, "marker");
        Module1.AddRoadLink(Module1.GetMapRoads(Doc->map), &a, &b);
        PlaceUnit(6, 7);
        try
        {
            // 6,7 becomes 10,11.
            SetSize(40, 40, 4);   // grid 40 -> 48, the old map in the middle: +4, +4
            Assert.Equal("marker", S(&Module1.GetHexCell(Doc->map, &a2)->type));
            Assert.True(Module1.HasRoad(Doc, &a2, &b2) && !Module1.HasRoad(Doc, &a, &b));
            Assert.Equal(old, S(&Module1.GetHexCell(Doc->map, &corner)->type));   // new hexes: the preset's first terrain
            Assert.Equal(new[] { "10,11" }, UnitPositions());
            // Shrinking with the same anchor shifts everything back by -4.
            SetSize(32, 32, 4);
            Assert.Equal("marker", S(&Module1.GetHexCell(Doc->map, &a)->type));
            Assert.True(Module1.HasRoad(Doc, &a, &b));
            Assert.Equal(new[] { "6,7" }, UnitPositions());
        }
        finally
        {
            // Anchor 0 here resets the size after a possible failure.
            SetSize(32, 32, 0);
            Module1.AssignString(&Module1.GetHexCell(Doc->map, &a)->type, old);
            Module1.RemoveRoadLink(Module1.GetMapRoads(Doc->map), &a, &b);
            Clean();
        }
    }

    [Fact]
    public void ResizeDialog_ListsExactlyTheUnitsTheEngineDrops_ForEveryAnchor()
    {
        Clean();
        // Spots spread over the 40 x 40 grid so different anchors drop different units.
        var spots = new[] { "1,1", "20,1", "38,1", "1,20", "20,20", "38,20", "1,38", "20,38", "38,38", "6,33", "33,6", "30,30" };
        var xy = spots.Select(p => p.Split(',').Select(int.Parse).ToArray()).ToList();
        try
        {
            for (int anchor = 0; anchor < 9; anchor++)
            {
                xy.ForEach(p => PlaceUnit(p[0], p[1]));
                var data = (MapResizeData*)Module1.@new((uint)sizeof(MapResizeData));
                *data = new MapResizeData { oldWidth = 32, oldHeight = 32, newWidth = 24, newHeight = 24, anchor = anchor, newBorderWidth = 2, newBorderHeight = 2 };
                List<string> listed = null;
                Answer(() => Assert.False(MapResizeF.ShowDlg(data, main)), f =>
                {
                    var g = Get<SourceGrid2.Grid>(f, "grid");
                    // The position column with spaces removed, to compare with the "x,y" spots.
                    listed = Enumerable.Range(1, g.Rows.Count - 1).Select(r => Module1.GetCellText(g, r, 2).Replace(" ", "")).ToList();
                    Cancel(f);
                });
                Module1.delete(data);
                // Uids in placement order, so uids[i] belongs to spots[i].
                var uids = Enumerable.Range(0, UnitCount).Select(i => (Units->First + i)->common.uid).ToList();
                SetSize(24, 24, anchor, 2);                 // the border shrinks too: 4 -> 2
                var kept = Enumerable.Range(0, UnitCount).Select(i => (Units->First + i)->common.uid).ToList();
                // The spots whose units vanished must be exactly the units the dialog listed.
                Assert.Equal(spots.Where((p, i) => !kept.Contains(uids[i])).OrderBy(p => p), listed.OrderBy(p => p));
                Assert.NotEmpty(listed);
                // Restores the size and clears the units before the next anchor places them again.
                SetSize(32, 32, anchor);
                Clean();
            }
        }
        finally { SetSize(32, 32, 0); Clean(); }
    }

    [Fact]
    public void Fractions_RemovingOne_DropsItsPolicyRowAndColumn_TheOthersKeepTheirPolicies()
    {
        var tpl = FractionTemplatesContainer.Get.GetFractionTemplateList();
        int n = Scenario->fractions.Count;
        for (int i = 0; i < 3; i++) Module1.AddFraction(Scenario, tpl->At(i), 0);
        // Policies between n and n + 2 in both directions and from n to n + 1, to see which
        // survive removing n + 1.
        Module1.SetPolicy(Scenario, n, n + 2, 0);
        Module1.SetPolicy(Scenario, n + 2, n, 2);
        Module1.SetPolicy(Scenario, n, n + 1, 2);
        try
        {
            // ListView row n + 1 is the second added faction; removing it shifts n + 2 down to n +
            // 1.
            Answer(() => Menu("mnMapFractions"), f => { Get<ListView>(f, "lv").Items[n + 1].Selected = true; Get<Button>(f, "bRemove").PerformClick(); Accept(f); });
            Assert.Equal(n + 2, Scenario->fractions.Count);
            Assert.Equal(n + 2, Scenario->policySize);
            // The former n to n + 2 policy 0 is now n to n + 1, replacing the dropped value 2; the
            // reverse keeps 2.
            Assert.Equal(0, Module1.GetPolicy(Scenario, n, n + 1));
            Assert.Equal(2, Module1.GetPolicy(Scenario, n + 1, n));
            // The faction that moved up is the horde.
            Assert.Equal("horde", S(&Scenario->fractions.At(n + 1)->templateId.name));
        }
        finally
        {
            while (Scenario->fractions.Count > n) Module1.RemoveFraction(Scenario, n);
            main.OwnedForms.OfType<PaletteF>().Single().UpdateFractionList();
            Module1.SetModified(Doc, false);
        }
    }

    [Fact]
    public void UnitsList_OpensAgainWithTheSizeItClosedWith()
    {
        var sizes = new List<System.Drawing.Size>();
        // The list is opened and closed twice, recording its size each time.
        for (int i = 0; i < 2; i++) Answer(() => Menu("mnMapUnits"), f => { sizes.Add(f.Size); f.Close(); });
        Assert.Equal(sizes[0], sizes[1]);
    }
}

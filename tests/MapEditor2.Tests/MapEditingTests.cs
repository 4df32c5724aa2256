/*
 * Drives the running editor through its palette, toolbars, menus and mouse events, then checks the
 * native document through Module1 and MapEditor. Each test picks a palette tab and tool, then
 * clicks or drags over hexes. It asserts terrain, settlements, locations, units, undo/redo menu
 * text and view state, and most tests undo their own edits before ending. Mouse input works by
 * calling the draw control's protected On* handlers at a hex's centre pixel. The document pointer
 * and undo limit are read when the instance is built, and Dispose puts the palette, brush, undo
 * limit and modified flag back so the next test in the "Editor" collection starts from the same
 * palette state.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MapEditor2;
using Xunit;
using static TestUi;

// Map editing with the palette and the mouse, undo/redo, view and difficulty.
[Collection("Editor")]
public unsafe class MapEditingTests : IDisposable
{
    readonly MainF main;
    readonly PaletteF pal;
    /// <summary>
    /// The active document, captured once per test instance; Building, Location and the direct
    /// field assertions all dereference this pointer.
    /// </summary>
    readonly MapDocument* doc = Module1.GetMapDocument();
    /// <summary>
    /// Kept so Dispose and the undo-limit test can put the editor's limit back after shrinking it.
    /// </summary>
    readonly int maxUndo = MapEditor.Get.GetMaxUndoCount();
    /// <summary>
    /// Single throws unless exactly one PaletteF is owned by the main window, so a missing or
    /// duplicated palette fails the constructor.
    /// </summary>
    public MapEditingTests(EditorFixture f) { main = f.Main; pal = main.OwnedForms.OfType<PaletteF>().Single(); }

    /// <summary>
    /// Finds the method by name and argument count only, including non-public handlers; parameter
    /// types are not compared, so the first listed overload with that count is called.
    /// </summary>
    static object Call(object o, string name, params object[] a) =>
        o.GetType().GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == a.Length).Invoke(o, a);
    /// <summary>
    /// Presses button i of the named palette toolbar through TestUi.Press, so the toolbar's click
    /// handler runs as for a real click.
    /// </summary>
    void Tool(string bar, int i) { var tb = Get<ToolBar>(pal, bar); Press(tb, tb.Buttons[i]); }
    /// <summary>
    /// DoEvents lets the tab-change handlers run before the next tool is pressed.
    /// </summary>
    void Tab(int i) { Get<TabControl>(pal, "pTabs").SelectedIndex = i; Application.DoEvents(); }
    MenuItem M(string n) => Get<MenuItem>(main, n);
    ToolBarButton B(string n) => Get<ToolBarButton>(main, n);
    void Bar(string n) => Press(Get<ToolBar>(main, "tbMain"), B(n));
    /// <summary>
    /// Reads Text through the field's declared type rather than Control, so any member with a Text
    /// property can be read, such as status bar panels.
    /// </summary>
    string Text(string n) => (string)main.GetType().GetField(n, Any).FieldType.GetProperty("Text").GetValue(Get<object>(main, n));
    void Undo() => M("mnUndo").PerformClick();
    void Redo() => M("mnRedo").PerformClick();

    // TestUi.Answer, counting the windows (each window gets the next step)
    static int Answer(Action act, params Action<Form>[] steps) => TestUi.Answer(act, steps).Count;

    // the map control gets a mouse event in the middle of the hex
    static void Mouse(string ev, int x, int y)
    {
        // HexToPixel fills p; half of the current scale's hex size is then added so the event
        // lands in the middle of the hex, away from edges shared with neighbours.
        Base.Index h = H(x, y), p;
        MapView.Get.HexToPixel(&h, &p);
        var s = MapEditor.Get.CurrentScaleInfo;
        // Raise calls the draw control's protected On<ev> handler directly with a left-button
        // event.
        Raise(MapView.Get.GetDrawControl(), "On" + ev, new MouseEventArgs(MouseButtons.Left, 1, p.x + s.hexSize.Width / 2, p.y + s.hexSize.Height / 2, 0));
    }
    static void ClickHex(int x, int y) => Drag(x, y);
    // left button down on the first hex, moved over the next ones, up on the last
    static void Drag(params int[] xy)
    {
        // The first x,y pair gets MouseDown and every later pair MouseMove; Drag(10, 10, 14, 10)
        // gives Down(10,10), Move(14,10), Up(14,10).
        for (int i = 0; i < xy.Length; i += 2) Mouse(i == 0 ? "MouseDown" : "MouseMove", xy[i], xy[i + 1]);
        // MouseUp repeats the last pair, so ClickHex is a down and an up on the same hex.
        Mouse("MouseUp", xy[xy.Length - 2], xy[xy.Length - 1]);
    }

    static string Terrain(int x, int y) { var h = H(x, y); return MapView.HexTerrainName(&h); }
    bool Building(int x, int y) { var h = H(x, y); return Module1.FindSettlement(doc, &h) != null; }
    bool Location(int x, int y) { var h = H(x, y); return Module1.FindAltLocation(doc, &h) != null; }
    static Logic.Extention.GameUnitInfo* Unit(int x, int y, bool air) { var h = H(x, y); return MapEditor.Get.GetMapUnit(&h, air); }

    // after each test: the palette on terrain 0, brush 1, the undo limit as it was, the document unmodified
    public void Dispose()
    {
        // The terrain tab is selected first so tbTerrain is the active bar when its first button
        // is pressed.
        Tab(0); Tool("tbTerrain", 0); MapEditor.Get.CurrentTerrainBrush = 0;
        MapEditor.Get.SetMaxUndoCount(maxUndo);
        // Clears the modified flag so the next test sees an unmodified document and title.
        Module1.SetModified(doc, false);
    }

    [Fact]
    public void FileNew_DialogSizeMakesEmptyMapAndViewFollows_CancelChangesNothing()
    {
        // A native copy of the current map info; the finally block hands it to NewMap before
        // destructing and freeing it, so that order must stay.
        var old = Module1.CopyConstructMapInfo((MapInfo*)Module1.@new((uint)sizeof(MapInfo)), &doc->MapInfo);
        int newMaps = 0;
        // Counts OnNewMap raises, letting the cancelled and accepted dialogs be told apart.
        NotifyEvent count = () => newMaps++;
        MapEditor.Get.OnNewMap += count;
        try
        {
            // the toolbar button, cancelled
            Assert.Equal(1, Answer(() => Bar("tbNew"), d => d.Close()));
            // A cancelled dialog raises no event and leaves the width at 32.
            Assert.Equal((0, 32), (newMaps, doc->MapInfo.mapSize.width));

            Assert.Equal(1, Answer(M("mnFileNew").PerformClick, d =>
            {
                var w = (NumericUpDown)d.Controls.Find("textXSize", true)[0];
                // The width box allows 4 to 64 in steps of 4.
                Assert.Equal((4m, 64m, 4m), (w.Minimum, w.Maximum, w.Increment));
                Assert.True(((ComboBox)d.Controls.Find("cbTileset", true)[0]).Items.Count > 0);
                Assert.True(((ComboBox)d.Controls.Find("cbRiver", true)[0]).Items.Count > 1);
                w.Value = 16;
                ((NumericUpDown)d.Controls.Find("textYSize", true)[0]).Value = 12;
                ((Button)d.Controls.Find("bOk", true)[0]).PerformClick();
            }));
            // Accepting with 16 x 12 raises OnNewMap once and resizes the document.
            Assert.Equal((1, 16, 12), (newMaps, doc->MapInfo.mapSize.width, doc->MapInfo.mapSize.height));
            var s = MapEditor.Get.CurrentScaleInfo;
            // The view height follows the rows: 12 hex heights, half a hex more and 4 pixels.
            Assert.Equal(12 * s.hexSize.Height + s.hexSize.Height / 2 + 4, MapView.Get.GetDrawControl().Height);
            // A new map starts unmodified, so the title carries no asterisk.
            Assert.DoesNotContain("*", main.Text);
        }
        finally
        {
            MapEditor.Get.OnNewMap -= count;
            MapEditor.Get.NewMap(old);
            Module1.DestructMapInfo(old);
            Module1.delete(old);
        }
    }

    [Fact]
    public void Terrain_BrushPaintsAndDrags_ExtraTerrainLinksNeighbours_UndoRedo()
    {
        // Taken before painting so the undo can be checked against it.
        string before = Terrain(10, 10);
        Tab(0);
        Tool("tbTerrain", 5);
        Tool("tbBrush", 1);                            // 7 hexes
        // The name of terrain resource 5, matching tool button 5; Contains is used because the hex
        // name is only compared by inclusion.
        string painted = new string(Module1.GetCString(&MapEditor.Get.GetTerrainResources()->View(5)->Name));
        Drag(10, 10, 14, 10);
        // Both ends of the drag and some of their neighbours must carry the painted terrain,
        // showing the brush covered each hex of the stroke.
        foreach (var h in new[] { H(10, 10), H(10, 9), H(11, 10), H(9, 10), H(14, 10), H(15, 10) })
            Assert.Contains(painted, Terrain(h.x, h.y));
        Assert.Contains("#undoTerrain", M("mnUndo").Text);
        Undo();                                        // one stroke, one undo
        // The drag's last hex is restored by that single undo, so the whole stroke was one action.
        Assert.Equal(before, Terrain(14, 10));
        Redo();
        Assert.Contains(painted, Terrain(14, 10));
        // Leaves the painted terrain undone before the river checks start.
        Undo();

        // river: a drag joins neighbouring hexes; impassable marks the hex; the erase picture unlinks
        var a = H(20, 20); var b = H(21, 20); var c = H(22, 20);
        Tool("tbExtra", 0);
        // Extra terrain tools disable the brush-size bar.
        Assert.False(Get<ToolBar>(pal, "tbBrush").Enabled);
        Drag(20, 20, 21, 20, 22, 20);
        Assert.True(Module1.HasRiver(doc, &a, &b) && Module1.HasRiver(doc, &b, &c));
        Tool("tbExtra", 2);
        // Extra tool 2 marks the clicked hex impassable.
        ClickHex(20, 21);
        var d = H(20, 21);
        Assert.True(Module1.IsHexImpassable(doc, &d));
        Undo();
        Assert.False(Module1.IsHexImpassable(doc, &d));
        // Switches the palette to erase by calling its handler with null sender and arguments.
        Call(pal, "OnEraseClick", null, null);
        // Erasing over 20,20 and 21,20 removes only that link; the b to c link stays.
        Drag(20, 20, 21, 20);
        Assert.False(Module1.HasRiver(doc, &a, &b));
        Assert.True(Module1.HasRiver(doc, &b, &c));
        // The first undo takes back the erase, the second the whole river drag, so both links go.
        Undo(); Assert.True(Module1.HasRiver(doc, &a, &b));
        Undo(); Assert.False(Module1.HasRiver(doc, &b, &c));
    }

    [Fact]
    public void BuildingsAndLocations_PlacedByPalette_EraseToolRemoves_AllUndoable()
    {
        Tab(1);
        Tool("tbBuildings", 1);
        ClickHex(6, 6);
        Assert.True(Building(6, 6));
        Assert.Contains("#undoPlaceBuilding", M("mnUndo").Text);
        Tab(2);
        Tool("tbLocations", 0);
        // The building is placed at 6,6 first so the location can be put on the same hex.
        ClickHex(6, 6);                                // a location replaces the building
        Assert.True(Location(6, 6));
        Assert.False(Building(6, 6));
        Call(pal, "OnEraseClick", null, null);
        ClickHex(6, 6);
        Assert.False(Location(6, 6));
        // Undo order runs back through the erase and the location placement.
        Undo(); Assert.True(Location(6, 6));
        Undo(); Assert.False(Location(6, 6));
        // Undoing the location did not bring the building back; its removal was recorded as a
        // separate step.
        Undo(); Assert.True(Building(6, 6));           // the building the location replaced
        Undo(); Assert.False(Building(6, 6));
    }

    [Fact]
    public void Units_GroundAndAirWithOrient_CountShown_EraseAndUndo()
    {
        Tab(3);
        Tool("tbUnits", 2);
        // The orientation box's check box whose Tag is 4; its OnClick is invoked through
        // reflection since it is protected.
        var orient = pal.Controls.OfType<OrientBox>().Single().Controls.OfType<CheckBox>().Single(c => (int)c.Tag == 4);
        typeof(Control).GetMethod("OnClick", Any).Invoke(orient, new object[] { EventArgs.Empty });
        ClickHex(8, 8);
        var u = Unit(8, 8, false);
        Assert.Equal(4, u->common.orient);
        // The land info label shows the same text GetUnitInfo gives for the placed unit.
        Assert.Equal(MapEditor.Get.GetUnitInfo(u), Text("lbInfoLand"));
        // Placed units against the limit, shown in the status bar.
        Assert.Equal("1 / 100", Text("sbpUnitCount"));
        Assert.False(Get<Label>(main, "lbTooManyUnits").Visible);
        Tab(4);
        Tool("tbBirds", 0);
        ClickHex(8, 8);                                // air and ground share the hex
        // Placing a bird on the hex keeps the ground unit there.
        Assert.True(Unit(8, 8, true) != null && Unit(8, 8, false) != null);
        Call(pal, "OnEraseClick", null, null);
        ClickHex(8, 8);
        Assert.True(Unit(8, 8, true) == null);
        // Three undos step back through the air erase, the air placement and the ground placement.
        Undo(); Assert.True(Unit(8, 8, true) != null);
        Undo(); Assert.True(Unit(8, 8, true) == null);
        Undo(); Assert.True(Unit(8, 8, false) == null);
        // The count panel follows the undo back to zero.
        Assert.Equal("0 / 100", Text("sbpUnitCount"));
    }

    [Fact]
    public void Faction_FiltersUnitButtons_TreeSelectsShownUnit_OwnsPlacedUnitAndDeployZone()
    {
        var scen = Module1.GetDocumentScenario(doc);
        // Adds a faction from template 2 with a fixed colour; UpdateFractionList refreshes the
        // palette's combo so it can be chosen.
        Module1.AddFraction(scen, FractionTemplatesContainer.Get.GetFractionTemplateList()->At(2), unchecked((int)0xFFC03030));
        pal.UpdateFractionList();
        var hex = H(12, 12);
        try
        {
            Tab(5);
            Tool("tbDeploy", 0);
            ClickHex(12, 12);                          // neutral has no deploy zone
            Assert.False(Module1.IsHexDeployed(doc, &hex, Module1.GetScenarioEntry(doc, 1)));
            var units = Get<ToolBar>(pal, "tbUnits").Buttons;
            int all = units.Count;
            // Picking index 1 makes the new faction current, which also filters the unit toolbar.
            Get<ComboBox>(pal, "cbFraction").SelectedIndex = 1;
            int f = MapEditor.Get.CurrentFraction;
            Assert.NotEqual(0, f);
            Assert.Equal(all - 1, units.Count);   // the kingdom's knight is not offered
            // The drag marks the hexes as the faction's deploy zone in one undoable step.
            Drag(12, 12, 13, 12);
            Assert.True(Module1.IsHexDeployed(doc, &hex, f));
            Assert.Contains("#undoDeploy", M("mnUndo").Text);
            Undo();
            Assert.False(Module1.IsHexDeployed(doc, &hex, f));

            // the tree's catapult (after the knight) is the button the filtered list shows
            var tree = Get<TreeView>(main, "tvResources");
            // Root node 4 is walked down to a leaf, taking a child that mentions catapult where
            // there is one and the first child otherwise.
            TreeNode node = tree.Nodes[4];
            while (node.Nodes.Count > 0) node = node.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text.Contains("catapult")) ?? node.Nodes[0];
            // Selecting the tree leaf chooses the matching unit button, so the click places a
            // catapult.
            Call(main, "tvResources_AfterSelect", tree, new TreeViewEventArgs(node, TreeViewAction.ByMouse));
            ClickHex(14, 14);
            var u = Unit(14, 14, false);
            Assert.Equal("catapult", new string(Module1.GetCString(&u->common.type)));
            // The placed unit belongs to the current faction.
            Assert.Equal(f, u->common.player);
            Undo();
        }
        finally
        {
            // The combo is reset before the faction is removed, so the palette never has a removed
            // faction selected.
            Get<ComboBox>(pal, "cbFraction").SelectedIndex = 0;
            Module1.RemoveFraction(scen, Module1.GetFractionCount(doc) - 1);
            pal.UpdateFractionList();
        }
    }

    [Fact]
    public void UserArea_DrawnAcceptedNamedThenRemoved()
    {
        // Taken before drawing so adding and removing the area can be counted against it.
        int n = Module1.GetUserAreaCount(doc);
        Tab(6);
        Tool("tbUAZone", 0);
        // The drag outlines 6,5 and 7,5 as the area being drawn.
        Drag(6, 5, 7, 5);
        var h = H(7, 5);
        Assert.True(Module1.IsHexInArea(doc, &h));
        // Accepting opens one name dialog; the name typed there is the list entry looked up below.
        Assert.Equal(1, Answer(() => Call(pal, "UAAcceptClick", null, EventArgs.Empty), d =>
        {
            d.Controls.Find("tbValue", true)[0].Text = "north";
            ((Button)d.AcceptButton).PerformClick();
        }));
        Assert.Equal(n + 1, Module1.GetUserAreaCount(doc));
        var list = Get<ListBox>(pal, "lbUAs");
        Assert.False(Module1.IsHexInArea(doc, &h));    // the outline was cleared
        list.SelectedIndex = list.Items.IndexOf("north");
        // Selecting north and editing puts the area's hexes back in the outline.
        Call(pal, "OnUAEdit", null, EventArgs.Empty);  // the area's hexes back in the outline
        Assert.True(Module1.IsHexInArea(doc, &h));
        Call(pal, "OnUARemove", null, EventArgs.Empty);
        Assert.Equal(n, Module1.GetUserAreaCount(doc));
        Assert.False(Module1.IsHexInArea(doc, &h));
    }

    [Fact]
    public void UndoLimit_KeepsOnlyTheLastActions()
    {
        // With a limit of 2, only the last two of the three strokes below stay undoable.
        MapEditor.Get.SetMaxUndoCount(2);
        string before = Terrain(5, 5), name = null;
        try
        {
            // Three strokes on 5,5 with terrain tools 6, 7 and 8.
            for (int i = 0; i < 3; i++) { Tool("tbTerrain", 6 + i); ClickHex(5, 5); }
            Undo(); Undo();
            // After two undos nothing is undoable and the menu item is disabled.
            Assert.False(MapEditor.Get.IsCanUndoAction(ref name) || M("mnUndo").Enabled);
            Assert.NotEqual(before, Terrain(5, 5));         // the first stroke fell off the stack
            MapEditor.Get.SetMaxUndoCount(1);              // an undone action is dropped first, the rest stays redoable
            Redo();
            // The redone action is undoable again, and nothing is left to redo.
            Assert.True(MapEditor.Get.IsCanUndoAction(ref name));
            Assert.False(MapEditor.Get.IsCanRedoAction(ref name));
        }
        finally { MapEditor.Get.SetMaxUndoCount(maxUndo); Tool("tbTerrain", 0); ClickHex(5, 5); MapEditor.Get.ClearActions(); }
    }

    [Fact]
    public void View_ZoomBorderNames_MenuAndToolbarInStep()
    {
        var view = MapView.Get.GetDrawControl();
        // The 1x width, the reference for each view change below.
        int w = view.Width;
        try
        {
            M("mnZoom2x").PerformClick();
            Assert.Equal(1, MapEditor.Get.CurrentScaleId);
            // The menu and toolbar zoom states follow each other.
            Assert.True(B("tbZoom2x").Pushed && !B("tbZoom1x").Pushed);
            Assert.NotEqual(w, view.Width);
            Bar("tbZoom1x");
            Assert.Equal(0, MapEditor.Get.CurrentScaleId);
            Assert.Equal(w, view.Width);

            M("mnShowBorder").PerformClick();
            // The first click sets border mode 1.
            Assert.Equal(1, MapEditor.Get.BorderMode);
            Assert.False(M("mnShowBorder").Checked || B("tbShowBorder").Pushed);
            Assert.True(view.Width > w);                   // the border hexes are shown too
            M("mnShowBorder").PerformClick();
            Assert.Equal(w, view.Width);

            // ShowNames is toggled from the menu, then back from the toolbar, checking that both
            // stay in step.
            bool names = MapEditor.Get.ShowNames;
            M("mnShowNames").PerformClick();
            Assert.Equal(!names, MapEditor.Get.ShowNames);
            Assert.Equal(!names, B("tbShowNames").Pushed);
            Bar("tbShowNames");
            Assert.Equal(names, M("mnShowNames").Checked);
            Bar("tbShowDeploy");
            // The deploy toolbar button forces deploy display and CanShowDeploy agrees.
            Assert.True(MapEditor.Get.ForceShowDeploy && MapEditor.Get.CanShowDeploy());
            Bar("tbShowDeploy");
            Assert.False(MapEditor.Get.ForceShowDeploy);
        }
        finally { MapEditor.Get.CurrentScaleId = 0; MapEditor.Get.BorderMode = 0; }
    }

    [Fact]
    public void Difficulty_SwitchesShownUnitsAndDocumentId()
    {
        Tab(3);
        Tool("tbUnits", 0);
        ClickHex(9, 9);
        Assert.True(Unit(9, 9, false) != null);
        // Hard difficulty switches the document id to 2 and the shown units.
        M("mnEditDiffHard").PerformClick();
        Assert.Equal(2, MapEditor.Get.Difficulty);
        Assert.Equal(2, doc->documentId);
        Assert.True(B("tbDiffHard").Pushed && !B("tbDiffNormal").Pushed);
        Assert.True(Unit(9, 9, false) == null);        // the normal unit is not on the hard map
        // Back on normal the id is 1 and the unit placed there is shown again.
        Bar("tbDiffNormal");
        Assert.Equal(1, doc->documentId);
        Assert.True(Unit(9, 9, false) != null);
        // The placement made before the switch can still be undone.
        Undo();
        Assert.True(Unit(9, 9, false) == null);
    }

    [Fact]
    public void ResourceTree_SelectsPaletteToolAndLayer_MouseShowsHexInfo()
    {
        var tree = Get<TreeView>(main, "tvResources");
        // Walks from root node 2 down the last child at each level to a building leaf.
        TreeNode leaf = tree.Nodes[2];                 // buildings
        while (leaf.Nodes.Count > 0) leaf = leaf.Nodes[leaf.Nodes.Count - 1];
        Call(main, "tvResources_AfterSelect", tree, new TreeViewEventArgs(leaf, TreeViewAction.ByMouse));
        Assert.Equal(1, Get<TabControl>(pal, "pTabs").SelectedIndex);
        var bar = Get<ToolBar>(pal, "tbBuildings");
        // The selected building item equals the button count, so the last of N buttons is item N.
        Assert.Equal(bar.Buttons.Count, MapEditor.Get.GetToolItem((int)t_tool.BUILDINGS));
        Assert.True(bar.Buttons[bar.Buttons.Count - 1].Pushed);

        // A mouse move over 7,5 writes its position to the status bar and the land info labels.
        Mouse("MouseMove", 7, 5);
        Assert.Equal("7, 5", Text("sbpMousePos"));
        Assert.Equal("7, 5", Text("lbInfoLandPos"));
        Assert.Equal(Terrain(7, 5), Text("lbInfoLandType"));
    }
}

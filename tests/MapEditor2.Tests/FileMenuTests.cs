/*
 * Drives the editor's File menu through the real MainF menu items and checks the native map
 * document afterwards. Each test builds a map with Module1 calls (Build, Saved) and clicks menu
 * items. TestUi.Answer answers the windows that follow, in order, and returns their captions. The
 * test then compares the document, the caption, the saved XML and the recent-file list. The
 * constructor copies the starting MapInfo and makes a private temp folder. Dispose resets to a new
 * map of that size, drops recent entries under the folder and deletes it. The Editor collection
 * keeps these tests from running in parallel against the shared editor.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MapEditor2;
using Xunit;
using static TestUi;

// Save, Save As, Open, Reopen, recent files, the ask-to-save question, LocsReplaceF.
[Collection("Editor")]
public unsafe class FileMenuTests : IDisposable
{
    readonly MainF main;
    /// <summary>
    /// Taken once per test instance; every helper below reads and changes the map through this
    /// pointer, including after NewMap and Open.
    /// </summary>
    readonly MapDocument* doc = Module1.GetMapDocument();
    /// <summary>
    /// Native copy of the MapInfo from before the test; Dispose hands it to NewMap so the next test
    /// starts from the same map size.
    /// </summary>
    readonly MapInfo* start;
    /// <summary>
    /// Unique per instance (the first 8 hex digits of a new Guid), so runs don't share files;
    /// Dispose finds this test's recent entries by this prefix.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "mapeditor-" + Guid.NewGuid().ToString("N").Substring(0, 8));

    public FileMenuTests(EditorFixture f)
    {
        main = f.Main;
        // @new only allocates raw memory for one MapInfo; CopyConstructMapInfo fills it from the
        // current info, so later edits to doc->MapInfo don't reach start.
        start = Module1.CopyConstructMapInfo((MapInfo*)Module1.@new((uint)sizeof(MapInfo)), &doc->MapInfo);
        Directory.CreateDirectory(dir);
    }

    // back to an unnamed, unmodified map of the start size; the recent list loses the test files
    public void Dispose()
    {
        MapEditor.Get.NewMap(start);
        var mru = MapEditor.Get.AppMRUList;
        // Walks from the end so RemoveAt doesn't shift entries not yet checked.
        for (int i = mru->Count - 1; i >= 0; i--)
            if ((*mru)[i].StartsWith(dir)) mru->RemoveAt(i);
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Reads a private MainF field by name with TestUi's Any flags; a wrong name makes GetField
    /// return null and the call fails with a null reference.
    /// </summary>
    T F<T>(string name) => (T)typeof(MainF).GetField(name, Any).GetValue(main);
    void Click(string item) => F<MenuItem>(item).PerformClick();
    string TempFile(string name) => Path.Combine(dir, name);

    /// <summary>
    /// Linear search by name; throwing with the missing name makes a renamed resource fail the test
    /// at once instead of placing nothing.
    /// </summary>
    static DocResource* Res(void* collection, string name)
    {
        var c = (DocResourceCollection*)collection;
        for (int i = 0; i < c->Count; i++)
            if (S(&c->At(i)->Name) == name) return c->At(i);
        throw new ArgumentException(name);
    }
    /// <summary>
    /// The document's engine section as text, compared before saving and after opening to prove it
    /// survived the round trip.
    /// </summary>
    static string Engine()
    {
        var w = new StringWriter();
        Module1.WriteEngineData(Module1.GetMapDocument(), w);
        return w.ToString();
    }
    /// <summary>
    /// These return the object's type name at a hex, or null when the hex is empty, so tests can
    /// compare whole tuples with empty places.
    /// </summary>
    string Building(int x, int y) { var h = H(x, y); var b = Module1.FindSettlement(doc, &h); return b == null ? null : S(&b->type); }
    string Location(int x, int y) { var h = H(x, y); var l = Module1.FindAltLocation(doc, &h); return l == null ? null : S(&l->type); }
    static string Unit(int x, int y, bool air) { var h = H(x, y); var u = MapEditor.Get.GetMapUnit(&h, air); return u == null ? null : S(&u->unitData.common.type); }
    static string Triggers(TriggerSystem.EditorTriggerSystem* t) => Module1.EditorTriggerSystem_toText(t);
    static string Dialogs(GameDialogs.DialogsList* d) => Module1.DialogsList_toText(d);

    // one object of each kind, the map info, triggers and dialogs in the document
    void Build()
    {
        var e = MapEditor.Get;
        // Each object gets its own hex; a and b are the two ends of the river drawn below, and w
        // is the hex of the user area.
        Base.Index a = H(3, 4), b = H(4, 4), c = H(6, 6), d = H(8, 6), u = H(10, 8), v = H(12, 8), z = H(2, 10), w = H(5, 12);
        var water = (DocResource_Terrain*)Res(e.GetTerrainResources(), "water");
        Assert.True(Module1.TryPlaceTerrain(doc, &a, &water->Name, &water->SubType));
        // The action object is only needed for the draw and is freed right after it.
        var river = ActionExtTerrain.Create(0, false);
        river->Draw(&a, &b);
        EditorAction.Delete((EditorAction*)river);
        Assert.True(Module1.PlaceSettlement(doc, &c, (DocResource_Building*)Res(e.GetBuildingsResources(), "castle"), 0, 0) != null);
        Assert.True(Module1.PlaceAltLocation(doc, &d, (DocResource_Location*)Res(e.GetLocationsResources(), "shrine"), 0) != null);
        Assert.True(Module1.PlaceUnit(doc, &u, (DocResource_Unit*)Res(e.GetUnitsResources(), "swordsman"), 0, 0) != null);
        Assert.True(Module1.PlaceUnit(doc, &v, (DocResource_Unit*)Res(e.GetUnitsResources(), "eagle"), 0, 0) != null);
        Assert.True(Module1.TryAssignFraction(doc, &z, 1));
        ((AreaOutline.HexAndNeighbours*)doc->UserAreas.Points.Push(16u))->hex = w;
        var name = Module1.NewNativeString("area6");
        Module1.AddUserArea(doc, Module1.CreateUserAreaFromOutline(doc, name));
        Module1.ClearAreaOutline(doc);
        Module1.AssignString(&doc->MapInfo.description, "map six");
        // Triggers and dialogs go into the document itself here, not into the editors' working
        // copies.
        Assert.True(Module1.EditorTriggerSystem_fromText(&doc->triggers, "<Triggers><Group name=\"group6\" /></Triggers>"));
        Assert.True(Module1.DialogsList_fromText(&doc->dialogs, "<Dialogs><Dialog name=\"dialog6\" /></Dialogs>"));
    }

    // Build, written as a map file
    string Saved(string name)
    {
        Build();
        // SaveMapFile gives null when it succeeds, so any returned error fails the test.
        Assert.Null(Module1.SaveMapFile(doc, TempFile(name)));
        return TempFile(name);
    }

    [Fact]
    public void SaveAs_ThenSave_WriteMapAndEditorsData_ClearModified_Caption_Event_Recent()
    {
        Build();
        // the editors' working copies are what gets written
        Assert.True(Module1.EditorTriggerSystem_fromText(MapEditor.Get.TriggerEditorSys.Triggers, "<Triggers><Group name=\"edited6\" /></Triggers>"));
        Assert.True(Module1.DialogsList_fromText(MapEditor.Get.DialogEditorSys.Dialogs, "<Dialogs><Dialog name=\"spoken6\" /></Dialogs>"));
        // Marking the map modified makes the later HasDocumentChanges false a proof that saving
        // reset the flag.
        Module1.SetModified(doc, true);
        // Engine text taken before saving, to compare with the Engine element of the written file.
        string engine = Engine(), file = TempFile("a.xml");
        int saved = 0;
        // Counts OnMapSaved raises; it is unsubscribed in the finally block so later tests don't
        // bump it.
        NotifyEvent count = () => saved++;
        MapEditor.Get.OnMapSaved += count;
        try
        {
            // Single: only the file dialog appears; Pick types the path into it.
            Assert.Single(Answer(() => Click("mnFileSaveAs"), Pick(file)));
            Assert.False(Module1.HasDocumentChanges(doc));
            Assert.Equal(1, saved);
            Assert.Equal(file, S(&doc->name));
            Assert.EndsWith(" - " + file, main.Text);
            Assert.Equal(file, (*MapEditor.Get.AppMRUList)[0]);
            var x = new System.Xml.XmlDocument();
            x.Load(file);
            Assert.Equal(engine.Trim(), x.DocumentElement["Engine"].InnerText.Trim());
            Assert.Equal("map six", x.DocumentElement["Info"].GetAttribute("description"));
            Assert.Equal("edited6", ((System.Xml.XmlElement)x.SelectSingleNode("//Triggers/Group")).GetAttribute("name"));
            Assert.Equal("spoken6", ((System.Xml.XmlElement)x.SelectSingleNode("//Dialogs/Dialog")).GetAttribute("name"));

            // Save of a named map writes there without a dialog
            var h = H(10, 8);
            // Removes the ground unit (air is false) at (10,8), which makes the map modified
            // again.
            MapEditor.Get.RemoveUnit(&h, false);
            Assert.True(Module1.HasDocumentChanges(doc));
            // Empty: a map that already has a name is saved with no window at all.
            Assert.Empty(Answer(() => Click("mnFileSave")));
            Assert.False(Module1.HasDocumentChanges(doc));
            Assert.Equal(2, saved);
            Assert.DoesNotContain("swordsman", File.ReadAllText(file));
            Assert.DoesNotContain("*", main.Text);

            // an unnamed map's Save As starts in the maps folder (when missing: the working folder)
            MapEditor.Get.NewMap(start);
            string maps = Path.GetFullPath(S((std.NativeString*)((byte*)Module1.GetEditorConfig() + 56)));
            // Expected location: the starting folder plus the temp folder's name with .xml, since
            // Pick gives only a file name.
            string bare = Path.Combine(Directory.Exists(maps) ? maps : Directory.GetCurrentDirectory(), Path.GetFileName(dir) + ".xml");
            var mwf = typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig");   // Mono's dialogs start in the last folder
            // Points the remembered folder at a path that doesn't exist so the dialog can't start
            // in dir; elsewhere the type is missing and ?. skips the call.
            mwf?.GetMethod("SetValue", new[] { typeof(string), typeof(string), typeof(object) }).Invoke(null, new object[] { "FileDialog", "LastFolder", dir + "-gone" });
            bool there;
            try { Assert.Single(Answer(() => Click("mnFileSaveAs"), Pick(Path.GetFileName(bare)))); there = File.Exists(bare); }
            finally { MapEditor.Get.AppMRUList->RemoveAt(0); File.Delete(bare); }
            Assert.True(there);
        }
        finally { MapEditor.Get.OnMapSaved -= count; }
    }

    [Fact]
    public void Open_LoadsTheSavedMap_ObjectsOnMap_TreeRebuilt_EditorsGetTriggersAndDialogs()
    {
        string file = Saved("b.xml"), engine = Engine();
        MapEditor.Get.NewMap(start);
        Assert.Null(Building(6, 6));
        // The top tree node from before Open; NotSame below proves the resource tree was rebuilt,
        // not just refreshed.
        var top = F<TreeView>("tvResources").Nodes[0];
        int loaded = 0;
        NotifyEvent count = () => loaded++;
        MapEditor.Get.OnMapLoaded += count;
        // The document has a name after Saved, so no question comes first and the file dialog is
        // the only window.
        try { Assert.Single(Answer(() => Click("mnFileOpen"), Pick(file))); }   // known types: no LocsReplaceF
        finally { MapEditor.Get.OnMapLoaded -= count; }
        Assert.Equal(1, loaded);
        Assert.Equal(engine, Engine());
        // Building, location, ground unit and air unit checked in one tuple, with the hexes Build
        // used.
        Assert.Equal(("castle", "shrine", "swordsman", "eagle"), (Building(6, 6), Location(8, 6), Unit(10, 8, false), Unit(12, 8, true)));
        var a = H(3, 4);
        Assert.Equal("#reswater", MapView.HexTerrainName(&a));
        Assert.Equal("map six", S(&doc->MapInfo.description));
        Assert.Equal("area6", S(Module1.GetUserAreaName(Module1.GetUserArea(doc, 0))));
        Assert.NotSame(top, F<TreeView>("tvResources").Nodes[0]);
        Assert.Equal(8, F<TreeView>("tvResources").Nodes.Count);
        Assert.Contains("group6", Triggers(MapEditor.Get.TriggerEditorSys.Triggers));
        Assert.Contains("dialog6", Dialogs(MapEditor.Get.DialogEditorSys.Dialogs));
        Assert.False(Module1.HasDocumentChanges(doc));
        Assert.Equal(file, S(&doc->name));
        Assert.Equal(file, (*MapEditor.Get.AppMRUList)[0]);
    }

    [Fact]
    public void Reopen_And_RecentItems_OpenTheirFile_NewestFirstOnce()
    {
        // c2 is a byte copy of c1; opening b and then a makes a the newest recent entry.
        string a = Saved("c1.xml"), b = TempFile("c2.xml");
        File.Copy(a, b);
        Assert.Single(Answer(() => Click("mnFileOpen"), Pick(b)));
        Assert.Single(Answer(() => Click("mnFileOpen"), Pick(a)));
        var h = H(6, 6);
        // Removing the castle makes the map modified, so Reopen has to ask first.
        MapEditor.Get.RemoveBuilding(&h, false);
        Assert.Null(Building(6, 6));

        // Reopen: the question, No: the file again
        Assert.Single(Answer(() => Click("mnFileReopen"), Press("No")));
        // No discards the change and the map is read from disk again, castle included.
        Assert.Equal("castle", Building(6, 6));
        Assert.False(Module1.HasDocumentChanges(doc));

        // the File menu lists the recent files, newest first, each once; an item opens its file
        typeof(MenuItem).GetMethod("OnPopup", Any).Invoke(F<MenuItem>("mFile"), new object[] { EventArgs.Empty });
        var items = F<MenuItem>("mnMRUList").MenuItems.Cast<MenuItem>().Select(m => m.Text).ToList();
        Assert.Equal(new[] { a, b }, items.Take(2));
        // a was opened twice (Open, then Reopen) but appears once.
        Assert.Single(items, a);
        // The map is unchanged after Reopen, so the second recent item opens b with no window.
        Assert.Empty(Answer(F<MenuItem>("mnMRUList").MenuItems[1].PerformClick));
        Assert.Equal(b, S(&doc->name));
        Assert.Equal(new[] { b, a }, new[] { (*MapEditor.Get.AppMRUList)[0], (*MapEditor.Get.AppMRUList)[1] });

        // the toolbar's Open Recent opens the newest
        Module1.AssignString(&doc->name, a);
        Press(F<ToolBar>("tbMain"), F<ToolBarButton>("tbOpenRecent"));
        Assert.Equal(b, S(&doc->name));
    }

    [Fact]
    public void RecentList_MoreThanEightFiles_AllWhole_NewestFirst() => KeepRecent(() =>
    {
        var mru = MapEditor.Get.AppMRUList;
        while (mru->Count > 0) mru->RemoveAt(0);
        // 16 slots so all 16 names stay in the list.
        mru->maxCount = 16;
        var files = Enumerable.Range(1, 16).Select(i => TempFile("map" + i + ".xml")).ToList();
        foreach (var f in files) mru->Add(f);
        // Add puts the newest entry first, so the expected order is the reverse of adding.
        files.Reverse();
        Assert.Equal(files, Recent());
    });

    [Fact]
    public void Open_MissingNotXmlOrNoMapFile_GivesMessage_KeepsMap()
    {
        string file = Saved("d.xml"), engine = Engine();
        // Modified, so every attempt below asks the save question before anything else.
        Module1.SetModified(doc, true);
        string gone = TempFile("gone.xml"), text = TempFile("text.xml"), other = TempFile("other.xml");
        File.WriteAllText(text, "not a map");
        File.WriteAllText(other, "<Other />");
        // gone is only a recent entry; no such file is created.
        MapEditor.Get.AppMRUList->Add(gone);
        typeof(MenuItem).GetMethod("OnPopup", Any).Invoke(F<MenuItem>("mFile"), new object[] { EventArgs.Empty });
        // the question (No), then the message
        Assert.Equal(2, Answer(F<MenuItem>("mnMRUList").MenuItems[0].PerformClick, Press("No"), Press("OK")).Count);
        foreach (string bad in new[] { text, other })
            Assert.Equal(3, Answer(() => Click("mnFileOpen"), Press("No"), Pick(bad), Press("OK")).Count);
        Assert.Equal(engine, Engine());
        Assert.Equal(file, S(&doc->name));
        Assert.True(Module1.HasDocumentChanges(doc));
        Assert.Equal(gone, (*MapEditor.Get.AppMRUList)[0]);   // not opened: not moved, not added
        Module1.SetModified(doc, false);
    }

    [Fact]
    public void NewOpenReopen_Modified_AskFirst_CancelKeepsMap_YesSavesThenGoesOn()
    {
        string file = Saved("e.xml");
        var h = H(6, 6);
        MapEditor.Get.RemoveBuilding(&h, false);
        // New, Open and Reopen each ask on a modified map; Cancel must leave name, contents and
        // flag as they are.
        foreach (string item in new[] { "mnFileNew", "mnFileOpen", "mnFileReopen" })
        {
            // Only the question appears, with the localized main caption as its title.
            Assert.Equal(new[] { Module1.LocalizeUI("#mainCaption") }, Answer(() => Click(item), Press("Cancel")));
            Assert.True(Module1.HasDocumentChanges(doc));
            Assert.Null(Building(6, 6));
            Assert.Equal(file, S(&doc->name));
        }
        // Yes writes the map, then the new-map dialog comes (cancelled: the saved map stays)
        Assert.Equal(2, Answer(() => Click("mnFileNew"), Press("Yes"), d => d.Close()).Count);
        Assert.False(Module1.HasDocumentChanges(doc));
        Assert.DoesNotContain("castle", File.ReadAllText(file));
        Assert.Equal(file, S(&doc->name));
    }

    [Fact]
    public void Open_UnknownTypes_LocsReplaceF_ReplacesRemovesOrKeeps_OnOk()
    {
        Build();
        Base.Index x = H(14, 8);                        // a ground unit listed after an air one: rows take ground units first
        Assert.True(Module1.PlaceUnit(doc, &x, (DocResource_Unit*)Res(MapEditor.Get.GetUnitsResources(), "swordsman"), 0, 0) != null);
        string file = TempFile("f.xml");
        Assert.Null(Module1.SaveMapFile(doc, file));
        // Type names stand between tabs in the file; swapping them for unknown names is what makes
        // Open show LocsReplaceF.
        File.WriteAllText(file, File.ReadAllText(file).Replace("\tcastle\t", "\tfort\t").Replace("\tshrine\t", "\taltar\t")
            .Replace("\tswordsman\t", "\togre\t").Replace("\teagle\t", "\tdragon\t"));
        MapEditor.Get.NewMap(start);
        string[] rows = null;
        var seen = Answer(() => Click("mnFileOpen"), Pick(file), d =>
        {
            var grid = (SourceGrid2.Grid)d.Controls.Find("grid", true)[0];
            // Row 0 is the header; column 2 shows each unknown name and column 3 takes its
            // replacement.
            rows = Enumerable.Range(1, grid.Rows.Count - 1).Select(r => grid[r, 2].DisplayText).ToArray();
            // Row 1 fort becomes castle; rows 2 (altar) and 4 (the ogre at 14,8) are removed; row
            // 3 keeps its ogre; row 5 dragon becomes griffin.
            grid[1, 3].Value = "castle";
            grid[2, 3].Value = Localization.EditorLocManager.Get.LocalizeEditorUI("#locsRemove");
            grid[4, 3].Value = Localization.EditorLocManager.Get.LocalizeEditorUI("#locsRemove");
            grid[5, 3].Value = "griffin";
            ((Button)d.Controls.Find("bAccept", true)[0]).PerformClick();
        });
        // The file dialog and LocsReplaceF.
        Assert.Equal(2, seen.Count);
        Assert.Equal(new[] { "fort", "altar", "ogre", "ogre", "dragon" }, rows);
        Assert.Equal(("castle", null, "ogre", null, "griffin"), (Building(6, 6), Location(8, 6), Unit(10, 8, false), Unit(14, 8, false), Unit(12, 8, true)));
        // The replacements leave the loaded map modified.
        Assert.True(Module1.HasDocumentChanges(doc));
        Module1.SetModified(doc, false);
    }
}

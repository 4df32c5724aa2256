/*
 * Drives the map editor's object context menu from tests. Each test places units, settlements or
 * alternative locations on hexes of the shared document. It then invokes a menu item by storing
 * the target hex in the main form's private msHex field and clicking the item, and answers the
 * dialogs that open through Answer's timer steps. Reflection helpers reach the dialogs' private
 * controls and handlers. Results are read back through the native Find functions and undo through
 * MapEditor's action list, and every test ends in Clean so the next test in the Editor collection
 * starts on an empty map.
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

// Map objects' properties dialogs and copy/cut/paste/delete from the map's context menu.
[Collection("Editor")]
public unsafe class MapObjectTests
{
    /// <summary>
    /// The main form comes from the collection fixture, so all tests in the Editor collection act
    /// on one editor window.
    /// </summary>
    readonly MainF main;
    public MapObjectTests(EditorFixture f) => main = f.Main;

    /// <summary>
    /// Unlike TestUi.Get, this walks up from the runtime type through its base types, because
    /// GetField with NonPublic does not return private fields declared in a base class; it stops at
    /// the first type that declares the field.
    /// </summary>
    static T Get<T>(object o, string field)
    {
        for (var t = o.GetType(); ; t = t.BaseType)
            if (t.GetField(field, Any) != null) return (T)t.GetField(field, Any).GetValue(o);
    }
    /// <summary>
    /// Finds a handler method the same way and invokes it in the (sender, args) shape of an event
    /// handler, passing null as sender and EventArgs.Empty when no args are given.
    /// </summary>
    static void Call(object o, string method, EventArgs e = null)
    {
        for (var t = o.GetType(); ; t = t.BaseType)
            if (t.GetMethod(method, Any) != null) { t.GetMethod(method, Any).Invoke(o, new object[] { null, e ?? EventArgs.Empty }); return; }
    }

    // Right click on hex, then the item of the map's context menu.
    void Menu(string item, int x, int y)
    {
        // The context-menu handlers act on the hex held in msHex, so it is set before the click,
        // as a right click on that hex would set it.
        typeof(MainF).GetField("msHex", Any).SetValue(main, H(x, y));
        Get<MenuItem>(main, item).PerformClick();
    }

    /// <summary>
    /// H gives a local copy so its address can be passed; each finder returns null when the hex
    /// holds no such object, and air selects the flying layer instead of the ground one.
    /// </summary>
    static GameUnitInfo* Unit(int x, int y, bool air = false) { var h = H(x, y); return Module1.FindUnitInfo(Doc, &h, air); }
    static Settlement* Building(int x, int y) { var h = H(x, y); return Module1.FindSettlement(Doc, &h); }
    static AltLocation* Location(int x, int y) { var h = H(x, y); return Module1.FindAltLocation(Doc, &h); }

    // Puts the map back as the test found it: objects off, no undo history, not modified.
    static void Clean()
    {
        // Scans x and y from 1 to 7, which covers every hex these tests place objects on, and
        // removes ground and air units, settlements and alternative locations by uid.
        for (int x = 1; x < 8; x++)
            for (int y = 1; y < 8; y++)
            {
                if (Unit(x, y) != null) Module1.RemoveUnitByUid(Doc->unitManager, Unit(x, y)->common.uid);
                if (Unit(x, y, true) != null) Module1.RemoveUnitByUid(Doc->unitManager, Unit(x, y, true)->common.uid);
                if (Building(x, y) != null) Module1.RemoveSettlement(Doc->map, Building(x, y)->uid);
                if (Location(x, y) != null) Module1.RemoveAltLocation(Doc->map, Location(x, y)->uid);
            }
        // The action list is cleared after the removals, so a later test's undo cannot reach this
        // test's edits.
        MapEditor.Get.ClearActions();
        // The modified flag is reset last, after the removals have changed the map.
        Module1.SetModified(Doc, false);
    }

    // Runs act; each modal window it opens gets the next step (others are closed; a failing
    // step closes the windows and fails the test). Returns the windows' classes.
    static List<string> Answer(Action act, params Action<Form>[] steps) => AnswerPosted(act, true, OnError.Fail, steps);

    /// <summary>
    /// Opens a unit's properties and checks which group boxes and tabs a map unit gets, then edits
    /// name, difficulty and easy experience and accepts; the name '#Hero#' is stored as 'Hero'.
    /// </summary>
    [Fact]
    public void UnitProps_ShowsMapUnitGroups_StripsHash_AcceptIsUndoable_CancelKeepsUnit()
    {
        try
        {
            PlaceUnit("swordsman", 3, 3);
            // Answer returns the class names of the windows it saw, so this also proves exactly
            // one dialog opened.
            Assert.Equal(new[] { "PropertiesF" }, Answer(() => Menu("cmnUnitProps", 3, 3), f =>
            {
                // 245: fraction, direction, per-difficulty types, the three tabs
                Assert.Equal(new[] { true, false, true, false, true, false, false },
                    new[] { "gbFraction", "gbDivision", "gbDirection", "gbLocName", "gbDifficulty", "gbType", "gbExperience" }.Select(g => Get<GroupBox>(f, g).Visible));
                Assert.Equal(4, Get<TabControl>(f, "tabs").TabPages.Count);
                Assert.Equal(0, Get<TabControl>(f, "tabs").SelectedIndex);   // a current page: tab clicks switch
                Get<TextBox>(f, "eName").Text = "#Hero#";
                // Difficulty 2 is checked below against common.visibility, and edExpEasy against
                // experience[0], the easy slot.
                Get<TrackBar>(f, "barDifficultyLevel").Value = 2;
                Get<NumericUpDown>(f, "edExpEasy").Value = 7;
                Accept(f);
            }));
            Assert.Equal("Hero", S(&Unit(3, 3)->common.name));
            Assert.Equal(7, Unit(3, 3)->common.experience[0]);
            Assert.Equal(2, Unit(3, 3)->common.visibility);
            // Accepting marks the document changed, and the whole edit is one action: a single
            // UndoAction restores both the name and the experience.
            Assert.True(Module1.HasDocumentChanges(Doc));

            MapEditor.Get.UndoAction();
            Assert.Equal("", S(&Unit(3, 3)->common.name));
            Assert.Equal(0, Unit(3, 3)->common.experience[0]);

            // Closing without Accept is the cancel path; the typed name must not reach the unit.
            Answer(() => Menu("cmnUnitProps", 3, 3), f => { Get<TextBox>(f, "eName").Text = "Other"; f.Close(); });
            Assert.Equal("", S(&Unit(3, 3)->common.name));
            string name = null;
            // The redo entry left by the undo above is still available, so the cancelled dialog
            // pushed no new action over it.
            Assert.True(MapEditor.Get.IsCanRedoAction(ref name));   // cancel recorded nothing
        }
        finally { Clean(); }
    }

    /// <summary>
    /// Checks the building dialog's reduced layout, picking a localization key through the nested
    /// key dialog, the rename event and undo, then does the same for the location dialog.
    /// </summary>
    [Fact]
    public void BuildingAndLocationProps_LocKeyPicked_NeedsSelection_AcceptIsUndoable()
    {
        // the shipped table is empty
        var table = Get<Dictionary<string, string>>(Localization.EditorLocManager.Get, "table");
        // One key with a preview text is added so the key dialog has something to pick; finally
        // removes it again.
        string key = "propsTestKey", tbLoc = null;
        table[key] = "Preview";
        var renames = new List<string>();
        // Each building rename is recorded as 'from>to', so an unnamed building renamed to Keep
        // gives '>Keep'.
        NameChangedEvent rename = (from, to) => renames.Add(S(from) + ">" + S(to));
        MapEditor.Get.OnBuildingNameChanged += rename;
        try
        {
            var h = H(2, 2);
            // Places the first building resource on (2,2) through the native call rather than
            // through a menu.
            Module1.PlaceSettlement(Doc, &h, MapEditor.Get.GetBuildingsResources()->View(0), 0, 0);
            var seen = Answer(() => Menu("cmnBuildingProps", 2, 2), f =>
            {
                Assert.Equal(new[] { true, false, true, true, false }, new[] { "gbFraction", "gbDivision", "gbDirection", "gbLocName", "gbDifficulty" }.Select(g => Get<GroupBox>(f, g).Visible));
                Assert.Single(Get<TabControl>(f, "tabs").TabPages);
                Get<TextBox>(f, "eName").Text = "Keep";
                // The select button opens LocKeySelectF modally while this step is still running;
                // the timer keeps ticking in that dialog's loop and hands it the second step, and
                // Accept(f) runs only after the key dialog has closed.
                Get<Button>(f, "bLocNameSelect").PerformClick();
                Accept(f);
            }, k =>
            {
                var list = Get<ListBox>(k, "lbKeys");
                // The list shows exactly the manager's keys, including the one added above.
                Assert.Equal(Localization.EditorLocManager.Get.GetKeys(), list.Items.Cast<string>());
                list.SelectedIndex = -1;
                Accept(k);                                          // no key: stays open
                Assert.Equal("#errMustSelectKey", Get<Label>(k, "lError").Text);
                // The selection, the preview read and the second accept are posted through the
                // form's message loop, so they run after this step returns rather than inside it.
                k.BeginInvoke((Action)(() =>
                {
                    list.SelectedItem = key;                        // later
                    tbLoc = Get<TextBox>(k, "tbLoc").Text;
                    Accept(k);
                }));
            });
            // While the key dialog was open, tbLoc showed the table's text for the picked key.
            Assert.Equal("Preview", tbLoc);
            Assert.Equal(new[] { "PropertiesF", "LocKeySelectF" }, seen);
            Assert.Equal("Keep", S(&Building(2, 2)->name));
            Assert.Equal(key, S(&Building(2, 2)->locName));
            // Exactly one rename event was raised, from the empty name to Keep.
            Assert.Equal(new[] { ">Keep" }, renames);
            MapEditor.Get.UndoAction();
            Assert.Equal("", S(&Building(2, 2)->name));

            // Places the first location resource on the same hex, because settlements and
            // alternative locations are looked up separately.
            Module1.PlaceAltLocation(Doc, &h, MapEditor.Get.GetLocationsResources()->View(0), 0);
            Answer(() => Menu("cmnLocationProps", 2, 2), f =>
            {
                Assert.False(Get<GroupBox>(f, "gbFraction").Visible);
                Get<TextBox>(f, "eName").Text = "Gate";
                Accept(f);
            });
            Assert.Equal("Gate", S(&Location(2, 2)->name));
            MapEditor.Get.UndoAction();
            Assert.Equal("", S(&Location(2, 2)->name));
        }
        finally { Clean(); table.Remove(key); MapEditor.Get.OnBuildingNameChanged -= rename; }
    }

    /// <summary>
    /// Edits perks, spells and artefacts through the three MultiSelectBox tabs of one dialog and
    /// checks that the chosen lists reach the unit's string vectors on Accept.
    /// </summary>
    [Fact]
    public void PerksSpellsArtefactsTabs_SearchAddRemoveDescribe_WrittenOnAccept()
    {
        try
        {
            PlaceUnit("archer", 4, 4);
            Answer(() => Menu("cmnUnitProps", 4, 4), f =>
            {
                var tabs = Get<TabControl>(f, "tabs");
                tabs.SelectedTab = Get<TabPage>(f, "tpPerks");
                var perks = Get<MultiSelectBox>(f, "perksBox");
                // Before any search, the perk list holds every perk in PerkList.
                Assert.Equal(PerkList.Get.GetInfoCount(), Get<ListView>(perks, "lvAll").Items.Count);
                Get<TextBox>(perks, "eSearch").Text = "END";
                // The filter runs in the KeyUp handler, so that handler is called directly after
                // the text is set; upper-case 'END' leaving only 'endurance' shows the match
                // ignores case.
                Call(perks, "eSearch_KeyUp", new KeyEventArgs(Keys.D));
                var all = Get<ListView>(perks, "lvAll");
                Assert.Equal(new[] { "endurance" }, all.Items.Cast<ListViewItem>().Select(i => i.Text));
                // OnAdd adds the selected lvAll entries to the chosen ones, which
                // GetSelectedItemsCount counts.
                all.Items[0].Selected = true;
                Call(perks, "OnAdd");
                Assert.Equal(1, perks.GetSelectedItemsCount());
                tabs.SelectedTab = Get<TabPage>(f, "tpSpells");
                var spells = Get<MultiSelectBox>(f, "spellsBox");
                var sAll = Get<ListView>(spells, "lvAll");
                Assert.Equal(SpellList.Get.GetInfoCount(), sAll.Items.Count);
                sAll.Items.Cast<ListViewItem>().First(i => i.Text == "heal").Selected = true;
                Call(spells, "OnAdd");
                // Selecting a chosen spell fills the description fields, here its name.
                Get<ListView>(spells, "lvSelected").Items[0].Selected = true;
                Assert.Equal("heal", Get<TextBox>(spells, "tbSpellName").Text);
                tabs.SelectedTab = Get<TabPage>(f, "tpArtefacts");
                var ars = Get<MultiSelectBox>(f, "arsBox");
                Get<ListView>(ars, "lvAll").Items[0].Selected = true;
                Call(ars, "OnAdd");
                Get<ListView>(ars, "lvSelected").Items[0].Selected = true;
                // Adding and then removing the first artefact leaves none chosen, so the unit's
                // artefact vector stays empty after Accept.
                Call(ars, "OnRemove");
                Assert.Equal(0, ars.GetSelectedItemsCount());
                Accept(f);
            });
            // The unit is looked up again after the dialog has closed, and the values are read
            // from its common block.
            var u = &Unit(4, 4)->common;
            Assert.Equal(new[] { "endurance" }, Names(&u->perks));
            Assert.Equal(new[] { "heal" }, Names(&u->spells));
            Assert.Empty(Names(&u->artefacts));
        }
        finally { Clean(); }
    }

    /// <summary>
    /// Copies a native string vector into managed strings, reading size() elements starting at
    /// _First.
    /// </summary>
    static string[] Names(std.StringVector* v) =>
        Enumerable.Range(0, (int)v->size()).Select(i => S(v->_First + i)).ToArray();

    /// <summary>
    /// Checks the level-up perk grid, then walks the nested level-up test window; its description
    /// buttons open two more windows, and each is answered in turn.
    /// </summary>
    [Fact]
    public void LevelUpGrid_TestStepsLevels_PerkAndSpellDescriptions()
    {
        try
        {
            PlaceUnit("knight", 5, 5);
            var seen = Answer(() => Menu("cmnUnitProps", 5, 5), f =>
            {
                var grid = Get<SourceGrid2.Grid>(f, "grLevelUpPerks");
                Assert.Equal(3, grid.Rows.Count);                   // header + 2 levels
                // Shrinking the grid and then calling OnRestore rebuilds it from the unit's data
                // to the same three rows.
                grid.Redim(1, 1);
                Call(f, "OnRestore");
                Assert.Equal(3, grid.Rows.Count);
                Get<TabControl>(f, "tabs").SelectedTab = Get<TabPage>(f, "tpPerks");
                // Opens LevelUpF modally inside this step; the next three steps answer it and the
                // description windows it opens, and f.Close runs only after those have closed.
                Get<Button>(f, "bLevelUpTest").PerformClick();
                f.Close();
            }, l =>
            {
                Assert.True(Get<Button>(l, "bSel2").Visible);       // strength, leadership
                Assert.False(Get<Button>(l, "bSel3").Visible);
                Assert.Equal("strength", Get<Label>(l, "lSel1").Text);
                // Choosing the second offer at the first level gives the unit leadership, and
                // OnNext then shows level 1 in tbLevel.
                Call(l, "OnSel2");
                Call(l, "OnNext");
                Assert.Equal("1", Get<TextBox>(l, "tbLevel").Text);
                Assert.Equal("heal", Get<Label>(l, "lSel1").Text);  // level 2 offers spells
                var have = Get<ListView>(l, "lvUnitPerks");
                Assert.Equal(new[] { "leadership" }, have.Items.Cast<ListViewItem>().Select(i => i.Text));
                // Going back clears the perks picked on that level, and Back is disabled at the
                // first level.
                Call(l, "OnPrev");
                Assert.Empty(have.Items);
                Assert.False(Get<Button>(l, "bBack").Enabled);
                Call(l, "OnNext");
                Call(l, "OnNext");
                Assert.False(Get<Button>(l, "bSel1").Visible);      // last level
                // The first unit entry opens PerkDescF and the second opens SpellInfoF, in the
                // order the seen list checks.
                have.Items[0].Selected = true;
                Call(l, "OnPerkDesc");
                have.Items[0].Selected = false;
                have.Items[1].Selected = true;
                Call(l, "OnPerkDesc");
                l.Close();
            }, p =>
            {
                Assert.Equal("strength", Get<TextBox>(p, "tbName").Text);
                p.Close();
            }, s =>
            {
                Assert.Equal(new[] { "heal", "2", "ally" }, new[] { "tbName", "tbUses", "tbTarget" }.Select(t => Get<TextBox>(s, t).Text));
                s.Close();
            });
            Assert.Equal(new[] { "PropertiesF", "LevelUpF", "PerkDescF", "SpellInfoF" }, seen);
            // Nothing was accepted, so viewing the level-up test leaves the document unchanged.
            Assert.False(Module1.HasDocumentChanges(Doc));
        }
        finally { Clean(); }
    }

    /// <summary>
    /// Runs copy, paste, cut and delete for a ground unit, an air unit, a settlement and a
    /// location, each kind on its own row, and checks that every step can be undone.
    /// </summary>
    [Fact]
    public void CopyCutPasteDelete_EachObjectKind_Undoable_NoPasteOverAUnit()
    {
        try
        {
            PlaceUnit("spearman", 1, 1);
            // The cmnAir row reads (1,2) through the air finder, where the eagle is expected.
            PlaceUnit("eagle", 1, 2);
            var h = H(1, 3);
            Module1.PlaceSettlement(Doc, &h, MapEditor.Get.GetBuildingsResources()->View(1), 0, 0);
            h.y = 4;
            Module1.PlaceAltLocation(Doc, &h, MapEditor.Get.GetLocationsResources()->View(1), 0);
            // Each row pairs a menu prefix with its y row and a reader that gives the object's
            // type string at a hex, or null when there is none; the item names are the prefix plus
            // Copy, Paste, Cut or Remove.
            var kinds = new (string menu, int y, Func<int, int, string> at)[]
            {
                ("cmnUnit", 1, (x, y) => Unit(x, y) == null ? null : S(&Unit(x, y)->common.type)),
                ("cmnAir", 2, (x, y) => Unit(x, y, true) == null ? null : S(&Unit(x, y, true)->common.type)),
                ("cmnBuilding", 3, (x, y) => Building(x, y) == null ? null : S(&Building(x, y)->type)),
                ("cmnLocation", 4, (x, y) => Location(x, y) == null ? null : S(&Location(x, y)->type))
            };
            foreach (var k in kinds)
            {
                // Worked for the unit row: copy at (1,1), paste at (6,1), undo; cut at (1,1),
                // paste at (7,1), undo twice; remove at (1,1), undo.
                string type = k.at(1, k.y);
                Menu(k.menu + "Copy", 1, k.y);
                Menu(k.menu + "Paste", 6, k.y);
                Assert.Equal(type, k.at(6, k.y));
                Assert.Equal(type, k.at(1, k.y));
                MapEditor.Get.UndoAction();
                Assert.Null(k.at(6, k.y));
                Menu(k.menu + "Cut", 1, k.y);
                Assert.Null(k.at(1, k.y));
                Menu(k.menu + "Paste", 7, k.y);
                Assert.Equal(type, k.at(7, k.y));
                // The first undo removes the paste at column 7, and the second brings back the cut
                // object at column 1.
                MapEditor.Get.UndoAction();
                MapEditor.Get.UndoAction();
                Assert.Equal(type, k.at(1, k.y));
                Assert.Null(k.at(7, k.y));
                Menu(k.menu + "Remove", 1, k.y);
                Assert.Null(k.at(1, k.y));
                MapEditor.Get.UndoAction();
                Assert.Equal(type, k.at(1, k.y));
            }
            // no paste over a unit; properties of an empty hex open nothing
            Menu("cmnUnitPaste", 1, 1);
            // There are still two units, the spearman and the eagle, so pasting onto the occupied
            // (1,1) added none.
            Assert.Equal(2, Module1.GetUnitCount(Doc));
            // An empty list means none of the three properties items opened a window on the empty
            // hex (6,6).
            Assert.Empty(Answer(() => { Menu("cmnUnitProps", 6, 6); Menu("cmnBuildingProps", 6, 6); Menu("cmnLocationProps", 6, 6); }));
        }
        finally { Clean(); }
    }
}

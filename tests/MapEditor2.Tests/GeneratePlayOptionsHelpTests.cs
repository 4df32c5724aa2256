/*
 * Exercises Generate, Play, Options, the Help menu and localization reload in the map, trigger and
 * dialog editors by clicking menu items. A local Answer closes any modal form left on top too
 * long, so a missing step fails instead of hanging. KeepMap resets the map to a new map of the
 * earlier MapInfo and keeps the recent list around each test. KeepSettings adds three recent
 * entries and puts back the MRU count, undo count and startup and loc-text flags, in both the
 * editor and the user config. Generate and Play tests read the log TextBox of their first window
 * and check the document afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DotNetLib;
using MapEditor2;
using Xunit;
using static TestUi;

// File > Generate and File > Play (host-program stand-ins), Edit > Options, the Help menu,
// Localization > Reload in the map, trigger and dialog editors, the startup frame.
[Collection("Editor")]
public unsafe class GeneratePlayOptionsHelpTests
{
    readonly MainF main;
    readonly MapDocument* doc = Module1.GetMapDocument();
    public GeneratePlayOptionsHelpTests(EditorFixture f) => main = f.Main;

    static MenuItem Menu(MainF m, string name) => Get<MenuItem>(m, name);
    /// <summary>
    /// Looks at direct children first, then searches each child's subtree in turn; null when no
    /// control has the text.
    /// </summary>
    static Control ByText(Control c, string text) =>
        c.Controls.Cast<Control>().FirstOrDefault(x => x.Text == text) ?? c.Controls.Cast<Control>().Select(x => ByText(x, text)).FirstOrDefault(x => x != null);
    // TestUi.Answer, and a window left on top for 15 s (a step that never came) is closed so the test fails, not hangs
    static List<string> Answer(Action act, params Action<Form>[] steps)
    {
        // top is the modal form seen on the last tick and same counts the ticks it has stayed
        // there.
        Form top = null; int same = 0;
        var guard = new Timer { Interval = 1000 };
        guard.Tick += (s, e) =>
        {
            // The last visible modal form in OpenForms is the one most recently opened.
            var d = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            // A different form on top, or none, starts the count again.
            if (d == null || d != top) { top = d; same = 0; }
            else if (++same == 15) d.Close();
        };
        guard.Start();
        try { return TestUi.Answer(act, steps); }
        finally { guard.Dispose(); }
    }
    // clicks the accept button once the step has returned (a window it opens needs the timer)
    static void Accept(Form d) => d.BeginInvoke((Action)(() => ((Button)d.AcceptButton).PerformClick()));
    static void Size(Form d, int w, int h)
    {
        ((NumericUpDown)d.Controls.Find("textXSize", true)[0]).Value = w;
        ((NumericUpDown)d.Controls.Find("textYSize", true)[0]).Value = h;
        d.Controls.Find("bOk", true)[0].Select();
        ((Button)d.Controls.Find("bOk", true)[0]).PerformClick();
    }
    // Mono's file dialog fills its folder list on a thread that fails if the dialog is already gone: answer it later
    static void Later(Action a)
    {
        // The timer is disposed on its first tick before a runs, so a runs once, 500 ms later.
        var t = new Timer { Interval = 500 };
        t.Tick += (s, e) => { t.Dispose(); a(); };
        t.Start();
    }
    static Action<Form> SaveAs(string file) => d => Later(() =>
    {
        // The editable combo box (DropDown style) is the dialog's file-name field.
        d.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
        ((Button)d.AcceptButton).PerformClick();
    });

    // runs body, then gives back the map (a fresh unnamed map of the old size) and the recent list
    void KeepMap(Action body)
    {
        // Native copy of the map info; NewMap uses it in the finally block, and then it is
        // destroyed and freed.
        var old = Module1.CopyConstructMapInfo((MapInfo*)Module1.@new((uint)sizeof(MapInfo)), &doc->MapInfo);
        try { KeepRecent(body); }
        finally
        {
            MapEditor.Get.NewMap(old);
            Module1.DestructMapInfo(old);
            Module1.delete(old);
        }
    }

    /// <summary>
    /// Counts distinct terrain names over the hexes inside the border; the starting map gives 1, a
    /// generated one more.
    /// </summary>
    int TerrainKinds()
    {
        var kinds = new HashSet<string>();
        Base.Index h;
        for (h.x = doc->MapInfo.mapBorderWidth; h.x < doc->MapInfo.mapBorderWidth + doc->MapInfo.mapSize.width; h.x++)
            for (h.y = doc->MapInfo.mapBorderHeight; h.y < doc->MapInfo.mapBorderHeight + doc->MapInfo.mapSize.height; h.y++)
                kinds.Add(MapView.HexTerrainName(&h));
        return kinds.Count;
    }

    [Fact]
    public void FileGenerate_AsksSize_RunsGenerator_LoadsMapIntoEditor()
    {
        int newMaps = 0;
        NotifyEvent count = () => newMaps++;
        KeepMap(() =>
        {
            MapEditor.Get.OnNewMap += count;
            TextBox log = null;
            try
            {
                // The starting map has a single terrain kind.
                Assert.Equal(1, TerrainKinds());
                // Three windows: the generator window (seed 7, accepted), the size dialog (16 x
                // 12), and a third that is closed.
                var seen = Answer(Menu(main, "mnFileGenerate").PerformClick,
                    d => { log = Find<TextBox>(d); Find<NumericUpDown>(d).Value = 7; Accept(d); },
                    d => Size(d, 16, 12),
                    d => d.Close());
                Assert.Equal(3, seen.Count);
                Assert.Contains("seed 7", log.Text);
                Assert.Equal(1, newMaps);
                Assert.Equal((16, 12), (doc->MapInfo.mapSize.width, doc->MapInfo.mapSize.height));
                Assert.True(TerrainKinds() > 1);
                Assert.True(Module1.HasDocumentChanges(doc));
                Assert.EndsWith("*", main.Text);
            }
            finally { MapEditor.Get.OnNewMap -= count; }
        });
    }

    [Fact]
    public void FileGenerate_CancelledSizeChangesNothing_PlayCheckedOpensGameAfter()
    {
        KeepMap(() =>
        {
            Assert.Equal(3, Answer(Menu(main, "mnFileGenerate").PerformClick, Accept, d => d.Close(), d => d.Close()).Count);
            // Cancelling the size dialog keeps the starting 32 x 32 map, unmodified and with one
            // terrain kind.
            Assert.Equal((32, 32), (doc->MapInfo.mapSize.width, doc->MapInfo.mapSize.height));
            Assert.False(Module1.HasDocumentChanges(doc));
            Assert.Equal(1, TerrainKinds());

            Form game = null;
            var seen = Answer(Menu(main, "mnFileGenerate").PerformClick,
                d => { Find<CheckBox>(d).Checked = true; Accept(d); }, d => Size(d, 8, 8), d => d.Close(),
                d => { game = d; d.Close(); });
            Assert.Equal(4, seen.Count);
            Assert.IsType<RunGameF>(game);
        });
    }

    [Fact]
    public void FilePlay_SavesUnsavedMapFirst_GameRunsOnThatFile()
    {
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
        KeepMap(() =>
        {
            TextBox log = null;
            try
            {
                // The run window is accepted, the Save As dialog gets the temp file, and a third
                // window is closed.
                var seen = Answer(Menu(main, "mnFileRunWithGame").PerformClick, d => { log = Find<TextBox>(d); Accept(d); }, SaveAs(file), d => d.Close());
                Assert.Equal(3, seen.Count);
                Assert.True(File.Exists(file));
                // The log names the saved path and the map's 32 x 32 size, showing the game ran on
                // that file.
                Assert.Contains("game: map " + file + " (32 x 32)", log.Text);
                Assert.Contains("difficulty " + MapEditor.Get.Difficulty, log.Text);
            }
            finally { File.Delete(file); }
        });
    }

    [Fact]
    public void FilePlay_ModifiedMapWithSaveCancelled_GameDoesNotRun()
    {
        KeepMap(() =>
        {
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            Module1.SetModified(doc, true);
            TextBox log = null;
            // The save dialog is closed through Later, so nothing is saved and the log must report
            // that instead of starting the game.
            Assert.Equal(3, Answer(Menu(main, "mnFileRunWithGame").PerformClick, d => { log = Find<TextBox>(d); Accept(d); }, d => Later(d.Close), d => d.Close()).Count);
            Assert.Contains("#runNotSaved", log.Text);
            Assert.DoesNotContain("game:", log.Text);
            Assert.True(Module1.HasDocumentChanges(doc));
        });
    }

    // Edit > Options with these values (MRU count, undo count, then the checks: clear, startup, loc text), then OK or cancel
    static List<string> Options(MainF main, bool ok, int mru, int undo, params bool[] checks) =>
        Answer(Menu(main, "mnEditPreferences").PerformClick, d =>
        {
            // First spin box is the MRU count, the second the undo count; checks map to the
            // checkboxes by their order.
            var n = d.Controls.OfType<NumericUpDown>().ToList();
            n[0].Value = mru; n[1].Value = undo;
            var c = d.Controls.OfType<CheckBox>().ToList();
            for (int i = 0; i < checks.Length; i++) c[i].Checked = checks[i];
            if (ok) ((Button)d.AcceptButton).PerformClick(); else d.Close();
        });

    void KeepSettings(Action body)
    {
        var e = MapEditor.Get;
        // Values from before the body, put back afterwards.
        int mru = e.AppMRUList->maxCount, undo = e.GetMaxUndoCount();
        bool startup = e.ShowStartupDialog, locText = e.ShowLocText;
        KeepMap(() =>
        {
            try
            {
                // Three entries, so a limit of 2 shows which ones survive.
                foreach (var p in new[] { "/recent/a.xml", "/recent/b.xml", "/recent/c.xml" }) e.AppMRUList->Add(p);
                body();
            }
            finally
            {
                e.AppMRUList->maxCount = mru; e.SetMaxUndoCount(undo); e.ShowStartupDialog = startup; e.ShowLocText = locText;
                // Also written to the user config, so the file read at the next start matches the
                // restored values.
                e.UserCfg.SetInt("mruCount", mru); e.UserCfg.SetInt("undoCount", undo);
                e.UserCfg.SetInt("startupDialog", startup ? 1 : 0); e.UserCfg.SetInt("locText", locText ? 1 : 0);
            }
        });
    }

    [Fact]
    public void EditOptions_AppliesSettings_KeepsThemInUserConfig_RebuildsShorterRecentList()
    {
        var e = MapEditor.Get;
        KeepSettings(() =>
        {
            bool startup = e.ShowStartupDialog, locText = e.ShowLocText;
            Assert.Single(Options(main, true, 2, 5, false, !startup, !locText));
            // Limit 2 keeps the two newest, c and b, with c first.
            Assert.Equal((2, 2, "/recent/c.xml"), (e.AppMRUList->maxCount, e.AppMRUList->Count, (*e.AppMRUList)[0]));
            Assert.Equal(new[] { "/recent/c.xml", "/recent/b.xml" }, Get<MenuItem>(main, "mnMRUList").MenuItems.Cast<MenuItem>().Select(m => m.Text));
            Assert.Equal(5, e.GetMaxUndoCount());
            Assert.Equal((!startup, !locText), (e.ShowStartupDialog, e.ShowLocText));
            // what the next start reads
            var cfg = new AppConfig(Module1.NewNativeString("MapEditor2.user.xml"));
            try
            {
                // The flipped flags are stored as 0 or 1, e.g. startup true before gives 0.
                Assert.Equal((2, 5, startup ? 0 : 1, locText ? 0 : 1),
                    (cfg.GetInt("mruCount", -1), cfg.GetInt("undoCount", -1), cfg.GetInt("startupDialog", -1), cfg.GetInt("locText", -1)));
            }
            finally { cfg.Dispose(); }
        });
    }

    [Fact]
    public void EditOptions_CancelChangesNothing_ClearEmptiesRecentList()
    {
        var e = MapEditor.Get;
        KeepSettings(() =>
        {
            int max = e.AppMRUList->maxCount, count = e.AppMRUList->Count, undo = e.GetMaxUndoCount();
            // Cancel with a limit of 1, undo 3 and clear checked changes nothing.
            Assert.Single(Options(main, false, 1, 3, true));
            Assert.Equal((max, count, undo), (e.AppMRUList->maxCount, e.AppMRUList->Count, e.GetMaxUndoCount()));

            // OK with the same numbers and clear on empties the list; the menu then holds a single
            // disabled placeholder item.
            Assert.Single(Options(main, true, max, undo, true));
            Assert.Equal(0, e.AppMRUList->Count);
            var items = Get<MenuItem>(main, "mnMRUList").MenuItems.Cast<MenuItem>().ToList();
            Assert.Equal("#edNone", items.Single().Text);
            Assert.False(items[0].Enabled);
        });
    }

    [Fact]
    public void HelpMenu_About_Contents_WhatsNew_HiddenTest()
    {
        string about = null;
        Assert.Single(Answer(Menu(main, "mnAbout").PerformClick, d => { about = Find<Label>(d).Text; d.Close(); }));
        Assert.StartsWith("MapEditor2 ", about);

        // the shipped page goes to the help viewer (Mono with none installed says so in a message box)
        Assert.True(File.Exists("DataTools/MapEditor2/Help/index.html"));
        Assert.Single(Answer(Menu(main, "mnHelpContents").PerformClick, d => d.Close()));

        // What's new stays disabled; its form shows the history text, none shipped
        Assert.False(Menu(main, "mnHistory").Enabled);
        // Empty text: no history is shipped.
        Assert.Single(Answer(HistoryF.ShowHistory, d => { Assert.Equal("", Find<TextBox>(d).Text); d.Close(); }));

        Assert.False(Menu(main, "mnTestFrame").Visible);
        string report = null;
        // The hidden test command is called through reflection with a null sender and null event
        // args.
        Assert.Single(Answer(() => main.GetType().GetMethod("MenuHelpTest", Any).Invoke(main, new object[] { null, null }),
            d => { report = Find<TextBox>(d).Text; d.Close(); }));
        // Counts data lines: blank lines and lines starting with ; are skipped, e.g. 5 data lines
        // among comments give "Terrain: 5".
        int rows = File.ReadAllLines("DataTools/MapEditor2/Engine/terrain.txt").Count(l => l.Trim() != "" && !l.StartsWith(";"));
        Assert.Contains("Terrain: " + rows + "\r\n", report);
        Assert.Contains("Map: 32 x 32", report);
    }

    [Fact]
    public void LocalizationReload_InMapTriggerAndDialogEditors_ReadsTableAgain_RebuildsTree()
    {
        // Table text kept so the finally block can write it back.
        string table = Localization.EditorLocManager.TableFile, keep = File.ReadAllText(table);
        // Whether each editor was visible before, so only windows this test opened are hidden
        // again.
        bool triggers = Application.OpenForms.OfType<TriggerEditorF>().Any(x => x.Visible);
        bool dialogs = Application.OpenForms.OfType<DialogEditor.DialogEditorF>().Any(x => x.Visible);
        int fired = 0;
        Localization.LocManagerEvent h = () => fired++;
        MapEditor.Get.ShowTriggers();
        MapEditor.Get.ShowDialogs();
        var tf = Application.OpenForms.OfType<TriggerEditorF>().Single();
        var df = Application.OpenForms.OfType<DialogEditor.DialogEditorF>().Single();
        var tasks = ByText(tf, "#trETListTasks");
        var list = ByText(df, "#dlgDialogList");
        var tree = Find<TreeView>(main);
        var top = tree.Nodes[0];
        Localization.EditorLocManager.Get.OnAfterManagerReload += h;
        try
        {
            // Appended key-tab-text lines give new texts; the map's reload raises the event once
            // and rebuilds the tree.
            File.WriteAllText(table, keep + "menuFile\tFile reloaded\nresTerrain\tTerrain reloaded\n");
            Menu(main, "mnLocReload").PerformClick();
            Assert.Equal(1, fired);
            Assert.Equal("File reloaded", Menu(main, "mFile").Text);
            Assert.Equal("Terrain reloaded", tree.Nodes[0].Text);
            Assert.NotSame(top, tree.Nodes[0]);
            Assert.Equal(8, tree.Nodes.Count);

            File.WriteAllText(table, keep + "trETListTasks\tTasks reloaded\n");
            Get<MenuItem>(tf, "mnLocReload").PerformClick();
            // The trigger editor's reload reads the table again, which no longer has menuFile, so
            // the main menu falls back to its key.
            Assert.Equal((2, "Tasks reloaded", "#menuFile"), (fired, tasks.Text, Menu(main, "mFile").Text));

            File.WriteAllText(table, keep + "dlgDialogList\tDialogs reloaded\n");
            Get<MenuItem>(df, "mnLocReload").PerformClick();
            // Same for the dialog editor: its label changes and the trigger label falls back to
            // its key.
            Assert.Equal((3, "Dialogs reloaded", "#trETListTasks"), (fired, list.Text, tasks.Text));
        }
        finally
        {
            File.WriteAllText(table, keep);
            // Writing the file back and reloading restores the original texts for later tests.
            Localization.EditorLocManager.Get.Reload();
            Localization.EditorLocManager.Get.OnAfterManagerReload -= h;
            if (!triggers) tf.Hide();
            if (!dialogs) df.Hide();
        }
        Assert.Equal("#dlgDialogList", list.Text);
    }

    [Fact]
    public void StartupFrame_ShownWhileEditorStarts_HiddenOnceMainWindowLoaded()
    {
        Assert.True(MapEditor.Get.ShowStartupDialog);           // a fresh user config asks for it
        // The private startupF field of the MapEditor.
        var f = Get<MapEditStartupF>(MapEditor.Get, "startupF");
        Assert.NotNull(f);
        // A created handle shows it was shown; not visible means it was hidden afterwards.
        Assert.True(f.IsHandleCreated);                        // it was shown
        Assert.False(f.Visible);
        Assert.Equal("MapEditor2", Find<Label>(f).Text);
    }
}

/*
 * Starts the editor once and shares it across every test in the "Editor" collection, so the tests
 * see and change one live main window and one map document. The tests check what startup leaves on
 * screen (main window, palette, painted default map, resource tree) and how closing a modified map
 * asks to save. Modal windows are answered through Answer with Press, Pick or a closing step. A
 * watchdog timer closes modal windows that stay open, and the save test resets the modified flag
 * in finally, so later tests start from an unmodified document.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MapEditor2;
using Xunit;
using static TestUi;

// Starts the editor once, as Program.Main does (Init, the main window shown), in the folder holding DataTools/.
public sealed class EditorFixture : IDisposable
{
    internal readonly MainF Main;

    public EditorFixture()
    {
        // CodeBase gives the assembly's original location; the loop then climbs parent folders
        // until one holds 002_MapEditor2/DataTools.
        var d = new DirectoryInfo(Path.GetDirectoryName(new Uri(typeof(EditorFixture).Assembly.CodeBase).LocalPath)); // not the shadow copy
        while (!Directory.Exists(Path.Combine(d.FullName, "002_MapEditor2", "DataTools"))) d = d.Parent;
        // Init and the later relative paths, such as the terrain.txt read, resolve against this
        // working directory.
        Environment.CurrentDirectory = Path.Combine(d.FullName, "002_MapEditor2");
        MapEditor.Get.Init();
        Main = MapEditor.Get.GetMainF();
        Main.Show();
        Application.DoEvents();
        // a modal window that a failing test leaves open is closed after 30 s, so the run goes on
        var since = new System.Collections.Generic.Dictionary<Form, DateTime>();
        // Runs on a thread-pool thread each second, so it closes windows through BeginInvoke on
        // their own UI thread; since records when each modal window was first seen.
        watchdog = new System.Threading.Timer(_ =>
        {
            try
            {
                foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToArray())
                    if (!since.ContainsKey(f)) since[f] = DateTime.Now;
                    else if (DateTime.Now - since[f] > TimeSpan.FromSeconds(30)) { since.Remove(f); f.BeginInvoke((Action)f.Close); }
            }
            catch (Exception) { } // the forms list changed meanwhile: look again next second
        }, null, 1000, 1000);
    }

    readonly System.Threading.Timer watchdog;

    public void Dispose() { watchdog.Dispose(); Main.Close(); }
}

/// <summary>
/// xUnit creates one EditorFixture for all classes in this collection and disposes it after the
/// last of them.
/// </summary>
[CollectionDefinition("Editor")]
public class EditorCollection : ICollectionFixture<EditorFixture> { }

[Collection("Editor")]
public unsafe class EditorTests
{
    readonly MainF main;
    public EditorTests(EditorFixture f) => main = f.Main;

    [Fact]
    public void Start_ShowsMainAndPalette_DrawsDefaultMap_FillsResourceTree()
    {
        Assert.True(main.Visible);
        Assert.True(main.OwnedForms.OfType<PaletteF>().Single().Visible);
        Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is MapEditStartupF && f.Visible);

        // every hex of the empty default map is painted over the black background
        var view = MapView.Get.GetDrawControl();
        view.Refresh();
        var buf = (Bitmap)typeof(Draw2D.FastDrawControl).GetField("backBuffer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
        var info = &Module1.GetMapDocument()->MapInfo;
        var scale = MapEditor.Get.CurrentScaleInfo;
        int drawn = 0;
        Base.Index hex, px;
        for (hex.x = info->mapBorderWidth; hex.x < info->mapBorderWidth + info->mapSize.width; hex.x++)
            for (hex.y = info->mapBorderHeight; hex.y < info->mapBorderHeight + info->mapSize.height; hex.y++)
            {
                MapView.Get.HexToPixel(&hex, &px);
                // Samples the centre pixel of each hex inside the borders; a 32 by 32 map gives
                // 1024 non-black centres.
                if (buf.GetPixel(px.x + scale.hexSize.Width / 2, px.y + scale.hexSize.Height / 2).ToArgb() != Color.Black.ToArgb()) drawn++;
            }
        Assert.Equal(32 * 32, drawn);
        // For 32 columns, 31 column steps plus one full hex width; 32 hex heights plus half a hex.
        Assert.Equal(new Size(31 * scale.hexRowDist + scale.hexSize.Width, 32 * scale.hexSize.Height + scale.hexSize.Height / 2), buf.Size);

        // one top node a collection; the terrain node holds a leaf for each terrain.txt row
        var tree = Find<TreeView>(main);
        Assert.Equal(8, tree.Nodes.Count);
        int rows = File.ReadAllLines("DataTools/MapEditor2/Engine/terrain.txt").Count(l => l.Trim() != "" && !l.StartsWith(";"));
        // Only non-blank rows that do not start with ';' count as terrains.
        Assert.Equal(rows, Leaves(tree.Nodes[0]));
    }

    [Fact]
    public void Close_AsksOnlyWhenModified_CancelKeepsWindow_NoGoesOn_YesSaves()
    {
        var doc = Module1.GetMapDocument();
        // An unmodified document returns 1 (DialogResult.OK) without opening any window.
        Assert.Empty(Answer(() => Assert.Equal(1, MapEditor.Get.CheckSave())));
        Module1.SetModified(doc, true);
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)); // Mono's file dialog opens there
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
        try
        {
            // Closing the single prompt without an answer cancels the close, so the main window
            // stays shown.
            Assert.Single(Answer(main.Close, d => d.Close()));
            Assert.True(main.Visible);
            Assert.Single(Answer(() => Assert.Equal((int)DialogResult.No, MapEditor.Get.CheckSave()), Press("No")));
            Assert.True(Module1.HasDocumentChanges(doc));
            // Yes, then the save dialog cancelled: the close is cancelled too
            Assert.Equal(2, Answer(() => Assert.Equal((int)DialogResult.Cancel, MapEditor.Get.CheckSave()), Press("Yes"), d => d.Close()).Count);
            // Yes, then a file name in the save dialog, saves the map and clears the document's
            // changes.
            Assert.Equal(2, Answer(() => Assert.Equal((int)DialogResult.Yes, MapEditor.Get.CheckSave()), Press("Yes"), Pick(file)).Count);
            Assert.False(Module1.HasDocumentChanges(doc));
            Assert.True(File.Exists(file));
        }
        finally { Module1.SetModified(doc, false); File.Delete(file); }
    }

    /// <summary>
    /// Counts leaf nodes recursively; a node without children counts as one.
    /// </summary>
    static int Leaves(TreeNode n) => n.Nodes.Count == 0 ? 1 : n.Nodes.Cast<TreeNode>().Sum(Leaves);
}

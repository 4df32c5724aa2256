/*
 * Exercises DotNetLib controls on real forms shown by Ui.Show: a collapsible RolloutGroup whose
 * height follows its controls, a StrView whose styled text blocks and references are located by
 * drawing the view into a bitmap and searching for coloured pixels, and the click-through flag of
 * ToolStripEx. Ui.Click carries no position, so before each StrView click the real pointer is
 * moved to the point to hit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DotNetLib;
using Xunit;

public class ControlTests
{
    [Fact]
    public void RolloutGroup_CaptionClickCollapsesAndExpands_HeightFollowsControls()
    {
        var g = new RolloutGroup("Layers");
        using (var f = Ui.Show(g))
        {
            // An empty group is 35 high; the two panels add their heights, 35 + 20 + 30 = 85.
            Assert.Equal(35, g.Height);
            var a = new Panel { Height = 20 }; var b = new Panel { Height = 30 };
            g.AddControl(a);
            g.AddControl(b);
            Assert.Equal(85, g.Height);
            Assert.True(b.Top > a.Top);                 // the newest control goes below
            // Single() needs exactly one direct Panel child of g, so this also checks that the
            // added panels are not placed directly in g.
            var caption = g.Controls.OfType<Panel>().Single();
            Ui.Click(caption);
            // Collapsed, the group keeps 25 pixels, ten less than its empty expanded height, and
            // hides its controls.
            Assert.Equal(25, g.Height);
            Assert.False(b.Visible);
            Ui.Click(caption);
            Assert.Equal(85, g.Height);
            Assert.True(b.Visible);
            // Clearing goes back to the empty height and detaches the controls, so a is left with
            // no parent.
            g.ClearControls();
            Assert.Equal(35, g.Height);
            Assert.Null(a.Parent);
        }
    }

    static Bitmap Draw(Control c)
    {
        var bmp = new Bitmap(c.Width, c.Height);
        c.DrawToBitmap(bmp, new Rectangle(Point.Empty, c.Size));
        return bmp;
    }

    /// <summary>
    /// Scans column by column (x outer, y inner), so the middle element of a result is itself a
    /// matching pixel, about halfway along x.
    /// </summary>
    static List<Point> Pixels(Bitmap b, Func<Color, bool> match) =>
        (from x in Enumerable.Range(0, b.Width) from y in Enumerable.Range(0, b.Height) where match(b.GetPixel(x, y)) select new Point(x, y)).ToList();

    // Puts the real pointer on a point of the view, then clicks.
    static void ClickAt(StrView v, Point p)
    {
        // Ui.Click passes EventArgs.Empty, which holds no point, so the clicked position has to
        // come from the real pointer; DoEvents lets the move be handled and Refresh repaints
        // before the click.
        Cursor.Position = v.PointToScreen(p);
        Application.DoEvents();
        v.Refresh();
        Ui.Click(v);
    }

    [Fact]
    public void StrView_StyledBlocks_ReferenceClickGivesIdAndData()
    {
        var v = new StrView { Size = new Size(300, 80) };
        using (var f = Ui.Show(v))
        {
            var clicks = new List<string>();
            OnReferenceClick cb = (id, data) => clicks.Add(id + ":" + data);
            v.AddText("plain ");
            v.SetFontColor(Color.Red);
            v.SetFontStyle(FontStyle.Bold);
            v.AddText("warning\n");
            // The first reference of a view gets id 0; the callback receives that id with the data
            // string.
            Assert.Equal(0, v.AddHRef("open map", cb, "map1"));
            var bmp = Draw(v);
            // The thresholds pick strong red for the styled block and strong blue, the colour this
            // test expects the reference to be drawn in.
            var red = Pixels(bmp, c => c.R > 200 && c.G < 60 && c.B < 60);
            var blue = Pixels(bmp, c => c.B > 200 && c.R < 60 && c.G < 60);
            Assert.NotEmpty(red);                       // the colour applied to its one block
            Assert.True(blue.Min(p => p.Y) > red.Max(p => p.Y));   // the reference on the next line
            ClickAt(v, red[red.Count / 2]);
            Assert.Empty(clicks);                       // plain text is no reference
            ClickAt(v, blue[blue.Count / 2]);
            Assert.Equal(new[] { "0:map1" }, clicks);
        }
    }

    [Fact]
    public void StrView_ReferenceIdsCountUpAndRestartAfterClear()
    {
        var v = new StrView();
        // AddHRef is called without data here; ids count from 0 for each view.
        Assert.Equal(0, v.AddHRef("a", null));
        Assert.Equal(1, v.AddHRef("b", null));
        v.ClearData();
        Assert.Equal(0, v.AddHRef("c", null));
    }

    [Fact]
    public void ToolStripEx_ClickThroughOnByDefault_AndSettable()
    {
        var ts = new ToolStripEx();
        using (var f = Ui.Show(ts))
        {
            Assert.True(ts.ClickThrough);
            ts.ClickThrough = false;
            Assert.False(ts.ClickThrough);
        }
    }
}

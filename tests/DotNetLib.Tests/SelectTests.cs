using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DotNetLib;
using Xunit;

public class SelectTests : TempDirTest
{
    static List<string> Events(FileSelect s) { var l = new List<string>(); s.FileNameChanged += (o, e) => l.Add(e.FileName); return l; }
    static List<string> Events(FolderSelect s) { var l = new List<string>(); s.PathChanged += (o, e) => l.Add(e.Path); return l; }

    [Fact]
    public void FileSelect_BrowseOpen_KeepsAbsolutePath_FiresOnlyOnChange()
    {
        var a = Path.Combine(dir, "a.txt"); File.WriteAllText(a, "");
        var fs = new FileSelect { DialogTitle = "Map" };
        using (var f = Ui.Show(fs))
        {
            var ev = Events(fs);
            var bt = Ui.Find<Button>(fs);
            fs.AbsoluteFileName = dir + "/";          // a folder only: the dialog opens in it
            ev.Clear();
            for (int i = 0; i < 2; i++)                 // the same file again: no event
                Assert.Equal(new[] { "Map|Open" }, Ui.Answer(bt.PerformClick, Ui.Pick(a)));
            fs.AbsoluteFileName = a;
            Assert.Equal(a, Ui.Find<TextBox>(fs).Text);
            Assert.Equal(new[] { a }, ev);
        }
    }

    [Fact]
    public void FileSelect_BrowseSave_Relative_KeepsPathUnderRoot_RejectsOutside()
    {
        var fs = new FileSelect { FileSelectMode = FileSelectMode.FileSelectSave, FilePathMode = FilePathMode.UseRelativePath, RelativeBaseFolder = dir };
        using (var f = Ui.Show(fs))
        {
            var ev = Events(fs);
            var bt = Ui.Find<Button>(fs);
            Assert.Equal(new[] { "Select file|Save" }, Ui.Answer(bt.PerformClick, Ui.Pick(Path.Combine(dir, "sub", "new.txt"))));
            Assert.Equal(Path.Combine("sub", "new.txt"), fs.RelativeFileName);
            Assert.Equal(fs.RelativeFileName, Ui.Find<TextBox>(fs).Text);
            // Outside the root: a message, the dialog again, and cancel keeps the old value.
            var seen = Ui.Answer(bt.PerformClick, Ui.Pick(Path.Combine(Path.GetTempPath(), "x.txt")), Ui.Cancel, Ui.Cancel);
            Assert.Equal(new[] { "Select file|Save", "Select file|OK", "Select file|Save" }, seen);
            Assert.Single(ev);
        }
    }

    [Fact]
    public void FileSelect_PathRules()
    {
        var fs = new FileSelect { RelativeBaseFolder = dir };
        var ev = Events(fs);
        fs.AbsoluteFileName = "";                      // already empty: no event
        fs.RelativeFileName = "sub/b.txt";              // combined with the root, stored absolute
        Assert.Equal(Path.Combine(dir, "sub", "b.txt"), fs.AbsoluteFileName);
        fs.AbsoluteFileName = Path.Combine(Path.GetTempPath(), "c.txt");
        Assert.Equal("", fs.RelativeFileName);          // outside the root
        fs.RelativeFileName = "bad\0name";              // invalid: selection cleared
        Assert.Equal("", fs.AbsoluteFileName);
        Assert.Equal(3, ev.Count);
        fs.RelativeBaseFolder = dir + "/";              // a trailing separator: the cut still starts after the root
        fs.AbsoluteFileName = Path.Combine(dir, "sub", "beta.txt");
        Assert.Equal(Path.Combine("sub", "beta.txt"), fs.RelativeFileName);
        fs.FileNameOnly = true;                         // name only: a cleared name shows empty
        fs.AbsoluteFileName = "";
        fs.RelativeBaseFolder = Path.Combine(dir, "sub");
        fs.FilePathMode = FilePathMode.UseRelativePath; // and so does a file outside the root,
        Directory.CreateDirectory(dir + "/sub-old");    // such as one in a sibling whose name begins with the root's
        fs.AbsoluteFileName = Path.Combine(dir, "sub-old", "a.txt");
        Assert.Equal("", fs.RelativeFileName);
    }

    [Fact]
    public void FolderSelect_Browse_KeepsAbsolutePath_FiresOnlyOnChange()
    {
        var fs = new FolderSelect { DialogDescription = "Pick data", AbsolutePath = dir };
        using (var f = Ui.Show(fs))
        {
            var ev = Events(fs);
            var bt = Ui.Find<Button>(fs);
            string label = null;
            Ui.Answer(bt.PerformClick, d => { label = Ui.Find<Label>(d).Text; Ui.PickFolder("sub")(d); });
            Assert.Equal("Pick data", label);
            Assert.Equal(Path.Combine(dir, "sub"), fs.AbsolutePath);
            Ui.Answer(bt.PerformClick, d => ((Button)d.AcceptButton).PerformClick());
            Assert.Equal(new[] { fs.AbsolutePath }, ev);
            Assert.Equal(fs.AbsolutePath, Ui.Find<TextBox>(fs).Text);
            fs.AbsolutePath = "";                       // none chosen yet: OK on the dialog keeps it so
            Ui.Answer(bt.PerformClick, d => ((Button)d.AcceptButton).PerformClick());
            Assert.Equal("", fs.AbsolutePath);
        }
    }

    [Fact]
    public void FolderSelect_Relative_OpensAtRoot_RejectsOutside()
    {
        var fs = new FolderSelect { FolderPathMode = FolderPathMode.UseRelativePath, RelativeBaseFolder = dir + "/", AbsolutePath = "/" };
        // The root is kept without its trailing separator; a path outside it opens the dialog at the root.
        using (var f = Ui.Show(fs))
        {
            var bt = Ui.Find<Button>(fs);
            Ui.Answer(bt.PerformClick, Ui.PickFolder("sub"));
            Assert.Equal("sub", fs.RelativePath);
            Assert.Equal("sub", Ui.Find<TextBox>(fs).Text);
            fs.AbsolutePath = dir;                      // the root itself: ""
            Assert.Equal("", Ui.Find<TextBox>(fs).Text);
            // Outside the root: a message, the dialog again, and cancel keeps the old value.
            var seen = Ui.Answer(bt.PerformClick, Ui.PickFolder(".."), Ui.Cancel, Ui.Cancel);
            Assert.Equal(3, seen.Count);
            Assert.StartsWith("Error|", seen[1]);
            Assert.Equal(dir, fs.AbsolutePath);
            fs.RelativeBaseFolder = Path.Combine(dir, "sub");
            fs.AbsolutePath = Path.Combine(dir, "sub-old"); // a sibling whose name begins with the root's: outside
            Assert.Equal("", fs.RelativePath);
        }
    }
}

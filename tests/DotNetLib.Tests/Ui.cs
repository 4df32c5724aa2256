using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

// One display, one pointer, one list of open forms: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Real forms on the display, and answers to the modal windows a control opens.
static class Ui
{
    public static Form Show(params Control[] controls)
    {
        var f = new Form();
        f.Controls.AddRange(controls);
        f.Show();
        Application.DoEvents();
        return f;
    }

    // Raises a mouse click on a control that has no public way to be clicked.
    public static void Click(Control c) =>
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });

    public static T Find<T>(Control c) where T : Control =>
        c.Controls.OfType<T>().FirstOrDefault() ?? c.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(x => x != null);

    // Runs act; each modal window it opens gets the next step, in order. Returns the windows'
    // titles, each with the text of its accept button; an unexpected window is closed.
    public static List<string> Answer(Action act, params Action<Form>[] steps)
    {
        var seen = new List<string>();
        Form last = null; int stuck = 0;
        var t = new Timer { Interval = 50 };
        t.Tick += (s, e) =>
        {
            var d = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            if (d == null) return;
            if (d == last)
            {
                // A window still open after 3 s did not take its answer: close it, report it.
                if (++stuck == 60) { seen.Add("stuck"); d.Close(); }
                return;
            }
            last = d; stuck = 0;
            seen.Add(d.Text + "|" + d.AcceptButton?.ToString().Split(':').Last().Trim());
            // Posted, so a window the step opens gets its answer from a later tick.
            var step = seen.Count <= steps.Length ? steps[seen.Count - 1] : Cancel;
            d.BeginInvoke((Action)(() => step(d)));
        };
        t.Start();
        try { act(); } finally { t.Dispose(); }
        return seen;
    }

    public static void Cancel(Form d) => d.Close();

    // Types a path into a file dialog and accepts it.
    public static Action<Form> Pick(string path) => d =>
    {
        d.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
        ((Button)d.AcceptButton).PerformClick();
    };

    // In a folder dialog, selects the child folder name of the current one ("..": its parent) and accepts.
    public static Action<Form> PickFolder(string name) => d =>
    {
        var tree = Find<TreeView>(d);
        var n = tree.SelectedNode;
        n.Expand();
        tree.SelectedNode = name == ".." ? n.Parent : n.Nodes.Cast<TreeNode>().First(c => c.Text == name);
        ((Button)d.AcceptButton).PerformClick();
    };
}

// A fresh folder with a subfolder "sub" for each test, under the home folder: Mono's folder
// dialog finds a preset path only there.
public abstract class TempDirTest : IDisposable
{
    protected readonly string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "dnl" + Guid.NewGuid().ToString("N").Substring(0, 8));
    protected TempDirTest() => Directory.CreateDirectory(Path.Combine(dir, "sub"));
    public void Dispose() => Directory.Delete(dir, true);
}

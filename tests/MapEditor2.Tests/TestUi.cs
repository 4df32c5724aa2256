using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Logic.Extention;
using MapEditor2;

// Helpers the editor tests share (`using static TestUi;`): modal-window answering, buttons, controls, fields, the map.
public static unsafe class TestUi
{
    public const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    public static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, Any).GetValue(o);

    // calls a control's protected On<event> method, as the control does for the user's action
    public static void Raise(Control c, string method, EventArgs e) => typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
    public static void Click(Control c) => Raise(c, "OnClick", EventArgs.Empty);
    public static void Press(ToolBar tb, ToolBarButton b) =>
        typeof(ToolBar).GetMethod("OnButtonClick", Any).Invoke(tb, new object[] { new ToolBarButtonClickEventArgs(b) });

    public static T Find<T>(Control c) where T : Control =>
        c.Controls.OfType<T>().FirstOrDefault() ?? c.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(x => x != null);

    public static string S(std.NativeString* s) => new string(Module1.GetCString(s));
    public static Base.Index H(int x, int y) { Base.Index h; h.x = x; h.y = y; return h; }
    public static MapDocument* Doc => Module1.GetMapDocument();

    // the editor's recent files, newest first
    public static List<string> Recent()
    {
        var mru = MapEditor.Get.AppMRUList;
        return Enumerable.Range(0, mru->Count).Select(i => (*mru)[i]).ToList();
    }

    // runs body, then gives back the recent list as it was (its files and its length)
    public static void KeepRecent(Action body)
    {
        var mru = MapEditor.Get.AppMRUList;
        int max = mru->maxCount;
        var files = Recent();
        try { body(); }
        finally
        {
            mru->maxCount = max;
            while (mru->Count > 0) mru->RemoveAt(0);
            for (int i = files.Count - 1; i >= 0; i--) mru->Add(files[i]);
        }
    }

    // a unit of that type from the palette's resources, placed on the hex
    public static GameUnitInfo* PlaceUnit(string type, int x, int y)
    {
        var units = MapEditor.Get.GetUnitsResources();
        var h = H(x, y);
        for (int i = 0; ; i++)
            if (S(&units->View(i)->Name) == type)
                return Module1.PlaceUnit(Doc, &h, units->View(i), 0, 0);
    }

    // Runs act; each modal window it opens gets the next step (an unexpected one is closed). Returns their titles.
    public static List<string> Answer(Action act, params Action<Form>[] steps)
    {
        var seen = new List<string>();
        Form last = null;
        var t = new Timer { Interval = 50 };
        t.Tick += (s, e) =>
        {
            var d = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            if (d == null || d == last) return;
            last = d;
            seen.Add(d.Text);
            if (seen.Count <= steps.Length) steps[seen.Count - 1](d); else d.Close();
        };
        t.Start();
        try { act(); } finally { t.Dispose(); }
        return seen;
    }

    // What a step that throws does: goes on to the message loop; closes its window; closes the windows, the later ones
    // get no step, and Answer throws it when act is done.
    public enum OnError { Throw, Close, Fail }

    // Runs act; each modal window it opens gets the next step, posted (a window a step opens gets a later tick); a window
    // with no step is closed. Returns the windows' classes. once: a window is answered only when it first shows (else again
    // when it is on top once more after another).
    public static List<string> AnswerPosted(Action act, bool once, OnError onError, Action<Form>[] steps)
    {
        var seen = new List<string>();
        var done = new HashSet<Form>();
        Form last = null;
        Exception failed = null;
        var t = new Timer { Interval = 50 };
        t.Tick += (s, e) =>
        {
            var d = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            if (d == null || (once ? !done.Add(d) : d == last)) return;
            last = d;
            seen.Add(d.GetType().Name);
            var step = seen.Count <= steps.Length && failed == null ? steps[seen.Count - 1] : (f => f.Close());
            d.BeginInvoke((Action)(() =>
            {
                if (onError == OnError.Throw) { step(d); return; }
                try { step(d); }
                catch (Exception) when (onError == OnError.Close) { d.Close(); }
                catch (Exception x) { failed = failed ?? x; foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.Close(); }
            }));
        };
        t.Start();
        try { act(); } finally { t.Dispose(); }
        if (failed != null) throw new Exception("in a window", failed);
        return seen;
    }

    public static void Accept(Form f) => ((Button)f.AcceptButton).PerformClick();
    public static Action<Form> Press(string text) => d => d.Controls.OfType<Button>().First(b => b.Text.Contains(text)).PerformClick();
    // types the path into the file dialog; accepted later, so a window it opens gets the next step
    public static Action<Form> Pick(string path) => d =>
    {
        d.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
        d.BeginInvoke((Action)(() => ((Button)d.AcceptButton).PerformClick()));
    };
}

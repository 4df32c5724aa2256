/*
 * Tests UndoStack with a command that sets a text box's text, watching that text box and two tool
 * strip buttons which the stack's OnUndoChanged and OnRedoChanged reports update. State() folds
 * all three into one string, text|undo label|redo label with "-" for a disabled button, so each
 * assertion checks the whole outcome of an operation. Cases cover undo and redo order, the loss of
 * redo entries on a new add, the maximum stack size, null input, and commands whose executed flag
 * disagrees with the operation asked, which show a message box answered through Ui.Answer.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DotNetLib;
using Xunit;

public class UndoStackTests
{
    // Sets the text of a text box; undo puts the old text back.
    class SetText : IEditorCommand
    {
        readonly TextBox box; readonly string text; string old;
        /// <summary>
        /// executed is handed to the base class so a command can be added as already run; SetText
        /// itself changes nothing then, so the box keeps its text.
        /// </summary>
        public SetText(TextBox box, string text, bool executed = false) : base(executed) { this.box = box; this.text = text; }
        public override string TextDescription => "set " + text;
        /// <summary>
        /// The old text is read before the new one is set; undo restores exactly this saved value,
        /// "" for the first command on an empty box.
        /// </summary>
        protected override void OnExecute() { old = box.Text; box.Text = text; }
        protected override void OnUnexecute() => box.Text = old;
    }

    // The stack's reports as the undo and redo buttons of a tool strip show them.
    static UndoStack Stack(int max, ToolStripButton undo, ToolStripButton redo)
    {
        var s = new UndoStack(max);
        // Each report passes the description of the command next in line and whether the action is
        // available.
        s.OnUndoChanged += (text, on) => { undo.Text = "Undo " + text; undo.Enabled = on; };
        s.OnRedoChanged += (text, on) => { redo.Text = "Redo " + text; redo.Enabled = on; };
        return s;
    }

    static string State(TextBox box, ToolStripButton u, ToolStripButton r) =>
        box.Text + "|" + (u.Enabled ? u.Text : "-") + "|" + (r.Enabled ? r.Text : "-");

    [Fact]
    public void UndoRedo_DrivesTextBoxAndButtons_NewAddDropsRedo()
    {
        var box = new TextBox { Dock = DockStyle.Bottom };
        var u = new ToolStripButton(); var r = new ToolStripButton();
        var ts = new ToolStripEx(); ts.Items.AddRange(new ToolStripItem[] { u, r });
        using (var f = Ui.Show(ts, box))
        {
            var s = Stack(10, u, r);
            s.AddAndExecute(new SetText(box, "a"));
            s.AddAndExecute(new SetText(box, "b"));
            Assert.Equal("b|Undo set b|-", State(box, u, r));
            s.Undo();
            Assert.Equal("a|Undo set a|Redo set b", State(box, u, r));
            s.Redo();
            Assert.Equal("b|Undo set b|-", State(box, u, r));
            s.Undo(); s.Undo();
            // Both commands undone: the box is back to "" and only the earliest command, "set a",
            // is left to redo.
            Assert.Equal("|-|Redo set a", State(box, u, r));
            s.Undo();                                   // nothing left: no change
            s.AddAndExecute(new SetText(box, "c"));     // drops both redo entries
            Assert.Equal("c|Undo set c|-", State(box, u, r));
            // With the redo entries dropped, this Redo changes nothing; the Undo after it takes
            // back "c".
            s.Redo();
            s.Undo();
            Assert.Equal("|-|Redo set c", State(box, u, r));
        }
    }

    [Fact]
    public void Add_KeepsAtMostMaxCommands_IgnoresNull()
    {
        var box = new TextBox(); var u = new ToolStripButton(); var r = new ToolStripButton();
        var s = Stack(2, u, r);
        // With a maximum of 2, adding "c" pushes out "a"; the box reads "c" since every command
        // ran.
        foreach (var t in new[] { "a", "b", "c" }) s.AddAndExecute(new SetText(box, t));
        s.Add(null);
        // Undo of c gives "b", undo of b gives "a", and the third finds no command left, so "a"
        // stays and only "set b" can be redone.
        s.Undo(); s.Undo(); s.Undo();
        Assert.Equal("a|-|Redo set b", State(box, u, r));
    }

    [Fact]
    public void UndoOfUnexecuted_RedoOfExecuted_ShowMessageAndChangeNothing()
    {
        var box = new TextBox(); var u = new ToolStripButton(); var r = new ToolStripButton();
        var s = Stack(10, u, r);
        var a = new SetText(box, "a", true);            // ran before it was added
        var b = new SetText(box, "b");
        s.Add(a); s.Add(b);                             // b is added but never run
        // b never ran, so undoing it shows a window titled UndoStack with an OK button and leaves
        // the text and both buttons as they were.
        Assert.Equal(new[] { "UndoStack|OK" }, Ui.Answer(s.Undo, Ui.Cancel));
        Assert.Equal("|Undo set b|-", State(box, u, r));
        // This undo works; b's saved old text is "", since a never changed the box.
        b.Execute(); s.Undo();                          // now b undoes; a redo entry exists
        b.Execute();                                    // ... but is run behind the stack's back
        // b has already run, so Redo refuses it the same way; the box keeps "b" from the direct
        // Execute.
        Assert.Equal(new[] { "UndoStack|OK" }, Ui.Answer(s.Redo, Ui.Cancel));
        Assert.Equal("b|Undo set a|Redo set b", State(box, u, r));
    }
}

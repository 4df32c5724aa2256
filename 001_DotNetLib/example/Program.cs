/*
 * Builds one window showing the DotNetLib controls: a tool strip, a rollout group holding file and
 * folder pickers and a list box, and a text view with a link. Adding a line goes through an
 * UndoStack as an AddLine command. The stack's change events keep the Undo and Redo buttons' text
 * and enabled state current.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DotNetLib;

// The DotNetLib controls on one form; "Add line" goes through an UndoStack.
static class Program
{
    // Appends a line to a list box; undo takes it off again.
    class AddLine : IEditorCommand
    {
        readonly ListBox list; readonly string line;
        public AddLine(ListBox list, string line) { this.list = list; this.line = line; }
        public override string TextDescription => line;
        protected override void OnExecute() => list.Items.Add(line);
        /// <summary>
        /// Remove takes the first equal item, and the numbered texts from Main are all distinct, so
        /// undo takes off the line this command added.
        /// </summary>
        protected override void OnUnexecute() => list.Items.Remove(line);
    }

    [STAThread]
    static void Main()
    {
        var add = new ToolStripButton("Add line");
        // Both stay disabled until the stack's change events turn them on.
        var undo = new ToolStripButton("Undo") { Enabled = false };
        var redo = new ToolStripButton("Redo") { Enabled = false };
        var tools = new ToolStripEx();
        tools.Items.AddRange(new ToolStripItem[] { add, undo, redo });

        var file = new FileSelect();
        var folder = new FolderSelect();
        var lines = new ListBox { Height = 80 };
        var group = new RolloutGroup("Files and lines") { Dock = DockStyle.Top };
        group.AddControl(file);
        group.AddControl(folder);
        group.AddControl(lines);

        var view = new StrView { Dock = DockStyle.Fill };
        view.AddText("Pick a file or a folder, or ");
        // The handler ignores its id and data and clicks the Add button, so the link takes the
        // same undoable path as the button.
        view.AddHRef("add a line", (id, data) => add.PerformClick());
        view.AddText(".\n");
        file.FileNameChanged += (s, e) => { view.AddText("File: " + e.FileName + "\n"); view.Invalidate(); };
        folder.PathChanged += (s, e) => { view.AddText("Folder: " + e.Path + "\n"); view.Invalidate(); };

        var stack = new UndoStack(10);
        stack.OnUndoChanged += (text, on) => { undo.Text = "Undo " + text; undo.Enabled = on; };
        stack.OnRedoChanged += (text, on) => { redo.Text = "Redo " + text; redo.Enabled = on; };
        int n = 0;
        add.Click += (s, e) => stack.AddAndExecute(new AddLine(lines, "line " + ++n));
        undo.Click += (s, e) => stack.Undo();
        redo.Click += (s, e) => stack.Redo();

        var form = new Form { Text = "DotNetLib example", Size = new Size(420, 360) };
        // Docking is laid out from the end of the collection, so the Fill view, placed first, gets
        // the space the other two leave.
        form.Controls.AddRange(new Control[] { view, group, tools });
        Application.Run(form);
    }
}

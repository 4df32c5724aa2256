/*
 * Drives the map editor's dialog editor through its real form, buttons and modal windows, and
 * checks both the form's lists and the native dialog data. Load writes a dialog straight into the
 * map document and makes the editor reload it; edits then go to the editor's own list (Edited) and
 * reach the document (Doc) only on save. Each test records the document's dialog count first and
 * calls Restore in finally, which cuts the document back to that count, reloads the editor and
 * hides its forms, so tests sharing the Editor collection start from the same state. Modal windows
 * are answered with the Name and Key steps through AnswerPosted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DialogEditor;
using DotNetLib;
using GameDialogs;
using MapEditor2;
using Xunit;
using static TestUi;

// Dialog editor (Module > Dialog editor, F7): dialogs, actors (slots), cues (messages), rename,
// clipboard, save / close / switch, the dialog names the trigger editor offers.
[Collection("Editor")]
public unsafe class DialogEditorTests
{
    readonly MainF main;
    /// <summary>
    /// The fixture shared by the Editor collection supplies the main form.
    /// </summary>
    public DialogEditorTests(EditorFixture f) => main = f.Main;

    static DialogsList* Doc => &Module1.GetMapDocument()->dialogs;
    /// <summary>
    /// Edited is the dialog editor's working list; it can differ from Doc until a save.
    /// </summary>
    static DialogsList* Edited => MapEditor.Get.DialogEditorSys.Dialogs;

    DialogEditorF Open()
    {
        // Searches every submenu of the main menu for the item with the F7 shortcut; First throws
        // if there is none.
        main.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>()).First(m => m.Shortcut == Shortcut.F7).PerformClick();
        Application.DoEvents();
        // Single throws unless exactly one dialog editor form is visible.
        return Application.OpenForms.OfType<DialogEditorF>().Single(f => f.Visible);
    }

    // A dialog in the document with slots "<s>" (unit "<s>U"); the editor reloads it as a map load does.
    static void Load(string name, string[] slots, params int[] cueSlots)
    {
        // The name is a native string only for Add and is freed right after it.
        var n = Module1.NewNativeString(name);
        Dialog* d = Doc->Add(n);
        TriggerEditor.TriggerEditorSystem.FreeString(n);
        foreach (var s in slots)
        {
            // Each slot gets its name as given and a unit name with "U" appended, e.g. "Hero" and
            // "HeroU".
            var sl = d->AddSlot();
            Module1.AssignString(&sl->name, s);
            Module1.AssignString(&sl->unitName, s + "U");
        }
        for (int i = 0; i < cueSlots.Length; i++)
        {
            var m = d->AddMessage();
            // cueSlots gives each cue's slot index in order; the cue texts are "cue" plus the
            // cue's position: cue0, cue1, and so on.
            m->slot = cueSlots[i];
            Module1.AssignString(&m->text, "cue" + i);
        }
        MapEditor.Get.DialogEditorSys.OnLoadDocument(Doc);
    }

    /// <summary>
    /// Removes dialogs from the end down to count, so the dialogs that were there before the test
    /// keep their places.
    /// </summary>
    static void Restore(int count)
    {
        while (Doc->count > count) Doc->RemoveAt(Doc->count - 1);
        MapEditor.Get.DialogEditorSys.OnLoadDocument(Doc);
        foreach (var f in Application.OpenForms.OfType<DialogEditorF>().ToList()) f.Hide();
    }

    static ListView Dialogs(DialogEditorF f) => Get<ListView>(f, "lstDialogs");
    /// <summary>
    /// List finds the ListView inside the named ListViewControl; Btn finds a button by name
    /// anywhere inside it.
    /// </summary>
    static ListView List(DialogEditorF f, string name) => Get<ListViewControl>(f, name).Controls.OfType<ListView>().Single();
    static Button Btn(DialogEditorF f, string list, string button) => (Button)Get<ListViewControl>(f, list).Controls.Find(button, true).Single();
    /// <summary>
    /// Single throws unless exactly one dialog in the list has that name.
    /// </summary>
    static void Select(DialogEditorF f, string name) => Dialogs(f).Items.Cast<ListViewItem>().Single(i => i.Text == name).Selected = true;
    /// <summary>
    /// Pointer arithmetic into Edited-&gt;dialogs, valid only while the list shows the dialogs in
    /// the same order as Edited.
    /// </summary>
    static Dialog* Selected(DialogEditorF f) => Edited->dialogs + Dialogs(f).SelectedIndices[0];

    static Action<Form> Name(string value) => d =>
    {
        // Fills tbValue and accepts, as the name prompts opened by the actor buttons expect.
        d.Controls.Find("tbValue", true).Single().Text = value;
        Accept(d);
    };
    /// <summary>
    /// Selects the key in lbKeys, the list of localization keys the cue prompt offers, then
    /// accepts.
    /// </summary>
    static Action<Form> Key(string key) => d =>
    {
        ((ListBox)d.Controls.Find("lbKeys", true).Single()).SelectedItem = key;
        Accept(d);
    };

    static List<string> Answer(Action act, params Action<Form>[] steps) => AnswerPosted(act, false, OnError.Throw, steps);

    [Fact]
    public void MenuF7_ShowsTheMapsDialogs_SelectedOneShowsNameActorsAndCuesWithTheActorsIcon()
    {
        int n = Doc->count;
        try
        {
            // Two actors and three cues, spoken by actors 1, 0 and 1.
            Load("Talk9", new[] { "Hero", "Foe" }, 1, 0, 1);
            var f = Open();
            Assert.Contains("Talk9", Dialogs(f).Items.Cast<ListViewItem>().Select(i => i.Text));
            Select(f, "Talk9");
            Assert.Equal("Talk9", f.edDialogName.Text);
            Assert.True(f.grpAllProperties.Enabled);
            // Actors are listed as "name (unit)".
            Assert.Equal(new[] { "Hero (HeroU)", "Foe (FoeU)" }, List(f, "lstSlots").Items.Cast<ListViewItem>().Select(i => i.Text));
            var cues = List(f, "lstMessages").Items.Cast<ListViewItem>().ToList();
            // Each cue's icon index equals its actor's slot index, and its text begins with that
            // actor's label: cue0 belongs to slot 1, Foe.
            Assert.Equal(new[] { 1, 0, 1 }, cues.Select(i => i.ImageIndex));
            Assert.Equal("Foe (FoeU): cue0", cues[0].Text);
        }
        finally { Restore(n); }
    }

    [Fact]
    public void Dialogs_AddRemove_RenameRefusesAUsedName_AndRaisesDoGameDialogNameChanged()
    {
        int n = Doc->count;
        var renames = new List<string>();
        NameChangedEvent h = (from, to) => renames.Add(S(from) + ">" + S(to));
        MapEditor.Get.OnGameDialogNameChanged += h;
        try
        {
            var f = Open();
            // Two Add clicks give two new dialogs whose generated names differ.
            f.btTaskAdd.PerformClick();
            f.btTaskAdd.PerformClick();
            Assert.Equal(n + 2, Edited->count);
            string first = S(&Edited->dialogs[n].nameID), second = S(&Edited->dialogs[n + 1].nameID);
            Assert.NotEqual(first, second);
            Assert.Equal(second, f.edDialogName.Text);          // the new dialog is selected

            // a used name shows red; Enter (KeyPress) and Apply refuse it
            f.edDialogName.Text = first;
            Assert.Equal(Color.Red.ToArgb(), f.edDialogName.ForeColor.ToArgb());
            // Reflection raises KeyPress with Enter, as typing Enter would, since the text box
            // offers no public way to do so.
            typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f.edDialogName, new object[] { new KeyPressEventArgs('\r') });
            f.btApplyTaskName.PerformClick();
            Assert.Equal(second, S(&Edited->dialogs[n + 1].nameID));
            // Neither refusal raised DoGameDialogNameChanged.
            Assert.Empty(renames);

            f.edDialogName.Text = "Renamed9";
            Assert.Equal(Color.Black.ToArgb(), f.edDialogName.ForeColor.ToArgb());
            f.btApplyTaskName.PerformClick();
            Assert.Equal("Renamed9", S(&Edited->dialogs[n + 1].nameID));
            Assert.Equal("Renamed9", Dialogs(f).Items[n + 1].Text);
            // The event carries the old and the new name, here second>Renamed9.
            Assert.Equal(new[] { second + ">Renamed9" }, renames);

            f.btTaskRemove.PerformClick();
            Assert.Equal(n + 1, Edited->count);
            // After a removal the dialog before the removed one is selected.
            Assert.Equal(first, f.edDialogName.Text);           // the one before is selected
            f.btTaskRemove.PerformClick();
            Assert.Equal(n, Edited->count);
            Assert.Equal(n, Dialogs(f).Items.Count);
        }
        finally { MapEditor.Get.OnGameDialogNameChanged -= h; Restore(n); }
    }

    [Fact]
    public void Actors_AddUpToThree_Edit_Remove_CueIconsFollow()
    {
        int n = Doc->count;
        try
        {
            Load("Actors9", new[] { "A" }, 0);
            var f = Open();
            Select(f, "Actors9");
            var add = Btn(f, "lstSlots", "btPropAdd");
            // Each Add asks twice in NameEditF, first for the actor name, then for its unit name.
            Assert.Equal(new[] { "NameEditF", "NameEditF" }, Answer(add.PerformClick, Name("Hero"), Name("Knight")));
            Answer(add.PerformClick, Name("Foe"), Name("Orc"));
            Assert.Equal(3, Selected(f)->SlotCount);
            Assert.Equal("Knight", S(&Selected(f)->Slot(1)->unitName));
            // After three actors Add is disabled, so a click opens no window and Answer sees none.
            Assert.False(add.Enabled);                          // at most three actors
            Assert.Empty(Answer(add.PerformClick));

            // a cue of the last actor, then the first actor edited and removed
            Selected(f)->AddMessage()->slot = 2;
            var slots = List(f, "lstSlots");
            slots.Items[0].Selected = true;
            Answer(Btn(f, "lstSlots", "btPropEdit").PerformClick, Name("B"), Name("BU"));
            Assert.Equal("B (BU)", slots.Items[0].Text);
            // A textless cue for the third actor was written straight into the native data and
            // shows as "Foe (Orc): "; editing actor 0 relabels cue0 as well.
            Assert.Equal(new[] { "B (BU): cue0", "Foe (Orc): " }, List(f, "lstMessages").Items.Cast<ListViewItem>().Select(i => i.Text));

            slots.Items[0].Selected = true;
            Btn(f, "lstSlots", "btPropRemove").PerformClick();
            Assert.Equal(new[] { "Hero (Knight)", "Foe (Orc)" }, slots.Items.Cast<ListViewItem>().Select(i => i.Text));
            // With the first actor gone, the cue of the third actor follows it down to slot 1 and
            // its icon.
            Assert.Equal(new[] { 0, 1 }, List(f, "lstMessages").Items.Cast<ListViewItem>().Select(i => i.ImageIndex));
            Assert.True(add.Enabled);
        }
        finally { Restore(n); }
    }

    [Fact]
    public void Cues_AddBySelectedActorWithAPickedKey_Edit_MoveUpDown_Remove()
    {
        int n = Doc->count;
        // Reflection reaches the localization manager's field named table so the key picker can
        // offer two test keys; both are removed in finally.
        var table = Get<Dictionary<string, string>>(Localization.EditorLocManager.Get, "table");
        table["cue9a"] = "Hello"; table["cue9b"] = "Bye";
        try
        {
            Load("Cues9", new[] { "A", "B" });
            var f = Open();
            Select(f, "Cues9");
            var slots = List(f, "lstSlots");
            var cues = List(f, "lstMessages");
            // Lists every cue of the selected dialog as its slot index followed by its text, e.g.
            // "1cue9a,0cue9b".
            Func<string> order = () => string.Join(",", Enumerable.Range(0, Selected(f)->MessageCount).Select(i => Selected(f)->Message(i)->slot + S(&Selected(f)->Message(i)->text)));

            slots.Items[1].Selected = true;
            // The new cue takes the selected actor, here slot 1, and the key picked in
            // LocKeySelectF as its text.
            Assert.Equal(new[] { "LocKeySelectF" }, Answer(Btn(f, "lstMessages", "btPropAdd").PerformClick, Key("cue9a")));
            slots.Items[0].Selected = true;
            Answer(Btn(f, "lstMessages", "btPropAdd").PerformClick, Key("cue9b"));
            // Closing the picker cancels.
            Answer(Btn(f, "lstMessages", "btPropAdd").PerformClick, d => d.Close());   // cancelled: nothing added
            Assert.Equal("1cue9a,0cue9b", order());
            Assert.Equal(new[] { 1, 0 }, cues.Items.Cast<ListViewItem>().Select(i => i.ImageIndex));
            Assert.Equal(1, cues.SelectedIndices[0]);          // the new cue is selected

            // Moving up swaps the selected cue with the one above it, and the selection moves with
            // it.
            Btn(f, "lstMessages", "btItemUp").PerformClick();
            Assert.Equal("0cue9b,1cue9a", order());
            Assert.Equal(0, cues.SelectedIndices[0]);
            Btn(f, "lstMessages", "btItemDown").PerformClick();
            Assert.Equal("1cue9a,0cue9b", order());

            cues.Items[0].Selected = true;
            // Editing sets the picked key and also the actor selected earlier (slot 0), so the
            // first cue becomes 0cue9b.
            Answer(Btn(f, "lstMessages", "btPropEdit").PerformClick, Key("cue9b"));
            Assert.Equal("0cue9b,0cue9b", order());
            // The selected cue is removed.
            Btn(f, "lstMessages", "btPropRemove").PerformClick();
            Assert.Equal("0cue9b", order());
            Assert.Single(cues.Items);
        }
        finally { table.Remove("cue9a"); table.Remove("cue9b"); Restore(n); }
    }

    [Fact]
    public void CutCopyPaste_ADialogThroughTheClipboard_UsedNameGetsANumber()
    {
        int n = Doc->count;
        try
        {
            Load("Clip9", new[] { "A" }, 0);
            var f = Open();
            Select(f, "Clip9");
            // Copy enables Paste.
            f.btTaskCopy.PerformClick();
            Assert.True(f.btTaskPaste.Enabled);
            f.btTaskPaste.PerformClick();
            Assert.Equal(n + 2, Edited->count);
            // Pasting under a used name appends 1, so Clip9 becomes Clip91; the copy keeps its
            // actor and its cue.
            Assert.Equal("Clip91", f.edDialogName.Text);
            Assert.Equal(1, Selected(f)->SlotCount);
            Assert.Equal(1, Selected(f)->MessageCount);

            Select(f, "Clip9");
            // Cut removes Clip9; pasting it back finds the name free, keeps it and adds the dialog
            // after Clip91.
            f.btTaskCut.PerformClick();
            Assert.Equal(new[] { "Clip91" }, Dialogs(f).Items.Cast<ListViewItem>().Skip(n).Select(i => i.Text));
            f.btTaskPaste.PerformClick();
            Assert.Equal(new[] { "Clip91", "Clip9" }, Dialogs(f).Items.Cast<ListViewItem>().Skip(n).Select(i => i.Text));
            Assert.Equal("A (AU)", List(f, "lstSlots").Items[0].Text);

            // Clipboard text that is no dialog is ignored by Paste, so the count stays.
            Clipboard.SetDataObject("not a dialog", true);
            f.btTaskPaste.PerformClick();
            Assert.Equal(n + 2, Edited->count);
        }
        finally { Restore(n); }
    }

    [Fact]
    public void Save_CopiesTheDialogsIntoTheDocument_Close_Hides_F6Switches_TriggerEditorGetsTheNames()
    {
        int n = Doc->count;
        // Recorded so that finally hides the trigger editor only if this test made it visible.
        bool triggers = Application.OpenForms.OfType<TriggerEditorF>().Any(x => x.Visible);
        string file = S(&Module1.GetMapDocument()->name);           // a map saved before is written again
        bool existed = System.IO.File.Exists(file);
        try
        {
            var f = Open();
            f.btTaskAdd.PerformClick();
            string name = f.edDialogName.Text;
            // The new name is offered to the trigger editor at once, before any save, while the
            // document still holds n dialogs.
            Assert.Contains(name, ParamEditorInfo.GameDialogNames());
            Assert.Equal(n, Doc->count);

            Answer(f.mFileSave.PerformClick);                   // a file dialog (no name yet) is cancelled
            // Save copies the editor's dialogs into the document, with the new one at index n.
            Assert.Equal(n + 1, Doc->count);
            Assert.Equal(name, S(&Doc->dialogs[n].nameID));

            f.mFileClose.PerformClick();
            Assert.False(f.Visible);
            f = Open();
            // F6 on the dialog editor's own menu switches to the trigger editor.
            f.Menu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>()).First(m => m.Shortcut == Shortcut.F6).PerformClick();
            Assert.Contains(Application.OpenForms.OfType<TriggerEditorF>(), x => x.Visible);
            f.Close();                                          // closing only hides
            Assert.False(f.Visible);
            Assert.False(f.IsDisposed);
        }
        finally
        {
            // A file the save created is deleted; a map file that existed before is left in place.
            if (!existed && file != "") System.IO.File.Delete(file);
            if (!triggers) foreach (var t in Application.OpenForms.OfType<TriggerEditorF>().ToList()) t.Hide();
            Restore(n);
        }
    }
}

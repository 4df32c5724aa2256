/*
 * Drives the trigger editor window against the live map document. Tests open the single
 * TriggerEditorF and build a throw-away group holding one task, either through its buttons or
 * through the native trigger calls. They act through buttons, tree selections, StrView link clicks
 * and posted answers to modal dialogs, and check both the tree nodes and the native Task fields.
 * In finally, groups are removed and the editor is hidden, and a test that changes the document's
 * triggers or mission type reloads the editor through OnLoadDocument so later tests see it as
 * before.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DotNetLib;
using MapEditor2;
using TriggerEditor;
using TriggerSystem;
using Xunit;
using static TestUi;

// Trigger editor (Module > Trigger editor, F6): task tree, parameters, quest settings, mission type,
// renames from the map, save / close / switch / XGML export.
[Collection("Editor")]
public unsafe class TriggerEditorTests
{
    /// <summary>
    /// Takes the fixture only to join the Editor collection; the editor itself is reached through
    /// MapEditor.Get.
    /// </summary>
    public TriggerEditorTests(EditorFixture f) { }

    /// <summary>
    /// The editor's own trigger system, which a save copies into the document's triggers.
    /// </summary>
    static EditorTriggerSystem* Ts => MapEditor.Get.TriggerEditorSys.Triggers;

    static TriggerEditorF Open()
    {
        // DoEvents lets the window show before the open forms are searched; Single fails if there
        // is none or more than one.
        MapEditor.Get.ShowTriggers();
        Application.DoEvents();
        return Application.OpenForms.OfType<TriggerEditorF>().Single();
    }

    // A new group with one new task, the task selected; returns the group's node.
    static TreeNode NewTask(TriggerEditorF f)
    {
        // The new task is selected after the add, so its parent is the new group.
        f.btGroupAdd.PerformClick();
        f.btTaskAdd.PerformClick();
        return f.tvTasks.SelectedNode.Parent;
    }

    static void RemoveGroup(TriggerEditorF f, TreeNode group)
    {
        // Removing the selected group takes its tasks with it; the window is hidden rather than
        // closed, so later tests reuse it.
        f.tvTasks.SelectedNode = group;
        f.btTaskRemove.PerformClick();
        f.Hide();
    }

    /// <summary>
    /// The selected node's TreeItem is the native task that the panels edit.
    /// </summary>
    static Task* SelectedTask(TriggerEditorF f) => (Task*)((TaskTreeNode)f.tvTasks.SelectedNode).TreeItem;

    static void Radio(Control c, string name) => ((RadioButton)c.Controls.Find(name, true)[0]).Checked = true;

    /// <summary>
    /// Searches every level of the parameter tree in pre-order and fails when no node has that
    /// text.
    /// </summary>
    static TreeNode Param(TriggerEditorF f, string text) => Flat(f.tvTaskInfo.Nodes).First(n => n.Text == text);

    static IEnumerable<TreeNode> Flat(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Flat(n.Nodes)));

    static string[] Texts(TreeNode n) => n.Nodes.Cast<TreeNode>().Select(c => c.Text).ToArray();

    // edit, add, remove, up, down
    static bool[] ParamButtons(TriggerEditorF f) => new[] { f.btPropEdit, f.btPropAdd, f.btPropRemove, f.btItemUp, f.btItemDown }.Select(b => b.Enabled).ToArray();

    // Clicks a StrView reference as the mouse does (hover, then click).
    static void Link(StrView v, string text)
    {
        // Repaints first so blockList and each block's localRect match the current text, then
        // moves the mouse to the block's centre and clicks, so the click lands on the hovered
        // block.
        v.Refresh();
        var blocks = (System.Collections.IList)typeof(StrView).GetField("blockList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(v);
        var b = blocks.Cast<object>().First(x => (string)x.GetType().GetField("text").GetValue(x) == text);
        var r = (Rectangle)b.GetType().GetField("localRect").GetValue(b);
        Raise(v, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, r.X + r.Width / 2, r.Y + r.Height / 2, 0));
        Raise(v, "OnClick", EventArgs.Empty);
    }

    // Answers of the modal windows, in order (posted: a window a step opens gets a later tick).
    static Action<Form> Ok(Action<Form> set) => d => { set(d); Accept(d); };
    /// <summary>
    /// Picks a radio button by its caption and, before accepting, checks that the OK button lies
    /// inside the dialog's client area.
    /// </summary>
    static Action<Form> Choose(string text) => Ok(d =>
    {
        d.Controls.OfType<RadioButton>().First(r => r.Text == text).Checked = true;
        Assert.True(d.ClientRectangle.Contains(d.AcceptButton is Button b ? b.Bounds : default)); // the user can reach OK
    });
    static Action<Form> Type(string text) => Ok(d => Find<TextBox>(d).Text = text);
    static Action<Form> Number(int n) => Ok(d => Find<NumericUpDown>(d).Value = n);

    /// <summary>
    /// Here once is false, so a dialog that is on top again after another one is answered again,
    /// and a step that throws only closes its own window.
    /// </summary>
    static List<string> Answer(Action act, params Action<Form>[] steps) => AnswerPosted(act, false, OnError.Close, steps);

    /// <summary>
    /// Builds a disabled group and task with a comment, a turn limit and a quest-mark unit in the
    /// document's triggers, then checks how the editor shows them after a load.
    /// </summary>
    [Fact]
    public void LoadedTriggers_ShowGroupsAndTasks_SelectedTaskShowsItsSettingsAndParameterTree()
    {
        var doc = Module1.GetMapDocument();
        var name = Module1.NewNativeString("Loaded8");
        var g = Module1.EditorTriggerSystem_addGroup(&doc->triggers, name);
        var t = Module1.EditorTriggerSystem_addTask(&doc->triggers, g, Module1.NewNativeString("Quest8"));
        Module1.AssignString(&t->item.comment, "the comment");
        t->awaitTrn = 3;
        t->active = false;
        // The name string is reused for the quest-mark unit after the group and task have been
        // added.
        Module1.AssignString(name, "Hero");
        Module1.Task_addQuestmarkUnit(t, name, true);
        var f = Open();
        try
        {
            // Reloading brings the new group into the tree after the existing ones, which is why
            // the last root node is read.
            MapEditor.Get.TriggerEditorSys.OnLoadDocument(&doc->triggers); // as a map load does
            var group = Assert.IsType<TaskTreeNode_Group>(f.tvTasks.Nodes.Cast<TreeNode>().Last());
            var task = Assert.IsType<TaskTreeNode_Task>(group.Nodes.Cast<TreeNode>().Single());
            Assert.Equal(("Loaded8", "Quest8", false, 2), (group.Text, task.Text, task.Checked, task.ImageIndex)); // 2: disabled

            f.tvTasks.SelectedNode = task;
            // awaitTrn 3 shows as a ticked turn box with value 3, and active false as the visible
            // disabled label.
            Assert.Equal(("Quest8", "the comment", true, true, 3m), (f.edTaskName.Text, f.txtComment.Text, f.lbDisabled.Visible, f.cbQuestTurns.Checked, f.edQuestTurns.Value));
            Assert.Equal(new[] { "Hero" }, f.lstQuests.Items.Cast<string>());
            Assert.Equal(new[] { "#trERealizationTask", "#trEFailureTask" }, f.tvTaskInfo.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.All(f.tvTaskInfo.Nodes.Cast<TreeNode>(), n => Assert.Equal(new[] { "#trLogicAll", "#trEMovement" }, Texts(n)));

            // Clicking the task's disabled text makes it active, and the tree checkbox follows.
            Link(f.taskStrView, "#trETaskDisabled"); // the active state link
            Assert.True(((Task*)task.TreeItem)->active && task.Checked);
        }
        finally
        {
            // Removes the group straight from the document and reloads, so the editor tree drops
            // it too.
            Module1.EditorTriggerSystem_removeItem(&doc->triggers, (TaskTreeItem*)g);
            MapEditor.Get.TriggerEditorSys.OnLoadDocument(&doc->triggers);
            TriggerEditorSystem.FreeString(name);
            f.Hide();
        }
    }

    [Fact]
    public void TaskTree_AddRenameCommentActive_CopyPasteCut_Remove()
    {
        var f = Open();
        // The group count is taken first so the end of the test can check that the removal
        // restored it.
        int groups = Ts->GroupCount;
        var group = NewTask(f);
        try
        {
            Assert.Equal(groups + 1, Ts->GroupCount);
            var task = f.tvTasks.SelectedNode;

            // A name the group already uses is refused: the field turns red and the task keeps its
            // name.
            f.edTaskName.Text = group.Text; // a taken name stays unapplied
            f.btApplyTaskName.PerformClick();
            Assert.Equal(Color.Red, f.edTaskName.ForeColor);
            Assert.NotEqual(group.Text, task.Text);
            f.edTaskName.Text = "Renamed8";
            f.btApplyTaskName.PerformClick();
            Assert.Equal(("Renamed8", "Renamed8"), (task.Text, S(&SelectedTask(f)->item.name)));

            // The comment is written to the task as it is typed, without an apply button.
            f.txtComment.Text = "why";
            Assert.Equal("why", S(&SelectedTask(f)->item.comment));
            task.Checked = false;
            Assert.True(!SelectedTask(f)->active && f.lbDisabled.Visible);

            Assert.True(f.btTaskCopy.Enabled);
            f.btTaskCopy.PerformClick();
            // Copy puts text on the clipboard that begins with a fixed content id line.
            Assert.StartsWith("ContentId={9A8CC648-854A-443c-9988-D9D404DDA90D}\n", Clipboard.GetText());
            Assert.True(f.btTaskPaste.Enabled);
            f.btTaskPaste.PerformClick(); // into the group of the selected task
            // The pasted task, whose name is taken, gets ' (2)' appended and keeps the comment and
            // the inactive state.
            Assert.Equal(new[] { "Renamed8", "Renamed8 (2)" }, Texts(group));
            Assert.True(S(&SelectedTask(f)->item.comment) == "why" && !SelectedTask(f)->active);

            f.btTaskCut.PerformClick(); // the pasted copy goes to the clipboard
            // After the cut, both the tree and the native group count hold one task.
            Assert.Equal((1, 1), (group.Nodes.Count, ((TaskGroup*)((TaskTreeNode)group).TreeItem)->TaskCount));
            Assert.Contains("Renamed8 (2)", Clipboard.GetText());
        }
        finally { RemoveGroup(f, group); }
        // After removal the group count is back, and the node is detached from any tree.
        Assert.True(Ts->GroupCount == groups && group.TreeView == null); // removed
    }

    [Fact]
    public void Parameters_AddEditMoveRemove_ButtonsFollowTheSelection()
    {
        var f = Open();
        var group = NewTask(f);
        try
        {
            // A new task selects the success conditions' logic node, where only edit and add
            // apply.
            Assert.Equal("#trLogicAll", f.tvTaskInfo.SelectedNode.Text); // success conditions: edit, add
            Assert.Equal(new[] { true, true, false, false, false }, ParamButtons(f));

            Answer(f.btPropAdd.PerformClick, Choose("#trcTurn"));
            // The logic node is selected again so the second condition goes into it too.
            f.tvTaskInfo.SelectedNode = Param(f, "#trLogicAll");
            Answer(f.btPropAdd.PerformClick, Choose("#trcUnitKilled"));
            // compldPVL[0] is the native list behind the success conditions, checked against the
            // tree below.
            var conds = SelectedTask(f)->compldPVL[0];
            Assert.Equal(new[] { "#trcTurn", "#trcUnitKilled" }, Texts(Param(f, "#trLogicAll")));

            f.tvTaskInfo.SelectedNode = Param(f, "#trcTurn");
            // For the first of two conditions, edit, add, remove and down apply, but up does not.
            Assert.Equal(new[] { true, true, true, false, true }, ParamButtons(f));
            // Moving down swaps the tree nodes and the native list order together.
            f.btItemDown.PerformClick();
            Assert.Equal(new[] { "#trcUnitKilled", "#trcTurn" }, Texts(Param(f, "#trLogicAll")));
            Assert.Equal("#trcTurn", S(&Module1.ParameterValueList_get(conds, 1)->value.name));
            f.btItemUp.PerformClick();
            Assert.Equal("#trcTurn", S(&Module1.ParameterValueList_get(conds, 0)->value.name));

            // The turn parameter starts at 0; editing it to 7 updates both the native value and
            // the node text.
            f.tvTaskInfo.SelectedNode = Param(f, "#trpTurn: 0");
            Answer(f.btPropEdit.PerformClick, Number(7));
            Assert.Equal(7, Module1.ParameterValueList_get(Module1.ParameterValueList_get(conds, 0), 0)->value.intValue);
            Assert.Equal("#trpTurn: 7", f.tvTaskInfo.SelectedNode.Text);

            f.tvTaskInfo.SelectedNode = Param(f, "#trcTurn");
            f.btPropRemove.PerformClick();
            Assert.Equal(1, Module1.ParameterValueList_count(conds));
            Assert.Equal(new[] { "#trcUnitKilled" }, Texts(Param(f, "#trLogicAll")));

            f.tvTaskInfo.SelectedNode = Param(f, "#trLogicAll"); // a cancelled add adds nothing
            Answer(f.btPropAdd.PerformClick, d => d.Close());
            Assert.Equal(1, Module1.ParameterValueList_count(conds));
        }
        finally { RemoveGroup(f, group); }
    }

    /// <summary>
    /// Sets the quest type through its link, then the turn timer, then unit and location quest
    /// marks.
    /// </summary>
    [Fact]
    public void QuestSettings_TypeTimerAndQuestMarks()
    {
        var f = Open();
        var group = NewTask(f);
        try
        {
            Answer(() => Link(f.taskStrView, "#comMissionAttack"), Choose("#comMissionDefence"));
            // Choosing defence stores type 1.
            Assert.Equal(1, SelectedTask(f)->questType.type);

            // Ticking the box starts the wait at 1 turn, a value of 4 sets both awaitTrn and
            // timeCounter, and unticking resets it to 0.
            f.cbQuestTurns.Checked = true;
            Assert.Equal(1, SelectedTask(f)->awaitTrn);
            f.edQuestTurns.Value = 4;
            Assert.Equal((4, 4), (SelectedTask(f)->awaitTrn, SelectedTask(f)->timeCounter));
            f.cbQuestTurns.Checked = false;
            Assert.Equal(0, SelectedTask(f)->awaitTrn);

            // Each link opens a text dialog; both names go into one list in the order added, units
            // and locations mixed.
            Answer(() => Link(f.qObjectStrView, "#trEAddUnit"), Type("Hero"));
            Answer(() => Link(f.qObjectStrView, "#trEAddLocation"), Type("Fort"));
            Assert.Equal(new[] { "Hero", "Fort" }, f.lstQuests.Items.Cast<string>());
            Assert.Equal("Fort", S(SelectedTask(f)->QuestmarkLoc(0)));
            // Deleting the selected Fort entry removes it from the location quest marks.
            f.lstQuests.SelectedIndex = 1;
            Link(f.qObjectStrView, "#trEDelCurrElement");
            Assert.Equal(new[] { "Hero" }, f.lstQuests.Items.Cast<string>());
            Assert.Equal(0, SelectedTask(f)->QuestmarkLocCount);
        }
        finally { RemoveGroup(f, group); }
    }

    /// <summary>
    /// Checks that the mission type dialog writes type, flags and gold turns back only on OK.
    /// </summary>
    [Fact]
    public void MissionType_DialogWritesBackOnOkOnly()
    {
        var f = Open();
        var mt = Ts->missionType;
        // The values are saved so the finally can restore the shared mission type.
        int type = mt->type, flags = mt->flags, gold = mt->gold.time;
        try
        {
            Assert.Equal(new[] { "MissionCompleteF" }, Answer(f.btMissionTypeChange.PerformClick, Ok(d =>
            {
                Radio(d, "rbMissionDefence");
                Radio(d, "rbDenyTurnEnd");
                Find<NumericUpDown>(Find<VictoryTypeControl>(d)).Value = 12; // gold: turns
            })));
            // Deny-turn-end sets bit 0 of flags, and the gold control's turns go to gold.time.
            Assert.Equal((1, 1, 12), (mt->type, mt->flags & 1, mt->gold.time));
            Assert.Equal(("#comMissionDefence", "12"), (f.lbMissionType.Text, f.lbGold.Text));

            // Choosing manual and then closing without OK leaves the type at 1.
            Answer(f.btMissionTypeChange.PerformClick, d => { Radio(d, "rbMissionManual"); d.Close(); });
            Assert.Equal(1, mt->type);
        }
        finally
        {
            mt->type = type; mt->flags = flags; mt->gold.time = gold;
            // Reloads the editor from the document after the values have been put back.
            MapEditor.Get.TriggerEditorSys.OnLoadDocument(&Module1.GetMapDocument()->triggers);
            f.Hide();
        }
    }

    /// <summary>
    /// Seeds a location quest mark and a Building parameter both named Fort8, then raises each kind
    /// of map rename and checks which values follow.
    /// </summary>
    [Fact]
    public void RenamingBuildingLocationUserAreaOrGameDialog_RenamesTriggerReferences()
    {
        var f = Open();
        var group = NewTask(f);
        var task = SelectedTask(f);
        var from = Module1.NewNativeString("Fort8");
        var to = Module1.NewNativeString("Keep8");
        Module1.Task_addQuestmarkLoc(task, from, true);
        // The Building-typed value is added to the task's first action list, where the rename
        // handlers reach it by its type.
        var p = Module1.ParameterValueList_new(ParameterType.Building);
        Module1.AssignString(&p->value.strValue, "Fort8");
        Module1.ParameterValueList_add(task->actPVL[0], p);
        try
        {
            MapEditor.Get.DoBuildingNameChanged(from, to); // raised by the map's rename
            Assert.Equal("Keep8", S(&p->value.strValue));
            Assert.Equal("Keep8", S(task->QuestmarkLoc(0)));
            Assert.Equal(new[] { "Keep8" }, f.lstQuests.Items.Cast<string>());

            // a location or user area rename leaves a building value alone, and reaches its own kind
            p->value.type = ParameterType.UserArea;
            // With the value typed UserArea, a location rename back to Fort8 leaves it alone, and
            // the user area rename changes it.
            MapEditor.Get.DoLocationNameChanged(to, from);
            Assert.Equal("Keep8", S(&p->value.strValue));
            MapEditor.Get.DoUserAreaNameChanged(to, from);
            Assert.Equal("Fort8", S(&p->value.strValue));
            p->value.type = ParameterType.Location;
            MapEditor.Get.DoLocationNameChanged(from, to);
            Assert.Equal("Keep8", S(&p->value.strValue));

            // the dialog editor's rename reaches a dialog name value, not a location quest mark
            p->value.type = ParameterType.DialogName;
            // The quest mark stays Keep8 because it is a location, not a dialog name.
            MapEditor.Get.DoGameDialogNameChanged(to, from);
            Assert.Equal("Fort8", S(&p->value.strValue));
            Assert.Equal("Keep8", S(task->QuestmarkLoc(0)));
        }
        finally
        {
            TriggerEditorSystem.FreeString(from);
            TriggerEditorSystem.FreeString(to);
            RemoveGroup(f, group);
        }
    }

    /// <summary>
    /// Saves into a temp file named as the document, exports XGML through the file dialog, switches
    /// to the dialog editor with F7, and closes the window.
    /// </summary>
    [Fact]
    public void SaveCopiesTriggersIntoTheDocument_CloseHides_ModuleMenuSwitches_XgmlExport()
    {
        var f = Open();
        var doc = Module1.GetMapDocument();
        var group = NewTask(f);
        // A unique temp name keeps runs apart; the XGML export goes next to it with its own
        // extension.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml"), xgml = Path.ChangeExtension(file, ".xgml");
        string oldName = S(&doc->name);
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)); // Mono's file dialog opens there
        try
        {
            // The document name points at the temp file, so the save writes there.
            Module1.AssignString(&doc->name, file);
            int before = doc->triggers.GroupCount;
            f.mFileSave.PerformClick();
            // Saving copies the editor's triggers into the document, which then has one group more
            // than before.
            Assert.Equal(before + 1, doc->triggers.GroupCount);
            Assert.Contains(group.Text, File.ReadAllText(file));

            // The editable combo of the file dialog takes the export path before OK.
            Answer(f.mmXGMLExport.PerformClick, Ok(d => d.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = xgml));
            string text = File.ReadAllText(xgml);
            Assert.Contains(">" + group.Text + "<", text);
            Assert.Contains(">" + group.Nodes[0].Text + "<", text);

            // The third item under the third top menu is the dialog editor, bound to F7.
            var f7 = f.Menu.MenuItems[2].MenuItems[2]; // Module > Dialog editor
            Assert.Equal(Shortcut.F7, f7.Shortcut);
            f7.PerformClick();
            var dialogs = Application.OpenForms.OfType<DialogEditor.DialogEditorF>().Single();
            Assert.True(dialogs.Visible);
            dialogs.Hide();

            // Closing only hides the form, so the next Open returns the same instance.
            f.mFileClose.PerformClick();
            Assert.True(!f.Visible && !f.IsDisposed);
            Assert.Same(f, Open());
        }
        finally
        {
            RemoveGroup(f, group);
            // Copies the editor's triggers, now without the test group, back into the document to
            // undo the save.
            doc->triggers.Copy(Ts);
            Module1.AssignString(&doc->name, oldName);
            // After the document name and modified flag are restored, both temp files are deleted.
            Module1.SetModified(doc, false);
            File.Delete(file);
            File.Delete(xgml);
        }
    }
}

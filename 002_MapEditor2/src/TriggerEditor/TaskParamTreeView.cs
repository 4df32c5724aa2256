/*
 * Keeps a WinForms tree of task parameters and a set of mission-type labels in step with an editor
 * controller. TaskParamTreeView wires the form's tree and buttons to controller calls. The
 * controller reports back through the overridden On... methods, which rebuild the whole tree,
 * patch single nodes, move the selection or enable buttons. Each tree node carries its ItemHolder
 * in Tag, and lookups walk the tree to find the node whose holder matches. MissionTypeView shows
 * the mission type name and three medal times, and lets the user change the type through a dialog.
 */
using System;
using System.Collections.Generic;
using TriggerSystem;
using MapEditor2;
using TriggerEditor;
using TriggerEditor.TaskParamTree;
using System.Windows.Forms;

namespace TriggerEditor
{
    partial class TaskParamTreeView : IEditorView
    {
        /// <summary>
        /// Form whose controls the view reads and writes; it is set once in the constructor.
        /// </summary>
        protected MapEditor2.TriggerEditorF editorF;
        /// <summary>
        /// True only while OnActiveParamChanged sets the selection itself, so the AfterSelect
        /// handler does not report that change back to the controller.
        /// </summary>
        protected bool lockSelectReporting;

        /// <summary>
        /// Subscribes to the tree's select and double-click events and to the five buttons; each
        /// handler turns a UI event into a controller call.
        /// </summary>
        public TaskParamTreeView(EditorController _controller, MapEditor2.TriggerEditorF form) : base(_controller)
        {
            editorF = form;
            editorF.tvTaskInfo.AfterSelect += new TreeViewEventHandler(form_TaskTreeAfterSelect);
            editorF.tvTaskInfo.DoubleClick += new EventHandler(form_TaskTreeDClick);
            editorF.btPropEdit.Click += new EventHandler(form_PropEditClick);
            editorF.btPropAdd.Click += new EventHandler(form_PropAddClick);
            editorF.btPropRemove.Click += new EventHandler(form_PropRemoveClick);
            editorF.btItemUp.Click += new EventHandler(form_PropUpClick);
            editorF.btItemDown.Click += new EventHandler(form_PropDownClick);
        }

        /// <summary>
        /// Updates the caption and icon of an existing node in place; a holder that is not in the
        /// tree, or a null caption, leaves the tree untouched.
        /// </summary>
        public override void OnParamStateChanged(TreeItemInfo param_info)
        {
            TreeNode node = FindNode(param_info.itemHolder);
            if (node != null && param_info.caption != null)
            {
                node.Text = Module1.LocalizeUI(param_info.caption);
                node.ImageIndex = node.SelectedImageIndex = param_info.imageIndex;
            }
        }

        /// <summary>
        /// The Tag set here is what FindNode and the click handlers later cast back to ItemHolder.
        /// </summary>
        protected TreeNode CreateNode(TreeItemInfo item_info)
        {
            TreeNode node = new TreeNode(Module1.LocalizeUI(item_info.caption));
            node.ImageIndex = node.SelectedImageIndex = item_info.imageIndex;
            node.Tag = item_info.itemHolder;
            return node;
        }

        public override void OnTaskListChanged() {}

        /// <summary>
        /// Rebuilds the tree from the controller's full parameter tree and ignores both arguments.
        /// The selection is dropped before the nodes are cleared, and BeginUpdate/EndUpdate hold
        /// off repainting until all nodes are added and expanded.
        /// </summary>
        public override unsafe void OnActiveTaskChanged(TriggerSystem.TaskTreeItem* tree_item, int actions_enabled)
        {
            TreeView view = editorF.tvTaskInfo;
            TreeItemInfo[] paramTree = controller.GetFullPropTree();

            view.BeginUpdate();
            view.SelectedNode = null;
            view.Nodes.Clear();
            RecursiveFillTree(view.Nodes, paramTree);
            view.ExpandAll();
            view.EndUpdate();
        }

        public override unsafe void OnTaskAction(TriggerSystem.TaskTreeItem* root_item, TriggerSystem.TaskTreeItem* tree_item, int action) {}

        /// <summary>
        /// Bits of actions_enabled map to buttons: 1 edit, 2 add, 4 remove, 8 up, 16 down; for
        /// example 5 enables edit and remove only. Afterwards the node for param_info is selected
        /// if it is not already.
        /// </summary>
        public override void OnActiveParamChanged(ItemHolder param_info, int actions_enabled)
        {
            editorF.btPropEdit.Enabled = (actions_enabled & 1) == 1;
            editorF.btPropAdd.Enabled = (actions_enabled & 2) == 2;
            editorF.btPropRemove.Enabled = (actions_enabled & 4) == 4;
            editorF.btItemUp.Enabled = (actions_enabled & 8) == 8;
            editorF.btItemDown.Enabled = (actions_enabled & 16) == 16;

            TreeView treeViewControl = editorF.tvTaskInfo;
            TreeNode node = FindNode(treeViewControl.Nodes, param_info);
            if (node != treeViewControl.SelectedNode)
            {
                // Guards the programmatic selection so form_TaskTreeAfterSelect does not call
                // OnParamSelected for a selection that came from the controller.
                lockSelectReporting = true;
                treeViewControl.SelectedNode = node;
                lockSelectReporting = false;
            }
        }

        /// <summary>
        /// Applies one structural change to the shown tree, using the same bit values as the
        /// buttons: 2 adds a node under root_info, 4 removes one, and 8 and 16 swap it with its
        /// previous or next sibling. Other codes change nothing but still focus the tree.
        /// </summary>
        public override void OnParamAction(ItemHolder root_info, TreeItemInfo item_info, int action)
        {
            TreeView view = editorF.tvTaskInfo;
            switch (action)
            {
                case 2:
                    {
                        TreeNode new_node = CreateNode(item_info);
                        TreeNode node_parent = FindNode(view.Nodes, root_info);
                        node_parent.Nodes.Add(new_node);
                    }
                    break;
                case 4:
                    {
                        TreeNode node_parent = FindNode(view.Nodes, root_info);
                        TreeNode node_child = FindNode(editorF.tvTaskInfo.Nodes, item_info.itemHolder);
                        node_parent.Nodes.Remove(node_child);
                    }
                    break;
                case 8:
                    {
                        TreeNode node_parent = FindNode(view.Nodes, root_info);
                        TreeNode node_src = FindNode(item_info.itemHolder);
                        // Swaps by removing both nodes and inserting them at the previous
                        // sibling's index, src last so it lands first. With children A, B, C and C
                        // moved up: i is 1, removal leaves A, and inserting B then C at 1 gives A,
                        // C, B.
                        TreeNode node_prev = node_src.PrevNode;
                        int i = node_parent.Nodes.IndexOf(node_prev);
                        node_parent.Nodes.Remove(node_src);
                        node_parent.Nodes.Remove(node_prev);
                        node_parent.Nodes.Insert(i, node_prev);
                        node_parent.Nodes.Insert(i, node_src);
                    }
                    break;
                case 16:
                    {
                        TreeNode root_node = FindNode(root_info);
                        TreeNode node_src = FindNode(item_info.itemHolder);
                        // Mirror of the up case using the source's own index. With A, B, C and A
                        // moved down: i is 0, removal leaves C, and inserting A then B at 0 gives
                        // B, A, C.
                        TreeNode node_next = node_src.NextNode;
                        int i = root_node.Nodes.IndexOf(node_src);
                        root_node.Nodes.Remove(node_src);
                        root_node.Nodes.Remove(node_next);
                        root_node.Nodes.Insert(i, node_src);
                        root_node.Nodes.Insert(i, node_next);
                    }
                    break;
            }

            // Returns keyboard focus to the tree after the button click that led here.
            view.Focus();
        }

        /// <summary>
        /// Depth-first, pre-order search: a node is tested before its children and the first match
        /// wins, and null comes back when nothing matches. Each node's Tag must be an ItemHolder,
        /// which holds because nodes are only made by CreateNode.
        /// </summary>
        protected TreeNode FindNode(TreeNodeCollection root, ItemHolder param_info)
        {
            for (int i = 0; i < root.Count; i++)
            {
                TreeNode viewNode = root[i];
                if (((ItemHolder)viewNode.Tag).IsEqualTo(param_info)) return viewNode;
                viewNode = FindNode(viewNode.Nodes, param_info);
                if (viewNode != null) return viewNode;
            }
            return null;
        }

        protected TreeNode FindNode(ItemHolder param_info)
        {
            return FindNode(editorF.tvTaskInfo.Nodes, param_info);
        }

        /// <summary>
        /// A null subItems array ends the recursion, so leaves may carry null instead of an empty
        /// array.
        /// </summary>
        protected void RecursiveFillTree(TreeNodeCollection root, TreeItemInfo[] descList)
        {
            if (descList == null) return;
            for (int i = 0; i < descList.Length; i++)
            {
                TreeItemInfo itemInfo = descList[i];
                TreeNode node = CreateNode(itemInfo);
                root.Add(node);
                RecursiveFillTree(node.Nodes, itemInfo.subItems);
            }
        }

        /// <summary>
        /// Forwards a selection made by the user to the controller, but not while
        /// lockSelectReporting is set.
        /// </summary>
        protected void form_TaskTreeAfterSelect(object obj, TreeViewEventArgs e)
        {
            if (e.Node != null && lockSelectReporting == false)
            {
                ItemHolder param_info = (ItemHolder)e.Node.Tag;
                this.controller.OnParamSelected(param_info);
            }
        }

        /// <summary>
        /// Double-click edits only when the edit button is enabled, so it obeys the same flags that
        /// OnActiveParamChanged sets.
        /// </summary>
        protected void form_TaskTreeDClick(object obj, EventArgs e)
        {
            if (editorF.btPropEdit.Enabled)
            {
                TreeView taskTreeView = editorF.tvTaskInfo;
                if (taskTreeView.SelectedNode != null)
                {
                    ItemHolder param_info = (ItemHolder)taskTreeView.SelectedNode.Tag;
                    controller.OnParamEdit(param_info);
                }
            }
        }

        protected void form_PropEditClick(object obj, EventArgs e)
        {
            TreeView tvTaskTree = editorF.tvTaskInfo;
            if (tvTaskTree.SelectedNode != null)
            {
                ItemHolder param_info = (ItemHolder)tvTaskTree.SelectedNode.Tag;
                controller.OnParamEdit(param_info);
            }
        }

        /// <summary>
        /// For a top-level node the parent holder passed to the controller is null. The remove, up
        /// and down handlers below build their arguments the same way.
        /// </summary>
        protected void form_PropAddClick(object obj, EventArgs e)
        {
            TreeView tvTaskTree = editorF.tvTaskInfo;
            if (tvTaskTree.SelectedNode != null)
            {
                ItemHolder param_info = (ItemHolder)tvTaskTree.SelectedNode.Tag;
                ItemHolder root_info;
                if (tvTaskTree.SelectedNode.Parent != null) root_info = (ItemHolder)tvTaskTree.SelectedNode.Parent.Tag;
                else root_info = null;
                controller.OnParamAdd(param_info, root_info);
            }
        }

        protected void form_PropRemoveClick(object obj, EventArgs e)
        {
            TreeView tvTaskTree = editorF.tvTaskInfo;
            if (tvTaskTree.SelectedNode != null)
            {
                ItemHolder param_info = (ItemHolder)tvTaskTree.SelectedNode.Tag;
                ItemHolder root_info;
                if (tvTaskTree.SelectedNode.Parent != null) root_info = (ItemHolder)tvTaskTree.SelectedNode.Parent.Tag;
                else root_info = null;
                controller.OnParamRemove(param_info, root_info);
            }
        }

        protected void form_PropUpClick(object obj, EventArgs e)
        {
            TreeView tvTaskTree = editorF.tvTaskInfo;
            if (tvTaskTree.SelectedNode != null)
            {
                ItemHolder param_info = (ItemHolder)tvTaskTree.SelectedNode.Tag;
                ItemHolder root_info;
                if (tvTaskTree.SelectedNode.Parent != null) root_info = (ItemHolder)tvTaskTree.SelectedNode.Parent.Tag;
                else root_info = null;
                controller.OnParamMoveUp(param_info, root_info);
            }
        }

        protected void form_PropDownClick(object obj, EventArgs e)
        {
            TreeView tvTaskTree = editorF.tvTaskInfo;
            if (tvTaskTree.SelectedNode != null)
            {
                ItemHolder param_info = (ItemHolder)tvTaskTree.SelectedNode.Tag;
                ItemHolder root_info;
                if (tvTaskTree.SelectedNode.Parent != null) root_info = (ItemHolder)tvTaskTree.SelectedNode.Parent.Tag;
                else root_info = null;
                controller.OnParamMoveDown(param_info, root_info);
            }
        }

    }



    /// <summary>
    /// Shows the current mission type name and its gold, silver and bronze times, and opens the
    /// selection dialog from the change button.
    /// </summary>
    class MissionTypeView : IEditorView
    {
        protected MapEditor2.TriggerEditorF editorF;

        public MissionTypeView(EditorController _controller, MapEditor2.TriggerEditorF form) : base(_controller)
        {
            editorF = form;
            editorF.btMissionTypeChange.Click += new EventHandler(form_Activate);
        }

        /// <summary>
        /// Reads the mission type through the trigger system pointer each time it runs, so the
        /// labels reflect its current contents.
        /// </summary>
        public override unsafe void OnMissionTypeChanged()
        {
            MissionType* mt = controller.GetTriggerSystem()->missionType;
            editorF.lbMissionType.Text = MissionCompleteF.MissionTypeToStr((StdLib.QuestTypeData*)mt);

            SetTimerValue(&mt->gold, editorF.lbGold);
            SetTimerValue(&mt->silver, editorF.lbSilver);
            SetTimerValue(&mt->bronze, editorF.lbBronze);
        }

        protected void form_Activate(object obj, EventArgs e)
        {
            unsafe
            {
                EditorTriggerSystem* ts = controller.GetTriggerSystem();
                // The controller is told of a change only when the dialog returns true; a
                // cancelled dialog leaves the labels as they were.
                if (MissionCompleteF.ShowSelectDialog(ts->missionType, ts)) controller.OnMissionTypeChanged();
            }
        }

        /// <summary>
        /// A time of zero or less shows "&lt;not set&gt;"; a positive time is written as a plain
        /// integer, with the suffix chosen below.
        /// </summary>
        protected unsafe void SetTimerValue(VictoryType* victory, Label control)
        {
            if (victory->time > 0)
            {
                string str;
                // The start task string at this offset inside the mission type picks the format. When
                // it is empty the time is shown as is; otherwise a "+" is appended, so 90 shows as "90+".
                if (Module1.IsEmpty((byte*)controller.GetTriggerSystem()->missionType + 0xBC))
                {
                    str = String.Format("{0}", victory->time);
                }
                else
                {
                    str = String.Format("{0}+", victory->time);
                }

                control.Text = str;
            }
            else
            {
                control.Text = "<not set>";
            }
        }
    }
}

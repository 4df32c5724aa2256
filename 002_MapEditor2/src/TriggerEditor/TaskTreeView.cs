/*
 * Mirrors the trigger system's task groups and tasks into the tvTasks tree and passes user actions
 * on that tree to the EditorController. The controller drives it through the overrides:
 * OnTaskListChanged rebuilds the whole tree, OnTaskAction adds or removes one node,
 * OnTaskStateChanged refreshes one node, and OnActiveTaskChanged sets the buttons and the
 * selection. Each of these sets lockReporting while it changes the tree, so the AfterSelect and
 * AfterCheck handlers do not report the view's own changes back to the controller. Nodes are
 * matched to items by pointer through FindNode.
 */
using System;
using System.Windows.Forms;
using TriggerSystem;
using MapEditor2;

namespace TriggerEditor
{
	/// <summary>
	/// The list of task groups and their tasks (tvTasks) with its add, remove, cut, copy and paste
	/// buttons. The check box of a task node shows and switches its active state.
	/// </summary>
	unsafe class TaskTreeView : IEditorView
	{
		protected TriggerEditorF editorF;
		/// <summary>
		/// True while the view itself changes selection or check state; the tree event handlers
		/// then return without calling the controller.
		/// </summary>
		protected bool lockReporting;

		public TaskTreeView( EditorController _controller, TriggerEditorF form ) : base( _controller )
		{
			editorF = form;
			editorF.tvTasks.AfterSelect += new TreeViewEventHandler( form_AfterSelect );
			editorF.tvTasks.AfterCheck += new TreeViewEventHandler( form_AfterCheck );
			editorF.btTaskAdd.Click += new EventHandler( form_TaskAdd );
			editorF.btGroupAdd.Click += new EventHandler( form_GroupAdd );
			editorF.btTaskRemove.Click += new EventHandler( form_TaskRemove );
			editorF.btTaskCut.Click += new EventHandler( form_TaskCut );
			editorF.btTaskCopy.Click += new EventHandler( form_TaskCopy );
			editorF.btTaskPaste.Click += new EventHandler( form_TaskPaste );
		}

		public override void OnTaskListChanged()
		{
			TreeView view = editorF.tvTasks;
			EditorTriggerSystem* ts = controller.GetTriggerSystem();
			lockReporting = true;
			view.BeginUpdate();
			view.SelectedNode = null;
			view.Nodes.Clear();
			// The tree has two levels: a node per group at the top, a node per task under it.
			int groups = ts->GroupCount;
			for( int g = 0; g < groups; g++ )
			{
				TaskGroup* group = ts->GetGroup( g );
				TaskTreeNode_Group node = CreateGroupNode( (TaskTreeItem*)group );
				view.Nodes.Add( node );
				int tasks = group->TaskCount;
				for( int t = 0; t < tasks; t++ )
				{
					node.Nodes.Add( CreateTaskNode( (TaskTreeItem*)group->GetTask( t ) ) );
				}
			}
			view.EndUpdate();
			lockReporting = false;
		}

		public override void OnActiveTaskChanged( TaskTreeItem* tree_item, int actions_enabled )
		{
			// actions_enabled is a bit mask: 1 task add, 2 group add, 4 remove, 8 cut, 16 copy, 32
			// paste; for example 3 enables only the two add buttons.
			editorF.btTaskAdd.Enabled = ( actions_enabled & 1 ) != 0;
			editorF.btGroupAdd.Enabled = ( actions_enabled & 2 ) != 0;
			editorF.btTaskRemove.Enabled = ( actions_enabled & 4 ) != 0;
			editorF.btTaskCut.Enabled = ( actions_enabled & 8 ) != 0;
			editorF.btTaskCopy.Enabled = ( actions_enabled & 16 ) != 0;
			editorF.btTaskPaste.Enabled = ( actions_enabled & 32 ) != 0;

			TaskTreeNode node = FindNode( tree_item );
			// FindNode gives null for a null or unknown item, which clears the selection.
			if( node != editorF.tvTasks.SelectedNode )
			{
				lockReporting = true;
				editorF.tvTasks.SelectedNode = node;
				lockReporting = false;
			}
		}

		/// <summary>
		/// Action 1 adds tree_item under root_item (null: a new group at the end), action 4 removes
		/// its node.
		/// </summary>
		public override void OnTaskAction( TaskTreeItem* root_item, TaskTreeItem* tree_item, int action )
		{
			lockReporting = true;
			if( action == 1 )
			{
				// A task gets a node only under an existing group node; without one, only a group
				// item gets a node, appended at the end with nodes for all its tasks, and anything
				// else is ignored.
				TaskTreeNode_Group root = root_item != null ? FindNode( root_item ) as TaskTreeNode_Group : null;
				if( root != null )
				{
					root.Nodes.Add( CreateTaskNode( tree_item ) );
					root.Expand();
				}
				else if( tree_item->IsGroup )
				{
					TaskTreeNode_Group node = CreateGroupNode( tree_item );
					editorF.tvTasks.Nodes.Add( node );
					int tasks = ( (TaskGroup*)tree_item )->TaskCount;
					for( int t = 0; t < tasks; t++ )
					{
						node.Nodes.Add( CreateTaskNode( (TaskTreeItem*)( (TaskGroup*)tree_item )->GetTask( t ) ) );
					}
				}
			}
			else if( action == 4 )
			{
				TaskTreeNode node = FindNode( tree_item );
				if( node != null )
				{
					node.Remove();
				}
			}
			lockReporting = false;
		}

		public override void OnTaskStateChanged( TaskTreeItem* tree_item )
		{
			TaskTreeNode node = FindNode( tree_item );
			if( node != null )
			{
				lockReporting = true;
				UpdateNode( node );
				lockReporting = false;
			}
		}

		protected TaskTreeNode_Group CreateGroupNode( TaskTreeItem* item )
		{
			TaskTreeNode_Group node = new TaskTreeNode_Group( item );
			UpdateNode( node );
			return node;
		}

		protected TaskTreeNode_Task CreateTaskNode( TaskTreeItem* item )
		{
			TaskTreeNode_Task node = new TaskTreeNode_Task( item );
			UpdateNode( node );
			return node;
		}

		protected void UpdateNode( TaskTreeNode node )
		{
			// Text and Checked are assigned only when they differ, so an unchanged node does not
			// raise AfterCheck.
			string text = new string( Module1.GetCString( &node.TreeItem->name ) );
			if( node.Text != text )
				node.Text = text;
			node.AssignImage();
			// Group nodes are always left unchecked.
			bool check = node is TaskTreeNode_Task && ( (Task*)node.TreeItem )->active;
			if( node.Checked != check )
				node.Checked = check;
		}

		protected TaskTreeNode FindNode( TaskTreeItem* item )
		{
			if( item == null )
				return null;
			// Only a top-level node or a direct child found by FindChildNode can match; the cast
			// expects every top-level node to be a group node.
			foreach( TaskTreeNode group in editorF.tvTasks.Nodes )
			{
				if( group.TreeItem == item )
					return group;
				TaskTreeNode task = ( (TaskTreeNode_Group)group ).FindChildNode( item );
				if( task != null )
					return task;
			}
			return null;
		}

		protected void form_AfterSelect( object sender, TreeViewEventArgs e )
		{
			if( !lockReporting && e.Node != null )
				controller.OnTaskSelected( ( (TaskTreeNode)e.Node ).TreeItem );
		}

		/// <summary>
		/// Checking a task node activates it, unchecking disables it; a group has no state.
		/// </summary>
		protected void form_AfterCheck( object sender, TreeViewEventArgs e )
		{
			if( lockReporting )
				return;
			TaskTreeNode node = (TaskTreeNode)e.Node;
			if( node is TaskTreeNode_Task )
			{
				// The task is selected first because OnTaskActiveChanging receives only the new
				// checked state, not the item.
				controller.OnTaskSelected( node.TreeItem );
				controller.OnTaskActiveChanging( node.Checked );
			}
			else if( node.Checked )
			{
				// A group cannot stay checked: the check is undone under the lock, so the undo is
				// not reported either.
				lockReporting = true;
				node.Checked = false;
				lockReporting = false;
			}
		}

		protected TaskTreeItem* ParentOfSelected()
		{
			TreeNode node = editorF.tvTasks.SelectedNode;
			// Null when nothing is selected or a group is selected; for a selected task, remove
			// and cut receive its group.
			return node != null && node.Parent != null ? ( (TaskTreeNode)node.Parent ).TreeItem : null;
		}

		protected void form_TaskAdd( object sender, EventArgs e )
		{
			controller.OnTaskAdd();
		}

		protected void form_GroupAdd( object sender, EventArgs e )
		{
			controller.OnGroupAdd();
		}

		protected void form_TaskRemove( object sender, EventArgs e )
		{
			controller.OnTaskRemove( ParentOfSelected() );
		}

		protected void form_TaskCut( object sender, EventArgs e )
		{
			controller.OnTaskCut( ParentOfSelected() );
		}

		protected void form_TaskCopy( object sender, EventArgs e )
		{
			controller.OnTaskCopy();
		}

		protected void form_TaskPaste( object sender, EventArgs e )
		{
			controller.OnTaskPaste();
		}
	}
}

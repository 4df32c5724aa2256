/*
 * A tree node for a task group whose children are task nodes; FindChildNode scans them for the
 * node wrapping a given tree item.
 */
using System.Windows.Forms;

namespace TriggerEditor
{
	unsafe class TaskTreeNode_Group : TaskTreeNode
	{
		
		public TaskTreeNode_Group(TriggerSystem.TaskTreeItem* item) : base(item)
		{
		}

		public TaskTreeNode_Task FindChildNode(TriggerSystem.TaskTreeItem* tree_item)
		{
			if (tree_item == null)
			{
				return null;
			}

			for (int i = 0; i < Nodes.Count; i++)
			{
				// The cast throws InvalidCastException if any child is not a TaskTreeNode_Task.
				TaskTreeNode_Task taskNode = (TaskTreeNode_Task)Nodes[i];

				if (taskNode.TreeItem == tree_item)
				{
					return taskNode;
				}
			}

			return null;
		}

		protected override int GetImageIndex()
		{
			return 0;
		}
	}
}

using System.Windows.Forms;

namespace TriggerEditor
{
	unsafe class TaskTreeNode_Task : TaskTreeNode
	{
		public TaskTreeNode_Task(TriggerSystem.TaskTreeItem* item) : base(item)
		{
		}

		// 1 for an active task, 2 for a disabled one; 0 is the group image.
		protected override int GetImageIndex()
		{
			return ((TriggerSystem.Task*)m_TreeItem)->active ? 1 : 2;
		}
	}
}

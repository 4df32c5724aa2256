/*
 * A base tree node that wraps a native task tree item; AssignImage applies each subclass's
 * GetImageIndex to both the normal and the selected icon.
 */
using System.Windows.Forms;

namespace TriggerEditor
{
	abstract unsafe class TaskTreeNode : TreeNode
	{
		protected TriggerSystem.TaskTreeItem* m_TreeItem;


		public TriggerSystem.TaskTreeItem* TreeItem { get { return m_TreeItem; } }

		public TaskTreeNode(TriggerSystem.TaskTreeItem* item)
		{
			this.m_TreeItem = item;
		}

		internal void AssignImage()
		{
			int iIndex = GetImageIndex();

			if (ImageIndex != iIndex)
			{
				ImageIndex = iIndex;
			} 

			if (SelectedImageIndex != iIndex)
			{
				SelectedImageIndex = iIndex;
			}

		}

		unsafe protected abstract int GetImageIndex();
	}
}

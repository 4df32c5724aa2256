namespace TriggerEditor.TaskParamTree
{
	/// <summary>
	/// Describes a single node of the task parameters tree
	/// </summary>
	internal class TreeItemInfo
	{
		/// <summary>
		/// Payload of the node; its fields pick the list, success or failure branch and parameter
		/// list the node stands for.
		/// </summary>
		public ItemHolder itemHolder;
		public int imageIndex;
		public string caption;
		public bool isEnabled;
		public TreeItemInfo[] subItems;

		public TreeItemInfo()
		{
		}
	}
}

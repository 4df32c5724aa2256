namespace TriggerEditor.TaskParamTree
{
	/// <summary>
	/// Identifies one node of the task parameters tree: the branch (success or failure), the list
	/// (conditions or actions) and the parameter list node itself.
	/// </summary>
	internal unsafe class ItemHolder
	{
		public bool isTopLevel;
		public int listType = -1;
		public int completeType = -1;
		public TriggerSystem.ParameterValueList* paramList;

		public ItemHolder()
		{
		}

		/// <summary>
		/// Root node of a branch: it names the branch only, so nothing can be done on it.
		/// </summary>
		public static ItemHolder CreateGroup( int complete_type )
		{
			ItemHolder holder = new ItemHolder();
			holder.completeType = complete_type;
			return holder;
		}

		/// <summary>
		/// Header of the conditions or actions list of a branch.
		/// </summary>
		public static ItemHolder CreateHeader( int list_type, int complete_type, TriggerSystem.ParameterValueList* list )
		{
			ItemHolder holder = CreateItem( list_type, complete_type, list );
			holder.isTopLevel = true;
			return holder;
		}

		public static ItemHolder CreateItem( int list_type, int complete_type, TriggerSystem.ParameterValueList* item )
		{
			ItemHolder holder = new ItemHolder();
			holder.listType = list_type;
			holder.completeType = complete_type;
			holder.paramList = item;
			return holder;
		}

		public void AssignFrom( ItemHolder other )
		{
			isTopLevel = other.isTopLevel;
			listType = other.listType;
			completeType = other.completeType;
			paramList = other.paramList;
		}

		public bool IsEqualTo( ItemHolder other )
		{
			return other != null && isTopLevel == other.isTopLevel && listType == other.listType &&
				completeType == other.completeType && paramList == other.paramList;
		}
	}
}

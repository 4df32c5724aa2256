namespace TriggerEditor.TaskTree
{
	/// <summary>
	/// One quest marker of a task as listed in the quest box: a unit or a location (building) name.
	/// </summary>
	internal class QuestMarkInfo
	{
		public string uiText;
		public string name;
		public bool isBuilding;

		public QuestMarkInfo( string name, bool is_building )
		{
			this.name = name;
			this.isBuilding = is_building;
			this.uiText = name;
		}
	}
}

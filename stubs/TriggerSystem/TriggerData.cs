// Stands in for the game's TriggerSystem library (native trigger data of a map): task groups and
// tasks, their condition/action parameter trees (ParameterValueList of ParameterValue) and the
// trigger system that holds them with the mission type. 32-bit layouts, arena memory.
using System;
using System.Runtime.InteropServices;

namespace TriggerSystem
{
	/// <summary>What a ParameterValue holds; the value dialogs are chosen by it.</summary>
	public enum ParameterType
	{
		None = 0,
		Int = 1,
		Enum = 2,
		Player = 3,
		Unit = 4,
		Location = 5,
		Building = 6,
		UserArea = 7,
		Video = 8,
		DialogName = 9,
		Town = 10,
		QuestType = 11,
		Logic = 12,		// a condition group: intValue 0 = all of, 1 = any of
		Condition = 13,	// a condition with its parameters as children
		Action = 14,		// an action with its parameters as children
		String = 15,
	}

	/// <summary>36 bytes: type 0, data/intValue 4, strValue 8 (std::string), then the name key at 36 (64 bytes).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 64)]
	public unsafe struct ParameterValue
	{
		[FieldOffset(0)] public ParameterType type;
		[FieldOffset(4)] public StdLib.QuestTypeData data;
		[FieldOffset(4)] public int intValue;
		[FieldOffset(8)] public std.NativeString strValue;
		/// <summary>Function / parameter key ("#..." text key, also the category for icons).</summary>
		[FieldOffset(36)] public std.NativeString name;
	}

	/// <summary>A node of a condition/action tree: its own value, then a vector of child nodes at 64.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 80)]
	public unsafe struct ParameterValueList
	{
		[FieldOffset(0)] public ParameterValue value;
		[FieldOffset(64)] public int childrenVec;

		public int Count { get { fixed (ParameterValueList* self = &this) return NativeVector.Count((byte*)self + 64, 4); } }

		public ParameterValueList* this[int i] { get { fixed (ParameterValueList* self = &this) return (ParameterValueList*)NativeVector.PtrAt((byte*)self + 64, i); } }
	}

	/// <summary>Two adjacent ParameterValueList* slots (success, failure); index 2 and 3 reach the slots that follow.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 8)]
	public unsafe struct PVLPair
	{
		[FieldOffset(0)] public int slot0;
		[FieldOffset(4)] public int slot1;

		public ParameterValueList* this[int i]
		{
			get { fixed (PVLPair* self = &this) return (ParameterValueList*)(uint)((int*)self)[i]; }
			set { fixed (PVLPair* self = &this) ((int*)self)[i] = (int)value; }
		}
	}

	/// <summary>Common head of a task group and a task (64 bytes): kind 0, name 4, comment 32, parent group 60.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 64)]
	public unsafe struct TaskTreeItem
	{
		[FieldOffset(0)] public TaskTree.ItemKind kind;
		[FieldOffset(4)] public std.NativeString name;
		[FieldOffset(32)] public std.NativeString comment;
		[FieldOffset(60)] public int parentSlot;

		public bool IsGroup { get { return kind == TaskTree.ItemKind.Group; } }

		public TaskGroup* parent { get { return (TaskGroup*)(uint)parentSlot; } set { parentSlot = (int)value; } }
	}

	/// <summary>A group of tasks: the head, then a vector of Task* at 64.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 80)]
	public unsafe struct TaskGroup
	{
		[FieldOffset(0)] public TaskTreeItem item;
		[FieldOffset(64)] public int tasksVec;

		public int TaskCount { get { fixed (TaskGroup* self = &this) return NativeVector.Count((byte*)self + 64, 4); } }

		public Task* GetTask(int i) { fixed (TaskGroup* self = &this) return (Task*)NativeVector.PtrAt((byte*)self + 64, i); }
	}

	/// <summary>
	/// A task: head 0, active 64, playerType 68, awaitTrn 72, timeCounter 76, questType 80,
	/// locName 88, locDesc 116, compldPVL 144 (2 slots), actPVL 152 (2 slots), quest-mark units
	/// vector 160 and locations vector 176 (28-byte strings).
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 192)]
	public unsafe struct Task
	{
		[FieldOffset(0)] public TaskTreeItem item;
		[FieldOffset(64)] public bool active;
		[FieldOffset(68)] public int playerType;
		[FieldOffset(72)] public int awaitTrn;
		[FieldOffset(76)] public int timeCounter;
		[FieldOffset(80)] public StdLib.QuestTypeData questType;
		[FieldOffset(88)] public std.NativeString locName;
		[FieldOffset(116)] public std.NativeString locDesc;
		[FieldOffset(144)] public PVLPair compldPVL;
		[FieldOffset(152)] public PVLPair actPVL;
		[FieldOffset(160)] public std.StringVector questmarkUnits;
		[FieldOffset(176)] public std.StringVector questmarkLocs;

		public int QuestmarkUnitCount { get { fixed (Task* self = &this) return NativeVector.Count((byte*)self + 160, sizeof(std.NativeString)); } }
		public std.NativeString* QuestmarkUnit(int i) { fixed (Task* self = &this) return (std.NativeString*)NativeVector.At((byte*)self + 160, sizeof(std.NativeString), i); }
		public int QuestmarkLocCount { get { fixed (Task* self = &this) return NativeVector.Count((byte*)self + 176, sizeof(std.NativeString)); } }
		public std.NativeString* QuestmarkLoc(int i) { fixed (Task* self = &this) return (std.NativeString*)NativeVector.At((byte*)self + 176, sizeof(std.NativeString), i); }
	}

	/// <summary>The interface part of a trigger system: the vector of TaskGroup* at 4.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 20)]
	public unsafe struct ITriggerSystem
	{
		[FieldOffset(0)] public int reserved;
		[FieldOffset(4)] public int groupsVec;

		public int GroupCount { get { fixed (ITriggerSystem* self = &this) return NativeVector.Count((byte*)self + 4, 4); } }

		public TaskGroup* GetGroup(int i) { fixed (ITriggerSystem* self = &this) return (TaskGroup*)NativeVector.PtrAt((byte*)self + 4, i); }
	}

	/// <summary>The triggers of a map (424 bytes): groups vector at 4 (as ITriggerSystem), mission type at 20.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 424)]
	public unsafe struct EditorTriggerSystem
	{
		[FieldOffset(0)] public ITriggerSystem triggers;
		[FieldOffset(20)] public MissionType mission;

		public MissionType* missionType { get { fixed (EditorTriggerSystem* self = &this) return (MissionType*)((byte*)self + 20); } }

		public int GroupCount { get { return triggers.GroupCount; } }

		public TaskGroup* GetGroup(int i) { return triggers.GetGroup(i); }

		/// <summary>Replaces this trigger system's content with a deep copy of src.</summary>
		public void Copy(EditorTriggerSystem* src)
		{
			fixed (EditorTriggerSystem* self = &this) Module1.EditorTriggerSystem_copy(self, src);
		}
	}
}

namespace TriggerSystem.TaskTree
{
	/// <summary>Tells a task group from a task in a TaskTreeItem head.</summary>
	public enum ItemKind
	{
		Group = 0,
		Task = 1,
	}
}

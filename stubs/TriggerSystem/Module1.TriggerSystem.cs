// Stands in for the game's TriggerSystem library functions (task, parameter tree and trigger system
// operations the editor calls as Module1 functions), over the records of TriggerData.cs/MissionType.cs.
using System;
using System.Text;
using System.Xml;
using TriggerSystem;
using TriggerSystem.TaskTree;

internal sealed partial class Module1
{
	// ---- strings and string vectors (28-byte std::string records) ----

	static unsafe int TsStrVecFind(std.StringVector* vec, std.NativeString* name)
	{
		for (uint i = 0; i < CountEntries28(vec); i++)
			if (AreStringsEqual(GetEntryAt28(vec, i), name)) return (int)i;
		return -1;
	}

	static unsafe void TsStrVecAdd(std.StringVector* vec, string text)
	{
		std.NativeString* s = (std.NativeString*)NativeVector.Append(vec, sizeof(std.NativeString));
		ConstructString(s);
		AssignString(s, text);
	}

	// ---- parameter values and parameter trees ----

	internal static unsafe ParameterValueList* ParameterValueList_new(ParameterType type)
	{
		ParameterValueList* p = (ParameterValueList*)NativeVector.Alloc(sizeof(ParameterValueList));
		p->value.type = type;
		ConstructString(&p->value.strValue);
		ConstructString(&p->value.name);
		return p;
	}

	/// <summary>A new node for a condition list (listType 0) or action list (1), set to the first kind the catalog offers.</summary>
	internal static unsafe ParameterValueList* ParameterValueList_create(EditorTriggerSystem* ts, int listType)
	{
		ParameterValueList* p = ParameterValueList_new(listType == 0 ? ParameterType.Condition : ParameterType.Action);
		TriggerCatalog.ApplyDefault(p, listType);
		return p;
	}

	internal static unsafe int ParameterValueList_count(ParameterValueList* pvl)
	{
		return pvl == null ? 0 : NativeVector.Count(&pvl->childrenVec, 4);
	}

	internal static unsafe ParameterValueList* ParameterValueList_get(ParameterValueList* root, int pos)
	{
		return root == null ? null : (ParameterValueList*)NativeVector.PtrAt(&root->childrenVec, pos);
	}

	internal static unsafe int ParameterValueList_indexOf(ParameterValueList* root, ParameterValueList* child)
	{
		return root == null ? -1 : NativeVector.IndexOfPtr(&root->childrenVec, child);
	}

	internal static unsafe void ParameterValueList_add(ParameterValueList* parent, ParameterValueList* child)
	{
		NativeVector.AddPtr(&parent->childrenVec, child);
	}

	internal static unsafe void ParameterValueList_insert(ParameterValueList* parent, int pos, ParameterValueList* child)
	{
		NativeVector.InsertPtr(&parent->childrenVec, pos, child);
	}

	/// <summary>Takes child out of root's list; the child itself is left as it is.</summary>
	internal static unsafe void ParameterValueList_remove(ParameterValueList* root, ParameterValueList* child)
	{
		int i = ParameterValueList_indexOf(root, child);
		if (i >= 0) NativeVector.RemoveAt(&root->childrenVec, 4, i);
	}

	/// <summary>Destroys the node's value and all its descendants (freed); the node's own memory stays.</summary>
	internal static unsafe void ParameterValueList_destroy(ParameterValueList* pvl)
	{
		int n = ParameterValueList_count(pvl);
		for (int i = 0; i < n; i++)
		{
			ParameterValueList* c = ParameterValueList_get(pvl, i);
			ParameterValueList_destroy(c);
			@delete(c);
		}
		NativeVector.Free(&pvl->childrenVec);
		DestroyString(&pvl->value.strValue);
		DestroyString(&pvl->value.name);
	}

	internal static unsafe void ParameterValueList_free(ParameterValueList* pvl)
	{
		if (pvl == null) return;
		ParameterValueList_destroy(pvl);
		@delete(pvl);
	}

	internal static unsafe ParameterValueList* ParameterValueList_clone(ParameterValueList* src)
	{
		if (src == null) return null;
		ParameterValueList* p = ParameterValueList_new(src->value.type);
		p->value.intValue = src->value.intValue;
		AssignString(&p->value.strValue, &src->value.strValue);
		AssignString(&p->value.name, &src->value.name);
		int n = ParameterValueList_count(src);
		for (int i = 0; i < n; i++) ParameterValueList_add(p, ParameterValueList_clone(ParameterValueList_get(src, i)));
		return p;
	}

	/// <summary>The node whose child list holds item, searched below root; null when item is not found.</summary>
	internal static unsafe ParameterValueList* ParameterValueList_findParent(ParameterValueList* root, ParameterValueList* item)
	{
		int n = ParameterValueList_count(root);
		for (int i = 0; i < n; i++)
		{
			ParameterValueList* c = ParameterValueList_get(root, i);
			if (c == item) return root;
			ParameterValueList* f = ParameterValueList_findParent(c, item);
			if (f != null) return f;
		}
		return null;
	}

	internal static unsafe bool ParameterValueList_canMoveItemUp(ParameterValueList* grp, ParameterValueList* item)
	{
		return ParameterValueList_indexOf(grp, item) > 0;
	}

	internal static unsafe bool ParameterValueList_canMoveItemDown(ParameterValueList* grp, ParameterValueList* item)
	{
		int i = ParameterValueList_indexOf(grp, item);
		return i >= 0 && i < ParameterValueList_count(grp) - 1;
	}

	internal static unsafe bool ParameterValueList_moveItemUp(ParameterValueList* root, ParameterValueList* child)
	{
		int i = ParameterValueList_indexOf(root, child);
		if (i <= 0) return false;
		NativeVector.Swap(&root->childrenVec, 4, i, i - 1);
		return true;
	}

	internal static unsafe bool ParameterValueList_moveItemDown(ParameterValueList* root, ParameterValueList* child)
	{
		int i = ParameterValueList_indexOf(root, child);
		if (i < 0 || i >= ParameterValueList_count(root) - 1) return false;
		NativeVector.Swap(&root->childrenVec, 4, i, i + 1);
		return true;
	}

	// ---- tasks ----

	static unsafe bool TaskAddMark(std.StringVector* vec, std.NativeString* name, bool add)
	{
		int i = TsStrVecFind(vec, name);
		if (add)
		{
			if (i >= 0) return false;
			StringVector_push_back(vec, name);
			return true;
		}
		if (i < 0) return false;
		StringVector_erase(vec, i);
		return true;
	}

	/// <summary>add: appends the unit name unless present; !add: removes it. True when the list changed.</summary>
	internal static unsafe bool Task_addQuestmarkUnit(Task* task, std.NativeString* name, bool add)
	{
		return TaskAddMark(&task->questmarkUnits, name, add);
	}

	internal static unsafe bool Task_addQuestmarkLoc(Task* task, std.NativeString* name, bool add)
	{
		return TaskAddMark(&task->questmarkLocs, name, add);
	}

	internal static unsafe void Task_assign_QuestType(Task* task, StdLib.QuestTypeData* type)
	{
		task->questType = *type;
	}

	static unsafe void TreeItemConstruct(TaskTreeItem* item, ItemKind kind)
	{
		item->kind = kind;
		ConstructString(&item->name);
		ConstructString(&item->comment);
	}

	internal static unsafe Task* Task_new()
	{
		Task* t = (Task*)NativeVector.Alloc(sizeof(Task));
		TreeItemConstruct(&t->item, ItemKind.Task);
		t->active = true;
		ConstructString(&t->locName);
		ConstructString(&t->locDesc);
		t->compldPVL[0] = ParameterValueList_new(ParameterType.Logic);
		t->compldPVL[1] = ParameterValueList_new(ParameterType.Logic);
		t->actPVL[0] = ParameterValueList_new(ParameterType.None);
		t->actPVL[1] = ParameterValueList_new(ParameterType.None);
		return t;
	}

	internal static unsafe void Task_free(Task* t)
	{
		DestroyString(&t->item.name);
		DestroyString(&t->item.comment);
		DestroyString(&t->locName);
		DestroyString(&t->locDesc);
		for (int i = 0; i < 4; i++) ParameterValueList_free(t->compldPVL[i]);
		FreeEntries28(&t->questmarkUnits);
		FreeEntries28(&t->questmarkLocs);
		@delete(t);
	}

	internal static unsafe Task* Task_clone(Task* src)
	{
		Task* t = Task_new();
		for (int i = 0; i < 4; i++) { ParameterValueList_free(t->compldPVL[i]); t->compldPVL[i] = ParameterValueList_clone(src->compldPVL[i]); }
		AssignString(&t->item.name, &src->item.name);
		AssignString(&t->item.comment, &src->item.comment);
		t->active = src->active;
		t->playerType = src->playerType;
		t->awaitTrn = src->awaitTrn;
		t->timeCounter = src->timeCounter;
		t->questType = src->questType;
		AssignString(&t->locName, &src->locName);
		AssignString(&t->locDesc, &src->locDesc);
		AssignStringVector(&t->questmarkUnits, &src->questmarkUnits);
		AssignStringVector(&t->questmarkLocs, &src->questmarkLocs);
		return t;
	}

	internal static unsafe TaskGroup* TaskGroup_new()
	{
		TaskGroup* g = (TaskGroup*)NativeVector.Alloc(sizeof(TaskGroup));
		TreeItemConstruct(&g->item, ItemKind.Group);
		return g;
	}

	internal static unsafe void TaskGroup_free(TaskGroup* g)
	{
		int n = g->TaskCount;
		for (int i = 0; i < n; i++) Task_free(g->GetTask(i));
		NativeVector.Free(&g->tasksVec);
		DestroyString(&g->item.name);
		DestroyString(&g->item.comment);
		@delete(g);
	}

	internal static unsafe TaskGroup* TaskGroup_clone(TaskGroup* src)
	{
		TaskGroup* g = TaskGroup_new();
		AssignString(&g->item.name, &src->item.name);
		AssignString(&g->item.comment, &src->item.comment);
		int n = src->TaskCount;
		for (int i = 0; i < n; i++)
		{
			Task* t = Task_clone(src->GetTask(i));
			t->item.parent = g;
			NativeVector.AddPtr(&g->tasksVec, t);
		}
		return g;
	}

	// ---- trigger system ----

	internal static unsafe Task* EditorTriggerSystem_findTask(ITriggerSystem* ts, std.NativeString* name)
	{
		for (int g = 0; g < ts->GroupCount; g++)
		{
			TaskGroup* grp = ts->GetGroup(g);
			for (int i = 0; i < grp->TaskCount; i++)
				if (AreStringsEqual(&grp->GetTask(i)->item.name, name)) return grp->GetTask(i);
		}
		return null;
	}

	internal static unsafe TaskGroup* EditorTriggerSystem_findGroup(ITriggerSystem* ts, std.NativeString* name)
	{
		for (int g = 0; g < ts->GroupCount; g++)
			if (AreStringsEqual(&ts->GetGroup(g)->item.name, name)) return ts->GetGroup(g);
		return null;
	}

	internal static unsafe TaskGroup* EditorTriggerSystem_findParentGroup(EditorTriggerSystem* ts, Task* task)
	{
		return task == null ? null : task->item.parent;
	}

	/// <summary>Builds an empty trigger system in place (the memory is 424 bytes, e.g. inside the document).</summary>
	internal static unsafe EditorTriggerSystem* EditorTriggerSystem_construct(EditorTriggerSystem* ts)
	{
		byte* p = (byte*)ts;
		for (int k = 0; k < sizeof(EditorTriggerSystem); k++) p[k] = 0;
		MissionType_construct(ts->missionType);
		return ts;
	}

	internal static unsafe EditorTriggerSystem* EditorTriggerSystem_create()
	{
		return EditorTriggerSystem_construct((EditorTriggerSystem*)@new((uint)sizeof(EditorTriggerSystem)));
	}

	/// <summary>Empties the groups (all freed); the mission type is kept.</summary>
	internal static unsafe void EditorTriggerSystem_clear(EditorTriggerSystem* ts)
	{
		for (int g = 0; g < ts->GroupCount; g++) TaskGroup_free(ts->GetGroup(g));
		NativeVector.Free(&ts->triggers.groupsVec);
	}

	/// <summary>Destructor: frees groups and tasks and the mission type's content; the memory itself stays.</summary>
	internal static unsafe void EditorTriggerSystem_destroy(EditorTriggerSystem* ts)
	{
		EditorTriggerSystem_clear(ts);
		MissionType_destroy(ts->missionType);
	}

	internal static unsafe void EditorTriggerSystem_copy(EditorTriggerSystem* dst, EditorTriggerSystem* src)
	{
		if (dst == src || src == null) return;
		EditorTriggerSystem_clear(dst);
		for (int g = 0; g < src->GroupCount; g++) NativeVector.AddPtr(&dst->triggers.groupsVec, TaskGroup_clone(src->GetGroup(g)));
		CopyMissionType(dst->missionType, src->missionType);
	}

	internal static unsafe TaskGroup* EditorTriggerSystem_addGroup(EditorTriggerSystem* ts, std.NativeString* name)
	{
		TaskGroup* g = TaskGroup_new();
		AssignString(&g->item.name, name);
		NativeVector.AddPtr(&ts->triggers.groupsVec, g);
		return g;
	}

	internal static unsafe Task* EditorTriggerSystem_addTask(EditorTriggerSystem* ts, TaskGroup* group, std.NativeString* name)
	{
		Task* t = Task_new();
		AssignString(&t->item.name, name);
		t->item.parent = group;
		NativeVector.AddPtr(&group->tasksVec, t);
		return t;
	}

	/// <summary>Takes a group or task out of the trigger system and frees it.</summary>
	internal static unsafe void EditorTriggerSystem_removeItem(EditorTriggerSystem* ts, TaskTreeItem* item)
	{
		if (item == null) return;
		if (item->IsGroup)
		{
			int i = NativeVector.IndexOfPtr(&ts->triggers.groupsVec, item);
			if (i < 0) return;
			NativeVector.RemoveAt(&ts->triggers.groupsVec, 4, i);
			TaskGroup_free((TaskGroup*)item);
		}
		else
		{
			TaskGroup* g = item->parent;
			int i = g == null ? -1 : NativeVector.IndexOfPtr(&g->tasksVec, item);
			if (i < 0) return;
			NativeVector.RemoveAt(&g->tasksVec, 4, i);
			Task_free((Task*)item);
		}
	}

	/// <summary>Renames references to a building (116), named location (115), game dialog (100) or user area (97) in all tasks (parameter values of that kind and, but for a dialog, location quest marks).</summary>
	internal static unsafe bool EditorTriggerSystem_renameLocation(EditorTriggerSystem* ts, int kind, std.NativeString* oldName, std.NativeString* newName)
	{
		ParameterType pt = kind == 116 ? ParameterType.Building : kind == 115 ? ParameterType.Location : kind == 100 ? ParameterType.DialogName : ParameterType.UserArea;
		bool changed = false;
		for (int g = 0; g < ts->GroupCount; g++)
		{
			TaskGroup* grp = ts->GetGroup(g);
			for (int i = 0; i < grp->TaskCount; i++)
			{
				Task* t = grp->GetTask(i);
				int m = TsStrVecFind(&t->questmarkLocs, oldName);
				if (m >= 0 && pt != ParameterType.DialogName) { AssignString(GetEntryAt28(&t->questmarkLocs, (uint)m), newName); changed = true; }
				for (int k = 0; k < 4; k++) changed |= PvlRename(t->compldPVL[k], pt, oldName, newName);
			}
		}
		return changed;
	}

	static unsafe bool PvlRename(ParameterValueList* p, ParameterType pt, std.NativeString* oldName, std.NativeString* newName)
	{
		if (p == null) return false;
		bool changed = false;
		if (p->value.type == pt && AreStringsEqual(&p->value.strValue, oldName)) { AssignString(&p->value.strValue, newName); changed = true; }
		for (int i = 0; i < ParameterValueList_count(p); i++) changed |= PvlRename(ParameterValueList_get(p, i), pt, oldName, newName);
		return changed;
	}

	// ---- mission type ----

	static unsafe void VictoryTypeConstruct(VictoryType* v)
	{
		byte* p = (byte*)v;
		for (int k = 0; k < sizeof(VictoryType); k++) p[k] = 0;
	}

	static unsafe void VictoryTypeDestroy(VictoryType* v)
	{
		FreeEntries28(&v->tasks);
		FreeEntries28(&v->reward.artefacts);
		FreeEntries28(&v->reward.units);
	}

	internal static unsafe MissionType* MissionType_construct(MissionType* mt)
	{
		byte* p = (byte*)mt;
		for (int k = 0; k < sizeof(MissionType); k++) p[k] = 0;
		ConstructString(&mt->startTask);
		ConstructString(&mt->victoryDialog.englishDialog.str);
		ConstructString(&mt->victoryMessage.englishMessage.str);
		ConstructString(&mt->completeDialog.englishDialog.str);
		ConstructString(&mt->completeMessage.englishMessage.str);
		ConstructString(&mt->completeCutScene.cutSceneName);
		ConstructString(&mt->completeCutScene.issueTown);
		return mt;
	}

	internal static unsafe void MissionType_destroy(MissionType* mt)
	{
		VictoryTypeDestroy(&mt->gold);
		VictoryTypeDestroy(&mt->silver);
		VictoryTypeDestroy(&mt->bronze);
		DestroyString(&mt->startTask);
		DestroyString(&mt->victoryDialog.englishDialog.str);
		DestroyString(&mt->victoryMessage.englishMessage.str);
		DestroyString(&mt->completeDialog.englishDialog.str);
		DestroyString(&mt->completeMessage.englishMessage.str);
		DestroyString(&mt->completeCutScene.cutSceneName);
		DestroyString(&mt->completeCutScene.issueTown);
	}

	/// <summary>Copy constructor into raw memory of 404 bytes.</summary>
	internal static unsafe MissionType* CopyConstructMissionType(MissionType* mem, MissionType* src)
	{
		MissionType_construct(mem);
		return CopyMissionType(mem, src);
	}

	// ---- scenario ----

	/// <summary>
	/// Switches a task's player: the next team (in faction order, each team named once by its first
	/// faction, wrapping round) after playerType; a player type that is no team gets the first one.
	/// Without factions playerType comes back unchanged.
	/// </summary>
	internal static unsafe int ScenarioTeam_get_head_team_rel_type(Logic.ScenarioFractions* fractions, int playerType)
	{
		System.Collections.Generic.List<int> teams = new System.Collections.Generic.List<int>();
		for (int i = 0; i < fractions->Count; i++)
			if (!teams.Contains(fractions->At(i)->team)) teams.Add(fractions->At(i)->team);
		if (teams.Count == 0) return playerType;
		return teams[(teams.IndexOf(playerType) + 1) % teams.Count];
	}

}

// Stands in for the game's TriggerSystem serialisation: triggers, tasks and the mission type as XML
// text (clipboard, map file) and the XGML graph export of the task tree.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using TriggerSystem;
using TriggerSystem.TaskTree;

internal sealed partial class Module1
{
	static string XmlText(XmlDocument x)
	{
		StringWriter w = new StringWriter(CultureInfo.InvariantCulture);
		XmlWriterSettings st = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
		using (XmlWriter xw = XmlWriter.Create(w, st)) x.Save(xw);
		return w.ToString();
	}

	static XmlElement XmlRoot(string text)
	{
		int start = text == null ? -1 : text.IndexOf('<');
		if (start < 0) return null;
		XmlDocument x = new XmlDocument();
		try { x.LoadXml(text.Substring(start)); }
		catch (XmlException) { return null; }
		return x.DocumentElement;
	}

	static int XInt(XmlElement e, string name)
	{
		int v;
		return int.TryParse(e.GetAttribute(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
	}

	static string IStr(int v) { return v.ToString(CultureInfo.InvariantCulture); }

	static unsafe void XSet(std.NativeString* s, XmlElement e, string name) { AssignString(s, e.GetAttribute(name)); }

	// ---- parameter trees ----

	static unsafe XmlElement PvlToXml(ParameterValueList* p, XmlDocument x, string tag)
	{
		XmlElement e = x.CreateElement(tag);
		e.SetAttribute("type", p->value.type.ToString());
		e.SetAttribute("name", ToStringFromEntry(&p->value.name));
		e.SetAttribute("int", IStr(p->value.intValue));
		e.SetAttribute("str", ToStringFromEntry(&p->value.strValue));
		for (int i = 0; i < ParameterValueList_count(p); i++) e.AppendChild(PvlToXml(ParameterValueList_get(p, i), x, "P"));
		return e;
	}

	static unsafe ParameterValueList* PvlFromXml(XmlElement e)
	{
		ParameterType t;
		if (!Enum.TryParse(e.GetAttribute("type"), out t)) t = ParameterType.None;
		ParameterValueList* p = ParameterValueList_new(t);
		XSet(&p->value.name, e, "name");
		XSet(&p->value.strValue, e, "str");
		p->value.intValue = XInt(e, "int");
		foreach (XmlNode c in e.ChildNodes)
			if (c is XmlElement ce && ce.Name == "P") ParameterValueList_add(p, PvlFromXml(ce));
		return p;
	}

	// ---- tasks and groups ----

	static readonly string[] PvlTags = { "ConditionsSuccess", "ConditionsFail", "ActionsSuccess", "ActionsFail" };

	static unsafe XmlElement TaskToXml(Task* t, XmlDocument x)
	{
		XmlElement e = x.CreateElement("Task");
		e.SetAttribute("name", ToStringFromEntry(&t->item.name));
		e.SetAttribute("comment", ToStringFromEntry(&t->item.comment));
		e.SetAttribute("active", t->active ? "1" : "0");
		e.SetAttribute("player", IStr(t->playerType));
		e.SetAttribute("awaitTrn", IStr(t->awaitTrn));
		e.SetAttribute("timeCounter", IStr(t->timeCounter));
		e.SetAttribute("questType", IStr(t->questType.type));
		e.SetAttribute("locName", ToStringFromEntry(&t->locName));
		e.SetAttribute("locDesc", ToStringFromEntry(&t->locDesc));
		for (int i = 0; i < t->QuestmarkUnitCount; i++) { XmlElement m = x.CreateElement("MarkUnit"); m.SetAttribute("name", ToStringFromEntry(t->QuestmarkUnit(i))); e.AppendChild(m); }
		for (int i = 0; i < t->QuestmarkLocCount; i++) { XmlElement m = x.CreateElement("MarkLoc"); m.SetAttribute("name", ToStringFromEntry(t->QuestmarkLoc(i))); e.AppendChild(m); }
		for (int k = 0; k < 4; k++) if (t->compldPVL[k] != null) e.AppendChild(PvlToXml(t->compldPVL[k], x, PvlTags[k]));
		return e;
	}

	static unsafe Task* TaskFromXml(XmlElement e)
	{
		Task* t = Task_new();
		XSet(&t->item.name, e, "name");
		XSet(&t->item.comment, e, "comment");
		t->active = e.GetAttribute("active") != "0";
		t->playerType = XInt(e, "player");
		t->awaitTrn = XInt(e, "awaitTrn");
		t->timeCounter = XInt(e, "timeCounter");
		t->questType.type = XInt(e, "questType");
		XSet(&t->locName, e, "locName");
		XSet(&t->locDesc, e, "locDesc");
		foreach (XmlNode c in e.ChildNodes)
		{
			XmlElement ce = c as XmlElement;
			if (ce == null) continue;
			if (ce.Name == "MarkUnit") TsStrVecAdd(&t->questmarkUnits, ce.GetAttribute("name"));
			else if (ce.Name == "MarkLoc") TsStrVecAdd(&t->questmarkLocs, ce.GetAttribute("name"));
			else
			{
				int k = Array.IndexOf(PvlTags, ce.Name);
				if (k < 0) continue;
				ParameterValueList_free(t->compldPVL[k]);
				t->compldPVL[k] = PvlFromXml(ce);
			}
		}
		return t;
	}

	static unsafe XmlElement GroupToXml(TaskGroup* g, XmlDocument x)
	{
		XmlElement e = x.CreateElement("Group");
		e.SetAttribute("name", ToStringFromEntry(&g->item.name));
		e.SetAttribute("comment", ToStringFromEntry(&g->item.comment));
		for (int i = 0; i < g->TaskCount; i++) e.AppendChild(TaskToXml(g->GetTask(i), x));
		return e;
	}

	static unsafe TaskGroup* GroupFromXml(XmlElement e)
	{
		TaskGroup* g = TaskGroup_new();
		XSet(&g->item.name, e, "name");
		XSet(&g->item.comment, e, "comment");
		foreach (XmlNode c in e.ChildNodes)
			if (c is XmlElement ce && ce.Name == "Task")
			{
				Task* t = TaskFromXml(ce);
				t->item.parent = g;
				NativeVector.AddPtr(&g->tasksVec, t);
			}
		return g;
	}

	// ---- mission type ----

	static unsafe void StrVecToXml(std.StringVector* vec, XmlElement e, string tag)
	{
		for (uint i = 0; i < CountEntries28(vec); i++)
		{
			XmlElement m = e.OwnerDocument.CreateElement(tag);
			m.SetAttribute("name", ToStringFromEntry(GetEntryAt28(vec, i)));
			e.AppendChild(m);
		}
	}

	static unsafe void StrVecFromXml(std.StringVector* vec, XmlElement e, string tag)
	{
		FreeEntries28(vec);
		foreach (XmlNode c in e.ChildNodes)
			if (c is XmlElement ce && ce.Name == tag) TsStrVecAdd(vec, ce.GetAttribute("name"));
	}

	static unsafe XmlElement VictoryToXml(VictoryType* v, XmlDocument x, string tag)
	{
		XmlElement e = x.CreateElement(tag);
		e.SetAttribute("type", IStr(v->type));
		e.SetAttribute("time", IStr(v->time));
		e.SetAttribute("gold", IStr(v->reward.gold));
		StrVecToXml(&v->tasks, e, "Task");
		StrVecToXml(&v->reward.artefacts, e, "Artefact");
		StrVecToXml(&v->reward.units, e, "Unit");
		return e;
	}

	static unsafe void VictoryFromXml(VictoryType* v, XmlElement e)
	{
		if (e == null) return;
		v->type = XInt(e, "type");
		v->time = XInt(e, "time");
		v->reward.gold = XInt(e, "gold");
		StrVecFromXml(&v->tasks, e, "Task");
		StrVecFromXml(&v->reward.artefacts, e, "Artefact");
		StrVecFromXml(&v->reward.units, e, "Unit");
	}

	static unsafe XmlElement MissionToXml(MissionType* m, XmlDocument x)
	{
		XmlElement e = x.CreateElement("Mission");
		e.SetAttribute("type", IStr(m->type));
		e.SetAttribute("flags", IStr(m->flags));
		e.SetAttribute("startTask", ToStringFromEntry(&m->startTask));
		e.AppendChild(VictoryToXml(&m->gold, x, "Gold"));
		e.AppendChild(VictoryToXml(&m->silver, x, "Silver"));
		e.AppendChild(VictoryToXml(&m->bronze, x, "Bronze"));
		e.SetAttribute("victoryDialog", m->victoryDialog.enabled ? "1" : "0");
		e.SetAttribute("victoryDialogName", ToStringFromEntry(&m->victoryDialog.englishDialog.str));
		e.SetAttribute("victoryMessage", m->victoryMessage.enabled ? "1" : "0");
		e.SetAttribute("victoryMessageText", ToStringFromEntry(&m->victoryMessage.englishMessage.str));
		e.SetAttribute("completeDialog", m->completeDialog.enabled ? "1" : "0");
		e.SetAttribute("completeDialogName", ToStringFromEntry(&m->completeDialog.englishDialog.str));
		e.SetAttribute("completeMessage", m->completeMessage.enabled ? "1" : "0");
		e.SetAttribute("completeMessageText", ToStringFromEntry(&m->completeMessage.englishMessage.str));
		e.SetAttribute("cutScene", m->completeCutScene.enabled ? "1" : "0");
		e.SetAttribute("cutSceneName", ToStringFromEntry(&m->completeCutScene.cutSceneName));
		e.SetAttribute("cutSceneTown", ToStringFromEntry(&m->completeCutScene.issueTown));
		return e;
	}

	static unsafe void MissionFromXml(MissionType* m, XmlElement e)
	{
		m->type = XInt(e, "type");
		m->flags = XInt(e, "flags");
		XSet(&m->startTask, e, "startTask");
		VictoryFromXml(&m->gold, e["Gold"]);
		VictoryFromXml(&m->silver, e["Silver"]);
		VictoryFromXml(&m->bronze, e["Bronze"]);
		m->victoryDialog.enabled = e.GetAttribute("victoryDialog") == "1";
		XSet(&m->victoryDialog.englishDialog.str, e, "victoryDialogName");
		m->victoryMessage.enabled = e.GetAttribute("victoryMessage") == "1";
		XSet(&m->victoryMessage.englishMessage.str, e, "victoryMessageText");
		m->completeDialog.enabled = e.GetAttribute("completeDialog") == "1";
		XSet(&m->completeDialog.englishDialog.str, e, "completeDialogName");
		m->completeMessage.enabled = e.GetAttribute("completeMessage") == "1";
		XSet(&m->completeMessage.englishMessage.str, e, "completeMessageText");
		m->completeCutScene.enabled = e.GetAttribute("cutScene") == "1";
		XSet(&m->completeCutScene.cutSceneName, e, "cutSceneName");
		XSet(&m->completeCutScene.issueTown, e, "cutSceneTown");
	}

	// ---- trigger system text ----

	/// <summary>A group (with its tasks) or a task as XML text, for the clipboard.</summary>
	internal static unsafe string EditorTriggerSystem_itemToText(EditorTriggerSystem* ts, TaskTreeItem* item)
	{
		XmlDocument x = new XmlDocument();
		x.AppendChild(item->IsGroup ? GroupToXml((TaskGroup*)item, x) : TaskToXml((Task*)item, x));
		return XmlText(x);
	}

	static unsafe string UniqueName(EditorTriggerSystem* ts, string name, bool group)
	{
		string candidate = name;
		std.NativeString* s = (std.NativeString*)@new((uint)sizeof(std.NativeString));
		ConstructString(s);
		for (int n = 2; ; n++)
		{
			AssignString(s, candidate);
			bool taken = group ? EditorTriggerSystem_findGroup(&ts->triggers, s) != null : EditorTriggerSystem_findTask(&ts->triggers, s) != null;
			if (!taken) break;
			candidate = name + " (" + IStr(n) + ")";
		}
		DestroyString(s);
		@delete(s);
		return candidate;
	}

	/// <summary>
	/// Adds the group or task in text (from EditorTriggerSystem_itemToText) to ts: a group at the
	/// end, a task into target. Taken names get " (2)", " (3)"... Returns the new item, or null when
	/// text holds neither or a task comes with no target.
	/// </summary>
	internal static unsafe TaskTreeItem* EditorTriggerSystem_pasteText(EditorTriggerSystem* ts, string text, TaskGroup* target)
	{
		XmlElement e = XmlRoot(text);
		if (e == null) return null;
		if (e.Name == "Group")
		{
			TaskGroup* g = GroupFromXml(e);
			AssignString(&g->item.name, UniqueName(ts, ToStringFromEntry(&g->item.name), true));
			for (int i = 0; i < g->TaskCount; i++)
				AssignString(&g->GetTask(i)->item.name, UniqueName(ts, ToStringFromEntry(&g->GetTask(i)->item.name), false));
			NativeVector.AddPtr(&ts->triggers.groupsVec, g);
			return &g->item;
		}
		if (e.Name != "Task" || target == null) return null;
		Task* t = TaskFromXml(e);
		AssignString(&t->item.name, UniqueName(ts, ToStringFromEntry(&t->item.name), false));
		t->item.parent = target;
		NativeVector.AddPtr(&target->tasksVec, t);
		return &t->item;
	}

	/// <summary>The whole trigger system (groups, tasks, mission type) as XML text, for the map file.</summary>
	internal static unsafe string EditorTriggerSystem_toText(EditorTriggerSystem* ts)
	{
		XmlDocument x = new XmlDocument();
		XmlElement root = x.CreateElement("Triggers");
		x.AppendChild(root);
		root.AppendChild(MissionToXml(ts->missionType, x));
		for (int g = 0; g < ts->GroupCount; g++) root.AppendChild(GroupToXml(ts->GetGroup(g), x));
		return XmlText(x);
	}

	/// <summary>Replaces the content of ts with text from EditorTriggerSystem_toText; false (ts emptied) when it is not such text.</summary>
	internal static unsafe bool EditorTriggerSystem_fromText(EditorTriggerSystem* ts, string text)
	{
		EditorTriggerSystem_clear(ts);
		MissionType_destroy(ts->missionType);
		MissionType_construct(ts->missionType);
		XmlElement e = XmlRoot(text);
		if (e == null || e.Name != "Triggers") return false;
		foreach (XmlNode c in e.ChildNodes)
		{
			XmlElement ce = c as XmlElement;
			if (ce == null) continue;
			if (ce.Name == "Mission") MissionFromXml(ts->missionType, ce);
			else if (ce.Name == "Group") NativeVector.AddPtr(&ts->triggers.groupsVec, GroupFromXml(ce));
		}
		return true;
	}

	static unsafe void PvlCollectStrings(ParameterValueList* p, System.Collections.Generic.List<string> into)
	{
		if (p == null) return;
		if (p->value.type == ParameterType.String) into.Add(ToStringFromEntry(&p->value.strValue));
		for (int i = 0; i < ParameterValueList_count(p); i++) PvlCollectStrings(ParameterValueList_get(p, i), into);
	}

	/// <summary>
	/// The task tree as an XGML graph (yEd): one node per group and task, an edge from each group
	/// to its tasks and from a task to every task its actions name.
	/// </summary>
	internal static unsafe string EditorTriggerSystem_exportXGML(EditorTriggerSystem* ts)
	{
		XmlDocument x = new XmlDocument();
		XmlElement root = x.CreateElement("section");
		root.SetAttribute("name", "xgml");
		x.AppendChild(root);
		XmlElement graph = x.CreateElement("section");
		graph.SetAttribute("name", "graph");
		root.AppendChild(graph);
		System.Collections.Generic.Dictionary<string, int> taskIds = new System.Collections.Generic.Dictionary<string, int>();
		int id = 0;
		Action<int, string> node = (nid, label) =>
		{
			XmlElement n = x.CreateElement("section");
			n.SetAttribute("name", "node");
			XmlAttr(n, "id", "int", IStr(nid));
			XmlAttr(n, "label", "String", label);
			graph.AppendChild(n);
		};
		Action<int, int> edge = (from, to) =>
		{
			XmlElement n = x.CreateElement("section");
			n.SetAttribute("name", "edge");
			XmlAttr(n, "source", "int", IStr(from));
			XmlAttr(n, "target", "int", IStr(to));
			graph.AppendChild(n);
		};
		int[] groupIds = new int[ts->GroupCount];
		for (int g = 0; g < ts->GroupCount; g++)
		{
			TaskGroup* grp = ts->GetGroup(g);
			groupIds[g] = id;
			node(id++, ToStringFromEntry(&grp->item.name));
			for (int i = 0; i < grp->TaskCount; i++)
			{
				string name = ToStringFromEntry(&grp->GetTask(i)->item.name);
				taskIds[name] = id;
				node(id, name);
				edge(groupIds[g], id++);
			}
		}
		for (int g = 0; g < ts->GroupCount; g++)
		{
			TaskGroup* grp = ts->GetGroup(g);
			for (int i = 0; i < grp->TaskCount; i++)
			{
				Task* t = grp->GetTask(i);
				System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
				PvlCollectStrings(t->actPVL[0], names);
				PvlCollectStrings(t->actPVL[1], names);
				int to;
				foreach (string n in names)
					if (taskIds.TryGetValue(n, out to)) edge(taskIds[ToStringFromEntry(&t->item.name)], to);
			}
		}
		return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + XmlText(x);
	}

	static void XmlAttr(XmlElement section, string key, string type, string value)
	{
		XmlElement a = section.OwnerDocument.CreateElement("attribute");
		a.SetAttribute("key", key);
		a.SetAttribute("type", type);
		a.InnerText = value;
		section.AppendChild(a);
	}
}

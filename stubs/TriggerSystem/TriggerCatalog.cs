// Stands in for the game's TriggerSystem function tables: which conditions and actions exist, their
// category and the parameters each takes. Read from DataTools/MapEditor2/Triggers.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace TriggerSystem
{
	/// <summary>A parameter a function takes: its key, type and (for Enum) the allowed value keys.</summary>
	public class TriggerParamInfo
	{
		public string name;
		public ParameterType type;
		public string[] values;
	}

	/// <summary>A condition (listType 0) or action (1): key, category and parameters.</summary>
	public class TriggerFunctionInfo
	{
		public string name;
		public string category;
		public int listType;
		public ParameterType type;
		public List<TriggerParamInfo> parameters = new List<TriggerParamInfo>();
	}

	public static unsafe class TriggerCatalog
	{
		public const string FileName = "DataTools/MapEditor2/Triggers.xml";
		static List<TriggerFunctionInfo> functions;

		/// <summary>All functions in file order (loaded on first use; none when the file is missing).</summary>
		public static List<TriggerFunctionInfo> Functions
		{
			get
			{
				if (functions == null) Load(FileName);
				return functions;
			}
		}

		/// <summary>
		/// Reads &lt;Triggers&gt;&lt;Condition|Action name category&gt;&lt;Param name type values/&gt;...
		/// </summary>
		public static void Load(string file)
		{
			functions = new List<TriggerFunctionInfo>();
			if (!File.Exists(file)) return;
			XmlDocument x = new XmlDocument();
			x.Load(file);
			foreach (XmlNode n in x.DocumentElement.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e == null) continue;
				TriggerFunctionInfo f = new TriggerFunctionInfo();
				f.listType = e.Name == "Action" ? 1 : 0;
				f.type = e.HasAttribute("type") ? (ParameterType)Enum.Parse(typeof(ParameterType), e.GetAttribute("type")) : f.listType == 1 ? ParameterType.Action : ParameterType.Condition;
				f.name = e.GetAttribute("name");
				f.category = e.GetAttribute("category");
				foreach (XmlNode pn in e.ChildNodes)
				{
					XmlElement p = pn as XmlElement;
					if (p == null) continue;
					TriggerParamInfo pi = new TriggerParamInfo();
					pi.name = p.GetAttribute("name");
					pi.type = (ParameterType)Enum.Parse(typeof(ParameterType), p.GetAttribute("type"));
					pi.values = p.HasAttribute("values") ? p.GetAttribute("values").Split(',') : new string[0];
					f.parameters.Add(pi);
				}
				functions.Add(f);
			}
		}

		/// <summary>The functions of one list: 0 conditions, 1 actions.</summary>
		public static List<TriggerFunctionInfo> ForList(int listType)
		{
			return Functions.FindAll(f => f.listType == listType);
		}

		public static TriggerFunctionInfo Find(string name)
		{
			return Functions.Find(f => f.name == name);
		}

		/// <summary>The function a condition/action node stands for (by its name key), or null.</summary>
		public static TriggerFunctionInfo Find(ParameterValueList* node)
		{
			return Find(new string(Module1.GetCString(&node->value.name)));
		}

		/// <summary>The parameter description of the index-th child of a function node, or null.</summary>
		public static TriggerParamInfo ParamOf(ParameterValueList* node, int index)
		{
			TriggerFunctionInfo f = Find(node);
			return f == null || index < 0 || index >= f.parameters.Count ? null : f.parameters[index];
		}

		/// <summary>Sets a new node to the first function of its list.</summary>
		public static void ApplyDefault(ParameterValueList* node, int listType)
		{
			List<TriggerFunctionInfo> list = ForList(listType);
			if (list.Count > 0) SetFunction(node, list[0]);
		}

		/// <summary>
		/// Makes node the function f: its name and type, and one child per parameter. Children of
		/// the same name and type keep their values; a Logic function keeps all children.
		/// </summary>
		public static void SetFunction(ParameterValueList* node, TriggerFunctionInfo f)
		{
			Module1.AssignString(&node->value.name, f.name);
			node->value.type = f.type;
			if (f.type == ParameterType.Logic) return;
			int n = Module1.ParameterValueList_count(node);
			ParameterValueList*[] old = new ParameterValueList*[n];
			for (int i = 0; i < n; i++) old[i] = Module1.ParameterValueList_get(node, i);
			for (int i = 0; i < n; i++) Module1.ParameterValueList_remove(node, old[i]);
			foreach (TriggerParamInfo p in f.parameters)
			{
				ParameterValueList* c = null;
				for (int i = 0; i < n; i++)
					if (old[i] != null && old[i]->value.type == p.type && new string(Module1.GetCString(&old[i]->value.name)) == p.name)
					{
						c = old[i];
						old[i] = null;
						break;
					}
				if (c == null)
				{
					c = Module1.ParameterValueList_new(p.type);
					Module1.AssignString(&c->value.name, p.name);
				}
				Module1.ParameterValueList_add(node, c);
			}
			for (int i = 0; i < n; i++) Module1.ParameterValueList_free(old[i]);
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Localization
{
	delegate void LocManagerEvent();

	/// <summary>
	/// Resolves "#key" UI text from the table DataTools/MapEditor2/Localization.txt
	/// (lines "key&lt;TAB&gt;text", ';' starts a comment, "\n" in a text is a line break).
	/// A key with no entry is shown as written.
	/// </summary>
	class EditorLocManager
	{
		public const string TableFile = "DataTools/MapEditor2/Localization.txt";

		static readonly EditorLocManager instance = new EditorLocManager();
		static readonly Regex keyToken = new Regex(@"#[A-Za-z0-9_]+");

		readonly Dictionary<string, string> table = new Dictionary<string, string>();
		// original (#key) texts of everything localized, so Reload can apply a changed table
		readonly ConditionalWeakTable<object, Dictionary<string, string>> originals = new ConditionalWeakTable<object, Dictionary<string, string>>();

		public static EditorLocManager Get
		{
			get { return instance; }
		}

		// raised after the table was read again
		public event LocManagerEvent OnAfterManagerReload;

		EditorLocManager()
		{
			Load();
		}

		void Load()
		{
			table.Clear();
			if (!File.Exists(TableFile))
				return;
			foreach (string line in File.ReadAllLines(TableFile, Encoding.UTF8))
			{
				if (line.Length == 0 || line[0] == ';')
					continue;
				int tab = line.IndexOf('\t');
				if (tab <= 0)
					continue;
				string key = line.Substring(0, tab).Trim().TrimStart('#');
				table[key] = line.Substring(tab + 1).Replace("\\n", "\n");
			}
		}

		/// <summary>Reads the table again, re-localizes the open forms and notifies listeners.</summary>
		public void Reload()
		{
			Load();
			foreach (Form f in Application.OpenForms)
				LocalizeControl(f, null);
			if (OnAfterManagerReload != null)
				OnAfterManagerReload();
		}

		bool TryGet(string key, out string text)
		{
			return table.TryGetValue(key.TrimStart('#'), out text);
		}

		/// <summary>Replaces every #key token in the text; tokens with no entry stay as written.</summary>
		public string LocalizeEditorUI(string text)
		{
			if (text == null || text.IndexOf('#') < 0)
				return text;
			return keyToken.Replace(text, m => { string t; return TryGet(m.Value, out t) ? t : m.Value; });
		}

		/// <summary>
		/// The entry of one whole key ("#key" or "key"). With no entry: the key as written, or ""
		/// when emptyIfMissing. asText localizes the #key tokens inside the text instead.
		/// </summary>
		public string GetLocalized(string key, bool asText, bool emptyIfMissing)
		{
			if (asText)
				return LocalizeEditorUI(key);
			string t;
			if (key != null && TryGet(key, out t))
				return t;
			return emptyIfMissing ? "" : key;
		}

		public unsafe string GetLocalized(std.NativeString* key, bool asText, bool emptyIfMissing)
		{
			return GetLocalized(new string(Module1.GetCString(key)), asText, emptyIfMissing);
		}

		/// <summary>All keys of the table, sorted.</summary>
		public string[] GetKeys()
		{
			string[] keys = new string[table.Count];
			table.Keys.CopyTo(keys, 0);
			Array.Sort(keys, StringComparer.Ordinal);
			return keys;
		}

		public void LocalizeForm(Form form, ToolTip toolTip)
		{
			LocalizeControl(form, toolTip);
		}

		/// <summary>Localizes a control, its children, menus, tool bar buttons, list columns and tooltips.</summary>
		public void LocalizeControl(Control control, ToolTip toolTip)
		{
			Set(control, "Text", control.Text, v => control.Text = v);
			if (toolTip != null)
			{
				string tip = toolTip.GetToolTip(control);
				if (!string.IsNullOrEmpty(tip))
					Set(control, "Tip", tip, v => toolTip.SetToolTip(control, v));
			}
			Form form = control as Form;
			if (form != null && form.Menu != null)
				LocalizeMenu(form.Menu.MenuItems);
			if (control.ContextMenu != null)
				LocalizeMenu(control.ContextMenu.MenuItems);
			ToolBar bar = control as ToolBar;
			if (bar != null)
				foreach (ToolBarButton button in bar.Buttons)
				{
					Set(button, "Text", button.Text, v => button.Text = v);
					Set(button, "Tip", button.ToolTipText, v => button.ToolTipText = v);
				}
			ToolStrip strip = control as ToolStrip;
			if (strip != null)
				LocalizeItems(strip.Items);
			ListView list = control as ListView;

			if (list != null)
				foreach (ColumnHeader column in list.Columns)
					Set(column, "Text", column.Text, v => column.Text = v);
			foreach (Control child in control.Controls)
				LocalizeControl(child, toolTip);
		}

		void LocalizeMenu(Menu.MenuItemCollection items)
		{
			foreach (MenuItem item in items)
			{
				Set(item, "Text", item.Text, v => item.Text = v);
				LocalizeMenu(item.MenuItems);
			}
		}

		void LocalizeItems(ToolStripItemCollection items)
		{
			foreach (ToolStripItem item in items)
			{
				Set(item, "Text", item.Text, v => item.Text = v);
				Set(item, "Tip", item.ToolTipText, v => item.ToolTipText = v);
				ToolStripDropDownItem drop = item as ToolStripDropDownItem;
				if (drop != null)
					LocalizeItems(drop.DropDownItems);
			}
		}

		// localizes one text of an object, remembering its first (key) form
		void Set(object owner, string what, string current, Action<string> apply)
		{
			Dictionary<string, string> texts = originals.GetOrCreateValue(owner);
			string original, shown;
			// text set by the program since the last localization replaces the remembered one
			if (!texts.TryGetValue(what, out original) || !texts.TryGetValue(what + "!", out shown) || shown != current)
			{
				if (string.IsNullOrEmpty(current) || current.IndexOf('#') < 0)
				{
					texts.Remove(what);
					return;
				}
				texts[what] = original = current;
			}
			string text = LocalizeEditorUI(original);
			texts[what + "!"] = text;
			if (text != current)
				apply(text);
		}
	}
}

/// <summary>"#key text".Translate() localizes the #key tokens of a text.</summary>
static class LocExtensions
{
	public static string Translate(this string s)
	{
		return Localization.EditorLocManager.Get.LocalizeEditorUI(s);
	}
}

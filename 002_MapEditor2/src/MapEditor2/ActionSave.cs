using System;
using System.IO;
using System.Windows.Forms;

namespace MapEditor2
{
	/// <summary>Saving the document: Save, Save As, and the "save changes?" question.</summary>
	unsafe class ActionSave
	{
		/// <summary>Writes the map to its file, asking for a name when it has none.</summary>
		public bool ExecuteSave(object sender, EventArgs e, bool isMessageBox)
		{
			MapDocument* doc = Module1.GetMapDocument();
			string name = new string(Module1.GetCString(&doc->name));
			if (name.Length == 0)
				return ExecuteSaveAs(sender, e);
			return SaveTo(name, isMessageBox);
		}

		public bool ExecuteSaveAs(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = Module1.LocalizeUI("#mainMapFiles") + " (*.xml)|*.xml|*.*|*.*";
			dlg.DefaultExt = "xml";
			dlg.FileName = new string(Module1.GetCString(&Module1.GetMapDocument()->name));
			// Mono's dialog would start in ~/Desktop (an error when it is missing): the map's folder, else the maps folder
			string dir = Path.GetDirectoryName(Path.GetFullPath(dlg.FileName.Length != 0 ? dlg.FileName : new string(Module1.GetCString((std.NativeString*)((byte*)Module1.GetEditorConfig() + 56)))));
			dlg.InitialDirectory = Directory.Exists(dir) ? dir : Directory.GetCurrentDirectory();
			if (dlg.ShowDialog(MapEditor.Get.GetMainF()) != DialogResult.OK)
				return false;
			return SaveTo(dlg.FileName, true);
		}

		bool SaveTo(string path, bool isMessageBox)
		{
			// the editors work on copies: their state is what gets written
			MapDocument* doc = Module1.GetMapDocument();
			if (MapEditor.Get.TriggerEditorSys != null)
				doc->triggers.Copy(MapEditor.Get.TriggerEditorSys.Triggers);
			if (MapEditor.Get.DialogEditorSys != null)
				doc->dialogs.Copy(MapEditor.Get.DialogEditorSys.Dialogs);
			string error = Module1.SaveMapFile(doc, path);
			if (error != null)
			{
				if (isMessageBox)
					Module1.ShowMessageBox(error, Module1.LocalizeUI("#mainSaveError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			MapEditor.Get.AppMRUList->Add(path);
			MapEditor.Get.FireSave();
			MapEditor.Get.DoUpdateCaptions();
			return true;
		}

		/// <summary>
		/// Asks whether to save a modified map: Yes saves (Cancel when the save fails), No goes on.
		/// Returns the answer as DialogResult number; OK (1) when there is nothing to save.
		/// </summary>
		public int CheckMapSave()
		{
			return (int)Ask(Module1.LocalizeUI("#mainCaption"), Module1.LocalizeUI("#mainSaveChanges"));
		}

		/// <summary>Same question with the caller's texts; false only when the user cancels.</summary>
		public bool CheckMapSave(string caption, string text)
		{
			return Ask(caption, text) != DialogResult.Cancel;
		}

		DialogResult Ask(string caption, string text)
		{
			if (!Module1.HasDocumentChanges(Module1.GetMapDocument()))
				return DialogResult.OK;
			DialogResult r = Module1.ShowMessageBox(text, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			if (r == DialogResult.Yes)
			{
				MapEditor.Get.Save(true);
				if (Module1.HasDocumentChanges(Module1.GetMapDocument()))
					return DialogResult.Cancel;
			}
			return r;
		}
	}
}

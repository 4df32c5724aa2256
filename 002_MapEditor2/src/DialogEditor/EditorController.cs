/*
 * Keeps the native dialog list being edited and the index of the selected dialog, and turns
 * editing actions on dialogs, slots and messages into changes to that list followed by change
 * events. Views subscribe to the five events. The Fire methods cascade: a list change also raises
 * the active-dialog, name, slot and message events, in that order. Slot and message operations act
 * on the dialog from GetSelectedDialog and do nothing when no valid dialog is selected. Clipboard
 * operations store a dialog as text behind a fixed header.
 */
using System;
using System.Security.Permissions;
using System.Windows.Forms;
using GameDialogs;
using MapEditor2;
using Localization;

using std;

namespace DialogEditor
{
	public delegate void ControllerEvent();

	[UIPermission(SecurityAction.Demand, Unrestricted = true)]
	unsafe class EditorController
	{
		public EditorController(DialogsList* _dialogs)
		{
			dialogs = _dialogs;
			currentDialog = -1;

			OnDialogListChanged = null;
			OnActiveDialogChanged = null;
			OnDialogNameChanged = null;
			OnSlotListChanged = null;
			OnMessageListChanged = null;

			// After a localization reload, every view of the active dialog is refreshed, because
			// FireActiveDialogChanged also raises the name, slot and message events.
			EditorLocManager.Get.OnAfterManagerReload += FireActiveDialogChanged;
		}

		public void OnNewDocument()
		{
			// Selects the first dialog, or -1 when the list is empty: a count of 0 gives Min(0,
			// -1) = -1.
			currentDialog = Math.Min(0, dialogs->count - 1);
			FireDialogListChanged();
		}

		public void OnLoadDocument()
		{
			currentDialog = Math.Min(0, dialogs->count - 1);
			FireDialogListChanged();
		}

		public void OnSaveDocument()
		{
			// The document gets the edited dialogs before it is written.
			Module1.GetMapDocument()->dialogs.Copy(dialogs);
		}

		// Events to control dialogs
		public event ControllerEvent OnDialogListChanged;
		public event ControllerEvent OnActiveDialogChanged;
		public event ControllerEvent OnDialogNameChanged;
		public event ControllerEvent OnSlotListChanged;
		public event ControllerEvent OnMessageListChanged;

		// Methods to change the current selected item
		// Dialog
		public void SelectDialog(int index)
		{
			// Reselecting the same index raises no events. An out-of-range index is stored as is;
			// GetSelectedDialog then returns null, so later edits do nothing.
			if(index == currentDialog)
				return;

			currentDialog = index;
			FireActiveDialogChanged();
		}
		
		// Change the current dialog name
		public void OnDialogNameChanging(NativeString *new_name)
		{
			if ((currentDialog < 0) || (currentDialog >= dialogs->count))
			{
				return;
			}

			Dialog* dialog = dialogs->dialogs + currentDialog;

			if (!dialog->nameID.Equals(new_name))
			{
				// A name already used by another dialog is silently rejected, so dialog names stay
				// unique.
				if(DialogsList.IndexOf(dialogs, new_name) == null)
				{
					// Runs before assign, while nameID still holds the old name, so the map editor
					// receives both the old and the new name.
					MapEditor.Get.DoGameDialogNameChanged(&dialog->nameID, new_name);
					dialog->nameID.assign(new_name);

					if (OnDialogNameChanged != null)
					{
						OnDialogNameChanged();
					}
				}
			}
		}

		public Dialog* GetSelectedDialog()
		{
			if ((currentDialog < 0) || (currentDialog >= dialogs->count))
			{
				return null;
			}
			return dialogs->dialogs + currentDialog;
		}

		// Dialogs
		public void AddDialog()
		{
			NativeString* name = Module1.NewNativeString(UniqueName("Dialog"));
			dialogs->Add(name);
			TriggerEditor.TriggerEditorSystem.FreeString(name);
			// The appended dialog becomes the selection.
			currentDialog = dialogs->count - 1;
			FireDialogListChanged();
		}

		public void RemoveDialog()
		{
			if (GetSelectedDialog() == null)
				return;
			dialogs->RemoveAt(currentDialog);
			// The same index now holds the following dialog. If the last dialog was removed, the
			// selection moves to the new last one. For example, removing index 2 of 3 dialogs
			// gives selection 1, and removing the only dialog gives -1.
			currentDialog = Math.Min(currentDialog, dialogs->count - 1);
			FireDialogListChanged();
		}

		// Slots
		public void AddSlot(string name, string unit_name)
		{
			Dialog* dialog = GetSelectedDialog();
			if (dialog == null)
				return;
			DialogSlot* slot = dialog->AddSlot();
			Module1.AssignString(&slot->name, name);
			Module1.AssignString(&slot->unitName, unit_name);
			FireSlotListChanged();
		}

		public void EditSlot(int index, string name, string unit_name)
		{
			Dialog* dialog = GetSelectedDialog();
			if (dialog == null || dialog->Slot(index) == null)
				return;
			Module1.AssignString(&dialog->Slot(index)->name, name);
			Module1.AssignString(&dialog->Slot(index)->unitName, unit_name);
			FireSlotListChanged();
			// The message list is refreshed as well, because messages refer to slots by index.
			FireMessageListChanged();
		}

		/// <summary>
		/// Removes a slot; lines of later slots move down one slot, lines of the removed one go to
		/// slot 0.
		/// </summary>
		public bool DeleteSlot(int index)
		{
			Dialog* dialog = GetSelectedDialog();
			if (dialog == null || dialog->Slot(index) == null)
				return false;
			dialog->RemoveSlot(index);
			// Example: deleting slot 1 from slots 0 to 2 moves lines of slot 1 to slot 0 and lines
			// of slot 2 to slot 1. Lines of slot 0 keep their slot.
			for (int i = 0; i < dialog->MessageCount; i++)
			{
				DialogMessage* message = dialog->Message(i);
				if (message->slot == index)
					message->slot = 0;
				else if (message->slot > index)
					message->slot--;
			}
			FireSlotListChanged();
			return true;
		}

		// Messages
		public void AddMessage(int slot, string text)
		{
			Dialog* dialog = GetSelectedDialog();
			if (dialog == null)
				return;
			DialogMessage* message = dialog->AddMessage();
			message->slot = slot;
			Module1.AssignString(&message->text, text);
			// The new line is appended at the end, so the views focus the last index.
			focusMessage = dialog->MessageCount - 1;
			FireMessageListChanged();
		}

		public void EditMessage(int index, int slot, string text)
		{
			Dialog* dialog = GetSelectedDialog();
			if (dialog == null || dialog->Message(index) == null)
				return;
			dialog->Message(index)->slot = slot;
			Module1.AssignString(&dialog->Message(index)->text, text);
			focusMessage = index;
			FireMessageListChanged();
		}

		public void UpMessage(int index)
		{
			Dialog* dialog = GetSelectedDialog();
			// Index 0 has no line above it, so it cannot move up.
			if (dialog == null || index <= 0 || index >= dialog->MessageCount)
				return;
			dialog->SwapMessages(index, index - 1);
			focusMessage = index - 1;
			FireMessageListChanged();
		}

		public void DownMessage(int index)
		{
			Dialog* dialog = GetSelectedDialog();
			// The last line has nothing below it, so it cannot move down.
			if (dialog == null || index < 0 || index >= dialog->MessageCount - 1)
				return;
			dialog->SwapMessages(index, index + 1);
			focusMessage = index + 1;
			FireMessageListChanged();
		}

		public void DeleteMessage(int index)
		{
			Dialog* dialog = GetSelectedDialog();
			if (dialog == null || dialog->Message(index) == null)
				return;
			dialog->RemoveMessage(index);
			// Focus stays on the same index, which now holds the next line, or moves to the new
			// last line. Deleting the only line gives -1.
			focusMessage = Math.Min(index, dialog->MessageCount - 1);
			FireMessageListChanged();
		}

		/// <summary>
		/// The first free name of the form prefix1, prefix2, ...
		/// </summary>
		string UniqueName(string prefix)
		{
			// Tries prefix1, prefix2, and so on, freeing each temporary native string. For
			// example, if Dialog1 and Dialog2 exist, the result is Dialog3.
			for (int i = 1; ; i++)
			{
				NativeString* name = Module1.NewNativeString(prefix + i);
				bool used = DialogsList.IndexOf(dialogs, name) != null;
				TriggerEditor.TriggerEditorSystem.FreeString(name);
				if (!used)
					return prefix + i;
			}
		}

		const string clipboardHeader = "ContentId=GameDialog\n";

		static string ClipboardText()
		{
			IDataObject data = Clipboard.GetDataObject();
			string text = data != null && data.GetDataPresent(DataFormats.Text) ? data.GetData(DataFormats.Text) as string : null;
			// Text without the header is not treated as a dialog, so CanPaste and
			// PasteFromClipboard ignore it.
			return text != null && text.StartsWith(clipboardHeader) ? text : null;
		}

		public void CutToClipboard()
		{
			if (GetSelectedDialog() == null)
				return;
			// The copy must happen before RemoveDialog, which changes the selection.
			CopyToClipboard();
			RemoveDialog();
		}

		public void CopyToClipboard()
		{
			Dialog* dialog = GetSelectedDialog();
			if (dialog == null)
				return;
			// Passing true leaves the data on the clipboard after the application exits.
			Clipboard.SetDataObject(clipboardHeader + Module1.Dialog_toText(dialog), true);
			FireActiveDialogChanged();
		}

		/// <summary>
		/// Inserts the dialog on the clipboard after the selected one; a name in use gets a number
		/// appended.
		/// </summary>
		public void PasteFromClipboard()
		{
			string text = ClipboardText();
			if (text == null)
				return;
			// Inserts right after the selection. With no selection (-1), the dialog goes to index
			// 0.
			int pos = currentDialog + 1;
			Dialog* dialog = Module1.Dialog_fromText(dialogs, text.Substring(clipboardHeader.Length), pos);
			// When no dialog is produced, the selection stays as it was and no events are raised.
			if (dialog == null)
				return;
			NativeString* name = &dialog->nameID;
			// Compares against every other dialog, skipping the pasted one at pos. For example,
			// pasting "Intro" when "Intro" already exists renames it to "Intro1", or to the next
			// free number.
			for (int i = 0; i < dialogs->count; i++)
			{
				if (i != pos && dialogs->dialogs[i].nameID.Equals(name))
				{
					Module1.AssignString(name, UniqueName(new string(name->c_str())));
					break;
				}
			}
			currentDialog = pos;
			FireDialogListChanged();
		}

		public DialogsList* GetDialogList()
		{
			return dialogs;
		}

		public int GetSelectedDialogIndex()
		{
			return currentDialog;
		}



		public bool CanPaste()
		{
			return ClipboardText() != null;
		}

		// Dispatch information about the changes of the dialogs
		void FireDialogListChanged()
		{
			if(OnDialogListChanged != null)
				OnDialogListChanged();

			FireActiveDialogChanged();
		}

		void FireActiveDialogChanged()
		{
			if(OnActiveDialogChanged != null)
				OnActiveDialogChanged();

			if(OnDialogNameChanged != null)
				OnDialogNameChanged();

			FireSlotListChanged();
			FireMessageListChanged();
		}

		void FireSlotListChanged()
		{
			if(OnSlotListChanged != null)
				OnSlotListChanged();
		}

		void FireMessageListChanged()
		{
			if(OnMessageListChanged != null)
				OnMessageListChanged();
		}

        ////////////////////////////////////////
		//// Private data
		DialogsList* dialogs;
		/// <summary>
		/// -1 means no dialog is selected. SelectDialog may also store an out-of-range index, which
		/// GetSelectedDialog treats as no selection.
		/// </summary>
		int currentDialog;
		// Line the views select after the next message list change (-1: keep the selection).
		public int focusMessage = -1;
	}; // end class
} // end DialogEditor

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

			// After a localization reload the views refresh as if the active dialog changed.
			EditorLocManager.Get.OnAfterManagerReload += FireActiveDialogChanged;
		}

		public void OnNewDocument()
		{
			// Math.Min(0, count - 1) gives 0 when dialogs exist and -1 when the list is empty, so
			// an empty document has no active dialog.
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
			// Reselecting the same index fires no events; the index is not range checked here.
			if(index == currentDialog)
				return;

			currentDialog = index;
			FireActiveDialogChanged();
		}
		
		// Change the current dialog name
		public void OnDialogNameChanging(NativeString *new_name)
		{
			// Does nothing when no dialog is active (-1) or the index is past the list end.
			if ((currentDialog < 0) || (currentDialog >= dialogs->count))
			{
				return;
			}

			Dialog* dialog = dialogs->dialogs + currentDialog;

			// Renaming to the current name does nothing; a name already used by another dialog is
			// refused without notice, keeping names unique.
			if (!dialog->nameID.Equals(new_name))
			{
				if(DialogsList.IndexOf(dialogs, new_name) == null)
				{
					// The editor is told the old name before it is overwritten by the assign
					// below.
					MapEditor.Get.DoGameDialogNameChanged(&dialog->nameID, new_name);
					dialog->nameID.assign(new_name);

					if (OnDialogNameChanged != null)
					{
						OnDialogNameChanged();
					}
				}
			}
		}

		public void CutToClipboard()
		{
			
		}

		public void CopyToClipboard()
		{
			
		}

		public void PasteFromClipboard()
		{
			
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
			return false;
		}

		// Dispatch information about the changes of the dialogs
		void FireDialogListChanged()
		{
			if(OnDialogListChanged != null)
				OnDialogListChanged();

			// A list change always also refreshes the active dialog, its name, slots and messages.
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
		int currentDialog;
	}; // end class
} // end DialogEditor

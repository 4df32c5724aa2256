using System;
using System.Windows.Forms;
using GameDialogs;
using MapEditor2;

namespace DialogEditor
{
	/// <summary>
	/// The dialog editor as the map editor sees it: owns the editor window, its controller and a
	/// working copy of the document's dialogs that Save writes back.
	/// </summary>
	unsafe class DialogEditorSystem
	{
		private DialogEditorF form;
		private EditorController controller;
		private DialogsList* dialogs;

		public DialogEditorSystem()
		{
			dialogs = DialogsList.Create();
			controller = new EditorController( dialogs );
		}

		/// <summary>
		/// The working copy edited by the editor.
		/// </summary>
		public DialogsList* Dialogs
		{
			get { return dialogs; }
		}

		public void OnLoadDocument( DialogsList* doc_dialogs )
		{
			dialogs->Copy( doc_dialogs );
			controller.OnLoadDocument();
		}

		public void OpenEditor()
		{
			if( form == null )
			{
				form = new DialogEditorF( controller );
				form.mFileSave.Click += new EventHandler( OnSave );
				form.mFileClose.Click += new EventHandler( OnClose );
				UpdateCaption();
				controller.OnLoadDocument();
			}
			form.Show();
			form.Activate();
		}

		/// <summary>
		/// Disposes the editor window on application close.
		/// </summary>
		public void Close()
		{
			if( form != null )
			{
				form.Dispose();
				form = null;
			}
		}

		public void UpdateCaption()
		{
			if( form != null )
			{
				form.Text = Module1.LocalizeUI( "#menuDialogEditor" ) + " - " + MapEditor.Get.GetMainF().Text;
			}
		}

		/// <summary>
		/// Appends the names of the edited dialogs to a vector of strings.
		/// </summary>
		public void FillGameDialogNames( std.StringVector* names )
		{
			for( int i = 0; i < dialogs->count; i++ )
			{
				Module1.StringVector_push_back( names, &dialogs->dialogs[i].nameID );
			}
		}

		private void OnSave( object sender, EventArgs e )
		{
			controller.OnSaveDocument();
			MapEditor.Get.Save( true );
		}

		private void OnClose( object sender, EventArgs e )
		{
			form.Hide();
		}
	}
}

using System;
using System.IO;
using System.Windows.Forms;
using TriggerSystem;
using MapEditor2;

namespace TriggerEditor
{
	/// <summary>
	/// The trigger editor as the map editor sees it: owns the editor window, the controller and
	/// its views, and a working copy of the document's triggers that Save writes back.
	/// </summary>
	unsafe class TriggerEditorSystem
	{
		private TriggerEditorF form;
		private EditorController controller;
		private EditorTriggerSystem* triggers;
		private bool subscribed;

		public TriggerEditorSystem()
		{
			triggers = Module1.EditorTriggerSystem_create();
			controller = new EditorController( triggers );
		}

		/// <summary>
		/// The working copy edited by the editor.
		/// </summary>
		public EditorTriggerSystem* Triggers
		{
			get { return triggers; }
		}

		/// <summary>
		/// Takes a fresh copy of the document's triggers and refreshes the views.
		/// </summary>
		public void OnLoadDocument( EditorTriggerSystem* doc_triggers )
		{
			Subscribe();
			triggers->Copy( doc_triggers );
			controller.OnLoadDocument();
		}

		public void OpenEditor()
		{
			Subscribe();
			if( form == null )
			{
				form = new TriggerEditorF();
				controller.RegisterView( new TaskTreeView( controller, form ) );
				controller.RegisterView( new TaskInfoView( controller, form ) );
				controller.RegisterView( new TaskParamTreeView( controller, form ) );
				controller.RegisterView( new MissionTypeView( controller, form ) );
				form.mFileSave.Click += new EventHandler( OnSave );
				form.tools.ButtonClick += new ToolBarButtonClickEventHandler( OnToolClick );
				form.mFileClose.Click += new EventHandler( OnClose );
				form.mmXGMLExport.Click += new EventHandler( OnExportXGML );
				form.Show();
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
				form.Text = Module1.LocalizeUI( "#trECaption" ) + " - " + MapEditor.Get.GetMainF().Text;
			}
		}

		private void Subscribe()
		{
			if( !subscribed )
			{
				subscribed = true;
				MapEditor.Get.OnBuildingNameChanged += new NameChangedEvent( controller.OnBuildingNameChanged );
				MapEditor.Get.OnLocationNameChanged += new NameChangedEvent( controller.OnLocationNameChanged );
				MapEditor.Get.OnUserAreaNameChanged += new NameChangedEvent( controller.OnUserAreaNameChanged );
				MapEditor.Get.OnGameDialogNameChanged += new NameChangedEvent( controller.OnGameDialogNameChanged );
			}
		}

		/// <summary>
		/// Saves the map with the working triggers copied into the document first, so the file
		/// written holds them.
		/// </summary>
		private void OnSave( object sender, EventArgs e )
		{
			controller.OnSaveDocument();
			Module1.GetMapDocument()->triggers.Copy( triggers );
			MapEditor.Get.Save( true );
		}

		private void OnToolClick( object sender, ToolBarButtonClickEventArgs e )
		{
			if( e.Button == form.tbbSave )
			{
				OnSave( sender, e );
			}
		}

		private void OnClose( object sender, EventArgs e )
		{
			form.Hide();
		}

		/// <summary>
		/// Writes the whole trigger set as text to a file picked by the user.
		/// </summary>
		private void OnExportXGML( object sender, EventArgs e )
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = "XGML (*.xgml)|*.xgml";
			if( dialog.ShowDialog( form ) == DialogResult.OK )
			{
				File.WriteAllText( dialog.FileName, Module1.EditorTriggerSystem_exportXGML( triggers ) );
			}
		}

		/// <summary>
		/// Frees a string made by Module1.NewNativeString.
		/// </summary>
		public static void FreeString( NativeString* str )
		{
			Module1.DestroyString( str );
			Module1.delete( str );
		}
	}
}

/*
 * Mediates between a native trigger system, reached through raw pointers and Module1 calls, and a
 * set of registered views that edit tasks, task groups and their condition and action parameter
 * trees. UI events arrive as On... methods. These change the native data only when a value really
 * differs, then notify every view in registration order through the Do... helpers. Two pieces of
 * selection state are shared by all of this: the selected task tree item and the selected
 * parameter holder, and most edits act on whichever of them is current. Task items travel through
 * the clipboard as text behind a fixed marker prefix. TaskInfoView is one such view: it shows the
 * selected task's properties on a form and turns control events back into controller calls.
 */
#region Using directives
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Security.Permissions;
using System.Windows.Forms;

using Localization;
using StdLib;
using Common;
using TriggerSystem;
using TriggerSystem.TaskTree;
using Native;

using MapEditor2;
using MapRenderMT;
using DotNetLib;
using Color = System.Drawing.Color;
#endregion

namespace TriggerEditor
{
	/*	=========================================================
		=========================================================	*/
	/// <summary>
	/// The EditorController class. It controls all editor actions.
	/// </summary>
	[UIPermission(SecurityAction.Demand, Unrestricted = true)]
	internal sealed partial class EditorController : IDisposable
	{
		/// <summary>
		/// Index of the success branch; used both as an index into the per-task ParameterValueList
		/// arrays and as the completeType of parameter holders.
		/// </summary>
		private const int COMPLETE_SUCCESS = 0;
		/// <summary>
		/// Failure branch; index 1 of the same per-task arrays.
		/// </summary>
		private const int COMPLETE_FAIL = 1;

		/// <summary>
		/// List kinds stored as listType in parameter holders; conditions are read from compldPVL,
		/// actions from actPVL.
		/// </summary>
		private const int LIST_CONDITIONS = 0;
		private const int LIST_ACTIONS = 1;

		/// <summary>
		/// Image indices handed to views; GetTaskParamImageIndex also uses IMAGE_TASK_ACTIONS - 1,
		/// which is 2, for conditions.
		/// </summary>
		private const int IMAGE_TASK_COMPLETE = 0;
		private const int IMAGE_TASK_FAIL = 1;
		private const int IMAGE_TASK_ACTIONS = 3;

		/// <summary>
		/// Action codes passed to OnParamAction; they share their bit values with PARAM_CAN_REMOVE,
		/// PARAM_CAN_MOVE_UP and PARAM_CAN_MOVE_DOWN.
		/// </summary>
		private const int PARAM_ACTION_REMOVE = 4;
		private const int PARAM_ACTION_MOVE_UP = 8;
		private const int PARAM_ACTION_MOVE_DOWN = 16;

		/// <summary>
		/// Bit masks for the task actions_enabled value. With nothing selected it is 2. A selection
		/// ORs in 31 (bits 1 to 16, which already include 2), giving 31. Marker text on the
		/// clipboard adds 32, e.g. 31 | 32 = 63.
		/// </summary>
		private const int TASK_ACTIONS_DEFAULT = 2;
		private const int TASK_ACTIONS_SELECTED = 31;
		private const int TASK_ACTION_PASTE = 32;

		/// <summary>
		/// Bit flags for the parameter actions_enabled value computed in DoActiveParamChanged.
		/// </summary>
		private const int PARAM_CAN_EDIT = 1;
		private const int PARAM_CAN_ADD = 2;
		private const int PARAM_CAN_REMOVE = 4;
		private const int PARAM_CAN_MOVE_UP = 8;
		private const int PARAM_CAN_MOVE_DOWN = 16;

		/// <summary>
		/// Location kinds passed unchanged to EditorTriggerSystem_renameLocation by the rename
		/// handlers.
		/// </summary>
		private const int LOCATION_BUILDING = 116;
		private const int LOCATION_NAMED = 115;
		private const int LOCATION_USER_AREA = 97;
		private const int GAME_DIALOG = 100;

		/// <summary>
		/// Registered IEditorView objects; every notification loop walks them in the order
		/// RegisterView added them.
		/// </summary>
		private ArrayList viewList;
		/// <summary>
		/// Marker prefix put in front of every clipboard text written by CopyToClipboard. Its
		/// presence at the start of the clipboard text is the paste test, and its length is cut off
		/// before the text is parsed.
		/// </summary>
		private string editorContentTaskTree;

		/// <summary>
		/// Points into native memory of the trigger system; OnTaskRemove clears it before the node
		/// is removed, so it does not outlive the item.
		/// </summary>
		private unsafe TaskTreeItem* selectedItem = null;			// Current selected Task in tree
		private unsafe EditorTriggerSystem* triggerSystem = null;	// Current Trigger System instance
		private TaskParamTree.ItemHolder selectedParamDesc = null;	// current selected Task Param in tree

		/*	=========================================================
			=========================================================	*/
		/// <summary>
		/// Editor controller constructor
		/// </summary>
		/// <param name="trigger_system">mapTriggerSystem</param>
		public unsafe EditorController(EditorTriggerSystem* trigger_system)
		{
			viewList = new ArrayList();

			this.triggerSystem = trigger_system;
			// An empty holder rather than null, because SelectParam and DoActiveParamChanged read
			// its fields without a null check.
			this.selectedParamDesc = new TaskParamTree.ItemHolder();
			// The trailing newline is part of the marker, so the text left after stripping it
			// starts on the next line.
			this.editorContentTaskTree = "ContentId={9A8CC648-854A-443c-9988-D9D404DDA90D}\n";

			// Refresh on localization reload
			EditorLocManager.Get.OnAfterManagerReload += new LocManagerEvent( DoActiveTaskChanged );
		}

		/*	=========================================================
			=========================================================	*/
		/// <summary>
		/// Editor controller destructor
		/// </summary>
		public unsafe void Dispose()
		{
			// Drops the selection pointer and the localization handler; the trigger system and the
			// registered views are left as they are.
			selectedItem = null;
			// Removing works with a freshly created delegate because delegates compare equal when
			// their target and method match.
			EditorLocManager.Get.OnAfterManagerReload -= new LocManagerEvent( DoActiveTaskChanged );
		}

		/*	=========================================================
			=========================================================	*/
		// View requests
		public void RegisterView( IEditorView view )
		{
			// There is no duplicate check, so a view registered twice receives every notification
			// twice.
			viewList.Add( view );
		}

		/*	=========================================================
			Document events
			=========================================================	*/
		public unsafe void OnNewDocument()
		{
			// Order matters here. DoTaskListChanged clears both selections first, so the following
			// active-task and state notifications report an empty selection to every view.
			DoTaskListChanged();
			DoActiveTaskChanged();
			DoTaskStateChanged();

			// Views also refresh whatever depends on the mission type of the new document.
			OnMissionTypeChanged();
		}

		public unsafe void OnLoadDocument()
		{
			// Same sequence as for a new document, so a loaded document starts with nothing
			// selected.
			DoTaskListChanged();
			DoActiveTaskChanged();
			DoTaskStateChanged();

			OnMissionTypeChanged();
		}

		public void OnSaveDocument()
		{
		}

		public unsafe void SetTriggerSystem( EditorTriggerSystem* trigger_system )
		{
			// Only swaps the pointer; the selection is not cleared and views are not notified
			// here.
			this.triggerSystem = trigger_system;
		}

		/*	=========================================================
			Tasks Editor events
			=========================================================	*/
		/// <summary>
		/// Occurs when Task item got selected
		/// </summary>
		/// <param name="task_item">Selected Task item</param>
		public unsafe void OnTaskSelected( TaskTreeItem* task_item )
		{
			// Reselecting the same item is ignored, so views are not rebuilt on repeated clicks.
			if( this.selectedItem != task_item )
			{
				this.selectedItem = ConvertTreeItem( task_item );
				// For a task, DoActiveTaskChanged also resets the parameter selection to its
				// success conditions header.
				DoActiveTaskChanged();
				DoTaskStateChanged();
			}
		}

		/// <summary>
		/// Occurs when Task item selected to be "cut"
		/// </summary>
		/// <param name="parent">Parent item</param>
		public unsafe void OnTaskCut( TaskTreeItem* parent )
		{
			// Cut is a copy followed by the ordinary remove, so the clipboard holds the item text
			// before the native node is deleted.
			if( this.selectedItem != null )
			{
				CopyToClipboard( this.selectedItem );
				OnTaskRemove( parent );
			}
		}

		/// <summary>
		/// Occurs when Task comment edit text has been changed
		/// </summary>
		/// <param name="new_comment">New comment string</param>
		public unsafe void OnTaskCommentChanging( NativeString* new_comment )
		{
			// Only a real change is written and announced. This also stops the echo when the view
			// sets the comment box to the stored text.
			if( this.selectedItem != null &&
				Module1.IsStringDifferent( &this.selectedItem->comment, new_comment ) )
			{
				// Rename to the new
				Module1.AssignString( &this.selectedItem->comment, new_comment );
				DoTaskStateChanged();
			}
		}

		/// <summary>
		/// Occurs when Task active status has been changed
		/// </summary>
		/// <param name="new_value">New value to set</param>
		public unsafe void OnTaskActiveChanging( bool new_value )
		{
			// TryGetTask returns null for groups and for an empty selection, so these edits apply
			// to tasks only.
			Task* task_context = TryGetTask();
			if( task_context != null &&
				task_context->active != new_value )
			{
				task_context->active = new_value;	// Active task
				DoTaskStateChanged();
			}
		}

		public unsafe void OnTaskLocChanged( NativeString* new_name, NativeString* new_desc )
		{
			Task* task_context = TryGetTask();
			// Both strings are assigned when either one differs, which keeps name and description
			// in step.
			if( task_context != null &&
				( Module1.IsStringDifferent( &task_context->locName, new_name ) ||
				  Module1.IsStringDifferent( &task_context->locDesc, new_desc ) ) )
			{
				// Rename to the new
				Module1.AssignString( &task_context->locName, new_name );
				Module1.AssignString( &task_context->locDesc, new_desc );
				DoTaskStateChanged();
			}
		}

		public unsafe void OnQuestTypeChanged( QuestTypeData* new_type )
		{
			Task* task_context = TryGetTask();
			// Compares only the first int of each quest type structure; the full copy is left to
			// Task_assign_QuestType.
			if( task_context != null &&
				*(int*)&task_context->questType != *(int*)new_type )
			{
				Module1.Task_assign_QuestType( task_context, new_type );
				DoTaskStateChanged();
			}
		}

		public unsafe void OnSwitchQuestPlayer()
		{
			Task* task_context = TryGetTask();
			if( task_context != null )
			{
				Logic.Scenario* scenarioParams = &Module1.GetMapDocument()->scenario;
				// Asks the scenario fractions for the head team related to the current player
				// type. When that equals the current value, nothing changes and no notification is
				// sent.
				int new_player_type = Module1.ScenarioTeam_get_head_team_rel_type( Module1.GetScenarioFractions( scenarioParams ), task_context->playerType );

				if( new_player_type != task_context->playerType )
				{
					task_context->playerType = new_player_type;
					DoTaskStateChanged();
				}
			}
		}

		public unsafe void OnTaskTimerChanged( int new_value )
		{
			Task* task_context = TryGetTask();
			if( task_context != null &&
				task_context->awaitTrn != new_value )
			{
				task_context->awaitTrn = new_value;
				// Both fields get the new value, so the counter restarts from the new wait length;
				// e.g. 5 sets awaitTrn and timeCounter to 5.
				task_context->timeCounter = new_value;	// update counter too
				DoTaskStateChanged();
			}
		}

		public unsafe void OnQuestmarkUnitAdded( NativeString* new_questmark )
		{
			Task* task_context = TryGetTask();
			// The trailing true adds the mark. The call's result decides whether views are told,
			// so an add that changes nothing stays silent.
			if( task_context != null &&
				Module1.Task_addQuestmarkUnit( task_context, new_questmark, true ) )
			{
				DoTaskStateChanged();
			}
		}

		public unsafe void OnQuestmarkLocationAdded( NativeString* new_questmark )
		{
			Task* task_context = TryGetTask();
			if( task_context != null &&
				Module1.Task_addQuestmarkLoc( task_context, new_questmark, true ) )
			{
				DoTaskStateChanged();
			}
		}

		public unsafe void OnQuestmarkDeleted( NativeString* name, bool is_building )
		{
			Task* task_context = TryGetTask();
			if( task_context != null )
			{
				// Building marks are kept in the location list. This matches GetQuestMarkList,
				// which flags every location mark as a building. A false last argument removes the
				// name.
				bool changed = is_building
					? Module1.Task_addQuestmarkLoc( task_context, name, false )
					: Module1.Task_addQuestmarkUnit( task_context, name, false );
				
				if( changed )
				{
					DoTaskStateChanged();
				}
			}
		}

		/// <summary>
		/// Checks whether a task or group with the given name already exists
		/// </summary>
		/// <param name="new_name">Name to check</param>
		public unsafe bool IsTaskNameExists( NativeString* new_name )
		{
			// With a group selected the name is looked up among tasks, otherwise among groups;
			// with nothing selected the group lookup is used.
			if( TryGetGroup() != null )
			{
				return ( Module1.EditorTriggerSystem_findTask( (ITriggerSystem*)triggerSystem, new_name ) != null );
			}
			else
			{
				return ( Module1.EditorTriggerSystem_findGroup( (ITriggerSystem*)triggerSystem, new_name ) != null );
			}
		}

		/// <summary>
		/// Occurs when Task item need to check if "paste" action is possible
		/// </summary>
		/// <returns>true if allowed; false otherwise</returns>
		public bool IsCanPasteFromClipboard()
		{
			// Clipboard.GetDataObject can return null when the clipboard holds nothing.
			IDataObject iData = Clipboard.GetDataObject();
			if( iData == null )
			{
				return false;
			}

			// Acquire data from the clipboard.
			string cpstring = null;
			// Text is preferred over UnicodeText; OnTaskPaste reads the formats in the same order.
			if( iData.GetDataPresent( DataFormats.Text ) )
			{
				cpstring = iData.GetData( DataFormats.Text ) as string;
			}
			else if( iData.GetDataPresent( DataFormats.UnicodeText ) )
			{
				cpstring = iData.GetData( DataFormats.UnicodeText ) as string;
			}

			// Do something with the data.
			return ( cpstring != null &&
					 String.Compare(
						cpstring, 0, editorContentTaskTree, 0, editorContentTaskTree.Length ) == 0 );
		}

		public unsafe EditorTriggerSystem* GetTriggerSystem()
		{
			return triggerSystem;
		}

		/*	=========================================================
			Task Param Editor events
			=========================================================	*/
		/// <summary>
		/// Occurs when Task item got selected
		/// </summary>
		/// <param name="item_info">Selected Task item</param>
		public void OnParamSelected( TaskParamTree.ItemHolder item_info )
		{
			SelectParam( item_info );
		}

		/// <summary>
		/// Occurs when Task param item removed
		/// </summary>
		/// <param name="item_info">Param item</param>
		/// <param name="root_info">Root item</param>
		public unsafe void OnParamRemove( TaskParamTree.ItemHolder item_info, TaskParamTree.ItemHolder root_info )
		{
			// A remove needs both the item and its parent list; the top-level header is passed
			// with a null paramList and does nothing.
			if( item_info.paramList != null &&
				root_info != null && root_info.paramList != null )
			{
				// Views are told before the native node is freed, because DoParamAction reads
				// item_info.paramList to build the caption and image.
				DoParamAction( PARAM_ACTION_REMOVE, root_info, item_info );

				// Remove item from parameters list
				int pos = Module1.ParameterValueList_indexOf( root_info.paramList, item_info.paramList );
				// pos was read before this removal; afterwards it names the slot the next sibling
				// moves into.
				Module1.ParameterValueList_remove( root_info.paramList, item_info.paramList );
				ParameterValueList* removed_item = item_info.paramList;
				if( removed_item != null )
				{
					Module1.ParameterValueList_destroy( removed_item );
					// After this, item_info.paramList points at freed memory and must not be read again.
					Module1.delete( removed_item );
				}

				// Try select next item
				ParameterValueList* new_item = Module1.ParameterValueList_get( root_info.paramList, pos ); 
				// Selection falls to the next sibling, then to the previous one, then to the list
				// itself. Example: removing index 2 of three items finds nothing at 2 and selects
				// index 1. Removing the only item ends at root_info when both lookups return null.
				if( new_item == null )
				{
					new_item = Module1.ParameterValueList_get( root_info.paramList, pos - 1 );
					if( new_item == null )
					{
						OnParamSelected( root_info );
						return;
					}
				}

				// Create new selected item
				TaskParamTree.ItemHolder new_selected = new TaskParamTree.ItemHolder();
				// The new holder copies list and branch from root_info, so its listType and
				// completeType stay those of the same tree.
				new_selected.AssignFrom( root_info );
				new_selected.isTopLevel = false;	// because detected child item
				new_selected.paramList = new_item;
				OnParamSelected( new_selected );
			}
		}

		/// <summary>
		/// Occurs when Task param item manually moves up in tree
		/// </summary>
		/// <param name="item_info">Param item</param>
		/// <param name="root_info">Root item</param>
		public unsafe void OnParamMoveUp( TaskParamTree.ItemHolder item_info, TaskParamTree.ItemHolder root_info )
		{
			ParameterValueList* child = item_info.paramList;
			if( child != null && root_info != null )
			{
				ParameterValueList* root_pvl = root_info.paramList;
				if( root_pvl != null && Module1.ParameterValueList_moveItemUp( root_pvl, child ) )
				{
					// Views hear of the move only when the native move returned true.
					// OnParamSelected then raises DoActiveParamChanged only if item_info differs
					// from the current selection.
					DoParamAction( PARAM_ACTION_MOVE_UP, root_info, item_info );
					OnParamSelected( item_info );
				}
			}
		}

		/// <summary>
		/// Occurs when Task param item manually moves down in tree
		/// </summary>
		/// <param name="item_info">Param item</param>
		/// <param name="root_info">Root item</param>
		public unsafe void OnParamMoveDown( TaskParamTree.ItemHolder item_info, TaskParamTree.ItemHolder root_info )
		{
			ParameterValueList* child = item_info.paramList;
			if( child != null && root_info != null )
			{
				ParameterValueList* root_pvl = root_info.paramList;
				if( root_pvl != null && Module1.ParameterValueList_moveItemDown( root_pvl, child ) )
				{
					DoParamAction( PARAM_ACTION_MOVE_DOWN, root_info, item_info );
					OnParamSelected( item_info );
				}
			}
		}

		/*	========================================================
			Handles collected events from other subsystems
			======================================================== */
		public unsafe void OnBuildingNameChanged( NativeString* old_name, NativeString* new_name )
		{
			// Each rename is forwarded with its kind constant; UpdateLocationName refreshes views
			// only when the trigger system reports a change.
			UpdateLocationName( LOCATION_BUILDING, old_name, new_name );
		}

		public unsafe void OnLocationNameChanged( NativeString* old_name, NativeString* new_name )
		{
			UpdateLocationName( LOCATION_NAMED, old_name, new_name );
		}

		public unsafe void OnUserAreaNameChanged( NativeString* old_name, NativeString* new_name )
		{
			UpdateLocationName( LOCATION_USER_AREA, old_name, new_name );
		}

		public unsafe void OnGameDialogNameChanged( NativeString* old_name, NativeString* new_name )
		{
			UpdateLocationName( GAME_DIALOG, old_name, new_name );
		}

		/*	========================================================
			Handles global mission type change
			======================================================== */
		public void OnMissionTypeChanged()
		{
			for( int i = 0; i < viewList.Count; i++ )
			{
				((IEditorView)viewList[i]).OnMissionTypeChanged();
			}
		}

		/*	========================================================
			Utilities
			======================================================== */
		public TaskParamTree.TreeItemInfo[] GetFullPropTree()
		{
			// FillFullPropTree always assigns the array, so null never reaches the caller.
			TaskParamTree.TreeItemInfo[] result = null;
			FillFullPropTree( ref result );

			return result;
		}

		public unsafe void FillFullPropTree( ref TaskParamTree.TreeItemInfo[] treeList )
		{
			Task* task_context = TryGetTask();
			if( task_context != null )
			{
				// Shape: [success, failure], each with subItems [conditions header, actions
				// header], and each header holds its recursively filled items. With no task
				// selected the result is an empty array.
				treeList = new TaskParamTree.TreeItemInfo[2];

				treeList[0] = new TaskParamTree.TreeItemInfo();
				// The caption is a localization key, left for the view to resolve.
				treeList[0].caption = "#trERealizationTask";	// loc
				treeList[0].imageIndex = IMAGE_TASK_COMPLETE;
				treeList[0].itemHolder = TaskParamTree.ItemHolder.CreateGroup( COMPLETE_SUCCESS );
				treeList[0].subItems = new TaskParamTree.TreeItemInfo[2];
				treeList[0].subItems[0] = FillTaskConditions( task_context, COMPLETE_SUCCESS );
				treeList[0].subItems[1] = FillTaskActions( task_context, COMPLETE_SUCCESS );

				treeList[1] = new TaskParamTree.TreeItemInfo();
				treeList[1].caption = "#trEFailureTask";		// loc
				treeList[1].imageIndex = IMAGE_TASK_FAIL;
				treeList[1].itemHolder = TaskParamTree.ItemHolder.CreateGroup( COMPLETE_FAIL );
				treeList[1].subItems = new TaskParamTree.TreeItemInfo[2];
				treeList[1].subItems[0] = FillTaskConditions( task_context, COMPLETE_FAIL );
				treeList[1].subItems[1] = FillTaskActions( task_context, COMPLETE_FAIL );
			}
			else
			{
				treeList = new TaskParamTree.TreeItemInfo[0];
			}
		}

		/*	========================================================
			Private implemetation
			======================================================== */
		private unsafe TaskTreeItem* ConvertTreeItem( TaskTreeItem* item )
		{
			return item;
		}

		private unsafe void SelectNode( TaskTreeItem* item )
		{
			if( this.selectedItem != item )
			{
				this.selectedItem = item;
			}

			DoActiveTaskChanged();
			DoTaskStateChanged();
		}

		private unsafe TaskParamTree.TreeItemInfo FillTaskConditions( Task* task, int complete_type )
		{
			TaskParamTree.TreeItemInfo item = new TaskParamTree.TreeItemInfo();
			// compldPVL is indexed by branch: 0 for success, 1 for failure.
			ParameterValueList* param = task->compldPVL[ complete_type ];

			// The conditions header caption describes its own root parameter, whereas the actions
			// header gets a fixed key.
			item.caption = MapEditor2.ParamEditorInfo.CreateInfoString( param, true );
			item.imageIndex = GetTaskParamImageIndex( param, LIST_CONDITIONS );
			item.itemHolder = TaskParamTree.ItemHolder.CreateHeader( LIST_CONDITIONS, complete_type, param );
			item.subItems = RecursiveFillPropNodes( param, LIST_CONDITIONS, complete_type );

			return item;
		}

		private unsafe TaskParamTree.TreeItemInfo FillTaskActions( Task* task, int complete_type )
		{
			TaskParamTree.TreeItemInfo item = new TaskParamTree.TreeItemInfo();
			ParameterValueList* param = task->actPVL[ complete_type ];

			item.caption = "#trEMovement";	// loc
			item.imageIndex = IMAGE_TASK_ACTIONS;
			item.itemHolder = TaskParamTree.ItemHolder.CreateHeader( LIST_ACTIONS, complete_type, param );
			item.subItems = RecursiveFillPropNodes( param, LIST_ACTIONS, complete_type );

			return item;
		}

		private void SelectParam( TaskParamTree.ItemHolder item )
		{
			// An equal holder is ignored. Otherwise a copy is stored, so later changes to the
			// caller's object do not alter the selection.
			if( !this.selectedParamDesc.IsEqualTo( item ) )
			{
				TaskParamTree.ItemHolder new_item = new TaskParamTree.ItemHolder();
				this.selectedParamDesc = new_item;
				new_item.AssignFrom( item );
				DoActiveParamChanged();
			}
		}

		private unsafe void DoTaskListChanged()
		{
			// Drop last selection
			this.selectedItem = null;		// Current selected Task in tree
			// A new empty holder replaces the old one, so no paramList from the previous document
			// stays selected.
			this.selectedParamDesc = new TaskParamTree.ItemHolder();	// current selected Task Param in tree

			// Process list
			for( int i = 0; i < viewList.Count; i++ )
			{
				((IEditorView)viewList[i]).OnTaskListChanged();
			}
		}

		private unsafe void DoActiveTaskChanged()
		{
			// Example: with a task selected and marker text on the clipboard, the value is 2 | 31
			// | 32 = 63.
			int actions_enabled = TASK_ACTIONS_DEFAULT;

			if( this.selectedItem != null )
			{
				actions_enabled |= TASK_ACTIONS_SELECTED;
			}

			// Reading the clipboard here refreshes paste availability on every selection change
			// and after each copy.
			if( IsCanPasteFromClipboard() )
			{
				actions_enabled |= TASK_ACTION_PASTE;
			}

			for( int i = 0; i < viewList.Count; i++ )
			{
				((IEditorView)viewList[i]).OnActiveTaskChanged( this.selectedItem, actions_enabled );
			}

			// Selecting a task resets the parameter selection in place to its success conditions
			// header; with a group selected the previous parameter selection stays.
			Task* task_context = TryGetTask();
			if( task_context != null )
			{
				selectedParamDesc.isTopLevel = true;
				selectedParamDesc.listType = LIST_CONDITIONS;
				selectedParamDesc.completeType = COMPLETE_SUCCESS;
				// This changes the holder object that views received in earlier notifications, not
				// a copy.
				selectedParamDesc.paramList = task_context->compldPVL[ COMPLETE_SUCCESS ];
				DoActiveParamChanged();
			}
		}

		private unsafe void DoTaskStateChanged()
		{
			for( int i = 0; i < viewList.Count; i++ )
			{
				((IEditorView)viewList[i]).OnTaskStateChanged( this.selectedItem );
			}
		}

		private unsafe void DoTaskAction( int action, TaskTreeItem* root, TaskTreeItem* node )
		{
			for( int i = 0; i < viewList.Count; i++ )
			{
				((IEditorView)viewList[i]).OnTaskAction( root, node, action );
			}
		}

		private unsafe void DoActiveParamChanged()
		{
			// Stays 0 when no task is selected, or when the holder names neither a list nor a
			// branch.
			int actions_enabled = 0;

			Task* task_context = TryGetTask();
			if( task_context != null )
			{
				TaskParamTree.ItemHolder info = this.selectedParamDesc;
				if( info.paramList != null )
				{
					// Worked values: a top-level conditions header gives 2 | 1 = 3 and a top-level
					// actions header gives 2. A child item gives 2 | 1 | 4 = 7, plus 8 and 16 when
					// it can move up or down, up to 31.
					actions_enabled = PARAM_CAN_ADD;

					if( info.isTopLevel )
					{
						if( info.listType == LIST_CONDITIONS )
						{
							actions_enabled |= PARAM_CAN_EDIT;
						}
					}
					else
					{
						actions_enabled |= PARAM_CAN_EDIT | PARAM_CAN_REMOVE;

						// Searches from the root at index listType * 2 + completeType of compldPVL
						// for the list holding the selected item; when no parent is found, no move
						// flag is set.
						ParameterValueList* grp_pvl = Module1.ParameterValueList_findParent( task_context->compldPVL[ info.listType * 2 + info.completeType ], info.paramList );
						if( grp_pvl != null )
						{
							if( Module1.ParameterValueList_canMoveItemUp( grp_pvl, this.selectedParamDesc.paramList ) )
							{
								actions_enabled |= PARAM_CAN_MOVE_UP;
							}
							if( Module1.ParameterValueList_canMoveItemDown( grp_pvl, this.selectedParamDesc.paramList ) )
							{
								actions_enabled |= PARAM_CAN_MOVE_DOWN;
							}
						}
					}
				}
				else
				{
					// A holder with a list and branch but no paramList is an empty header, and items can
					// still be added to it.
					if( info.completeType != -1 &&
						info.listType != -1 )
					{
						// Editor works in special state: NEW, break empty task
						actions_enabled = PARAM_CAN_ADD;
					}
				}
			}

			// Process list
			for( int i = 0; i < viewList.Count; i++ )
			{
				((IEditorView)viewList[i]).OnActiveParamChanged( this.selectedParamDesc, actions_enabled );
			}
		}

		private unsafe void DoParamStateChanged()
		{
			TaskParamTree.TreeItemInfo item_info = new TaskParamTree.TreeItemInfo();
			item_info.itemHolder = this.selectedParamDesc;

			TaskParamTree.ItemHolder info = this.selectedParamDesc;
			if( info.paramList != null )
			{
				if( info.isTopLevel && info.listType == LIST_ACTIONS )
				{
					item_info.caption = "#trEMovement";	// loc
				}
				else
				{
					item_info.caption = MapEditor2.ParamEditorInfo.CreateInfoString( info.paramList, true );
				}

				item_info.imageIndex = GetTaskParamImageIndex( info.paramList, info.listType );
			}

			// Process list
			for( int i = 0; i < viewList.Count; i++ )
			{
				((IEditorView)viewList[i]).OnParamStateChanged( item_info );
			}
		}

		private unsafe void DoParamAction( int action, TaskParamTree.ItemHolder root, TaskParamTree.ItemHolder item )
		{
			TaskParamTree.TreeItemInfo item_info = new TaskParamTree.TreeItemInfo();
			item_info.itemHolder = item;
			// Caption and image are read from item.paramList, so the node must still exist when
			// this runs.
			item_info.caption = MapEditor2.ParamEditorInfo.CreateInfoString( item.paramList, true );
			item_info.imageIndex = GetTaskParamImageIndex( item.paramList, item.listType );

			// Process list
			for( int i = 0; i < viewList.Count; i++ )
			{
				((IEditorView)viewList[i]).OnParamAction( root, item_info, action );
			}
		}

		/*	========================================================
			Task tree editing
			======================================================== */
		private const int TASK_ACTION_ADD = 1;
		private const int TASK_ACTION_REMOVE = 4;

		public unsafe Task* TryGetTask()
		{
			// The item pointer is reinterpreted as a Task; IsGroup is the only check that keeps
			// groups out.
			if( this.selectedItem != null && !this.selectedItem->IsGroup )
			{
				return (Task*)this.selectedItem;
			}
			return null;
		}

		public unsafe TaskGroup* TryGetGroup()
		{
			if( this.selectedItem != null && this.selectedItem->IsGroup )
			{
				return (TaskGroup*)this.selectedItem;
			}
			return null;
		}

		/// <summary>
		/// Adds a task to the selected group (or to the group of the selected task) and selects it.
		/// </summary>
		public unsafe void OnTaskAdd()
		{
			// The target group is the selected group, or else the parent of the selected task;
			// with nothing selected, nothing is added.
			TaskGroup* group = TryGetGroup();
			if( group == null && TryGetTask() != null )
			{
				group = ((TaskTreeItem*)TryGetTask())->parent;
			}
			if( group != null )
			{
				// UniqueName picks the first free Task<n>; the native name is freed right after
				// addTask returns.
				NativeString* name = Module1.NewNativeString( UniqueName( "Task", false ) );
				Task* task = Module1.EditorTriggerSystem_addTask( triggerSystem, group, name );
				TriggerEditorSystem.FreeString( name );
				// Views get the add notification with the group as root before SelectNode
				// refreshes the selection and state.
				DoTaskAction( TASK_ACTION_ADD, (TaskTreeItem*)group, (TaskTreeItem*)task );
				SelectNode( (TaskTreeItem*)task );
			}
		}

		public unsafe void OnGroupAdd()
		{
			NativeString* name = Module1.NewNativeString( UniqueName( "Group", true ) );
			TaskGroup* group = Module1.EditorTriggerSystem_addGroup( triggerSystem, name );
			TriggerEditorSystem.FreeString( name );
			// Groups are added at top level, so the root in the notification is null.
			DoTaskAction( TASK_ACTION_ADD, null, (TaskTreeItem*)group );
			SelectNode( (TaskTreeItem*)group );
		}

		/// <summary>
		/// Removes the selected item from its parent (null for a group) and selects the parent.
		/// </summary>
		public unsafe void OnTaskRemove( TaskTreeItem* parent )
		{
			// Views are told before the native removal, and selectedItem is cleared first, so no
			// path reads the node after EditorTriggerSystem_removeItem.
			TaskTreeItem* item = this.selectedItem;
			if( item != null )
			{
				DoTaskAction( TASK_ACTION_REMOVE, parent, item );
				this.selectedItem = null;
				Module1.EditorTriggerSystem_removeItem( triggerSystem, item );
				// The parent becomes the selection; for a removed group parent is null, so the
				// editor ends with nothing selected.
				SelectNode( parent );
			}
		}

		public unsafe void OnTaskCopy()
		{
			if( this.selectedItem != null )
			{
				CopyToClipboard( this.selectedItem );
				// Refreshes the task action flags so the paste bit (32) turns on after copying.
				DoActiveTaskChanged();
			}
		}

		public unsafe void CopyToClipboard( TaskTreeItem* item )
		{
			string text = Module1.EditorTriggerSystem_itemToText( triggerSystem, item );
			// The true argument keeps the data on the clipboard after the application exits.
			Clipboard.SetDataObject( editorContentTaskTree + text, true );
		}

		/// <summary>
		/// Pastes a task into the selected group (or the group of the selected task); a group is
		/// pasted as a new group.
		/// </summary>
		public unsafe void OnTaskPaste()
		{
			// The marker check runs again here; the text is then read with the same format
			// preference.
			if( !IsCanPasteFromClipboard() )
			{
				return;
			}
			IDataObject iData = Clipboard.GetDataObject();
			string text = iData.GetDataPresent( DataFormats.Text ) ? iData.GetData( DataFormats.Text ) as string : iData.GetData( DataFormats.UnicodeText ) as string;
			TaskGroup* group = TryGetGroup();
			if( group == null && TryGetTask() != null )
			{
				group = ((TaskTreeItem*)TryGetTask())->parent;
			}
			// The marker is cut off before the text goes to pasteText; group is null when nothing
			// is selected.
			TaskTreeItem* item = Module1.EditorTriggerSystem_pasteText( triggerSystem, text.Substring( editorContentTaskTree.Length ), group );
			if( item != null )
			{
				// A pasted group is reported at top level, and a pasted task under its parent
				// group.
				TaskTreeItem* parent = item->IsGroup ? null : (TaskTreeItem*)item->parent;
				DoTaskAction( TASK_ACTION_ADD, parent, item );
				SelectNode( item );
			}
		}

		/// <summary>
		/// Renames the selected task or group; false when the name is empty or already used.
		/// </summary>
		public unsafe bool OnTaskRename( NativeString* new_name )
		{
			// Example: renaming to the current name returns true with no notification. A name used
			// by any task or group returns false, and form_TaskNameApply turns the box red.
			if( this.selectedItem == null || Module1.IsEmpty( new_name ) )
			{
				return false;
			}
			if( !Module1.IsStringDifferent( &this.selectedItem->name, new_name ) )
			{
				return true;
			}
			if( Module1.EditorTriggerSystem_findTask( (ITriggerSystem*)triggerSystem, new_name ) != null ||
				Module1.EditorTriggerSystem_findGroup( (ITriggerSystem*)triggerSystem, new_name ) != null )
			{
				return false;
			}
			Module1.AssignString( &this.selectedItem->name, new_name );
			DoTaskStateChanged();
			return true;
		}

		private unsafe string UniqueName( string prefix, bool group )
		{
			// Counts up from 1 until neither a task nor a group has the name; e.g. with Task1 and
			// Task2 taken the result is Task3. The loop ends only on a free name.
			for( int i = 1; ; i++ )
			{
				string name = prefix + i;
				NativeString* ns = Module1.NewNativeString( name );
				bool used = Module1.EditorTriggerSystem_findTask( (ITriggerSystem*)triggerSystem, ns ) != null ||
					Module1.EditorTriggerSystem_findGroup( (ITriggerSystem*)triggerSystem, ns ) != null;
				TriggerEditorSystem.FreeString( ns );
				if( !used )
				{
					return name;
				}
			}
		}

		/*	========================================================
			Parameters
			======================================================== */
		private unsafe TaskParamTree.TreeItemInfo[] RecursiveFillPropNodes( ParameterValueList* param, int list_type, int complete_type )
		{
			ArrayList items = new ArrayList();
			// Children are read by index until ParameterValueList_get returns null; a null param
			// gives an empty array.
			for( int i = 0; param != null; i++ )
			{
				ParameterValueList* child = Module1.ParameterValueList_get( param, i );
				if( child == null )
				{
					break;
				}
				TaskParamTree.TreeItemInfo info = new TaskParamTree.TreeItemInfo();
				info.caption = MapEditor2.ParamEditorInfo.CreateInfoString( child, true );
				info.imageIndex = GetTaskParamImageIndex( child, list_type );
				info.isEnabled = true;
				info.itemHolder = TaskParamTree.ItemHolder.CreateItem( list_type, complete_type, child );
				// Recursion goes depth first, so the tree mirrors the native nesting, with
				// listType and branch copied to every level.
				info.subItems = RecursiveFillPropNodes( child, list_type, complete_type );
				items.Add( info );
			}
			return (TaskParamTree.TreeItemInfo[])items.ToArray( typeof( TaskParamTree.TreeItemInfo ) );
		}

		/// <summary>
		/// Conditions show image 2, actions image 3 (IMAGE_TASK_ACTIONS).
		/// </summary>
		private unsafe int GetTaskParamImageIndex( ParameterValueList* param, int list_type )
		{
			return list_type == LIST_ACTIONS ? IMAGE_TASK_ACTIONS : IMAGE_TASK_ACTIONS - 1;
		}

		/// <summary>
		/// Edits the value of a parameter node through the value dialogs.
		/// </summary>
		public unsafe void OnParamEdit( TaskParamTree.ItemHolder item_info )
		{
			// Holders without a list have nothing to edit.
			if( item_info.paramList == null )
			{
				return;
			}
			// Selected first, so views show the item while its dialog is open.
			SelectParam( item_info );
			ParameterValue* value = &item_info.paramList->value;
			// EditParameter returns true on a change, and only then is the tree rebuilt.
			if( MapEditor2.ParamEditorInfo.EditParameter( (int)value->type, value, triggerSystem ) )
			{
				RefreshParamTree( item_info );
			}
		}

		/// <summary>
		/// Rebuilds the parameter tree (an edit can change the parameters of a function and the
		/// captions above it) and selects the given item again.
		/// </summary>
		private void RefreshParamTree( TaskParamTree.ItemHolder select )
		{
			// Copied first because DoActiveTaskChanged rewrites selectedParamDesc in place, and
			// select may be that very object.
			TaskParamTree.ItemHolder keep = new TaskParamTree.ItemHolder();
			keep.AssignFrom( select );
			// Rebuilding through DoActiveTaskChanged resets the selection to the conditions
			// header; SelectParam then moves it to the kept item.
			DoActiveTaskChanged();
			SelectParam( keep );
		}

		/// <summary>
		/// Creates a condition or action, lets the user pick its value and appends it to the list of
		/// the header (or, for an item, to the list holding it).
		/// </summary>
		public unsafe void OnParamAdd( TaskParamTree.ItemHolder item_info, TaskParamTree.ItemHolder root_info )
		{
			// New items go into a list header or a Logic group: the item itself if it is one,
			// else the list holding it; never among the parameters of a condition or action.
			TaskParamTree.ItemHolder list_info = null;
			// Example: adding while a Logic group is selected puts the new item into that group.
			// Adding while a plain condition is selected uses root_info when that is a header or a
			// Logic group, and does nothing otherwise.
			if( item_info.paramList != null && ( item_info.isTopLevel || item_info.paramList->value.type == ParameterType.Logic ) )
			{
				list_info = item_info;
			}
			else if( root_info != null && root_info.paramList != null && ( root_info.isTopLevel || root_info.paramList->value.type == ParameterType.Logic ) )
			{
				list_info = root_info;
			}
			if( list_info == null || item_info.listType == -1 )
			{
				return;
			}
			// The native item is created before the dialog opens; a cancelled dialog destroys and
			// deletes it again.
			ParameterValueList* item = Module1.ParameterValueList_create( triggerSystem, item_info.listType );
			ParameterValue* value = &item->value;
			if( !MapEditor2.ParamEditorInfo.EditParameter( (int)value->type, value, triggerSystem ) )
			{
				Module1.ParameterValueList_destroy( item );
				Module1.delete( item );
				return;
			}
			Module1.ParameterValueList_add( list_info.paramList, item );
			// The holder for the new item carries the listType and completeType of item_info, so
			// RefreshParamTree selects the new node.
			RefreshParamTree( TaskParamTree.ItemHolder.CreateItem( item_info.listType, item_info.completeType, item ) );
		}

		/*	========================================================
			Locations and quest marks
			======================================================== */
		private unsafe void UpdateLocationName( int location_kind, NativeString* old_name, NativeString* new_name )
		{
			// renameLocation reports whether anything was renamed; only then are the parameter
			// tree and task state refreshed.
			if( Module1.EditorTriggerSystem_renameLocation( triggerSystem, location_kind, old_name, new_name ) )
			{
				DoActiveTaskChanged();
				DoTaskStateChanged();
			}
		}

		/// <summary>
		/// Fills the list with the unit quest marks of the selected task, then its location marks.
		/// </summary>
		public unsafe void GetQuestMarkList( ArrayList list )
		{
			Task* task = TryGetTask();
			if( task == null )
			{
				return;
			}
			// Pass 0 lists unit marks and pass 1 location marks. This order fixes the list indices
			// TaskInfoView relies on when deleting.
			for( int loc = 0; loc < 2; loc++ )
			{
				int count = loc != 0 ? task->QuestmarkLocCount : task->QuestmarkUnitCount;
				for( int i = 0; i < count; i++ )
				{
					string name = new string( Module1.GetCString( loc != 0 ? task->QuestmarkLoc( i ) : task->QuestmarkUnit( i ) ) );
					// The second argument is true for location marks; form_DeleteQuestmark reads
					// it back as isBuilding to pick the list to remove from.
					list.Add( new TriggerEditor.TaskTree.QuestMarkInfo( name, loc != 0 ) );
				}
			}
		}

		public void Destroy()
		{
			GC.SuppressFinalize( this );
		}
	}

	/*	=========================================================
		=========================================================	*/
	/// <summary>
	/// Base class of the views notified by the EditorController.
	/// </summary>
	internal class IEditorView
	{
		/// <summary>
		/// Set once in the constructor; views call back into the controller through it.
		/// </summary>
		protected EditorController controller;

		public IEditorView( EditorController _controller )
		{
			controller = _controller;
		}

		/*	=========================================================
			On Task Event functions
			=========================================================	*/
		public virtual void OnMissionTypeChanged()
		{
		}

		/*	=========================================================
			On Task Event functions
			=========================================================	*/
		public virtual void OnTaskListChanged()
		{
		}

		/// <summary>
		/// Receives the selection pointer and the task flag mask built in DoActiveTaskChanged.
		/// </summary>
		public virtual unsafe void OnActiveTaskChanged( TaskTreeItem* tree_item, int actions_enabled )
		{
		}

		public virtual unsafe void OnTaskAction( TaskTreeItem* root_item, TaskTreeItem* tree_item, int action )
		{
		}

		public virtual unsafe void OnTaskStateChanged( TaskTreeItem* tree_item )
		{
		}
		
		/*	=========================================================
			On Task Event functions
			=========================================================	*/
		public virtual void OnActiveParamChanged( TaskParamTree.ItemHolder param_info, int actions_enabled )
		{
		}
		/// <summary>
		/// action is one of PARAM_ACTION_REMOVE, PARAM_ACTION_MOVE_UP or PARAM_ACTION_MOVE_DOWN;
		/// the caption and image in item_info are built before any removal.
		/// </summary>
		public virtual void OnParamAction( TaskParamTree.ItemHolder root_info, TaskParamTree.TreeItemInfo item_info, int action )
		{
		}
		public virtual void OnParamStateChanged( TaskParamTree.TreeItemInfo param_info )
		{
		}
	}

	/*	===========================================================
		===========================================================	*/
	/// <summary>
	/// Task information represntator - selected task property view
	/// </summary>
	internal partial class TaskInfoView : IEditorView
	{
		protected TriggerEditorF editorF = null;
		protected string locName = null;
		protected string locDesc = null;
		/// <summary>
		/// Name text captured on focus gain and after each successful apply.
		/// </summary>
		protected string initTaskNameText = null;
		/// <summary>
		/// A native ParameterValue allocated once per view and reused for every quest type edit.
		/// </summary>
		protected unsafe ParameterValue* pQuestType = null;		// reused pointer to speedup
		/// <summary>
		/// Holds QuestMarkInfo entries in the same order as the lstQuests rows, so a row index maps
		/// directly to a mark.
		/// </summary>
		protected ArrayList questmarks = null;
		/// <summary>
		/// The task's active flag as last shown; the toggle link sends its inverse.
		/// </summary>
		protected bool isActive = false;

		public unsafe TaskInfoView( EditorController _controller, TriggerEditorF form ) : base( _controller )
		{
			editorF = form;
			// The raw memory is zero-filled before the strings are constructed in place, so fields
			// the constructors do not set start at zero.
			pQuestType = (ParameterValue*)Module1.@new( (uint)sizeof( ParameterValue ) );
			byte* raw = (byte*)pQuestType;
			for( int i = 0; i < sizeof( ParameterValue ); i++ )
				raw[i] = 0;
			Module1.ConstructString( &pQuestType->strValue );
			Module1.ConstructString( &pQuestType->name );
			// Fixing the type makes EditParameter open the quest type editor for this value.
			pQuestType->type = ParameterType.QuestType;
			editorF.cbQuestTurns.CheckedChanged += new EventHandler( form_TaskTimer_Checked );
			editorF.edQuestTurns.ValueChanged += new EventHandler( form_TaskTimer_Changed );
			editorF.edTaskName.GotFocus += new EventHandler( form_TaskName_FocusGained );
			editorF.edTaskName.LostFocus += new EventHandler( form_TaskName_FocusLost );
			editorF.edTaskName.KeyPress += new KeyPressEventHandler( form_TaskName_KeyPress );
			editorF.btApplyTaskName.Click += new EventHandler( form_TaskNameApply );
			editorF.txtComment.TextChanged += new EventHandler( form_CommentChanged );
		}

		/// <summary>
		/// Shows name, comment, state links, quest marks and timer of the selected item.
		/// </summary>
		public override unsafe void OnTaskStateChanged( TaskTreeItem* tree_item )
		{
			// A null item disables the whole property group and clears the texts and quest views.
			editorF.grpAllProperties.Enabled = tree_item != null;
			if( tree_item == null )
			{
				editorF.lbDisabled.Visible = false;
				editorF.edTaskName.Text = "";
				editorF.txtComment.Text = "";
				ClearQuestViews();
				return;
			}
			// SetText skips identical text, so comment change events do not loop back into the
			// controller.
			SetText( editorF.edTaskName, new string( Module1.GetCString( &tree_item->name ) ) );
			SetText( editorF.txtComment, new string( Module1.GetCString( &tree_item->comment ) ) );

			Task* task = controller.TryGetTask();
			// For a group, name and comment stay editable while the quest, item and parameter
			// controls are disabled.
			editorF.grpQuest.Enabled = editorF.grpTaskItems.Enabled = editorF.pParamControls.Enabled = task != null;
			editorF.lbDisabled.Visible = task != null && !task->active;
			if( task == null )
			{
				ClearQuestViews();
				return;
			}
			this.isActive = task->active;
			// The task's quest type is copied into the reused value, so the dialog starts from it.
			pQuestType->data = task->questType;
			if( editorF.taskStrView != null )
			{
				StrView view = editorF.taskStrView;
				view.ClearData();
				view.AddHRef( Module1.LocalizeUI( isActive ? "#trETaskActive" : "#trETaskDisabled" ), new OnReferenceClick( form_ChangeActive ) );
				view.AddNewLine();
				view.AddText( Module1.LocalizeUI( "#trEPlayer" ) + " " );
				view.AddHRef( task->playerType.ToString(), new OnReferenceClick( form_SwitchPlayer ) );
				view.AddNewLine();
				view.AddText( Module1.LocalizeUI( "#trEQuestType" ) + " " );
				view.AddHRef( MissionCompleteF.MissionTypeToStr( &task->questType ), new OnReferenceClick( form_SelectQuestType ) );
				view.Invalidate();
			}
			if( editorF.qObjectStrView != null )
			{
				StrView view = editorF.qObjectStrView;
				view.ClearData();
				// The bool user data tells form_AddQuestmark which kind to add: false for a unit,
				// true for a location.
				view.AddHRef( Module1.LocalizeUI( "#trEAddUnit" ), new OnReferenceClick( form_AddQuestmark ), false );
				view.AddNewLine();
				view.AddHRef( Module1.LocalizeUI( "#trEAddLocation" ), new OnReferenceClick( form_AddQuestmark ), true );
				view.AddNewLine();
				view.AddHRef( Module1.LocalizeUI( "#trEDelCurrElement" ), new OnReferenceClick( form_DeleteQuestmark ) );
				view.Invalidate();
			}
			UpdateQuestMarkList();
			// Shown without the handlers, which would write the shown values back to the task.
			editorF.cbQuestTurns.CheckedChanged -= new EventHandler( form_TaskTimer_Checked );
			editorF.edQuestTurns.ValueChanged -= new EventHandler( form_TaskTimer_Changed );
			editorF.cbQuestTurns.Checked = task->awaitTrn > 0;
			// Clamped into the control's range, because assigning an out-of-range Value to a
			// NumericUpDown throws; e.g. 500 with a Maximum of 100 shows 100.
			editorF.edQuestTurns.Value = Math.Max( editorF.edQuestTurns.Minimum, Math.Min( editorF.edQuestTurns.Maximum, task->awaitTrn ) );
			editorF.cbQuestTurns.CheckedChanged += new EventHandler( form_TaskTimer_Checked );
			editorF.edQuestTurns.ValueChanged += new EventHandler( form_TaskTimer_Changed );
		}

		// Empties the quest mark list and the two link views.
		private void ClearQuestViews()
		{
			editorF.lstQuests.Items.Clear();
			if( editorF.taskStrView != null )
				editorF.taskStrView.ClearData();
			if( editorF.qObjectStrView != null )
				editorF.qObjectStrView.ClearData();
		}

		private static void SetText( Control control, string text )
		{
			// Same text is not set again, so a caret in an edit box stays where it is.
			if( control.Text != text )
				control.Text = text;
		}

		protected unsafe void form_CommentChanged( object sender, EventArgs e )
		{
			// Runs on every text change; the controller ignores text equal to the stored comment.
			NativeString* text = Module1.NewNativeString( editorF.txtComment.Text );
			controller.OnTaskCommentChanging( text );
			TriggerEditorSystem.FreeString( text );
		}

		protected void form_TaskName_KeyPress( object sender, KeyPressEventArgs e )
		{
			// Enter applies the name and is marked handled, so the box does not process the key
			// itself.
			if( e.KeyChar == (char)13 )
			{
				form_TaskNameApply( sender, e );
				e.Handled = true;
			}
		}

		/// <summary>
		/// A name that is empty or already used turns the box red and stays unapplied.
		/// </summary>
		protected unsafe void form_TaskNameApply( object sender, EventArgs e )
		{
			NativeString* text = Module1.NewNativeString( editorF.edTaskName.Text );
			bool ok = controller.OnTaskRename( text );
			TriggerEditorSystem.FreeString( text );
			// Red marks a rejected name; the next focus gain resets it to black.
			editorF.edTaskName.ForeColor = ok ? Color.Black : Color.Red;
			if( ok )
				this.initTaskNameText = editorF.edTaskName.Text;
		}

		protected unsafe void form_AddQuestmark( int ref_id, object user_data )
		{
			// user_data is the bool registered with the link in OnTaskStateChanged.
			bool is_location = (bool)user_data;
			NameEditData data = new NameEditData();
			data.caption = "#trEPropertyQuest";
			data.title = is_location ? "#trEAddLocation" : "#trEAddUnit";
			data.value = "";
			// A cancelled dialog or an empty entry adds nothing.
			if( NameEditF.Show( editorF, data ) && data.value.Length > 0 )
			{
				NativeString* text = Module1.NewNativeString( data.value );
				if( is_location )
					controller.OnQuestmarkLocationAdded( text );
				else
					controller.OnQuestmarkUnitAdded( text );
				TriggerEditorSystem.FreeString( text );
			}
		}

		protected unsafe void form_DeleteQuestmark( int ref_id, object user_data )
		{
			int index = editorF.lstQuests.SelectedIndex;
			// The index maps into questmarks, which UpdateQuestMarkList filled in the same order
			// as the list rows.
			if( questmarks != null && index >= 0 && index < questmarks.Count )
			{
				TriggerEditor.TaskTree.QuestMarkInfo info = (TriggerEditor.TaskTree.QuestMarkInfo)questmarks[index];
				NativeString* text = Module1.NewNativeString( info.name );
				controller.OnQuestmarkDeleted( text, info.isBuilding );
				TriggerEditorSystem.FreeString( text );
			}
		}


		/*	=========================================================
			On Task Event functions
			====================================================== */
		public override void OnTaskListChanged()
		{
		}

		public override unsafe void OnActiveTaskChanged( TaskTreeItem* tree_item, int actions_enabled )
		{
		}

		public override unsafe void OnTaskAction( TaskTreeItem* root_item, TaskTreeItem* tree_item, int action )
		{
		}

		/*	=========================================================
			Tasks Editor events
			=========================================================	*/
		protected void UpdateQuestMarkList()
		{
			ArrayList new_list = new ArrayList();
			// questmarks is replaced before the rows are rebuilt, which keeps both in step.
			questmarks = new_list;
			controller.GetQuestMarkList( new_list );

			editorF.lstQuests.Items.Clear();
			for( int i = 0; i < questmarks.Count; i++ )
			{
				TriggerEditor.TaskTree.QuestMarkInfo info = (TriggerEditor.TaskTree.QuestMarkInfo)questmarks[i];
				editorF.lstQuests.Items.Add( info.uiText );
			}
		}

		/*	=========================================================
			Task Editor Controls event processing
			=========================================================	*/
		protected void form_ChangeActive( int ref_id, object user_data )
		{
			// Uses the flag cached at the last display; the controller writes only when the value
			// differs from the task.
			bool new_active = !this.isActive;
			controller.OnTaskActiveChanging( new_active );
		}

		protected void form_SwitchPlayer( int ref_id, object user_data )
		{
			controller.OnSwitchQuestPlayer();
		}

		protected unsafe void form_SelectQuestType( int ref_id, object user_data )
		{
			ParameterValue* param_value = this.pQuestType;
			// Edits the shared value in place. On success only its data part is passed on, and
			// OnQuestTypeChanged compares that with the task.
			if( ParamEditorInfo.EditParameter( (int)param_value->type, param_value, controller.GetTriggerSystem() ) )
			{
				controller.OnQuestTypeChanged( &param_value->data );
			}
		}

		protected void form_TaskTimer_Checked( object sender, EventArgs e )
		{
			// Checking sets 1 and unchecking sets 0. NumericUpDown raises ValueChanged only when
			// Value actually changes, and that event sends the new turn count to the controller.
			if( editorF.cbQuestTurns.Checked )
			{
				editorF.edQuestTurns.Value = new decimal( 1 );
			}
			else
			{
				editorF.edQuestTurns.Value = new decimal( 0 );
			}
		}

		protected void form_TaskTimer_Changed( object sender, EventArgs e )
		{
			// The decimal is truncated to int; 0 means no timer, matching the checkbox state
			// awaitTrn > 0.
			int new_int_value = (int)editorF.edQuestTurns.Value;
			controller.OnTaskTimerChanged( new_int_value );
		}

		protected void form_TaskName_FocusGained( object sender, EventArgs e )
		{
			this.initTaskNameText = editorF.edTaskName.Text;
			editorF.edTaskName.ForeColor = Color.Black;
		}

		protected void form_TaskName_FocusLost( object sender, EventArgs e )
		{
		}
	}
}

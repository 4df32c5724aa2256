/*
 * Holds the editor's single shared state: current layer, scale, brush, faction, difficulty,
 * display flags and tool items. Most setters raise an event only on a real change and then clear
 * the edited user-area outline. Map lifecycle calls (Init, NewMap, ReLoadMap, ResizeMap, Reset,
 * DoOnClose) drive the native map document through Module1, then refresh the trigger and dialog
 * editors, the palette and the view. Edits become EditorAction objects pushed onto a native undo
 * stack, either executed on push or recorded as already applied, and OnUndoChanged follows. Init
 * must run before most other members, because the pointers and forms it creates are used without
 * null checks.
 */
using System;
using System.IO;
using System.Drawing;
using FormUtils;
using StdLib;
using Logic;
using Logic.Extention;
using DataStorage;
using Base;
using Math3d;
using DotNetLib;

using TriggerEditor;
using DialogEditor;

namespace MapEditor2 {

// palette tools, also the indices of MapEditor's tool items
enum t_tool { TERRAIN, EXTRA_TERRAIN, BUILDINGS, LOCATIONS, UNIT, BIRD, ORIENT, DEPLOY, USER_AREA }

// event handler types
delegate void NotifyEvent();
delegate void BorderChangedEvent(int border);
/// <summary>
/// The layer arrives as a raw native pointer; SetCurrentLayer compares these pointers to detect a
/// change, so listeners get the same address the editor stores.
/// </summary>
unsafe delegate void LayerChangedEvent(StdLib.MapLayer* layer);
delegate void MapScaleChangedEvent(int scale);
delegate void TerrainBrushChangedEvent(int brush);
delegate void ToolItemChangedEvent(int tool_id, int item_id);
delegate void FractionChangedEvent(int fractionId);
delegate void DifficultyChangedEvent(int difficulty);
delegate void ShowItemsChangedEvent(bool show);
/// <summary>
/// In EditStructProperties the old name is a temporary native string that is destroyed right after
/// the event returns, so listeners must copy it if they need it later.
/// </summary>
unsafe delegate void NameChangedEvent(std.NativeString* oldName, std.NativeString* newName);

///////////////////////////////////////////////////////////////////////////////////////////
// class MapEditor
//
// Stores global state of the program, manages all basic operations with a map document.
//
partial class MapEditor : IDisposable {

	/// <summary>
	/// Created during type initialization with field defaults only (null pointers, zero values);
	/// Init fills in the real state later.
	/// </summary>
	private static MapEditor g_MapEditor = new MapEditor();

	public static MapEditor Get {
		get {
			return g_MapEditor;
		}
	}

	//////////////////////////////////////////////////////////////////////
	// event handlers for various notifications

	// raised when app is about to close
	public event NotifyEvent OnAppClose;
	// raised when new empty map is created
	public event NotifyEvent OnNewMap;
	// raised when map size is changed
	public event NotifyEvent OnMapResized;
	// raised when map data is loaded from the disk
	public event NotifyEvent OnMapLoaded;
	// raised when map data is saved to the disk
	public event NotifyEvent OnMapSaved;
	// raised when document modified flag is changed
	public event NotifyEvent OnModifiedChanged;
	// raised when document needrebuild flag is changed
	public event NotifyEvent OnNeedRebuildChanged;
	// raised before current map scale is changed
	public event NotifyEvent OnBeforeMapScaleChanged;
	// raised after current map scale is changed
	public event NotifyEvent OnAfterMapScaleChanged;
	// raised after AddAction, ExecuteAction, Undo, Redo, ClearUndo
	public event NotifyEvent OnUndoChanged;
	// raised when triggered zone parameters are changed
	public event NotifyEvent OnTriggerZoneChanged;
	// raised when triggers are changed
	public event NotifyEvent OnTriggersChanged;
	// raised when user area changed
	public event NotifyEvent OnUAZoneChanged;
	// raised when user areas changed
	public event NotifyEvent OnUAsChanged;
	// raised when functions changed
	public event NotifyEvent OnFunctionsChanged;
	// raised when fraction properties changed
	public event NotifyEvent OnFractionPropertiesChanged;
	// raised when current border changed
	public event BorderChangedEvent OnBorderChanged;
	// raised when current drawing (map) layer changed
	public event LayerChangedEvent OnLayerChanged;
	// raised when current map scale changed
	public event MapScaleChangedEvent OnMapScaleChanged;
	// raised when curent terrain brush changed
	public event TerrainBrushChangedEvent OnTerrainBrushChanged;
	// raised when value of item in toolbar changed (tool is id, item is value)
	public event ToolItemChangedEvent OnToolItemChanged;
	// raised when curently seleceted fraction changed
	public event FractionChangedEvent OnFractionChanged;
	// raised when curently seleceted difficulty changed
	public event DifficultyChangedEvent OnDifficultyChanged;
	// raised when visibility of locations changed
	public event ShowItemsChangedEvent OnShowNamesChanged;
	/// <summary>
	/// Raised only by the ShowLocNames setter, and only when the value actually flips.
	/// </summary>
	public event ShowItemsChangedEvent OnShowLocNamesChanged;
	/// <summary>
	/// Raised only by the ForceShowDeploy setter; switching to the deploy layer (id 5) does not
	/// raise it, even though CanShowDeploy then returns true.
	/// </summary>
	public event ShowItemsChangedEvent OnShowDeployChanged;
	// raised when unit name changed in resources (1 name is currently selected)
	public event NameChangedEvent OnUnitNameChanged;
	// raised when building name changed in resources
	public event NameChangedEvent OnBuildingNameChanged;
	// raised when location name changed
	public event NameChangedEvent OnLocationNameChanged;
	// raised when user area name changed
	public event NameChangedEvent OnUserAreaNameChanged;
	// raised when game dialog name changed
	public event NameChangedEvent OnGameDialogNameChanged;

	//////////////////////////////////////////////////////////////////////////////
	// edit operations

	// Run script editor
	public void ShowTriggers() {

		// triggerEditor is created in Init, so this call must come after Init.
		triggerEditor.OpenEditor();
	}

	// Run dialogs editor
	public void ShowDialogs() {

		dialogEditor.OpenEditor();
	}

	// returns configuration object corrensponding to user/local settings
	public AppConfig UserCfg {
		get {
			return userConfig;
		}
	}

	// returns configuration object corrensponding to technical program settings
	public AppConfig ProgCfg {
		get {
			return programConfig;
		}
	}

	public unsafe FormUtils.MRUList* AppMRUList {
		get {
			return appMRUList;
		}
	}

	/// <summary>
	/// Unlike ShowMainForm, this checks for a missing main form, so it can be called before Init
	/// has created pMainF.
	/// </summary>
	public void ActivateMainForm() {

		if (pMainF != null)
			pMainF.Activate();
	}

	public void ShowMainForm() {

		pMainF.BringToFront();
	}

	public unsafe void ReLoadMap(std.LoadResultVector* loadResults) {
		// The read-only flag is read before LoadMapData runs, so Reset receives the flag the
		// document had before this load.
		bool SilentMode = Module1.GetMapDocument()->docReadOnly != 0;

		// loadResults is dereferenced and passed by value, so a null pointer is not allowed here.
		Module1.GetMapDocument()->LoadMapData(*loadResults);
		Module1.GetMapDocument()->PostMapLoad();

		// Both editors get pointers into the freshly loaded document, so this must follow
		// LoadMapData and PostMapLoad.
		triggerEditor.OnLoadDocument(&Module1.GetMapDocument()->triggers);
		dialogEditor.OnLoadDocument(&Module1.GetMapDocument()->dialogs);

		// validate curent values
		ValidateMapData();
		// The faction and difficulty are validated before the location replacement pass, and both
		// happen before the palette's faction list is rebuilt.
		LocsReplaceF.ReplaceLocations(null);	// objects of unknown types: replace, keep or remove

		pPaletteF.UpdateFractionList();

		// Reset is bracketed by the view's lock/unlock pair; inside it, ClearActions and
		// NotifyToolItems raise OnUndoChanged and one OnToolItemChanged per tool.
		MapView.Get.LockVisualUpdates();
		Reset(SilentMode);
		MapView.Get.UnlockVisualUpdates();

		// Listeners are notified in a fixed order: loaded, faction properties, functions,
		// triggers, then user areas. The outline is cleared last.
		if (OnMapLoaded != null)
			OnMapLoaded();

		if (OnFractionPropertiesChanged != null)
			OnFractionPropertiesChanged();

		if (OnFunctionsChanged != null)
			OnFunctionsChanged();

		if (OnTriggersChanged != null)
			OnTriggersChanged();

		if (OnUAsChanged != null)
			OnUAsChanged();

		ClearUAZone();
	}

	public unsafe void Save(bool isMessageBox)
	{
		// The save runs first. Afterwards the trigger and dialog editors' collections are copied
		// into the document's own triggers and dialogs.
		atnSave.ExecuteSave(null, null, isMessageBox);

		Module1.GetMapDocument()->triggers.Copy(triggerEditor.Triggers);
		Module1.GetMapDocument()->dialogs.Copy(dialogEditor.Dialogs);
	}

	public unsafe void SaveAs() {

		atnSave.ExecuteSaveAs(null, null);

		Module1.GetMapDocument()->triggers.Copy(triggerEditor.Triggers);
		Module1.GetMapDocument()->dialogs.Copy(dialogEditor.Dialogs);
	}

	public int CheckSave(string caption, string text) {

		// Turns the bool from the two-argument CheckMapSave into 1 or 0, while the overload
		// without arguments passes CheckMapSave's int through unchanged.
		return atnSave.CheckMapSave(caption, text) ? 1 : 0;
	}

	public int CheckSave() {

		return atnSave.CheckMapSave();
	}

	public void FireSave() {

		if (OnMapSaved != null)
			OnMapSaved();
	}

	public void ChangeFractions() {

		// The lists and views are refreshed only when the factions dialog returns true, but the
		// user-area outline is cleared either way.
		if (FractionsF.ChangeFractions(pMainF)) {

			pPaletteF.UpdateFractionList();

			if (OnFractionPropertiesChanged != null)
				OnFractionPropertiesChanged();

			// Units are redrawn only while canShowUnits is set; buildings are always redrawn
			// because they can show the owner faction.
			if (canShowUnits)
				MapView.Get.UpdateAllUnits(false);

			MapView.Get.UpdateAllBuildings();
		}

		ClearUAZone();
	}

	public PaletteF Palette {
		set {
			pPaletteF = value;
		}
	}

	public unsafe StdLib.MapLayer* CurrentLayer {
		get {
			return currentLayer;
		}
		set {
			// SetCurrentLayer does the work: it compares pointers, raises OnLayerChanged and may
			// redraw units.
			SetCurrentLayer(value);
		}
	}

	public MapScaleInfo GetScaleInfo(int scale) {

		// scale must be 0 (full size) or 1 (half size), the two entries built by InitScaleTable;
		// any other value throws IndexOutOfRangeException.
		return scaleInfo[scale];
	}

	public MapScaleInfo CurrentScaleInfo {
		get {
			return scaleInfo[currentScaleId];
		}
	}

	public int CurrentScaleId {
		get {
			return currentScaleId;
		}
		set {
			// The order is fixed: OnBeforeMapScaleChanged, store the value,
			// OnMapScaleChanged(value), then OnAfterMapScaleChanged. No range check is made, so
			// storing 2 would make CurrentScaleInfo throw later.
			if (currentScaleId != value) {

				if (OnBeforeMapScaleChanged != null)
					OnBeforeMapScaleChanged();

				currentScaleId = value;

				if (OnMapScaleChanged != null)
					OnMapScaleChanged(value);

				if (OnAfterMapScaleChanged != null)
					OnAfterMapScaleChanged();
			}
		}
	}

	public int CurrentTerrainBrush {
		get {
			return currentBrush;
		}
		set {
			// The event fires only on a real change, and the user-area outline is then cleared.
			if (currentBrush != value) {

				currentBrush = value;

				if (OnTerrainBrushChanged != null)
					OnTerrainBrushChanged(value);

				ClearUAZone();
			}
		}
	}

	public int CurrentFraction {
		get {
			return fraction;
		}
		set {
			// ValidateMapData also resets through this setter, so a faction forced back to 0 still
			// raises OnFractionChanged and clears the outline.
			if (fraction != value) {

				fraction = value;

				if (OnFractionChanged != null)
					OnFractionChanged(value);

				ClearUAZone();
			}
		}
	}

	public unsafe int Difficulty {
		get {
			return difficulty;
		}
		set {
			// This setter has no equality check and no range check. Units are redrawn with force
			// both before and after the value changes (when canShowUnits is set), and the new
			// value is pushed to the document as its id.
			UpdateUnitView(true);
			difficulty = value;

			Module1.SetDocumentId(Module1.GetMapDocument(), value);

			if (OnDifficultyChanged != null)
				OnDifficultyChanged(difficulty);

			UpdateUnitView(true);
			ClearUAZone();
		}
	}

	public int BorderMode {
		get {
			return borderMode;
		}
		set {
			if (borderMode != value) {

				// The event fires only on a change, and the user-area outline is cleared
				// afterwards.
				borderMode = value;

				if (OnBorderChanged != null)
					OnBorderChanged(value);

				ClearUAZone();
			}
		}
	}

	public bool ShowNames {
		get {
			return showNames;
		}
		set {
			if (showNames != value) {

				// The event fires only when the flag flips.
				showNames = value;

				if (OnShowNamesChanged != null)
					OnShowNamesChanged(value);
			}
		}
	}

	public bool ShowLocNames {
		get {
			return showLocNames;
		}
		set {
			if (showLocNames != value) {

				showLocNames = value;

				if (OnShowLocNamesChanged != null)
					OnShowLocNamesChanged(value);
			}
		}
	}

	public bool ForceShowDeploy {
		get {
			return forceShowDeploy;
		}
		set {
			if (forceShowDeploy != value) {

				// Combined with the layer id in CanShowDeploy, so deploy marks stay visible on
				// every layer while this flag is set.
				forceShowDeploy = value;

				if (OnShowDeployChanged != null)
					OnShowDeployChanged(value);
			}
		}
	}

	public void SetToolItem(int tool_id, int item_id) {

		// tool_id indexes the nine-entry toolItemValue array, one entry per t_tool value. A value
		// outside 0..8 throws. Unlike most setters here, this one leaves the user-area outline
		// alone.
		if (toolItemValue[tool_id] != item_id) {

			toolItemValue[tool_id] = item_id;

			if (OnToolItemChanged != null)
				OnToolItemChanged(tool_id, item_id);
		}
	}

	public int GetToolItem(int tool_id)
	{
		return toolItemValue[tool_id];
	}

	public unsafe void DoUnitNameChanged(std.NativeString* oldName, std.NativeString* newName) {

		// These Do* methods only relay the rename to their event; with no subscriber they do
		// nothing.
		if (OnUnitNameChanged != null)
			OnUnitNameChanged(oldName, newName);
	}

	public unsafe void DoBuildingNameChanged(std.NativeString* oldName, std.NativeString* newName) {

		if (OnBuildingNameChanged != null)
			OnBuildingNameChanged(oldName, newName);
	}

	public unsafe void DoLocationNameChanged(std.NativeString* oldName, std.NativeString* newName) {

		if (OnLocationNameChanged != null)
			OnLocationNameChanged(oldName, newName);
	}

	public unsafe void DoUserAreaNameChanged(std.NativeString* oldName, std.NativeString* newName) {

		if (OnUserAreaNameChanged != null)
			OnUserAreaNameChanged(oldName, newName);
	}

	public unsafe void DoGameDialogNameChanged(std.NativeString* oldName, std.NativeString* newName) {

		if (OnGameDialogNameChanged != null)
			OnGameDialogNameChanged(oldName, newName);
	}

	public void DoUpdateCaptions() {

		// Refreshes the title of the main window and of both separate editor windows.
		pMainF.UpdateCaption();
		triggerEditor.UpdateCaption();
		dialogEditor.UpdateCaption();
	}

	public unsafe void DoModifiedChanged() {

		// The undo stack's save point is updated before listeners run, so handlers that query the
		// undo state see the new one.
		Module1.UpdateUndoSavePoint(undoStack);

		if (OnModifiedChanged != null)
			OnModifiedChanged();

		ClearUAZone();
	}

	public unsafe void DoNeedRebuildChanged() {

		// Same pattern as DoModifiedChanged, but this updates the stack's clean state for the
		// rebuild flag.
		Module1.UpdateUndoCleanState(undoStack);

		if (OnNeedRebuildChanged != null)
			OnNeedRebuildChanged();

		ClearUAZone();
	}

	public void NotifyToolItems() {

		// Reports all nine tool items whether or not they changed, so listeners can resync after
		// Reset; the count 9 matches the t_tool values and toolItemValue's length.
		if (OnToolItemChanged != null)
			for (int i = 0; i < 9; i++)
				OnToolItemChanged(i, toolItemValue[i]);

		ClearUAZone();
	}

	// unit move action advises us to update unit views
	unsafe void UnitsMouseDown(Index* hex_pos, Index* prev_hex_pos) {
	}

	public unsafe string GetUnitInfo(GameUnitInfo* unit) {

		// Uses the unit's common name and views the same unit as CommonUnitInfo for type and
		// level, then defers to the overload below.
		return GetUnitInfo(&unit->common.name, (CommonUnitInfo*)unit);
	}

	public bool CanShowUnits() {

		return canShowUnits;
	}

	public unsafe void ChangeProperties(EditorUnitInfo* props)
	{
		// create properties change action
		ActionUnitProps *acUnits = (ActionUnitProps*)Module1.@new((uint)sizeof(ActionUnitProps));
		// The object is constructed in native memory, added to the undo stack and then executed.
		// OnUndoChanged fires only after the change has been applied.
		acUnits = Module1.ConstructActionUnitProps(acUnits, props);

		undoStack->Add((EditorAction*)acUnits);
		((EditorAction*)acUnits)->Execute();

		if (OnUndoChanged != null)
			OnUndoChanged();
	}

	public unsafe void ChangeProperties(LocationPropsChange* props)
	{
		// create properties change action
		ActionLocationProps *act = (ActionLocationProps*)Module1.@new((uint)sizeof(ActionLocationProps));
		act = Module1.ConstructActionLocationProps(act, props);

		undoStack->Add((EditorAction*)act);
		((EditorAction*)act)->Execute();

		if (OnUndoChanged != null)
			OnUndoChanged();
	}

	public unsafe void ChangeProperties(BuildingPropsChange* props)
	{
		// create properties change action
		ActionBuildingProps *act = (ActionBuildingProps*)Module1.@new((uint)sizeof(ActionBuildingProps));
		act = Module1.ConstructActionBuildingProps(act, props);

		undoStack->Add((EditorAction*)act);
		((EditorAction*)act)->Execute();

		if (OnUndoChanged != null)
			OnUndoChanged();
	}

	public unsafe void RemoveBuilding(Index *hex_pos,
		bool full_map_update)
	{
		// When the hex holds no settlement nothing is pushed and no event fires. full_map_update
		// is not read.
		Settlement *bld = Module1.FindSettlement(Module1.GetMapDocument(), hex_pos);

		if (bld != null) {

			// create erase action
			ActionEraseBuilding *act = (ActionEraseBuilding*)Module1.@new((uint)sizeof(ActionEraseBuilding));
			act = Module1.ConstructActionEraseBuilding(act, bld);

			undoStack->Add((EditorAction*)act);
			((EditorAction*)act)->Execute();

			if (OnUndoChanged != null)
				OnUndoChanged();
		}
	}

	public unsafe void RemoveLocation(Index *hex_pos,
		bool full_map_update)
	{
		// Same flow as RemoveBuilding, for the location found on the hex.
		AltLocation *loc = Module1.FindAltLocation(Module1.GetMapDocument(), hex_pos);

		if (loc != null) {

			// create erase action
			ActionEraseLocation *act = (ActionEraseLocation*)Module1.@new((uint)sizeof(ActionEraseLocation));
			act = Module1.ConstructActionEraseLocation(act, loc);

			undoStack->Add((EditorAction*)act);
			((EditorAction*)act)->Execute();

			if (OnUndoChanged != null)
				OnUndoChanged();
		}
	}

	public unsafe bool IsUnitBufferExists()
	{
		// Each buffer stays null until the first copy of its kind. A later copy replaces the
		// pointer, and the buffer is never cleared here.
		return unitCopyBuffer != null;
	}

	public unsafe EditorUnitInfo* GetBufferedUnit()
	{
		return unitCopyBuffer;
	}

	public unsafe bool IsLocationBufferExists()
	{
		return locCopyBuffer != null;
	}

	public unsafe AltLocation* GetBufferedLocation()
	{
		return locCopyBuffer;
	}

	public unsafe bool IsBirdBufferExists()
	{
		return birdCopyBuffer != null;
	}

	public unsafe EditorUnitInfo* GetBufferedBird()
	{
		return birdCopyBuffer;
	}

	public unsafe bool IsBuildingBufferExists() {
		return buildingCopyBuffer != null;
	}

	public unsafe Settlement* GetBufferedBuilding() {
		return buildingCopyBuffer;
	}

	public void FireTriggersChanged() {

		// The Fire* methods let other forms raise these events after they change triggers,
		// functions or user areas themselves.
		if (OnTriggersChanged != null)
			OnTriggersChanged();
	}

	public void FireFunctionsChanged() {

		if (OnFunctionsChanged != null)
			OnFunctionsChanged();
	}

	public void FireUAsChanged() {

		if (OnUAsChanged != null)
			OnUAsChanged();
	}

	// Run random map generation
	public unsafe bool RunGenerator(bool isDefault, bool autoclose, bool *run_in_game)
	{
		// run_in_game is handed straight through for GenerateMap to fill in.
		return GenerateProcessF.GenerateMap(isDefault, autoclose, run_in_game);
	}

	// Run single-player game
	public void Execute() {

		RunGameF.ShowRunDialog();
	}

	public bool ShowLocText {
		get {
			return showLocText;
		}
		set {
			// No event is raised; GetUnitInfo reads the flag each time it builds a label, so
			// labels change only on the next redraw.
			showLocText = value;
		}
	}

	public bool ShowStartupDialog {
		get {
			return showStartupDialog;
		}
		set {
			showStartupDialog = value;
		}
	}

	public unsafe void AddAction(EditorAction *action)
	{
		// The action is not executed here. This is for actions already applied to the map, such as
		// finished drag strokes and placements.
		undoStack->Add(action);

		if (OnUndoChanged != null)
			OnUndoChanged();
	}

	public unsafe void AddAndExecuteAction(EditorAction *action)
	{
		undoStack->Add(action);
		// Add comes before Execute, the same order ChangeProperties uses.
		action->Execute();

		if (OnUndoChanged != null)
			OnUndoChanged();
	}

	public unsafe void ClearActions()
	{
		Module1.ResetUndoStack(undoStack);

		if (OnUndoChanged != null)
			OnUndoChanged();
	}

	public unsafe void UndoAction()
	{
		// OnUndoChanged fires only when Undo reports that something was undone; with an empty
		// history nothing is raised.
		if (undoStack->Undo()) {

			if (OnUndoChanged != null)
				OnUndoChanged();
		}
	}

	public unsafe void RedoAction()
	{
		if (undoStack->Redo()) {

			if (OnUndoChanged != null)
				OnUndoChanged();
		}
	}

	public unsafe int	 GetMaxUndoCount()
	{
		return undoStack->maxSize;
	}

	public unsafe void SetMaxUndoCount(int count)
	{
		// The new limit goes to the native stack; GetMaxUndoCount reads it back from maxSize.
		Module1.SetUndoCount(undoStack, count);
	}

	public unsafe void FillGameDialogNames(std.StringVector* dialogNames)
	{
		dialogEditor.FillGameDialogNames(dialogNames);
	}

	// returns pointer to units stored in resources
	public unsafe DocResource_UnitCollection* GetUnitsResources() {
		return resUnits;
	}

	// returns pointer to deploy stored in resources
	public unsafe DocResource_DeployCollection* GetDeployResources() {
		return resDeploy;
	}

	// returns pointer to buildings stored in resources
	public unsafe DocResource_BuildingCollection* GetBuildingsResources() {
		return resBuildings;
	}

	// returns pointer to terrain stored in resources
	public unsafe DocResource_TerrainCollection* GetTerrainResources() {
		return resTerrain;
	}

	public unsafe DocResource_ExtraTerrainCollection* GetExtraTerrainResources()
	{
		return resExtraTerrain;
	}

	// returns pointer to locations stored in resources
	public unsafe DocResource_LocationCollection* GetLocationsResources() {
		return resLocations;
	}

	// returns pointer to user areas stored in resources
	public unsafe DocResource_UAZoneCollection* GetUAZonesResources() {
		return resUAZones;
	}

	// returns pointer to sounds stored in resources
	public unsafe DocResource_SoundCollection* GetSoundsResources() {
		return resSounds;
	}

	public unsafe ExtraParams* GetExtraParameters()
	{
		return extraParams;
	}

	public bool IsSilentMode() {
		return silentMode;
	}
	public unsafe void DocResourceSelected(DocResource *resource) {

		// Assigning CurrentLayer may raise OnLayerChanged and clear the outline before the tree
		// node and the palette item are selected.
		CurrentLayer = &resource->drLayer;

		pMainF.SelectResourceNode(&resource->drNode);
		pPaletteF.SelectResource(resource->drIndex);
	}

	public unsafe void DocResourceNodeSelected(DocResourceNode *resourceNode) {

		CurrentLayer = &resourceNode->drLayer;
		pMainF.SelectResourceNode(resourceNode);
	}

	public MainF GetMainF()
	{
		return pMainF;
	}

	public TriggerEditor.TriggerEditorSystem TriggerEditorSys {
		get {
			return triggerEditor;
		}
	}

	public DialogEditor.DialogEditorSystem DialogEditorSys {
		get {
			return dialogEditor;
		}
	}
			
	public void HideStartupFrame() {

		if (startupF != null)
			startupF.Hide();
	}

	/// <summary>
	/// Clipboard copies used by CopyUnit/CopyStruct and PasteUnit/PasteStruct; units and air units
	/// (birds) keep separate buffers.
	/// </summary>
	unsafe EditorUnitInfo* unitCopyBuffer;
	unsafe EditorUnitInfo* birdCopyBuffer;
	unsafe Settlement* buildingCopyBuffer;
	unsafe AltLocation* locCopyBuffer;

	unsafe void ResetTerrainResources(std.NativeString* presetName)
	{
		// The preset file is reloaded, and the resource tree and terrain palette rebuilt, only
		// when AreStringsEqual returns true for the given name and the current preset.
		if (Module1.AreStringsEqual(presetName, &resTerrain->terrainResources.strPresetName))
		{
			resTerrain->LoadPresetResFile(presetName);
			DocResourceRepository.Get.LoadTree();
			pPaletteF.UpdateTerrainList();
		}
	}

	unsafe Settlement *BuildingClone(Settlement *building)
	{
		// Allocates native memory for a Settlement and copy-constructs it from the given one;
		// CopyStruct stores the result.
		return Module1.ConstructSettlement((Settlement*)Module1.@new((uint)sizeof(Settlement)), building);
	}

	unsafe AltLocation *LocClone(AltLocation *loc)
	{
		return Module1.ConstructAltLocation((AltLocation*)Module1.@new((uint)sizeof(AltLocation)), loc);
	}

	private void InitScaleTable() {

		// Two zoom levels are built. Index 1 is index 0 halved: 56x49 becomes 28x24 (49/2 rounded
		// down), row distance 42 becomes 21, and line widths are roughly halved.
		scaleInfo = new MapScaleInfo[2];

		scaleInfo[0] = new MapScaleInfo();
		scaleInfo[0].hexSize = new Size(56, 49);
		scaleInfo[0].structureSize = new Size(32, 32);
		scaleInfo[0].unitSize = new Size(32, 32);
		scaleInfo[0].hexRowDist = 42;
		scaleInfo[0].scaleCoeff = 1.0f;
		scaleInfo[0].riverWidth = 14;
		scaleInfo[0].roadWidth = 10;
		scaleInfo[0].impassableWidth = 3;
		scaleInfo[0].fontSize = 8.0f;
		scaleInfo[0].nameOffs = new Point(16, 38);

		scaleInfo[1] = new MapScaleInfo();
		scaleInfo[1].hexSize = new Size(28, 24);
		scaleInfo[1].structureSize = new Size(16, 16);
		scaleInfo[1].unitSize = new Size(16, 16);
		scaleInfo[1].hexRowDist = 21;
		scaleInfo[1].scaleCoeff = 0.5f;
		scaleInfo[1].riverWidth = 7;
		scaleInfo[1].roadWidth = 5;
		scaleInfo[1].impassableWidth = 2;
		scaleInfo[1].fontSize = 8.0f;
		scaleInfo[1].nameOffs = new Point(8, 19);

		for (int i = 0; i < scaleInfo.Length; i++) {

			MapScaleInfo info = scaleInfo[i];

			// File names carry the hex width. At scale 0 this gives _Mask_56.bmp; at scale 1 it
			// gives _Mask_28.bmp. The relative paths resolve against the current directory.
			string mh_mask = string.Format("DataTools/MapEditor2/Terrain/_Mask_{0}.bmp", info.hexSize.Width);
			string mh_markerRed = string.Format("DataTools/MapEditor2/Terrain/_MarkerRed_{0}.bmp", info.hexSize.Width);
			string mh_markerGreen = string.Format("DataTools/MapEditor2/Terrain/_MarkerGreen_{0}.bmp", info.hexSize.Width);
			string mh_deploy = string.Format("DataTools/MapEditor2/Terrain/_Deploy_{0}.bmp", info.hexSize.Width);

			// A missing image is replaced by a 1x1 blank bitmap, so later drawing and
			// MakeTransparent never see null.
			if (File.Exists(mh_mask))
				info.selectionMask = (Bitmap)Image.FromFile(mh_mask);
			else
				info.selectionMask = new Bitmap(1, 1);

			if (File.Exists(mh_markerRed))
				info.markerRed = (Bitmap)Image.FromFile(mh_markerRed);
			else
				info.markerRed = new Bitmap(1, 1);

			if (File.Exists(mh_markerGreen))
				info.markerGreen = (Bitmap)Image.FromFile(mh_markerGreen);
			else
				info.markerGreen = new Bitmap(1, 1);

			if (File.Exists(mh_deploy))
				info.deploy = (Bitmap)Image.FromFile(mh_deploy);
			else
				info.deploy = new Bitmap(1, 1);

			// make all markers transparent
			info.markerRed.MakeTransparent(System.Drawing.Color.White);
			// Markers drop white pixels and the deploy image drops black ones; the selection mask
			// is left as loaded.
			info.markerGreen.MakeTransparent(System.Drawing.Color.White);
			info.deploy.MakeTransparent(System.Drawing.Color.Black);
		}
	}

	AppConfig userConfig;
	AppConfig programConfig;
	unsafe FormUtils.MRUList *appMRUList;

	MainF pMainF;
	PaletteF pPaletteF;
	ActionSave atnSave;
	MapEditStartupF startupF;
	unsafe StdLib.MapLayer *currentLayer = null;
	int currentScaleId;
	int currentBrush;
	int borderMode;
	int fraction;
	bool showNames;
	bool showLocNames;
	bool showLocText;
	/// <summary>
	/// True from ToolMouseDown until ToolMouseUp; ToolMouseMove draws only while it is set, and
	/// Reset clears it.
	/// </summary>
	bool drawing;
	bool showStartupDialog;
	bool forceShowDeploy;
	bool silentMode;
	bool canShowUnits;
	int difficulty;
	int prevDifficulty;
	/// <summary>
	/// One value per t_tool entry. TERRAIN at 0 or more selects plain terrain drawing;
	/// EXTRA_TERRAIN, BUILDINGS, LOCATIONS, UNIT and BIRD store a 1-based index, where 0 or less
	/// means no object.
	/// </summary>
	int[] toolItemValue;
	MapScaleInfo[] scaleInfo;
	unsafe UndoStack *undoStack = null;
	unsafe ExtraParams* extraParams = null;

	/// <summary>
	/// Each stroke action is created on first use during a drag, gathers every hex of that drag,
	/// and is handed to the undo stack or deleted on mouse up.
	/// </summary>
	unsafe ActionDrawTerrain *terrainDrawAction = null;
	unsafe ActionExtTerrain *riverDrawAction = null;
	unsafe ActionExtTerrain *roadDrawAction = null;
	unsafe ActionExtTerrain *impassableDrawAction = null;
	unsafe ActionDeploy *deployDrawAction = null;

	// Data Resources
	unsafe DocResource_UnitCollection *resUnits;
	unsafe DocResource_DeployCollection *resDeploy;
	unsafe DocResource_BuildingCollection *resBuildings;
	unsafe DocResource_TerrainCollection *resTerrain;
	unsafe DocResource_ExtraTerrainCollection *resExtraTerrain;
	unsafe DocResource_LocationCollection *resLocations;
	unsafe DocResource_UAZoneCollection *resUAZones;
	unsafe DocResource_SoundCollection *resSounds;

	TriggerEditor.TriggerEditorSystem triggerEditor;
	DialogEditor.DialogEditorSystem dialogEditor;

	// Creates the program state, the main window (which creates the map view and the palette)
	// and loads the resources. Called once by Main before the message loop.
	public unsafe void Init() {

		// The user settings file has a bare name and the program settings file a relative path, so
		// both resolve against the current directory.
		userConfig = new AppConfig(Module1.NewNativeString("MapEditor2.user.xml"));
		programConfig = new AppConfig(Module1.NewNativeString("DataTools/MapEditor2/MapEditor2.xml"));
		// Edit > Options settings (SettingsF keeps them in the user config)
		showStartupDialog = userConfig.GetInt("startupDialog", 1) != 0;
		showLocText = userConfig.GetInt("locText", 0) != 0;
		// The startup frame is shown and painted through DoEvents before the slow resource loading
		// below; HideStartupFrame closes it later.
		if (showStartupDialog) {
			startupF = new MapEditStartupF();
			startupF.Show();
			System.Windows.Forms.Application.DoEvents();
		}
		// The MRU capacity defaults to 8 entries. RecentFiles(false) then loads the saved list
		// into it.
		appMRUList = FormUtils.MRUList.Create(userConfig.GetInt("mruCount", 8));
		RecentFiles(false);
		toolItemValue = new int[9];
		// With TERRAIN at 0, terrain drawing is active first. EXTRA_TERRAIN at -1 would give item
		// -2 in ToolApply, which counts as erase.
		toolItemValue[(int)t_tool.EXTRA_TERRAIN] = -1;
		InitScaleTable();

		// The undo depth comes from the user config, defaulting to 100.
		undoStack = Module1.ConstructUndoStack((UndoStack*)Module1.@new((uint)sizeof(UndoStack)), userConfig.GetInt("undoCount", 100));
		atnSave = new ActionSave();

		resUnits = DocResource_UnitCollection.Create();
		resDeploy = DocResource_DeployCollection.Create();
		resBuildings = DocResource_BuildingCollection.Create();
		resTerrain = DocResource_TerrainCollection.Create();
		resExtraTerrain = DocResource_ExtraTerrainCollection.Create();
		resLocations = DocResource_LocationCollection.Create();
		resUAZones = DocResource_UAZoneCollection.Create();
		resSounds = DocResource_SoundCollection.Create();
		// The resource tree is loaded only after all eight collections exist.
		DocResourceRepository.Get.LoadTree();

		triggerEditor = new TriggerEditor.TriggerEditorSystem();
		dialogEditor = new DialogEditor.DialogEditorSystem();

		showNames = true;
		showLocNames = true;
		canShowUnits = true;
		// Difficulty starts at 1 and is pushed to the document directly, without the Difficulty
		// setter and its events.
		difficulty = 1;
		Module1.SetDocumentId(Module1.GetMapDocument(), difficulty);

		// Created last. Per the comment above Init, the main window builds the view and the
		// palette, which sets the Palette property.
		pMainF = new MainF();
	}

	public unsafe void Dispose() {

		// Only the two config objects are released here; UserCfg and ProgCfg return null
		// afterwards.
		if (userConfig != null)
			userConfig.Dispose();

		if (programConfig != null)
			programConfig.Dispose();

		userConfig = programConfig = null;
	}

	// raised by the main form when it is closed
	public void DoOnClose() {

		// The close order is fixed: listeners first, then the MRU list is saved, both editors are
		// closed, and the configs are disposed last.
		if (OnAppClose != null)
			OnAppClose();

		RecentFiles(true);
		triggerEditor.Close();
		dialogEditor.Close();
		Dispose();
	}

	// the recent files list is kept beside the user settings
	unsafe void RecentFiles(bool save) {

		// The native Load/Save take a C string, so the ASCII bytes carry an explicit zero
		// terminator, and fixed pins the array for the call.
		byte[] name = System.Text.Encoding.ASCII.GetBytes("MapEditor2.mru\0");

		fixed (byte* p = name) {

			if (save)
				appMRUList->Save((sbyte*)p);
			else
				appMRUList->Load((sbyte*)p);
		}
	}

	// creates an empty map of the given size
	public unsafe void NewMap(MapInfo* info) {

		// Mirrors ReLoadMap without location replacement: Reset gets silent mode false, OnNewMap
		// replaces OnMapLoaded, and OnFunctionsChanged is not raised.
		Module1.GetMapDocument()->NewMap(info);
		triggerEditor.OnLoadDocument(&Module1.GetMapDocument()->triggers);
		dialogEditor.OnLoadDocument(&Module1.GetMapDocument()->dialogs);
		ValidateMapData();
		pPaletteF.UpdateFractionList();

		MapView.Get.LockVisualUpdates();
		Reset(false);
		MapView.Get.UnlockVisualUpdates();

		if (OnNewMap != null)
			OnNewMap();

		if (OnFractionPropertiesChanged != null)
			OnFractionPropertiesChanged();

		if (OnTriggersChanged != null)
			OnTriggersChanged();

		if (OnUAsChanged != null)
			OnUAsChanged();

		ClearUAZone();
	}

	// changes the map size (anchor is the side the map keeps, see NewMapF)
	public unsafe void ResizeMap(MapInfo* info, int anchor) {

		Module1.GetMapDocument()->ResizeMap(info, anchor);
		// ClearActions raises OnUndoChanged before saveIndex is set below.
		ClearActions();
		undoStack->saveIndex = -3; // the resized map is unsaved: no undo leads back to the saved state

		if (OnMapResized != null)
			OnMapResized();

		ClearUAZone();
	}

	// the current faction must exist in the loaded scenario, otherwise the neutral one (0) is used
	unsafe void ValidateMapData() {

		// Faction 0 always passes. Otherwise scenario entries 1..count are searched. Example:
		// count 3 with entries 2, 4, 7 and fraction 5 gives no match, so CurrentFraction becomes
		// 0, which raises OnFractionChanged.
		int count = Module1.GetFractionCount(Module1.GetMapDocument());
		bool found = fraction == 0;

		for (int i = 1; i <= count && !found; i++)
			found = Module1.GetScenarioEntry(Module1.GetMapDocument(), i) == fraction;

		if (!found)
			CurrentFraction = 0;

		// A difficulty outside 0..2, for example 3, is reset to 1 by direct assignment, so
		// OnDifficultyChanged is not raised here.
		if (difficulty < 0 || difficulty > 2)
			difficulty = 1;

		Module1.SetDocumentId(Module1.GetMapDocument(), difficulty);
	}

	// brings the editor state back to its start for a new document
	public unsafe void Reset(bool silent_mode) {

		silentMode = silent_mode;
		drawing = false;
		// The pointers to any stroke still in progress are dropped so the next stroke creates
		// fresh actions; these actions do not reach the undo stack.
		terrainDrawAction = null;
		riverDrawAction = null;
		roadDrawAction = null;
		impassableDrawAction = null;
		deployDrawAction = null;
		prevDifficulty = difficulty;

		ClearActions();
		DoUpdateCaptions();
		NotifyToolItems();
	}

	public unsafe void ClearUAZone() {

		AreaOutline* o = &Module1.GetMapDocument()->UserAreas;

		// Acts only when the outline has points and its First and Last pointers differ; otherwise
		// nothing is redrawn and no event fires.
		if (o->Points.Size != 0 && o->Points.Last != o->Points.First) {

			// The view is refreshed before the outline is cleared, so the area the old outline
			// covered gets repainted.
			MapView.Get.UpdateUAZone();
			Module1.ClearAreaOutline(Module1.GetMapDocument());

			if (OnUAZoneChanged != null)
				OnUAZoneChanged();
		}
	}

	// copies the user area into the edited outline
	public unsafe void SetUAZone(UserArea* ua) {

		// Refreshing the view before and after the copy repaints both the old outline area and the
		// new one.
		MapView.Get.UpdateUAZone();
		Module1.SetAreaOutline(Module1.GetMapDocument(), ua);
		MapView.Get.UpdateUAZone();

		if (OnUAZoneChanged != null)
			OnUAZoneChanged();
	}

	public void UpdateUnitView(bool force) {

		if (canShowUnits)
			MapView.Get.UpdateAllUnits(force);
	}

	unsafe void SetCurrentLayer(StdLib.MapLayer* layer) {

		if (currentLayer != layer) {

			// The air state is taken before the layer changes, so units are redrawn only when
			// switching into or out of layer 4.
			bool air = NeedShowAir();
			currentLayer = layer;

			if (OnLayerChanged != null)
				OnLayerChanged(layer);

			// ground and air units share hexes: the view shows the ones of the layer
			if (air != NeedShowAir())
				UpdateUnitView(true);

			ClearUAZone();
		}
	}

	// layer ids are the palette tab indices
	unsafe int LayerId {
		get {
			// Without a layer the id is 0, the terrain tab.
			return currentLayer != null ? currentLayer->EditorLayer : 0;
		}
	}

	public bool CanShowDeploy() {

		// Tab 5 is the deploy layer, tab 6 the user-area layer (CanShowUAZone) and tab 4 the air
		// layer (NeedShowAir).
		return forceShowDeploy || LayerId == 5;
	}

	public bool CanShowUAZone() {

		return LayerId == 6;
	}

	public bool NeedShowAir() {

		return LayerId == 4;
	}

	public unsafe GameUnitInfo* GetMapUnit(Index* hex_pos, bool air) {

		return Module1.FindUnitInfo(Module1.GetMapDocument(), hex_pos, air);
	}

	// text shown beside a unit: localized name (and level when asked by ShowLocText)
	public unsafe string GetUnitInfo(std.NativeString* name, CommonUnitInfo* unit) {

		// a unit without its own name shows its type's name
		if (Module1.IsEmpty(name))
			name = &unit->type;

		// The lookup key is the name wrapped as "#<name>_name". A unit named Archer looks up
		// "#Archer_name"; with ShowLocText set and level[difficulty] equal to 3, the label becomes
		// "<localized> (3)".
		string s = Localization.EditorLocManager.Get.GetLocalized(String.Format("#{0}_name", new string(Module1.GetCString(name))), false, false);

		if (showLocText)
			s = String.Format("{0} ({1})", s, unit->level[difficulty]);

		return s;
	}

	// text shown beside a building: its name, with the owner faction when full
	public unsafe string GetBuildingInfo(Settlement* building, bool full) {

		// An empty building name falls back to its type. With full set and owner faction 2, a
		// building named Fort shows "Fort [2]".
		string s = new string(Module1.GetCString(Module1.IsEmpty(&building->name) ? &building->type : &building->name));

		if (full)
			s = String.Format("{0} [{1}]", s, building->fraction);

		return s;
	}

	// the palette tabs choose the layer: one layer object per tab (EditorLayer = tab index)
	unsafe StdLib.MapLayer* tabLayers;

	public unsafe void SelectLayer(int tab) {

		if (tabLayers == null) {

			// Seven layer objects are allocated on the first call only, and each is tagged with
			// its tab index. The stable addresses let SetCurrentLayer detect changes by pointer
			// comparison. tab must be 0..6.
			tabLayers = (StdLib.MapLayer*)Module1.@new(7u * (uint)sizeof(StdLib.MapLayer));
			for (int i = 0; i < 7; i++)
				tabLayers[i].EditorLayer = i;
		}

		CurrentLayer = &tabLayers[tab];
	}

	//////////////////////////////////////////////////////////////////////////////
	// map tools: the current layer (palette tab) and its tool item decide what the mouse does

	public unsafe void ToolMouseDown(Index* hex) {

		drawing = true;
		// A null previous hex tells ToolApply that this is a press and not a drag step.
		ToolApply(hex, null);
	}

	public unsafe void ToolMouseMove(Index* hex, Index* prev) {

		if (drawing)
			ToolApply(hex, prev);
	}

	public unsafe void ToolMouseUp() {

		drawing = false;
		// All five stroke slots are finished; FinishAction skips null ones. Each slot is then
		// cleared so the next press starts fresh actions.
		FinishAction((EditorAction*)terrainDrawAction);
		FinishAction((EditorAction*)riverDrawAction);
		FinishAction((EditorAction*)roadDrawAction);
		FinishAction((EditorAction*)impassableDrawAction);
		FinishAction((EditorAction*)deployDrawAction);
		terrainDrawAction = null;
		riverDrawAction = roadDrawAction = impassableDrawAction = null;
		deployDrawAction = null;
	}

	// an action that recorded something goes to the undo stack (it is already applied)
	unsafe void FinishAction(EditorAction* action) {

		if (action == null)
			return;

		// An action that recorded nothing is deleted instead of pushed, so a click that changed
		// nothing leaves no undo entry.
		if (((ActionDrawTerrain*)action)->action.IsEmpty())
			EditorAction.Delete(action);
		else
			AddAction(action);
	}

	unsafe ActionExtTerrain* ExtAction(int mode, bool erase) {

		// Mode 0 uses the river slot, mode 1 the road slot, and any other mode the impassable
		// slot. The erase flag is fixed when a slot's action is created and reused for the rest of
		// the stroke.
		if (mode == 0)
			return riverDrawAction != null ? riverDrawAction : (riverDrawAction = ActionExtTerrain.Create(mode, erase));
		if (mode == 1)
			return roadDrawAction != null ? roadDrawAction : (roadDrawAction = ActionExtTerrain.Create(mode, erase));
		return impassableDrawAction != null ? impassableDrawAction : (impassableDrawAction = ActionExtTerrain.Create(mode, erase));
	}

	unsafe void ToolApply(Index* hex, Index* prev) {

		MapDocument* doc = Module1.GetMapDocument();
		// Every branch below runs between BeginUpdateHex and EndUpdateHex, so all hex refreshes of
		// one mouse event are grouped together.
		MapView.Get.BeginUpdateHex();

		switch (LayerId) {

			case 0:
				// Terrain takes priority whenever its item is 0 or more. The action captures the
				// item and the brush when the stroke starts.
				if (toolItemValue[(int)t_tool.TERRAIN] >= 0) {

					if (terrainDrawAction == null)
						terrainDrawAction = ActionDrawTerrain.Create(toolItemValue[(int)t_tool.TERRAIN], currentBrush);
					terrainDrawAction->Draw(hex);
					MapView.Get.UpdateBrushHexes(hex, currentBrush);
				}
				else {

					// The item is stored 1-based. A value of 3 gives item 2, and only the mode of
					// extra-terrain resource 2 is drawn. A value of 0 or less means erase, which
					// runs all three modes.
					int item = toolItemValue[(int)t_tool.EXTRA_TERRAIN] - 1;
					bool erase = item < 0;
					for (int mode = 0; mode < 3; mode++) {

						if (!erase && resExtraTerrain->View(item)->mode != mode)
							continue;
						// impassable is a hex mark; rivers and roads join the hex to the previous one
						if (mode == 2)
							ExtAction(mode, erase)->Draw(hex, hex);
						else if (prev != null)
							ExtAction(mode, erase)->Draw(prev, hex);
					}
					MapView.Get.UpdateHex(hex);
					if (prev != null)
						MapView.Get.UpdateHex(prev);
				}
				break;

			case 1:
			case 2:
				int kind = LayerId == 1 ? (int)t_tool.BUILDINGS : (int)t_tool.LOCATIONS;
				// Buildings and locations react only to the press, not to drag steps. Any building
				// and any location on the hex are removed first, each through its own undoable
				// erase action.
				if (prev == null) {

					RemoveBuilding(hex, false);
					RemoveLocation(hex, false);
					if (toolItemValue[kind] > 0) {

						int orient = toolItemValue[(int)t_tool.ORIENT];
						if (kind == (int)t_tool.BUILDINGS) {
							// The item is 1-based: a value of 1 places resource View(0) with the
							// current faction and orientation.
							Settlement* s = Module1.PlaceSettlement(doc, hex, resBuildings->View(toolItemValue[kind] - 1), fraction, orient);
							if (s != null)
								PlacedAction((EditorAction*)Module1.ConstructActionEraseBuilding((ActionEraseBuilding*)Module1.@new((uint)sizeof(ActionEraseBuilding)), s), ActionEraseBuilding.PlaceKind);
						}
						else {
							AltLocation* l = Module1.PlaceAltLocation(doc, hex, resLocations->View(toolItemValue[kind] - 1), orient);
							if (l != null)
								PlacedAction((EditorAction*)Module1.ConstructActionEraseLocation((ActionEraseLocation*)Module1.@new((uint)sizeof(ActionEraseLocation)), l), ActionEraseLocation.PlaceKind);
						}
						// The document is marked modified whenever an item is selected, whether or
						// not placement returned an object.
						Module1.SetModified(doc, true);
					}
					MapView.Get.UpdateHex(hex);
				}
				break;

			case 3:
			case 4:
				bool air = LayerId == 4;
				// Layer 4 uses the BIRD tool item and layer 3 the UNIT item. Whatever unit is on
				// the hex in that layer is removed before the new one is placed.
				int unitItem = toolItemValue[air ? (int)t_tool.BIRD : (int)t_tool.UNIT];
				if (prev == null) {

					RemoveUnit(hex, air);
					DocResource_Unit* type = unitItem > 0 ? pPaletteF.GetToolUnit(air, unitItem - 1) : null;
					GameUnitInfo* u = type != null ? Module1.PlaceUnit(doc, hex, type, fraction, toolItemValue[(int)t_tool.ORIENT]) : null;
					if (u != null) {
						Module1.SetModified(doc, true);
						PlacedAction((EditorAction*)Module1.ConstructActionEraseUnit((ActionEraseUnit*)Module1.@new((uint)sizeof(ActionEraseUnit)), &u->unitData), ActionEraseUnit.PlaceKind);
					}
					MapView.Get.UpdateHex(hex);
					// Raised after every press on a unit layer, even when nothing was placed.
					if (OnUndoChanged != null)
						OnUndoChanged();
				}
				break;

			case 5:
				// The deploy owner is captured at the stroke's first hex: the current faction when
				// the DEPLOY item is positive, otherwise 0. Drag steps keep adding hexes.
				if (deployDrawAction == null)
					deployDrawAction = ActionDeploy.Create(toolItemValue[(int)t_tool.DEPLOY] > 0 ? fraction : 0);
				deployDrawAction->Draw(hex);
				MapView.Get.UpdateHex(hex);
				break;

			case 6:
				if (toolItemValue[(int)t_tool.USER_AREA] != 0) {

					AreaOutline* o = &doc->UserAreas;
					MapView.Get.UpdateUAZone();
					// A hex already in the outline makes AddOutlineHex return false, so no repaint
					// and no event happen for it.
					if (AddOutlineHex(o, hex)) {

						MapView.Get.UpdateUAZone();
						if (OnUAZoneChanged != null)
							OnUAZoneChanged();
					}
				}
				break;
		}

		MapView.Get.EndUpdateHex();
	}

	// a placed object goes to the undo stack as the erase action's copy with the place kind
	unsafe void PlacedAction(EditorAction* action, int placeKind) {

		// The object is already on the map, so the erase action is stored unexecuted, with its
		// vtbl field overwritten by placeKind.
		action->vtbl = placeKind;
		AddAction(action);
	}

	// adds the hex to the edited user-area outline; the neighbour flags of all its hexes follow
	unsafe bool AddOutlineHex(AreaOutline* o, Index* hex) {

		// Duplicates are rejected, so each hex appears in the outline at most once.
		if (Module1.OutlineContains(o, hex))
			return false;

		((AreaOutline.HexAndNeighbours*)o->Points.Push((uint)sizeof(AreaOutline.HexAndNeighbours)))->hex = *hex;

		// All flags are recomputed because the new hex changes the flags of the hexes next to it.
		// The cost is six lookups per outline hex.
		for (int i = 0; i < o->Points.Count(sizeof(AreaOutline.HexAndNeighbours)); i++) {

			AreaOutline.HexAndNeighbours* h = (AreaOutline.HexAndNeighbours*)o->Points.First + i;
			// Neighbours of a hex depend on the parity of its column. For (3,5), odd is 1:
			// (4,5),(4,6),(3,6),(2,6),(2,5),(3,4). For (2,5), odd is 0:
			// (3,4),(3,5),(2,6),(1,5),(1,4),(2,4).
			int odd = h->hex.x & 1;
			int[] dx = { 1, 1, 0, -1, -1, 0 };
			int[] dy = { odd - 1, odd, 1, odd, odd - 1, -1 };

			for (int d = 0; d < 6; d++) {

				Index n;
				n.x = h->hex.x + dx[d];
				n.y = h->hex.y + dy[d];
				h->neighbours[d] = (byte)(Module1.OutlineContains(o, &n) ? 1 : 0);
			}
		}

		return true;
	}

	//////////////////////////////////////////////////////////////////////////////
	// map context menu operations

	public unsafe void RemoveUnit(Index* hex_pos, bool air) {

		GameUnitInfo* unit = GetMapUnit(hex_pos, air);

		if (unit != null) {

			ActionEraseUnit* act = (ActionEraseUnit*)Module1.@new((uint)sizeof(ActionEraseUnit));
			// The unit is removed by executing an erase action, so it can be undone, and
			// OnUndoChanged fires.
			act = Module1.ConstructActionEraseUnit(act, &unit->unitData);
			AddAndExecuteAction((EditorAction*)act);
		}
	}

	public unsafe void CopyUnit(Index* hex_pos, bool air, bool cut) {

		GameUnitInfo* unit = GetMapUnit(hex_pos, air);

		if (unit != null) {

			// The copy is built from the unit's data into newly allocated memory, and the buffer
			// pointer for that layer is replaced.
			EditorUnitInfo* copy = Module1.ConstructEditorUnitInfo((EditorUnitInfo*)Module1.@new((uint)sizeof(EditorUnitInfo)), &unit->unitData);
			if (air)
				birdCopyBuffer = copy;
			else
				unitCopyBuffer = copy;

			// Cut copies first, then removes the unit through an undoable erase.
			if (cut)
				RemoveUnit(hex_pos, air);
		}
	}

	public unsafe void PasteUnit(Index* hex_pos, bool air) {

		EditorUnitInfo* src = air ? birdCopyBuffer : unitCopyBuffer;

		// Pasting happens only when the matching buffer exists and the hex has no unit on that
		// layer; otherwise nothing changes.
		GameUnitInfo* placed = src != null && GetMapUnit(hex_pos, air) == null ? Module1.PlaceUnitCopy(Module1.GetMapDocument(), hex_pos, src) : null;
		if (placed != null) {

			Module1.SetModified(Module1.GetMapDocument(), true);
			MapView.Get.BeginUpdateHex();
			MapView.Get.UpdateHex(hex_pos);
			MapView.Get.EndUpdateHex();
			// The pasted unit is recorded like a tool placement: an erase action with the place
			// kind, pushed unexecuted.
			PlacedAction((EditorAction*)Module1.ConstructActionEraseUnit((ActionEraseUnit*)Module1.@new((uint)sizeof(ActionEraseUnit)), &placed->unitData), ActionEraseUnit.PlaceKind);
		}
	}

	public unsafe void CopyStruct(Index* hex_pos, bool building, bool cut) {

		if (building) {

			Settlement* bld = Module1.FindSettlement(Module1.GetMapDocument(), hex_pos);
			if (bld != null)
				buildingCopyBuffer = BuildingClone(bld);
		}
		else {

			AltLocation* loc = Module1.FindAltLocation(Module1.GetMapDocument(), hex_pos);
			if (loc != null)
				locCopyBuffer = LocClone(loc);
		}

		// Cut runs even when no structure was found; RemoveBuilding and RemoveLocation then do
		// nothing.
		if (cut) {

			MapView.Get.BeginUpdateHex();
			MapView.Get.UpdateHex(hex_pos);
			if (building)
				RemoveBuilding(hex_pos, false);
			else
				RemoveLocation(hex_pos, false);
			MapView.Get.EndUpdateHex();
		}
	}

	public unsafe void PasteStruct(Index* hex_pos, bool building) {

		MapDocument* doc = Module1.GetMapDocument();
		// Whether anything is placed is decided by the result of PlaceSettlementCopy or
		// PlaceAltLocationCopy; this method makes no occupancy check of its own.
		Settlement* bld = building && buildingCopyBuffer != null ? Module1.PlaceSettlementCopy(doc, hex_pos, buildingCopyBuffer) : null;
		AltLocation* loc = !building && locCopyBuffer != null ? Module1.PlaceAltLocationCopy(doc, hex_pos, locCopyBuffer) : null;

		if (bld != null || loc != null) {

			Module1.SetModified(doc, true);
			MapView.Get.BeginUpdateHex();
			MapView.Get.UpdateHex(hex_pos);
			MapView.Get.EndUpdateHex();
			if (bld != null)
				PlacedAction((EditorAction*)Module1.ConstructActionEraseBuilding((ActionEraseBuilding*)Module1.@new((uint)sizeof(ActionEraseBuilding)), bld), ActionEraseBuilding.PlaceKind);
			else
				PlacedAction((EditorAction*)Module1.ConstructActionEraseLocation((ActionEraseLocation*)Module1.@new((uint)sizeof(ActionEraseLocation)), loc), ActionEraseLocation.PlaceKind);
		}
	}

	// building/location properties: the name is edited; listeners learn the old and new name
	public unsafe void EditStructProperties(Index* hex_pos, bool building) {

		MapDocument* doc = Module1.GetMapDocument();
		Settlement* bld = building ? Module1.FindSettlement(doc, hex_pos) : null;
		AltLocation* loc = building ? null : Module1.FindAltLocation(doc, hex_pos);
		// The name pointer comes from whichever object exists; with neither present the method
		// returns before any allocation.
		std.NativeString* name = bld != null ? &bld->name : loc != null ? &loc->name : null;

		if (name == null)
			return;

		// The old name is copied into its own native string because the dialog replaces the
		// object, which leaves pointers into the old object stale.
		std.NativeString* oldName = Module1.NewNativeString(new string(Module1.GetCString(name)));

		// the dialog changes the object through an undoable action, which replaces it on the map
		if (PropertiesF.ShowStructProperties(bld, loc)) {

			// The object is looked up again after the dialog, because the replacement may live at
			// a different address.
			name = building ? &Module1.FindSettlement(doc, hex_pos)->name : &Module1.FindAltLocation(doc, hex_pos)->name;
			if (!Module1.AreStringsEqual(oldName, name)) {

				if (building)
					DoBuildingNameChanged(oldName, name);
				else
					DoLocationNameChanged(oldName, name);
			}
		}
		// The temporary copy is destroyed and freed after the rename events, so listeners may use
		// oldName only during the call.
		Module1.DestroyString(oldName);
		Module1.delete(oldName);
	}

	public unsafe bool IsCanUndoAction(ref string name) {

		if (!Module1.CanUndo(undoStack))
			return false;

		// name is written only when an action can be undone; on false the caller's string keeps
		// its value.
		name = Module1.GetUndoActionName(undoStack, false);
		return true;
	}

	public unsafe bool IsCanRedoAction(ref string name) {

		if (!Module1.CanRedo(undoStack))
			return false;

		// Same contract as IsCanUndoAction, asking the stack for the redo action's name.
		name = Module1.GetUndoActionName(undoStack, true);
		return true;
	}
}
}   // namespace MapEditor2

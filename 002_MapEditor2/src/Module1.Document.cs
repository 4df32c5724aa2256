// Document functions of Module1: the one map document and its changes, the editor configuration
// block, presets, "#key" localization, message boxes, the undo stack, the action constructors
// and the resource lookups.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Base;
using Logic.Extention;
using MapEditor2;

internal unsafe partial class Module1
{
	static MapDocument* g_document;
	static byte* g_config;
	static PresetManager* g_presets;

	/// <summary>The map document (created on first use).</summary>
	internal static MapDocument* GetMapDocument()
	{
		if (g_document == null)
			g_document = MapDocument.Create();
		return g_document;
	}

	/// <summary>
	/// The editor configuration block (native strings, 28 bytes apart): game type 0, data root 28,
	/// maps folder 56, presets file 84, sky list 112, water list 140, grass list 168.
	/// The game type is the "gameType" attribute of DataTools/MapEditor2/MapEditor2.xml.
	/// </summary>
	internal static void* GetEditorConfig()
	{
		if (g_config == null)
		{
			string[] values = { GameTypeName(), "DataTools/", "DataTools/MapEditor2/Maps/", "DataTools/MapEditor2/Engine/presets.txt",
				"DataTools/MapEditor2/Sky.xml", "DataTools/MapEditor2/Water.xml", "DataTools/MapEditor2/Grass.xml" };
			g_config = (byte*)@new((uint)(28 * values.Length));
			for (int i = 0; i < values.Length; i++)
			{
				ConstructString((std.NativeString*)(g_config + 28 * i));
				AssignString((std.NativeString*)(g_config + 28 * i), values[i]);
			}
		}
		return g_config;
	}

	static string GameTypeName()
	{
		XmlDocument x = new XmlDocument();
		try
		{
			x.Load("DataTools/MapEditor2/MapEditor2.xml");
		}
		catch (Exception)
		{
			return "";
		}
		return x.DocumentElement.GetAttribute("gameType");
	}

	internal static std.NativeString* getGameType()
	{
		return (std.NativeString*)GetEditorConfig();
	}

	/// <summary>The terrain presets (loaded once).</summary>
	internal static PresetManager* GetPresetManager()
	{
		if (g_presets == null)
			g_presets = PresetManager.Create();
		return g_presets;
	}

	/// <summary>Localizes the "#key" tokens of a UI text.</summary>
	internal static string LocalizeUI(string text)
	{
		return Localization.EditorLocManager.Get.LocalizeEditorUI(text);
	}

	/// <summary>Message box over the main window.</summary>
	internal static DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
	{
		Form owner = MapEditor.Get.GetMainF();
		return owner != null && owner.Visible ? MessageBox.Show(owner, text, caption, buttons, icon) : MessageBox.Show(text, caption, buttons, icon);
	}

	// ---- MapInfo

	static readonly int[] MapInfoStrings = { 16, 44, 72, 104, 132, 160, 188, 216, 244 };

	internal static MapInfo* ConstructMapInfo(MapInfo* info)
	{
		MapEditor2.RawVector.Zero(info, sizeof(MapInfo));
		foreach (int offset in MapInfoStrings)
			ConstructString((std.NativeString*)((byte*)info + offset));
		ResetMapInfo(info);
		return info;
	}

	internal static MapInfo* CopyConstructMapInfo(MapInfo* info, MapInfo* other)
	{
		MapEditor2.RawVector.Zero(info, sizeof(MapInfo));
		foreach (int offset in MapInfoStrings)
			ConstructString((std.NativeString*)((byte*)info + offset));
		return CopyMapInfo(info, other);
	}

	internal static void DestructMapInfo(MapInfo* info)
	{
		foreach (int offset in MapInfoStrings)
			DestroyString((std.NativeString*)((byte*)info + offset));
	}

	/// <summary>
	/// Default map: 32 x 32 hexes, border 4, the first preset with its sky and water, the other
	/// strings empty.
	/// </summary>
	internal static void ResetMapInfo(MapInfo* info)
	{
		info->mapSize.width = 32;
		info->mapSize.height = 32;
		info->mapBorderWidth = 4;
		info->mapBorderHeight = 4;
		info->flags = 0;
		foreach (int offset in MapInfoStrings)
			ClearString((std.NativeString*)((byte*)info + offset));
		PresetManager* presets = GetPresetManager();
		if (presets->Count > 0)
		{
			Preset* p = presets->At(0);
			AssignString(&info->preset, &p->name);
			AssignString(&info->sky, &p->sky);
			AssignString(&info->ocean, &p->water);
		}
	}

	// ---- document changes

	/// <summary>Whether the hex is in the deploy zone of the fraction.</summary>
	internal static bool IsHexInDeployZone(MapDocument* document, Index* hex, int fractionId)
	{
		return ZoneContains(GetDeployZone(document->map, fractionId), hex);
	}

	/// <summary>Whether the ground unit type is allowed for the current fraction (units palette filter).</summary>
	internal static bool IsGroundUnitAllowed(MapDocument* document, std.NativeString* unitType)
	{
		return UnitAllowed(document, unitType, false);
	}

	/// <summary>Whether the flying unit type is allowed for the current fraction (birds palette filter).</summary>
	internal static bool IsFlyingUnitAllowed(MapDocument* document, std.NativeString* unitType)
	{
		return UnitAllowed(document, unitType, true);
	}

	// a unit type of the layer whose fraction is empty (any) or the current one; neutral allows all
	static bool UnitAllowed(MapDocument* document, std.NativeString* unitType, bool air)
	{
		DocResource_Unit* u = MapEditor.Get.GetUnitsResources()->findResource(unitType);
		if (u == null || (u->isAir != 0) != air)
			return false;
		Logic.Fraction* f = FindFraction(GetDocumentScenario(document), MapEditor.Get.CurrentFraction);
		return IsEmpty(&u->info.fraction) || f == null || AreStringsEqual(&f->name, &u->info.fraction);
	}

	/// <summary>
	/// Adds the hexes of ground units standing where they can not be: outside the map, on a blocked
	/// hex or on water / impassable terrain (terrain flags 1, 2).
	/// </summary>
	internal static void CollectWrongGroundMoves(MapDocument* document, std.WrongMoveVector* wrongGround, std.UnitList* units)
	{
		WrongMoves(document, wrongGround, units, false);
	}

	/// <summary>Adds the hexes of flying units standing outside the map.</summary>
	internal static void CollectWrongFlyMoves(MapDocument* document, std.WrongMoveVector* wrongFly, std.UnitList* units)
	{
		WrongMoves(document, wrongFly, units, true);
	}

	static void WrongMoves(MapDocument* document, std.WrongMoveVector* wrong, std.UnitList* units, bool air)
	{
		MapEditor2.RawVector* list = (MapEditor2.RawVector*)units;
		for (int i = 0; i < list->Count(CommonUnitInfo.SizeOf); i++)
		{
			CommonUnitInfo* u = (CommonUnitInfo*)(list->First + CommonUnitInfo.SizeOf * i);
			if (u->isAir != air)
				continue;
			bool bad = !IsHexOnGrid(document->map, &u->pos) || IsOutOfMap(&document->MapInfo, &u->pos);
			if (!bad && !air)
			{
				DocResource_Terrain* t = HexTerrain(document, &u->pos);
				bad = GetHexCell(document->map, &u->pos)->blocked || t != null && (GetTerrainFlags(t) & 3) != 0;
			}
			if (bad)
				*(Index*)((MapEditor2.RawVector*)wrong)->Push((uint)sizeof(Index)) = u->pos;
		}
	}

	/// <summary>Removes the road between the hexes (both ways); same change rules as TryLinkRoads.</summary>
	internal static bool TryUnlinkRoads(MapDocument* document, Index* from, Index* to)
	{
		var roads = GetMapRoads(document->map);
		bool changed = RemoveRoadLink(roads, from, to);
		changed = RemoveRoadLink(roads, to, from) || changed;
		return Changed(document, changed);
	}

	/// <summary>Removes the river between the hexes (both ways); same change rules as TryLinkPaths.</summary>
	internal static bool TryUnlinkPaths(MapDocument* document, Index* from, Index* to)
	{
		var rivers = GetMapRivers(document->map);
		bool changed = RemoveRiverLink(rivers, from, to);
		changed = RemoveRiverLink(rivers, to, from) || changed;
		return Changed(document, changed);
	}

	static bool Changed(MapDocument* document, bool changed)
	{
		if (changed)
		{
			SetModified(document, true);
			SetNeedRebuild(document, true);
		}
		return changed;
	}

	// ---- map file

	/// <summary>Writes the document; null when saved, else the error text.</summary>
	internal static string SaveMapFile(MapDocument* document, string path)
	{
		return MapFile.Write(document, path);
	}

	// ---- resources

	internal static DocResource_Building* GetBuildingResource(DocResource_BuildingCollection* buildings, int index)
	{
		return buildings->View(index);
	}

	internal static DocResource_Location* GetLocationResource(DocResource_LocationCollection* locations, int index)
	{
		return locations->View(index);
	}

	/// <summary>The unit type of a map unit (GameUnitInfo* in an int slot).</summary>
	internal static DocResource_Unit* FindUnit(DocResource_UnitCollection* units, int unit)
	{
		return FindUnit(units, (GameUnitInfo*)unit);
	}

	internal static DocResource_Unit* FindUnit(DocResource_UnitCollection* units, std.NativeString* type)
	{
		return units->findResource(type);
	}

	/// <summary>Position of the terrain type/subtype in the terrain resources, or -1.</summary>
	internal static int FindTerrainIndex(DocResource_TerrainCollection* terrain, std.NativeString* type, std.NativeString* subType)
	{
		for (int i = 0; i < terrain->vec.Count(4); i++)
			if (AreStringsEqual(&terrain->View(i)->Name, type) && AreStringsEqual(&terrain->View(i)->SubType, subType))
				return i;
		return -1;
	}

	static DocResource_Terrain* HexTerrain(MapDocument* document, Index* hex)
	{
		if (!IsHexOnGrid(document->map, hex))
			return null;
		HexCell* cell = GetHexCell(document->map, hex);
		DocResource_TerrainCollection* terrain = MapEditor.Get.GetTerrainResources();
		int i = FindTerrainIndex(terrain, &cell->type, &cell->subType);
		return i < 0 ? null : terrain->View(i);
	}

	/// <summary>The localized terrain name of a hex ("" outside the map).</summary>
	internal static string GetHexTerrainName(MapDocument* document, Index* hex)
	{
		if (!IsHexOnGrid(document->map, hex))
			return "";
		DocResource_Terrain* t = HexTerrain(document, hex);
		if (t == null)
			return LocalizeUI("#res" + new string(GetCString(&GetHexCell(document->map, hex)->type)));
		return LocalizeUI(new string(GetCString(&t->res.drNode.caption)));
	}

	static readonly Dictionary<string, Image> terrainImages = new Dictionary<string, Image>();

	/// <summary>
	/// The picture DataTools/MapEditor2/Terrain/&lt;type&gt;_&lt;subType&gt;.bmp of the hex terrain, or
	/// null when there is none (then the terrain colour is drawn).
	/// </summary>
	internal static Image GetHexTerrainImage(MapDocument* document, Index* hex)
	{
		if (!IsHexOnGrid(document->map, hex))
			return null;
		HexCell* cell = GetHexCell(document->map, hex);
		string file = string.Format("DataTools/MapEditor2/Terrain/{0}_{1}.bmp", new string(GetCString(&cell->type)), new string(GetCString(&cell->subType)));
		Image image;
		if (!terrainImages.TryGetValue(file, out image))
			terrainImages[file] = image = File.Exists(file) ? Image.FromFile(file) : null;
		return image;
	}

	/// <summary>The colour of the hex terrain (gray when the type is unknown).</summary>
	internal static Color GetHexTerrainColor(MapDocument* document, Index* hex)
	{
		DocResource_Terrain* t = HexTerrain(document, hex);
		return t == null ? Color.Gray : Color.FromArgb(255, Color.FromArgb(t->colour));
	}

	internal static UnitInfo2* ConstructUnitInfo2(UnitInfo2* info)
	{
		MapEditor2.RawVector.Zero(info, sizeof(UnitInfo2));
		foreach (int offset in new int[] { 0, 92, 120, 148, 176, 204 })
			ConstructString((std.NativeString*)((byte*)info + offset));
		return info;
	}

	static std.NativeString* g_layerNames;

	/// <summary>The layer name of a unit type: "air" or "ground".</summary>
	internal static std.NativeString* GetLayerName(bool air)
	{
		if (g_layerNames == null)
		{
			g_layerNames = (std.NativeString*)@new(56);
			AssignString(ConstructString(g_layerNames), "ground");
			AssignString(ConstructString(g_layerNames + 1), "air");
		}
		return g_layerNames + (air ? 1 : 0);
	}

	// ---- undo stack

	internal static UndoStack* ConstructUndoStack(UndoStack* stack, int maxSize)
	{
		MapEditor2.RawVector.Zero(stack, sizeof(UndoStack));
		stack->position = -1;
		stack->maxSize = maxSize;
		stack->saveIndex = -1;
		stack->cleanIndex = -2;
		return stack;
	}

	/// <summary>Name of the action Undo (or Redo) would apply; null when there is none.</summary>
	internal static string GetUndoActionName(UndoStack* stack, bool redo)
	{
		int i = redo ? stack->position + 1 : stack->position;
		return i >= 0 && i < stack->Count ? stack->At(i)->GetName() : null;
	}

	// ---- action constructors

	/// <summary>Property change of a unit: props is the unit with its new properties (same uid).</summary>
	internal static ActionUnitProps* ConstructActionUnitProps(ActionUnitProps* action, EditorUnitInfo* props)
	{
		MapEditor2.RawVector.Zero(action, sizeof(ActionUnitProps));
		action->action.vtbl = ActionUnitProps.Kind;
		GameUnitInfo* now = FindUnitByUid(GetMapDocument()->unitManager, props->common.uid);
		action->before = ActionObjects.CopyUnit(now != null ? &now->unitData : props);
		action->after = ActionObjects.CopyUnit(props);
		return action;
	}

	internal static ActionLocationProps* ConstructActionLocationProps(ActionLocationProps* action, LocationPropsChange* props)
	{
		MapEditor2.RawVector.Zero(action, sizeof(ActionLocationProps));
		action->action.vtbl = ActionLocationProps.Kind;
		AltLocation* changed = (AltLocation*)props->props;
		AltLocation* now = FindAltLocation(GetMapDocument(), changed->uid);
		action->before = ActionObjects.CopyLocation(now != null ? now : changed);
		action->after = ActionObjects.CopyLocation(changed);
		return action;
	}

	internal static ActionBuildingProps* ConstructActionBuildingProps(ActionBuildingProps* action, BuildingPropsChange* props)
	{
		MapEditor2.RawVector.Zero(action, sizeof(ActionBuildingProps));
		action->action.vtbl = ActionBuildingProps.Kind;
		Settlement* changed = (Settlement*)props->props;
		Settlement* now = FindSettlement(GetMapDocument(), changed->uid);
		action->before = ActionObjects.CopySettlement(now != null ? now : changed);
		action->after = ActionObjects.CopySettlement(changed);
		return action;
	}

	internal static ActionEraseBuilding* ConstructActionEraseBuilding(ActionEraseBuilding* action, Settlement* building)
	{
		MapEditor2.RawVector.Zero(action, sizeof(ActionEraseBuilding));
		action->action.vtbl = ActionEraseBuilding.Kind;
		action->copy = ActionObjects.CopySettlement(building);
		return action;
	}

	internal static ActionEraseLocation* ConstructActionEraseLocation(ActionEraseLocation* action, AltLocation* location)
	{
		MapEditor2.RawVector.Zero(action, sizeof(ActionEraseLocation));
		action->action.vtbl = ActionEraseLocation.Kind;
		action->copy = ActionObjects.CopyLocation(location);
		return action;
	}

	internal static ActionEraseUnit* ConstructActionEraseUnit(ActionEraseUnit* action, EditorUnitInfo* unit)
	{
		MapEditor2.RawVector.Zero(action, sizeof(ActionEraseUnit));
		action->action.vtbl = ActionEraseUnit.Kind;
		action->copy = ActionObjects.CopyUnit(unit);
		return action;
	}
}

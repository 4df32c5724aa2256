/*
 * Turns trigger categories and trigger parameter values into icons, captions and edits for the map
 * editor's trigger UI. Category data is built lazily on the first call to FindCategory or
 * CategoryIcons: distinct category names from TriggerSystem.TriggerCatalog go into a native
 * CategoryInfo array, and any icons found go into one shared ImageList. ValueText and
 * CreateInfoString read a native ParameterValue to produce caption text. EditParameter opens the
 * modal dialog that matches the value's type and writes the result back into the native value only
 * when the user confirms with OK.
 */
namespace MapEditor2
{
    using System.Drawing;
    using System.Windows.Forms;

    internal partial class ParamEditorInfo
    {
        // Trigger parameter category: name 0, display text 28, icon index 56.
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit, Size = 60)]
        public struct CategoryInfo
        {
            /// <summary>
            /// LoadCategories sets both name and text to the same category name; FindCategory
            /// matches on name, and GetCategoryText returns text.
            /// </summary>
            [System.Runtime.InteropServices.FieldOffset(0)] public NativeString name;
            [System.Runtime.InteropServices.FieldOffset(28)] public NativeString text;
            [System.Runtime.InteropServices.FieldOffset(56)] public int imageIndex;
        }

        /// <summary>
        /// Shared by every category lookup. Index 0 is always the blank default icon, and loaded
        /// category icons follow in load order.
        /// </summary>
        private static ImageList categoryIcons;
        private static int defImageIndex;
        /// <summary>
        /// Null until LoadCategories runs; the static constructor sets it to null, so the first
        /// lookup triggers loading.
        /// </summary>
        private unsafe static std.CategoryInfoVector* categories;

        public unsafe static Image GetCategoryIcon(NativeString* uiCategory)
        {
            int index;
            // FindCategory loads the categories first if needed, so this can be the first call
            // made on the class.
            CategoryInfo* infoPtr = FindCategory(uiCategory);
            if (infoPtr != null)
            {
                index = infoPtr->imageIndex;
            }
            else
            {
                // A category that is unknown or has no icon falls back to index 0, the blank 16x16
                // bitmap.
                index = defImageIndex;
            }
            return categoryIcons.Images[index];
        }

        public unsafe static int GetCategoryIconId(NativeString* uiCategory)
        {
            CategoryInfo* infoPtr = FindCategory(uiCategory);
            if (infoPtr != null)
            {
                return infoPtr->imageIndex;
            }
            return defImageIndex;
        }

        public unsafe static string GetCategoryText(NativeString* uiCategory)
        {
            NativeString* text;
            CategoryInfo* infoPtr = FindCategory(uiCategory);
            if (infoPtr != null)
            {
                text = &infoPtr->text;
            }
            else
            {
                // An unknown category yields the empty native string, so the result is "" rather
                // than null.
                text = Module1.GET_EMPTY_STRING();
            }
            return new string(Module1.GetCString(text));
        }

        public ParamEditorInfo()
        {
        }

        unsafe static ParamEditorInfo()
        {
            categories = null;
        }
    }

    // The other half of ParamEditorInfo: categories, captions and editing of trigger values.
    internal unsafe partial class ParamEditorInfo
    {
        /// <summary>
        /// A relative path, so File.Exists and Image.FromFile resolve it against the process's
        /// current directory.
        /// </summary>
        public const string IconFolder = "DataTools/MapEditor2/Triggers";

        // Categories of the trigger functions (TriggerSystem.TriggerCatalog), with the icon
        // "<IconFolder>/<category>.png" when it exists, else the blank default icon 0.
        private unsafe static void LoadCategories()
        {
            categoryIcons = new ImageList();
            categoryIcons.ColorDepth = ColorDepth.Depth24Bit;
            categoryIcons.ImageSize = new Size(16, 16);
            // The blank bitmap added first is what makes defImageIndex 0 valid before any icon
            // file is found.
            categoryIcons.Images.Add(new Bitmap(16, 16));
            defImageIndex = 0;
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            // Names keep the order in which they first appear in the catalog; functions with an
            // empty or repeated category add nothing.
            foreach (TriggerSystem.TriggerFunctionInfo f in TriggerSystem.TriggerCatalog.Functions)
                if (!string.IsNullOrEmpty(f.category) && !names.Contains(f.category))
                    names.Add(f.category);
            categories = (std.CategoryInfoVector*)Module1.@new((uint)sizeof(std.CategoryInfoVector));
            // With no categories the array pointer is null, and the loop below does not run.
            CategoryInfo* first = names.Count == 0 ? null : (CategoryInfo*)Module1.@new((uint)(sizeof(CategoryInfo) * names.Count));
            for (int i = 0; i < names.Count; i++)
            {
                CategoryInfo* info = first + i;
                // Each raw string slot is constructed before its first assignment, because the
                // block from Module1.@new starts out unconstructed.
                Module1.ConstructString(&info->name);
                Module1.ConstructString(&info->text);
                Module1.AssignString(&info->name, names[i]);
                Module1.AssignString(&info->text, names[i]);
                info->imageIndex = defImageIndex;
                string icon = System.IO.Path.Combine(IconFolder, names[i] + ".png");
                if (System.IO.File.Exists(icon))
                {
                    categoryIcons.Images.Add(Image.FromFile(icon));
                    // The new icon's index is the list size minus one, so the first icon found
                    // gets 1, the next 2, and so on.
                    info->imageIndex = categoryIcons.Images.Count - 1;
                }
            }
            *(int*)((byte*)categories + 4) = (int)first;
            *(int*)((byte*)categories + 8) = *(int*)((byte*)categories + 12) = (int)(first + names.Count);
        }

        public static ImageList CategoryIcons
        {
            get
            {
                // categoryIcons and categories are filled by the same call, so whichever accessor
                // runs first loads both.
                if (categoryIcons == null)
                    LoadCategories();
                return categoryIcons;
            }
        }

        /// <summary>
        /// Linear search by name equality over the loaded array. It returns a pointer into that
        /// array, or null when no name matches or the array is empty.
        /// </summary>
        private unsafe static CategoryInfo* FindCategory(NativeString* uiCategory)
        {
            if (categories == null)
                LoadCategories();
            int count = (int)Module1.GetCategoryInfoCount(categories);
            CategoryInfo* first = (CategoryInfo*)*(int*)((byte*)categories + 4);
            for (int i = 0; i < count; i++)
                if (Module1.AreStringsEqual(&first[i].name, uiCategory))
                    return first + i;
            return null;
        }

        /// <summary>
        /// Resolves a #key through the editor's localization manager.
        /// </summary>
        private static string L(string key)
        {
            return Localization.EditorLocManager.Get.LocalizeEditorUI(key);
        }

        /// <summary>
        /// Copies a native string into a managed string.
        /// </summary>
        private static string Str(NativeString* s)
        {
            return new string(Module1.GetCString(s));
        }

        // Enum value keys of a parameter (by its key, from the function catalog).
        private static string[] EnumValues(NativeString* name)
        {
            // The first Enum parameter with this key in any catalog function wins. A key that
            // matches nothing gives an empty array, so callers see no choices.
            string key = Str(name);
            foreach (TriggerSystem.TriggerFunctionInfo f in TriggerSystem.TriggerCatalog.Functions)
                foreach (TriggerSystem.TriggerParamInfo p in f.parameters)
                    if (p.name == key && p.type == TriggerSystem.ParameterType.Enum)
                        return p.values;
            return new string[0];
        }

        /// <summary>
        /// Indexed by the unit kind in intValue, with the same order as the TriggerUnitF constants.
        /// Entry 0 is empty because a specified unit shows its name from strValue instead.
        /// </summary>
        private static readonly string[] unitKinds = { "", "#trUActiveUnit", "#trUAnyUnit", "#trUAnyAirUnit", "#trUAnyLandUnit", "#trULastCreateUnit" };
        /// <summary>
        /// Index 0 joins with "all", index 1 with "any"; EditParameter stores the chosen index in
        /// intValue.
        /// </summary>
        private static readonly string[] logicKinds = { "#trLogicAll", "#trLogicAny" };

        // Text of a value as the trigger editor shows it.
        public static string ValueText(TriggerSystem.ParameterValue* v)
        {
            switch (v->type)
            {
                case TriggerSystem.ParameterType.Int:
                    return v->intValue.ToString();
                case TriggerSystem.ParameterType.Enum:
                    string[] values = EnumValues(&v->name);
                    // An index outside the value list is shown as a plain number. For example,
                    // intValue 5 with two enum values shows "5".
                    return v->intValue >= 0 && v->intValue < values.Length ? values[v->intValue] : v->intValue.ToString();
                case TriggerSystem.ParameterType.Player:
                    // AnyPlayer (-1) and ActivePlayer (-2) get fixed keys; any other value is
                    // treated as a faction id and named by the map document.
                    if (v->intValue == TriggerPlayerF.AnyPlayer)
                        return "#trPAnyPlayer";
                    if (v->intValue == TriggerPlayerF.ActivePlayer)
                        return "#trPActivPlayer";
                    return Module1.GetFractionName(Module1.GetMapDocument(), v->intValue);
                case TriggerSystem.ParameterType.Unit:
                    // Only kinds 1 to 5 map to a key, so intValue 3 shows "#trUAnyAirUnit". Kind
                    // 0, or anything outside 1 to 5, shows the stored unit name.
                    return v->intValue > TriggerUnitF.Specified && v->intValue < unitKinds.Length ? unitKinds[v->intValue] : Str(&v->strValue);
                case TriggerSystem.ParameterType.Town:
                    return TriggerTownF.GetUIValue(&v->strValue);
                case TriggerSystem.ParameterType.QuestType:
                    return MissionCompleteF.MissionTypeToStr(&v->data);
                case TriggerSystem.ParameterType.Logic:
                    // Only 1 means "any"; 0 and every other value display as "all".
                    return logicKinds[v->intValue == 1 ? 1 : 0];
                case TriggerSystem.ParameterType.Condition:
                case TriggerSystem.ParameterType.Action:
                case TriggerSystem.ParameterType.None:
                    // Function nodes have no value of their own, so their caption is just the
                    // name.
                    return "";
                default:
                    return Str(&v->strValue);
            }
        }

        /// <summary>
        /// Caption of a condition/action/parameter node: a function shows its name, a condition
        /// group how it joins its children, a parameter "name: value". localize resolves #keys.
        /// </summary>
        public static string CreateInfoString(TriggerSystem.ParameterValueList* node, bool localize)
        {
            // A null node gives an empty caption rather than an exception.
            if (node == null)
                return "";
            TriggerSystem.ParameterValue* v = &node->value;
            string name = Str(&v->name);
            string value = ValueText(v);
            string text;
            // The caption is "name: value" when both are present, just the value when the name is
            // empty, and just the name when the value is empty. For example, name "#trCount" and
            // value "3" give "#trCount: 3".
            if (v->type == TriggerSystem.ParameterType.Logic)
                text = name.Length != 0 ? name + ": " + value : value;
            else if (value.Length == 0)
                text = name;
            else
                text = name.Length != 0 ? name + ": " + value : value;
            // When localize is true, the whole composed caption is passed to LocalizeEditorUI in
            // one call.
            return localize ? L(text) : text;
        }

        private static IWin32Window Owner
        {
            // Form.ActiveForm is null when none of the application's forms is active.
            get { return Form.ActiveForm; }
        }

        // Picks one of several #key texts with TriggerEnumF; -1 on cancel.
        private static int ChooseIndex(string title, string[] texts, int current)
        {
            // The using block disposes the dialog whether the user confirms or cancels.
            using (TriggerEnumF f = new TriggerEnumF())
            {
                // An empty title leaves the form's own localized caption in place.
                if (title.Length != 0)
                    f.Text = L(title);
                f.SetItems(texts, current);
                if (f.ShowDialog(Owner) != DialogResult.OK)
                    return -1;
                // TriggerEnumF.Value is the checked radio button's index. It can also be -1, which
                // callers treat the same as cancel.
                return f.Value;
            }
        }

        private static string[] UnitNames()
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            Logic.Extention.UnitManager* units = (Logic.Extention.UnitManager*)Module1.GetMapDocument()->unitManager;
            // A null unit manager yields an empty list; otherwise every player slot up to
            // MaxPlayers is scanned.
            for (int p = 0; units != null && p < Logic.Extention.UnitManager.MaxPlayers; p++)
            {
                UnitList* list = units->Player(p);
                // The count is the byte span of the list divided by the unit record size, and a
                // list with no storage counts as 0.
                int count = list->_Myfirst == 0 ? 0 : (list->_Mylast - list->_Myfirst) / Logic.Extention.CommonUnitInfo.SizeOf;
                for (int i = 0; i < count; i++)
                {
                    string name = Str(&(list->First + i)->common.name);
                    // Empty names are skipped and duplicates across players are kept once, in
                    // first-seen order.
                    if (name.Length != 0 && !names.Contains(name))
                        names.Add(name);
                }
            }
            return names.ToArray();
        }

        private static string[] LocationNames()
        {
            MapDocument* doc = Module1.GetMapDocument();
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            // Location names are de-duplicated and empty ones skipped, like unit names.
            for (int i = 0; i < Module1.GetAltLocationCount(doc->map); i++)
            {
                string name = Str(&Module1.GetAltLocationAt(doc->map, i)->name);
                if (name.Length != 0 && !names.Contains(name))
                    names.Add(name);
            }
            return names.ToArray();
        }

        private static string[] UserAreaNames()
        {
            UserAreaVector* list = Module1.GetUserAreaVector(Module1.GetMapDocument()->map);
            string[] names = new string[list->Count];
            // Unlike units and locations, area names are copied as they are, so duplicates and
            // empty names stay.
            for (int i = 0; i < names.Length; i++)
                names[i] = Str(&list->At(i)->name);
            return names;
        }

        internal static string[] TaskNames(TriggerSystem.EditorTriggerSystem* ts)
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            // A null trigger system gives an empty list. Task names come out group by group, in
            // stored order, without de-duplication.
            for (int g = 0; ts != null && g < ts->GroupCount; g++)
            {
                TriggerSystem.TaskGroup* group = ts->GetGroup(g);
                for (int t = 0; t < group->TaskCount; t++)
                    names.Add(Str(&group->GetTask(t)->item.name));
            }
            return names.ToArray();
        }

        // Videos of the game data (rows: name).
        internal static string[] VideoNames()
        {
            System.Collections.Generic.List<string> videos = new System.Collections.Generic.List<string>();
            // Only the first column of each row of the "videos" resource table is used.
            foreach (string[] row in Module1.GetGameResources("videos"))
                videos.Add(row[0]);
            return videos.ToArray();
        }

        internal static string[] GameDialogNames()
        {
            StringVector* list = (StringVector*)Module1.@new((uint)sizeof(StringVector));
            *(int*)((byte*)list + 4) = *(int*)((byte*)list + 8) = *(int*)((byte*)list + 12) = 0;
            MapEditor.Get.FillGameDialogNames(list);
            string[] names = new string[list->size()];
            for (uint i = 0; i < list->size(); i++)
                names[i] = Str(list->_First + i);
            // The names are copied into managed strings first, because the entries are freed here
            // and the vector itself on the next line.
            Module1.FreeEntries28(list);
            Module1.delete(list);
            return names;
        }

        /// <summary>
        /// Edits a trigger value with the dialog of its type; a condition/action node (the value
        /// at the start of a ParameterValueList) chooses its function. True when changed.
        /// </summary>
        public static bool EditParameter(int type, TriggerSystem.ParameterValue* v, TriggerSystem.EditorTriggerSystem* ts)
        {
            switch ((TriggerSystem.ParameterType)type)
            {
                case TriggerSystem.ParameterType.Int:
                    using (TriggerIntF f = new TriggerIntF())
                    {
                        // The parameter's key, localized, becomes the dialog title when it is not
                        // empty.
                        if (Str(&v->name).Length != 0)
                            f.Text = L(Str(&v->name));
                        f.Value = v->intValue;
                        if (f.ShowDialog(Owner) != DialogResult.OK)
                            return false;
                        v->intValue = f.Value;
                        return true;
                    }
                case TriggerSystem.ParameterType.Enum:
                case TriggerSystem.ParameterType.Logic:
                case TriggerSystem.ParameterType.QuestType:
                {
                    // Enum offers the catalog values for this key, Logic offers the two join keys,
                    // and QuestType offers the three texts from MissionTypeToStr 0 to 2. In every
                    // case the chosen position is stored as intValue.
                    string[] texts = (TriggerSystem.ParameterType)type == TriggerSystem.ParameterType.Enum ? EnumValues(&v->name)
                        : (TriggerSystem.ParameterType)type == TriggerSystem.ParameterType.Logic ? logicKinds
                        : new string[] { MissionCompleteF.MissionTypeToStr(0), MissionCompleteF.MissionTypeToStr(1), MissionCompleteF.MissionTypeToStr(2) };
                    int index = ChooseIndex(Str(&v->name), texts, v->intValue);
                    if (index < 0)
                        return false;
                    v->intValue = index;
                    return true;
                }
                case TriggerSystem.ParameterType.Condition:
                case TriggerSystem.ParameterType.Action:
                {
                    System.Collections.Generic.List<TriggerSystem.TriggerFunctionInfo> functions =
                        TriggerSystem.TriggerCatalog.ForList((TriggerSystem.ParameterType)type == TriggerSystem.ParameterType.Action ? 1 : 0);
                    string[] texts = new string[functions.Count];
                    int current = -1;
                    for (int i = 0; i < texts.Length; i++)
                    {
                        texts[i] = functions[i].name;
                        // current stays -1 when the node's name matches no listed function, and
                        // TriggerEnumF then checks the first entry.
                        if (functions[i].name == Str(&v->name))
                            current = i;
                    }
                    int index = ChooseIndex((TriggerSystem.ParameterType)type == TriggerSystem.ParameterType.Action ? "#trEMovement" : "#trECondition", texts, current);
                    if (index < 0)
                        return false;
                    // The cast relies on the value sitting at the start of its ParameterValueList
                    // node. SetFunction then rewrites the whole node for the chosen function.
                    TriggerSystem.TriggerCatalog.SetFunction((TriggerSystem.ParameterValueList*)v, functions[index]);
                    return true;
                }
                case TriggerSystem.ParameterType.Player:
                {
                    MapDocument* doc = Module1.GetMapDocument();
                    Logic.ScenarioFractions* fractions = Module1.GetScenarioFractions(Module1.GetDocumentScenario(doc));
                    // names and ids are parallel arrays: TriggerPlayerF shows names[i] and returns
                    // ids[i].
                    string[] names = new string[fractions->Count];
                    int[] ids = new int[fractions->Count];
                    for (int i = 0; i < ids.Length; i++)
                    {
                        ids[i] = fractions->At(i)->id;
                        names[i] = Module1.GetFractionName(doc, ids[i]);
                    }
                    using (TriggerPlayerF f = new TriggerPlayerF())
                    {
                        f.SetValue(names, ids, v->intValue);
                        if (f.ShowDialog(Owner) != DialogResult.OK)
                            return false;
                        v->intValue = f.Value;
                        return true;
                    }
                }
                case TriggerSystem.ParameterType.Unit:
                    using (TriggerUnitF f = new TriggerUnitF())
                    {
                        f.SetValue(UnitNames(), v->intValue, Str(&v->strValue));
                        if (f.ShowDialog(Owner) != DialogResult.OK)
                            return false;
                        // Both fields are written: the kind, and the unit name, which is "" unless
                        // a specific unit was chosen.
                        v->intValue = f.Kind;
                        Module1.AssignString(&v->strValue, f.UnitName);
                        return true;
                    }
                case TriggerSystem.ParameterType.Video:
                {
                    using (TriggerVideoF f = new TriggerVideoF())
                    {
                        f.SetItems(VideoNames(), Str(&v->strValue));
                        if (f.ShowDialog(Owner) != DialogResult.OK)
                            return false;
                        Module1.AssignString(&v->strValue, f.Value);
                        return true;
                    }
                }
                case TriggerSystem.ParameterType.DialogName:
                    using (TriggerDialogNameSelectF f = new TriggerDialogNameSelectF())
                    {
                        f.SetItems(GameDialogNames(), Str(&v->strValue));
                        if (f.ShowDialog(Owner) != DialogResult.OK)
                            return false;
                        Module1.AssignString(&v->strValue, f.Value);
                        return true;
                    }
                case TriggerSystem.ParameterType.Town:
                    // These cases hand the edit to TriggerTownF helpers, which write strValue and
                    // return whether it changed. The Location, Building, UserArea and String cases
                    // differ only in which list of names is offered.
                    return TriggerTownF.Select(Owner, &v->strValue);
                case TriggerSystem.ParameterType.Location:
                    return TriggerTownF.SelectName(Owner, Str(&v->name), LocationNames(), &v->strValue);
                case TriggerSystem.ParameterType.Building:
                    return TriggerTownF.SelectName(Owner, Str(&v->name), TriggerTownF.TownNames(), &v->strValue);
                case TriggerSystem.ParameterType.UserArea:
                    return TriggerTownF.SelectName(Owner, Str(&v->name), UserAreaNames(), &v->strValue);
                case TriggerSystem.ParameterType.String:
                    return TriggerTownF.SelectName(Owner, Str(&v->name), TaskNames(ts), &v->strValue);
            }
            // Any type without a dialog reports no change.
            return false;
        }
    }
}

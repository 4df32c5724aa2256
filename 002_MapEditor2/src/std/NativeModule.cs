// Namespace Native: the native-helper module that UnitsF/SaveLoadSimpleF call; each member hands on to the
// one Module1 function that does the work (arena, std::string, document).
namespace Native
{
	internal static unsafe class NativeModule
	{
		public static void* Allocate(uint size) { return Module1.@new(size); }
		public static void Free(void* p) { Module1.delete(p); }
		public static NativeString* ConstructString(NativeString* s) { return Module1.ConstructString(s); }
		public static void DestroyString(NativeString* s) { Module1.DestroyString(s); }
		public static bool IsEmpty(NativeString* s) { return Module1.IsEmpty(s); }
		public static sbyte* CStr(NativeString* s) { return Module1.GetCString(s); }
		public static MapEditor2.MapDocument* GetMapDocument() { return Module1.GetMapDocument(); }
		public static UnitList* GetPlayerState(MapEditor2.MapDocument* doc) { return Module1.GetPlayerState(doc); }
		public static Logic.Extention.EditorUnitInfo* GetUnitData(Logic.Extention.GameUnitInfo* info) { return &info->unitData; }
		public static MapEditor2.ActionEraseUnit* ConstructActionEraseUnit(MapEditor2.ActionEraseUnit* mem, Logic.Extention.EditorUnitInfo* unit) { return Module1.ConstructActionEraseUnit(mem, unit); }
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace MapEditor2
{
	/// <summary>
	/// Header of a 32-bit MSVC vector as the code reads it: first/last/end at 4/8/12 (4-byte slots).
	/// Size aliases first, so "Size == 0" means "never allocated"; Last - First is a byte span.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct RawVector
	{
		[FieldOffset(4)] public int Size;
		[FieldOffset(4)] public int First;
		[FieldOffset(8)] public int Last;
		[FieldOffset(12)] public int End;

		public int Count(int elemSize) { return First == 0 ? 0 : (Last - First) / elemSize; }
		public int At(int i) { return *(int*)(First + 4 * i); }

		/// <summary>Appends a 4-byte value, growing the arena buffer as the vector does.</summary>
		public void Push(int v)
		{
			*(int*)Push(4u) = v;
		}

		/// <summary>Makes room for one more element of elemSize bytes at the end and returns it.</summary>
		public byte* Push(uint elemSize)
		{
			if (Last == End)
			{
				int used = Last - First, cap = used < (int)elemSize * 4 ? (int)elemSize * 8 : used * 2;
				int buf = (int)Module1.@new((uint)cap);
				if (used > 0) Buffer.MemoryCopy((void*)First, (void*)buf, cap, used);
				if (First != 0) Module1.delete((void*)First);
				First = buf; Last = buf + used; End = buf + cap;
			}
			byte* p = (byte*)Last;
			Last += (int)elemSize;
			return p;
		}

		/// <summary>Removes the 4-byte entry at i, moving the tail down.</summary>
		public void RemoveAt(int i)
		{
			int p = First + 4 * i;
			Buffer.MemoryCopy((void*)(p + 4), (void*)p, Last - p, Last - p - 4);
			Last -= 4;
		}

		/// <summary>Zeroes size bytes at p (fresh arena memory).</summary>
		public static void Zero(void* p, int size)
		{
			for (int i = 0; i < size; i++)
				((byte*)p)[i] = 0;
		}

		public void Free()
		{
			if (First != 0) Module1.delete((void*)First);
			First = Last = End = 0;
		}
	}

	/// <summary>
	/// Map sizes and look of a map (272 bytes): width 0, height 4, border 8/12, strings from 16.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 272)]
	public unsafe struct MapInfo
	{
		[StructLayout(LayoutKind.Explicit, Size = 8)]
		public struct MapSize
		{
			[FieldOffset(0)] public int width;
			[FieldOffset(4)] public int height;
		}

		[FieldOffset(0)] public MapSize mapSize;
		[FieldOffset(8)] public int mapBorderWidth;
		[FieldOffset(12)] public int mapBorderHeight;
		[FieldOffset(16)] public std.NativeString preset;
		[FieldOffset(44)] public std.NativeString image;
		[FieldOffset(72)] public std.NativeString description;
		[FieldOffset(100)] public int flags;
		[FieldOffset(104)] public std.NativeString sky;
		[FieldOffset(132)] public std.NativeString ocean;
		[FieldOffset(160)] public std.NativeString river;
		[FieldOffset(188)] public std.NativeString grass;
		[FieldOffset(216)] public std.NativeString startSong;
		[FieldOffset(244)] public std.NativeString playlist;
	}

	/// <summary>One map load message (32 bytes): code at 0, text at 4.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public unsafe struct MapLoadResultInfo
	{
		[FieldOffset(0)] public int code;
		[FieldOffset(4)] public std.NativeString message;
	}

	/// <summary>The outline being drawn for a user area: a vector of 16-byte hex records.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct AreaOutline
	{
		/// <summary>Hex (x 0, y 4) and its six neighbour flags (bytes 8..13).</summary>
		[StructLayout(LayoutKind.Explicit, Size = 16)]
		public struct HexAndNeighbours
		{
			[FieldOffset(0)] public Base.Index hex;
			[FieldOffset(8)] public fixed byte neighbours[6];
		}

		[FieldOffset(0)] public RawVector Points;
	}

	/// <summary>Old and new size of a map resize, the anchor (0..8) the old map keeps, and the new border.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 28)]
	public unsafe struct MapResizeData
	{
		[FieldOffset(0)] public int oldWidth;
		[FieldOffset(4)] public int oldHeight;
		[FieldOffset(8)] public int newWidth;
		[FieldOffset(12)] public int newHeight;
		[FieldOffset(16)] public int anchor;
		[FieldOffset(20)] public int newBorderWidth;
		[FieldOffset(24)] public int newBorderHeight;
	}

	/// <summary>Names to replace (LocsReplaceF): vector of AltLocation* at 0, old/new name filter.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 72)]
	public unsafe struct ReplaceInitData
	{
		[FieldOffset(0)] public RawVector locations;
		[FieldOffset(16)] public std.NativeString oldName;
		[FieldOffset(44)] public std.NativeString newName;
	}
}

namespace MapEditor2
{
	/// <summary>
	/// The one map document (native, from the arena). Offsets are the ones Module1 reads:
	/// document id 0, MapInfo 4, read-only 332, modified 333/334, needRebuild 335, version 336,
	/// quality 340, name 344, Logic::Map* 372, unit manager 376, wrong moves 380, Scenario 396,
	/// AreaOutline 464, then the triggers and dialogs the editors work on.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = MapDocument.SizeOf)]
	public unsafe partial struct MapDocument
	{
		public const int TriggersOffset = 512, DialogsOffset = 2048, SizeOf = 4096;

		[FieldOffset(0)] public int documentId;
		[FieldOffset(4)] public MapInfo MapInfo;
		[FieldOffset(332)] public byte docReadOnly;
		[FieldOffset(333)] public byte modified;
		[FieldOffset(334)] public byte modifiedExtra;
		[FieldOffset(335)] public byte needRebuild;
		[FieldOffset(336)] public int version;
		[FieldOffset(340)] public int quality;
		[FieldOffset(344)] public std.NativeString name;
		[FieldOffset(372)] public int map;
		[FieldOffset(376)] public int unitManager;
		[FieldOffset(380)] public RawVector wrongMoves;
		[FieldOffset(396)] public Logic.Scenario scenario;
		[FieldOffset(464)] public AreaOutline UserAreas;
		[FieldOffset(TriggersOffset)] public TriggerSystem.EditorTriggerSystem triggers;
		[FieldOffset(DialogsOffset)] public GameDialogs.DialogsList dialogs;
	}
}

namespace MapEditor2
{
	public unsafe partial struct MapDocument
	{
		/// <summary>A new, empty document from the arena, with a map of the default MapInfo.</summary>
		public static MapDocument* Create()
		{
			MapDocument* d = (MapDocument*)Module1.@new(SizeOf);
			RawVector.Zero(d, SizeOf);
			Module1.ConstructMapInfo(&d->MapInfo);
			Module1.ConstructString(&d->name);
			Module1.InitScenario(Module1.GetDocumentScenario(d));
			Module1.EditorTriggerSystem_construct(&d->triggers);
			Module1.DialogsList_construct(&d->dialogs);
			d->map = Module1.CreateMap(&d->MapInfo);
			d->unitManager = Module1.CreateUnitManager(d->map);
			return d;
		}

		/// <summary>Replaces everything with an empty map of info's size and look.</summary>
		public void NewMap(MapInfo* info)
		{
			fixed (MapDocument* self = &this)
			{
				Clear(self);
				Module1.CopyMapInfo(&self->MapInfo, info);
				Module1.DestroyUnitManager(self->unitManager);
				Module1.DestroyMap(self->map);
				self->map = Module1.CreateMap(&self->MapInfo);
				self->unitManager = Module1.CreateUnitManager(self->map);
			}
		}

		// back to an unnamed, unmodified document without scenario, triggers, dialogs and outline
		static void Clear(MapDocument* self)
		{
			Module1.ResetDocument(self);
			Module1.ClearString(&self->name);
			self->docReadOnly = 0;
			Module1.ClearScenario(Module1.GetDocumentScenario(self));
			Module1.InitScenario(Module1.GetDocumentScenario(self));
			Module1.EditorTriggerSystem_fromText(&self->triggers, "<Triggers/>");
			self->dialogs.Clear();
			Module1.ClearAreaOutline(self);
		}

		/// <summary>New map size; the old map keeps its place at anchor (NewMapF's AnchorBox, 0..8).</summary>
		public void ResizeMap(MapInfo* info, int anchor)
		{
			fixed (MapDocument* self = &this)
			{
				Module1.ResizeMap(self->map, self->unitManager, info, anchor);
				Module1.CopyMapInfo(&self->MapInfo, info);
				Module1.SetModified(self, true);
				Module1.SetNeedRebuild(self, true);
			}
		}

		/// <summary>
		/// Puts the map file read by MapFile.Read into the document, reports the load results and
		/// frees them.
		/// </summary>
		public void LoadMapData(std.LoadResultVector loadResults)
		{
			fixed (MapDocument* self = &this)
				MapFile.Apply(self, &loadResults);
		}

		/// <summary>A loaded document starts unmodified, with its wrong unit moves listed.</summary>
		public void PostMapLoad()
		{
			fixed (MapDocument* self = &this)
			{
				Module1.RebuildWrongMoveLists(self, (std.WrongMoveVector*)&self->wrongMoves, (std.WrongMoveVector*)&self->wrongMoves);
				Module1.SetNeedRebuild(self, false);
				Module1.SetModified(self, false);
			}
		}
	}
}

namespace MapEditor2
{
	/// <summary>
	/// The map file (XML): &lt;MapEditor2Map&gt; with the MapInfo (Info), the engine's map data (Engine),
	/// the triggers and the dialogs.
	/// </summary>
	static unsafe class MapFile
	{
		const string RootName = "MapEditor2Map";
		static readonly string[] InfoStrings = { "preset", "image", "description", "sky", "ocean", "river", "grass", "startSong", "playlist" };
		static readonly int[] InfoStringOffsets = { 16, 44, 72, 104, 132, 160, 188, 216, 244 };

		// the file read by Read, put into the document by Apply
		static XmlElement pending;
		static string pendingPath;
		static std.LoadResultVector* pendingResults;

		/// <summary>Reads the file; null (after a message) when it is no map file.</summary>
		public static std.LoadResultVector* Read(string path)
		{
			XmlDocument x = new XmlDocument();
			try
			{
				x.Load(path);
			}
			catch (Exception e)
			{
				Module1.ShowMessageBox(e.Message, Module1.LocalizeUI("#mainLoadError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
			if (x.DocumentElement == null || x.DocumentElement.Name != RootName || x.DocumentElement["Info"] == null)
			{
				Module1.ShowMessageBox(path, Module1.LocalizeUI("#mainNotMapFile"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return null;
			}
			if (pendingResults != null)
			{
				Free(pendingResults);
				Module1.delete(pendingResults);
			}
			pending = x.DocumentElement;
			pendingPath = path;
			pendingResults = (std.LoadResultVector*)Module1.@new((uint)sizeof(std.LoadResultVector));
			RawVector.Zero(pendingResults, sizeof(std.LoadResultVector));
			return pendingResults;
		}

		public static void Apply(MapDocument* doc, std.LoadResultVector* results)
		{
			if (pending == null)
				return;
			XmlElement root = pending;
			Module1.ResetDocument(doc);
			XmlElement info = root["Info"];
			MapInfo* mi = &doc->MapInfo;
			mi->mapSize.width = Attr(info, "width");
			mi->mapSize.height = Attr(info, "height");
			mi->mapBorderWidth = Attr(info, "borderWidth");
			mi->mapBorderHeight = Attr(info, "borderHeight");
			mi->flags = Attr(info, "flags");
			for (int i = 0; i < InfoStrings.Length; i++)
				Module1.AssignString((std.NativeString*)((byte*)mi + InfoStringOffsets[i]), info.GetAttribute(InfoStrings[i]));
			Module1.AssignString(&doc->name, pendingPath);
			doc->docReadOnly = (byte)((File.GetAttributes(pendingPath) & FileAttributes.ReadOnly) != 0 ? 1 : 0);
			Module1.ClearAreaOutline(doc);
			XmlElement engine = root["Engine"];
			if (engine == null || !Module1.ReadEngineData(doc, new StringReader(engine.InnerText)))
				AddResult(results, 1, "#mainEngineDataError");
			XmlElement triggers = root["Triggers"];
			if (!Module1.EditorTriggerSystem_fromText(&doc->triggers, triggers != null ? triggers.OuterXml : "<Triggers/>"))
				AddResult(results, 2, "#mainTriggersError");
			XmlElement dialogs = root["Dialogs"];
			if (!Module1.DialogsList_fromText(&doc->dialogs, dialogs != null ? dialogs.OuterXml : "<Dialogs/>"))
				AddResult(results, 3, "#mainDialogsError");
			pending = null;
			Report(results);
			// the caller's header (from Read) shares the freed storage: it goes too
			Module1.delete(pendingResults);
			pendingResults = null;
		}

		static int Attr(XmlElement e, string name)
		{
			int v;
			return int.TryParse(e.GetAttribute(name), out v) ? v : 0;
		}

		static void AddResult(std.LoadResultVector* results, int code, string text)
		{
			MapLoadResultInfo* r = (MapLoadResultInfo*)((RawVector*)results)->Push((uint)sizeof(MapLoadResultInfo));
			Module1.InitLoadResult(r);
			r->code = code;
			Module1.AssignString(&r->message, text);
		}

		// shows the load messages, then frees them
		static void Report(std.LoadResultVector* results)
		{
			RawVector* v = (RawVector*)results;
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < v->Count(sizeof(MapLoadResultInfo)); i++)
				text.AppendLine(Module1.LocalizeUI(new string(Module1.GetCString(&((MapLoadResultInfo*)(v->First + sizeof(MapLoadResultInfo) * i))->message))));
			if (text.Length != 0)
				Module1.ShowMessageBox(text.ToString(), Module1.LocalizeUI("#mainLoadWarnings"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			Free(results);
		}

		static void Free(std.LoadResultVector* results)
		{
			RawVector* v = (RawVector*)results;
			for (int i = 0; i < v->Count(sizeof(MapLoadResultInfo)); i++)
				Module1.DestroyString(&((MapLoadResultInfo*)(v->First + sizeof(MapLoadResultInfo) * i))->message);
			v->Free();
		}

		/// <summary>Writes the document to path; the error text, or null when it was saved.</summary>
		public static string Write(MapDocument* doc, string path)
		{
			XmlDocument x = new XmlDocument();
			XmlElement root = x.CreateElement(RootName);
			x.AppendChild(root);
			XmlElement info = x.CreateElement("Info");
			MapInfo* mi = &doc->MapInfo;
			info.SetAttribute("width", mi->mapSize.width.ToString());
			info.SetAttribute("height", mi->mapSize.height.ToString());
			info.SetAttribute("borderWidth", mi->mapBorderWidth.ToString());
			info.SetAttribute("borderHeight", mi->mapBorderHeight.ToString());
			info.SetAttribute("flags", mi->flags.ToString());
			for (int i = 0; i < InfoStrings.Length; i++)
				info.SetAttribute(InfoStrings[i], new string(Module1.GetCString((std.NativeString*)((byte*)mi + InfoStringOffsets[i]))));
			root.AppendChild(info);
			StringWriter engine = new StringWriter();
			Module1.WriteEngineData(doc, engine);
			root.AppendChild(x.CreateElement("Engine")).InnerText = engine.ToString();
			root.AppendChild(Import(x, Module1.EditorTriggerSystem_toText(&doc->triggers)));
			root.AppendChild(Import(x, Module1.DialogsList_toText(&doc->dialogs)));
			try
			{
				x.Save(path);
			}
			catch (Exception e)
			{
				return e.Message;
			}
			Module1.AssignString(&doc->name, path);
			Module1.SetModified(doc, false);
			return null;
		}

		static XmlNode Import(XmlDocument x, string xml)
		{
			XmlDocument part = new XmlDocument();
			part.LoadXml(xml);
			return x.ImportNode(part.DocumentElement, true);
		}
	}
}

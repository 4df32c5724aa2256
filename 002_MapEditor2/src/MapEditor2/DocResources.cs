/*
 * Maps the native resource tree onto explicit-layout structs and fills it from the game resource
 * lists. Every collection starts with a node, then a root folder at 44 and a vector of 4-byte
 * resource pointers at 180; the typed collections overlay that same vector and add their own
 * fields from 196 on. ResourceBuilder allocates and zeroes each block, constructs its native
 * strings and links each resource into both its folder and the collection vector, so the Create
 * methods only read rows and set the extra fields. Clear releases what Add and Folder made, which
 * lets LoadPresetResFile refill the terrain collection in place.
 */
using System;
using System.Runtime.InteropServices;

namespace MapEditor2
{
	/// <summary>Image indices of a tree node in the repository image lists (-1 = none).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 8)]
	public unsafe partial struct IconInfo
	{
		/// <summary>
		/// Every builder here sets this and selectedImageIndex to the same value, so a node shows
		/// one image whether selected or not.
		/// </summary>
		[FieldOffset(0)] public int imageIndex;
		[FieldOffset(4)] public int selectedImageIndex;
	}

	/// <summary>
	/// A node of the resource tree (44 bytes): kind 0, caption 4, layer 32, icon 36, parent 40.
	/// Folders, collections and resources all start with it.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 44)]
	public unsafe partial struct DocResourceNode
	{
		/// <summary>
		/// Zeroed memory reads as KindFolder, so collections and folders made by NewCollection and
		/// Folder never set kind; only Add writes KindResource.
		/// </summary>
		public const int KindFolder = 0, KindResource = 1;

		[FieldOffset(0)] public int kind;
		[FieldOffset(4)] public std.NativeString caption;
		[FieldOffset(32)] public StdLib.MapLayer drLayer;
		[FieldOffset(36)] public IconInfo icon;
		/// <summary>
		/// The owning folder's address held as a 32-bit int: a resource points to its folder, a
		/// folder made by Folder points to the collection root.
		/// </summary>
		[FieldOffset(40)] public int parent;
	}

	/// <summary>A folder (136 bytes): node, key 44, sub-folders 104, resources 120.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 136)]
	public unsafe partial struct DocResourceFolder
	{
		[FieldOffset(0)] public DocResourceNode drNode;
		/// <summary>
		/// Same memory as drNode.drLayer, because drNode starts at 0 and keeps its layer at 32.
		/// </summary>
		[FieldOffset(32)] public StdLib.MapLayer drLayer;
		[FieldOffset(44)] public std.NativeString key;
		/// <summary>
		/// Holds 4-byte folder pointers; Folder only ever adds under a collection root, so folders
		/// it creates keep this vector as it was zeroed.
		/// </summary>
		[FieldOffset(104)] public RawVector folders;
		/// <summary>
		/// Lists the same resource pointers as the collection vector, split by folder; Clear
		/// deletes resources through the collection vector and only frees this vector's storage, so
		/// each resource is deleted once.
		/// </summary>
		[FieldOffset(120)] public RawVector resources;
	}

	/// <summary>
	/// A resource (84 bytes and more): node, UID (also drIndex) 48, id 52, name 56.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 84)]
	public unsafe partial struct DocResource
	{
		[FieldOffset(0)] public DocResourceNode drNode;
		[FieldOffset(32)] public StdLib.MapLayer drLayer;
		/// <summary>
		/// Alias of drNode.icon.imageIndex at 36, so it reads the image that Add set.
		/// </summary>
		[FieldOffset(36)] public int ImageIndex;
		[FieldOffset(48)] public int drIndex;
		/// <summary>
		/// Shares offset 48 with drIndex, so the UID written by Add is also read as drIndex.
		/// </summary>
		[FieldOffset(48)] public int UID;
		/// <summary>
		/// Add sets this to the resource's index in the collection vector; ViewFaction and ViewBird
		/// depend on that.
		/// </summary>
		[FieldOffset(52)] public int id;
		[FieldOffset(56)] public std.NativeString Name;
	}

	[StructLayout(LayoutKind.Explicit, Size = 188)]
	public unsafe partial struct DocResource_Terrain
	{
		/// <summary>
		/// The typed fields below sit at the offsets DocResource gives them, so they alias fields
		/// of res rather than add new ones.
		/// </summary>
		[FieldOffset(0)] public DocResource res;
		[FieldOffset(36)] public int ImageIndex;
		[FieldOffset(48)] public int UID;
		[FieldOffset(56)] public std.NativeString Name;
		/// <summary>
		/// Constructed by Fill after Add and destroyed by LoadPresetResFile, because Clear only
		/// releases caption and Name.
		/// </summary>
		[FieldOffset(84)] public std.NativeString SubType;
		/// <summary>
		/// The ARGB value from column 3, which is also the key of the colour image.
		/// </summary>
		[FieldOffset(112)] public int colour;
		[FieldOffset(184)] public int flags;
	}

	[StructLayout(LayoutKind.Explicit, Size = 92)]
	public unsafe partial struct DocResource_TerrainExtra
	{
		[FieldOffset(0)] public DocResource res;
		[FieldOffset(36)] public int ImageIndex;
		[FieldOffset(48)] public int UID;
		[FieldOffset(56)] public std.NativeString Name;
		/// <summary>0 path (river), 1 road, 2 impassable (the ActionExtTerrain modes).</summary>
		[FieldOffset(84)] public int mode;
		/// <summary>
		/// Copied from ImageIndex at creation, which Add left at 0, the blank image.
		/// </summary>
		[FieldOffset(88)] public int ExtrasImageIndex;
	}

	[StructLayout(LayoutKind.Explicit, Size = 84)]
	public unsafe partial struct DocResource_Building
	{
		[FieldOffset(0)] public DocResource res;
		[FieldOffset(36)] public int ImageIndex;
		[FieldOffset(48)] public int UID;
		[FieldOffset(56)] public std.NativeString Name;
	}

	[StructLayout(LayoutKind.Explicit, Size = 84)]
	public unsafe partial struct DocResource_Location
	{
		[FieldOffset(0)] public DocResource res;
		[FieldOffset(36)] public int ImageIndex;
		[FieldOffset(48)] public int UID;
		[FieldOffset(56)] public std.NativeString Name;
	}

	[StructLayout(LayoutKind.Explicit, Size = 84)]
	public unsafe partial struct DocResource_Deploy
	{
		[FieldOffset(0)] public DocResource res;
		[FieldOffset(36)] public int ImageIndex;
		[FieldOffset(48)] public int UID;
		[FieldOffset(56)] public std.NativeString Name;
	}

	[StructLayout(LayoutKind.Explicit, Size = 84)]
	public unsafe partial struct DocResource_UAZone
	{
		[FieldOffset(0)] public DocResource res;
		[FieldOffset(36)] public int ImageIndex;
		[FieldOffset(48)] public int UID;
		[FieldOffset(56)] public std.NativeString Name;
	}

	/// <summary>A unit type (396 bytes): resource, then its UnitInfo2 at 128.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 396)]
	public unsafe partial struct DocResource_Unit
	{
		[FieldOffset(0)] public DocResource res;
		[FieldOffset(36)] public int ImageIndex;
		[FieldOffset(48)] public int UID;
		[FieldOffset(56)] public std.NativeString Name;
		/// <summary>
		/// 1 for an air unit and 0 for a ground unit, from column 1 of the units row.
		/// </summary>
		[FieldOffset(84)] public byte isAir;
		/// <summary>
		/// Zeroed by Add and then constructed by Module1.ConstructUnitInfo2 in Create.
		/// </summary>
		[FieldOffset(128)] public UnitInfo2 info;
	}

	/// <summary>
	/// Unit type data (268 bytes): layer name 0, three index lists 28/44/60, attacks 76,
	/// five strings 92..204, nine ints 232..264.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 268)]
	public unsafe partial struct UnitInfo2
	{
		[FieldOffset(0)] public std.NativeString layer;
		[FieldOffset(28)] public std.IndexVector spells;
		[FieldOffset(44)] public std.IndexVector perks;
		[FieldOffset(60)] public std.IndexVector artefacts;
		[FieldOffset(76)] public RawVector attacks;
		[FieldOffset(92)] public std.NativeString fraction;
		[FieldOffset(120)] public std.NativeString model;
		[FieldOffset(148)] public std.NativeString locName;
		[FieldOffset(176)] public std.NativeString desc;
		[FieldOffset(204)] public std.NativeString image;
		/// <summary>
		/// Nine ints fill 232 to 268, the end of the struct.
		/// </summary>
		[FieldOffset(232)] public fixed int stats[9];
	}

	/// <summary>An attack (44 bytes): name, then four ints.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 44)]
	public unsafe partial struct AttackInfo
	{
		[FieldOffset(0)] public std.NativeString name;
		[FieldOffset(28)] public fixed int values[4];
	}

	/// <summary>A perk property (84 bytes): name 0, value 28.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 84)]
	public unsafe partial struct PerkProperty
	{
		/// <summary>int 0, float 4, string 8, child properties 36, int 52.</summary>
		[StructLayout(LayoutKind.Explicit, Size = 56)]
		public struct PropertyValue
		{
			[FieldOffset(0)] public int type;
			[FieldOffset(4)] public float amount;
			[FieldOffset(8)] public std.NativeString text;
			[FieldOffset(36)] public RawVector children;
			[FieldOffset(52)] public int last;
		}

		[FieldOffset(0)] public std.NativeString name;
		/// <summary>
		/// PropertyValue is 56 bytes, so it ends at 84, the full size of the struct.
		/// </summary>
		[FieldOffset(28)] public PropertyValue value;
	}

	/// <summary>A named effect type (32 bytes): name, id.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public unsafe partial struct EffectType
	{
		[FieldOffset(0)] public std.NativeString name;
		[FieldOffset(28)] public int id;
	}

	/// <summary>Record of a resource list (BaseResourceList): name 0, localized name 28, description 56, image 84.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 88)]
	public unsafe partial struct ResourceInfo
	{
		[FieldOffset(0)] public std.NativeString name;
		[FieldOffset(28)] public std.NativeString locName;
		[FieldOffset(56)] public std.NativeString desc;
		[FieldOffset(84)] public int image;
	}

	/// <summary>A fraction template entry (92 bytes): template id, then two ints at 84/88.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 92)]
	public unsafe partial struct FractionTemplateProxy
	{
		[FieldOffset(84)] public int first;
		[FieldOffset(88)] public int second;
	}

	/// <summary>
	/// New properties of a building (84 bytes): the edited Settlement* (same uid as the one on the
	/// map) 0, node 4, two lists at 36 and 68.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 84)]
	public unsafe partial struct BuildingPropsChange
	{
		/// <summary>
		/// The Settlement* address held as a 32-bit int.
		/// </summary>
		[FieldOffset(0)] public int props;
		[FieldOffset(36)] public RawVector first;
		[FieldOffset(68)] public RawVector second;
	}

	/// <summary>New properties of a location: the edited AltLocation* 0, as BuildingPropsChange.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 84)]
	public unsafe partial struct LocationPropsChange
	{
		[FieldOffset(0)] public int props;
		[FieldOffset(36)] public RawVector first;
		[FieldOffset(68)] public RawVector second;
	}

	/// <summary>Palette unit filters (32 bytes): kind 0, value 4.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public unsafe partial struct UnitsFilter
	{
		[FieldOffset(0)] public int kind;
		[FieldOffset(4)] public std.NativeString value;
	}

	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public unsafe partial struct BirdsFilter
	{
		[FieldOffset(0)] public int kind;
		[FieldOffset(4)] public std.NativeString value;
	}

	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public unsafe partial struct UnitsTrueFilter
	{
		[FieldOffset(0)] public int kind;
		[FieldOffset(4)] public std.NativeString value;
	}

	/// <summary>
	/// A resource collection (196 bytes): node, root folder 44, resource array 180.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 196)]
	public unsafe partial struct DocResourceCollection
	{
		[FieldOffset(0)] public DocResourceNode drNode;
		[FieldOffset(44)] public DocResourceFolder root;
		[FieldOffset(180)] public RawVector vec;

		/// <summary>
		/// Add pushes 4-byte pointer values, so 4 is the element size passed to Count.
		/// </summary>
		public int Count { get { return vec.Count(4); } }
		/// <summary>
		/// Returns the base view; the typed collections cast the same element to their own struct
		/// in View.
		/// </summary>
		public DocResource* At(int i) { return (DocResource*)vec.At(i); }
	}

	[StructLayout(LayoutKind.Explicit, Size = 196)]
	public unsafe partial struct DocResource_BuildingCollection
	{
		[FieldOffset(0)] public DocResourceCollection Base;
		/// <summary>
		/// Same memory as Base.vec at 180, so resources pushed through Base by Add are read here.
		/// </summary>
		[FieldOffset(180)] public RawVector vec;
		/// <summary>
		/// Address of the shared resource vector, equal to the address of Base.vec.
		/// </summary>
		public RawVector* Array { get { fixed (RawVector* p = &vec) return p; } }
		public DocResource_Building* View(int i) { return (DocResource_Building*)vec.At(i); }
	}

	[StructLayout(LayoutKind.Explicit, Size = 196)]
	public unsafe partial struct DocResource_LocationCollection
	{
		[FieldOffset(0)] public DocResourceCollection Base;
		[FieldOffset(180)] public RawVector vec;
		public RawVector* Array { get { fixed (RawVector* p = &vec) return p; } }
		public DocResource_Location* View(int i) { return (DocResource_Location*)vec.At(i); }
	}

	[StructLayout(LayoutKind.Explicit, Size = 196)]
	public unsafe partial struct DocResource_DeployCollection
	{
		[FieldOffset(0)] public DocResourceCollection Base;
		[FieldOffset(180)] public RawVector vec;
		public RawVector* Array { get { fixed (RawVector* p = &vec) return p; } }
		public DocResource_Deploy* View(int i) { return (DocResource_Deploy*)vec.At(i); }
	}

	[StructLayout(LayoutKind.Explicit, Size = 196)]
	public unsafe partial struct DocResource_UAZoneCollection
	{
		[FieldOffset(0)] public DocResourceCollection Base;
		[FieldOffset(180)] public RawVector vec;
		public RawVector* Array { get { fixed (RawVector* p = &vec) return p; } }
		public DocResource_UAZone* View(int i) { return (DocResource_UAZone*)vec.At(i); }
	}

	[StructLayout(LayoutKind.Explicit, Size = 196)]
	public unsafe partial struct DocResource_ExtraTerrainCollection
	{
		[FieldOffset(0)] public DocResourceCollection Base;
		[FieldOffset(180)] public RawVector vec;
		public RawVector* Array { get { fixed (RawVector* p = &vec) return p; } }
		public DocResource_TerrainExtra* View(int i) { return (DocResource_TerrainExtra*)vec.At(i); }
	}

	/// <summary>Terrain collection: resources, then the preset they were read for (196).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 224)]
	public unsafe partial struct DocResource_TerrainCollection
	{
		[StructLayout(LayoutKind.Explicit, Size = 28)]
		public struct TerrainResources
		{
			[FieldOffset(0)] public std.NativeString strPresetName;
		}

		[FieldOffset(0)] public DocResourceCollection Base;
		[FieldOffset(180)] public RawVector vec;
		/// <summary>
		/// Starts at 196, right after the base collection, which makes the struct 224 bytes.
		/// </summary>
		[FieldOffset(196)] public TerrainResources terrainResources;
		public RawVector* Array { get { fixed (RawVector* p = &vec) return p; } }
		public DocResource_Terrain* View(int i) { return (DocResource_Terrain*)vec.At(i); }
	}

	/// <summary>Unit collection: resources, ground unit indices 196, bird indices 212.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 228)]
	public unsafe partial struct DocResource_UnitCollection
	{
		[FieldOffset(0)] public DocResourceCollection Base;
		[FieldOffset(180)] public RawVector vec;
		[FieldOffset(196)] public std.IndexVector Faction;
		/// <summary>
		/// RawVector view of the same list as Faction; Create pushes the ids of ground units into
		/// it.
		/// </summary>
		[FieldOffset(196)] public RawVector factionIdx;
		[FieldOffset(212)] public std.IndexVector Birds;
		[FieldOffset(212)] public RawVector birdIdx;
		public RawVector* Array { get { fixed (RawVector* p = &vec) return p; } }
		public DocResource_Unit* View(int i) { return (DocResource_Unit*)vec.At(i); }
		public DocResource_Unit* View(uint i) { return (DocResource_Unit*)vec.At((int)i); }
		/// <summary>
		/// Maps the i-th ground unit to its index in vec: with rows A ground, B air, C ground,
		/// factionIdx holds 0 and 2, so ViewFaction(1) gives C.
		/// </summary>
		public DocResource_Unit* ViewFaction(int i) { return View(factionIdx.At(i)); }
		public DocResource_Unit* ViewBird(int i) { return View(birdIdx.At(i)); }
	}

	/// <summary>Sound collection: resources, then two name lists at 196 and 212.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 228)]
	public unsafe partial struct DocResource_SoundCollection
	{
		[FieldOffset(0)] public DocResourceCollection Base;
		[FieldOffset(180)] public RawVector vec;
		/// <summary>
		/// Create pushes each sound's Name here in the same order as vec.
		/// </summary>
		[FieldOffset(196)] public std.StringVector primary;
		[FieldOffset(212)] public std.StringVector secondary;
		public RawVector* Array { get { fixed (RawVector* p = &vec) return p; } }
		public DocResource* View(int i) { return (DocResource*)vec.At(i); }
	}
}

namespace MapEditor2
{
	/// <summary>Builds the native resource collections from the game resource lists the engine serves.</summary>
	static unsafe class ResourceBuilder
	{
		/// <summary>
		/// Shared by all collections and never reset, so UIDs never repeat across collections and a
		/// refilled terrain collection gets new ones; the first resource gets 1.
		/// </summary>
		static int nextUid = 1;

		public static DocResourceCollection* NewCollection(int size, string caption, int layer)
		{
			DocResourceCollection* c = (DocResourceCollection*)Module1.@new((uint)size);
			// Zeroing first gives kind 0 (KindFolder) and zero in every field not set below,
			// including the extra fields the typed collections keep from 196 on.
			RawVector.Zero(c, size);
			Module1.ConstructString(&c->drNode.caption);
			Module1.AssignString(&c->drNode.caption, caption);
			// The root's caption and key are constructed but never assigned; BuildTree shows the
			// collection node with the root's contents under it, not the root itself.
			Module1.ConstructString(&c->root.drNode.caption);
			Module1.ConstructString(&c->root.key);
			c->drNode.icon.imageIndex = c->drNode.icon.selectedImageIndex = DocResourceRepository.Get.FolderImage;
			// Collection and root share the caller's layer: 0 for terrain, extra terrain and
			// sounds, 1 buildings, 2 locations, 3 units, 5 deploy, 6 zones.
			c->drNode.drLayer.EditorLayer = c->root.drLayer.EditorLayer = layer;
			return c;
		}

		/// <summary>Frees the resources and folders (not the collection) so it can be filled again.</summary>
		public static void Clear(DocResourceCollection* c)
		{
			// Deletes each resource through the collection vector, which holds every resource
			// once.
			for (int i = 0; i < c->Count; i++)
			{
				DocResource* r = c->At(i);
				// Only the two strings Add constructed are destroyed; a typed collection must
				// release its own strings before calling Clear, as LoadPresetResFile does.
				Module1.DestroyString(&r->drNode.caption);
				Module1.DestroyString(&r->Name);
				Module1.delete(r);
			}
			// Emptying the vector resets Count, so the next Add gives ids from 0 again.
			c->vec.Free();
			// The root is part of the collection block and is not deleted; only its sub-folders
			// and vectors are released.
			FreeFolders(&c->root);
		}

		static void FreeFolders(DocResourceFolder* f)
		{
			for (int i = 0; i < f->folders.Count(4); i++)
			{
				DocResourceFolder* sub = (DocResourceFolder*)f->folders.At(i);
				// Recurses first, so a folder's children and vectors go before the folder itself
				// is deleted.
				FreeFolders(sub);
				Module1.DestroyString(&sub->drNode.caption);
				Module1.DestroyString(&sub->key);
				Module1.delete(sub);
			}
			// Frees the pointer storage only; the resources listed here were already deleted by
			// Clear's loop.
			f->folders.Free();
			f->resources.Free();
		}

		/// <summary>
		/// A new resource of the given size at the end of the collection, in folder (null: top).
		/// Its caption and name are set, its UID is new, id is its position.
		/// </summary>
		public static DocResource* Add(DocResourceCollection* c, int size, string name, string caption, string folder, string folderCaption, int image, int layer)
		{
			DocResource* r = (DocResource*)Module1.@new((uint)size);
			RawVector.Zero(r, size);
			r->drNode.kind = DocResourceNode.KindResource;
			Module1.ConstructString(&r->drNode.caption);
			Module1.AssignString(&r->drNode.caption, caption);
			Module1.ConstructString(&r->Name);
			Module1.AssignString(&r->Name, name);
			r->drLayer.EditorLayer = layer;
			r->drNode.icon.imageIndex = r->drNode.icon.selectedImageIndex = image;
			// Post-increment: the first resource made gets UID 1, the next 2, counting across all
			// collections.
			r->UID = nextUid++;
			// Read before the push below, so id equals the index the resource gets in vec: a
			// collection holding 3 resources gives the new one id 3.
			r->id = c->Count;
			// A null folder key puts the resource straight under the root; any other key goes to
			// the folder Folder finds or creates.
			DocResourceFolder* f = folder == null ? &c->root : Folder(c, folder, folderCaption, layer);
			r->drNode.parent = (int)f;
			// Pushed into both vectors: the folder one feeds the tree, the collection one gives
			// indexed access and the ids.
			f->resources.Push((int)r);
			c->vec.Push((int)r);
			return r;
		}

		static DocResourceFolder* Folder(DocResourceCollection* c, string key, string caption, int layer)
		{
			// Only the root's direct sub-folders are searched, by an ordinal compare of key; a
			// match is reused and the caption passed now is ignored.
			for (int i = 0; i < c->root.folders.Count(4); i++)
			{
				DocResourceFolder* f = (DocResourceFolder*)c->root.folders.At(i);
				if (new string(Module1.GetCString(&f->key)) == key)
					return f;
			}
			// No folder has that key, so a new one is allocated, zeroed (kind KindFolder) and
			// added at the end of the root's folders.
			DocResourceFolder* n = (DocResourceFolder*)Module1.@new((uint)sizeof(DocResourceFolder));
			RawVector.Zero(n, sizeof(DocResourceFolder));
			Module1.ConstructString(&n->drNode.caption);
			Module1.AssignString(&n->drNode.caption, caption);
			Module1.ConstructString(&n->key);
			Module1.AssignString(&n->key, key);
			n->drLayer.EditorLayer = layer;
			n->drNode.icon.imageIndex = n->drNode.icon.selectedImageIndex = DocResourceRepository.Get.FolderImage;
			n->drNode.parent = (int)&c->root;
			c->root.folders.Push((int)n);
			return n;
		}

		/// <summary>Number in column i: decimal, or hexadecimal after "0x" or "#"; 0 when missing.</summary>
		public static int Int(string[] row, int i)
		{
			// A missing column reads as "", which parses to 0.
			string s = Str(row, i).Trim();
			int v;
			// The prefix check is case sensitive on the trimmed text: "#FF8000" and "0xFF8000"
			// both give 16744448, while "0XFF" is not taken as hex and the decimal parse gives 0.
			if (s.StartsWith("0x") || s.StartsWith("#"))
				return int.TryParse(s.Substring(s[0] == '#' ? 1 : 2), System.Globalization.NumberStyles.HexNumber, null, out v) ? v : 0;
			return int.TryParse(s, out v) ? v : 0;
		}

		public static string Str(string[] row, int i)
		{
			// A short row gives "" instead of throwing; the Create methods still read row[0]
			// directly, so each row needs at least one column.
			return row.Length > i ? row[i] : "";
		}
	}

	public unsafe partial struct DocResource_TerrainCollection
	{
		public static DocResource_TerrainCollection* Create()
		{
			// The cast holds because NewCollection allocated sizeof(DocResource_TerrainCollection)
			// bytes, not only the base.
			DocResource_TerrainCollection* c = (DocResource_TerrainCollection*)ResourceBuilder.NewCollection(sizeof(DocResource_TerrainCollection), "#resTerrain", 0);
			// The preset name lies past the base part, so NewCollection only zeroed it; it must be
			// constructed before LoadPresetResFile assigns it.
			Module1.ConstructString(&c->terrainResources.strPresetName);
			c->Fill();
			return c;
		}

		/// <summary>Reads the terrain types again for a preset (the terrain types do not differ per preset).</summary>
		public void LoadPresetResFile(std.NativeString* presetName)
		{
			// fixed yields this struct's address, needed to pass its fields on as pointers.
			fixed (DocResource_TerrainCollection* self = &this)
			{
				Module1.AssignString(&self->terrainResources.strPresetName, presetName);
				// SubType strings are destroyed while the resources still exist; once Clear
				// deletes the resources they can no longer be reached.
				for (int i = 0; i < vec.Count(4); i++)
					Module1.DestroyString(&View(i)->SubType);
				ResourceBuilder.Clear(&self->Base);
			}
			// Runs after Clear, so the refilled terrain types get ids from 0 and fresh UIDs.
			Fill();
		}

		// rows: type, subType, flags, argb colour
		void Fill()
		{
			fixed (DocResource_TerrainCollection* self = &this)
				foreach (string[] row in Module1.GetGameResources("terrain"))
				{
					// A row "grass","dry","1","#00FF00" makes Name "grass" with caption "dry" in
					// the folder keyed "grass" captioned "#resgrass"; an empty sub type gives
					// caption "#resgrass" too.
					string type = ResourceBuilder.Str(row, 0), sub = ResourceBuilder.Str(row, 1);
					int argb = ResourceBuilder.Int(row, 3);
					// Rows with the same colour share one image pair, so equal colours add one
					// swatch.
					int image = DocResourceRepository.Get.ColourImage(argb);
					DocResource_Terrain* t = (DocResource_Terrain*)ResourceBuilder.Add(&self->Base, sizeof(DocResource_Terrain), type,
						sub.Length != 0 ? sub : "#res" + type, type, "#res" + type, image, 0);
					// Constructed after Add, which only constructs the strings of the DocResource
					// part.
					Module1.ConstructString(&t->SubType);
					Module1.AssignString(&t->SubType, sub);
					// Column 2 holds the flags; a missing or unparsable value gives 0.
					t->flags = ResourceBuilder.Int(row, 2);
					t->colour = argb;
				}
		}
	}

	public unsafe partial struct DocResource_ExtraTerrainCollection
	{
		// rows: name, kind (0 river, 1 road, 2 impassable)
		public static DocResource_ExtraTerrainCollection* Create()
		{
			// Extra terrain has no folders: every resource sits under the root with the blank
			// image 0.
			DocResourceCollection* c = ResourceBuilder.NewCollection(sizeof(DocResource_ExtraTerrainCollection), "#resExtraTerrain", 0);
			foreach (string[] row in Module1.GetGameResources("extraterrain"))
			{
				string name = ResourceBuilder.Str(row, 0);
				DocResource_TerrainExtra* t = (DocResource_TerrainExtra*)ResourceBuilder.Add(c, sizeof(DocResource_TerrainExtra), name, "#res" + name, null, null, 0, 0);
				t->mode = ResourceBuilder.Int(row, 1);
				// ImageIndex aliases icon.imageIndex, which Add set to 0, so this copies 0.
				t->ExtrasImageIndex = t->ImageIndex;
			}
			return (DocResource_ExtraTerrainCollection*)c;
		}
	}

	public unsafe partial struct DocResource_BuildingCollection
	{
		// rows: name, fraction
		public static DocResource_BuildingCollection* Create()
		{
			DocResourceCollection* c = ResourceBuilder.NewCollection(sizeof(DocResource_BuildingCollection), "#resBuildings", 1);
			foreach (string[] row in Module1.GetGameResources("buildings"))
			{
				string fraction = ResourceBuilder.Str(row, 1);
				// The fraction is both folder key and folder caption; buildings with an empty
				// fraction go under the root.
				ResourceBuilder.Add(c, sizeof(DocResource_Building), row[0], row[0], fraction.Length != 0 ? fraction : null, fraction, 0, 1);
			}
			return (DocResource_BuildingCollection*)c;
		}
	}

	public unsafe partial struct DocResource_LocationCollection
	{
		// rows: name, isBuilding
		public static DocResource_LocationCollection* Create()
		{
			// Locations use layer 2, no folders, and their name as caption; only column 0 is read.
			DocResourceCollection* c = ResourceBuilder.NewCollection(sizeof(DocResource_LocationCollection), "#resLocations", 2);
			foreach (string[] row in Module1.GetGameResources("locations"))
				ResourceBuilder.Add(c, sizeof(DocResource_Location), row[0], row[0], null, null, 0, 2);
			return (DocResource_LocationCollection*)c;
		}
	}

	public unsafe partial struct DocResource_UnitCollection
	{
		// rows: name, air, fraction; ground units are listed in Faction, air units in Birds
		public static DocResource_UnitCollection* Create()
		{
			DocResource_UnitCollection* c = (DocResource_UnitCollection*)ResourceBuilder.NewCollection(sizeof(DocResource_UnitCollection), "#resUnits", 3);
			foreach (string[] row in Module1.GetGameResources("units"))
			{
				// Any nonzero column 1, decimal or hex, marks an air unit; a missing column reads
				// as ground.
				bool air = ResourceBuilder.Int(row, 1) != 0;
				string fraction = ResourceBuilder.Str(row, 2);
				// The caption is "#" + name + "_name", so "wolf" gets "#wolf_name"; air units get
				// layer 4, ground units 3, while the collection itself has layer 3.
				DocResource_Unit* u = (DocResource_Unit*)ResourceBuilder.Add(&c->Base, sizeof(DocResource_Unit), row[0], "#" + row[0] + "_name",
					fraction.Length != 0 ? fraction : null, fraction, 0, air ? 4 : 3);
				// isAir and the list pushed below follow the same flag, so each unit's id lands in
				// exactly one of birdIdx and factionIdx.
				u->isAir = (byte)(air ? 1 : 0);
				// Add only zeroed the UnitInfo2 part; it is constructed here before its layer and
				// fraction are set.
				Module1.ConstructUnitInfo2(&u->info);
				Module1.SetUnitLayer(&u->info, air);
				Module1.AssignString(&u->info.fraction, fraction);
				(air ? &c->birdIdx : &c->factionIdx)->Push(u->res.id);
			}
			return c;
		}

		/// <summary>The unit type of that name, or null.</summary>
		public DocResource_Unit* findResource(std.NativeString* type)
		{
			// Linear search in vec order; the first unit whose Name equals type is returned, so a
			// later unit with the same name is never found.
			for (int i = 0; i < vec.Count(4); i++)
				if (Module1.AreStringsEqual(&View(i)->Name, type))
					return View(i);
			return null;
		}
	}

	public unsafe partial struct DocResource_DeployCollection
	{
		public static DocResource_DeployCollection* Create()
		{
			// Deploy resources use layer 5, no folders, and their name as caption.
			DocResourceCollection* c = ResourceBuilder.NewCollection(sizeof(DocResource_DeployCollection), "#resDeploy", 5);
			foreach (string[] row in Module1.GetGameResources("deploy"))
				ResourceBuilder.Add(c, sizeof(DocResource_Deploy), row[0], row[0], null, null, 0, 5);
			return (DocResource_DeployCollection*)c;
		}
	}

	public unsafe partial struct DocResource_UAZoneCollection
	{
		public static DocResource_UAZoneCollection* Create()
		{
			// Zones use layer 6, no folders, and their name as caption.
			DocResourceCollection* c = ResourceBuilder.NewCollection(sizeof(DocResource_UAZoneCollection), "#resUserAreas", 6);
			foreach (string[] row in Module1.GetGameResources("uazones"))
				ResourceBuilder.Add(c, sizeof(DocResource_UAZone), row[0], row[0], null, null, 0, 6);
			return (DocResource_UAZoneCollection*)c;
		}
	}

	public unsafe partial struct DocResource_SoundCollection
	{
		// the sound names are also kept as a name list (primary)
		public static DocResource_SoundCollection* Create()
		{
			// Sounds use the plain DocResource size and layer 0.
			DocResource_SoundCollection* c = (DocResource_SoundCollection*)ResourceBuilder.NewCollection(sizeof(DocResource_SoundCollection), "#resSounds", 0);
			foreach (string[] row in Module1.GetGameResources("sounds"))
			{
				DocResource* r = ResourceBuilder.Add(&c->Base, sizeof(DocResource), row[0], row[0], null, null, 0, 0);
				// Each sound's Name is pushed right after it is added, so index i of primary and
				// of vec refer to the same sound.
				Module1.StringVector_push_back(&c->primary, &r->Name);
			}
			return c;
		}
	}
}

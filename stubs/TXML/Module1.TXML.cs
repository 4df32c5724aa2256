// Stands in for the game's TXML library functions called from Module1: document constructor
// (ConstructDocument), destructor (DestroyDocument), node destructor (DestroyNode), file load (LoadXmlDocument) and GetRoot.
using TXML;

internal sealed partial class Module1
{
	/// <summary>Builds an empty document (a root node called "root") in raw memory of 32 bytes.</summary>
	internal static unsafe Document* ConstructDocument(Document* doc)
	{
		byte* p = (byte*)doc;
		for (int k = 0; k < sizeof(Document); k++) p[k] = 0;
		doc->root = Node.Create("root");
		return doc;
	}

	/// <summary>Document destructor: frees the node tree; the 32 bytes themselves stay.</summary>
	internal static unsafe void DestroyDocument(Document* doc)
	{
		Node.Free(doc->root);
		doc->root = null;
	}

	/// <summary>Node destructor (in place; the memory stays).</summary>
	internal static unsafe void DestroyNode(Node* node)
	{
		Node.Destroy(node);
	}

	/// <summary>
	/// Loads the XML file named by path into doc. mode and mustExist come from the callers
	/// (2, false: a missing file leaves the document empty); with mustExist a missing file throws.
	/// </summary>
	internal static unsafe bool LoadXmlDocument(Document* doc, std.NativeString* path, int mode, bool mustExist)
	{
		string file = new string(GetCString(path));
		bool ok = Document.Load(doc, file);
		if (!ok && mustExist)
			throw new System.IO.FileNotFoundException("XML file not loaded", file);
		return ok;
	}

	internal static unsafe Node* GetRoot(Document* doc)
	{
		return doc->root;
	}
}

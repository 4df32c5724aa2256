// Stands in for the game's TXML library functions called from Module1: document constructor
// (fjn/Document_ctor), destructor (fjc/delete_piece), node destructor (fiz), file load (fjm) and GetRoot.
using TXML;

internal sealed partial class Module1
{
	/// <summary>Builds an empty document (a root node called "root") in raw memory of 32 bytes.</summary>
	internal static unsafe Document* Document_ctor(Document* doc)
	{
		byte* p = (byte*)doc;
		for (int k = 0; k < 32; k++) p[k] = 0;
		doc->root = Node.Create("root");
		return doc;
	}

	internal static unsafe Document* fjn(Document* doc)
	{
		return Document_ctor(doc);
	}

	/// <summary>Document destructor: frees the node tree; the 32 bytes themselves stay.</summary>
	internal static unsafe void delete_piece(Document* doc)
	{
		Node.Free(doc->root);
		doc->root = null;
	}

	internal static unsafe void fjc(Document* doc)
	{
		delete_piece(doc);
	}

	/// <summary>Node destructor (in place; the memory stays).</summary>
	internal static unsafe void fiz(Node* node)
	{
		Node.Destroy(node);
	}

	/// <summary>
	/// Loads the XML file named by path into doc. mode and mustExist come from the callers
	/// (2, false: a missing file leaves the document empty); with mustExist a missing file throws.
	/// </summary>
	internal static unsafe bool fjm(Document* doc, std.NativeString* path, int mode, bool mustExist)
	{
		string file = new string(fhl(path));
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

// Stands in for the game's TXML library (native XML documents): a Document owns a tree of Node
// records (name, child nodes, attribute values IValue, text) in arena memory; reading and writing
// files is handed on to System.Xml.
using System;
using System.Runtime.InteropServices;
using System.Xml;
using TriggerSystem;

namespace TXML
{
	/// <summary>Common head of nodes and values (32 bytes): kind 0, name 4.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public unsafe struct TXMLItem
	{
		[FieldOffset(0)] public int kind;
		[FieldOffset(4)] public std.NativeString name;
	}

	/// <summary>An attribute (60 bytes): head 0 (name 4), value 32.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 60)]
	public unsafe struct IValue
	{
		[FieldOffset(0)] public TXMLItem item;
		[FieldOffset(32)] public std.NativeString value;
	}

	/// <summary>An element (92 bytes): head 0 (name 4), child Node* vector 32 (first 36, last 40), IValue* vector 48, text 64.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 92)]
	public unsafe struct Node
	{
		[FieldOffset(0)] public TXMLItem item;
		[FieldOffset(32)] public int childrenVec;
		[FieldOffset(48)] public int valuesVec;
		[FieldOffset(64)] public std.NativeString text;

		public static Node* Create(string name)
		{
			Node* n = (Node*)NativeVector.Alloc(sizeof(Node));
			n->item.kind = 1;
			Module1.ConstructString(&n->item.name);
			Module1.ConstructString(&n->text);
			Module1.AssignString(&n->item.name, name);
			return n;
		}

		/// <summary>Frees the node with its children and values.</summary>
		public static void Free(Node* n)
		{
			if (n == null) return;
			Destroy(n);
			Module1.delete(n);
		}

		/// <summary>Destructor: frees children and values and the strings; the node's own memory stays (a zeroed node is empty).</summary>
		public static void Destroy(Node* n)
		{
			for (int i = 0; i < ChildCount(n); i++) Free(ChildAt(n, i));
			NativeVector.Free(&n->childrenVec);
			for (int i = 0; i < NativeVector.Count(&n->valuesVec, 4); i++)
			{
				IValue* v = (IValue*)NativeVector.PtrAt(&n->valuesVec, i);
				Module1.DestroyString(&v->item.name);
				Module1.DestroyString(&v->value);
				Module1.delete(v);
			}
			NativeVector.Free(&n->valuesVec);
			Module1.DestroyString(&n->item.name);
			Module1.DestroyString(&n->text);
		}

		public static string Name(Node* n) { return new string(Module1.GetCString(&n->item.name)); }
		public static int ChildCount(Node* n) { return NativeVector.Count(&n->childrenVec, 4); }
		public static Node* ChildAt(Node* n, int i) { return (Node*)NativeVector.PtrAt(&n->childrenVec, i); }

		/// <summary>The first child called name, or null.</summary>
		public static Node* Child(Node* n, string name)
		{
			for (int i = 0; i < ChildCount(n); i++)
				if (Name(ChildAt(n, i)) == name) return ChildAt(n, i);
			return null;
		}

		public static Node* AddChild(Node* n, string name)
		{
			Node* c = Create(name);
			NativeVector.AddPtr(&n->childrenVec, c);
			return c;
		}

		/// <summary>The child called name, created when missing.</summary>
		public static Node* GetOrAddChild(Node* n, string name)
		{
			Node* c = Child(n, name);
			return c != null ? c : AddChild(n, name);
		}

		public static void RemoveChild(Node* n, Node* child)
		{
			int i = NativeVector.IndexOfPtr(&n->childrenVec, child);
			if (i < 0) return;
			NativeVector.RemoveAt(&n->childrenVec, 4, i);
			Free(child);
		}

		public static void RemoveChildren(Node* n)
		{
			for (int i = 0; i < ChildCount(n); i++) Free(ChildAt(n, i));
			NativeVector.Free(&n->childrenVec);
		}

		static IValue* FindValue(Node* n, string name)
		{
			for (int i = 0; i < NativeVector.Count(&n->valuesVec, 4); i++)
			{
				IValue* v = (IValue*)NativeVector.PtrAt(&n->valuesVec, i);
				if (new string(Module1.GetCString(&v->item.name)) == name) return v;
			}
			return null;
		}

		/// <summary>The attribute's text, or null when the node has none of that name.</summary>
		public static string GetAttr(Node* n, string name)
		{
			IValue* v = FindValue(n, name);
			return v == null ? null : new string(Module1.GetCString(&v->value));
		}

		public static void SetAttr(Node* n, string name, string value)
		{
			IValue* v = FindValue(n, name);
			if (v == null)
			{
				v = (IValue*)NativeVector.Alloc(sizeof(IValue));
				v->item.kind = 2;
				Module1.ConstructString(&v->item.name);
				Module1.ConstructString(&v->value);
				Module1.AssignString(&v->item.name, name);
				NativeVector.AddPtr(&n->valuesVec, v);
			}
			Module1.AssignString(&v->value, value ?? "");
		}

		public static int AttrCount(Node* n) { return NativeVector.Count(&n->valuesVec, 4); }
		public static IValue* AttrAt(Node* n, int i) { return (IValue*)NativeVector.PtrAt(&n->valuesVec, i); }

		public static string GetText(Node* n) { return new string(Module1.GetCString(&n->text)); }
		public static void SetText(Node* n, string text) { Module1.AssignString(&n->text, text ?? ""); }

		internal static Node* FromXml(XmlElement e)
		{
			Node* n = Create(e.Name);
			foreach (XmlAttribute a in e.Attributes) SetAttr(n, a.Name, a.Value);
			foreach (XmlNode c in e.ChildNodes)
			{
				if (c is XmlElement ce) NativeVector.AddPtr(&n->childrenVec, FromXml(ce));
				else if (c is XmlText || c is XmlCDataSection) SetText(n, GetText(n) + c.Value);
			}
			return n;
		}

		internal static XmlElement ToXml(Node* n, XmlDocument doc)
		{
			XmlElement e = doc.CreateElement(Name(n));
			for (int i = 0; i < AttrCount(n); i++)
			{
				IValue* v = AttrAt(n, i);
				e.SetAttribute(new string(Module1.GetCString(&v->item.name)), new string(Module1.GetCString(&v->value)));
			}
			string text = GetText(n);
			if (text.Length > 0) e.AppendChild(doc.CreateTextNode(text));
			for (int i = 0; i < ChildCount(n); i++) e.AppendChild(ToXml(ChildAt(n, i), doc));
			return e;
		}
	}

	/// <summary>A document (32 bytes): root Node* at 4.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public unsafe struct Document
	{
		[FieldOffset(0)] public int reserved;
		[FieldOffset(4)] public int rootSlot;

		public Node* root { get { return (Node*)(uint)rootSlot; } set { rootSlot = (int)value; } }

		/// <summary>Reads an XML file; the old content goes. False (content kept) when the file is missing or not XML.</summary>
		public static bool Load(Document* doc, string path)
		{
			XmlDocument x = new XmlDocument();
			try { x.Load(path); }
			catch (Exception e) when (e is System.IO.IOException || e is XmlException || e is UnauthorizedAccessException) { return false; }
			if (x.DocumentElement == null) return false;
			Node.Free(doc->root);
			doc->root = Node.FromXml(x.DocumentElement);
			return true;
		}

		/// <summary>Writes the tree to an XML file (UTF-8, indented).</summary>
		public static void Save(Document* doc, string path)
		{
			XmlDocument x = new XmlDocument();
			x.AppendChild(x.CreateXmlDeclaration("1.0", "utf-8", null));
			x.AppendChild(Node.ToXml(doc->root, x));
			x.Save(path);
		}
	}
}

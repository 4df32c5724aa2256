// Stands in for the game's GameDialogs library: the in-game dialogs of a map (DialogsList of Dialog,
// each with its speaker slots and message lines), 32-bit layouts in arena memory.
using System;
using System.Runtime.InteropServices;
using TriggerSystem;

namespace GameDialogs
{
	/// <summary>A speaker slot (56 bytes): slot name 0, unit (portrait) name 28.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 56)]
	public unsafe struct DialogSlot
	{
		[FieldOffset(0)] public std.NativeString name;
		[FieldOffset(28)] public std.NativeString unitName;
	}

	/// <summary>A message line (32 bytes): index of the speaking slot 0, text key 4.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public unsafe struct DialogMessage
	{
		[FieldOffset(0)] public int slot;
		[FieldOffset(4)] public std.NativeString text;
	}

	/// <summary>A dialog (60 bytes): nameID 0, slots vector 28 (first 32), messages vector 44 (first 48).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 60)]
	public unsafe struct Dialog
	{
		[FieldOffset(0)] public std.NativeString nameID;
		[FieldOffset(28)] public int slotsVec;
		[FieldOffset(44)] public int messagesVec;

		public int SlotCount { get { fixed (Dialog* self = &this) return NativeVector.Count((byte*)self + 28, sizeof(DialogSlot)); } }
		public DialogSlot* Slot(int i) { fixed (Dialog* self = &this) return (DialogSlot*)NativeVector.At((byte*)self + 28, sizeof(DialogSlot), i); }
		public int MessageCount { get { fixed (Dialog* self = &this) return NativeVector.Count((byte*)self + 44, sizeof(DialogMessage)); } }
		public DialogMessage* Message(int i) { fixed (Dialog* self = &this) return (DialogMessage*)NativeVector.At((byte*)self + 44, sizeof(DialogMessage), i); }

		/// <summary>Appends an empty slot (both names empty).</summary>
		public DialogSlot* AddSlot()
		{
			fixed (Dialog* self = &this)
			{
				DialogSlot* s = (DialogSlot*)NativeVector.Append((byte*)self + 28, sizeof(DialogSlot));
				Module1.ConstructString(&s->name);
				Module1.ConstructString(&s->unitName);
				return s;
			}
		}

		public void RemoveSlot(int i)
		{
			fixed (Dialog* self = &this)
			{
				DialogSlot* s = Slot(i);
				if (s == null) return;
				Module1.DestroyString(&s->name);
				Module1.DestroyString(&s->unitName);
				NativeVector.RemoveAt((byte*)self + 28, sizeof(DialogSlot), i);
			}
		}

		/// <summary>Appends an empty message spoken by slot 0.</summary>
		public DialogMessage* AddMessage()
		{
			return InsertMessage(MessageCount);
		}

		public DialogMessage* InsertMessage(int pos)
		{
			fixed (Dialog* self = &this)
			{
				DialogMessage* m = (DialogMessage*)NativeVector.InsertAt((byte*)self + 44, sizeof(DialogMessage), pos);
				Module1.ConstructString(&m->text);
				return m;
			}
		}

		public void RemoveMessage(int i)
		{
			fixed (Dialog* self = &this)
			{
				DialogMessage* m = Message(i);
				if (m == null) return;
				Module1.DestroyString(&m->text);
				NativeVector.RemoveAt((byte*)self + 44, sizeof(DialogMessage), i);
			}
		}

		public void SwapMessages(int i, int j)
		{
			fixed (Dialog* self = &this) NativeVector.Swap((byte*)self + 44, sizeof(DialogMessage), i, j);
		}

		/// <summary>Builds an empty dialog in raw memory of 60 bytes.</summary>
		public static Dialog* Construct(Dialog* d)
		{
			byte* p = (byte*)d;
			for (int k = 0; k < sizeof(Dialog); k++) p[k] = 0;
			Module1.ConstructString(&d->nameID);
			return d;
		}

		/// <summary>Builds a copy of src in raw memory of 60 bytes.</summary>
		public static Dialog* CopyConstruct(Dialog* d, Dialog* src)
		{
			Construct(d);
			Module1.AssignString(&d->nameID, &src->nameID);
			for (int i = 0; i < src->SlotCount; i++)
			{
				DialogSlot* s = d->AddSlot();
				Module1.AssignString(&s->name, &src->Slot(i)->name);
				Module1.AssignString(&s->unitName, &src->Slot(i)->unitName);
			}
			for (int i = 0; i < src->MessageCount; i++)
			{
				DialogMessage* m = d->AddMessage();
				m->slot = src->Message(i)->slot;
				Module1.AssignString(&m->text, &src->Message(i)->text);
			}
			return d;
		}
	}

	/// <summary>The dialogs of a map (16 bytes): a vector of 60-byte Dialog records (first 4, last 8, end 12).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct DialogsList
	{
		[FieldOffset(0)] public int reserved;
		[FieldOffset(4)] public int firstSlot;
		[FieldOffset(8)] public int lastSlot;
		[FieldOffset(12)] public int endSlot;

		public int count { get { return firstSlot == 0 ? 0 : (lastSlot - firstSlot) / sizeof(Dialog); } }

		public Dialog* dialogs { get { return (Dialog*)(uint)firstSlot; } }

		/// <summary>The dialog named name, or null.</summary>
		public static Dialog* IndexOf(DialogsList* list, std.NativeString* name)
		{
			for (int i = 0; i < list->count; i++)
				if (Module1.AreStringsEqual(&list->dialogs[i].nameID, name)) return list->dialogs + i;
			return null;
		}

		/// <summary>Appends an empty dialog called name.</summary>
		public Dialog* Add(std.NativeString* name)
		{
			Dialog* d = Insert(count, null);
			Module1.AssignString(&d->nameID, name);
			return d;
		}

		/// <summary>Inserts at pos a copy of copyFrom (an empty dialog when null).</summary>
		public Dialog* Insert(int pos, Dialog* copyFrom)
		{
			fixed (DialogsList* self = &this)
			{
				if (copyFrom != null)
				{
					// copyFrom may live in this list and move when it grows: copy it aside first.
					Dialog* tmp = (Dialog*)Module1.@new((uint)sizeof(Dialog));
					Dialog.CopyConstruct(tmp, copyFrom);
					Dialog* d = (Dialog*)NativeVector.InsertAt(self, sizeof(Dialog), pos);
					Buffer.MemoryCopy(tmp, d, sizeof(Dialog), sizeof(Dialog));
					Module1.@delete(tmp);
					return d;
				}
				return Dialog.Construct((Dialog*)NativeVector.InsertAt(self, sizeof(Dialog), pos));
			}
		}

		public void RemoveAt(int i)
		{
			fixed (DialogsList* self = &this)
			{
				if (i < 0 || i >= count) return;
				Module1.DestroyDialog(dialogs + i);
				NativeVector.RemoveAt(self, sizeof(Dialog), i);
			}
		}

		/// <summary>Destroys all dialogs and frees their storage.</summary>
		public void Clear()
		{
			fixed (DialogsList* self = &this)
			{
				for (int i = 0; i < count; i++) Module1.DestroyDialog(dialogs + i);
				NativeVector.Free(self);
			}
		}

		/// <summary>Replaces the content with a deep copy of src.</summary>
		public void Copy(DialogsList* src)
		{
			fixed (DialogsList* self = &this)
			{
				if (src == self || src == null) return;
				Clear();
				for (int i = 0; i < src->count; i++) Insert(count, src->dialogs + i);
			}
		}

		public static DialogsList* Create()
		{
			return (DialogsList*)NativeVector.Alloc(sizeof(DialogsList));
		}
	}
}

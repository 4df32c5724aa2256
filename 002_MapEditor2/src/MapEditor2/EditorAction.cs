using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MapEditor2
{
	public unsafe delegate void ActionFn(EditorAction* action);
	public unsafe delegate string ActionNameFn(EditorAction* action);
	public unsafe delegate bool ActionTestFn(EditorAction* action);

	/// <summary>
	/// The "virtual functions" of one native action type. Every action starts with a 4-byte slot
	/// holding the index of its table in EditorAction.Kinds; all virtual calls go through it.
	/// </summary>
	public sealed class ActionKind
	{
		public ActionFn Execute, Undo, Destroy;
		public ActionNameFn GetName;
		public ActionTestFn IsEmpty;
	}

	/// <summary>Base of every undoable editor action (native, from the arena): the kind slot at 0.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 4)]
	public unsafe struct EditorAction
	{
		static readonly List<ActionKind> Kinds = new List<ActionKind>();

		[FieldOffset(0)] public int vtbl;

		/// <summary>Adds an action type's table; the result goes into the slot at 0 of each instance.</summary>
		public static int Register(ActionKind kind)
		{
			lock (Kinds)
			{
				Kinds.Add(kind);
				return Kinds.Count - 1;
			}
		}

		ActionKind Kind { get { return Kinds[vtbl]; } }

		public void Execute() { fixed (EditorAction* p = &this) Kind.Execute(p); }
		public void Undo() { fixed (EditorAction* p = &this) Kind.Undo(p); }
		public string GetName() { fixed (EditorAction* p = &this) return Kind.GetName(p); }
		/// <summary>True when the action recorded no change (then it is deleted, not kept for undo).</summary>
		public bool IsEmpty() { fixed (EditorAction* p = &this) return Kind.IsEmpty != null && Kind.IsEmpty(p); }

		/// <summary>Memory for an action of the given size from the arena, zeroed, with its kind set.</summary>
		public static EditorAction* New(int size, int kind)
		{
			EditorAction* a = (EditorAction*)Module1.@new((uint)size);
			RawVector.Zero(a, size);
			a->vtbl = kind;
			return a;
		}

		/// <summary>Releases what the action owns, then the action itself.</summary>
		public static void Delete(EditorAction* action)
		{
			if (action == null)
				return;
			ActionFn destroy = action->Kind.Destroy;
			if (destroy != null)
				destroy(action);
			Module1.delete((void*)action);
		}
	}

	/// <summary>
	/// The native undo stack (36 bytes): action vector 4, position 20, maxSize 24, save index 28,
	/// clean index 32. Position is the index of the last applied action (-1: none).
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 36)]
	public unsafe partial struct UndoStack
	{
		[FieldOffset(4)] public RawVector actions;
		[FieldOffset(20)] public int position;
		[FieldOffset(24)] public int maxSize;
		[FieldOffset(28)] public int saveIndex;
		[FieldOffset(32)] public int cleanIndex;
	}

	/// <summary>One change record of an action (32 bytes): kind 0, value 4.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 32)]
	public unsafe struct ChangeItem
	{
		[FieldOffset(0)] public int kind;
		[FieldOffset(4)] public std.NativeString value;
	}

	/// <summary>One history entry (36 bytes): uid 0, time 4, kind 12, changes 20.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 36)]
	public unsafe struct HistoryEntry
	{
		[FieldOffset(0)] public int uid;
		[FieldOffset(4)] public long time;
		[FieldOffset(12)] public int kind;
		[FieldOffset(20)] public RawVector changes;
	}

	/// <summary>A vector of 12-byte action records (hex x, hex y, value).</summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public unsafe struct ActionRecordVector
	{
		[FieldOffset(0)] public RawVector v;
	}
}

namespace MapEditor2
{
	public unsafe partial struct UndoStack
	{
		public int Count { get { return actions.Count(4); } }
		public EditorAction* At(int i) { return (EditorAction*)actions.At(i); }

		/// <summary>
		/// Records an action after the current position: the undone actions after it are dropped,
		/// then the stack is cut to maxSize.
		/// </summary>
		public void Add(EditorAction* action)
		{
			while (Count - 1 > position)
			{
				EditorAction.Delete(At(Count - 1));
				actions.Last -= 4;
			}
			// a saved or rebuilt state that was undone can not be reached any more
			if (saveIndex > position)
				saveIndex = -3;
			if (cleanIndex > position)
				cleanIndex = -3;
			actions.Push((int)action);
			position++;
			fixed (UndoStack* self = &this)
				Module1.TrimUndoStack(self);
		}

		public bool Undo()
		{
			if (position < 0)
				return false;
			At(position)->Undo();
			position--;
			Moved();
			return true;
		}

		public bool Redo()
		{
			if (position >= Count - 1)
				return false;
			position++;
			At(position)->Execute();
			Moved();
			return true;
		}

		// back at the saved state the map is unmodified, back at the rebuilt one it needs no rebuild
		void Moved()
		{
			MapDocument* doc = Module1.GetMapDocument();
			Module1.SetModified(doc, position != saveIndex);
			if (position == cleanIndex)
				Module1.SetNeedRebuild(doc, false);
		}
	}
}

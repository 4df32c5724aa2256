// Stands in for the MSVC std::vector code the game's TriggerSystem/GameDialogs/FormUtils libraries were
// built with: a 16-byte vector (first/last/end at 4/8/12) of fixed-size records in arena memory.
using System;

namespace TriggerSystem
{
	internal static unsafe class NativeVector
	{
		public static int Count(void* vec, int size)
		{
			int first = *(int*)((byte*)vec + 4);
			return first == 0 ? 0 : (*(int*)((byte*)vec + 8) - first) / size;
		}

		public static byte* At(void* vec, int size, int i)
		{
			if (i < 0 || i >= Count(vec, size)) return null;
			return (byte*)(uint)*(int*)((byte*)vec + 4) + i * size;
		}

		/// <summary>Opens a zeroed record at pos (elements after it move up) and returns it; the caller constructs it.</summary>
		public static byte* InsertAt(void* vec, int size, int pos)
		{
			int n = Count(vec, size);
			if (pos < 0 || pos > n) pos = n;
			byte* first = (byte*)(uint)*(int*)((byte*)vec + 4);
			int cap = first == null ? 0 : (*(int*)((byte*)vec + 12) - (int)first) / size;
			if (n == cap)
			{
				int ncap = cap < 4 ? 4 : cap * 2;
				byte* nb = (byte*)Module1.@new((uint)(ncap * size));
				if (n > 0) Buffer.MemoryCopy(first, nb, ncap * size, n * size);
				if (first != null) Module1.delete(first);
				first = nb;
				*(int*)((byte*)vec + 4) = (int)first;
				*(int*)((byte*)vec + 12) = (int)first + ncap * size;
			}
			byte* at = first + pos * size;
			if (pos < n) Module1.memmove_s(at + size, (uint)((n - pos) * size), at, (uint)((n - pos) * size));
			for (int k = 0; k < size; k++) at[k] = 0;
			*(int*)((byte*)vec + 8) = (int)first + (n + 1) * size;
			return at;
		}

		public static byte* Append(void* vec, int size)
		{
			return InsertAt(vec, size, Count(vec, size));
		}

		/// <summary>Closes the gap of record i; the caller has destroyed it already.</summary>
		public static void RemoveAt(void* vec, int size, int i)
		{
			int n = Count(vec, size);
			if (i < 0 || i >= n) return;
			byte* at = At(vec, size, i);
			if (i < n - 1) Buffer.MemoryCopy(at + size, at, (n - i - 1) * size, (n - i - 1) * size);
			*(int*)((byte*)vec + 8) -= size;
		}

		public static void Swap(void* vec, int size, int i, int j)
		{
			byte* a = At(vec, size, i), b = At(vec, size, j);
			if (a == null || b == null || a == b) return;
			for (int k = 0; k < size; k++) { byte t = a[k]; a[k] = b[k]; b[k] = t; }
		}

		/// <summary>Frees the buffer (records must be destroyed before) and leaves an empty vector.</summary>
		public static void Free(void* vec)
		{
			void* first = (void*)(uint)*(int*)((byte*)vec + 4);
			if (first != null) Module1.delete(first);
			*(int*)((byte*)vec + 4) = 0;
			*(int*)((byte*)vec + 8) = 0;
			*(int*)((byte*)vec + 12) = 0;
		}

		// 4-byte pointer slots
		public static void* PtrAt(void* vec, int i)
		{
			byte* p = At(vec, 4, i);
			return p == null ? null : (void*)(uint)*(int*)p;
		}

		public static int IndexOfPtr(void* vec, void* item)
		{
			int n = Count(vec, 4);
			for (int i = 0; i < n; i++)
				if (PtrAt(vec, i) == item) return i;
			return -1;
		}

		public static void InsertPtr(void* vec, int pos, void* item)
		{
			*(int*)InsertAt(vec, 4, pos) = (int)item;
		}

		public static void AddPtr(void* vec, void* item)
		{
			*(int*)Append(vec, 4) = (int)item;
		}

		/// <summary>Zeroed arena block of size bytes.</summary>
		public static byte* Alloc(int size)
		{
			byte* p = (byte*)Module1.@new((uint)size);
			for (int k = 0; k < size; k++) p[k] = 0;
			return p;
		}
	}
}

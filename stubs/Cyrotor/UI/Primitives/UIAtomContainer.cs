// Stand-in for the maker's UI atom container: holds the data of allocated atoms.
using System.Collections.Generic;

namespace Cyrotor.UI
{
	public static class UIAtomContainer<T> where T : struct
	{
		private static readonly List<T[]> Atoms = new List<T[]>();

		private static readonly Stack<int> FreeIndices = new Stack<int>();

		public static UIAtomId Allocate(int count = 1)
		{
			int index;
			if (FreeIndices.Count > 0)
			{
				index = FreeIndices.Pop();
				Atoms[index] = new T[count];
			}
			else
			{
				index = Atoms.Count;
				Atoms.Add(new T[count]);
			}

			return new UIAtomId(index);
		}

		public static UIAtomId Allocate(ref T data)
		{
			UIAtomId atomId = UIAtomContainer<T>.Allocate(1);
			UIAtomContainer<T>.SetData(ref atomId, ref data);
			return atomId;
		}

		public static void Deallocate(ref UIAtomId atomId)
		{
			if (atomId.Index >= 0 && atomId.Index < Atoms.Count && Atoms[atomId.Index] != null)
			{
				Atoms[atomId.Index] = null;
				FreeIndices.Push(atomId.Index);
			}

			atomId = UIAtomId.Invalid;
		}

		public static void SetData(ref UIAtomId atomId, ref T data)
		{
			UIAtomContainer<T>.SetData(ref atomId, 0, ref data);
		}

		public static void SetData(ref UIAtomId atomId, int offset, ref T data)
		{
			T[] atoms = UIAtomContainer<T>.Get(atomId);
			if (atoms != null && offset >= 0 && offset < atoms.Length)
			{
				atoms[offset] = data;
			}
		}

		public static T GetData(ref UIAtomId atomId, int offset = 0)
		{
			T[] atoms = UIAtomContainer<T>.Get(atomId);
			return atoms != null && offset >= 0 && offset < atoms.Length ? atoms[offset] : default(T);
		}

		private static T[] Get(UIAtomId atomId)
		{
			return atomId.Index >= 0 && atomId.Index < Atoms.Count ? Atoms[atomId.Index] : null;
		}
	}
}

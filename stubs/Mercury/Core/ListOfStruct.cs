// Stand-in for the game's growable list of structs whose items are reached by reference through Data.
namespace Cyrotor.Mercury
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public partial class ListOfStruct<T> : IEnumerable<T>
	{
		public T[] Data;

		public int Length;

		public ListOfStruct()
		{
			this.Data = Array.Empty<T>();
		}

		public ListOfStruct(int capacity)
		{
			this.Data = new T[capacity];
		}

		public int Count
		{
			get
			{
				return this.Length;
			}
		}

		public ref T this[int index]
		{
			get
			{
				return ref this.Data[index];
			}
		}

		public void Add(T item)
		{
			this.Reserve(this.Length + 1);
			this.Data[this.Length++] = item;
		}

		public void Clear()
		{
			Array.Clear(this.Data, 0, this.Length);
			this.Length = 0;
		}

		public void Reserve(int capacity)
		{
			if (this.Data.Length < capacity)
			{
				Array.Resize(ref this.Data, Math.Max(capacity, Math.Max(4, this.Data.Length * 2)));
			}
		}

		public void RemoveAt(int index)
		{
			if (index < this.Length - 1)
			{
				Array.Copy(this.Data, index + 1, this.Data, index, this.Length - index - 1);
			}

			this.Length--;
			this.Data[this.Length] = default(T);
		}

		public IEnumerator<T> GetEnumerator()
		{
			for (int index = 0; index < this.Length; index++)
			{
				yield return this.Data[index];
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}

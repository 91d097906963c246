// Stand-in for the maker's growable struct list with direct access to its data.
using System;

namespace Cyrotor.UI
{
	public struct PerformanceList<T>
	{
		public T[] Data;

		public PerformanceList(int capacity)
		{
			this.Data = new T[capacity > 0 ? capacity : 0];
			this.Count = 0;
		}

		public int Count;

		public int Length
		{
			get
			{
				return this.Count;
			}
		}

		public T this[int index]
		{
			get
			{
				return this.Data[index];
			}

			set
			{
				this.Data[index] = value;
			}
		}

		public void Add(T item)
		{
			if (this.Data == null)
			{
				this.Data = new T[4];
			}
			else if (this.Count == this.Data.Length)
			{
				Array.Resize(ref this.Data, this.Data.Length * 2);
			}

			this.Data[this.Count++] = item;
		}

		public void Reserve(int capacity)
		{
			if (this.Data == null)
			{
				this.Data = new T[capacity];
			}
			else if (this.Data.Length < capacity)
			{
				Array.Resize(ref this.Data, capacity);
			}
		}

		public void Resize(int count)
		{
			this.Reserve(count);
			if (count < this.Count)
			{
				Array.Clear(this.Data, count, this.Count - count);
			}

			this.Count = count;
		}

		public void Insert(int index, T item)
		{
			if (index < 0 || index > this.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(index));
			}

			this.Add(item);
			Array.Copy(this.Data, index, this.Data, index + 1, this.Count - index - 1);
			this.Data[index] = item;
		}

		public void RemoveRange(int index, int count)
		{
			if (index < 0 || count < 0 || index + count > this.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(index));
			}

			Array.Copy(this.Data, index + count, this.Data, index, this.Count - index - count);
			Array.Clear(this.Data, this.Count - count, count);
			this.Count -= count;
		}

		public void ClearArray()
		{
			if (this.Data != null)
			{
				Array.Clear(this.Data, 0, this.Data.Length);
			}

			this.Count = 0;
		}

		public void RemoveAt(int index)
		{
			if (index < 0 || index >= this.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(index));
			}

			Array.Copy(this.Data, index + 1, this.Data, index, this.Count - index - 1);
			this.Count--;
			this.Data[this.Count] = default(T);
		}

		public bool Remove(T item)
		{
			int index = this.IndexOf(item);
			if (index < 0)
			{
				return false;
			}

			this.RemoveAt(index);
			return true;
		}

		public int IndexOf(T item)
		{
			return this.Data == null ? -1 : Array.IndexOf(this.Data, item, 0, this.Count);
		}

		public bool Contains(T item)
		{
			return this.IndexOf(item) >= 0;
		}

		public void Clear()
		{
			if (this.Data != null)
			{
				Array.Clear(this.Data, 0, this.Count);
			}

			this.Count = 0;
		}

		public T[] ToArray()
		{
			T[] result = new T[this.Count];
			if (this.Count > 0)
			{
				Array.Copy(this.Data, result, this.Count);
			}

			return result;
		}
	}
}

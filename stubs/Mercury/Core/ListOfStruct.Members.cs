// Stand-in for the game's ListOfStruct: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury
{
	public partial class ListOfStruct<T>
	{
		public delegate int CompareDelegate(ref T left, ref T right);

		public void Add(ref T item)
		{
			this.Reserve(this.Length + 1);
			this.Data[this.Length++] = item;
		}

		public void CopyTo(ListOfStruct<T> destination)
		{
			destination.Clear();
			destination.Reserve(this.Length);
			Array.Copy(this.Data, destination.Data, this.Length);
			destination.Length = this.Length;
		}

		public void CopyTo(ref T[] destination)
		{
			if (destination == null || destination.Length != this.Length)
			{
				destination = new T[this.Length];
			}
			Array.Copy(this.Data, destination, this.Length);
		}

		public void Insert(int index, ref T item)
		{
			this.Reserve(this.Length + 1);
			if (index < this.Length)
			{
				Array.Copy(this.Data, index, this.Data, index + 1, this.Length - index);
			}

			this.Data[index] = item;
			this.Length++;
		}

		public void Resize(int length)
		{
			this.Reserve(length);
			if (length < this.Length)
			{
				Array.Clear(this.Data, length, this.Length - length);
			}

			this.Length = length;
		}

		public void Sort(CompareDelegate compare)
		{
			for (int index = 1; index < this.Length; index++)
			{
				T item = this.Data[index];
				int position = index - 1;
				while (position >= 0 && compare(ref this.Data[position], ref item) > 0)
				{
					this.Data[position + 1] = this.Data[position];
					position--;
				}

				this.Data[position + 1] = item;
			}
		}
	}
}

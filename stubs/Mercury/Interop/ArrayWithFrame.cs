// Stand-in for the game's array of snapshot items with the frame it was filled at.
namespace Cyrotor.Mercury.Interop
{
	using System;

	public partial class ArrayWithFrame<T>
	{
		public T[] Data;

		public int Frame;

		public int Length;

		public ArrayWithFrame()
		{
			this.Data = Array.Empty<T>();
		}

		public ArrayWithFrame(T[] data, int frame)
		{
			this.Data = data ?? Array.Empty<T>();
			this.Length = this.Data.Length;
			this.Frame = frame;
		}

		public static implicit operator T[](ArrayWithFrame<T> array)
		{
			return array?.Data;
		}

		public ref T this[int index]
		{
			get
			{
				return ref this.Data[index];
			}
		}
	}
}

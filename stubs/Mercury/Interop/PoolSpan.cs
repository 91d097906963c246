// Stand-in for the game's interop view over the used part of a pooled array.
namespace Cyrotor.Mercury.Interop
{
	public struct PoolSpan<T>
	{
		public T[] Data;

		public int Length;

		public PoolSpan(T[] data, int length)
		{
			this.Data = data;
			this.Length = length;
		}

		public ref T this[int index]
		{
			get
			{
				return ref this.Data[index];
			}
		}

		public static implicit operator PoolSpan<T>(Cyrotor.Mercury.Interop.ArrayWithFrame<T> array)
		{
			return array == null ? default(PoolSpan<T>) : new PoolSpan<T>(array.Data, array.Length);
		}
	}
}

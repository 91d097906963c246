// Stand-in for the framework's array helpers of the root namespace.
using System;

namespace Cyrotor
{
	public static class ArrayExtensions
	{
		public static void CopyTo<T>(this T[] source, ref T[] destination, int destinationIndex)
		{
			if (source == null)
			{
				return;
			}
			int length = destinationIndex + source.Length;
			if (destination == null)
			{
				destination = new T[length];
			}
			else if (destination.Length < length)
			{
				Array.Resize(ref destination, length);
			}
			Array.Copy(source, 0, destination, destinationIndex, source.Length);
		}

		public static void RemoveAt<T>(this T[] array, int index, T emptyValue)
		{
			Array.Copy(array, index + 1, array, index, array.Length - index - 1);
			array[array.Length - 1] = emptyValue;
		}
	}
}

// Stand-in for the framework's collection helpers of the root namespace.
using System.Collections.Generic;

namespace Cyrotor
{
	public static class CollectionExtensions
	{
		public static void Shuffle<T>(this IList<T> list, System.Random random)
		{
			for (int index = list.Count - 1; index > 0; index--)
			{
				int other = random.Next(index + 1);
				T value = list[index];
				list[index] = list[other];
				list[other] = value;
			}
		}

		public static void CopyTo<T>(this T[] source, ref T[] destination)
		{
			if (source == null)
			{
				destination = null;
				return;
			}
			if (destination == null || destination.Length != source.Length)
			{
				destination = new T[source.Length];
			}
			System.Array.Copy(source, destination, source.Length);
		}
	}
}

// Stand-in for the framework's allocation-free sorter.
using System.Collections.Generic;

namespace Cyrotor
{
	public static class AllocFreeSorter
	{
		public delegate int Compare<T>(T left, T right);

		public delegate int CompareRef<T>(ref T left, ref T right);

		public static void Sort<T>(T[] array, int count, Compare<T> compare)
		{
			for (int index = 1; index < count; index++)
			{
				T item = array[index];
				int position = index - 1;
				while (position >= 0 && compare(array[position], item) > 0)
				{
					array[position + 1] = array[position];
					position--;
				}
				array[position + 1] = item;
			}
		}

		public static void Sort<T>(T[] array, int count, CompareRef<T> compare)
		{
			for (int index = 1; index < count; index++)
			{
				T item = array[index];
				int position = index - 1;
				while (position >= 0 && compare(ref array[position], ref item) > 0)
				{
					array[position + 1] = array[position];
					position--;
				}
				array[position + 1] = item;
			}
		}

		public static void Sort<T>(T[] array, Compare<T> compare)
		{
			AllocFreeSorter.Sort(array, array.Length, compare);
		}

		public static void Sort<T>(T[] array, CompareRef<T> compare)
		{
			AllocFreeSorter.Sort(array, array.Length, compare);
		}

		public static void Sort<T>(List<T> list, Compare<T> compare)
		{
			list.Sort((left, right) => compare(left, right));
		}

		public static void Sort<T>(List<T> list, int count, Compare<T> compare)
		{
			list.Sort(0, count, Comparer<T>.Create((left, right) => compare(left, right)));
		}

		public static void Sort<T>(List<T> list, CompareRef<T> compare)
		{
			AllocFreeSorter.Sort(list, list.Count, compare);
		}

		public static void Sort<T>(List<T> list, int count, CompareRef<T> compare)
		{
			for (int index = 1; index < count; index++)
			{
				T item = list[index];
				int position = index - 1;
				while (position >= 0)
				{
					T other = list[position];
					if (compare(ref other, ref item) <= 0)
					{
						break;
					}
					list[position + 1] = other;
					position--;
				}
				list[position + 1] = item;
			}
		}
	}
}

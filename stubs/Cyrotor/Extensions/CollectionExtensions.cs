// Stand-in for the framework's collection helpers.
using System.Collections.Generic;

namespace Cyrotor.Extensions
{
	public static class CollectionExtensions
	{
		public static bool AddOnce<T>(this IList<T> list, T item)
		{
			if (list.Contains(item))
			{
				return false;
			}
			list.Add(item);
			return true;
		}
	}
}

// Stand-in for the framework's array helper of the root namespace called by its class name.
namespace Cyrotor
{
	public static class ArrayExtension
	{
		public static void CopyTo<T>(T[] source, ref T[] destination)
		{
			CollectionExtensions.CopyTo(source, ref destination);
		}
	}
}

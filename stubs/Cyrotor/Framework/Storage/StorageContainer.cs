// Stand-in for the framework's storage container rules.
namespace Cyrotor.Framework.Storage
{
	public static class StorageContainer
	{
		public static readonly char[] InvalidContainerNameChars = System.IO.Path.GetInvalidFileNameChars();

		public static bool IsContainerNameValid(string name)
		{
			return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(StorageContainer.InvalidContainerNameChars) < 0;
		}
	}
}

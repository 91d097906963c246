// Stand-in for the framework's storage container rules.
namespace Cyrotor.Framework.Storage
{
	public static class StorageContainer
	{
		public static readonly char[] InvalidContainerNameChars = System.IO.Path.GetInvalidFileNameChars();
	}
}

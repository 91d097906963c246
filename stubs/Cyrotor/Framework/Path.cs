// Stand-in for the framework's path helpers with known file locations.
namespace Cyrotor.Framework
{
	public enum FileLocation
	{
		Local,
		Application,
		Framework
	}

	public static class Path
	{
		public static string FullPath
		{
			get
			{
				return Application.GameDirectory;
			}
		}

		public static string GetFullPath(string path, FileLocation location)
		{
			if (System.IO.Path.IsPathRooted(path))
			{
				return path;
			}
			string root = location == FileLocation.Local ? Application.UserDirectory : Application.GameDirectory;
			return System.IO.Path.GetFullPath(System.IO.Path.Combine(root, path));
		}
	}
}

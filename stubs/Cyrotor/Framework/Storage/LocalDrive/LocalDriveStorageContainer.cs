// Stand-in for the framework's registry of local drive containers kept outside the default folder.
using System.Collections.Generic;

namespace Cyrotor.Framework.Storage.LocalDrive
{
	public static class LocalDriveStorageContainer
	{
		private static readonly Dictionary<string, string> registrations = new Dictionary<string, string>();

		public static void RegisterStorageContainer(string name, string category, string parentPath, bool clear = false)
		{
			string key = LocalDriveStorageContainer.Key(name, category);
			if (clear || !LocalDriveStorageContainer.registrations.ContainsKey(key))
			{
				LocalDriveStorageContainer.registrations[key] = System.IO.Path.Combine(parentPath, name);
			}
		}

		public static bool TryRegisterStorageContainer(string name, string category, string parentPath, bool clear = false)
		{
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(parentPath))
			{
				return false;
			}
			LocalDriveStorageContainer.RegisterStorageContainer(name, category, parentPath, clear);
			return true;
		}

		public static bool TryGetContainerPath(string name, string category, out string path)
		{
			return LocalDriveStorageContainer.registrations.TryGetValue(LocalDriveStorageContainer.Key(name, category), out path);
		}

		private static string Key(string name, string category)
		{
			return (category ?? string.Empty) + "|" + (name ?? string.Empty);
		}
	}
}

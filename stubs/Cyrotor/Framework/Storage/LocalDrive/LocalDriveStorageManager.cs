// Stand-in for the framework's local drive storage: every container is a folder under one directory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Cyrotor.Framework.Storage.LocalDrive
{
	public class LocalDriveStorageManager : Manager, IStorageManagementService
	{
		private static string directory;

		public static string Directory
		{
			get
			{
				if (string.IsNullOrEmpty(LocalDriveStorageManager.directory))
				{
					LocalDriveStorageManager.directory = Application.GameSaveDirectory;
				}
				return LocalDriveStorageManager.directory;
			}
		}

		public static string GetContainerPath(StorageContainerInfo info)
		{
			if (LocalDriveStorageContainer.TryGetContainerPath(info.Name, info.Category, out string registered))
			{
				return registered;
			}
			string root = LocalDriveStorageManager.Directory;
			if (!string.IsNullOrEmpty(info.Category))
			{
				root = System.IO.Path.Combine(root, LocalDriveStorageManager.Sanitize(info.Category));
			}
			return System.IO.Path.Combine(root, LocalDriveStorageManager.Sanitize(info.Name ?? string.Empty));
		}

		public void ChangeDirectory(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				System.IO.Directory.CreateDirectory(path);
				LocalDriveStorageManager.directory = path;
			}
		}

		public IEnumerable<StorageContainerInfo> Enumerate()
		{
			return this.Enumerate(null);
		}

		public IEnumerable<StorageContainerInfo> Enumerate(string category)
		{
			string root = LocalDriveStorageManager.Directory;
			if (!string.IsNullOrEmpty(category))
			{
				root = System.IO.Path.Combine(root, LocalDriveStorageManager.Sanitize(category));
			}
			if (!System.IO.Directory.Exists(root))
			{
				yield break;
			}
			foreach (string folder in System.IO.Directory.EnumerateDirectories(root))
			{
				if (folder.EndsWith(".writing", StringComparison.Ordinal))
				{
					continue;
				}
				yield return new StorageContainerInfo(System.IO.Path.GetFileName(folder), category);
			}
		}

		public StorageContainerInfo GetStorageContainerInfo(string name)
		{
			return new StorageContainerInfo(name, null);
		}

		public StorageContainerInfo GetStorageContainerInfo(string name, string category)
		{
			return new StorageContainerInfo(name, category);
		}

		public bool StorageContainerExists(string name)
		{
			return this.GetStorageContainerInfo(name).ContainerExists();
		}

		public AsyncOperation DeleteStorageContainer(string name)
		{
			var operation = new AsyncOperation();
			try
			{
				string path = this.GetStorageContainerInfo(name).Path;
				if (System.IO.Directory.Exists(path))
				{
					System.IO.Directory.Delete(path, true);
				}
				operation.Close();
			}
			catch (Exception exception)
			{
				operation.Close(exception);
			}
			return operation;
		}

		public string GenerateValidContainerName(string name, bool unique)
		{
			string valid = LocalDriveStorageManager.Sanitize(string.IsNullOrWhiteSpace(name) ? "Save" : name.Trim());
			if (!unique)
			{
				return valid;
			}
			string candidate = valid;
			for (int index = 1; this.StorageContainerExists(candidate); index++)
			{
				candidate = valid + " (" + index + ")";
			}
			return candidate;
		}

		protected override IEnumerator DoBindServices()
		{
			Services.AddService<IStorageManagementService>(this);
			yield return base.DoBindServices();
		}

		private static string Sanitize(string name)
		{
			var builder = new StringBuilder(name.Length);
			char[] invalid = System.IO.Path.GetInvalidFileNameChars();
			foreach (char character in name)
			{
				builder.Append(Array.IndexOf(invalid, character) >= 0 ? '_' : character);
			}
			return builder.ToString();
		}
	}
}

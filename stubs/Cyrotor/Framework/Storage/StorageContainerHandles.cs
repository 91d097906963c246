// Stand-in for the framework's storage container read and write handles, reading and writing files in the container's folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace Cyrotor.Framework.Storage
{
	public interface IStorageContainerReadHandle
	{
		StorageContainerInfo StorageContainerInfo { get; }

		bool Exists(string entryName);

		IEnumerable<string> EnumerateEntries();

		Stream OpenRead(string entryName);

		byte[] ReadAllBytes(string entryName);
	}

	public interface IStorageContainerWriteHandle
	{
		StorageContainerInfo StorageContainerInfo { get; }

		Stream OpenWrite(string entryName);

		void WriteAllBytes(string entryName, byte[] bytes);
	}

	public class StorageContainerReadHandle : IStorageContainerReadHandle
	{
		public StorageContainerReadHandle(StorageContainerInfo storageContainerInfo)
		{
			this.StorageContainerInfo = storageContainerInfo;
		}

		public StorageContainerInfo StorageContainerInfo { get; }

		public bool Exists(string entryName)
		{
			return File.Exists(System.IO.Path.Combine(this.StorageContainerInfo.Path, entryName));
		}

		public IEnumerable<string> EnumerateEntries()
		{
			string root = this.StorageContainerInfo.Path;
			foreach (string file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
			{
				yield return System.IO.Path.GetRelativePath(root, file);
			}
		}

		public Stream OpenRead(string entryName)
		{
			return File.OpenRead(System.IO.Path.Combine(this.StorageContainerInfo.Path, entryName));
		}

		public byte[] ReadAllBytes(string entryName)
		{
			return File.ReadAllBytes(System.IO.Path.Combine(this.StorageContainerInfo.Path, entryName));
		}
	}

	public class StorageContainerWriteHandle : IStorageContainerWriteHandle
	{
		private readonly string stagingPath;

		public StorageContainerWriteHandle(StorageContainerInfo storageContainerInfo)
		{
			this.StorageContainerInfo = storageContainerInfo;
			this.stagingPath = storageContainerInfo.Path + ".writing";
			if (Directory.Exists(this.stagingPath))
			{
				Directory.Delete(this.stagingPath, true);
			}
			Directory.CreateDirectory(this.stagingPath);
		}

		public StorageContainerInfo StorageContainerInfo { get; }

		public Stream OpenWrite(string entryName)
		{
			string path = System.IO.Path.Combine(this.stagingPath, entryName);
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
			return File.Create(path);
		}

		public void WriteAllBytes(string entryName, byte[] bytes)
		{
			using (Stream stream = this.OpenWrite(entryName))
			{
				stream.Write(bytes, 0, bytes.Length);
			}
		}

		internal void Commit()
		{
			string target = this.StorageContainerInfo.Path;
			if (Directory.Exists(target))
			{
				Directory.Delete(target, true);
			}
			Directory.Move(this.stagingPath, target);
		}

		internal void Abort()
		{
			if (Directory.Exists(this.stagingPath))
			{
				Directory.Delete(this.stagingPath, true);
			}
		}
	}

	public class StorageContainerNotFoundException : Exception
	{
		public StorageContainerNotFoundException(string name) : base("The storage container '" + name + "' does not exist.")
		{
		}
	}
}

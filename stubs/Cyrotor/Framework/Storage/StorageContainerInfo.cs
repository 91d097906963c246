// Stand-in for the framework's storage container description, backed by a folder on disk.
using System;
using System.IO;

namespace Cyrotor.Framework.Storage
{
	[Serializable]
	public struct StorageContainerInfo : IEquatable<StorageContainerInfo>
	{
		public StorageContainerInfo(string name, string category)
		{
			this.Name = name;
			this.Category = category;
		}

		public string Name { get; }

		public string Category { get; }

		public bool IsValid
		{
			get
			{
				return !string.IsNullOrEmpty(this.Name);
			}
		}

		public string Path
		{
			get
			{
				return LocalDrive.LocalDriveStorageManager.GetContainerPath(this);
			}
		}

		public bool ContainerExists()
		{
			return this.IsValid && Directory.Exists(this.Path);
		}

		public AsyncOperation<IStorageContainerReadHandle> OpenStorageContainerRead()
		{
			if (!this.ContainerExists())
			{
				return new AsyncOperation<IStorageContainerReadHandle>(new StorageContainerNotFoundException(this.Name));
			}
			return new AsyncOperation<IStorageContainerReadHandle>(new StorageContainerReadHandle(this));
		}

		public AsyncOperation<StorageContainerWriteHandle> OpenStorageContainerWrite()
		{
			if (!this.IsValid)
			{
				return new AsyncOperation<StorageContainerWriteHandle>(new ArgumentException("The storage container has no name."));
			}
			return new AsyncOperation<StorageContainerWriteHandle>(new StorageContainerWriteHandle(this));
		}

		public AsyncOperation CloseStorageContainer(IStorageContainerWriteHandle handle)
		{
			var operation = new AsyncOperation();
			try
			{
				(handle as StorageContainerWriteHandle)?.Commit();
				operation.Close();
			}
			catch (Exception exception)
			{
				operation.Close(exception);
			}
			return operation;
		}

		public AsyncOperation CloseStorageContainer(IStorageContainerReadHandle handle)
		{
			var operation = new AsyncOperation();
			operation.Close();
			return operation;
		}

		public AsyncOperation AbortStorageContainer(IStorageContainerWriteHandle handle)
		{
			(handle as StorageContainerWriteHandle)?.Abort();
			return AsyncOperation.Completed();
		}

		public AsyncOperation AbortStorageContainer(IStorageContainerReadHandle handle)
		{
			return AsyncOperation.Completed();
		}

		public bool Equals(StorageContainerInfo other)
		{
			return this.Name == other.Name && this.Category == other.Category;
		}

		public override bool Equals(object obj)
		{
			return obj is StorageContainerInfo other && this.Equals(other);
		}

		public override int GetHashCode()
		{
			return (this.Name ?? string.Empty).GetHashCode() ^ (this.Category ?? string.Empty).GetHashCode();
		}

		public override string ToString()
		{
			return this.Name ?? string.Empty;
		}
	}
}

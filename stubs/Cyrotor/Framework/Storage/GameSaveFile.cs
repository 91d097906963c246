// Stand-in for the framework's listed game save.
using System;

namespace Cyrotor.Framework.Storage
{
	public class GameSaveFile
	{
		public StorageContainerInfo StorageContainerInfo;

		public DateTime LastWriteTime { get; set; }

		public override string ToString()
		{
			return this.StorageContainerInfo.Name ?? string.Empty;
		}
	}
}

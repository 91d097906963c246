// Stand-in for the framework's storage management service.
using System.Collections.Generic;

namespace Cyrotor.Framework.Storage
{
	public interface IStorageManagementService : IService
	{
		IEnumerable<StorageContainerInfo> Enumerate();

		IEnumerable<StorageContainerInfo> Enumerate(string category);

		StorageContainerInfo GetStorageContainerInfo(string name);

		StorageContainerInfo GetStorageContainerInfo(string name, string category);

		bool StorageContainerExists(string name);

		AsyncOperation DeleteStorageContainer(string name);

		string GenerateValidContainerName(string name, bool unique);
	}
}

using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Storage;

namespace Cyrotor.Mercury.Game
{
	/// <summary>
	/// Finds the storage containers of the special saves: the auto-start saves, the scenarios, the
	/// automation saves and the initial save that a joining client downloads into. Enumerating a
	/// folder registers the containers it finds there.
	/// </summary>
	internal interface IGameContainerService : IService
	{
		/// <summary>
		/// The first auto-start save found, or the default value when there is none.
		/// </summary>
		StorageContainerInfo GetFirstAutoStartStorageContainerInfo();

		IEnumerable<StorageContainerInfo> EnumerateAutoStartStorageContainerInfo();

		StorageContainerInfo GetScenarioStorageContainerInfo(string name);

		IEnumerable<StorageContainerInfo> EnumerateScenarioStorageContainerInfo();

		StorageContainerInfo GetAutomationStorageContainerInfo(string name);

		IEnumerable<StorageContainerInfo> EnumerateAutomationStorageContainerInfo();

		/// <summary>
		/// The container that a client writes the game it downloads from the server into.
		/// </summary>
		StorageContainerInfo GetInitialStorageContainerInfo();
	}
}

using Cyrotor.Framework.Storage;

namespace Cyrotor.Mercury.Game
{
	/// <summary>
	/// A game save found in the player's storage: the container that holds it.
	/// </summary>
	public class GameSaveFile
	{
		public StorageContainerInfo StorageContainerInfo;

		public override string ToString()
		{
			return this.StorageContainerInfo.ToString();
		}
	}
}

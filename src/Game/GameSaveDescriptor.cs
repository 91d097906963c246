using Cyrotor.Framework;
using Cyrotor.Framework.Storage;

namespace Cyrotor.Mercury.Game
{
	/// <summary>
	/// What a game save says about itself: its title and version, the container it is stored in,
	/// the session it was played in (one slot descriptor per major empire), the scenario and mods it
	/// needs, and, for a shared state, who published it. A descriptor is also what the sandbox
	/// starts from when a save is loaded.
	/// </summary>
	public class GameSaveDescriptor
	{
		/// <summary>
		/// The save's title, as the player named it.
		/// </summary>
		public string Title;

		/// <summary>
		/// The application version the save was written with; a save whose serialization tolerance
		/// level differs from the application's cannot be loaded.
		/// </summary>
		public Cyrotor.Framework.Version Version;

		/// <summary>
		/// The turn the game was saved at.
		/// </summary>
		public int Turn;

		/// <summary>
		/// The storage container that holds the save, or null when it is not stored yet.
		/// </summary>
		public StorageContainerInfo StorageContainerInfo;

		/// <summary>
		/// The session the save was played in, refreshed when the save is loaded again.
		/// </summary>
		public GameSaveSessionDescriptor GameSaveSessionDescriptor;

		/// <summary>
		/// One descriptor per session slot, in slot order.
		/// </summary>
		public GameSaveSessionSlotDescriptor[] GameSaveSessionSlotDescriptors;

		/// <summary>
		/// The scenario the game was started from; empty for a generated world.
		/// </summary>
		public StaticString ScenarioName;

		/// <summary>
		/// The names of the mods the game was played with, parallel to
		/// <see cref="ModsLoadedVersion"/>.
		/// </summary>
		public StaticString[] ModsLoaded;

		/// <summary>
		/// The version of each mod in <see cref="ModsLoaded"/>.
		/// </summary>
		public string[] ModsLoadedVersion;

		/// <summary>
		/// True when the save was made from a shared state rather than by playing.
		/// </summary>
		public bool OriginatedFromStateShare;

		/// <summary>
		/// The name of the player who published the shared state.
		/// </summary>
		public string PublisherName;

		/// <summary>
		/// The fame that the publisher of the shared state had reached.
		/// </summary>
		public int PublisherFame;

		public override string ToString()
		{
			return string.Format("{0} ({1})", this.Title, this.Version);
		}
	}
}

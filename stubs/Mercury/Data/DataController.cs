// Stand-in for the game's data DataController: prepares the data side once the databases are filled.
namespace Cyrotor.Mercury.Data
{
	public static class DataController
	{
		public static bool IsInitialized { get; private set; }

		public static void Initialize()
		{
			DataController.IsInitialized = true;
		}
	}
}

// Stand-in for the game's data AdministrativeCenterPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class AdministrativeCenterPinsConfig : PinsConfig
	{
		[System.Flags]
		public enum Flags
		{
			None = 0,
		}

		public Cyrotor.Mercury.Data.UI.AdministrativeCenterPinsConfig.Flags ConfigFlags;
	}
}

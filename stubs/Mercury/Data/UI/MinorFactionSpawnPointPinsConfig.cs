// Stand-in for the game's data MinorFactionSpawnPointPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class MinorFactionSpawnPointPinsConfig : Cyrotor.Mercury.Data.UI.PinsConfig
	{
		public bool IsDocketShown;
	}
}

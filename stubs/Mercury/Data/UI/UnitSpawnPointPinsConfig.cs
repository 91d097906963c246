// Stand-in for the game's data UnitSpawnPointPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class UnitSpawnPointPinsConfig
	{
	}
}

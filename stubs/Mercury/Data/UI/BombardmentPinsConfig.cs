// Stand-in for the game's data BombardmentPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class BombardmentPinsConfig : Cyrotor.Mercury.Data.UI.PinsConfig
	{
	}
}

// Stand-in for the game's data BattleCapturePointPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class BattleCapturePointPinsConfig : Cyrotor.Mercury.Data.UI.PinsConfig
	{
		public float Scale;
	}
}

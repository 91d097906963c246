// Stand-in for the game's data NaturalWonderPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class NaturalWonderPinsConfig : Cyrotor.Mercury.Data.UI.PinsConfig
	{
		public bool ReducedSize;
	}
}

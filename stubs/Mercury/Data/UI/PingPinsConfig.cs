// Stand-in for the game's data PingPinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class PingPinsConfig : Cyrotor.Mercury.Data.UI.PinsConfig
	{
		public bool HideStack;
		public bool MergeContents;
	}
}

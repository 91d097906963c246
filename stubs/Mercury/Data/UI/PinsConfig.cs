// Stand-in for the game's data PinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class PinsConfig
	{
		public bool Hide;
		public dynamic Layers;
		public dynamic Modifiers;
	}
}

// Stand-in for the game's data PinsConfig.
namespace Cyrotor.Mercury.Data.UI
{
	public class PinsConfig
	{
		public bool Hide;
		public Cyrotor.Mercury.Data.CameraLayerNames.Enum[] Layers;
		public int[] Modifiers;
	}
}

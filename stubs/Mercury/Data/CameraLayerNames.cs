// Stand-in for the game's data CameraLayerNames.
namespace Cyrotor.Mercury.Data
{
	public class CameraLayerNames
	{
		public enum Enum
		{
			None = 0,
		}

		public const int Count = 1;
	}
}

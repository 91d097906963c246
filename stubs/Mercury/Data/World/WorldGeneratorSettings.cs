// Stand-in for the game's data WorldGeneratorSettings.
namespace Cyrotor.Mercury.Data.World
{
	public class WorldGeneratorSettings
	{
		public dynamic PointOfInterests;
	}
}

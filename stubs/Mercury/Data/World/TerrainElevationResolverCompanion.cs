// Stand-in for the game's data TerrainElevationResolverCompanion.
namespace Cyrotor.Mercury.Data.World
{
	public class TerrainElevationResolverCompanion
	{
	}
}

// Stand-in for the game's terrain renderer MapValidationContext.
namespace Cyrotor.Mercury.Terrain
{
	public struct MapValidationContext
	{
	}
}

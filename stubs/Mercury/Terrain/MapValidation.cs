// Stand-in for the game's terrain renderer MapValidation.
namespace Cyrotor.Mercury.Terrain
{
	public class MapValidation
	{
	}
}

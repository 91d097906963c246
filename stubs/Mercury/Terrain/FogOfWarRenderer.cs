// Stand-in for the game's terrain renderer FogOfWarRenderer.
namespace Cyrotor.Mercury.Terrain
{
	public class FogOfWarRenderer
	{
	}
}

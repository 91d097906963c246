// Stand-in for the game's terrain renderer FrontierBlobEmitter.
namespace Cyrotor.Mercury.Terrain
{
	public class FrontierBlobEmitter
	{
	}
}

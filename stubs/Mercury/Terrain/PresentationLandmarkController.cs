// Stand-in for the game's terrain renderer PresentationLandmarkController.
namespace Cyrotor.Mercury.Terrain
{
	public class PresentationLandmarkController
	{
	}
}

// Stand-in for the game's data LandmarkDatabase.
namespace Cyrotor.Mercury.Data.World
{
	public class LandmarkDatabase
	{
	}
}

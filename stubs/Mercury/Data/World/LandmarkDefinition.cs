// Stand-in for the game's data LandmarkDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class LandmarkDefinition
	{
	}
}

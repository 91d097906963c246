// Stand-in for the game's data PointOfInterestDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class PointOfInterestDefinition
	{
	}
}

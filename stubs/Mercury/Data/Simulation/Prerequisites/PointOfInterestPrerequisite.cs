// Stand-in for the game's data PointOfInterestPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct PointOfInterestPrerequisite
	{
	}
}

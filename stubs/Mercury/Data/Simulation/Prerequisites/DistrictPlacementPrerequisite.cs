// Stand-in for the game's data DistrictPlacementPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct DistrictPlacementPrerequisite
	{
	}
}

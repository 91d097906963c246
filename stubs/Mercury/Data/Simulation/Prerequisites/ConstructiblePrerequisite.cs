// Stand-in for the game's data ConstructiblePrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct ConstructiblePrerequisite
	{
	}
}

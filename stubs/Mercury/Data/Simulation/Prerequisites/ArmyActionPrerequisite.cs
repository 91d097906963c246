// Stand-in for the game's data ArmyActionPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct ArmyActionPrerequisite
	{
	}
}

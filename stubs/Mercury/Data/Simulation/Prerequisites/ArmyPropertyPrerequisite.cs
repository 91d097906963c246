// Stand-in for the game's data ArmyPropertyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct ArmyPropertyPrerequisite
	{
	}
}

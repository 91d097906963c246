// Stand-in for the game's data ArmyCompositionPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct ArmyCompositionPrerequisite
	{
	}
}

// Stand-in for the game's data BattlePropertyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct BattlePropertyPrerequisite
	{
	}
}

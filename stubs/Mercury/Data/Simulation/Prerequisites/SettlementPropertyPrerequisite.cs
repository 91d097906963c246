// Stand-in for the game's data SettlementPropertyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct SettlementPropertyPrerequisite
	{
	}
}

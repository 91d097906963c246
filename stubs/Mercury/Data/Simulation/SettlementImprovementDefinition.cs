// Stand-in for the game's data SettlementImprovementDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SettlementImprovementDefinition
	{
	}
}

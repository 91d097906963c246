// Stand-in for the game's data SettlementImprovementFamilyDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SettlementImprovementFamilyDefinition
	{
	}
}

// Stand-in for the game's data SettlementEvolutionDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SettlementEvolutionDefinition : ConstructibleDefinition
	{
	}
}

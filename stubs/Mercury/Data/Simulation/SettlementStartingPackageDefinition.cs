// Stand-in for the game's data SettlementStartingPackageDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class SettlementStartingPackageDefinition
	{
	}
}

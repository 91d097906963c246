// Stand-in for the game's data ArtificialDepositDistrictDefinition.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class ArtificialDepositDistrictDefinition : Cyrotor.Mercury.Data.Simulation.ExtensionDistrictDefinition
	{
	}
}

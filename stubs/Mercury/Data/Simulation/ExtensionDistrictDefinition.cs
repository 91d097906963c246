// Stand-in for the game's data ExtensionDistrictDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class ExtensionDistrictDefinition
	{
	}
}

// Stand-in for the game's data ColonialDistrictDefinition.
namespace Cyrotor.Mercury.Data.World
{
	public class ColonialDistrictDefinition : Cyrotor.Mercury.Data.Simulation.ExtensionDistrictDefinition
	{
	}
}

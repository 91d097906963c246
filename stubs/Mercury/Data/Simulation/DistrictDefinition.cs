// Stand-in for the game's data DistrictDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class DistrictDefinition
	{
	}
}

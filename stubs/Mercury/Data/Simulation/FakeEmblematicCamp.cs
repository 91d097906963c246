// Stand-in for the game's data FakeEmblematicCamp.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class FakeEmblematicCamp : ExtensionDistrictDefinition
	{
	}
}

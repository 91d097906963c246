// Stand-in for the game's data ConstructibleDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class ConstructibleDefinition
	{
	}
}

// Stand-in for the game's data InfrastructureBuiltNarratorDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class InfrastructureBuiltNarratorDefinition
	{
	}
}

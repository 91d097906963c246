// Stand-in for the game's data IdeologicalAxisDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class IdeologicalAxisDefinition
	{
	}
}

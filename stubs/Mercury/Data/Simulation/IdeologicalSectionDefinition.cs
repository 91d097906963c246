// Stand-in for the game's data IdeologicalSectionDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class IdeologicalSectionDefinition
	{
	}
}

// Stand-in for the game's data NarrativeEventDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarrativeEventDefinition
	{
	}
}

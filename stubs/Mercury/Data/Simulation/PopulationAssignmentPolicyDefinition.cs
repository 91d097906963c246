// Stand-in for the game's data PopulationAssignmentPolicyDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class PopulationAssignmentPolicyDefinition
	{
	}
}

// Stand-in for the game's data EmpireWideConstructionParticipationDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class EmpireWideConstructionParticipationDefinition
	{
	}
}

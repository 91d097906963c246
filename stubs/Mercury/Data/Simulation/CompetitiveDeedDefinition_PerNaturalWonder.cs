// Stand-in for the game's data CompetitiveDeedDefinition_PerNaturalWonder.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CompetitiveDeedDefinition_PerNaturalWonder : CompetitiveDeedDefinition
	{
	}
}

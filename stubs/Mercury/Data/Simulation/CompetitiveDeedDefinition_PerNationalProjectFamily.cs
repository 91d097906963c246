// Stand-in for the game's data CompetitiveDeedDefinition_PerNationalProjectFamily.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CompetitiveDeedDefinition_PerNationalProjectFamily : CompetitiveDeedDefinition
	{
	}
}

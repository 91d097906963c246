// Stand-in for the game's data CompetitiveDeedDefinition.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public class CompetitiveDeedDefinition
	{
	}
}

// Stand-in for the game's data FormationSlotRestriction.
namespace Cyrotor.Mercury.Data.World
{
	public class FormationSlotRestriction
	{
	}
}

// Stand-in for the game's data FormationSlotRestriction.
namespace Cyrotor.Mercury.Data.World
{
	public enum FormationSlotRestriction
	{
		None = 0,

	}
}

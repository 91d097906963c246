// Stand-in for the game's data RelationTendency.
namespace Cyrotor.Mercury.Data.AI
{
	public enum RelationTendency
	{
		None = 0,
		Stable = 1,
	}
}

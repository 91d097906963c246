// Stand-in for the game's data RelationTendency.
namespace Cyrotor.Mercury.Data.AI
{
	public class RelationTendency
	{
	}
}

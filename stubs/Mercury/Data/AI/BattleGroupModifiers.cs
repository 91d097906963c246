// Stand-in for the game's data BattleGroupModifiers.
namespace Cyrotor.Mercury.Data.AI
{
	public class BattleGroupModifiers
	{
	}
}

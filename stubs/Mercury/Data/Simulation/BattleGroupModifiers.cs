// Stand-in for the game's data BattleGroupModifiers.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class BattleGroupModifiers
	{
	}
}

// Stand-in for the game AI's view of the battle map: per tile, the battle index, or -1; it starts empty.
namespace Cyrotor.Mercury.AI.Battle
{
	public static class Battle
	{
		public static int[] BattleMap = new int[0];
	}
}

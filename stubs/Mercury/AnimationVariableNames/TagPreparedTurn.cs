// Stand-in for the game's TagPreparedTurn.
namespace Cyrotor.Mercury.AnimationVariableNames
{
	public class TagPreparedTurn
	{
	}
}

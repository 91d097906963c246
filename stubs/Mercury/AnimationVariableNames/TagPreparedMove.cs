// Stand-in for the game's TagPreparedMove.
namespace Cyrotor.Mercury.AnimationVariableNames
{
	public class TagPreparedMove
	{
	}
}

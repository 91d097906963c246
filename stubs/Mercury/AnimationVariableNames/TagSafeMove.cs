// Stand-in for the game's TagSafeMove.
namespace Cyrotor.Mercury.AnimationVariableNames
{
	public class TagSafeMove
	{
	}
}

// Stand-in for the game's TagSafeTurn.
namespace Cyrotor.Mercury.AnimationVariableNames
{
	public class TagSafeTurn
	{
	}
}

// Stand-in for the game's TagClashTurn.
namespace Cyrotor.Mercury.AnimationVariableNames
{
	public class TagClashTurn
	{
	}
}

// Stand-in for the game's TagClashMove.
namespace Cyrotor.Mercury.AnimationVariableNames
{
	public class TagClashMove
	{
	}
}

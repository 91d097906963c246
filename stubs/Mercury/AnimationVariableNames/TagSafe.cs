// Stand-in for the game's TagSafe.
namespace Cyrotor.Mercury.AnimationVariableNames
{
	public class TagSafe
	{
	}
}

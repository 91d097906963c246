// Stand-in for the game's TagClash.
namespace Cyrotor.Mercury.AnimationVariableNames
{
	public class TagClash
	{
	}
}

// Stand-in for the game's TagPrepared.
namespace Cyrotor.Mercury.AnimationVariableNames
{
	public class TagPrepared
	{
	}
}

// Stand-in for the game's data AnimationSubState.
namespace Cyrotor.Mercury.Data.World
{
	public class AnimationSubState
	{
	}
}

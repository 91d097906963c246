// Stand-in for the game's data AnimationSubState.
namespace Cyrotor.Mercury.Data.World
{
	public enum AnimationSubState
	{
		None = 0,
		Fighting = 1,
		NoFighting = 2,
	}
}

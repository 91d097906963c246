// Stand-in for the game's data AnimatorOverrideControllerReference.
namespace Cyrotor.Mercury.Data.World
{
	public class AnimatorOverrideControllerReference
	{
	}
}

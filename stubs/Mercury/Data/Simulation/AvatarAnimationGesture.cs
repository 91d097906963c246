// Stand-in for the game's data AvatarAnimationGesture.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class AvatarAnimationGesture
	{
	}
}

// Stand-in for the game's terrain renderer AvatarAnimationAttitude.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarAnimationAttitude
	{
	}
}

// Stand-in for the game's terrain renderer AvatarDepictionDirector.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarDepictionDirector
	{
	}
}

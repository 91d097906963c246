// Stand-in for the game's terrain renderer AvatarDepiction.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarDepiction
	{
	}
}

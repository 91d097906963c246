// Stand-in for the game's terrain renderer AvatarSubDepictionClass.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarSubDepictionClass
	{
	}
}

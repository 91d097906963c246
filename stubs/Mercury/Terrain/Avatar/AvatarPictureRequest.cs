// Stand-in for the game's terrain renderer AvatarPictureRequest.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarPictureRequest
	{
	}
}

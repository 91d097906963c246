// Stand-in for the game's terrain renderer AvatarAnimationSelectionGesture.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarAnimationSelectionGesture
	{
	}
}

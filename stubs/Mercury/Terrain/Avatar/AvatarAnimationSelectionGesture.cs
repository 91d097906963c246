// Stand-in for the game's terrain renderer AvatarAnimationSelectionGesture.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public enum AvatarAnimationSelectionGesture
	{
		None = 0,
		Count = 1,
	}
}

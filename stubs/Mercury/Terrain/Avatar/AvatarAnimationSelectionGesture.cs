// Stand-in for the terrain renderer's avatar selection gestures.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public static class AvatarAnimationSelectionGesture
	{
		public const int Count = 3;
	}
}

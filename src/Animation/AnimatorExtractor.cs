/*
 * FrameDuration is the float nearest to 1/30, one frame at 30 frames per second.
 */
namespace Cyrotor.Mercury.Animation
{
	public static class AnimatorExtractor
	{
		public const float FrameDuration = 0.033333335f;
	}
}

/*
 * Motion entry made of an int clip index plus mirror and looping flags.
 */
namespace Cyrotor.Mercury.Animation
{
	public struct AnimatorMotion
	{
		public int AnimationClipIndex;

		public bool Mirror;

		public bool IsLooping;
	}
}

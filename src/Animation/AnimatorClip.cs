/*
 * Serializable description of one animation clip: a Guid, a name and a hash field, the duration in
 * seconds, the frame rate, and looping and emptiness flags.
 */
using System;

namespace Cyrotor.Mercury.Animation
{
	[Serializable]
	public struct AnimatorClip
	{
		public Cyrotor.Framework.Guid Guid;

		public string AnimationName;

		public int AnimationNameHash;

		public float DurationInSeconds;

		public bool IsLooping;

		public float FrameRate;

		public bool IsEmpty;
	}
}

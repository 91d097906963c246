/*
 * One output clip sample: the clip's Guid and name, a normalized time and a weight.
 */
using System;

namespace Cyrotor.Mercury.Animation
{
	public struct OutputMotion
	{
		public Cyrotor.Framework.Guid AnimationClipGuid;

		public string AnimationClipName;

		public float NormalizedTime;

		public float Weight;
	}
}

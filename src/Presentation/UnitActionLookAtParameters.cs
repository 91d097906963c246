/*
 * Holds the target point and rotation options for UnitActionLookAt, with a default tolerance of 1
 * and an Unset rotation policy.
 */
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.Presentation
{
	internal class UnitActionLookAtParameters : PresentationChoreographyActionParameters
	{
		public UnitActionLookAtParameters(UnityEngine.Vector3 target, bool prepareMovement, bool delay, bool fastRotate, float epsilon = 1f, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset) : base()
		{
			this.Target = target;
			this.PrepareMovement = prepareMovement;
			this.Delay = delay;
			this.FastRotate = fastRotate;
			this.RotationPolicy = policy;
			this.Epsilon = epsilon;
		}

		public UnityEngine.Vector3 Target;

		public RotationAnimationPolicy RotationPolicy;

		public bool PrepareMovement;

		/// <summary>
		/// UnitActionLookAt applies this only when FastRotate is false.
		/// </summary>
		public bool Delay;

		public bool FastRotate;

		public float Epsilon;
	}
}

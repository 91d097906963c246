/*
 * Extends a sub-pawn with wheels that spin according to how far they travel. Each WheelInfo stores
 * its wheel Transform, a turns-per-unit ratio and its runtime rotation state. Initialize staggers
 * each wheel's starting angle. LateUpdate runs the base update first, then rotates each wheel
 * about x by the distance it moved since its last recorded position.
 */
using System;
using UnityEngine;
namespace Cyrotor.Mercury.Presentation
{
	public class PresentationSubPawnWithWheel : global::Cyrotor.Mercury.Presentation.PresentationSubPawn
	{
		[Serializable]
		public struct WheelInfo
		{
			[SerializeField]
			private Transform transform;
			[SerializeField]
			private float wheelTurnsPerUnit;
			/// <summary>
			/// Not serialized: these hold the last recorded world position and the accumulated
			/// rotation at runtime.
			/// </summary>
			private Vector3 lastPosition;
			private Vector3 eulerAngles;
			public Transform Transform
			{
				get
				{
					return transform;
				}
			}
			public float WheelTurnsPerUnit
			{
				get
				{
					return wheelTurnsPerUnit;
				}
			}
			public WheelInfo(Transform wheelTransform, Transform rootTransform)
			{
				transform = wheelTransform;
				lastPosition = Vector3.zero;
				wheelTurnsPerUnit = 0f;
				eulerAngles = Vector3.zero;
				// The radius is the wheel's height above the root in root space. Example: a radius
				// of 0.5 gives a circumference of about 3.14, or about 0.318 turns per unit.
				float wheelRadius = rootTransform.worldToLocalMatrix.MultiplyPoint(wheelTransform.position).y;
				float wheelCircumference = (float)Math.PI * 2f * wheelRadius;
				wheelTurnsPerUnit = 1f / wheelCircumference;
			}
			public void Init(int index)
			{
				// Starting angles are staggered by 15 degrees per index: wheel 0 starts at 0,
				// wheel 1 at 15 and wheel 2 at 30.
				eulerAngles.x += (float)index * 15f;
			}
			public void Update()
			{
				Vector3 position = transform.position;
				// A position of exactly zero skips the update and leaves lastPosition unchanged.
				if (!(position == Vector3.zero))
				{
					// The distance is unsigned, so movement in any direction turns the wheel the
					// same way. Example: moving 1 unit at 0.318 turns per unit adds about 114.6
					// degrees.
					float magnitude = (position - lastPosition).magnitude;
					float rotationDegrees = 360f * magnitude * wheelTurnsPerUnit;
					eulerAngles.x += rotationDegrees;
					transform.localEulerAngles = eulerAngles;
					lastPosition = position;
				}
			}
		}
		[SerializeField]
		private PresentationSubPawnWithWheel.WheelInfo[] wheels;
		public PresentationSubPawnWithWheel.WheelInfo[] Wheels
		{
			get
			{
				return this.wheels;
			}
		}
		public override void Initialize(global::Cyrotor.Mercury.Presentation.PresentationUnit unit, global::Cyrotor.Mercury.Presentation.PresentationPawn pawn, string subPawnName, global::Cyrotor.Mercury.Data.World.PresentationPawnAbstractDefinition presentationDefinition, bool initializeAudio, Color primaryColor, Color secondaryColor, Color tertiaryColor, Color skinColor, Color hairFirstColor, Color hairSecondColor)
		{
			base.Initialize(unit, pawn, subPawnName, presentationDefinition, initializeAudio, primaryColor, secondaryColor, tertiaryColor, skinColor, hairFirstColor, hairSecondColor);
			this.InitializeWheels();
		}
		public override void LateUpdate()
		{
			base.LateUpdate();
			this.UpdateWheels();
		}
		private void InitializeWheels()
		{
			int wheelCount = ((this.wheels != null) ? this.wheels.Length : 0);
			for (int i = 0; i < wheelCount; i++)
			{
				// WheelInfo is a struct, so it is changed through the array element itself.
				// Calling Init on a copy would lose the stored rotation.
				this.wheels[i].Init(i);
			}
		}
		private void UpdateWheels()
		{
			int wheelCount = ((this.wheels != null) ? this.wheels.Length : 0);
			for (int i = 0; i < wheelCount; i++)
			{
				this.wheels[i].Update();
			}
		}
	}
}

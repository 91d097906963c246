/*
 * Spins two ornament transforms around the z axis while the panel updates, and sets both back to
 * zero rotation once it finishes hiding. The speeds are added each frame scaled by Time.deltaTime,
 * so they act as per-second rates. With the defaults, the inner ornament turns at -4 and the outer
 * at 2, in opposite directions.
 */
using Cyrotor.UI;
using UnityEngine;

#pragma warning disable CS0649

namespace Cyrotor.Mercury.UI
{
	public class EndTurnOrnements : Cyrotor.UI.Windows.UIPanel
	{
		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			Vector3 innerRotation = this.innerOrnement.Rotation;
			// Scaling by the frame time makes the turn rate independent of frame rate.
			innerRotation.z += this.innerOrnementSpeed * Time.deltaTime;
			this.innerOrnement.Rotation = innerRotation;
			Vector3 outerRotation = this.outerOrnement.Rotation;
			outerRotation.z += this.outerOrnementSpeed * Time.deltaTime;
			this.outerOrnement.Rotation = outerRotation;
		}

		protected override void OnEndHide(bool instant)
		{
			Vector3 innerRotation = this.innerOrnement.Rotation;
			// Only z is reset, so rotation on the other axes is kept.
			innerRotation.z = 0f;
			this.innerOrnement.Rotation = innerRotation;
			Vector3 outerRotation = this.outerOrnement.Rotation;
			outerRotation.z = 0f;
			this.outerOrnement.Rotation = outerRotation;
			base.OnEndHide(instant);
		}

		[SerializeField]
		private UITransform innerOrnement;

		[SerializeField]
		private float innerOrnementSpeed = -4f;

		[SerializeField]
		private UITransform outerOrnement;

		[SerializeField]
		private float outerOrnementSpeed = 2f;
	}
}

/*
 * Shows two opposing strengths as a split bar. The left and right images meet at the left side's
 * share of the total, and the vertical separator sits at that point. Labels show each strength
 * rounded down, plus an optional outcome text.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class CombatStrengthGauge : UIComponent
	{
		public void Refresh(float leftStrength, float rightStrength, Color leftColor, Color rightColor, string formattedOutcome = "")
		{
			// Gives an even split when the total is not positive; for example, 30 against 10 gives
			// 0.75, so the boundary sits three quarters across. The clamp keeps mixed-sign inputs
			// within 0..1.
			float leftRatio = 0.5f;
			bool hasStrength = leftStrength + rightStrength > 0f;
			if (hasStrength)
			{
				leftRatio = Mathf.Clamp01(leftStrength / (leftStrength + rightStrength));
			}
			this.leftSide.UITransform.RightAnchor = this.leftSide.UITransform.RightAnchor.SetPercent(leftRatio);
			this.rightSide.UITransform.LeftAnchor = this.rightSide.UITransform.LeftAnchor.SetPercent(leftRatio);
			this.verticalSeparator.UITransform.PivotXAnchor = this.verticalSeparator.UITransform.PivotXAnchor.SetPercent(leftRatio);
			this.leftSide.Gradient.ColorKeys = new GradientColorKey[]
			{
				new GradientColorKey(leftColor, 0f)
			};
			this.rightSide.Gradient.ColorKeys = new GradientColorKey[]
			{
				new GradientColorKey(rightColor, 0f)
			};
			this.leftStrengthLabel.Text = Mathf.FloorToInt(leftStrength).ToString();
			this.rightStrengthLabel.Text = Mathf.FloorToInt(rightStrength).ToString();
			this.outcomeLabel.Text = formattedOutcome;
		}

		[SerializeField]
		private UIAbstractImage leftSide;

		[SerializeField]
		private UIAbstractImage rightSide;

		[SerializeField]
		private UITransform verticalSeparator;

		[SerializeField]
		private UILabel leftStrengthLabel;

		[SerializeField]
		private UILabel rightStrengthLabel;

		[SerializeField]
		private UILabel outcomeLabel;
	}
}

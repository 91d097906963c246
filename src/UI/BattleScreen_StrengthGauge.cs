/*
 * Draws a two-coloured bar that compares two sides' strength. Refresh places the left gauge's
 * right anchor and the right gauge's left anchor at the same percentage, so the two fills meet at
 * the split point. RefreshBottomCornerRadius rounds the outer bottom corners only on the gauge
 * that actually reaches each edge.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class BattleScreen_StrengthGauge : UIComponent
	{
		[SerializeField]
		private UIAbstractImage leftGauge;

		[SerializeField]
		private UIAbstractImage rightGauge;

		[SerializeField]
		private UILabel rightLabel;

		[SerializeField]
		private UILabel leftLabel;

		[SerializeField]
		private EmpireColor empireColor = EmpireColor.Primary;


		public void Refresh(int leftEmpireIndex, FixedPoint leftStrength, int rightEmpireIndex, FixedPoint rightStrength)
		{
			FixedPoint totalMilitaryStrength = leftStrength + rightStrength;
			// The split is the left side's share of the total: with left 3 and right 1 it is 0.75.
			// When both sides are zero, 0.5 splits the bar evenly and avoids dividing by zero.
			float percent = (totalMilitaryStrength != FixedPoint.Zero) ? (float)(leftStrength / totalMilitaryStrength) : 0.5f;

			leftGauge.Color = leftEmpireIndex.GetEmpireColor(empireColor);
			leftGauge.UITransform.RightAnchor = leftGauge.UITransform.RightAnchor.SetPercent(percent);
			// The labels are optional, so a gauge can show only the bar.
			if (leftLabel != null)
			{
				leftLabel.Text = leftStrength.FormatAmount();
			}

			rightGauge.Color = rightEmpireIndex.GetEmpireColor(empireColor);
			rightGauge.UITransform.LeftAnchor = rightGauge.UITransform.LeftAnchor.SetPercent(percent);
			if (rightLabel != null)
			{
				rightLabel.Text = rightStrength.FormatAmount();
			}
		}

		/// <summary>
		/// Both gauges are expected to be UISquircleImage. Each outer corner is rounded on
		/// whichever gauge touches that edge: the left gauge if its strength is positive, otherwise
		/// the right gauge.
		/// </summary>
		public void RefreshBottomCornerRadius(FixedPoint leftStrength, FixedPoint rightStrength, float bottomLeftCornerRadius, float bottomRightCornerRadius)
		{
			UISquircleImage leftSquircle = leftGauge as UISquircleImage;
			UISquircleImage rightSquircle = rightGauge as UISquircleImage;

			if (leftStrength > FixedPoint.Zero)
			{
				leftSquircle.BottomLeftRadius = bottomLeftCornerRadius;
				rightSquircle.BottomLeftRadius = 0f;
			}
			else
			{
				leftSquircle.BottomLeftRadius = 0f;
				// With left 0 and right 5, the right gauge spans the whole bar and takes both
				// radii; when both are zero, no corner is rounded.
				rightSquircle.BottomLeftRadius = (rightStrength != FixedPoint.Zero) ? bottomLeftCornerRadius : 0f;
			}

			if (rightStrength > FixedPoint.Zero)
			{
				leftSquircle.BottomRightRadius = 0f;
				rightSquircle.BottomRightRadius = bottomRightCornerRadius;
			}
			else
			{
				leftSquircle.BottomRightRadius = (leftStrength != FixedPoint.Zero) ? bottomRightCornerRadius : 0f;
				rightSquircle.BottomRightRadius = 0f;
			}
		}
	}
}

/*
 * Draws a morale bar for one side of a diplomatic pair. It has a filled value segment, a delta
 * segment for the projected change, and a lock marker at the default morale. Refresh works out the
 * two empire indices from isYou, sets the color, label and lock, and sets animation targets as
 * fractions of maximum morale. SpecificUpdate runs the value animator each frame and starts the
 * delta animator only after the value animator stops. The animators call AnimateValue and
 * AnimateDelta, which reshape the segments through their anchors. The tooltip target receives the
 * empire indices for its morale details.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticScreen_MoralGauge : UIPanel
	{
		protected override bool InitialVisibility
		{
			get
			{
				return true;
			}
		}
		public void Refresh(ref DiplomaticMoralInfo moralInfo, ref EmpireInfo empireInfo, bool instant)
		{
			// isYou decides whether this gauge describes the local empire against the other one,
			// or the reverse.
			if (this.isYou)
			{
				this.myEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
				this.otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
			}
			else
			{
				this.myEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
				this.otherEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			}
			this.valueImage.Color = Utils.GameUtils.GetEmpireColor((int)empireInfo.EmpireIndex, this.valueColor, false);
			// Fractions of maximum: moral 40 of 100 with a delta of 10 animates the value to 0.4
			// and the delta to 0.5.
			this.valueAnimator.AnimateTo((float)(moralInfo.Moral / moralInfo.MaxMoral), instant);
			this.deltaAnimator.AnimateTo((float)((moralInfo.Moral + moralInfo.MoralDelta) / moralInfo.MaxMoral), instant);
			this.label.Text = Utils.TextUtils.Localize(this.isYou ? "%DiplomaticMoraleMeTitle" : "%DiplomaticMoraleTheirTitle", moralInfo.Moral.Format(), moralInfo.MaxMoral.Format(), false, false);
			this.lockImage.VisibleSelf = moralInfo.IsDefaultMoralActive;
			// Places the lock marker at the default morale fraction. The lock image shows only
			// while the default morale is active.
			this.lockGroup.RightAnchor = this.lockGroup.RightAnchor.SetPercent((float)(moralInfo.DefaultMoral / moralInfo.MaxMoral));
			this.tooltipTarget.MyEmpireIndex = this.myEmpireIndex;
			this.tooltipTarget.OtherEmpireIndex = this.otherEmpireIndex;
			// The target's fields were just updated, so the tooltip is told to rebuild its
			// content.
			this.tooltip.OnContentChanged();
		}
		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			this.valueAnimator.SpecificUpdate();
			// Holding the delta animator back until the value animation stops makes the projected
			// change move only after the bar settles.
			if (!this.valueAnimator.InProgress)
			{
				this.deltaAnimator.SpecificUpdate();
			}
			// Hides the delta segment when it has no width, for example when the delta is zero.
			this.deltaGroup.VisibleSelf = (this.deltaGroup.Width > float.Epsilon);
		}
		protected override void Load()
		{
			// The debug button is loaded only when assigned, and the tooltip always, both before
			// base.Load. Then the handlers and bindings below are attached.
			UIBehaviour debugButtonBehaviour = this.debugMoralButton;
			if (debugButtonBehaviour != null)
			{
				debugButtonBehaviour.LoadIfNecessary();
			}
			UIBehaviour tooltipBehaviour = this.tooltip;
			tooltipBehaviour.LoadIfNecessary();
			base.Load();
			this.debugMoralButton.LeftClick += this.DebugEmpireMoralButton_LeftClick;
			this.tooltip.Bind(this.tooltipTarget, this);
			// Each animator gets a getter for the last applied fraction and a callback that
			// applies new fractions, so the animators start from what is currently drawn.
			this.valueAnimator.Load(() => this.lastValue, new Action<float>(this.AnimateValue));
			this.deltaAnimator.Load(() => this.lastNextValue, new Action<float>(this.AnimateDelta));
		}
		protected override void Unload()
		{
			this.valueAnimator.Unload();
			this.deltaAnimator.Unload();
			this.tooltip.Unbind(true);
			this.debugMoralButton.LeftClick -= this.DebugEmpireMoralButton_LeftClick;
			base.Unload();
		}
		private void AnimateValue(float value)
		{
			this.lastValue = value;
			this.valueGroup.RightAnchor = this.valueGroup.RightAnchor.SetPercent(value);
			// Redraws the delta with its last target so its edge follows the value segment's
			// moving edge.
			if (this.deltaGroup.VisibleSelf)
			{
				this.AnimateDelta(this.lastNextValue);
			}
		}
		private void DebugEmpireMoralButton_LeftClick(IUIButton button)
		{
			// Debug-only: it does nothing unless god mode is on, and otherwise posts a forced
			// morale gain between the same two empires the gauge shows.
			if (!Cyrotor.Mercury.Presentation.GodMode.Enabled)
			{
				return;
			}
			int cheatAmount = CheatUtils.GetCheatAmount(10, 10, false);
			SandboxManager.PostOrder(new EditorOrderForceGainMoral
			{
				MajorEmpireIndex = this.myEmpireIndex,
				OtherEmpireIndex = this.otherEmpireIndex,
				Gain = cheatAmount
			});
		}
		private void AnimateDelta(float nextValue)
		{
			this.lastNextValue = nextValue;
			// A growing delta spans from the value's right edge to the target. A shrinking one
			// spans from the target up to that edge.
			if (nextValue > this.lastValue)
			{
				this.deltaGroup.LeftAnchor = this.valueGroup.RightAnchor;
				this.deltaGroup.RightAnchor = this.deltaGroup.RightAnchor.SetPercent(nextValue);
				// The offset is minus the distance from the value segment's left edge to the delta
				// segment's left edge. That is the value width here, and the value width minus the
				// delta width when shrinking, so the image keeps the value segment's origin.
				this.deltaImage.UITransform.X = -this.valueGroup.Width;
				return;
			}
			this.deltaGroup.RightAnchor = this.valueGroup.RightAnchor;
			this.deltaGroup.LeftAnchor = this.deltaGroup.LeftAnchor.SetPercent(nextValue);
			this.deltaImage.UITransform.X = -this.valueGroup.Width + this.deltaGroup.Width;
		}
		[SerializeField]
		private UITransform valueGroup;
		[SerializeField]
		private UIAbstractImage valueImage;
		[SerializeField]
		private FuzzyFloatAnimator valueAnimator = new FuzzyFloatAnimator();
		private float lastValue;
		[SerializeField]
		private UITransform deltaGroup;
		[SerializeField]
		private UIAbstractImage deltaImage;
		[SerializeField]
		private FuzzyFloatAnimator deltaAnimator = new FuzzyFloatAnimator();
		private float lastNextValue;
		[SerializeField]
		private UITransform lockGroup;
		[SerializeField]
		private UITransform lockImage;
		[SerializeField]
		private UILabel label;
		[SerializeField]
		private UITooltip tooltip;
		[SerializeField]
		private UIButton debugMoralButton;
		/// <summary>
		/// Passed to the empire color lookup together with the empire index in Refresh.
		/// </summary>
		[SerializeField]
		private EmpireColor valueColor = EmpireColor.Green;
		[SerializeField]
		private bool isYou;
		private DiplomaticScreen_MoralGauge.TooltipTarget tooltipTarget = new DiplomaticScreen_MoralGauge.TooltipTarget();
		/// <summary>
		/// Stays -1 until the first Refresh. The debug order and tooltip use these values.
		/// </summary>
		private int myEmpireIndex = -1;
		private int otherEmpireIndex = -1;
		/// <summary>
		/// Gives the tooltip a fixed localization-key title and the empire pair that Refresh copies
		/// in.
		/// </summary>
		private class TooltipTarget : ITitleProvider, IDiplomaticMoraleDetailsProvider
		{
			string ITitleProvider.Title
			{
				get
				{
					return "%DiplomaticMoraleTitle";
				}
			}
			int IDiplomaticMoraleDetailsProvider.MyEmpireIndex
			{
				get
				{
					return this.MyEmpireIndex;
				}
			}
			int IDiplomaticMoraleDetailsProvider.OtherEmpireIndex
			{
				get
				{
					return this.OtherEmpireIndex;
				}
			}
			public string GameplayOrientationHint;
			public int MyEmpireIndex = -1;
			public int OtherEmpireIndex = -1;
		}
	}
}

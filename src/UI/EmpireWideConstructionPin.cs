/*
 * A map pin for one empire-wide construction. It shows the constructible portrait and tooltip, a
 * participant count, either remaining turns or invested progress, and a toggle whose tooltip lists
 * the current failures. Identity is the definition name plus the tile index. Refresh reads the
 * live entry from the game snapshot at PresentationInfoIndex rather than the copy given to Bind.
 * Bind resets the two change-tracking fields, so the first Refresh after binding rebuilds the
 * toggle tooltip.
 */
using System;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class EmpireWideConstructionPin : Pin<EmpireWideConstructionInfo>
	{
		public event Action<EmpireWideConstructionPin, bool> Switch;
		[SerializeField]
		private ConstructibleItemPortrait constructibleItemPortrait;
		[SerializeField]
		private UITooltip constructibleTooltip;
		[SerializeField]
		private LinearGauge progressGauge;
		[SerializeField]
		private UILabel turnsCount;
		[SerializeField]
		private UILabel participantsCount;
		[SerializeField]
		private UIAnimatorComponent progressAnimator;
		[SerializeField]
		private UITransform noParticipantPip;
		[SerializeField]
		private UITransform pinLine;

		[SerializeField]
		private UIToggle toggle;
		[SerializeField]
		private UITooltip toggleTooltip;
		/// <summary>
		/// One target object reused across bindings: Bind fills it from the info and Unbind clears
		/// it.
		/// </summary>
		private ConstructibleItemTooltipTarget constructibleTooltipTarget = new ConstructibleItemTooltipTarget();
		/// <summary>
		/// Failure flags and participant count from the last tooltip rebuild. The count starts at
		/// -1, which no real count (0 or more) equals, so a rebuild is forced.
		/// </summary>
		private UInt64 lastFailures;
		private Int32 lastNumberOfParticipants = -1;
		public UITransform PinLine => this.pinLine;
		public void SetState(Boolean isToggled)
		{
			this.toggle.State = isToggled;
		}
		public override void Bind(EmpireWideConstructionInfo empireWideConstructionInfo)
		{
			base.Bind(empireWideConstructionInfo);
			this.constructibleTooltipTarget.Refresh(ref empireWideConstructionInfo);
			this.constructibleTooltip.Bind(TooltipUtils.Constructible, this.constructibleTooltipTarget, null);
			this.lastFailures = 0UL;
			this.lastNumberOfParticipants = -1;
		}
		public override void Unbind()
		{
			this.constructibleTooltip.Unbind(true);
			this.constructibleTooltipTarget.Clear();
			base.Unbind();
		}
		public override Boolean IsBoundTo(EmpireWideConstructionInfo empireWideConstructionInfo)
		{
			return this.PresentationInfo.Definition.Name == empireWideConstructionInfo.Definition.Name && this.PresentationInfo.TileIndex == empireWideConstructionInfo.TileIndex;
		}
		protected override void Load()
		{
			this.toggle.LoadIfNecessary();
			base.Load();
			this.toggle.Switch += this.Toggle_Switch;
		}
		protected override void Unload()
		{
			this.toggle.Switch -= this.Toggle_Switch;
			base.Unload();
		}
		protected override void Refresh()
		{
			base.Refresh();
			// A reference into the snapshot array, so every value below is the current snapshot
			// data, not the bound copy.
			ref EmpireWideConstructionInfo constructionInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo.Data[this.PresentationInfoIndex];
			this.constructibleItemPortrait.Refresh(constructionInfo.Definition);
			this.constructibleItemPortrait.ConstructibleTexture = Utils.DataUtils.GetImage(constructionInfo.Definition.Name, Helpers.DataUtils.ImageSize.Small);
			// Hides the portrait image when no small image exists for the definition name.
			this.constructibleItemPortrait.HideConstructibleImage = !this.constructibleItemPortrait.ConstructibleTexture.IsDefined;
			Boolean hasFailures = constructionInfo.FailureFlags != ConstructionFailureFlags.None;
			// A null participation list counts as zero participants.
			Int32 participantCount = (constructionInfo.SettlementParticipationIndices != null) ? constructionInfo.SettlementParticipationIndices.Count : 0;
			Boolean hasParticipants = participantCount > 0;
			this.participantsCount.UITransform.VisibleSelf = hasParticipants;
			this.participantsCount.Text = participantCount.ToString();
			// While visible, the animator plays forward or reversed depending on participants.
			// Otherwise it pauses and jumps to ratio 1 (participants) or 0 (none), so it is
			// already in the right end state when shown.
			if (this.Visibility == VisibilityState.Visible)
			{
				this.progressAnimator.IsReversed = !hasParticipants;
				this.progressAnimator.Play();
			}
			else
			{
				this.progressAnimator.Pause();
				this.progressAnimator.ResetAtRatio(hasParticipants ? 1f : 0f, true);
			}
			// Only one of the two widgets is updated per pass; the other keeps whatever value it
			// last had.
			if (hasParticipants)
			{
				this.turnsCount.Text = Utils.FormatUtils.FormatDuration(constructionInfo.NumberOfRemainingProductionTurn, true);
			}
			else
			{
				this.progressGauge.MainValue = (Single)constructionInfo.ProductionInvestedInPercent;
			}
			// Any failure flag makes the toggle non-interactive and hides the no-participant pip.
			this.toggle.UITransform.InteractiveSelf = !hasFailures;
			this.noParticipantPip.VisibleSelf = !hasFailures;
			// Rebuilds the localized tooltip only when the flags or the count changed, not on
			// every Refresh.
			if (this.lastFailures != (UInt64)constructionInfo.FailureFlags || this.lastNumberOfParticipants != participantCount)
			{
				this.lastFailures = (UInt64)constructionInfo.FailureFlags;
				this.lastNumberOfParticipants = participantCount;
				// The length-1 parameter array is shared, so it is filled just before Localize
				// reads it, with the count as both float and string.
				Utils.TextUtils.LocalizationParametersByLength[1][0] = new LocalizedStringParameter
				{
					FloatValue = (Single)participantCount,
					StringValue = participantCount.ToString()
				};
				// The shared builder is cleared, then gets the description followed by the
				// translated failures.
				Utils.GameUtils.StringBuilder.Clear();
				Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.Localize("%EmpireWideConstructionPinToggleDescription", Utils.TextUtils.LocalizationParametersByLength[1]));
				FailureUtils.GenerateFailures(constructionInfo.FailureFlags).Translate(Utils.GameUtils.StringBuilder, true);
				this.toggleTooltip.Message = Utils.GameUtils.StringBuilder.ToString();
			}
		}
		private void Toggle_Switch(IUIToggle toggle, Boolean state)
		{
			// Unlike the diplomatic pins, this event also carries the toggle's new state.
			this.Switch?.Invoke(this, state);
		}
	}
}

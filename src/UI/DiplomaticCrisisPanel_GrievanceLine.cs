/*
 * Shows one grievance as a row. Bind fills the content that depends on which grievance it is: the
 * label, the tooltip, the tutorial tags and the vassal portrait. Refresh updates the state that
 * changes each turn: the picto, the obsolete markers, the remaining-turns gauge and the style
 * tags. Bind must come before Refresh, because Refresh reads the maxDuration that Bind stores.
 * Unbind hides the row and resets its identity. Toggling the row raises Switched with the bound
 * grievance index, and the focus button centers the camera on the tile that Refresh last stored.
 */
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class DiplomaticCrisisPanel_GrievanceLine : UIComponent
	{
		/// <summary>
		/// Raised from Toggle_Switch with the pool allocation index stored by Bind and the toggle's
		/// new state.
		/// </summary>
		public event Action<int, bool> Switched;

		[SerializeField]
		private UIButton focusButton;

		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UIImage obsoleteArrow;

		[SerializeField]
		private UIImage obsoletePicto;

		[SerializeField]
		private UILabel label;

		[SerializeField]
		private UITransform turnsGaugeGroup;

		[SerializeField]
		private UITransform turnsGaugeFill;

		[SerializeField]
		private UITransform turnsGaugeMark;

		[SerializeField]
		private UILabel turnLabel;

		[SerializeField]
		private UIToggle toggle;

		[SerializeField]
		private UITooltip tooltip;

		[SerializeField]
		private UITransform vassalPortraitTransform;

		[SerializeField]
		private UIImage vassalPicto;

		[SerializeField]
		private UIRoundImage vassalBackground;

		[SerializeField]
		private UITooltip vassalTooltip;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;

		private TitleAndDescription tooltipTarget = new TitleAndDescription();

		/// <summary>
		/// A value of -1 means unbound. Unbind resets this and maxDuration, but
		/// numberOfRemainingTurns and tileIndex keep their values until the next Refresh.
		/// </summary>
		private int grievanceIndex = -1;

		/// <summary>
		/// Computed by Refresh and read by the panel's sort order.
		/// </summary>
		private int numberOfRemainingTurns = -1;

		private int maxDuration = -1;

		/// <summary>
		/// Tile that the focus button centers on. The button is hidden while this is negative.
		/// </summary>
		private int tileIndex = -1;

		public int GrievanceIndex => grievanceIndex;

		public bool State
		{
			get
			{
				return toggle.State;
			}
			set
			{
				toggle.State = value;
			}
		}

		public int NumberOfRemainingTurn => numberOfRemainingTurns;

		public void Bind(ref DiplomaticGrievanceInfo grievanceInfo)
		{
			grievanceIndex = grievanceInfo.PoolAllocationIndex;
			maxDuration = grievanceInfo.MaxDuration;
			label.Text = GameUtils.Diplomacy.LocalizeGrievanceBriefDescription(ref grievanceInfo);
			// When the grievance type has no UI mapper, the title falls back to error text built
			// from the enum name.
			tooltipTarget.Title = DataUtils.EnumUIMappers.GetEnumUIMapper(grievanceInfo.GrievanceType)?.Title ?? TextUtils.ErrorText(grievanceInfo.GrievanceType.ToString());
			tooltipTarget.Description = GameUtils.Diplomacy.LocalizeGrievanceCause(ref grievanceInfo);
			tooltipTarget.DebugInfo = $"{grievanceInfo.GrievanceType.ToString()} ({grievanceInfo.Category.ToString()}) - [turn] {grievanceInfo.TurnWhenObserved}";
			tooltip.Bind(Cyrotor.Mercury.UI.Helpers.TooltipUtils.TitleAndDescription, tooltipTarget, null);
			// Tutorial tags are only set when the stamp is loaded. They mark whether the grievance
			// belongs to the local empire or to another one.
			if (Stamp.IsLoaded)
			{
				Stamp.ClearTags();
				if (grievanceInfo.MyEmpireIndex == Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
				{
					Stamp.AddTag(TutorialTags.DiplomacyLocalEmpireTag);
				}
				else
				{
					Stamp.AddTag(TutorialTags.DiplomacyOtherEmpireTag);
				}
			}
			int originalOffenderIndex = grievanceInfo.OriginalOffenderIndex;
			// A negative offender index hides the vassal portrait. Otherwise the tooltip key
			// depends on whose grievance this is: the local empire's grievance uses the "other
			// vassal" text, and any other grievance uses the "local vassal" text.
			if (originalOffenderIndex >= 0)
			{
				vassalPortraitTransform.VisibleSelf = true;
				vassalPicto.Texture = GameUtils.GetEmpireIcon(originalOffenderIndex);
				vassalBackground.Color = GameUtils.GetEmpireColor(originalOffenderIndex);
				if (grievanceInfo.MyEmpireIndex == Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
				{
					vassalTooltip.Message = TextUtils.StartLocalize("%DiplomaticGrievanceOtherVassalIsResponsible").AddParam(GameUtils.GetEmpireName(originalOffenderIndex), false)
						.Translate(null);
				}
				else
				{
					vassalTooltip.Message = TextUtils.StartLocalize("%DiplomaticGrievanceLocalVassalIsResponsible").AddParam(GameUtils.GetEmpireName(originalOffenderIndex), false)
						.Translate(null);
				}
			}
			else
			{
				vassalPortraitTransform.VisibleSelf = false;
			}
			// The row is made visible only after all of its content is set.
			UITransform.VisibleSelf = true;
		}

		/// <summary>
		/// The label and the portrait are not cleared here; the next Bind overwrites them.
		/// </summary>
		public void Unbind()
		{
			UITransform.VisibleSelf = false;
			if (Stamp.IsLoaded)
			{
				Stamp.ClearTags();
			}
			tooltip.Unbind();
			vassalTooltip.Unbind();
			grievanceIndex = -1;
			maxDuration = -1;
		}

		public void Refresh(ref DiplomaticGrievanceInfo grievanceInfo, bool isValid)
		{
			tileIndex = grievanceInfo.TileIndex;
			focusButton.UITransform.VisibleSelf = tileIndex >= 0;
			picto.Texture = GameUtils.Diplomacy.GetGrievancePicto(grievanceInfo.Category, isValid);
			picto.enabled = picto.TextureRef.IsDefined;
			obsoleteArrow.UITransform.VisibleSelf = !isValid;
			obsoletePicto.UITransform.VisibleSelf = !isValid;
			// Remaining turns are maxDuration minus the turns elapsed since the grievance was
			// observed. For example, a max of 10 observed on turn 20 and read on turn 25 gives 10
			// - 5 = 5. When maxDuration is negative, the result is -1.
			numberOfRemainingTurns = ((maxDuration >= 0) ? (maxDuration - (Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.CurrentTurn - grievanceInfo.TurnWhenObserved)) : (-1));
			// Requiring at least 1 keeps the division below from ever being by zero. A maxDuration
			// of 0 hides the gauge and takes the else branch.
			bool hasDuration = maxDuration >= 1;
			turnsGaugeGroup.VisibleSelf = hasDuration;
			if (hasDuration)
			{
				// With 5 of 10 turns left, the ratio is 0.5 and the fill's left anchor is set to
				// 0.5. The mark is hidden only while no turn has elapsed.
				float remainingRatio = (float)numberOfRemainingTurns / (float)maxDuration;
				turnsGaugeFill.LeftAnchor = turnsGaugeGroup.LeftAnchor.SetPercent(1f - remainingRatio);
				turnsGaugeMark.VisibleSelf = numberOfRemainingTurns != maxDuration;
				turnLabel.Text = FormatUtils.FormatDuration(numberOfRemainingTurns);
			}
			else
			{
				// Without a duration, FormatDuration receives int.MaxValue instead of a turn
				// count.
				turnLabel.Text = FormatUtils.FormatDuration(int.MaxValue);
			}
			// The tags are cleared before Obsolete is re-added, so a grievance that becomes valid
			// again loses the obsolete style.
			styleTagsListeners.ClearTags(false, false);
			if (!isValid)
			{
				styleTagsListeners.AddTag(Cyrotor.Mercury.UI.Helpers.StyleAdditionalTagsIdentifiers.Obsolete, false, false);
			}
			styleTagsListeners.ApplyTags(false);
		}

		/// <summary>
		/// The child controls are loaded before base.Load and before their events are subscribed.
		/// Unload removes the same handlers.
		/// </summary>
		protected override void Load()
		{
			toggle.LoadIfNecessary();
			focusButton.LoadIfNecessary();
			base.Load();
			toggle.Switch += Toggle_Switch;
			focusButton.LeftClick += FocusButton_LeftClick;
			styleTagsListeners.Reload();
		}

		protected override void Unload()
		{
			styleTagsListeners.Unload();
			toggle.Switch -= Toggle_Switch;
			focusButton.LeftClick -= FocusButton_LeftClick;
			base.Unload();
		}

		private void Toggle_Switch(IUIToggle source, bool state)
		{
			// The tutorial controller is notified before listeners receive Switched.
			Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref Stamp);
			this.Switched?.Invoke(grievanceIndex, state);
		}

		private void FocusButton_LeftClick(IUIButton source)
		{
			// Uses the tileIndex from the last Refresh. The button is only visible when that index
			// is non-negative.
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CenterCameraAt(tileIndex, DiplomaticScreen.FocusCameraPosition);
		}
	}
}

/*
 * Specializes the belief influence pin for culture, reading the society cursor snapshot and
 * treating each belief index as an empire index for icons and colors. Refresh also drives a
 * contestant bubble. The tooltip is built in a shared string builder from up to three localized
 * sentences, for the influencer, the contestant and the owner, followed by a click instruction.
 * Switching the pin selects or clears its territory on the current society cursor.
 */
using Cyrotor.Extensions;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class CultureInfluencePin : BeliefInfluencePin
	{
		public override BaseBeliefSnapshotData BeliefSnapshotData
		{
			get
			{
				return Snapshots.SocietyCursorSnapshot.PresentationData;
			}
		}

		public override UITexture GetOwnerPicto(int beliefIndex)
		{
			// The belief index is passed straight through as the empire index; the icon is never
			// masked.
			return GameUtils.GetEmpireIcon(beliefIndex, Simulation.ArmyFlags.None, false);
		}

		public override Color GetOwnerColor(int beliefIndex)
		{
			return GameUtils.GetEmpireColor(beliefIndex, base.OwnerColor, false);
		}

		public override Color GetSectorColor(int beliefIndex)
		{
			return GameUtils.GetEmpireColor(beliefIndex, base.SectorColor, false);
		}

		public override void Bind(TerritoryBeliefInfo presentationInfo)
		{
			base.Bind(presentationInfo);
		}

		public override void Unbind()
		{
			base.Unbind();
		}

		protected override void Refresh()
		{
			base.Refresh();
			int territoryIndex = this.BeliefSnapshotData.TerritoryIndex;
			// A territory counts as selected when the snapshot's TerritoryIndex is 0 or more.
			bool hasSelectedTerritory = territoryIndex >= 0;
			bool showBubble = false;
			showBubble |= this.bubble.RefreshContestant(ref this.BeliefSnapshotData.BeliefInfoPerTerritory.Data[base.PresentationInfoIndex]);
			// The bubble shows only when the contestant refresh reports something to show and no
			// territory is selected. With territory 4 selected, for example, the bubble stays
			// hidden whatever the contestant state.
			showBubble &= !hasSelectedTerritory;
			// The visibility change is instant, except while the pin itself is in its visible
			// transition.
			this.bubble.UpdateVisibility(showBubble, base.Visibility != Cyrotor.UI.UIAbstractShowable.VisibilityState.VisibleTransition);
		}

		protected override void RefreshTooltip(UITooltip tooltip)
		{
			int beliefCount = Snapshots.SocietyCursorSnapshot.PresentationData.BeliefCount;
			int influencerBeliefIndex = this.PresentationInfo.InfluencerBeliefIndex;
			int contestantBeliefIndex = this.PresentationInfo.ContestantBeliefIndex;
			int ownerBeliefIndex = this.PresentationInfo.OwnerBeliefIndex;
			// The builder is shared, so it is cleared before this tooltip is assembled.
			GameUtils.StringBuilder.Clear();
			LocalizedStringParameter[] parameters = null;
			bool hasInfluencer = influencerBeliefIndex >= 0;
			if (hasInfluencer)
			{
				string empireName = GameUtils.GetEmpireName(influencerBeliefIndex, EmpireColor.Foreground, false, false);
				// Relative influences sit in one flat array with beliefCount entries per
				// territory. With 8 beliefs, pin index 2 and belief 3, the index is 8 * 2 + 3 =
				// 19.
				int influencerInfluenceIndex = beliefCount * base.PresentationInfoIndex + influencerBeliefIndex;
				FixedPoint influencerInfluence = Snapshots.SocietyCursorSnapshot.PresentationData.BeliefRelativeInfluencesOnTerritories[influencerInfluenceIndex];
				string hoveredAmount = FormatUtils.FormatAmount(influencerInfluence, false, Rounding.Default, false, 0, true);
				// The parameter array comes from a shared set keyed by length, so each block
				// overwrites its slots before localizing.
				parameters = Utils.TextUtils.LocalizationParametersByLength[2];
				parameters[0] = new LocalizedStringParameter
				{
					StringValue = empireName
				};
				parameters[1] = new LocalizedStringParameter
				{
					StringValue = hoveredAmount
				};
				Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);
				GameUtils.StringBuilder.Append(UIServiceAccessManager.LocalizationService.Localize("%CultureInfluencePinInfluencerDescription", string.Concat(new string[]
				{
					"This Territory is currently part of ",
					empireName,
					"'s Sphere of Influence: this Empire has a ",
					hoveredAmount,
					" hold over the Territory"
				}), parameters));
			}
			bool hasContestant = contestantBeliefIndex >= 0;
			if (hasContestant)
			{
				string contestantName = GameUtils.GetEmpireName(contestantBeliefIndex, EmpireColor.Foreground, false, false);
				int numberOfTurnBeforeConversion = this.PresentationInfo.NumberOfTurnBeforeConversion;
				parameters = Utils.TextUtils.LocalizationParametersByLength[2];
				parameters[0] = new LocalizedStringParameter
				{
					StringValue = contestantName
				};
				// The turn count is passed both as text and as a float value.
				parameters[1] = new LocalizedStringParameter
				{
					StringValue = numberOfTurnBeforeConversion.ToString(),
					FloatValue = (float)numberOfTurnBeforeConversion
				};
				Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);
				GameUtils.StringBuilder.AppendInNewLine(UIServiceAccessManager.LocalizationService.Localize("%CultureInfluencePinContestantDescription", string.Format("{0} has recently became the most influential in this Territory. The Integration of its population will be completed in {1}.", contestantName, numberOfTurnBeforeConversion), parameters), "\n");
			}
			// The owner sentence appears only when the owner is a major empire and is not already
			// named as the influencer.
			bool showOwner = ownerBeliefIndex >= 0 && ownerBeliefIndex < Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires && influencerBeliefIndex != ownerBeliefIndex;
			if (showOwner)
			{
				string ownerName = GameUtils.GetEmpireName(ownerBeliefIndex, EmpireColor.Foreground, false, false);
				int ownerInfluenceIndex = beliefCount * base.PresentationInfoIndex + ownerBeliefIndex;
				FixedPoint ownerInfluence = Snapshots.SocietyCursorSnapshot.PresentationData.BeliefRelativeInfluencesOnTerritories[ownerInfluenceIndex];
				string ownerAmount = FormatUtils.FormatAmount(ownerInfluence, false, Rounding.Default, false, 0, true);
				parameters = Utils.TextUtils.LocalizationParametersByLength[2];
				parameters[0] = new LocalizedStringParameter
				{
					StringValue = ownerName
				};
				parameters[1] = new LocalizedStringParameter
				{
					StringValue = ownerAmount
				};
				Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref parameters);
				GameUtils.StringBuilder.AppendInNewLine(UIServiceAccessManager.LocalizationService.Localize("%CultureInfluencePinOwnerDescription", string.Concat(new string[]
				{
					"The Territory's owner, ",
					ownerName,
					", has a ",
					ownerAmount,
					" hold."
				}), parameters), "\n");
			}
			// Two line breaks separate any description from the instructions; with no description,
			// the instructions stand alone.
			bool hasDescription = GameUtils.StringBuilder.Length > 0;
			if (hasDescription)
			{
				GameUtils.StringBuilder.AppendLine();
				GameUtils.StringBuilder.AppendLine();
			}
			parameters = Utils.TextUtils.LocalizationParametersByLength[1];
			parameters[0] = new LocalizedStringParameter
			{
				StringValue = InputUtils.GetActivateOrSelectSymbol()
			};
			GameUtils.StringBuilder.Append(UIServiceAccessManager.LocalizationService.Localize("%CultureInfluencePinInstructions", "(click) to see a breakdown of the Empires which are attempting to gain a hold over that Territory.", parameters));
			tooltip.Message = GameUtils.StringBuilder.ToString();
		}

		/// <summary>
		/// Switching on sets the cursor's selected territory to this pin's index, and switching off
		/// sets it to -1. The current cursor is cast to SocietyCursor for this.
		/// </summary>
		protected override void OnSwitched(bool state)
		{
			(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as SocietyCursor).SetSelectedTerritoryIndex(state ? base.PresentationInfoIndex : -1);
		}

		[SerializeField]
		private CultureInfluencePin_Bubble bubble;
	}
}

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
	/// <summary>
	/// Culture variant of the belief influence pin, where belief indices are used directly as
	/// empire indices for icon, color and name.
	/// </summary>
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
			// A valid territory index means a territory is selected in the society cursor; the
			// contestant bubble is then hidden whatever RefreshContestant returns.
			int territoryIndex = this.BeliefSnapshotData.TerritoryIndex;
			bool flag = territoryIndex >= 0;
			bool flag2 = false;
			flag2 |= this.bubble.RefreshContestant(ref this.BeliefSnapshotData.BeliefInfoPerTerritory.Data[base.PresentationInfoIndex]);
			flag2 &= !flag;
			// The bubble appears instantly except while the pin is in its own show transition, so
			// it animates together with the pin.
			this.bubble.UpdateVisibility(flag2, base.Visibility != Cyrotor.UI.UIAbstractShowable.VisibilityState.VisibleTransition);
		}

		protected override void RefreshTooltip(UITooltip tooltip)
		{
			int beliefCount = Snapshots.SocietyCursorSnapshot.PresentationData.BeliefCount;
			int influencerBeliefIndex = this.PresentationInfo.InfluencerBeliefIndex;
			int contestantBeliefIndex = this.PresentationInfo.ContestantBeliefIndex;
			int ownerBeliefIndex = this.PresentationInfo.OwnerBeliefIndex;
			GameUtils.StringBuilder.Clear();
			LocalizedStringParameter[] array = null;
			bool flag = influencerBeliefIndex >= 0;
			if (flag)
			{
				string empireName = GameUtils.GetEmpireName(influencerBeliefIndex, EmpireColor.Foreground, false, false);
				// Influences are stored flat, one row per territory with beliefCount entries. With
				// 4 beliefs, territory 2 and empire 1, the index is 4 × 2 + 1 = 9.
				int num = beliefCount * base.PresentationInfoIndex + influencerBeliefIndex;
				FixedPoint fixedPoint = Snapshots.SocietyCursorSnapshot.PresentationData.BeliefRelativeInfluencesOnTerritories[num];
				string hoveredAmount = FormatUtils.FormatAmount(fixedPoint, false, Rounding.Default, false, 0, true);
				// The parameter arrays come from a shared pool by length and are overwritten for
				// each paragraph; each one is used at once by Localize before being reused.
				array = Utils.TextUtils.LocalizationParametersByLength[2];
				array[0] = new LocalizedStringParameter
				{
					StringValue = empireName
				};
				array[1] = new LocalizedStringParameter
				{
					StringValue = hoveredAmount
				};
				Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref array);
				GameUtils.StringBuilder.Append(UIServiceAccessManager.LocalizationService.Localize("%CultureInfluencePinInfluencerDescription", string.Concat(new string[]
				{
					"This Territory is currently part of ",
					empireName,
					"'s Sphere of Influence: this Empire has a ",
					hoveredAmount,
					" hold over the Territory"
				}), array));
			}
			bool flag2 = contestantBeliefIndex >= 0;
			if (flag2)
			{
				string empireName2 = GameUtils.GetEmpireName(contestantBeliefIndex, EmpireColor.Foreground, false, false);
				int numberOfTurnBeforeConversion = this.PresentationInfo.NumberOfTurnBeforeConversion;
				array = Utils.TextUtils.LocalizationParametersByLength[2];
				array[0] = new LocalizedStringParameter
				{
					StringValue = empireName2
				};
				array[1] = new LocalizedStringParameter
				{
					StringValue = numberOfTurnBeforeConversion.ToString(),
					FloatValue = (float)numberOfTurnBeforeConversion
				};
				Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref array);
				GameUtils.StringBuilder.AppendInNewLine(UIServiceAccessManager.LocalizationService.Localize("%CultureInfluencePinContestantDescription", string.Format("{0} has recently became the most influential in this Territory. The Integration of its population will be completed in {1}.", empireName2, numberOfTurnBeforeConversion), array), "\n");
			}
			// The owner paragraph is only for major empires, and it is left out when the owner is
			// also the influencer so the same hold is not stated twice.
			bool flag3 = ownerBeliefIndex >= 0 && ownerBeliefIndex < Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires && influencerBeliefIndex != ownerBeliefIndex;
			if (flag3)
			{
				string empireName3 = GameUtils.GetEmpireName(ownerBeliefIndex, EmpireColor.Foreground, false, false);
				int num2 = beliefCount * base.PresentationInfoIndex + ownerBeliefIndex;
				FixedPoint fixedPoint2 = Snapshots.SocietyCursorSnapshot.PresentationData.BeliefRelativeInfluencesOnTerritories[num2];
				string hoveredAmount2 = FormatUtils.FormatAmount(fixedPoint2, false, Rounding.Default, false, 0, true);
				array = Utils.TextUtils.LocalizationParametersByLength[2];
				array[0] = new LocalizedStringParameter
				{
					StringValue = empireName3
				};
				array[1] = new LocalizedStringParameter
				{
					StringValue = hoveredAmount2
				};
				Cyrotor.Mercury.UI.Helpers.TextUtils.SetParametersAsVariableFormat(ref array);
				GameUtils.StringBuilder.AppendInNewLine(UIServiceAccessManager.LocalizationService.Localize("%CultureInfluencePinOwnerDescription", string.Concat(new string[]
				{
					"The Territory's owner, ",
					empireName3,
					", has a ",
					hoveredAmount2,
					" hold."
				}), array), "\n");
			}
			// A blank line divides the description from the click instructions, but only if some
			// description was written.
			bool flag4 = GameUtils.StringBuilder.Length > 0;
			if (flag4)
			{
				GameUtils.StringBuilder.AppendLine();
				GameUtils.StringBuilder.AppendLine();
			}
			array = Utils.TextUtils.LocalizationParametersByLength[1];
			array[0] = new LocalizedStringParameter
			{
				StringValue = InputUtils.GetActivateOrSelectSymbol()
			};
			GameUtils.StringBuilder.Append(UIServiceAccessManager.LocalizationService.Localize("%CultureInfluencePinInstructions", "(click) to see a breakdown of the Empires which are attempting to gain a hold over that Territory.", array));
			tooltip.Message = GameUtils.StringBuilder.ToString();
		}

		/// <summary>
		/// Switching on selects this territory in the society cursor and switching off clears it
		/// with -1; this assumes the current cursor is a SocietyCursor.
		/// </summary>
		protected override void OnSwitched(bool state)
		{
			(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as SocietyCursor).SetSelectedTerritoryIndex(state ? base.PresentationInfoIndex : -1);
		}

		[SerializeField]
		private CultureInfluencePin_Bubble bubble;
	}
}

/*
 * Shows one diplomatic action as a labelled button whose tooltip explains the action's effects and
 * why it cannot be used. Bind fixes the action, sets the label and attaches the tooltip to a
 * private TooltipTarget. Refresh then fills that target from the passed DiplomaticActionInfo and
 * the diplomatic snapshots: description text, morale, money and influence changes, failure
 * reasons, badges, and the current and resulting state and agreements. The button is interactive
 * only while the action has no failure flags. Unbind detaches the tooltip, hides the item and
 * clears the action, and a click forwards the action through OnClick.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;
using FormatUtils = Cyrotor.Mercury.UI.Helpers.FormatUtils;
using GameUtils = Cyrotor.Mercury.UI.Helpers.GameUtils;
using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class DiplomaticScreen_ActionItem : UIComponent
	{
		/// <summary>
		/// Object the tooltip renders. It exposes the current and resulting state type, agreements
		/// and badges through the provider interfaces, and returns the agreement members by
		/// reference so readers see the stored structs themselves.
		/// </summary>
		private class TooltipTarget : TitleAndDescription, IDiplomaticStateTypeUpdateProvider, IDiplomaticStateTypeProvider, IDiplomaticAgreementsUpdatesProvider, IDiplomaticAgreementsProvider, IDiplomaticBadgesUpdateProvider, IDiplomaticBadgesProvider
		{
			public DiplomaticStateType StateType;

			public DiplomaticStateType StateTypeUpdate;

			public Agreements Agreements;

			public Agreements AgreementsUpdates;

			/// <summary>
			/// Both badge arrays hold six entries, matching the six-element copies made in Refresh.
			/// </summary>
			public int[] Badges = new int[6];

			public int[] BadgesUpdates = new int[6];

			DiplomaticStateType IDiplomaticStateTypeProvider.StateType => StateType;

			DiplomaticStateType IDiplomaticStateTypeUpdateProvider.StateTypeUpdate => StateTypeUpdate;

			ref Agreements IDiplomaticAgreementsProvider.Agreements => ref Agreements;

			ref Agreements IDiplomaticAgreementsUpdatesProvider.AgreementsUpdates => ref AgreementsUpdates;

			int[] IDiplomaticBadgesProvider.Badges => Badges;

			int[] IDiplomaticBadgesUpdateProvider.BadgesUpdates => BadgesUpdates;
		}

		/// <summary>
		/// Failure flags combined into one mask. When a mask like this is passed to
		/// DiplomaticScreen_ActionItemsGroup.Refresh, any action carrying one of these flags is
		/// left out of the row instead of being shown as a disabled button.
		/// </summary>
		public static readonly DiplomaticActionFailureFlags DiscardingFailureFlags = DiplomaticActionFailureFlags.TargetedEmpireIsDead | DiplomaticActionFailureFlags.AnActiveDiplomaticDealMustBeAvailable | DiplomaticActionFailureFlags.YouAreAlreadyInTheDesiredStateType | DiplomaticActionFailureFlags.YouAreAlreadyDeclaringFormalWar | DiplomaticActionFailureFlags.YouAreNotFormaAlliantWithAlliantAssignedToTheMajorVictoryType | DiplomaticActionFailureFlags.YouCannotHaveAnyAllianceRight | DiplomaticActionFailureFlags.YouAreAlreadyInAnyMasterSlaveRelation | DiplomaticActionFailureFlags.YouAreInWarAndCannotProposeWhileAtWar | DiplomaticActionFailureFlags.YouAreNotOnPeaceWithThisEmpire;

		private TooltipTarget tooltipTarget = new TooltipTarget();

		/// <summary>
		/// DiplomaticAction.Max stands for no bound action: it is the starting value and Unbind
		/// restores it. The group's reuse search compares against the DiplomaticAction property.
		/// </summary>
		private DiplomaticAction diplomaticAction = DiplomaticAction.Max;

		[SerializeField]
		private UILabel label;

		[SerializeField]
		private UIButton button;

		[SerializeField]
		private UITooltip tooltip;

		public DiplomaticAction DiplomaticAction => diplomaticAction;

		public event Action<DiplomaticAction> OnClick;

		/// <summary>
		/// Must run before Refresh, which reads diplomaticAction to pick the mapper and the tooltip
		/// cases. If no mapper is found, the label shows error text built from the enum name. The
		/// tooltip is bound to the same tooltipTarget that Refresh fills later.
		/// </summary>
		public void Bind(DiplomaticAction diplomaticAction)
		{
			this.diplomaticAction = diplomaticAction;
			DiplomaticActionUIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper<DiplomaticActionUIMapper>(diplomaticAction);
			label.Text = enumUIMapper?.GetActionButtonLabel() ?? TextUtils.ErrorText(diplomaticAction.ToString());
			tooltip.Bind(TooltipUtils.DiplomaticAction, tooltipTarget);
			base.UITransform.VisibleSelf = true;
			// When the tutorial stamp is loaded, its tags are replaced by the action's tutorial
			// tag, if it has one, and the tutorial window is refreshed so it can react to the new
			// button.
			if (Stamp.IsLoaded)
			{
				Stamp.ClearTags();
				StaticString diplomaticActionStaticString = TutorialHelper.GetDiplomaticActionStaticString(diplomaticAction);
				if (diplomaticActionStaticString != StaticString.Empty)
				{
					Stamp.AddTag(diplomaticActionStaticString);
				}
				Presentation.Presentation.PresentationTutorialController.ForceRefreshTutorialWindow();
			}
		}

		public void Unbind()
		{
			tooltip.Unbind();
			base.UITransform.VisibleSelf = false;
			diplomaticAction = DiplomaticAction.Max;
			// Clearing the tags mirrors Bind, so a released item stops carrying the tutorial tag
			// of the action it used to show.
			if (Stamp.IsLoaded)
			{
				Stamp.ClearTags();
				Presentation.Presentation.PresentationTutorialController.ForceRefreshTutorialWindow();
			}
		}

		/// <summary>
		/// Builds the tooltip text in the shared GameUtils.StringBuilder, so the builder is cleared
		/// first and read out into Description before anything else uses it. Each optional part
		/// calls AppendLine before its own text, so the description never starts with a blank line.
		/// </summary>
		public void Refresh(ref DiplomaticActionInfo diplomaticActionInfo)
		{
			DiplomaticActionUIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper<DiplomaticActionUIMapper>(diplomaticAction);
			GameUtils.StringBuilder.Clear();
			ref readonly DiplomaticRelationDetailInfo relationDetails = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
			if (enumUIMapper != null)
			{
				tooltipTarget.Title = enumUIMapper.Title;
				switch (diplomaticAction)
				{
				case DiplomaticAction.RequestCooperationTreaty:
				case DiplomaticAction.RequestLimitedDefensivePactTreaty:
				case DiplomaticAction.RequestDefensivePactTreaty:
				case DiplomaticAction.Request_VassalageAnswer:
				{
					TextUtils.StartLocalize(enumUIMapper.Description).Translate(GameUtils.StringBuilder);
					ref readonly TreatyInfo treatyInfo = ref relationDetails.TreatyInfo;
					// A refusal line is added only when the relation's treaty has the type this
					// action asks for and its proposition is still waiting for signatures. The
					// empire named in that line is the one that still has to sign.
					bool isMatchingTreaty = (diplomaticAction == DiplomaticAction.RequestCooperationTreaty && treatyInfo.TreatyType == TreatyType.Cooperation) || (diplomaticAction == DiplomaticAction.RequestDefensivePactTreaty && treatyInfo.TreatyType == TreatyType.DefensivePact) || (diplomaticAction == DiplomaticAction.RequestLimitedDefensivePactTreaty && treatyInfo.TreatyType == TreatyType.DefendedPact) || (diplomaticAction == DiplomaticAction.Request_VassalageAnswer && treatyInfo.TreatyType == TreatyType.DefensivePact);
					bool isPendingProposition = relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.PendingProposition_ExecutableOnlyIfTwoSidesAccept || relationDetails.TreatyInfo.PropositionInfo.Status == TreatyStatus.PendingProposition_ExecutableOnlyIfThreeSidesAccept;
					if (isMatchingTreaty && isPendingProposition)
					{
						GameUtils.StringBuilder.AppendLine();
						TextUtils.StartLocalize("%DiplomaticPropositionRefusedBy").AddParam(GameUtils.GetEmpireName(treatyInfo.PropositionInfo.EmpireIndexWhoNeedToSign, EmpireColor.MessageLevel_Unknown_Red), asLocalized: false).Translate(GameUtils.StringBuilder);
					}
					break;
				}
				case DiplomaticAction.RequestFullAsymetricalCooperationTreaty:
				case DiplomaticAction.Variation_OfferVassalage:
				{
					// Offering vassalage shows the bribe of the pending agreement upgrade, while
					// the full asymmetrical cooperation request shows the bribe of the treaty
					// proposition.
					FixedPoint bribe = ((diplomaticAction != DiplomaticAction.Variation_OfferVassalage) ? relationDetails.TreatyInfo.PropositionInfo.Bribe : relationDetails.UpgradeAgreementProposition.PropositionInfo.Bribe);
					TextUtils.StartLocalize(enumUIMapper.Description).AddParam(FormatUtils.FormatMoneyCost(bribe), asLocalized: false).Translate(GameUtils.StringBuilder);
					break;
				}
				default:
					TextUtils.StartLocalize(enumUIMapper.Description).Translate(GameUtils.StringBuilder);
					break;
				}
			}
			else
			{
				tooltipTarget.Title = TextUtils.ErrorText(diplomaticAction.ToString());
				GameUtils.StringBuilder.Append(TextUtils.ErrorText("Missing DiplomaticActionUIMapper"));
			}
			// Morale changes are signed, with positive meaning a gain. The text shows the absolute
			// value and lets the wording carry the sign: a MoralGain of -3 picks the loss line and
			// prints 3.
			if (diplomaticActionInfo.MoralGain != FixedPoint.Zero)
			{
				bool isMoralGain = diplomaticActionInfo.MoralGain > 0;
				GameUtils.StringBuilder.AppendLine();
				TextUtils.StartLocalize(isMoralGain ? "%DiplomaticActionMyMoralGainDescription" : "%DiplomaticActionMyMoralLossDescription").AddParam(FormatUtils.FormatAmount(FixedPoint.Abs(diplomaticActionInfo.MoralGain))).Translate(GameUtils.StringBuilder, isMoralGain ? "Grants you {0} [Morale]" : "Costs you {0} [Morale]");
			}
			if (diplomaticActionInfo.OtherEmpireMoralGain != FixedPoint.Zero)
			{
				bool isTheirMoralGain = diplomaticActionInfo.OtherEmpireMoralGain > 0;
				GameUtils.StringBuilder.AppendLine();
				TextUtils.StartLocalize(isTheirMoralGain ? "%DiplomaticActionTheirMoralGainDescription" : "%DiplomaticActionTheirMoralLossDescription").AddParam(FormatUtils.FormatAmount(FixedPoint.Abs(diplomaticActionInfo.OtherEmpireMoralGain))).Translate(GameUtils.StringBuilder, isTheirMoralGain ? "Grants them {0} [Morale]" : "Costs them {0} [Morale]");
			}
			// Money and influence are costs, so the sign is reversed. A CostForEmpire of -50 picks
			// the gain line and shows 50, while +50 picks the loss line.
			if (diplomaticActionInfo.CostForEmpire != FixedPoint.Zero)
			{
				bool isMoneyGain = diplomaticActionInfo.CostForEmpire < 0;
				GameUtils.StringBuilder.AppendLine();
				TextUtils.StartLocalize(isMoneyGain ? "%DiplomaticActionMyMoneyGainDescription" : "%DiplomaticActionMyMoneyLossDescription").AddParam(FormatUtils.FormatAmount(FixedPoint.Abs(diplomaticActionInfo.CostForEmpire))).Translate(GameUtils.StringBuilder, isMoneyGain ? "Grants you {0} [MoneyColored]" : "Costs you {0} [MoneyColored]");
			}
			if (diplomaticActionInfo.InfluenceCostForEmpire != FixedPoint.Zero)
			{
				bool isInfluenceGain = diplomaticActionInfo.InfluenceCostForEmpire < 0;
				GameUtils.StringBuilder.AppendLine();
				TextUtils.StartLocalize(isInfluenceGain ? "%DiplomaticActionMyInfluenceGainDescription" : "%DiplomaticActionMyInfluenceLossDescription").AddParam(FormatUtils.FormatAmount(FixedPoint.Abs(diplomaticActionInfo.InfluenceCostForEmpire))).Translate(GameUtils.StringBuilder, isInfluenceGain ? "Grants you {0} [CultureColored]" : "Costs you {0} [CultureColored]");
			}
			tooltipTarget.Description = GameUtils.StringBuilder.ToString();
			// Any failure flag, including one the group did not discard, leaves the button visible
			// but not clickable.
			base.UITransform.InteractiveSelf = diplomaticActionInfo.DiplomaticActionFailureFlags == DiplomaticActionFailureFlags.None;
			int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherEmpireIndex;
			ref DiplomaticRelationSummaryInfo relationSummary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[otherEmpireIndex];
			// The cooldown turn count is read only when the cooldown flag is set; otherwise 0 is
			// passed as that parameter.
			int turnsBeforeCanProposeAgain = 0;
			if ((diplomaticActionInfo.DiplomaticActionFailureFlags & DiplomaticActionFailureFlags.DiplomaticActionOnCooldown) != 0)
			{
				turnsBeforeCanProposeAgain = relationSummary.NumberOfTurnsBeforeCanProposeAgain;
			}
			tooltipTarget.DebugInfo = diplomaticActionInfo.DiplomaticActionFailureFlags.ToString();
			// Failure messages are generated from the flags, and the flags that need a number get
			// one: the morale thresholds for both kinds of war declaration, the money and
			// influence costs, and the remaining cooldown turns. The raw flag text goes to
			// DebugInfo.
			tooltipTarget.Failures = FailureUtils.GenerateFailures(diplomaticActionInfo.DiplomaticActionFailureFlags).AppendParam(DiplomaticActionFailureFlags.SurpriseWarIsNoMoreAllowed, relationSummary.DeclareSurpriseWarMoralThreshold.Format()).AppendParam(DiplomaticActionFailureFlags.FormalWarIsNoMoreAllowed, relationSummary.DeclareFormalWarMoralThreshold.Format()).AppendParam(DiplomaticActionFailureFlags.NotEnoughMoney, diplomaticActionInfo.CostForEmpire.Format()).AppendParam(DiplomaticActionFailureFlags.NotEnoughResearchPower, diplomaticActionInfo.InfluenceCostForEmpire.Format()).AppendParam(DiplomaticActionFailureFlags.DiplomaticActionOnCooldown, FormatUtils.FormatDuration(turnsBeforeCanProposeAgain)).Translate(false);
			// Badges are copied into the target's own arrays. Current badges come from the local
			// empire summary and updated badges come from the action info.
			Array.Copy(Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.Badges, tooltipTarget.Badges, 6);
			Array.Copy(diplomaticActionInfo.Badges, tooltipTarget.BadgesUpdates, 6);
			ref DiplomaticRelationDetailInfo diplomaticRelationDetailInfo = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
			tooltipTarget.StateType = diplomaticRelationDetailInfo.CurrentState;
			tooltipTarget.Agreements = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.Agreements;
			// For treaty and agreement actions, the resulting state and agreements come from
			// precomputed relation tables. For every other action, they come from the action
			// info's destination values.
			switch (diplomaticAction)
			{
			case DiplomaticAction.RequestCooperationTreaty:
				ComputeTooltipInfo(ref diplomaticRelationDetailInfo, TreatyType.Cooperation);
				break;
			case DiplomaticAction.RequestLimitedDefensivePactTreaty:
				ComputeTooltipInfo(ref diplomaticRelationDetailInfo, TreatyType.DefendedPact);
				break;
			case DiplomaticAction.RequestDefensivePactTreaty:
				ComputeTooltipInfo(ref diplomaticRelationDetailInfo, TreatyType.DefensivePact);
				break;
			case DiplomaticAction.RequestFullAsymetricalCooperationTreaty:
				// Uses whatever treaty type the relation already has, so the preview follows the
				// existing treaty.
				ComputeTooltipInfo(ref diplomaticRelationDetailInfo, diplomaticRelationDetailInfo.TreatyInfo.TreatyType);
				break;
			case DiplomaticAction.Offer_AgreementResearch:
				ComputeTooltipInfo(ref diplomaticRelationDetailInfo, AgreementCategory.Research);
				break;
			case DiplomaticAction.Offer_AgreementMaintenance:
				ComputeTooltipInfo(ref diplomaticRelationDetailInfo, AgreementCategory.Maintenance);
				break;
			case DiplomaticAction.Offer_AgreementInfluence:
				ComputeTooltipInfo(ref diplomaticRelationDetailInfo, AgreementCategory.Influence);
				break;
			case DiplomaticAction.Offer_AgreementDefense:
				ComputeTooltipInfo(ref diplomaticRelationDetailInfo, AgreementCategory.War);
				break;
			case DiplomaticAction.Variation_OfferVassalage:
				// Uses the category of the pending agreement upgrade.
				ComputeTooltipInfo(ref diplomaticRelationDetailInfo, diplomaticRelationDetailInfo.UpgradeAgreementProposition.Category);
				break;
			default:
				tooltipTarget.StateTypeUpdate = diplomaticActionInfo.DestinationStateType;
				tooltipTarget.AgreementsUpdates = diplomaticActionInfo.DestinationAgreements;
				break;
			}
		}

		public void SetTooltipAnchor(UITooltipAnchorMode anchorMode)
		{
			tooltip.AnchorMode = anchorMode;
		}

		/// <summary>
		/// The button is loaded before the base component, and the click handler is attached only
		/// after loading. Unload detaches the handler first, which keeps subscriptions balanced
		/// across reloads.
		/// </summary>
		protected override void Load()
		{
			button.LoadIfNecessary();
			base.Load();
			button.LeftClick += Button_LeftClick;
		}

		protected override void Unload()
		{
			button.LeftClick -= Button_LeftClick;
			base.Unload();
		}

		/// <summary>
		/// Looks up the precomputed update by the treaty type's integer value, so that value must
		/// be a valid index into TreatyUpdateInfoPerTreatyType.
		/// </summary>
		private void ComputeTooltipInfo(ref DiplomaticRelationDetailInfo relationDetails, TreatyType treatyType)
		{
			ref TreatyUpdateInfo treatyUpdateInfo = ref relationDetails.TreatyUpdateInfoPerTreatyType[(int)treatyType];
			tooltipTarget.StateTypeUpdate = treatyUpdateInfo.StateTypeUpdate;
			tooltipTarget.AgreementsUpdates = treatyUpdateInfo.AgreementsUpdate;
		}

		/// <summary>
		/// An agreement offer leaves the diplomatic state as it is, so the resulting state is set
		/// to the current one and only the agreements change.
		/// </summary>
		private void ComputeTooltipInfo(ref DiplomaticRelationDetailInfo relationDetails, AgreementCategory upgradedAgreementCategory)
		{
			tooltipTarget.AgreementsUpdates = relationDetails.UpgradedAgreementsPerCategory[(int)upgradedAgreementCategory];
			tooltipTarget.StateTypeUpdate = relationDetails.CurrentState;
		}

		/// <summary>
		/// The tutorial controller is told about the interaction before OnClick listeners act on
		/// it.
		/// </summary>
		private void Button_LeftClick(IUIButton source)
		{
			Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref Stamp);
			this.OnClick?.Invoke(DiplomaticAction);
		}
	}
}

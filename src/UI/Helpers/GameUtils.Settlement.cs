using System.Text;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		public partial class SettlementHelper
		{
			private MergeHelper merge;

			/// <summary>
			/// Helpers of the merge of territories (attaching outposts to a city, a city absorbing
			/// another one).
			/// </summary>
			public MergeHelper Merge
			{
				get
				{
					return this.merge ?? (this.merge = new MergeHelper(this.gameUtils));
				}
			}

			/// <summary>
			/// The progress of a construction: the turns left, the part invested (0 to 1) and the
			/// part that will be invested after this turn (the current part while frozen).
			/// </summary>
			public void GetProgressInformation(ref ConstructionInfo constructionInfo, out int turns, out FixedPoint currentProgress, out FixedPoint nextProgress)
			{
				turns = this.GetProgressRemainingTurns(ref constructionInfo, false);
				currentProgress = constructionInfo.ProductionInvestedInPercent;
				nextProgress = constructionInfo.IsFrozen ? currentProgress : (constructionInfo.ProductionInvestedInPercent + constructionInfo.ProductionGainInPercent);
			}

			/// <summary>
			/// The progress of a construction, written into the given variables: the turns left, the
			/// part invested (0 to 1) and the part that will be invested after this turn.
			/// </summary>
			public void GetProgressInformation(ref ConstructionInfo constructionInfo, ref int turns, ref FixedPoint currentProgress, ref FixedPoint nextProgress, bool incomeNotWaving)
			{
				this.GetProgressInformation(ref constructionInfo, out turns, out currentProgress, out nextProgress);
				turns = this.GetProgressRemainingTurns(ref constructionInfo, incomeNotWaving);
			}

			/// <summary>
			/// The turns left before a construction ends: none while it is frozen and the income
			/// is counted as not waving, else the remaining production turns.
			/// </summary>
			public int GetProgressRemainingTurns(ref ConstructionInfo constructionInfo, bool incomeNotWaving)
			{
				if (constructionInfo.IsFrozen && incomeNotWaving)
				{
					return 0;
				}
				return (constructionInfo.NumberOfRemainingProductionTurn > 0) ? constructionInfo.NumberOfRemainingProductionTurn : constructionInfo.NumberOfProductionTurns;
			}

			/// <summary>
			/// The instant costs of an available construction for a buyout action: only the
			/// resource of that action costs something; queueing costs nothing at once.
			/// </summary>
			public void GetAvailableConstructionCosts(ref AvailableConstructionInfo availableConstructionInfo, ConstructionFailureFlags constructionFailureFlags, ActionType buyoutActionType, out FixedPoint moneyCost, out FixedPoint influenceCost, out FixedPoint populationCost)
			{
				moneyCost = FixedPoint.Zero;
				influenceCost = FixedPoint.Zero;
				populationCost = FixedPoint.Zero;
				switch (buyoutActionType)
				{
				case ActionType.BuyoutByMoney:
					moneyCost = availableConstructionInfo.BuyoutCost;
					break;
				case ActionType.BuyoutByInfluence:
					influenceCost = availableConstructionInfo.InfluenceBuyoutCost;
					break;
				case ActionType.BuyoutByPopulation:
					populationCost = availableConstructionInfo.PopulationBuyoutCost;
					break;
				}
			}

			/// <summary>
			/// The instant costs of an available construction for a buyout action, written as
			/// costs with their icons (an unaffordable cost in the colour of the unaffordable).
			/// </summary>
			public string GetFormattedBuyoutCosts(ref AvailableConstructionInfo availableConstructionInfo, ActionType buyoutActionType, bool colored = true)
			{
				FixedPoint moneyCost;
				FixedPoint influenceCost;
				FixedPoint populationCost;
				this.GetAvailableConstructionCosts(ref availableConstructionInfo, availableConstructionInfo.FailureFlags, buyoutActionType, out moneyCost, out influenceCost, out populationCost);
				FormatUtils formatUtils = this.gameUtils.dependencies.FormatUtils;
				if (moneyCost > FixedPoint.Zero)
				{
					return formatUtils.FormatMoneyCost(moneyCost, !colored || availableConstructionInfo.CanAffordMoneyBuyout);
				}
				if (influenceCost > FixedPoint.Zero)
				{
					return formatUtils.FormatCultureCost(influenceCost, !colored || availableConstructionInfo.CanAffordInfluenceBuyout);
				}
				if (populationCost > FixedPoint.Zero)
				{
					return formatUtils.FormatPopulationCost(populationCost, colored && !availableConstructionInfo.CanAffordPopulationBuyout);
				}
				return string.Empty;
			}

			/// <summary>
			/// The stability (public order level) that a constructible asks of its settlement: the
			/// title of the public order effect named, with its range; empty when none is asked.
			/// </summary>
			public string TranslateStabilityPrerequisite(ref DatatableElementReference stabilityPrerequisite)
			{
				StaticString publicOrderEffectName = stabilityPrerequisite.ElementName;
				if (StaticString.IsNullOrEmpty(publicOrderEffectName))
				{
					return string.Empty;
				}
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(this.gameUtils.dependencies.DataUtils.GetLocalizedTitle(publicOrderEffectName));
				PublicOrderEffectDefinition publicOrderEffectDefinition = this.gameUtils.GetDefinition<PublicOrderEffectDefinition>(publicOrderEffectName);
				if (publicOrderEffectDefinition != null)
				{
					stringBuilder.Append(' ');
					this.LocalizePublicOrderRange(publicOrderEffectDefinition, stringBuilder);
				}
				return stringBuilder.ToString();
			}

			/// <summary>
			/// Appends the range of public order of a public order effect.
			/// </summary>
			public void LocalizePublicOrderRange(PublicOrderEffectDefinition publicOrderEffectDefinition, StringBuilder stringBuilder)
			{
				if (publicOrderEffectDefinition == null)
				{
					return;
				}
				this.gameUtils.dependencies.TextUtils.StartLocalize("%PublicOrderRangeFormat", 2).AddParam(publicOrderEffectDefinition.PublicOrderRangeMin).AddParam(publicOrderEffectDefinition.PublicOrderRangeMax).FormatAllParamsAsVariables().Translate(stringBuilder, publicOrderEffectDefinition.PublicOrderRangeMin + " - " + publicOrderEffectDefinition.PublicOrderRangeMax);
			}

			/// <summary>
			/// Appends the workplaces of an assignment policy in the order of its priority.
			/// </summary>
			public void FormatWorkplacePriority(PopulationAssignmentPolicyDefinition assignmentPolicyDefinition, WorkplaceTypes[] allWorkplaceTypes, StringBuilder stringBuilder)
			{
				WorkplaceTypes[] workplaceTypes = (assignmentPolicyDefinition != null) ? (assignmentPolicyDefinition.WorkplaceTypes as WorkplaceTypes[]) : null;
				this.FormatWorkplacePriority(workplaceTypes ?? allWorkplaceTypes, allWorkplaceTypes, stringBuilder);
			}

			/// <summary>
			/// Appends workplaces in the order of their priority, one a line, numbered; the
			/// workplaces that the order leaves out follow in their usual order.
			/// </summary>
			public void FormatWorkplacePriority(WorkplaceTypes[] priorityOrderedWorkplaces, WorkplaceTypes[] allWorkplaceTypes, StringBuilder stringBuilder)
			{
				int rank = 1;
				if (priorityOrderedWorkplaces != null)
				{
					for (int i = 0; i < priorityOrderedWorkplaces.Length; i++)
					{
						this.AppendWorkplace(priorityOrderedWorkplaces[i], rank++, stringBuilder);
					}
				}
				if (allWorkplaceTypes == null)
				{
					return;
				}
				for (int i = 0; i < allWorkplaceTypes.Length; i++)
				{
					if (priorityOrderedWorkplaces == null || System.Array.IndexOf(priorityOrderedWorkplaces, allWorkplaceTypes[i]) < 0)
					{
						this.AppendWorkplace(allWorkplaceTypes[i], rank++, stringBuilder);
					}
				}
			}

			private void AppendWorkplace(WorkplaceTypes workplaceType, int rank, StringBuilder stringBuilder)
			{
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(workplaceType);
				string title = (uiMapper != null) ? this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Title, false) : workplaceType.ToString();
				stringBuilder.Append(rank).Append(". ").AppendLine(title);
			}
		}

		/// <summary>
		/// Helpers of the merge of territories: a city attaches outposts (camps) or absorbs
		/// another city; an outpost is attached to a city.
		/// </summary>
		public class MergeHelper
		{
			/// <summary>
			/// The failures that disable a merge mode. The others (costs, for instance) leave
			/// the mode open: the player sees what is missing when picking a target.
			/// </summary>
			public readonly FailureFlags MergeTerritoriesModeDisablingFailureFlags = FailureFlags.ActionNotUnlocked | FailureFlags.Locked | FailureFlags.LocalEmpireInCrisis | FailureFlags.MaxActionsReached | FailureFlags.SettlementActionOnCooldown | FailureFlags.ActionIsOngoing;

			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public MergeHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// Whether the mode that attaches outposts shows for a settlement: a city of the
			/// local empire that has the action unlocked, or an outpost that may join a city.
			/// </summary>
			public bool IsAttachOutpostModeVisible(ref SettlementInfo settlementInfo)
			{
				if (!this.IsLocal(ref settlementInfo))
				{
					return false;
				}
				if (settlementInfo.SettlementStatus == SettlementStatuses.City)
				{
					return (settlementInfo.CanAttachAnyTerritoryFailures & FailureFlags.ActionNotUnlocked) == FailureFlags.None;
				}
				if (settlementInfo.SettlementStatus == SettlementStatuses.Outpost)
				{
					return (settlementInfo.CanBeAttachedToAnyCityFailures & FailureFlags.ActionNotUnlocked) == FailureFlags.None;
				}
				return false;
			}

			/// <summary>
			/// Whether the mode where a city absorbs another shows: a city of the local empire
			/// that has the action unlocked.
			/// </summary>
			public bool IsAbsorbCityModeVisible(ref SettlementInfo settlementInfo)
			{
				return this.IsLocal(ref settlementInfo) && settlementInfo.SettlementStatus == SettlementStatuses.City && (settlementInfo.CanAbsorbAnyCitiesFailures & FailureFlags.ActionNotUnlocked) == FailureFlags.None;
			}

			/// <summary>
			/// Whether the mode that attaches outposts shows and no disabling failure stops it.
			/// </summary>
			public bool IsAttachOutpostModeEnabled(ref SettlementInfo settlementInfo)
			{
				if (!this.IsAttachOutpostModeVisible(ref settlementInfo))
				{
					return false;
				}
				FailureFlags failureFlags = (settlementInfo.SettlementStatus == SettlementStatuses.City) ? settlementInfo.CanAttachAnyTerritoryFailures : settlementInfo.CanBeAttachedToAnyCityFailures;
				return (failureFlags & this.MergeTerritoriesModeDisablingFailureFlags) == FailureFlags.None;
			}

			/// <summary>
			/// Whether the mode where a city absorbs another shows and no disabling failure stops
			/// it.
			/// </summary>
			public bool IsAbsorbCityModeEnabled(ref SettlementInfo settlementInfo)
			{
				return this.IsAbsorbCityModeVisible(ref settlementInfo) && (settlementInfo.CanAbsorbAnyCitiesFailures & this.MergeTerritoriesModeDisablingFailureFlags) == FailureFlags.None;
			}

			private bool IsLocal(ref SettlementInfo settlementInfo)
			{
				return settlementInfo.EmpireIndex == this.gameUtils.GetCurrentEmpireInfo().EmpireIndex;
			}
		}
	}
}

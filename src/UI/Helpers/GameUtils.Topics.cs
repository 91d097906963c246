using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using System.Text;
using Cyrotor.Framework;
using Cyrotor.Mercury.Simulation;
using System.Collections.Generic;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.World;
using System;

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		/// <summary>
		/// Whether the owner of the diplomatic summary knows a major empire (itself included).
		/// </summary>
		public bool IsMajorEmpireKnown(ref DiplomaticEmpireSummary diplomaticSummary, int empireIndex)
		{
			if (diplomaticSummary.OwnerEmpireIndex == empireIndex)
			{
				return true;
			}
			object relationSummaries = diplomaticSummary.RelationSummaries;
			if (relationSummaries == null || empireIndex < 0 || empireIndex >= diplomaticSummary.RelationSummaries.Length)
			{
				return false;
			}
			return diplomaticSummary.RelationSummaries[empireIndex].IsFullyKnown();
		}

		private SocietyHelper society;

		private NotificationsHelper notifications;

		/// <summary>
		/// Society helpers.
		/// </summary>
		public SocietyHelper Society
		{
			get
			{
				return this.society ?? (this.society = new SocietyHelper(this));
			}
		}

		/// <summary>
		/// Notification helpers.
		/// </summary>
		public NotificationsHelper Notifications
		{
			get
			{
				return this.notifications ?? (this.notifications = new NotificationsHelper(this));
			}
		}

		/// <summary>
		/// Whether a constructible is an emblematic one (the emblematic district or unit) of an
		/// empire's current faction.
		/// </summary>
		public bool IsEmblematicConstructibleFor(StaticString constructibleDefinitionName, int empireIndex)
		{
			FactionDefinition factionDefinition = this.GetFactionDefinition(empireIndex);
			if (factionDefinition == null || StaticString.IsNullOrEmpty(constructibleDefinitionName))
			{
				return false;
			}
			if (factionDefinition.EmblematicExtensionDefinition != null && factionDefinition.EmblematicExtensionDefinition.Name == constructibleDefinitionName)
			{
				return true;
			}
			return factionDefinition.EmblematicUnitDefinition != null && factionDefinition.EmblematicUnitDefinition.Name == constructibleDefinitionName;
		}

		/// <summary>
		/// Why the window of all the settlements of an empire cannot open: it has no settlement.
		/// </summary>
		public void FillAllSettlementsFailureFlags(ref EmpireInfo empireInfo, ref UIFailureFlags failureFlags)
		{
			if (empireInfo.SortedSettlementGUIDsLength <= 0)
			{
				failureFlags |= UIFailureFlags.EntityNotFound;
			}
		}

		/// <summary>
		/// Why the window of all the military forces of an empire cannot open: it has neither army
		/// nor squadron.
		/// </summary>
		public void FillAllMilitaryForcesFailureFlags(ref EmpireInfo empireInfo, ref UIFailureFlags failureFlags)
		{
			if (empireInfo.SortedArmyGUIDsLength <= 0 && empireInfo.SortedSquadronGUIDsLength <= 0)
			{
				failureFlags |= UIFailureFlags.EntityNotFound;
			}
		}

		/// <summary>
		/// Whether the local empire knows a major empire (itself included).
		/// </summary>
		public bool IsMajorEmpireKnownByLocalEmpire(int empireIndex)
		{
			if (!this.IsMajorEmpire(empireIndex))
			{
				return false;
			}
			return this.IsMajorEmpireKnown(ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary, empireIndex);
		}

		/// <summary>
		/// Era helpers of the UI.
		/// </summary>
		public partial class ErasHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the databases through the game helper.
			/// </summary>
			public ErasHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The era definition of that index, in the order of the era database; null out of
			/// range.
			/// </summary>
			public EraDefinition GetEraDefinition(int eraIndex)
			{
				Cyrotor.Framework.IDatabase<EraDefinition> database = Cyrotor.Framework.Databases.GetDatabase<EraDefinition>(false);
				EraDefinition[] eraDefinitions = (database != null) ? database.GetValues() : null;
				if (eraDefinitions == null || eraIndex < 0 || eraIndex >= eraDefinitions.Length)
				{
					return null;
				}
				return eraDefinitions[eraIndex];
			}
		}

		/// <summary>
		/// The index of an era in the order of the era database; -1 when unknown.
		/// </summary>
		public int GetEraIndex(StaticString eraDefinitionName)
		{
			Cyrotor.Framework.IDatabase<EraDefinition> database = Cyrotor.Framework.Databases.GetDatabase<EraDefinition>(false);
			EraDefinition[] eraDefinitions = (database != null) ? database.GetValues() : null;
			if (eraDefinitions == null)
			{
				return -1;
			}
			for (int i = 0; i < eraDefinitions.Length; i++)
			{
				if (eraDefinitions[i] != null && eraDefinitions[i].Name == eraDefinitionName)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Society helpers of the UI.
		/// </summary>
		public partial class SocietyHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the databases through the game helper.
			/// </summary>
			public SocietyHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// A civic definition by name, or null.
			/// </summary>
			public CivicDefinition GetCivicsDefinition(StaticString civicDefinitionName)
			{
				return this.gameUtils.GetDefinition<CivicDefinition>(civicDefinitionName);
			}
		}

		/// <summary>
		/// Notification helpers of the UI.
		/// </summary>
		public partial class NotificationsHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the UI mappers through the game helper.
			/// </summary>
			public NotificationsHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The localized description of how a game ended, from the UI mapper of the cause; an
			/// error text when the cause has no mapper.
			/// </summary>
			public string GetEndGameNotificationDescription(System.Enum endGameCause)
			{
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(endGameCause);
				if (uiMapper == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper for " + endGameCause);
				}
				return this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Description, true);
			}
		}

		/// <summary>
		/// Era star helpers of the UI.
		/// </summary>
		public partial class EraStarsHelper
		{
			/// <summary>
			/// Style tag of an era star that is unlocked.
			/// </summary>
			public readonly StaticString EraStarUnlockedTag = new StaticString("EraStarUnlocked");

			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public EraStarsHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The picto of an era star from its UI mapper; the empty texture without a mapper.
			/// Every level shows the same picto.
			/// </summary>
			public UITexture FindPicto(UIMapper eraStarUIMapper, int level)
			{
				return eraStarUIMapper.GetImage(DataUtils.ImageSize.Picto);
			}
		}

		/// <summary>
		/// Settlement helpers of the UI.
		/// </summary>
		public partial class SettlementHelper
		{
			/// <summary>
			/// Name of the expert population assignment policy, the one used when a settlement has
			/// none.
			/// </summary>
			public readonly StaticString PopulationAssignmentPolicyExpert = new StaticString("PopulationAssignmentPolicyExpert");

			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public SettlementHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}
		}

		/// <summary>
		/// Resource helpers of the UI.
		/// </summary>
		public partial class ResourcesHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public ResourcesHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The UI mapper of a resource type, or null.
			/// </summary>
			public UIMapper GetUIMapper(ResourceType resourceType)
			{
				return this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(resourceType);
			}

			/// <summary>
			/// The UI mapper of a resource type as an empire sees it, or null.
			/// </summary>
			public UIMapper GetUIMapper(ResourceType resourceType, ref EmpireInfo empireInfo)
			{
				return this.GetUIMapper(resourceType);
			}

			/// <summary>
			/// The resource definition of a resource type, or null.
			/// </summary>
			public ResourceDefinition GetDefinition(ResourceType resourceType)
			{
				Cyrotor.Framework.IDatabase<ResourceDefinition> database = Cyrotor.Framework.Databases.GetDatabase<ResourceDefinition>(false);
				ResourceDefinition[] resourceDefinitions = (database != null) ? database.GetValues() : null;
				if (resourceDefinitions == null)
				{
					return null;
				}
				for (int i = 0; i < resourceDefinitions.Length; i++)
				{
					if (resourceDefinitions[i] != null && resourceDefinitions[i].ResourceType == resourceType)
					{
						return resourceDefinitions[i];
					}
				}
				return null;
			}

			/// <summary>
			/// Whether a resource type is a strategic resource.
			/// </summary>
			public bool IsStrategic(ResourceType resourceType)
			{
				return this.GetDefinition(resourceType) is StrategicResourceDefinition;
			}

			/// <summary>
			/// Whether a resource type is a luxury resource.
			/// </summary>
			public bool IsLuxury(ResourceType resourceType)
			{
				return this.GetDefinition(resourceType) is LuxuryResourceDefinition;
			}

			/// <summary>
			/// A resource definition by name, or null.
			/// </summary>
			public ResourceDefinition GetDefinition(StaticString resourceDefinitionName)
			{
				return this.gameUtils.GetDefinition<ResourceDefinition>(resourceDefinitionName);
			}
		}

		/// <summary>
		/// Diplomacy helpers of the UI.
		/// </summary>
		public partial class DiplomacyHelper
		{
			/// <summary>
			/// The style tags of a diplomatic badge, by badge level (0 is no badge).
			/// </summary>
			public readonly StaticString[][] BadgeStyleTagsPerLevel = new StaticString[][]
			{
				new StaticString[0],
				new StaticString[] { new StaticString("BadgeLevel1") },
				new StaticString[] { new StaticString("BadgeLevel2") },
				new StaticString[] { new StaticString("BadgeLevel3") }
			};

			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public DiplomacyHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The picto of a grievance category, from its UI mapper (the picto stands for the
			/// category whether the grievance is still valid or not).
			/// </summary>
			public UITexture GetGrievancePicto(System.Enum grievanceCategory, bool isValid)
			{
				return this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(grievanceCategory).GetImage(DataUtils.ImageSize.Picto);
			}

			/// <summary>
			/// A morale change written with its sign.
			/// </summary>
			public string FormatMoraleGain(int moraleGain)
			{
				return this.gameUtils.dependencies.FormatUtils.FormatAmount(moraleGain, false, Rounding.Default, true);
			}

			/// <summary>
			/// A morale change written with its sign.
			/// </summary>
			public string FormatMoraleGain(FixedPoint moraleGain)
			{
				return this.gameUtils.dependencies.FormatUtils.FormatAmount(moraleGain, false, Rounding.Default, true);
			}

			/// <summary>
			/// Whether the local empire may trade with a major empire: it must know it and not be
			/// itself.
			/// </summary>
			public bool CanMajorEmpireTradeWith(int otherEmpireIndex)
			{
				return otherEmpireIndex != this.gameUtils.GetCurrentEmpireInfo().EmpireIndex && this.gameUtils.IsMajorEmpireKnownByLocalEmpire(otherEmpireIndex);
			}
		}
	}
}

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

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		public partial class EraStarsHelper
		{
			/// <summary>
			/// The score that the next level of an era star asks; the last threshold once every
			/// level is reached; zero without thresholds.
			/// </summary>
			public FixedPoint FindNextThreshold(ref EraStarInfo eraStarInfo)
			{
				FixedPoint[] thresholds = EraStarsHelper.GetThresholds(ref eraStarInfo);
				if (thresholds == null || thresholds.Length == 0)
				{
					return FixedPoint.Zero;
				}
				int level = System.Math.Max(0, eraStarInfo.Level);
				return thresholds[System.Math.Min(level, thresholds.Length - 1)];
			}

			/// <summary>
			/// The score that the current level of an era star asked; zero before the first level.
			/// </summary>
			public FixedPoint FindPreviousThreshold(ref EraStarInfo eraStarInfo)
			{
				FixedPoint[] thresholds = EraStarsHelper.GetThresholds(ref eraStarInfo);
				if (thresholds == null || thresholds.Length == 0 || eraStarInfo.Level <= 0)
				{
					return FixedPoint.Zero;
				}
				return thresholds[System.Math.Min(eraStarInfo.Level, thresholds.Length) - 1];
			}

			/// <summary>
			/// Whether every level of an era star is reached.
			/// </summary>
			public bool IsCompleted(ref EraStarInfo eraStarInfo)
			{
				FixedPoint[] thresholds = EraStarsHelper.GetThresholds(ref eraStarInfo);
				return thresholds != null && eraStarInfo.Level >= thresholds.Length;
			}

			/// <summary>
			/// Appends the progress of an era star toward its next level ("score / threshold"),
			/// the word of completion once every level is reached.
			/// </summary>
			public void FormatProgress(ref EraStarInfo eraStarInfo, StringBuilder stringBuilder, bool singleLine = false, bool withTitle = false)
			{
				if (withTitle)
				{
					stringBuilder.Append(this.gameUtils.dependencies.DataUtils.GetLocalizedTitle(eraStarInfo.EraStarDefinitionName));
					stringBuilder.Append(singleLine ? " " : "\n");
				}
				if (this.IsCompleted(ref eraStarInfo))
				{
					stringBuilder.Append(this.gameUtils.dependencies.TextUtils.Localize("%EraStarCompleted", false));
					return;
				}
				stringBuilder.Append(this.gameUtils.dependencies.FormatUtils.FormatRatio(eraStarInfo.Score, this.FindNextThreshold(ref eraStarInfo)));
			}

			/// <summary>
			/// Appends the description of an era star, from its UI mapper, with the score its next
			/// level asks as parameter.
			/// </summary>
			public void LocalizeDescription(ref EraStarInfo eraStarInfo, StringBuilder stringBuilder)
			{
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.GetUIMapper(eraStarInfo.EraStarDefinitionName);
				if (uiMapper == null)
				{
					stringBuilder.Append(this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper " + eraStarInfo.EraStarDefinitionName));
					return;
				}
				FixedPoint threshold = this.FindNextThreshold(ref eraStarInfo);
				this.gameUtils.dependencies.TextUtils.StartLocalize(uiMapper.Description, 1).AddParam(this.gameUtils.dependencies.FormatUtils.FormatAmount(threshold)).FormatAllParamsAsVariables().Translate(stringBuilder, null);
			}

			/// <summary>
			/// Appends the fame that the next level of an era star gives (with the bonus of the
			/// empire); nothing once every level is reached. Not single line, it comes with its
			/// title.
			/// </summary>
			public void LocalizeFameReward(ref EraStarInfo eraStarInfo, StringBuilder stringBuilder, bool singleLine = true)
			{
				if (this.IsCompleted(ref eraStarInfo))
				{
					return;
				}
				FixedPoint reward = (eraStarInfo.CurrentRewardWithFameBonus is FixedPoint fameReward) ? fameReward : FixedPoint.Zero;
				string amount = this.gameUtils.dependencies.FormatUtils.FormatAmount(reward, false, Rounding.Default, false, 1, true);
				if (singleLine)
				{
					stringBuilder.Append(amount);
					return;
				}
				stringBuilder.Append(this.gameUtils.dependencies.TextUtils.Localize("%EraStarFameRewardFormat", amount, false));
			}

			/// <summary>
			/// Appends that an era star stands for a gameplay orientation when it is the one given
			/// (the orientation of the local faction); tells whether anything was appended.
			/// </summary>
			public bool LocalizeOrientationIfApplicable(ref EraStarInfo eraStarInfo, StringBuilder stringBuilder, GameplayOrientation gameplayOrientation)
			{
				if (eraStarInfo.GameplayOrientation.Equals(default(GameplayOrientation)) || !eraStarInfo.GameplayOrientation.Equals(gameplayOrientation))
				{
					return false;
				}
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(gameplayOrientation);
				string orientation = (uiMapper != null) ? this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Title, false) : gameplayOrientation.ToString();
				stringBuilder.Append(this.gameUtils.dependencies.TextUtils.Localize("%EraStarGameplayOrientationFormat", orientation, false));
				return true;
			}

			/// <summary>
			/// Shows the era stars of a goal: one star image a star asked (lit for the stars got)
			/// while they fit in the table, else the count "got / asked" in the fallback label.
			/// </summary>
			public void RefreshEraGoals(UITransform starsTable, UITransform fallbackTransform, UILabel fallbackLabel, List<UIImage> stars, UIImage starSample, int maximumStarsInTable, int eraStarRequirement, int currentEraStars)
			{
				bool fitsInTable = eraStarRequirement <= maximumStarsInTable && stars != null && eraStarRequirement <= stars.Count;
				starsTable.VisibleSelf = fitsInTable;
				fallbackTransform.VisibleSelf = !fitsInTable;
				if (!fitsInTable)
				{
					fallbackLabel.Text = this.gameUtils.dependencies.FormatUtils.FormatRatio(currentEraStars, eraStarRequirement);
					return;
				}
				if (starSample != null)
				{
					starSample.UITransform.VisibleSelf = false;
				}
				for (int i = 0; i < stars.Count; i++)
				{
					UIImage star = stars[i];
					star.UITransform.VisibleSelf = i < eraStarRequirement;
					star.StyleController.SetAdditionalTags((i < currentEraStars) ? this.EraStarUnlockedTag : (StaticString)null, false);
				}
			}

			/// <summary>
			/// Asks the sandbox (god mode) to give the local empire the score of the next level of
			/// every era star.
			/// </summary>
			public void SendForceGainEraStarScoreOrder()
			{
				this.SendForceGainEraStarScoreOrder(StaticString.Empty);
			}

			/// <summary>
			/// Asks the sandbox (god mode) to give the local empire the score of the next level of
			/// an era star; every era star when no name is given.
			/// </summary>
			public void SendForceGainEraStarScoreOrder(StaticString eraStarDefinitionName)
			{
				Cyrotor.Mercury.Sandbox.SandboxManager.PostOrder(new OrderForceGainEraStarScore
				{
					EraStarDefinitionName = eraStarDefinitionName
				});
			}

			/// <summary>
			/// Asks the sandbox (god mode) to give the local empire the score of the next level of
			/// an era star.
			/// </summary>
			public void SendForceGainEraStarScoreOrder(ref EraStarInfo eraStarInfo)
			{
				this.SendForceGainEraStarScoreOrder(eraStarInfo.EraStarDefinitionName);
			}

			private static FixedPoint[] GetThresholds(ref EraStarInfo eraStarInfo)
			{
				return eraStarInfo.Thresholds as FixedPoint[];
			}
		}
	}
}

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		public partial class DiplomacyHelper
		{
			/// <summary>
			/// The tile that a demand is about: the tile of the settlement that it claims, -1 when
			/// it claims no settlement.
			/// </summary>
			public int FindDemandTileIndex(ref DiplomaticDemandInfo demandInfo)
			{
				return this.FindDemandGainTileIndex(demandInfo.DemandGainType, ref demandInfo.DemandGain);
			}

			/// <summary>
			/// The title of what a demand gains: the name of the settlement or territory claimed,
			/// else the title of the kind of gain, with the empire that pays as parameter.
			/// </summary>
			public string LocalizeDemandGainTitle(DemandGainType demandGainType, ref DemandGain demandGain, int otherEmpireIndex)
			{
				string entityName;
				if (this.TryLocalizeDemandGainEntity(demandGainType, ref demandGain, out entityName))
				{
					return entityName;
				}
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(demandGainType);
				if (uiMapper == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper for " + demandGainType);
				}
				return this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Title, this.gameUtils.GetEmpireName(otherEmpireIndex, EmpireColor.Primary), false);
			}

			/// <summary>
			/// The description of what a demand gains, from the UI mapper of the kind of gain, with
			/// the thing claimed and the empire that pays as parameters; seen by the paying empire
			/// it is said from its side.
			/// </summary>
			public string LocalizeDemandGainDescription(DemandGainType demandGainType, ref DemandGain demandGain, bool seenByPayingEmpire, int payingEmpireIndex)
			{
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(demandGainType);
				if (uiMapper == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper for " + demandGainType);
				}
				string gainTitle = this.LocalizeDemandGainTitle(demandGainType, ref demandGain, payingEmpireIndex);
				string payingEmpireName = seenByPayingEmpire ? this.gameUtils.dependencies.TextUtils.Localize("%DiplomaticDemandGainYourEmpire", false) : this.gameUtils.GetEmpireName(payingEmpireIndex, EmpireColor.Primary);
				return this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Description, gainTitle, payingEmpireName, false);
			}

			/// <summary>
			/// The title and the description of what a demand gains.
			/// </summary>
			public void LocalizeDemandGain(DemandGainType demandGainType, ref DemandGain demandGain, bool seenByPayingEmpire, int otherEmpireIndex, out string title, out string description)
			{
				title = this.LocalizeDemandGainTitle(demandGainType, ref demandGain, otherEmpireIndex);
				description = this.LocalizeDemandGainDescription(demandGainType, ref demandGain, seenByPayingEmpire, otherEmpireIndex);
			}

			/// <summary>
			/// The description of a demand whose gain no longer exists (the settlement claimed was
			/// lost or destroyed): it is paid in morale instead.
			/// </summary>
			public string LocalizeObsoleteDemandGainDescription(string demandGainTitle, bool seenByPayingEmpire, int payingEmpireIndex)
			{
				string payingEmpireName = seenByPayingEmpire ? this.gameUtils.dependencies.TextUtils.Localize("%DiplomaticDemandGainYourEmpire", false) : this.gameUtils.GetEmpireName(payingEmpireIndex, EmpireColor.Primary);
				return this.gameUtils.dependencies.TextUtils.Localize("%DiplomaticObsoleteDemandGainDescription", demandGainTitle, payingEmpireName, false);
			}

			/// <summary>
			/// The description of a demand whose gain no longer exists, paid instead with that
			/// amount of morale.
			/// </summary>
			public string LocalizeObsoleteDemandGainDescription(FixedPoint obsoleteDemandGain, bool seenByPayingEmpire, int payingEmpireIndex)
			{
				return this.LocalizeObsoleteDemandGainDescription(this.gameUtils.dependencies.FormatUtils.FormatAmount(obsoleteDemandGain), seenByPayingEmpire, payingEmpireIndex);
			}

			/// <summary>
			/// A short description of a grievance: the title of its type, with the offending
			/// empire as parameter.
			/// </summary>
			public string LocalizeGrievanceBriefDescription(ref DiplomaticGrievanceInfo grievanceInfo)
			{
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(grievanceInfo.GrievanceType);
				if (uiMapper == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper for " + grievanceInfo.GrievanceType);
				}
				return this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Title, this.gameUtils.GetEmpireName(grievanceInfo.OriginalOffenderIndex, EmpireColor.Primary), false);
			}

			/// <summary>
			/// What caused a grievance: the description of its type, with the offending empire, the
			/// empire offended and the place (the territory of its tile) as parameters.
			/// </summary>
			public string LocalizeGrievanceCause(ref DiplomaticGrievanceInfo grievanceInfo)
			{
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(grievanceInfo.GrievanceType);
				if (uiMapper == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper for " + grievanceInfo.GrievanceType);
				}
				string offender = this.gameUtils.GetEmpireName(grievanceInfo.OriginalOffenderIndex, EmpireColor.Primary);
				string offended = this.gameUtils.GetEmpireName((grievanceInfo.OriginalOffenderIndex == grievanceInfo.MyEmpireIndex) ? grievanceInfo.OtherEmpireIndex : grievanceInfo.MyEmpireIndex, EmpireColor.Primary);
				return this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Description, offender, offended, false);
			}

			/// <summary>
			/// The state that a mood change led the other empire to: the parameter of a mood change
			/// carries that state.
			/// </summary>
			public AIBehaviourState GetMoodDestinationState(DiplomaticAction diplomaticParameter)
			{
				return (AIBehaviourState)(long)diplomaticParameter;
			}

			/// <summary>
			/// The state that a mood change led the other empire to, from the primary information of
			/// the transaction that records it.
			/// </summary>
			public AIBehaviourState GetMoodDestinationState(int primaryTransactionInfo)
			{
				return (AIBehaviourState)primaryTransactionInfo;
			}

			/// <summary>
			/// The picto of the state that a treaty in progress leads to, and the instruction that
			/// tells the player to wait for it; false when no treaty is in progress.
			/// </summary>
			public bool TryExtractTreaty(ref DiplomaticRelationDetailInfo relationDetails, out UITexture texture, out string instruction)
			{
				texture = UITexture.None;
				instruction = null;
				if (relationDetails.TreatyInfo.TreatyType <= 0)
				{
					return false;
				}
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(relationDetails.TreatyInfo.TargetState);
				if (uiMapper != null)
				{
					texture = uiMapper.GetImage(DataUtils.ImageSize.Picto);
				}
				string stateTitle = (uiMapper != null) ? this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Title, false) : relationDetails.TreatyInfo.TargetState.ToString();
				instruction = this.gameUtils.dependencies.TextUtils.Localize("%DiplomaticTreatyInProgressInstruction", stateTitle, false);
				return true;
			}

			private int FindDemandGainTileIndex(DemandGainType demandGainType, ref DemandGain demandGain)
			{
				int settlementIndex;
				if (demandGain != null && Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(demandGain.GainGuid, out settlementIndex) && settlementIndex >= 0)
				{
					return Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementIndex].TileIndex;
				}
				return -1;
			}

			private bool TryLocalizeDemandGainEntity(DemandGainType demandGainType, ref DemandGain demandGain, out string entityName)
			{
				entityName = null;
				if (demandGainType != DemandGainType.City && demandGainType != DemandGainType.Territory && demandGainType != DemandGainType.TerritoryLost && demandGainType != DemandGainType.Province)
				{
					return false;
				}
				int settlementIndex;
				if (demandGain == null || !Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(demandGain.GainGuid, out settlementIndex) || settlementIndex < 0)
				{
					return false;
				}
				ref SettlementInfo settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementIndex];
				entityName = this.gameUtils.dependencies.TextUtils.Localize(settlementInfo.EntityName.ToString(), false);
				return true;
			}
		}
	}
}

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		private CompetitiveDeedsHelper competitiveDeeds;

		private PollutionHelper pollution;

		private StatusHelper status;

		private EmpireWideHelper empireWide;

		private ArmyActionsHelper armyActions;

		/// <summary>
		/// Competitive deed helpers.
		/// </summary>
		public CompetitiveDeedsHelper CompetitiveDeeds
		{
			get
			{
				return this.competitiveDeeds ?? (this.competitiveDeeds = new CompetitiveDeedsHelper(this));
			}
		}

		/// <summary>
		/// Pollution helpers.
		/// </summary>
		public PollutionHelper Pollution
		{
			get
			{
				return this.pollution ?? (this.pollution = new PollutionHelper(this));
			}
		}

		/// <summary>
		/// Status helpers.
		/// </summary>
		public StatusHelper Status
		{
			get
			{
				return this.status ?? (this.status = new StatusHelper(this));
			}
		}

		/// <summary>
		/// Helpers of the constructions that the whole empire builds.
		/// </summary>
		public EmpireWideHelper EmpireWide
		{
			get
			{
				return this.empireWide ?? (this.empireWide = new EmpireWideHelper(this));
			}
		}

		/// <summary>
		/// Army action helpers.
		/// </summary>
		public ArmyActionsHelper ArmyActions
		{
			get
			{
				return this.armyActions ?? (this.armyActions = new ArmyActionsHelper(this));
			}
		}

		/// <summary>
		/// Resource values that need no game helper.
		/// </summary>
		public static class ResourcesUtils
		{
			/// <summary>
			/// The failures for which an available trade road is left out of the lists: the deposit
			/// or the seller is not one a road can reach.
			/// </summary>
			public const TradeFailureFlags AvailableTradeRoadDiscardCondition = TradeFailureFlags.DepositHasNoPlotPosition | TradeFailureFlags.InvalidSellerData | TradeFailureFlags.NoResourceDestination | TradeFailureFlags.InvalidRoadClass;
		}

		public partial class ResourcesHelper
		{
			/// <summary>
			/// Style of the picto of a luxury resource.
			/// </summary>
			public readonly StaticString LuxuryPictoStyle = new StaticString("LuxuryResourcePicto");

			/// <summary>
			/// Style of the picto of a strategic resource.
			/// </summary>
			public readonly StaticString StrategicPictoStyle = new StaticString("StrategicResourcePicto");

			/// <summary>
			/// Whether the local empire sees a resource: discovered or appeared on the map.
			/// </summary>
			public bool IsResourceVisible(ref ResourceInfo resourceInfo)
			{
				return resourceInfo.IsDiscovered || resourceInfo.HasAppeared;
			}

			/// <summary>
			/// Whether an available trade road is left out: its failures say no road can reach it,
			/// or the empire would buy from itself.
			/// </summary>
			public bool IsAvailableTradeRoadDiscardable(ref AvailableTradeRoadInfo availableTradeRoadInfo, int empireIndex)
			{
				return (availableTradeRoadInfo.FailureFlags & ResourcesUtils.AvailableTradeRoadDiscardCondition) != TradeFailureFlags.None || availableTradeRoadInfo.SellerIndex == empireIndex;
			}

			/// <summary>
			/// Whether an empire has access to every resource asked, at the level asked.
			/// </summary>
			public bool HasEnoughResourceAccess(ref EmpireInfo empireInfo, ref ResourceAccessInfo[] resourceAccessInfos)
			{
				if (resourceAccessInfos == null)
				{
					return true;
				}
				for (int i = 0; i < resourceAccessInfos.Length; i++)
				{
					if (this.GetMissingAccess(ref empireInfo, ref resourceAccessInfos[i]) > FixedPoint.Zero)
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Adds to the list the strategic resources that an empire lacks among those asked,
			/// each with the access still missing.
			/// </summary>
			public void GetMissingStrategicResources(int empireIndex, ResourceAccessInfo[] resourceAccessInfos, ref ListOfStruct<ResourceAccessInfo> missingResourceAccessInfos)
			{
				if (resourceAccessInfos == null || empireIndex < 0 || empireIndex >= GameUtils.EmpireCount())
				{
					return;
				}
				ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
				for (int i = 0; i < resourceAccessInfos.Length; i++)
				{
					ResourceDefinition resourceDefinition = this.GetDefinition(resourceAccessInfos[i].ResourceDefinitionName);
					if (!(resourceDefinition is StrategicResourceDefinition))
					{
						continue;
					}
					FixedPoint missingAccess = this.GetMissingAccess(ref empireInfo, ref resourceAccessInfos[i]);
					if (missingAccess > FixedPoint.Zero)
					{
						missingResourceAccessInfos.Add(new ResourceAccessInfo
						{
							ResourceDefinitionName = resourceAccessInfos[i].ResourceDefinitionName,
							LevelAccess = missingAccess
						});
					}
				}
			}

			private FixedPoint GetMissingAccess(ref EmpireInfo empireInfo, ref ResourceAccessInfo resourceAccessInfo)
			{
				ResourceDefinition resourceDefinition = this.GetDefinition(resourceAccessInfo.ResourceDefinitionName);
				int resourceIndex = (resourceDefinition != null) ? (int)resourceDefinition.ResourceType : -1;
				if (empireInfo.ResourceInfo == null || resourceIndex < 0 || resourceIndex >= empireInfo.ResourceInfo.Length)
				{
					return resourceAccessInfo.LevelAccess;
				}
				FixedPoint accessCount = empireInfo.ResourceInfo[resourceIndex].AccessCount;
				return (accessCount >= resourceAccessInfo.LevelAccess) ? FixedPoint.Zero : (resourceAccessInfo.LevelAccess - accessCount);
			}
		}

		/// <summary>
		/// Competitive deed helpers of the UI.
		/// </summary>
		public class CompetitiveDeedsHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public CompetitiveDeedsHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The title of a deed, from its UI mapper; specified, it names the element the deed is
			/// about (a wonder, a technology, ...).
			/// </summary>
			public string LocalizeTitle(ref CompetitiveDeedInfo deedInfo, bool specified)
			{
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.GetUIMapper(deedInfo.CompetitiveDeedDefinitionName);
				if (uiMapper == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper " + deedInfo.CompetitiveDeedDefinitionName);
				}
				return this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Title, this.GetElementTitle(ref deedInfo, specified), false);
			}

			/// <summary>
			/// Appends the title of a deed.
			/// </summary>
			public void LocalizeTitle(ref CompetitiveDeedInfo deedInfo, bool specified, StringBuilder stringBuilder)
			{
				stringBuilder.Append(this.LocalizeTitle(ref deedInfo, specified));
			}

			/// <summary>
			/// The description of a deed, from its UI mapper; specified, it names the element the
			/// deed is about.
			/// </summary>
			public string LocalizeDescription(ref CompetitiveDeedInfo deedInfo, bool specified)
			{
				UIMapper uiMapper = this.gameUtils.dependencies.DataUtils.GetUIMapper(deedInfo.CompetitiveDeedDefinitionName);
				if (uiMapper == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Missing UIMapper " + deedInfo.CompetitiveDeedDefinitionName);
				}
				return this.gameUtils.dependencies.TextUtils.Localize(uiMapper.Description, this.GetElementTitle(ref deedInfo, specified), false);
			}

			/// <summary>
			/// Appends the description of a deed.
			/// </summary>
			public void LocalizeDescription(ref CompetitiveDeedInfo deedInfo, bool specified, StringBuilder stringBuilder)
			{
				stringBuilder.Append(this.LocalizeDescription(ref deedInfo, specified));
			}

			private string GetElementTitle(ref CompetitiveDeedInfo deedInfo, bool specified)
			{
				if (!specified || StaticString.IsNullOrEmpty(deedInfo.ElementName))
				{
					return string.Empty;
				}
				return this.gameUtils.dependencies.DataUtils.GetLocalizedTitle(deedInfo.ElementName);
			}
		}

		/// <summary>
		/// Pollution helpers of the UI. The UI mappers of the pollution levels are named after the
		/// pollution definition and the level.
		/// </summary>
		public class PollutionHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public PollutionHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The UI mapper of a level of the pollution of the atmosphere, or null.
			/// </summary>
			public UIMapper GetAtmospherePollutionLevelUiMapper(StaticString pollutionDefinitionName, int atmospherePollutionLevel)
			{
				UIMapper uiMapper;
				this.gameUtils.dependencies.DataUtils.TryGetUIMapper(new StaticString(pollutionDefinitionName + "AtmospherePollutionLevel" + atmospherePollutionLevel), out uiMapper);
				return uiMapper;
			}

			/// <summary>
			/// The UI mapper of a level of the pollution of a territory, or null.
			/// </summary>
			public UIMapper GetTerritoryPollutionLevelUiMapper(StaticString pollutionDefinitionName, int territoryPollutionLevel)
			{
				UIMapper uiMapper;
				this.gameUtils.dependencies.DataUtils.TryGetUIMapper(new StaticString(pollutionDefinitionName + "TerritoryPollutionLevel" + territoryPollutionLevel), out uiMapper);
				return uiMapper;
			}

			/// <summary>
			/// The level of the pollution of a territory: how many thresholds of the pollution
			/// definition (scaled by the size of the world) the pollution reaches.
			/// </summary>
			public int GetTerritoryPollutionLevel(StaticString pollutionDefinitionName, FixedPoint territoryPollution, FixedPoint worldSizeFactor)
			{
				PollutionDefinition pollutionDefinition = this.gameUtils.GetDefinition<PollutionDefinition>(pollutionDefinitionName);
				FixedPoint[] thresholds = (pollutionDefinition != null) ? pollutionDefinition.TerritoryPollutionLevelThresholds : null;
				if (thresholds == null)
				{
					return 0;
				}
				int level = 0;
				while (level < thresholds.Length && territoryPollution >= thresholds[level] * worldSizeFactor)
				{
					level++;
				}
				return level;
			}
		}

		/// <summary>
		/// Status helpers of the UI.
		/// </summary>
		public class StatusHelper
		{
			/// <summary>
			/// The number of turns left under which a status category warns that it ends.
			/// </summary>
			public const int WarningBlipRemainingTurns = 1;

			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public StatusHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// Whether a status category warns that it is about to end: one of its statuses is
			/// still running and ends within the warning turns.
			/// </summary>
			public bool HasWarningBlip(ref EntityStatusSummary.StatusCategoryInfo statusCategoryInfo)
			{
				return !statusCategoryInfo.AllStatusAreTimedOut && statusCategoryInfo.RemainingTurns >= 0 && statusCategoryInfo.RemainingTurns <= StatusHelper.WarningBlipRemainingTurns;
			}
		}

		/// <summary>
		/// Helpers of the constructions that the whole empire builds.
		/// </summary>
		public class EmpireWideHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public EmpireWideHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// The index of the empire-wide construction of a constructible by an empire, -1 when
			/// there is none. For a construction (forConstruction) only those that were started
			/// count.
			/// </summary>
			public int IndexOfEmpireWideConstructionInfo(StaticString constructibleDefinitionName, int empireIndex, bool forConstruction = true)
			{
				ArrayWithFrame<EmpireWideConstructionInfo> empireWideConstructionInfos = Snapshots.GameSnapshot.PresentationData.EmpireWideConstructionInfo;
				if (empireWideConstructionInfos == null || StaticString.IsNullOrEmpty(constructibleDefinitionName))
				{
					return -1;
				}
				for (int i = 0; i < empireWideConstructionInfos.Length; i++)
				{
					ref EmpireWideConstructionInfo empireWideConstructionInfo = ref empireWideConstructionInfos.Data[i];
					if (!empireWideConstructionInfo.IsAllocated || empireWideConstructionInfo.EmpireIndex != empireIndex || empireWideConstructionInfo.Definition == null || empireWideConstructionInfo.Definition.Name != constructibleDefinitionName)
					{
						continue;
					}
					if (forConstruction && empireWideConstructionInfo.ProductionInvestedInPercent <= FixedPoint.Zero && empireWideConstructionInfo.ProductionGainInPercent <= FixedPoint.Zero)
					{
						continue;
					}
					return i;
				}
				return -1;
			}
		}

		/// <summary>
		/// Army action helpers of the UI.
		/// </summary>
		public class ArmyActionsHelper
		{
			private readonly GameUtils gameUtils;

			/// <summary>
			/// Reads the game through the game helper.
			/// </summary>
			public ArmyActionsHelper(GameUtils gameUtils)
			{
				this.gameUtils = gameUtils;
			}

			/// <summary>
			/// Appends what cutting a forest does: the turns it takes, the terrain it leaves, the
			/// production given to a settlement and the siege points given to a siege.
			/// </summary>
			public void LocalizeCutForestEffects(int remainingTurns, byte terrainType, byte destinationTerrainType, FixedPoint productionGain, SimulationEntityGUID recipientSettlement, FixedPoint siegePointNet, SimulationEntityGUID recipientSiege, StringBuilder stringBuilder)
			{
				TextUtils textUtils = this.gameUtils.dependencies.TextUtils;
				FormatUtils formatUtils = this.gameUtils.dependencies.FormatUtils;
				stringBuilder.AppendLine();
				stringBuilder.Append(textUtils.Localize("%ArmyActionCutForestTerrainChangeFormat", this.GetTerrainTypeTitle(terrainType), this.GetTerrainTypeTitle(destinationTerrainType), false));
				stringBuilder.AppendLine();
				stringBuilder.Append(textUtils.Localize("%ArmyActionCutForestDurationFormat", formatUtils.FormatDuration(remainingTurns, true), false));
				int settlementIndex;
				if (recipientSettlement != SimulationEntityGUID.Zero && productionGain > FixedPoint.Zero && Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(recipientSettlement, out settlementIndex))
				{
					stringBuilder.AppendLine();
					stringBuilder.Append(textUtils.Localize("%ArmyActionCutForestProductionGainFormat", formatUtils.FormatAmount(productionGain, false, Rounding.Default, true), textUtils.Localize(Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementIndex].EntityName.ToString(), false), false));
				}
				if (recipientSiege != SimulationEntityGUID.Zero && siegePointNet > FixedPoint.Zero)
				{
					stringBuilder.AppendLine();
					stringBuilder.Append(textUtils.Localize("%ArmyActionCutForestSiegePointGainFormat", formatUtils.FormatAmount(siegePointNet, false, Rounding.Default, true), false));
				}
			}

			private string GetTerrainTypeTitle(byte terrainType)
			{
				TerrainTypeDefinition[] terrainTypeDefinitions = Snapshots.WorldSnapshot.PresentationData.TerrainTypeDefinitions;
				if (terrainTypeDefinitions == null || terrainType >= terrainTypeDefinitions.Length || terrainTypeDefinitions[terrainType] == null)
				{
					return this.gameUtils.dependencies.TextUtils.ErrorText("Terrain " + terrainType);
				}
				return this.gameUtils.dependencies.DataUtils.GetLocalizedTitle(terrainTypeDefinitions[terrainType].Name);
			}
		}
	}
}

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		public partial class SocietyHelper
		{
			/// <summary>
			/// The status of a civic for the local empire; false when the civic is unknown.
			/// </summary>
			public bool TryGetCivicStatus(StaticString civicDefinitionName, out CivicStatuses civicStatus)
			{
				civicStatus = default(CivicStatuses);
				CivicsScreenSnapshot.Data presentationData = Snapshots.CivicsScreenSnapshot.PresentationData;
				if (presentationData == null || presentationData.CivicInfo == null || StaticString.IsNullOrEmpty(civicDefinitionName))
				{
					return false;
				}
				int civicIndex = presentationData.IndexOfCivicInfo(civicDefinitionName);
				if (civicIndex < 0 || civicIndex >= presentationData.CivicInfo.Length)
				{
					return false;
				}
				CivicStatuses[] civicStatusPerMajorEmpire = presentationData.CivicInfo[civicIndex].CivicStatusPerMajorEmpire as CivicStatuses[];
				int empireIndex = this.gameUtils.GetCurrentEmpireInfo().EmpireIndex;
				if (civicStatusPerMajorEmpire == null || empireIndex < 0 || empireIndex >= civicStatusPerMajorEmpire.Length)
				{
					return false;
				}
				civicStatus = civicStatusPerMajorEmpire[empireIndex];
				return true;
			}

			/// <summary>
			/// The progress (0 to 1) of the revolution that an empire is going through and the
			/// turns before it ends; false when the empire is not in a revolution.
			/// </summary>
			public bool TryComputeRevolutionData(ref EmpireInfo empireInfo, ref float revolutionProgress, ref int numberOfTurns)
			{
				if (!empireInfo.IsInRevolution)
				{
					return false;
				}
				int revolutionDuration = Snapshots.RevolutionImmersiveSnapshot.PresentationData.RevolutionDuration;
				numberOfTurns = System.Math.Max(0, empireInfo.RevolutionRemainingTurns);
				revolutionProgress = (revolutionDuration > 0) ? UnityEngine.Mathf.Clamp01(1f - (float)numberOfTurns / (float)revolutionDuration) : 1f;
				return true;
			}

			/// <summary>
			/// The progress (0 to 1) toward a revolution that the instability of an empire brings,
			/// the revolution points that start it and the turns before it starts at the current
			/// rate; false when no revolution is coming (in one already, or no points gained).
			/// </summary>
			public bool TryComputeIncomingRevolutionData(ref EmpireInfo empireInfo, ref float incomingRevolutionProgress, ref float incomingRevolutionThreshold, ref int turnsBeforeRevolution)
			{
				if (empireInfo.IsInRevolution || empireInfo.RevolutionPointNet <= FixedPoint.Zero)
				{
					return false;
				}
				FixedPoint threshold = empireInfo.RevolutionPointThreshold;
				incomingRevolutionThreshold = (float)threshold;
				if (threshold <= FixedPoint.Zero)
				{
					return false;
				}
				incomingRevolutionProgress = UnityEngine.Mathf.Clamp01((float)(empireInfo.RevolutionPointStock / threshold));
				turnsBeforeRevolution = (empireInfo.RevolutionPointStock >= threshold) ? 0 : (int)FixedPoint.Ceiling((threshold - empireInfo.RevolutionPointStock) / empireInfo.RevolutionPointNet);
				return true;
			}
		}

		public partial class ReligionHelper
		{
			/// <summary>
			/// The highest tier of the tenets that a religion chose: its current tenet and those
			/// before it; -1 without a tenet.
			/// </summary>
			public int ComputeMaxTenetTierIndex(ref ReligionInfo religionInfo, ref ArrayWithFrame<TenetInfo> tenetInfos)
			{
				int maxTierIndex = -1;
				if (tenetInfos == null)
				{
					return maxTierIndex;
				}
				int tenetIndex = religionInfo.CurrentTenetIndex;
				int guard = tenetInfos.Length;
				while (tenetIndex >= 0 && tenetIndex < tenetInfos.Length && guard-- >= 0)
				{
					ref TenetInfo tenetInfo = ref tenetInfos.Data[tenetIndex];
					maxTierIndex = System.Math.Max(maxTierIndex, tenetInfo.TierIndex);
					tenetIndex = tenetInfo.PreviousTenetIndex;
				}
				return maxTierIndex;
			}

			/// <summary>
			/// The followers of a religion and the followers that its next tier of tenets asks;
			/// false when it has reached the last tier.
			/// </summary>
			public bool TryComputeProgressToNextTenets(ref ReligionInfo religionInfo, ref ArrayWithFrame<TenetTierInfo> tenetTierInfos, ref int currentProgress, ref int targetProgress)
			{
				int nextTierIndex = (int)religionInfo.CurrentTierIndex + 1;
				if (tenetTierInfos == null || nextTierIndex < 0 || nextTierIndex >= tenetTierInfos.Length)
				{
					return false;
				}
				currentProgress = religionInfo.FollowerCount;
				targetProgress = tenetTierInfos.Data[nextTierIndex].RequiredFollowerCount;
				return true;
			}

			/// <summary>
			/// The followers that the next tier of tenets of a religion still needs and the turns
			/// before it gets them at the current rate of spread (-1 when not growing); false when
			/// it has reached the last tier.
			/// </summary>
			public bool TryComputeProgressToNextTenets(ref ReligionInfo religionInfo, out int neededProgress, out int turnsRemaining)
			{
				neededProgress = 0;
				turnsRemaining = -1;
				int currentProgress = 0;
				int targetProgress = 0;
				if (!this.TryComputeProgressToNextTenets(ref religionInfo, ref Snapshots.ReligionSnapshot.PresentationData.TenetTierInfo, ref currentProgress, ref targetProgress))
				{
					return false;
				}
				neededProgress = System.Math.Max(0, targetProgress - currentProgress);
				return true;
			}
		}
	}
}

namespace Cyrotor.Mercury.UI.Helpers
{
	public partial class GameUtils
	{
		/// <summary>
		/// The affinity of a faction (the first one it refers to), or null.
		/// </summary>
		public FactionAffinityDefinition GetFirstFactionAffinityDefinition(FactionDefinition factionDefinition)
		{
			if (factionDefinition == null)
			{
				return null;
			}
			return this.GetDefinition<FactionAffinityDefinition>(factionDefinition.FactionAffinityReference.ElementName);
		}

		/// <summary>
		/// The affinity of a faction by name (the first one it refers to), or null.
		/// </summary>
		public FactionAffinityDefinition GetFirstFactionAffinityDefinition(StaticString factionDefinitionName)
		{
			return this.GetFirstFactionAffinityDefinition(this.GetFactionDefinition(factionDefinitionName));
		}

		/// <summary>
		/// The UI mapper of a level of agreement of a category (named after the category and the
		/// level), or null.
		/// </summary>
		public UIMapper GetAgreementUIMapper(object agreementCategory, int agreementLevel)
		{
			if (agreementCategory == null)
			{
				return null;
			}
			UIMapper uiMapper;
			this.dependencies.DataUtils.TryGetUIMapper(new StaticString("Agreement" + agreementCategory + agreementLevel), out uiMapper);
			return uiMapper;
		}

		/// <summary>
		/// The evaluation of a district (its placement and effects) from the database; false when
		/// there is none.
		/// </summary>
		public bool TryGetDistrictEvaluation(StaticString districtDefinitionName, ref DistrictEvaluation districtEvaluation)
		{
			DistrictEvaluation evaluation;
			if (!this.TryGetDefinition(districtDefinitionName, out evaluation))
			{
				return false;
			}
			districtEvaluation = evaluation;
			return true;
		}

		/// <summary>
		/// The general action type that has the name of an army action type; false when there is
		/// none.
		/// </summary>
		public bool TryGetActionTypeFromArmyActionType(ArmyActionType armyActionType, out ActionType actionType)
		{
			return Enum.TryParse(armyActionType.ToString(), false, out actionType) && Enum.IsDefined(typeof(ActionType), actionType);
		}

		/// <summary>
		/// Whether an empire is at war with the local empire.
		/// </summary>
		public bool IsAtWarWithLocalEmpire(int empireIndex)
		{
			return this.GetDiplomaticStateWithLocalEmpire(empireIndex) == DiplomaticStateType.War;
		}

		/// <summary>
		/// Whether an empire is allied with the local empire.
		/// </summary>
		public bool IsAlliedWithLocalEmpire(int empireIndex)
		{
			return this.GetDiplomaticStateWithLocalEmpire(empireIndex) == DiplomaticStateType.Alliance;
		}

		/// <summary>
		/// Whether a major empire other than the local one is its ally; with onlyKnown, only
		/// the empires that the local empire knows count.
		/// </summary>
		public bool IsAnyMajorEmpireAlliedWithLocalEmpire(bool onlyKnown)
		{
			int localEmpireIndex = this.GetCurrentEmpireInfo().EmpireIndex;
			int numberOfMajorEmpires = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
			for (int i = 0; i < numberOfMajorEmpires; i++)
			{
				if (i == localEmpireIndex || (onlyKnown && !this.IsMajorEmpireKnownByLocalEmpire(i)))
				{
					continue;
				}
				if (this.IsAlliedWithLocalEmpire(i))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The UI mapper of how an empire stands toward the local empire (itself, ally, enemy or
		/// none); violent animals are enemies.
		/// </summary>
		public UIMapper GetEmpireDiplomaticAttitude(int empireIndex, ArmyFlags armyFlags)
		{
			UIDiplomaticAttitude attitude = UIDiplomaticAttitude.None;
			if ((armyFlags & ArmyFlags.Violent) != 0)
			{
				attitude = UIDiplomaticAttitude.Enemy;
			}
			else if (empireIndex == this.GetCurrentEmpireInfo().EmpireIndex)
			{
				attitude = UIDiplomaticAttitude.Self;
			}
			else if (this.IsAlliedWithLocalEmpire(empireIndex))
			{
				attitude = UIDiplomaticAttitude.Ally;
			}
			else if (this.IsAtWarWithLocalEmpire(empireIndex))
			{
				attitude = UIDiplomaticAttitude.Enemy;
			}
			return this.dependencies.DataUtils.EnumUIMappers.GetEnumUIMapper(attitude);
		}

		/// <summary>
		/// Whether the owner of a diplomatic summary sees a ping: it sent it, it is one of its
		/// targets, or (with addMergedBit) the ping is shared with it through an alliance.
		/// </summary>
		public bool IsPingVisibleBy(ref PingInfo pingInfo, ref DiplomaticEmpireSummary diplomaticSummary, bool addMergedBit)
		{
			int ownerEmpireIndex = diplomaticSummary.OwnerEmpireIndex;
			if (pingInfo.SourceEmpireIndex == ownerEmpireIndex)
			{
				return true;
			}
			if (ownerEmpireIndex >= 0 && ownerEmpireIndex < 32 && (pingInfo.TargetEmpireBits & (1 << ownerEmpireIndex)) != 0)
			{
				return true;
			}
			return addMergedBit && pingInfo.IsPingVisibleBy(ref diplomaticSummary);
		}

		private DiplomaticStateType GetDiplomaticStateWithLocalEmpire(int empireIndex)
		{
			ref DiplomaticEmpireSummary diplomaticSummary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary;
			object relationSummaries = diplomaticSummary.RelationSummaries;
			if (relationSummaries == null || !this.IsMajorEmpire(empireIndex) || empireIndex >= diplomaticSummary.RelationSummaries.Length)
			{
				return default(DiplomaticStateType);
			}
			return diplomaticSummary.RelationSummaries[empireIndex].CurrentState;
		}
	}
}

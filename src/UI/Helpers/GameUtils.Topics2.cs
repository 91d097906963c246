using System.Text;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;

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

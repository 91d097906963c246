/*
 * Decides whether a tutorial element may be shown by testing its definition's prerequisites
 * against the presentation snapshots of the local empire. It also supplies the tag, domain and
 * completion-action mappings that the tutorial and UI code use. CheckPrerequisites is the entry
 * point: it runs the level, domain, subdomain, reminder and category gates, then the
 * domain-specific and general prerequisite checkers, and stops at the first one that fails. Most
 * checkers read one value through a Get...Value method and compare it with CheckValue. Shared
 * static state holds the level and domain index maps built by the static constructor, and tag and
 * name tables that the Initialize... methods must fill before the tag lookups can be used.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Prerequisites;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using System;
using System.Collections.Generic;
using BattleArmyFlags = Cyrotor.Mercury.Simulation.ArmyFlags;

namespace Cyrotor.Mercury.Presentation
{
	public static class TutorialHelper
	{
		/// <summary>
		/// Maps each single-bit TutorialLevel to its bit position, for example the level whose
		/// value is 4 maps to 2. It is filled once in the static constructor and has one entry per
		/// name declared in TutorialLevel.
		/// </summary>
		public static Dictionary<TutorialLevel, int> TutorialLevelToIndex;

		/// <summary>
		/// Inverse of TutorialLevelToIndex: bit position to the TutorialLevel whose value is 1
		/// shifted left by that position.
		/// </summary>
		public static Dictionary<int, TutorialLevel> TutorialIndexToLevel;

		/// <summary>
		/// Maps each single-bit TutorialDomain to its bit position. The static constructor builds
		/// it with a 64-bit shift, so domains may use bits above 31.
		/// </summary>
		public static Dictionary<TutorialDomain, int> TutorialDomainToIndex;

		/// <summary>
		/// Inverse of TutorialDomainToIndex: bit position to the TutorialDomain whose value has
		/// only that bit set.
		/// </summary>
		public static Dictionary<int, TutorialDomain> TutorialIndexToDomain;

		/// <summary>
		/// Number of names declared in TutorialLevel, used as the dictionary capacity and as the
		/// count of bit positions mapped.
		/// </summary>
		public static int LevelCapacity;

		/// <summary>
		/// Number of names declared in TutorialDomain, used the same way as LevelCapacity for the
		/// domain maps.
		/// </summary>
		public static int DomainCapacity;

		/// <summary>
		/// Notification data types indexed by the integer value of NotificationPrerequisite.Type,
		/// so the order set in the static constructor must match that enum's values.
		/// </summary>
		private static Type[] notificationTypes;

		/// <summary>
		/// Constructible definition name to its tutorial tags. It stays null until
		/// InitializeConstructibleSlotItemTags runs, and every lookup uses the indexer, so a name
		/// missing from the table throws.
		/// </summary>
		private static Dictionary<StaticString, StaticString[]> constructibleTagsDictionary;

		/// <summary>
		/// Names of narrative events in the civics category, refilled by
		/// InitializeCivicsDefinitions and read by the society prerequisite.
		/// </summary>
		private static List<StaticString> civicsDefinitionNames;

		/// <summary>
		/// Category element name that InitializeCivicsDefinitions matches against each narrative
		/// event's category.
		/// </summary>
		private static StaticString civicsCategoryName;

		/// <summary>
		/// Unit definition names of the siege-weapon class, refilled by
		/// InitializeSiegeUnitDefinitions and used to tag battle participants.
		/// </summary>
		private static HashSet<StaticString> siegeUnitDefinitionNames;

		/// <summary>
		/// Unit class name passed to UnitDefinition.GetUnitDefinitionsWithClass when the siege set
		/// is rebuilt.
		/// </summary>
		private static StaticString unitClassSiegeWeaponName;

		/// <summary>
		/// Returns true only when every gate and prerequisite passes, and returns false at the
		/// first one that fails. The cheap gates come first: controller presence, domain, level,
		/// per-domain waiting turns, subdomain, reminder delay and category. Then era, empire,
		/// entity status and path curiosity prerequisites apply in every domain, the army,
		/// settlement, constructible, diplomacy, religion, battle and district sets apply only for
		/// their domains, and the notification, curiosity, deposit, society, minor faction and
		/// affinity checks close the chain. The element is passed by ref because the reminder check
		/// reads its per-level lock data.
		/// </summary>
		public static bool CheckPrerequisites(ref TutorialElement element, TutorialDomain currentDomain, TutorialSubDomain currentSubdomain, TutorialLevel currentLevel, TutorialCategory category, SimulationEntityGUID selectedEntityGuid)
		{
			TutorialElementDefinition definition = element.Definition;
			// Local empire index, passed to every checker that compares ownership or reads
			// per-empire data.
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			if (Presentation.PresentationTutorialController == null)
			{
				return false;
			}
			if (Snapshots.GameSnapshot == null)
			{
				return false;
			}
			// A definition with no domain is never shown.
			if (definition.Domain == TutorialDomain.None)
			{
				return false;
			}
			if (!CheckLevel(definition, currentLevel))
			{
				return false;
			}
			if (!CheckDomainUpdate(definition, currentDomain))
			{
				return false;
			}
			// A definition whose subdomain is None accepts any current subdomain; otherwise the
			// subdomain must match exactly.
			if (element.Definition.SubDomain != TutorialSubDomain.None)
			{
				TutorialSubDomain subDomain = element.Definition.SubDomain;
				TutorialSubDomain tutorialSubDomain = currentSubdomain;
				if (subDomain != tutorialSubDomain)
				{
					return false;
				}
			}
			// Only reminders have the extra delay since unlock; other elements skip this check.
			if (definition.IsReminder && !CheckReminderValidity(ref element))
			{
				return false;
			}
			if (!CheckCategory(definition, category))
			{
				return false;
			}
			if (!CheckEraPrerequisite(ref definition.EraPrerequisite, empireIndex))
			{
				return false;
			}
			// Each prerequisite array is optional, and a null array imposes no condition. An empty
			// array passes too, because the loop does not run.
			if (definition.EmpirePropertyPrerequisites != null)
			{
				int count = definition.EmpirePropertyPrerequisites.Length;
				for (int i = 0; i < count; i++)
				{
					if (!CheckEmpirePropertyPrerequisite(ref definition.EmpirePropertyPrerequisites[i], empireIndex))
					{
						return false;
					}
				}
			}
			if (definition.EntityStatusPrerequisites != null)
			{
				int count = definition.EntityStatusPrerequisites.Length;
				for (int i = 0; i < count; i++)
				{
					if (!CheckEntityStatusPrerequisite(ref definition.EntityStatusPrerequisites[i], currentDomain))
					{
						return false;
					}
				}
			}
			if (definition.PathCuriosityPrerequisites != null)
			{
				int count = definition.PathCuriosityPrerequisites.Length;
				for (int i = 0; i < count; i++)
				{
					// Copies the prerequisite into a local, then passes that local by ref to the
					// path checker.
					Cyrotor.Mercury.Data.Simulation.Prerequisites.PathCuriosityPrerequisite pathCuriosityPrerequisite = definition.PathCuriosityPrerequisites[i];
					if (!CheckCuriosityPathPrerequisite(ref pathCuriosityPrerequisite))
					{
						return false;
					}
				}
			}
			// Army property, action and composition prerequisites are tested only when the current
			// domain is exactly Army, so they never block elements in other domains.
			if (currentDomain == TutorialDomain.Army)
			{
				if (definition.ArmyPropertyPrerequisites != null)
				{
					int count = definition.ArmyPropertyPrerequisites.Length;
					for (int i = 0; i < count; i++)
					{
						if (!CheckArmyPropertyPrerequisite(ref definition.ArmyPropertyPrerequisites[i]))
						{
							return false;
						}
					}
				}
				if (definition.ArmyActionPrerequisites != null)
				{
					int count = definition.ArmyActionPrerequisites.Length;
					for (int i = 0; i < count; i++)
					{
						if (!CheckArmyActionPrerequisite(ref definition.ArmyActionPrerequisites[i]))
						{
							return false;
						}
					}
				}
				// Called even when the composition array is null. The method treats null as no
				// conditions, but it still fails while the army cursor snapshot has not been
				// refreshed.
				if (!CheckArmyCompositionPrerequisites(definition.ArmyCompositionPrerequisites))
				{
					return false;
				}
			}
			// Settlement property and action prerequisites apply to the settlement, minor faction
			// settlement and district domains. All of them read the settlement cursor snapshot.
			if (currentDomain == TutorialDomain.Settlement || currentDomain == TutorialDomain.MinorFactionSettlement || currentDomain == TutorialDomain.District)
			{
				if (definition.SettlementPropertyPrerequisites != null)
				{
					int count = definition.SettlementPropertyPrerequisites.Length;
					for (int i = 0; i < count; i++)
					{
						if (!CheckSettlementPropertyPrerequisite(ref definition.SettlementPropertyPrerequisites[i], definition))
						{
							return false;
						}
					}
				}
				if (definition.SettlementActionPrerequisites != null)
				{
					int count = definition.SettlementActionPrerequisites.Length;
					for (int i = 0; i < count; i++)
					{
						if (!CheckSettlementActionPrerequisite(ref definition.SettlementActionPrerequisites[i]))
						{
							return false;
						}
					}
				}
			}
			// The constructible prerequisite applies only to the Settlement and District domains,
			// not to minor faction settlements.
			if ((currentDomain == TutorialDomain.Settlement || currentDomain == TutorialDomain.District) && !CheckConstructiblePrerequisite(ref definition.ConstructiblePrerequisite, empireIndex))
			{
				return false;
			}
			if (currentDomain == TutorialDomain.Diplomacy)
			{
				int count = definition.DiplomacyPropertyPrerequisites.Length;
				for (int i = 0; i < count; i++)
				{
					if (!CheckDiplomacyPropertyPrerequisite(ref definition.DiplomacyPropertyPrerequisites[i], definition))
					{
						return false;
					}
				}
			}
			if (currentDomain == TutorialDomain.Religion || currentDomain == TutorialDomain.ReligionMissionary || currentDomain == TutorialDomain.ReligionInspection)
			{
				int count = definition.ReligionPropertyPrerequisites.Length;
				for (int i = 0; i < count; i++)
				{
					if (!CheckReligionPropertyPrerequisite(ref definition.ReligionPropertyPrerequisites[i], empireIndex))
					{
						return false;
					}
				}
			}
			if (currentDomain == TutorialDomain.Battle || currentDomain == TutorialDomain.BattleAftermath)
			{
				// Battle property checks need the battle behind the selected entity; if the report
				// controller does not know it, the element fails before any property is read.
				if (!Presentation.PresentationBattleReportController.TryGetBattle(selectedEntityGuid, out PresentationBattle presentationBattle))
				{
					return false;
				}
				int count = definition.BattlePropertyPrerequisites.Length;
				for (int i = 0; i < count; i++)
				{
					if (!CheckBattlePropertyPrerequisite(ref definition.BattlePropertyPrerequisites[i], empireIndex, presentationBattle))
					{
						return false;
					}
				}
			}
			if (currentDomain == TutorialDomain.District && !CheckDistrictPlacementPrerequisite(ref definition.DistrictPlacementPrerequisite))
			{
				return false;
			}
			if (!CheckNotificationPrerequisite(ref definition.NotificationPrerequisite, empireIndex))
			{
				return false;
			}
			if (!CheckCuriosityPrerequisite(ref definition.CuriosityPrerequisite, empireIndex))
			{
				return false;
			}
			// Tests the Battle and BattleAftermath bits instead of comparing for equality, so any
			// domain value that shares either bit also runs the battle panel check.
			if ((currentDomain & (TutorialDomain.Battle | TutorialDomain.BattleAftermath)) != 0 && !CheckBattlePanelPrerequisite(ref definition.BattlePanelPrerequisite, selectedEntityGuid, empireIndex))
			{
				return false;
			}
			if (!CheckDepositPrerequisite(ref definition.DepositPrerequisite, empireIndex))
			{
				return false;
			}
			if (!CheckSocietyPrerequisite(ref definition.SocietyPrerequisite, empireIndex))
			{
				return false;
			}
			// Minor faction prerequisites are read only from the two minor faction domains,
			// because the checker reads the army or settlement cursor that matches each of them.
			if ((currentDomain == TutorialDomain.MinorFaction || currentDomain == TutorialDomain.MinorFactionSettlement) && !CheckMinorFactionPrerequisite(ref definition.MinorFactionPrerequisite, currentDomain))
			{
				return false;
			}
			// Affinity is checked only when a specific affinity is required, which skips the
			// affinity panel snapshot in the common case.
			if (definition.AffinityPrerequisites.RequieredAffinity != AffinityPrerequisites.Affinity.None && !CheckAffinityPrerequisite(ref definition.AffinityPrerequisites, empireIndex))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A reminder becomes valid only after TurnBeforeReminder turns have passed since the
		/// element unlocked at the current level index. For example, with an unlock on turn 10 and
		/// a delay of 3, turns 10 to 12 fail and turn 13 passes.
		/// </summary>
		private static bool CheckReminderValidity(ref TutorialElement element)
		{
			int unlockTurn = element.LockDataPerLevel[Presentation.PresentationTutorialController.CurrentLevelIndex].UnlockTurn;
			if (Snapshots.GameSnapshot.PresentationData.CurrentTurn - unlockTurn < Presentation.PresentationTutorialController.ControllerSettings.TurnBeforeReminder)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Limits how often tutorials appear in one domain: the current turn must be at least
		/// TurnBetweenTutorialsPerDomain turns after the domain's last update. With a last update
		/// on turn 20 and a gap of 2, turn 21 fails and turn 22 passes. A non-reminder marked
		/// SkipWaitingTurns bypasses the wait, while a reminder waits even when that flag is set.
		/// </summary>
		private static bool CheckDomainUpdate(TutorialElementDefinition definition, TutorialDomain currentDomain)
		{
			if (!definition.IsReminder && definition.SkipWaitingTurns)
			{
				return true;
			}
			int lastUpdatedTurnForDomain = Presentation.PresentationTutorialController.GetLastUpdatedTurnForDomain(currentDomain);
			if (Snapshots.GameSnapshot.PresentationData.CurrentTurn - lastUpdatedTurnForDomain < Presentation.PresentationTutorialController.ControllerSettings.TurnBetweenTutorialsPerDomain)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Level is a bit mask, so a definition listing several levels passes when any of its bits
		/// is in the current level.
		/// </summary>
		private static bool CheckLevel(TutorialElementDefinition definition, TutorialLevel currentLevel)
		{
			if ((definition.Level & currentLevel) == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Category is compared as a bit mask on the unsigned values, so a definition passes if it
		/// shares at least one category bit with the requested category.
		/// </summary>
		private static bool CheckCategory(TutorialElementDefinition definition, TutorialCategory category)
		{
			if (((uint)definition.Category & (uint)category) == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// An EraIndex of -1 means no era requirement. Otherwise the local empire's era is compared
		/// with Equal or MoreOrEqual, and any other operator throws. The empireIndex argument is
		/// not used; the era is always read from LocalEmpireInfo.
		/// </summary>
		private static bool CheckEraPrerequisite(ref EraPrerequisite eraPrerequisite, int empireIndex)
		{
			if (eraPrerequisite.EraIndex == -1)
			{
				return true;
			}
			int eraIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EraIndex;
			switch (eraPrerequisite.Operator)
			{
			case EraPrerequisite.Operators.Equal:
				return eraIndex == eraPrerequisite.EraIndex;
			case EraPrerequisite.Operators.MoreOrEqual:
				return eraIndex >= eraPrerequisite.EraIndex;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Each flag in the prerequisite adds one condition, and a flag left false adds nothing, so
		/// an all-false prerequisite passes. The conditions are tested in order, and the method
		/// returns false at the first one that fails.
		/// </summary>
		private static bool CheckSocietyPrerequisite(ref SocietyPrerequisite societyPrerequisite, int empireIndex)
		{
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
			// Culture gauges count as available only when the empire's ideology axes are unlocked
			// and the scenario enables ideologies.
			if (societyPrerequisite.CultureGaugesAvailable && (!empireInfo.IdeologyInfo.AreAxesUnlocked || !ScenarioUtils.AreIdeologiesEnabled))
			{
				return false;
			}
			// A visible civic point gauge requires the empire to be neither in revolution nor
			// holding any revolution points.
			if (societyPrerequisite.CivicPointGaugeVisible && (empireInfo.IsInRevolution || empireInfo.RevolutionPointStock > 0))
			{
				return false;
			}
			// Searches the empire's settlements for one with a cultural osmosis event on a visible
			// tile. CivicShakedownVisible requires a Pillaging event and TechnologieForSaleVisible
			// requires a StealingKnowledge event. When both flags are set, one event has to pass
			// both type tests.
			if (societyPrerequisite.TechnologieForSaleVisible || societyPrerequisite.CivicShakedownVisible)
			{
				bool found = false;
				AssertSnapshot(Snapshots.CulturalOsmosisSnapshot);
				// Without osmosis event data no settlement can match, so the check fails at once.
				if (Snapshots.CulturalOsmosisSnapshot.PresentationData.CulturalOsmosisEventInfo.Data == null)
				{
					return false;
				}
				SettlementInfo[] settlementInfos = (SettlementInfo[])Snapshots.GameSnapshot.PresentationData.SettlementInfo;
				foreach (SettlementInfo settlementInfo in settlementInfos)
				{
					if (settlementInfo.EmpireIndex == empireIndex && settlementInfo.CulturalOsmosisEventIndex >= 0)
					{
						// The settlement's event index selects its entry in the osmosis snapshot's
						// event array; only non-negative indexes reach this line.
						ref Cyrotor.Mercury.Interop.CulturalOsmosisEventInfo osmosisEvent = ref Snapshots.CulturalOsmosisSnapshot.PresentationData.CulturalOsmosisEventInfo.Data[settlementInfo.CulturalOsmosisEventIndex];
						if (!societyPrerequisite.CivicShakedownVisible || osmosisEvent.EventType == Cyrotor.Mercury.Interop.CulturalOsmosisEventInfo.Type.Pillaging)
						{
							if (!societyPrerequisite.TechnologieForSaleVisible || osmosisEvent.EventType == Cyrotor.Mercury.Interop.CulturalOsmosisEventInfo.Type.StealingKnowledge)
							{
								if (Presentation.PresentationVisibilityController.IsTileVisible(settlementInfo.TileIndex))
								{
									found = true;
									break;
								}
							}
						}
					}
				}
				if (!found)
				{
					return false;
				}
			}
			// Passes only when the last narrative event the tutorial controller saw opened is one
			// of the civics events gathered by InitializeCivicsDefinitions.
			if (societyPrerequisite.CivicsNarrativeEventDisplayed && !civicsDefinitionNames.Contains(Presentation.PresentationTutorialController.LastOpenedNarrativeeEventName))
			{
				return false;
			}
			// The votable civics count is stored per major empire and indexed by the local empire
			// index, and at least one civic must be votable.
			if (societyPrerequisite.AtLeastOneCivicsVotable)
			{
				AssertSnapshot(Snapshots.CivicsScreenSnapshot);
				if (Snapshots.CivicsScreenSnapshot.PresentationData.NumberOfVotableCivicsPerMajorEmpire[empireIndex] < 1)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Fails when the property has no value mapping, and otherwise compares the value with the
		/// configured threshold through CheckValue.
		/// </summary>
		private static bool CheckEmpirePropertyPrerequisite(ref EmpirePropertyPrerequisite propertyPrerequisite, int empireIndex)
		{
			FixedPoint value = default(FixedPoint);
			if (!GetEmpirePropertyValue(ref propertyPrerequisite, empireIndex, out value))
			{
				return false;
			}
			return CheckValue(value, propertyPrerequisite.Value, propertyPrerequisite.Operator);
		}

		/// <summary>
		/// An out-of-range path index fails. A non-zero PathState asks for that exact state; a zero
		/// PathState compares progress, so the path's current step Index must be at least
		/// StepIndex. With StepIndex 2, a path at step 3 passes and a path at step 1 fails.
		/// </summary>
		private static bool CheckCuriosityPathPrerequisite(ref Cyrotor.Mercury.Data.Simulation.Prerequisites.PathCuriosityPrerequisite pathCuriosityPrerequisite)
		{
			Cyrotor.Mercury.Interop.TutorialSnapshot.Data presentationData = Snapshots.TutorialSnapshot.PresentationData;
			if (pathCuriosityPrerequisite.PathIndex < 0 || pathCuriosityPrerequisite.PathIndex >= presentationData.PathCuriosities.Length)
			{
				return false;
			}
			if (pathCuriosityPrerequisite.PathState != 0)
			{
				return presentationData.PathCuriosities.Data[pathCuriosityPrerequisite.PathIndex].PathState == pathCuriosityPrerequisite.PathState;
			}
			return presentationData.PathCuriosities.Data[pathCuriosityPrerequisite.PathIndex].Index >= pathCuriosityPrerequisite.StepIndex;
		}

		/// <summary>
		/// Reads one empire or world quantity into a FixedPoint. Flags are encoded as 1 or 0 so
		/// they can be compared with Equal or Different. An unmapped property is logged and returns
		/// false with value left at zero, and the caller then fails the prerequisite.
		/// </summary>
		private static bool GetEmpirePropertyValue(ref EmpirePropertyPrerequisite propertyPrerequisite, int empireIndex, out FixedPoint value)
		{
			value = FixedPoint.Zero;
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
			switch (propertyPrerequisite.Property)
			{
			case EmpirePropertyPrerequisite.Properties.FameStock:
				value = empireInfo.FameStock;
				break;
			case EmpirePropertyPrerequisite.Properties.KnowledgeStock:
				value = empireInfo.KnowledgeStock;
				break;
			case EmpirePropertyPrerequisite.Properties.MoneyStock:
				value = empireInfo.MoneyStock;
				break;
			case EmpirePropertyPrerequisite.Properties.NumberOfCitizens:
				value = empireInfo.SumOfPopulation;
				break;
			case EmpirePropertyPrerequisite.Properties.Stability:
				value = empireInfo.EmpireStability;
				break;
			case EmpirePropertyPrerequisite.Properties.CivicPointGaugeCharging:
				value = (empireInfo.IsInRevolution ? 1 : 0);
				break;
			case EmpirePropertyPrerequisite.Properties.CapitalCityExists:
			{
				// A negative capital settlement index means no capital, which gives 0.
				int capitalExists = ((empireInfo.CapitalSettlementIndex >= 0) ? 1 : 0);
				value = capitalExists;
				break;
			}
			case EmpirePropertyPrerequisite.Properties.NumberOfErasStars:
				value = empireInfo.EraStarsCount;
				break;
			case EmpirePropertyPrerequisite.Properties.StrategicResources:
				value = empireInfo.StrategicResourceAccessCount;
				break;
			case EmpirePropertyPrerequisite.Properties.LuxuryResources:
				value = empireInfo.LuxuryResourceAccessCount;
				break;
			case EmpirePropertyPrerequisite.Properties.CatchUpScore:
				value = empireInfo.EraStarCatchupInfo.Score;
				break;
			case EmpirePropertyPrerequisite.Properties.NumberOfBarbarianArmies:
				// The visible-count helpers count only entities on tiles currently visible to the
				// local player, not every entity in the world.
				value = GetVisibleArmyCount(TutorialEmpireType.MinorEmpire);
				break;
			case EmpirePropertyPrerequisite.Properties.NumberOfBarbarianCities:
				value = GetVisibleCityCount(TutorialEmpireType.MinorEmpire);
				break;
			case EmpirePropertyPrerequisite.Properties.NextCivilisationChoiceState:
				value = GetCivilizationChoiceState(ref empireInfo);
				break;
			case EmpirePropertyPrerequisite.Properties.NumberOfPeacefulLesserEmpireArmies:
				value = GetVisibleArmyCount(TutorialEmpireType.PeacefulLesserEmpire);
				break;
			case EmpirePropertyPrerequisite.Properties.NumberOfViolentLesserEmpireArmies:
				value = GetVisibleArmyCount(TutorialEmpireType.ViolentLesserEmpire);
				break;
			case EmpirePropertyPrerequisite.Properties.NumberOfLesserEmpireSpawnPoints:
				value = GetVisibleSpawnPointCount(TutorialEmpireType.LesserEmpire);
				break;
			case EmpirePropertyPrerequisite.Properties.NumberOfHolySite:
				value = GetVisibleHolySiteCount();
				break;
			case EmpirePropertyPrerequisite.Properties.NumberOfUnfinishedRansack:
				// Unfinished and finished ransacks are counted separately and only for armies of
				// the given empire.
				value = GetRansackCount(completedRansack: false, empireIndex);
				break;
			case EmpirePropertyPrerequisite.Properties.NumberOfFinishedRansack:
				value = GetRansackCount(completedRansack: true, empireIndex);
				break;
			case EmpirePropertyPrerequisite.Properties.NumberOfEmpireWithDiplomaticRelation:
				value = GetAvailableDiplomaticRelationCount();
				break;
			case EmpirePropertyPrerequisite.Properties.NumberOfEmpireAtWar:
				value = GetDiplomaticRelationCount(DiplomaticStateType.War);
				break;
			case EmpirePropertyPrerequisite.Properties.NumberOfArmy:
				value = empireInfo.ArmyCount;
				break;
			case EmpirePropertyPrerequisite.Properties.CanEmbarkUnit:
				value = (GetAnyArmyAbleToEmbark(empireIndex) ? 1 : 0);
				break;
			case EmpirePropertyPrerequisite.Properties.TurnIndex:
				value = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
				break;
			case EmpirePropertyPrerequisite.Properties.NumberOfCancelableScientistAffinity:
				value = Snapshots.TutorialSnapshot.PresentationData.NumberOfCancelableScientistAffinity;
				break;
			case EmpirePropertyPrerequisite.Properties.CanAssimilateSettlement:
				// 1 when the tutorial snapshot holds a settlement GUID for the warmonger ability,
				// 0 when it holds the zero GUID.
				value = ((Snapshots.TutorialSnapshot.PresentationData.SettlementGUIDForWarmongerAbility != SimulationEntityGUID.Zero) ? 1 : 0);
				break;
			case EmpirePropertyPrerequisite.Properties.InfluenceStock:
				value = empireInfo.InfluenceStock;
				break;
			case EmpirePropertyPrerequisite.Properties.FoundedOneCity:
				value = (Snapshots.TutorialSnapshot.PresentationData.HasFoundedOneCity ? 1 : 0);
				break;
			case EmpirePropertyPrerequisite.Properties.GetAvailableNumberOfCityFromCityCap:
				// Number of cities still allowed under the cap. For example, a cap of 5 with 3
				// counted cities gives 2, and the value becomes negative when more cities count
				// toward the cap than it allows.
				value = empireInfo.CityCap - empireInfo.CityCountingTowardCap;
				break;
			case EmpirePropertyPrerequisite.Properties.BattleFought:
				value = Snapshots.TutorialSnapshot.PresentationData.BattleFought;
				break;
			default:
				Diagnostics.LogError($"Not implemented: EmpirePropertyPrerequisite.Properties.{propertyPrerequisite.Property}");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Compares a settlement cursor value with the configured threshold.
		/// </summary>
		private static bool CheckSettlementPropertyPrerequisite(ref SettlementPropertyPrerequisite propertyPrerequisite, TutorialElementDefinition element)
		{
			return CheckValue(GetSettlementPropertyValue(ref propertyPrerequisite, element), propertyPrerequisite.Value, propertyPrerequisite.Operator);
		}

		/// <summary>
		/// Reads the value from the settlement cursor snapshot. Before that snapshot has been
		/// refreshed it returns -1, so a MoreOrEqual threshold of 0 or more fails and a LessOrEqual
		/// threshold of 0 or more passes. An unknown property throws.
		/// </summary>
		private static FixedPoint GetSettlementPropertyValue(ref SettlementPropertyPrerequisite propertyPrerequisite, TutorialElementDefinition element)
		{
			AssertSnapshot(Snapshots.SettlementCursorSnapshot);
			if (!Snapshots.SettlementCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				return -1;
			}
			Cyrotor.Mercury.Interop.SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
			switch (propertyPrerequisite.Property)
			{
			case SettlementPropertyPrerequisite.Properties.GrowthNet:
				return presentationData.GrowthNet;
			case SettlementPropertyPrerequisite.Properties.ProductionNet:
				return presentationData.ProductionNet;
			case SettlementPropertyPrerequisite.Properties.MoneyNet:
				return presentationData.MoneyNet;
			case SettlementPropertyPrerequisite.Properties.ScienceNet:
				return presentationData.ScienceNet;
			case SettlementPropertyPrerequisite.Properties.StabilityNet:
				// Scales the public order stock by 100, so a stored 0.5 is compared as 50.
				return presentationData.PublicOrderStockInPercent * 100;
			case SettlementPropertyPrerequisite.Properties.Population:
				return presentationData.Population;
			case SettlementPropertyPrerequisite.Properties.AmountOfCityDistricts:
				// District counts are taken per district type from the cursor snapshot.
				return presentationData.GetDistrictCountForType(DistrictTypes.City);
			case SettlementPropertyPrerequisite.Properties.AmountOfCampDistricts:
				return presentationData.GetDistrictCountForType(DistrictTypes.Camp);
			case SettlementPropertyPrerequisite.Properties.AmountOfReligionDistricts:
				return presentationData.GetDistrictCountForType(DistrictTypes.Religion);
			case SettlementPropertyPrerequisite.Properties.SettlementStatus:
				return (int)presentationData.SettlementStatus;
			case SettlementPropertyPrerequisite.Properties.AmountOfConstructions:
				// A null construction queue counts as zero constructions.
				return presentationData.CurrentConstructionInfos?.Length ?? 0;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Compares a religion value with the configured threshold.
		/// </summary>
		private static bool CheckReligionPropertyPrerequisite(ref ReligionPropertyPrerequisite propertyPrerequisite, int empireIndex)
		{
			return CheckValue(GetReligionPropertyValue(ref propertyPrerequisite, empireIndex), propertyPrerequisite.Value, propertyPrerequisite.Operator);
		}

		/// <summary>
		/// Reads values from the local religion. It returns 0 when the religion snapshot has not
		/// been refreshed or when the local empire follows no religion (negative index), so "equal
		/// to 0" prerequisites pass in those cases.
		/// </summary>
		private static FixedPoint GetReligionPropertyValue(ref ReligionPropertyPrerequisite propertyPrerequisite, int empireIndex)
		{
			AssertSnapshot(Snapshots.ReligionSnapshot);
			if (!Snapshots.ReligionSnapshot.HasBeenRefreshedSinceStarted)
			{
				return 0;
			}
			Cyrotor.Mercury.Interop.ReligionSnapshot.Data presentationData = Snapshots.ReligionSnapshot.PresentationData;
			if (presentationData.Local.ReligionIndex < 0)
			{
				return 0;
			}
			ref ReligionInfo localReligionInfo = ref presentationData.GetLocalReligionInfo();
			switch (propertyPrerequisite.Property)
			{
			case ReligionPropertyPrerequisite.Properties.Faith:
				return localReligionInfo.SumOfFaith;
			case ReligionPropertyPrerequisite.Properties.FollowerCount:
				return localReligionInfo.FollowerCount;
			case ReligionPropertyPrerequisite.Properties.NumberOfPickableReligion:
				// Counted from the religion UI snapshot rather than from localReligionInfo, and -1
				// when either religion snapshot is disabled.
				return GetPickableReligionCount();
			case ReligionPropertyPrerequisite.Properties.HolySiteCount:
				return localReligionInfo.HolySiteCount;
			case ReligionPropertyPrerequisite.Properties.AreReligionPrivilegesOwnedByLocalEmpire:
				// 1 when the local empire leads the local religion, 0 otherwise.
				return (localReligionInfo.LeaderEmpireIndex == empireIndex) ? 1 : 0;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Compares an army cursor value with the configured threshold.
		/// </summary>
		private static bool CheckArmyPropertyPrerequisite(ref ArmyPropertyPrerequisite propertyPrerequisite)
		{
			return CheckValue(GetArmyPropertyValue(ref propertyPrerequisite), propertyPrerequisite.Value, propertyPrerequisite.Operator);
		}

		/// <summary>
		/// Reads values for the army under the cursor. Before the army cursor snapshot has been
		/// refreshed it returns 1. Selection-based values come from the current cursor only when
		/// that cursor is a BaseArmyCursor; otherwise baseArmyCursor is null and those values fall
		/// back to 0 or -1. An unknown property throws.
		/// </summary>
		private static FixedPoint GetArmyPropertyValue(ref ArmyPropertyPrerequisite propertyPrerequisite)
		{
			AssertSnapshot(Snapshots.ArmyCursorSnapshot);
			if (!Snapshots.ArmyCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				return 1;
			}
			BaseArmyCursor baseArmyCursor = Presentation.PresentationCursorController.CurrentCursor as BaseArmyCursor;
			Cyrotor.Mercury.Interop.ArmyCursorSnapshot.Data presentationData = Snapshots.ArmyCursorSnapshot.PresentationData;
			switch (propertyPrerequisite.Property)
			{
			case ArmyPropertyPrerequisite.Properties.HealthRatio:
				return presentationData.HealthRatio;
			case ArmyPropertyPrerequisite.Properties.NumberOfUnit:
				return presentationData.NumberOfUnits;
			case ArmyPropertyPrerequisite.Properties.IsInAir:
				// An army counts as in the air, value 1, whenever its naval transport definition
				// name is not empty.
				return (presentationData.NavalTransportDefinitionName == StaticString.Empty) ? 0 : 1;
			case ArmyPropertyPrerequisite.Properties.NumberOfSelectedUnits:
				return baseArmyCursor?.SelectedUnitCount ?? 0;
			case ArmyPropertyPrerequisite.Properties.HighestSelectedUnitVeterancy:
				return GetFirstSelectedUnitVeterancyLevel(baseArmyCursor, presentationData);
			case ArmyPropertyPrerequisite.Properties.HighestArmyVeterancy:
				return GetArmyMaxVeterancyLevel(presentationData);
			case ArmyPropertyPrerequisite.Properties.SelectedUnitUpgradable:
				return IsFirstSelectedUnitUpgradeAvailable(baseArmyCursor, presentationData) ? 1 : 0;
			case ArmyPropertyPrerequisite.Properties.NumberOfUnitsWithUpgradeAvailable:
				return GetUnitWithAvailableUpgradeCount(presentationData);
			case ArmyPropertyPrerequisite.Properties.CurrentTerritoryOwner:
				// The TerritoryOwnershipStatus of the army's tile is compared as its integer
				// value.
				return (int)GetArmyCurrentTerritoryOwner(presentationData.TileIndex);
			case ArmyPropertyPrerequisite.Properties.CanCreateCampInPlace:
				return presentationData.CanCreateCampInPlace ? 1 : 0;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Compares a battle value with the configured threshold for the battle found by
		/// CheckPrerequisites.
		/// </summary>
		private static bool CheckBattlePropertyPrerequisite(ref BattlePropertyPrerequisite propertyPrerequisite, int empireIndex, PresentationBattle presentationBattle)
		{
			return CheckValue(GetBattlePropertyValue(ref propertyPrerequisite, empireIndex, presentationBattle), propertyPrerequisite.Value, propertyPrerequisite.Operator);
		}

		/// <summary>
		/// The siege record is read only when the battle has a non-negative siege index. The three
		/// unit-count properties return 0 without one, and the strength properties call
		/// GetCombatStrength, which fills both outputs even though only one is returned.
		/// </summary>
		private static FixedPoint GetBattlePropertyValue(ref BattlePropertyPrerequisite propertyPrerequisite, int empireIndex, PresentationBattle presentationBattle)
		{
			FixedPoint localStrength = FixedPoint.Zero;
			FixedPoint armyRemainingStrengthPercent = FixedPoint.Zero;
			int siegeInfoIndex = presentationBattle.SiegeInfoIndex;
			SiegeInfo besiegingInfo = default(SiegeInfo);
			if (siegeInfoIndex >= 0)
			{
				besiegingInfo = Snapshots.GameSnapshot.PresentationData.SiegeInfo[presentationBattle.SiegeInfoIndex];
			}
			switch (propertyPrerequisite.Property)
			{
			case BattlePropertyPrerequisite.Properties.AttackerArmyRemainingUnits:
				if (siegeInfoIndex < 0)
				{
					return 0;
				}
				return GetBattleParticipantUnitCount(presentationBattle, ParticipantType.BesiegerArmy, besiegingInfo.BesiegerEmpireIndex);
			case BattlePropertyPrerequisite.Properties.AttackerArmyFreeSpace:
				if (siegeInfoIndex < 0)
				{
					return 0;
				}
				// Free space is the besieging empire's maximum army size minus its units in the
				// battle; a maximum of 8 with 5 units present gives 3.
				return Snapshots.GameSnapshot.PresentationData.EmpireInfo[besiegingInfo.BesiegerEmpireIndex].ArmyMaximumSize - GetBattleParticipantUnitCount(presentationBattle, ParticipantType.BesiegerArmy, besiegingInfo.BesiegerEmpireIndex);
			case BattlePropertyPrerequisite.Properties.DefenderArmyRemainingUnits:
				if (siegeInfoIndex < 0)
				{
					return 0;
				}
				return GetBattleParticipantUnitCount(presentationBattle, ParticipantType.SettlementDefender, besiegingInfo.DefenderEmpireIndex);
			case BattlePropertyPrerequisite.Properties.LocalStrength:
				presentationBattle.GetCombatStrength(out armyRemainingStrengthPercent, out localStrength);
				return localStrength;
			case BattlePropertyPrerequisite.Properties.ArmyRemainingStrength:
				presentationBattle.GetCombatStrength(out armyRemainingStrengthPercent, out localStrength);
				return armyRemainingStrengthPercent;
			case BattlePropertyPrerequisite.Properties.AttackerContenderExternalReinforcementFreeUnitSlot:
				// With the external participant action disabled by the scenario there are no free
				// reinforcement slots to report.
				if (!ScenarioUtils.IsActionEnabled(ActionType.ArmyAddExternalParticipant))
				{
					return 0;
				}
				// Looks up the local empire's contender and counts its external or reinforcement
				// participants that still have undeployed units.
				int contenderIndex = presentationBattle.GetContenderIndex(empireIndex);
				return presentationBattle.Contenders.Data[contenderIndex].GetNumberOfExternalOrReinforcementParticipantsWithUndeployedUnits(presentationBattle);
			case BattlePropertyPrerequisite.Properties.NeedGarrisonEvacuation:
				// 1 when either side's flags allow evacuation, 0 otherwise.
				return ((presentationBattle.Attacker.ArmyFlags & BattleArmyFlags.EvacuationAllowed) != 0 || (presentationBattle.Defender.ArmyFlags & BattleArmyFlags.EvacuationAllowed) != 0) ? 1 : 0;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Compares a diplomatic cursor value with the configured threshold.
		/// </summary>
		private static bool CheckDiplomacyPropertyPrerequisite(ref DiplomacyPropertyPrerequisite propertyPrerequisite, TutorialElementDefinition tutorialElement)
		{
			return CheckValue(GetDiplomacyPropertyValue(ref propertyPrerequisite, tutorialElement), propertyPrerequisite.Value, propertyPrerequisite.Operator);
		}

		/// <summary>
		/// Returns 0 unless both the diplomatic cursor and trade snapshots have been refreshed,
		/// because some properties read trade data. Enum states are returned as their integer
		/// values so a definition can compare them with Equal or Different. An unknown property
		/// throws.
		/// </summary>
		private static FixedPoint GetDiplomacyPropertyValue(ref DiplomacyPropertyPrerequisite propertyPrerequisite, TutorialElementDefinition tutorialElement)
		{
			AssertSnapshot(Snapshots.DiplomaticCursorSnapshot);
			if (!Snapshots.DiplomaticCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				return 0;
			}
			AssertSnapshot(Snapshots.TradeSnapshot);
			if (!Snapshots.TradeSnapshot.HasBeenRefreshedSinceStarted)
			{
				return 0;
			}
			Cyrotor.Mercury.Interop.DiplomaticCursorSnapshot.Data presentationData = Snapshots.DiplomaticCursorSnapshot.PresentationData;
			switch (propertyPrerequisite.Property)
			{
			case DiplomacyPropertyPrerequisite.Properties.RelationSummaryState:
				return (int)presentationData.RelationDetails.CurrentState;
			case DiplomacyPropertyPrerequisite.Properties.NumberOfLocalEmpireBadge:
				return GetLocalEmpireBadgesCount();
			case DiplomacyPropertyPrerequisite.Properties.NumberOfGrievancesAgainstEmpire:
				// Counts the grievances the local empire can use against the empire open in the
				// diplomatic cursor.
				return presentationData.RelationDetails.LocalAvailableGrievances.Count;
			case DiplomacyPropertyPrerequisite.Properties.NumberOfTradeWithOtherEmpire:
				// Both trade counts take the other empire from the diplomatic cursor and return -1
				// when their trade snapshot is disabled.
				return GetAvailableTradeRoadWithOtherCount(presentationData.OtherEmpireIndex);
			case DiplomacyPropertyPrerequisite.Properties.NumberOfActiveTradeWithOtherEmpire:
				return GetTradeRoadWithOtherCount(presentationData.OtherEmpireIndex, TradeRoadStatus.Active);
			case DiplomacyPropertyPrerequisite.Properties.GetNumberOfDemandsOpenedByLocalEmpire:
				return presentationData.RelationDetails.OtherOnGoingDemands.DemandIndexesCount;
			case DiplomacyPropertyPrerequisite.Properties.DoLocalEmpireInitiatedTreaty:
				return (presentationData.RelationDetails.TreatyInfo.PropositionInfo.EmpireIndexWhoInitiated == presentationData.RelationDetails.LocalEmpireIndex) ? 0 : 1;
			case DiplomacyPropertyPrerequisite.Properties.RelationTreatyState:
				return (int)presentationData.RelationDetails.TreatyInfo.PropositionInfo.Status;
			case DiplomacyPropertyPrerequisite.Properties.RelationTreatyType:
				return (int)presentationData.RelationDetails.TreatyInfo.TreatyType;
			case DiplomacyPropertyPrerequisite.Properties.LocalEmpireInitiatedAgreement:
				return (presentationData.RelationDetails.UpgradeAgreementProposition.PropositionInfo.EmpireIndexWhoInitiated == presentationData.RelationDetails.LocalEmpireIndex) ? 0 : 1;
			case DiplomacyPropertyPrerequisite.Properties.RelationAgreementState:
				return (int)presentationData.RelationDetails.UpgradeAgreementProposition.PropositionInfo.Status;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Applies the definition's operator with the actual value on the left. For example, with
		/// actual 3 and configured 5, LessOrEqual and Different pass while Equal and MoreOrEqual
		/// fail. An unknown operator throws.
		/// </summary>
		private static bool CheckValue(FixedPoint actualValue, FixedPoint propertyValue, PropertyOperator op)
		{
			return op switch
			{
				PropertyOperator.Different => actualValue != propertyValue, 
				PropertyOperator.Equal => actualValue == propertyValue, 
				PropertyOperator.MoreOrEqual => actualValue >= propertyValue, 
				PropertyOperator.LessOrEqual => actualValue <= propertyValue, 
				_ => throw new ArgumentOutOfRangeException(), 
			};
		}

		/// <summary>
		/// AllMustPass is treated as no status condition and passes. Otherwise the Army bit is
		/// tested before the Settlement bit to pick which cursor's status summary to read, and a
		/// domain with neither bit fails.
		/// </summary>
		private static bool CheckEntityStatusPrerequisite(ref Cyrotor.Mercury.Data.Tutorial.EntityStatusPrerequisite prerequisite, TutorialDomain currentDomain)
		{
			if (prerequisite.Constraint == Cyrotor.Mercury.Data.Tutorial.EntityStatusPrerequisite.StatusConstraint.AllMustPass)
			{
				return true;
			}
			if ((currentDomain & TutorialDomain.Army) != 0)
			{
				return CheckEntityStatusSummary(ref prerequisite, ref Snapshots.ArmyCursorSnapshot.PresentationData.StatusSummary);
			}
			if ((currentDomain & TutorialDomain.Settlement) != 0)
			{
				return CheckEntityStatusSummary(ref prerequisite, ref Snapshots.SettlementCursorSnapshot.PresentationData.StatusSummary);
			}
			return false;
		}

		/// <summary>
		/// A listed status name counts as present when a summary category has that name and not all
		/// of its statuses have timed out. AtLeastOneMustPass returns true on the first present
		/// name and false when none is present. NoneMustPass returns false as soon as a listed name
		/// is absent, so it passes only when every listed name is present. Names {A, B} with only A
		/// active give true under AtLeastOneMustPass and false under NoneMustPass. An empty name
		/// list passes NoneMustPass and fails AtLeastOneMustPass.
		/// </summary>
		private static bool CheckEntityStatusSummary(ref Cyrotor.Mercury.Data.Tutorial.EntityStatusPrerequisite prerequisite, ref EntityStatusSummary summary)
		{
			if (prerequisite.Constraint == Cyrotor.Mercury.Data.Tutorial.EntityStatusPrerequisite.StatusConstraint.AllMustPass)
			{
				return true;
			}
			int statusNameCount = prerequisite.StatusNames.Length;
			int count = summary.Count;
			for (int i = 0; i < statusNameCount; i++)
			{
				StaticString statusName = prerequisite.StatusNames[i];
				bool found = false;
				for (int j = 0; j < count; j++)
				{
					ref EntityStatusSummary.StatusCategoryInfo categoryInfo = ref summary.Data[j];
					if (!categoryInfo.AllStatusAreTimedOut && !(categoryInfo.CategoryName != statusName))
					{
						found = true;
						if (prerequisite.Constraint == Cyrotor.Mercury.Data.Tutorial.EntityStatusPrerequisite.StatusConstraint.AtLeastOneMustPass)
						{
							return true;
						}
					}
				}
				if (!found && prerequisite.Constraint == Cyrotor.Mercury.Data.Tutorial.EntityStatusPrerequisite.StatusConstraint.NoneMustPass)
				{
					return false;
				}
			}
			if (prerequisite.Constraint == Cyrotor.Mercury.Data.Tutorial.EntityStatusPrerequisite.StatusConstraint.AtLeastOneMustPass)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// AllMustPass means no notification condition. Otherwise the prerequisite's type indexes
		/// notificationTypes, and the check passes when any notification of that data type is not
		/// hidden. A type value outside the three table entries would throw when indexed.
		/// </summary>
		private static bool CheckNotificationPrerequisite(ref NotificationPrerequisite prerequisite, int empireIndex)
		{
			if (prerequisite.Constraint == NotificationPrerequisite.NotificationConstraint.AllMustPass)
			{
				return true;
			}
			Type type = notificationTypes[(int)prerequisite.Type];
			List<Cyrotor.Mercury.Interop.Notification> notifications = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;
			int count = notifications.Count;
			for (int i = 0; i < count; i++)
			{
				Cyrotor.Mercury.Interop.Notification notification = notifications[i];
				if (notification.NotificationStatus != Cyrotor.Mercury.Interop.NotificationStatus.Hidden && notification.NotificationDataType == type)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Fails while the army cursor snapshot has not been refreshed. Otherwise NoMatter passes,
		/// and the other two constraints read the action's IsValid from the cursor's action table,
		/// indexed by the action type. An unknown constraint throws.
		/// </summary>
		private static bool CheckArmyActionPrerequisite(ref ArmyActionPrerequisite prerequisite)
		{
			AssertSnapshot(Snapshots.ArmyCursorSnapshot);
			if (!Snapshots.ArmyCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				return false;
			}
			switch (prerequisite.Constraint)
			{
			case ArmyActionPrerequisite.AvailabilityConstraint.NoMatter:
				return true;
			case ArmyActionPrerequisite.AvailabilityConstraint.Availability:
				return Snapshots.ArmyCursorSnapshot.PresentationData.ArmyActions[prerequisite.ArmyAction].IsValid;
			case ArmyActionPrerequisite.AvailabilityConstraint.Unavailability:
				return !Snapshots.ArmyCursorSnapshot.PresentationData.ArmyActions[prerequisite.ArmyAction].IsValid;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Same scheme as the army action check, using the settlement cursor snapshot and its table
		/// of settlement actions.
		/// </summary>
		private static bool CheckSettlementActionPrerequisite(ref SettlementActionPrerequisite prerequisite)
		{
			AssertSnapshot(Snapshots.SettlementCursorSnapshot);
			if (!Snapshots.SettlementCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				return false;
			}
			switch (prerequisite.Constraint)
			{
			case SettlementActionPrerequisite.AvailabilityConstraint.NoMatter:
				return true;
			case SettlementActionPrerequisite.AvailabilityConstraint.Availability:
				return Snapshots.SettlementCursorSnapshot.PresentationData.SettlementActionInfos[prerequisite.SettlementAction].IsValid;
			case SettlementActionPrerequisite.AvailabilityConstraint.Unavailability:
				return !Snapshots.SettlementCursorSnapshot.PresentationData.SettlementActionInfos[prerequisite.SettlementAction].IsValid;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		private static bool CheckAnimalPrerequisite()
		{
			return true;
		}

		/// <summary>
		/// AllMustPass passes. SynergyRequired needs a placement with synergy somewhere,
		/// NoSynergyRequired needs none, and any other constraint value passes.
		/// </summary>
		private static bool CheckDistrictPlacementPrerequisite(ref DistrictPlacementPrerequisite prerequisite)
		{
			if (prerequisite.SynergyVisibilityConstraint == DistrictPlacementPrerequisite.SynergyConstraint.AllMustPass)
			{
				return true;
			}
			bool hasSynergySomewhere = Snapshots.DistrictPlacementCursorSnapshot.PresentationData.PlacementEvaluation.HasSynergySomewhere;
			switch (prerequisite.SynergyVisibilityConstraint)
			{
			case DistrictPlacementPrerequisite.SynergyConstraint.SynergyRequired:
				if (!hasSynergySomewhere)
				{
					return false;
				}
				break;
			case DistrictPlacementPrerequisite.SynergyConstraint.NoSynergyRequired:
				if (hasSynergySomewhere)
				{
					return false;
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// AllMustPass or an empty name list passes. Otherwise the check looks for a collectible
		/// whose definition name equals a non-empty listed name, that the empire has not collected
		/// this turn, and that sits on a visible tile. The first such collectible returns true.
		/// </summary>
		private static bool CheckCuriosityPrerequisite(ref Cyrotor.Mercury.Data.Tutorial.CuriosityPrerequisite curiosityPrerequisite, int empireIndex)
		{
			if (curiosityPrerequisite.Constraint == Cyrotor.Mercury.Data.Tutorial.CuriosityPrerequisite.CuriosityConstraint.AllMustPass)
			{
				return true;
			}
			int curiosityNameCount = curiosityPrerequisite.CuriosityNames.Length;
			if (curiosityNameCount == 0)
			{
				return true;
			}
			int collectibleCount = Snapshots.GameSnapshot.PresentationData.CollectibleInfo.Length;
			for (int i = 0; i < collectibleCount; i++)
			{
				ref CollectibleInfo collectibleInfo = ref Snapshots.GameSnapshot.PresentationData.CollectibleInfo.Data[i];
				for (int j = 0; j < curiosityNameCount; j++)
				{
					if (!StaticString.IsNullOrEmpty(curiosityPrerequisite.CuriosityNames[j]) && !(collectibleInfo.CollectibleDefinitionName != curiosityPrerequisite.CuriosityNames[j]) && !collectibleInfo.IsCollectedThisTurnBy(empireIndex) && Presentation.PresentationVisibilityController.IsTileVisible(collectibleInfo.TileIndex))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// With no role, no phase and no own-unit requirement, nothing needs the battle, so the
		/// check passes without looking it up. Each other requirement narrows the result. A missing
		/// battle, a local empire that is not a contender, or a failed requirement returns false,
		/// and an unknown required phase throws NotImplementedException.
		/// </summary>
		private static bool CheckBattlePanelPrerequisite(ref BattlePanelPrerequisite battlePrerequisite, SimulationEntityGUID battleGuid, int empireIndex)
		{
			if (battlePrerequisite.LocalEmpireRoleRequierement == BattlePanelPrerequisite.RoleRequierement.NoRole && battlePrerequisite.RequieredPhase == BattlePanelPrerequisite.BattlePhase.NoMatter && !battlePrerequisite.OwnUnitSelected)
			{
				return true;
			}
			PresentationBattle battle = Presentation.PresentationBattleReportController.GetBattle(battleGuid);
			if (battle == null)
			{
				return false;
			}
			// Zero is the NoMatter phase, so any other value names a battle state the battle must
			// be in.
			if (battlePrerequisite.RequieredPhase != 0)
			{
				switch (battlePrerequisite.RequieredPhase)
				{
				case BattlePanelPrerequisite.BattlePhase.DeploymentPhase:
					// The deployment phase accepts both the deployment state and the state in
					// which participants are being deployed.
					if (battle.CurrentBattleState != PresentationBattleStatus.Deployment && battle.CurrentBattleState != PresentationBattleStatus.DeployingParticipants)
					{
						return false;
					}
					break;
				case BattlePanelPrerequisite.BattlePhase.PlayPhase:
					if (battle.CurrentBattleState != PresentationBattleStatus.ContenderRound)
					{
						return false;
					}
					break;
				case BattlePanelPrerequisite.BattlePhase.ConfirmationPhase:
					if (battle.CurrentBattleState != PresentationBattleStatus.WaitingConfirmation)
					{
						return false;
					}
					break;
				case BattlePanelPrerequisite.BattlePhase.AftermathPhase:
					if (battle.CurrentBattleState != PresentationBattleStatus.WaitForTurnBegin)
					{
						return false;
					}
					break;
				case BattlePanelPrerequisite.BattlePhase.Sieging:
					if (battle.CurrentBattleState != PresentationBattleStatus.Sieging)
					{
						return false;
					}
					break;
				default:
					throw new NotImplementedException($"Requiering phase not '{battlePrerequisite.RequieredPhase}' supported");
				}
			}
			// The local empire must be a contender, since the role, AI-control and siege wish
			// checks read its contender entry.
			int contenderIndex = battle.GetContenderIndex(empireIndex);
			if (contenderIndex < 0)
			{
				return false;
			}
			ref PresentationBattleContender contender = ref battle.Contenders.Data[contenderIndex];
			// Attacking requires the contender's role to be the zero value of its role enum;
			// Defending requires Underdog.
			if (battlePrerequisite.LocalEmpireRoleRequierement == BattlePanelPrerequisite.RoleRequierement.Attacking && contender.Role != 0)
			{
				return false;
			}
			if (battlePrerequisite.LocalEmpireRoleRequierement == BattlePanelPrerequisite.RoleRequierement.Defending && contender.Role != BattleGroupRoleType.Underdog)
			{
				return false;
			}
			// A manual battle requirement rejects contenders whose battle is forced under AI
			// control.
			if (battlePrerequisite.ManualBattle && contender.ForceAIControl)
			{
				return false;
			}
			if (battlePrerequisite.IsSiege)
			{
				// A siege needs either a siege record or a battle currently in the Sieging state.
				if (battle.SiegeInfoIndex < 0 && battle.CurrentBattleState != PresentationBattleStatus.Sieging)
				{
					return false;
				}
				if (battlePrerequisite.IsContinueSiegeGreyedOut && !contender.WantToContinueSieging)
				{
					return false;
				}
				// The siege status is only read when the battle has a siege info index. A battle
				// let through by the Sieging state alone skips these checks.
				if (battle.SiegeInfoIndex >= 0)
				{
					ref SiegeInfo siegeInfo = ref Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[battle.SiegeInfoIndex];
					if (battlePrerequisite.LocalEmpireSiegeStatusRequierement == BattlePanelPrerequisite.SiegeStatusRequierement.YouBesieger && siegeInfo.SiegeState != SiegeStates.Sieging)
					{
						return false;
					}
					if (battlePrerequisite.LocalEmpireSiegeStatusRequierement == BattlePanelPrerequisite.SiegeStatusRequierement.YouDefender && siegeInfo.SiegeState != SiegeStates.Sieged)
					{
						return false;
					}
					if (battlePrerequisite.LocalEmpireSiegeStatusRequierement == BattlePanelPrerequisite.SiegeStatusRequierement.YouBesieged && siegeInfo.SiegeState != SiegeStates.SiegeEnded)
					{
						return false;
					}
				}
			}
			// The selected empire comes from a battle unit cursor or from a battle report
			// participant cursor with a participant. Any other cursor leaves -1, which never
			// equals the local empire index, so the check fails.
			if (battlePrerequisite.OwnUnitSelected)
			{
				int selectedEmpireIndex = -1;
				if (Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor battleUnitCursor)
				{
					selectedEmpireIndex = battleUnitCursor.BattleUnit.EmpireIndex;
				}
				if (Presentation.PresentationCursorController.CurrentCursor is BattleReportParticipantCursor battleReportParticipantCursor && battleReportParticipantCursor.BattleParticipant != null)
				{
					selectedEmpireIndex = battleReportParticipantCursor.BattleParticipant.EmpireIndex;
				}
				if (selectedEmpireIndex != empireIndex)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// AllMustPass passes, and so does AtLeastOneOfType with no listed types. Otherwise the
		/// deposits are scanned until one sets result. A deposit is skipped unless it is allocated,
		/// its resource has appeared and been discovered for the empire, and its tile is visible.
		/// The ownership test runs only when a district stands on the deposit, the exploitation
		/// test always runs, and either one alone can make result true. With
		/// ExploitationConstraint.Any, the first deposit that is not skipped passes.
		/// </summary>
		private static bool CheckDepositPrerequisite(ref DepositPrerequisite depositPrerequisite, int empireIndex)
		{
			bool anyMatch = true;
			if (depositPrerequisite.DepositVisibilityConstraint == DepositPrerequisite.VisibilityConstraint.AllMustPass)
			{
				return true;
			}
			int resourceTypeCount = depositPrerequisite.ResourceTypes.Length;
			if (resourceTypeCount == 0 && depositPrerequisite.DepositVisibilityConstraint == DepositPrerequisite.VisibilityConstraint.AtLeastOneOfType)
			{
				return true;
			}
			// Per-empire resource state, indexed by the deposit's resource type value.
			ResourceInfo[] resourceInfo = Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].ResourceInfo;
			ref ArrayWithFrame<ResourceDepositInfo> depositInfos = ref Snapshots.WorldSnapshot.PresentationData.ResourceDepositInfo;
			bool result = false;
			int depositCount = depositInfos.Length;
			for (int i = 0; i < depositCount; i++)
			{
				ref ResourceDepositInfo depositInfo = ref depositInfos.Data[i];
				ref ResourceInfo depositResourceInfo = ref resourceInfo[(int)depositInfo.Resource];
				if (depositInfo.PoolAllocationIndex < 0 || !depositResourceInfo.HasAppeared || !depositResourceInfo.IsDiscovered || !Presentation.PresentationVisibilityController.IsTileVisible(depositInfo.TileIndex))
				{
					continue;
				}
				// Under AtLeastOneOfType the deposit's resource must appear in ResourceTypes, or
				// the deposit is skipped.
				if (depositPrerequisite.DepositVisibilityConstraint == DepositPrerequisite.VisibilityConstraint.AtLeastOneOfType)
				{
					bool typeMatches = false;
					for (int j = 0; j < resourceTypeCount; j++)
					{
						if (depositPrerequisite.ResourceTypes[j] == depositInfo.Resource)
						{
							typeMatches = true;
							break;
						}
					}
					if (!typeMatches)
					{
						continue;
					}
				}
				// The exploitation state and the ownership constraint come from the district on
				// the deposit tile. A tile with no district, index -1, counts as not exploited and
				// skips the ownership test.
				int districtIndexAt = Snapshots.GameSnapshot.PresentationData.GetDistrictIndexAt(depositInfo.TileIndex);
				bool isExploited = false;
				if (districtIndexAt != -1)
				{
					ref DistrictInfo districtInfo = ref Snapshots.GameSnapshot.PresentationData.DistrictInfo.Data[districtIndexAt];
					// A deposit counts as exploited only when its district extracts resources and
					// has the Exploited status.
					isExploited = districtInfo.ExtractResource && districtInfo.DistrictStatus == DistrictStatus.Exploited;
					switch (depositPrerequisite.DepositOwnershipConstraint)
					{
					case DepositPrerequisite.OwnershipConstraint.Any:
						result |= anyMatch;
						break;
					case DepositPrerequisite.OwnershipConstraint.Ours:
						result |= districtInfo.EmpireIndex == empireIndex;
						break;
					case DepositPrerequisite.OwnershipConstraint.OtherMajor:
						// Empire indexes below NumberOfMajorEmpires are major empires, so
						// OtherMajor means another major empire and OtherNonMajor means any minor
						// or lesser owner.
						result |= districtInfo.EmpireIndex != empireIndex && districtInfo.EmpireIndex < Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
						break;
					case DepositPrerequisite.OwnershipConstraint.OtherNonMajor:
						result |= districtInfo.EmpireIndex != empireIndex && districtInfo.EmpireIndex >= Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
						break;
					default:
						throw new ArgumentOutOfRangeException();
					}
				}
				switch (depositPrerequisite.DepositExploitationConstraint)
				{
				case DepositPrerequisite.ExploitationConstraint.Any:
					result |= anyMatch;
					break;
				case DepositPrerequisite.ExploitationConstraint.NotExploited:
					result |= !isExploited;
					break;
				case DepositPrerequisite.ExploitationConstraint.Exploited:
					result |= isExploited;
					break;
				default:
					throw new ArgumentOutOfRangeException();
				}
				if (result)
				{
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Every exit returns either Inverted or its negation, so Inverted flips the outcome. For
		/// example, NoMatter passes when Inverted is false. A settlement cursor that has not been
		/// refreshed or belongs to another empire gives the failing outcome, and an empty
		/// constraint list gives the passing outcome. Each constraint is then tested against one
		/// source: the district placement cursor, the head of the construction queue, or the list
		/// of available constructions.
		/// </summary>
		private static bool CheckConstructiblePrerequisite(ref ConstructiblePrerequisite constructiblePrerequisite, int empireIndex)
		{
			if (constructiblePrerequisite.ConstructibleAvailabilityConstraint == ConstructiblePrerequisite.AvailabilityConstraint.NoMatter)
			{
				return !constructiblePrerequisite.Inverted;
			}
			AssertSnapshot(Snapshots.SettlementCursorSnapshot);
			if (!Snapshots.SettlementCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				return constructiblePrerequisite.Inverted;
			}
			if (Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex != empireIndex)
			{
				return constructiblePrerequisite.Inverted;
			}
			// Each entry names a constructible or a tag, depending on ConstructibleTypeConstraint,
			// and can be inverted on its own.
			ConstructiblePrerequisite.ConstraintPrerequisite[] constructibleStringConstraints = constructiblePrerequisite.ConstructibleStringConstraints;
			if (constructibleStringConstraints == null || constructibleStringConstraints.Length == 0)
			{
				return !constructiblePrerequisite.Inverted;
			}
			int constraintCount = constructibleStringConstraints.Length;
			for (int i = 0; i < constraintCount; i++)
			{
				ref ConstructiblePrerequisite.ConstraintPrerequisite constraint = ref constructibleStringConstraints[i];
				bool constraintMet = false;
				switch (constructiblePrerequisite.ConstructibleSourceType)
				{
				case ConstructiblePrerequisite.SourceType.PlacementCursor:
					AssertSnapshot(Snapshots.DistrictPlacementCursorSnapshot);
					if (Snapshots.DistrictPlacementCursorSnapshot.HasBeenRefreshedSinceStarted)
					{
						StaticString definitionName = Snapshots.DistrictPlacementCursorSnapshot.PresentationData.ContructibleDefinitionName;
						if (!StaticString.IsNullOrEmpty(definitionName) && IsConstructibleConstraintMet(definitionName, ref constraint, constructiblePrerequisite.ConstructibleTypeConstraint))
						{
							constraintMet = true;
						}
					}
					break;
				case ConstructiblePrerequisite.SourceType.QueuePosition:
				{
					// An empty construction queue leaves the constraint unmet.
					if (Snapshots.SettlementCursorSnapshot.PresentationData.CurrentConstructionInfos.Length == 0)
					{
						break;
					}
					// Only the first queued construction is inspected, together with the buyout
					// constraint for it.
					ref ConstructionInfo constructionInfo = ref Snapshots.SettlementCursorSnapshot.PresentationData.CurrentConstructionInfos[0];
					StaticString constructibleDefinitionName = constructionInfo.ConstructibleDefinitionName;
					if (!StaticString.IsNullOrEmpty(constructibleDefinitionName) && IsConstructibleConstraintMet(constructibleDefinitionName, ref constraint, constructiblePrerequisite.ConstructibleTypeConstraint) && IsBuyoutConstraintMet(constructiblePrerequisite.ConstructibleBuyoutConstraint, ref constructionInfo))
					{
						constraintMet = true;
					}
					break;
				}
				case ConstructiblePrerequisite.SourceType.ConstructiblesList:
				{
					ref readonly AvailableConstructionInfo[] availableConstructionInfos = ref Snapshots.SettlementCursorSnapshot.PresentationData.AvailableConstructionInfos;
					// A null list of available constructions returns false whatever the value of
					// Inverted.
					if (availableConstructionInfos == null)
					{
						return false;
					}
					for (int j = 0; j < availableConstructionInfos.Length; j++)
					{
						ref AvailableConstructionInfo availableConstructionInfo = ref availableConstructionInfos[j];
						// Only constructions with no failure flags count as available.
						if (availableConstructionInfo.FailureFlags == ConstructionFailureFlags.None && IsConstructibleConstraintMet(availableConstructionInfo.ConstructibleDefinitionName, ref constraint, constructiblePrerequisite.ConstructibleTypeConstraint) && IsBuyoutConstraintMet(constructiblePrerequisite.ConstructibleBuyoutConstraint, ref availableConstructionInfo))
						{
							// Under IfNoneAvailableFail, the first available construction that
							// meets a constraint ends the check with the passing outcome. This
							// early return exists only for the ConstructiblesList source.
							if (constructiblePrerequisite.ConstructibleAvailabilityConstraint == ConstructiblePrerequisite.AvailabilityConstraint.IfNoneAvailableFail)
							{
								return !constructiblePrerequisite.Inverted;
							}
							constraintMet = true;
							break;
						}
					}
					break;
				}
				default:
					throw new ArgumentOutOfRangeException();
				}
				// Under IfAnyAvailableFail, every constraint must be met; the first unmet one
				// returns the failing outcome. For example, if the queue head meets the first of
				// two name constraints but not the second, the method returns Inverted at the
				// second.
				if (constructiblePrerequisite.ConstructibleAvailabilityConstraint == ConstructiblePrerequisite.AvailabilityConstraint.IfAnyAvailableFail && !constraintMet)
				{
					return constructiblePrerequisite.Inverted;
				}
			}
			// Reaching this line under IfNoneAvailableFail means no early pass happened, so the
			// failing outcome is returned.
			if (constructiblePrerequisite.ConstructibleAvailabilityConstraint == ConstructiblePrerequisite.AvailabilityConstraint.IfNoneAvailableFail)
			{
				return constructiblePrerequisite.Inverted;
			}
			return !constructiblePrerequisite.Inverted;
		}

		/// <summary>
		/// AllMustPass passes. The MinorFaction domain reads the army cursor and needs the army's
		/// tile to be visible. The MinorFactionSettlement domain reads the settlement cursor and
		/// needs its tile only to be explored. The selected empire must be a minor empire, then the
		/// crisis constraint applies, and then the status list, where an empty list accepts any
		/// status.
		/// </summary>
		private static bool CheckMinorFactionPrerequisite(ref MinorFactionPrerequisite prerequisite, TutorialDomain currentDomain)
		{
			if (prerequisite.SelectedMinorFactionConstraint == MinorFactionPrerequisite.MinorFactionConstraint.AllMustPass)
			{
				return true;
			}
			int selectedEmpireIndex = -1;
			if (currentDomain == TutorialDomain.MinorFaction)
			{
				AssertSnapshot(Snapshots.ArmyCursorSnapshot);
				if (!Snapshots.ArmyCursorSnapshot.HasBeenRefreshedSinceStarted)
				{
					return false;
				}
				selectedEmpireIndex = Snapshots.ArmyCursorSnapshot.PresentationData.EmpireIndex;
				int tileIndex = Snapshots.ArmyCursorSnapshot.PresentationData.TileIndex;
				if (!Presentation.PresentationVisibilityController.IsTileVisible(tileIndex))
				{
					return false;
				}
			}
			else
			{
				if (currentDomain != TutorialDomain.MinorFactionSettlement)
				{
					return false;
				}
				AssertSnapshot(Snapshots.SettlementCursorSnapshot);
				if (!Snapshots.SettlementCursorSnapshot.HasBeenRefreshedSinceStarted)
				{
					return false;
				}
				selectedEmpireIndex = Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex;
				int settlementTileIndex = Snapshots.SettlementCursorSnapshot.PresentationData.WorldPosition.ToTileIndex();
				if (!Presentation.PresentationVisibilityController.IsTileExplored(settlementTileIndex))
				{
					return false;
				}
			}
			Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			int numberOfMajorEmpires = presentationData.NumberOfMajorEmpires;
			// Minor empire indexes run from the major count up to, but not including, major plus
			// minor. With 4 majors and 3 minors that is 4 to 6, so lesser and major empires fail
			// here.
			int minorEmpiresEnd = numberOfMajorEmpires + presentationData.NumberOfMinorEmpires;
			ref EmpireInfo empireInfo = ref presentationData.EmpireInfo[selectedEmpireIndex];
			if (empireInfo.EmpireIndex < numberOfMajorEmpires || empireInfo.EmpireIndex >= minorEmpiresEnd)
			{
				return false;
			}
			switch (prerequisite.SelectedMinorFactionConstraint)
			{
			case MinorFactionPrerequisite.MinorFactionConstraint.MustBeACrisisFaction:
				if (empireInfo.CrisisInfoIndex < 0)
				{
					return false;
				}
				break;
			case MinorFactionPrerequisite.MinorFactionConstraint.MustNotBeACrisisFaction:
				if (empireInfo.CrisisInfoIndex >= 0)
				{
					return false;
				}
				break;
			}
			bool statusFound = false;
			int statusCount = prerequisite.StatusesConstraint.Length;
			for (int i = 0; i < statusCount; i++)
			{
				if (prerequisite.StatusesConstraint[i] == empireInfo.MinorFactionStatus)
				{
					statusFound = true;
					break;
				}
			}
			// An empty StatusesConstraint accepts any minor faction status; otherwise the empire's
			// status must be one of those listed.
			if (!statusFound && statusCount > 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Every affinity first requires that affinity to be currently active. Farmer, Merchant and
		/// Scientist then test extra flags from the prerequisite, where a zero value means no extra
		/// condition. A snapshot that has not been refreshed fails, and an unknown affinity throws
		/// NotImplementedException.
		/// </summary>
		private static bool CheckAffinityPrerequisite(ref AffinityPrerequisites affinityPrerequisite, int localEmpireIndex)
		{
			if (affinityPrerequisite.RequieredAffinity == AffinityPrerequisites.Affinity.None)
			{
				return true;
			}
			AssertSnapshot(Snapshots.AffinityPanelSnapshot);
			if (!Snapshots.AffinityPanelSnapshot.HasBeenRefreshedSinceStarted)
			{
				return false;
			}
			Cyrotor.Mercury.Interop.AffinityPanelSnapshot.Data presentationData = Snapshots.AffinityPanelSnapshot.PresentationData;
			switch (affinityPrerequisite.RequieredAffinity)
			{
			case AffinityPrerequisites.Affinity.Builder:
				return presentationData.BuilderAffinityInfo.IsCurrentlyActive;
			case AffinityPrerequisites.Affinity.Cultural:
				return presentationData.CulturalAffinityInfo.IsCurrentlyActive;
			case AffinityPrerequisites.Affinity.Expansionist:
				return presentationData.ExpansionistAffinityInfo.IsCurrentlyActive;
			case AffinityPrerequisites.Affinity.Farmer:
			{
				ref readonly FarmerAffinityInfo farmerAffinityInfo = ref presentationData.FarmerAffinityInfo;
				if (!farmerAffinityInfo.IsCurrentlyActive)
				{
					return false;
				}
				// A charging gauge is shown by a positive cooldown, so IsFarmerGaugeCharging fails
				// when the cooldown is 0 or less.
				if (affinityPrerequisite.IsFarmerGaugeCharging && farmerAffinityInfo.FarmerAffinityCooldown <= 0)
				{
					return false;
				}
				if (affinityPrerequisite.PopulationStealAvailability != 0)
				{
					// Population steal counts as available exactly when the action reports no
					// failure flags; Available and Unavailable require opposite answers.
					bool canStealPopulation = farmerAffinityInfo.StealPopulation.FailureFlags == AffinityActionFailureFlags.None;
					if ((affinityPrerequisite.PopulationStealAvailability == AffinityPrerequisites.Availability.Available && !canStealPopulation) || (affinityPrerequisite.PopulationStealAvailability == AffinityPrerequisites.Availability.Unavailable && canStealPopulation))
					{
						return false;
					}
				}
				return true;
			}
			case AffinityPrerequisites.Affinity.Merchant:
			{
				ref readonly MerchantAffinityInfo merchantAffinityInfo = ref presentationData.MerchantAffinityInfo;
				if (!merchantAffinityInfo.IsCurrentlyActive)
				{
					return false;
				}
				// Requires at least one forwarded luxury or strategic resource when
				// AtLeastOneTradeForwarded is set.
				if (affinityPrerequisite.AtLeastOneTradeForwarded && merchantAffinityInfo.SumOfForwardedLuxuryResources == 0 && merchantAffinityInfo.SumOfForwardedStrategicResources == 0)
				{
					return false;
				}
				return true;
			}
			case AffinityPrerequisites.Affinity.Scientist:
			{
				ref readonly ScientistAffinityInfo scientistAffinityInfo = ref presentationData.ScientistAffinityInfo;
				if (!scientistAffinityInfo.IsCurrentlyActive)
				{
					return false;
				}
				// WantOn passes only while the science mode is toggled off. OnWithCd needs the
				// mode on with a positive cooldown, and OnWithNoCD needs the mode on with no
				// cooldown left.
				if (affinityPrerequisite.ScienceModeState != 0)
				{
					if (affinityPrerequisite.ScienceModeState == AffinityPrerequisites.AffinityState.WantOn)
					{
						if (scientistAffinityInfo.IsToggledOn)
						{
							return false;
						}
					}
					else if (affinityPrerequisite.ScienceModeState == AffinityPrerequisites.AffinityState.OnWithCd)
					{
						if (!scientistAffinityInfo.IsToggledOn || scientistAffinityInfo.RemainingCooldown <= 0)
						{
							return false;
						}
					}
					else if (affinityPrerequisite.ScienceModeState == AffinityPrerequisites.AffinityState.OnWithNoCD && (!scientistAffinityInfo.IsToggledOn || scientistAffinityInfo.RemainingCooldown > 0))
					{
						return false;
					}
				}
				return true;
			}
			case AffinityPrerequisites.Affinity.Militarist:
				return presentationData.MilitaristAffinityInfo.IsCurrentlyActive;
			default:
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Fails while the army cursor snapshot has not been refreshed, even when there are no
		/// composition prerequisites. Each prerequisite counts the army's units with the named
		/// definition and compares that count with CheckValue. For example, 2 matching units
		/// against MoreOrEqual 3 fails. A null or empty array passes.
		/// </summary>
		private static bool CheckArmyCompositionPrerequisites(ArmyCompositionPrerequisite[] compositionPrerequisites)
		{
			AssertSnapshot(Snapshots.ArmyCursorSnapshot);
			if (!Snapshots.ArmyCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				return false;
			}
			UnitInfo[] unitInfo = Snapshots.ArmyCursorSnapshot.PresentationData.UnitInfo;
			int unitCount = unitInfo.Length;
			int prerequisiteCount = ((compositionPrerequisites != null) ? compositionPrerequisites.Length : 0);
			for (int i = 0; i < prerequisiteCount; i++)
			{
				int matchingUnitCount = 0;
				ref ArmyCompositionPrerequisite compositionPrerequisite = ref compositionPrerequisites[i];
				for (int j = 0; j < unitCount; j++)
				{
					if (unitInfo[j].UnitDefinitionName == compositionPrerequisite.UnitDefinition.ElementName)
					{
						matchingUnitCount++;
					}
				}
				if (!CheckValue(matchingUnitCount, compositionPrerequisite.Value, compositionPrerequisite.Operator))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Counts allocated armies standing on a visible tile whose empire matches the requested
		/// kind. Peacefulness is read from each army's own flags, and armies with a negative tile
		/// index are not counted.
		/// </summary>
		private static int GetVisibleArmyCount(TutorialEmpireType empireType)
		{
			int count = 0;
			Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			int length = presentationData.ArmyInfo.Length;
			for (int i = 0; i < length; i++)
			{
				ref ArmyInfo armyInfo = ref presentationData.ArmyInfo.Data[i];
				if (armyInfo.PoolAllocationIndex < 0)
				{
					continue;
				}
				ref EmpireInfo empireInfo = ref presentationData.EmpireInfo[armyInfo.EmpireIndex];
				bool isPeaceful = (armyInfo.ArmyFlags & ArmyFlags.IsPeaceful) != 0;
				if (IsValidEmpireType(ref empireInfo, empireType, isPeaceful) && armyInfo.TileIndex >= 0)
				{
					int tileIndex = armyInfo.TileIndex;
					if (Presentation.PresentationVisibilityController.IsTileVisible(tileIndex))
					{
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Counts allocated settlements with City status on visible tiles. Peacefulness is read
		/// from the owning empire rather than from the settlement.
		/// </summary>
		private static int GetVisibleCityCount(TutorialEmpireType empireType)
		{
			int count = 0;
			Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			int length = presentationData.SettlementInfo.Length;
			for (int i = 0; i < length; i++)
			{
				ref SettlementInfo settlementInfo = ref presentationData.SettlementInfo.Data[i];
				if (settlementInfo.PoolAllocationIndex < 0 || settlementInfo.SettlementStatus != SettlementStatuses.City)
				{
					continue;
				}
				ref EmpireInfo empireInfo = ref presentationData.EmpireInfo[settlementInfo.EmpireIndex];
				bool isPeaceful = empireInfo.IsPeaceful;
				if (IsValidEmpireType(ref empireInfo, empireType, isPeaceful))
				{
					int tileIndex = settlementInfo.TileIndex;
					if (Presentation.PresentationVisibilityController.IsTileVisible(tileIndex))
					{
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Walks the spawn points listed in the local empire's info and counts the allocated ones
		/// on visible tiles whose empire matches the requested kind.
		/// </summary>
		private static int GetVisibleSpawnPointCount(TutorialEmpireType empireType)
		{
			int count = 0;
			Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			int length = presentationData.LocalEmpireInfo.SpawnPointInfo.Length;
			for (int i = 0; i < length; i++)
			{
				ref SpawnPointInfo spawnPointInfo = ref presentationData.LocalEmpireInfo.SpawnPointInfo.Data[i];
				if (spawnPointInfo.PoolAllocationIndex < 0)
				{
					continue;
				}
				ref EmpireInfo empireInfo = ref presentationData.EmpireInfo[spawnPointInfo.EmpireIndex];
				bool isPeaceful = empireInfo.IsPeaceful;
				if (IsValidEmpireType(ref empireInfo, empireType, isPeaceful))
				{
					int tileIndex = spawnPointInfo.TileIndex;
					if (Presentation.PresentationVisibilityController.IsTileVisible(tileIndex))
					{
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Returns 0 unless both religion snapshots have been refreshed and religion data exists.
		/// Each holy site's district index is looked up in the local empire's district info to find
		/// the tile that must be visible.
		/// </summary>
		private static int GetVisibleHolySiteCount()
		{
			AssertSnapshot(Snapshots.ReligionCursorSnapshot);
			if (!Snapshots.ReligionCursorSnapshot.HasBeenRefreshedSinceStarted)
			{
				return 0;
			}
			AssertSnapshot(Snapshots.ReligionSnapshot);
			if (!Snapshots.ReligionSnapshot.HasBeenRefreshedSinceStarted)
			{
				return 0;
			}
			if (Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data == null)
			{
				return 0;
			}
			Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			int visibleCount = 0;
			List<Cyrotor.Mercury.Interop.ReligionCursorSnapshot.Data.HolySite> holySites = Snapshots.ReligionCursorSnapshot.PresentationData.HolySites;
			int count = holySites.Count;
			for (int i = 0; i < count; i++)
			{
				int districtIndex = holySites[i].DistrictIndex;
				ref DistrictInfo districtInfo = ref presentationData.LocalEmpireInfo.DistrictInfo.Data[districtIndex];
				if (Presentation.PresentationVisibilityController.IsTileVisible(districtInfo.TileIndex))
				{
					visibleCount++;
				}
			}
			return visibleCount;
		}

		/// <summary>
		/// Counts allocated ransacks run by armies of the given empire. completedRansack selects
		/// finished ones when true and unfinished ones when false.
		/// </summary>
		private static int GetRansackCount(bool completedRansack, int empireIndex)
		{
			int count = 0;
			Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			int length = presentationData.RansackInfo.Length;
			for (int i = 0; i < length; i++)
			{
				ref RansackInfo ransackInfo = ref presentationData.RansackInfo.Data[i];
				if (ransackInfo.PoolAllocationIndex >= 0 && ransackInfo.ArmyEmpireIndex == empireIndex)
				{
					if (completedRansack)
					{
						if (!ransackInfo.RansackFinished)
						{
							continue;
						}
					}
					else if (ransackInfo.RansackFinished)
					{
						continue;
					}
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Encodes the next-civilisation choice as 2 when confirmed, 0 when factions are unlocked
		/// or a next faction name is set, and 1 otherwise.
		/// </summary>
		private static int GetCivilizationChoiceState(ref EmpireInfo empireInfo)
		{
			if (empireInfo.IsNextFactionConfirmed)
			{
				return 2;
			}
			if (empireInfo.NextUnlockedFactionsCount > 0 || !StaticString.IsNullOrEmpty(empireInfo.NextFactionName))
			{
				return 0;
			}
			return 1;
		}

		/// <summary>
		/// Returns -1 when either religion snapshot is disabled. Otherwise it counts religions
		/// whose change-religion failure flags contain none of the three flags in
		/// religionFailureFlags; other failure bits do not stop a religion from being counted.
		/// </summary>
		private static int GetPickableReligionCount()
		{
			if (!Snapshots.ReligionUISnapshot.Enabled)
			{
				return -1;
			}
			if (!Snapshots.ReligionSnapshot.Enabled)
			{
				return -1;
			}
			ReligionFailureFlags religionFailureFlags = ReligionFailureFlags.EmpireNotAtSharedBelief | ReligionFailureFlags.EmpireAtWar | ReligionFailureFlags.EmpirePeaceful;
			int count = 0;
			int religionCount = Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Length;
			for (int i = 0; i < religionCount; i++)
			{
				if (((int)Snapshots.ReligionUISnapshot.PresentationData.CanChangeReligionFailureFlagsByReligionIndex[i] & (int)religionFailureFlags) == 0)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Returns -1 when the diplomatic snapshot is disabled. Otherwise it counts relation
		/// summaries whose state is not the zero value, SelfControl, NonAggressionPact or
		/// Protectorate.
		/// </summary>
		private static int GetAvailableDiplomaticRelationCount()
		{
			if (!Snapshots.DiplomaticSnapshot.Enabled)
			{
				return -1;
			}
			int count = 0;
			ref readonly DiplomaticEmpireSummary summary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary;
			int length = summary.RelationSummaries.Length;
			for (int i = 0; i < length; i++)
			{
				DiplomaticStateType currentState = summary.RelationSummaries[i].CurrentState;
				if (currentState != 0 && currentState != DiplomaticStateType.SelfControl && currentState != DiplomaticStateType.NonAggressionPact && currentState != DiplomaticStateType.Protectorate)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Returns -1 when the diplomatic snapshot is disabled; otherwise the number of the local
		/// empire's relations in exactly the target state.
		/// </summary>
		private static int GetDiplomaticRelationCount(DiplomaticStateType targetState)
		{
			if (!Snapshots.DiplomaticSnapshot.Enabled)
			{
				return -1;
			}
			int count = 0;
			ref readonly DiplomaticEmpireSummary summary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary;
			int length = summary.RelationSummaries.Length;
			for (int i = 0; i < length; i++)
			{
				if (summary.RelationSummaries[i].CurrentState == targetState)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Counts trade roads with the given status whose origin and destination are each either
		/// the local empire or the other empire, so both directions are counted. Returns -1 when
		/// the trade snapshot is disabled.
		/// </summary>
		private static int GetTradeRoadWithOtherCount(int otherEmpireIndex, TradeRoadStatus status)
		{
			if (!Snapshots.TradeSnapshot.Enabled)
			{
				return -1;
			}
			int count = 0;
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			Cyrotor.Mercury.Interop.TradeSnapshot.Data presentationData = Snapshots.TradeSnapshot.PresentationData;
			int length = presentationData.TradeRoads.Length;
			for (int i = 0; i < length; i++)
			{
				ref TradeRoadInfo tradeRoad = ref presentationData.TradeRoads.Data[i];
				if ((tradeRoad.OriginEmpireIndex == empireIndex || tradeRoad.OriginEmpireIndex == otherEmpireIndex) && (tradeRoad.DestinationEmpireIndex == empireIndex || tradeRoad.DestinationEmpireIndex == otherEmpireIndex) && tradeRoad.TradeRoadStatus == status)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Counts available roads between the two empires in either direction. Direct roads count
		/// with no failure flags or with only WillNotGenerateGold, while forward roads, added when
		/// includeForward is set and the list exists, count only with no failure flags. Returns -1
		/// when the snapshot is disabled.
		/// </summary>
		private static int GetAvailableTradeRoadWithOtherCount(int otherEmpireIndex, bool includeForward = true)
		{
			if (!Snapshots.TradeAvailableSnapshot.Enabled)
			{
				return -1;
			}
			int count = 0;
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			Cyrotor.Mercury.Interop.TradeAvailableSnapshot.Data presentationData = Snapshots.TradeAvailableSnapshot.PresentationData;
			int length = presentationData.CurrentEmpireAvailableTradeRoad.Length;
			for (int i = 0; i < length; i++)
			{
				ref AvailableTradeRoadInfo tradeRoad = ref presentationData.CurrentEmpireAvailableTradeRoad[i];
				if ((tradeRoad.SellerIndex == empireIndex || tradeRoad.SellerIndex == otherEmpireIndex) && (tradeRoad.BuyerIndex == empireIndex || tradeRoad.BuyerIndex == otherEmpireIndex) && (tradeRoad.FailureFlags == TradeFailureFlags.None || tradeRoad.FailureFlags == TradeFailureFlags.WillNotGenerateGold))
				{
					count++;
				}
			}
			if (includeForward && presentationData.CurrentEmpireAvailableForwardTradeRoads != null)
			{
				length = presentationData.CurrentEmpireAvailableForwardTradeRoads.Length;
				for (int j = 0; j < length; j++)
				{
					ref AvailableTradeRoadInfo forwardTradeRoad = ref presentationData.CurrentEmpireAvailableForwardTradeRoads[j];
					if ((forwardTradeRoad.SellerIndex == empireIndex || forwardTradeRoad.SellerIndex == otherEmpireIndex) && (forwardTradeRoad.BuyerIndex == empireIndex || forwardTradeRoad.BuyerIndex == otherEmpireIndex) && forwardTradeRoad.FailureFlags == TradeFailureFlags.None)
					{
						count++;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Counts badge slots with a positive value in the local empire's diplomatic summary; -1
		/// when the diplomatic snapshot is disabled.
		/// </summary>
		private static int GetLocalEmpireBadgesCount()
		{
			if (!Snapshots.DiplomaticSnapshot.Enabled)
			{
				return -1;
			}
			int count = 0;
			ref readonly DiplomaticEmpireSummary summary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary;
			int length = summary.Badges.Length;
			for (int i = 0; i < length; i++)
			{
				if (summary.Badges[i] > 0)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// True as soon as an allocated army of the empire has a non-empty naval transport
		/// definition name.
		/// </summary>
		private static bool GetAnyArmyAbleToEmbark(int empireIndex)
		{
			Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			int length = presentationData.ArmyInfo.Length;
			for (int i = 0; i < length; i++)
			{
				ref ArmyInfo armyInfo = ref presentationData.ArmyInfo.Data[i];
				if (armyInfo.PoolAllocationIndex >= 0 && armyInfo.EmpireIndex == empireIndex && !(armyInfo.NavalTransportDefinitionName == StaticString.Empty))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The participant of the requested type belongs to the given empire's contender. It counts
		/// 0 when the contender has no such participant, when the participant's GUID is invalid, or
		/// when its unit list is null.
		/// </summary>
		private static int GetBattleParticipantUnitCount(PresentationBattle presentationBattle, ParticipantType type, int empireIndex)
		{
			int contenderIndex = presentationBattle.GetContenderIndex(empireIndex);
			ref PresentationBattleContender contender = ref presentationBattle.Contenders.Data[contenderIndex];
			ParticipantInfo info = default(ParticipantInfo);
			if (!contender.TryGetParticipantType(type, out info) || !info.ParticipantGUID.IsValid)
			{
				return 0;
			}
			return info.BattleReportUnitInfos?.Length ?? 0;
		}

		/// <summary>
		/// Only the first selected unit is inspected. A missing cursor, an empty selection, or a
		/// unit not found in the army snapshot gives -1.
		/// </summary>
		private static FixedPoint GetFirstSelectedUnitVeterancyLevel(BaseArmyCursor cursor, Cyrotor.Mercury.Interop.ArmyCursorSnapshot.Data data)
		{
			if (cursor == null)
			{
				return -1;
			}
			if (cursor.SelectedUnitCount <= 0)
			{
				return -1;
			}
			SimulationEntityGUID simulationEntityGUID = cursor.SelectedUnits[0];
			int unitIndex = data.IndexOfUnitInfo(simulationEntityGUID);
			if (unitIndex < 0)
			{
				return -1;
			}
			ref UnitInfo unitInfo = ref data.UnitInfo[unitIndex];
			return unitInfo.VeterancyLevel;
		}

		/// <summary>
		/// Returns -1 when the army has no unit array. Otherwise it returns the highest veterancy
		/// among units with valid GUIDs, starting from 0, so an army of such units never reports a
		/// negative level.
		/// </summary>
		private static FixedPoint GetArmyMaxVeterancyLevel(Cyrotor.Mercury.Interop.ArmyCursorSnapshot.Data data)
		{
			if (data.UnitInfo == null)
			{
				return -1;
			}
			FixedPoint result = 0;
			int unitCount = data.UnitInfo.Length;
			for (int i = 0; i < unitCount; i++)
			{
				ref UnitInfo unitInfo = ref data.UnitInfo[i];
				if (unitInfo.SimulationEntityGUID.IsValid)
				{
					FixedPoint veterancyLevel = unitInfo.VeterancyLevel;
					if (veterancyLevel > result)
					{
						result = veterancyLevel;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns -1 without a unit array; otherwise the count of valid units that have an upgrade
		/// definition.
		/// </summary>
		private static FixedPoint GetUnitWithAvailableUpgradeCount(Cyrotor.Mercury.Interop.ArmyCursorSnapshot.Data data)
		{
			if (data.UnitInfo == null)
			{
				return -1;
			}
			FixedPoint result = 0;
			int unitCount = data.UnitInfo.Length;
			for (int i = 0; i < unitCount; i++)
			{
				ref UnitInfo unitInfo = ref data.UnitInfo[i];
				if (unitInfo.SimulationEntityGUID.IsValid && IsUpgradeAvailable(ref unitInfo))
				{
					result++;
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same rules as GetFirstSelectedUnitVeterancyLevel to pick the unit, but returns
		/// false in every case where that method returns -1.
		/// </summary>
		private static bool IsFirstSelectedUnitUpgradeAvailable(BaseArmyCursor cursor, Cyrotor.Mercury.Interop.ArmyCursorSnapshot.Data data)
		{
			if (cursor == null)
			{
				return false;
			}
			if (cursor.SelectedUnitCount <= 0)
			{
				return false;
			}
			SimulationEntityGUID simulationEntityGUID = cursor.SelectedUnits[0];
			int unitIndex = data.IndexOfUnitInfo(simulationEntityGUID);
			if (unitIndex < 0)
			{
				return false;
			}
			return IsUpgradeAvailable(ref data.UnitInfo[unitIndex]);
		}

		/// <summary>
		/// Empire indexes are laid out as majors in [0, M), minors in [M, M + m), and the lesser
		/// empire at exactly M + m. With M = 4 and m = 3, minors are 4 to 6 and the lesser empire
		/// is 7. The peaceful and violent lesser kinds also test isPeaceful, and an unknown kind
		/// throws.
		/// </summary>
		private static bool IsValidEmpireType(ref EmpireInfo empireInfo, TutorialEmpireType empireType, bool isPeaceful)
		{
			Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			int numberOfMajorEmpires = presentationData.NumberOfMajorEmpires;
			int lesserEmpireIndex = numberOfMajorEmpires + presentationData.NumberOfMinorEmpires;
			switch (empireType)
			{
			case TutorialEmpireType.MinorEmpire:
				if (empireInfo.EmpireIndex < numberOfMajorEmpires || empireInfo.EmpireIndex >= lesserEmpireIndex)
				{
					return false;
				}
				break;
			case TutorialEmpireType.LesserEmpire:
				if (empireInfo.EmpireIndex != lesserEmpireIndex)
				{
					return false;
				}
				break;
			case TutorialEmpireType.ViolentLesserEmpire:
				if (empireInfo.EmpireIndex != lesserEmpireIndex)
				{
					return false;
				}
				if (isPeaceful)
				{
					return false;
				}
				break;
			case TutorialEmpireType.PeacefulLesserEmpire:
				if (empireInfo.EmpireIndex != lesserEmpireIndex)
				{
					return false;
				}
				if (!isPeaceful)
				{
					return false;
				}
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}
			return true;
		}

		/// <summary>
		/// ByName compares the definition name itself; every other type constraint looks for the
		/// name among the definition's tags. The constraint's Inverted flag flips the result, so a
		/// matching name with Inverted set gives false. The tag path depends on
		/// constructibleTagsDictionary holding an entry for the name.
		/// </summary>
		private static bool IsConstructibleConstraintMet(StaticString definitionName, ref ConstructiblePrerequisite.ConstraintPrerequisite constraint, ConstructiblePrerequisite.TypeConstraint typeConstraint)
		{
			if (typeConstraint == ConstructiblePrerequisite.TypeConstraint.ByName)
			{
				bool isSameName = definitionName == constraint.Name;
				return !(isSameName == constraint.Inverted);
			}
			StaticString[] tags = constructibleTagsDictionary[definitionName];
			bool hasTag = false;
			int tagCount = tags.Length;
			for (int i = 0; i < tagCount; i++)
			{
				if (tags[i] == constraint.Name)
				{
					hasTag = true;
					break;
				}
			}
			return hasTag != constraint.Inverted;
		}

		/// <summary>
		/// Each buyout constraint requires one capability flag on the available construction. Any
		/// constraint value not listed, including none at all, passes.
		/// </summary>
		private static bool IsBuyoutConstraintMet(ConstructiblePrerequisite.BuyoutConstraint buyoutConstraint, ref AvailableConstructionInfo info)
		{
			switch (buyoutConstraint)
			{
			case ConstructiblePrerequisite.BuyoutConstraint.MoneyPurchase:
				if (!info.CanAffordMoneyBuyout)
				{
					return false;
				}
				break;
			case ConstructiblePrerequisite.BuyoutConstraint.NoMoneyPurchase:
				if (!info.CanBeBoughtOutWithMoney)
				{
					return false;
				}
				break;
			case ConstructiblePrerequisite.BuyoutConstraint.PopulationPurchase:
				if (!info.CanAffordPopulationBuyout)
				{
					return false;
				}
				break;
			case ConstructiblePrerequisite.BuyoutConstraint.NoPopulationPurchase:
				if (!info.CanBeBoughtOutWithPopulation)
				{
					return false;
				}
				break;
			case ConstructiblePrerequisite.BuyoutConstraint.InfluenceOnlyPurchase:
				if (!info.CanOnlyBeBoughtOutWithInfluence)
				{
					return false;
				}
				break;
			case ConstructiblePrerequisite.BuyoutConstraint.InfluencePurchase:
				if (!info.CanAffordInfluenceBuyout)
				{
					return false;
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// Queue-head counterpart of the overload above, reading the flags of a construction that
		/// is already queued. Unlisted constraint values pass.
		/// </summary>
		private static bool IsBuyoutConstraintMet(ConstructiblePrerequisite.BuyoutConstraint buyoutConstraint, ref ConstructionInfo info)
		{
			switch (buyoutConstraint)
			{
			case ConstructiblePrerequisite.BuyoutConstraint.MoneyPurchase:
				if (!info.CanAffordMoneyBuyout)
				{
					return false;
				}
				break;
			case ConstructiblePrerequisite.BuyoutConstraint.NoMoneyPurchase:
				if (!info.CanBeBoughtOutWithMoney)
				{
					return false;
				}
				break;
			case ConstructiblePrerequisite.BuyoutConstraint.PopulationPurchase:
				if (!info.CanBeBoughtOutWithPopulation)
				{
					return false;
				}
				break;
			case ConstructiblePrerequisite.BuyoutConstraint.NoPopulationPurchase:
				if (!info.CanBeBoughtOutWithPopulation)
				{
					return false;
				}
				break;
			case ConstructiblePrerequisite.BuyoutConstraint.InfluencePurchase:
				if (!info.CanAffordInfluenceBuyout)
				{
					return false;
				}
				break;
			case ConstructiblePrerequisite.BuyoutConstraint.InfluenceOnlyPurchase:
				if (!info.CanBeBoughtOutWithInfluence)
				{
					return false;
				}
				break;
			}
			return true;
		}

		private static void AssertSnapshot(Cyrotor.Mercury.Interop.Snapshot snapshot)
		{
		}

		/// <summary>
		/// Builds the bit-position maps, with position i paired with the value 1 shifted left by i.
		/// For example, a domain capacity of 5 maps positions 0 to 4 to 1, 2, 4, 8 and 16. The
		/// table and name collections start empty, and the Initialize... methods fill them later.
		/// </summary>
		static TutorialHelper()
		{
			civicsDefinitionNames = new List<StaticString>();
			civicsCategoryName = new StaticString("NarrativeEventCategory_Civics");
			siegeUnitDefinitionNames = new HashSet<StaticString>();
			unitClassSiegeWeaponName = new StaticString("UnitClass_SiegeWeapon");
			LevelCapacity = Enum.GetNames(typeof(TutorialLevel)).Length;
			DomainCapacity = Enum.GetNames(typeof(TutorialDomain)).Length;
			TutorialLevelToIndex = new Dictionary<TutorialLevel, int>(LevelCapacity);
			TutorialIndexToLevel = new Dictionary<int, TutorialLevel>(LevelCapacity);
			for (int i = 0; i < LevelCapacity; i++)
			{
				// Levels use a 32-bit unsigned shift cast to int, so only positions 0 to 31 are
				// meaningful; domains on the next loop use a 64-bit shift.
				TutorialLevel tutorialLevel = (TutorialLevel)(int)(1u << i);
				TutorialLevelToIndex.Add(tutorialLevel, i);
				TutorialIndexToLevel.Add(i, tutorialLevel);
			}
			TutorialDomainToIndex = new Dictionary<TutorialDomain, int>(DomainCapacity);
			TutorialIndexToDomain = new Dictionary<int, TutorialDomain>(DomainCapacity);
			for (int j = 0; j < DomainCapacity; j++)
			{
				TutorialDomain tutorialDomain = (TutorialDomain)(1L << j);
				TutorialDomainToIndex.Add(tutorialDomain, j);
				TutorialIndexToDomain.Add(j, tutorialDomain);
			}
			// Order matters: NotificationPrerequisite types 0, 1 and 2 map to these three data
			// types in this sequence.
			notificationTypes = new Type[3]
			{
				typeof(EraStarUnlockedNotificationData),
				typeof(BattleAftermathNotificationData),
				typeof(ArmyLostAtSeaNotificationData)
			};
		}

		/// <summary>
		/// True for the listed domains and false for every other domain value, including combined
		/// flag values.
		/// </summary>
		public static bool IsCursorDomain(TutorialDomain domain)
		{
			switch (domain)
			{
			case TutorialDomain.World:
			case TutorialDomain.Settlement:
			case TutorialDomain.Army:
			case TutorialDomain.ArmyEmbarked:
			case TutorialDomain.Diplomacy:
			case TutorialDomain.Religion:
			case TutorialDomain.District:
			case TutorialDomain.Battle:
			case TutorialDomain.MinorFaction:
			case TutorialDomain.PointOfInterest:
			case TutorialDomain.BattlePreview:
			case TutorialDomain.Squadron:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Subtracting 1 clears the lowest set bit, so the AND is non-zero only when another bit
		/// remains. 6 gives 6 &amp; 5 = 4, true; 4 gives 4 &amp; 3 = 0, false; 0 gives false.
		/// </summary>
		public static bool HasMoreThanOneFlag(uint flags)
		{
			return (flags & (flags - 1)) != 0;
		}

		/// <summary>
		/// An element is visible only when it is Active and not marked NotVisible.
		/// </summary>
		public static bool IsElementVisible(ref TutorialElement element)
		{
			if (element.State != TutorialState.Active)
			{
				return false;
			}
			if (element.NotVisible)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// True when every prerequisite tag appears somewhere in tags; an empty prerequisite list
		/// passes. A prerequisite list longer than tags is rejected before any comparison.
		/// </summary>
		public static bool CheckTags(StaticString[] tagsPrerequisite, StaticString[] tags)
		{
			if (tagsPrerequisite.Length > tags.Length)
			{
				return false;
			}
			int prerequisiteCount = tagsPrerequisite.Length;
			for (int i = 0; i < prerequisiteCount; i++)
			{
				bool found = false;
				int tagCount = tags.Length;
				for (int j = 0; j < tagCount; j++)
				{
					if (tags[j] == tagsPrerequisite[i])
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Decides ownership per domain. Army and settlement entities are found by GUID and
		/// compared with the local empire, a battle counts when the local empire attacked or
		/// defended, and a squadron is read from its cursor snapshot. PointOfInterest and Diplomacy
		/// always count as owned, and any other domain is logged and treated as not owned.
		/// </summary>
		public static bool IsSelectedEntityOwnedByLocalEmpire(TutorialDomain domain, SimulationEntityGUID selectedEntityGUID)
		{
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			switch (domain)
			{
			case TutorialDomain.Army:
			{
				int indexForArmy = Snapshots.GameSnapshot.PresentationData.GetIndexForArmy((ulong)selectedEntityGUID);
				if (Snapshots.GameSnapshot.PresentationData.ArmyInfo[indexForArmy].EmpireIndex != empireIndex)
				{
					return false;
				}
				break;
			}
			case TutorialDomain.Settlement:
			case TutorialDomain.District:
			{
				int indexForSettlement = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement((ulong)selectedEntityGUID);
				if (Snapshots.GameSnapshot.PresentationData.SettlementInfo[indexForSettlement].EmpireIndex != empireIndex)
				{
					return false;
				}
				break;
			}
			case TutorialDomain.PointOfInterest:
				return true;
			case TutorialDomain.Battle:
			{
				if (!Snapshots.BattleReportSnapshot.PresentationData.TryGetBattleReport(selectedEntityGUID, out var battleReport))
				{
					return false;
				}
				if (battleReport.AttackerEmpireIndex != empireIndex && battleReport.DefenderEmpireIndex != empireIndex)
				{
					return false;
				}
				break;
			}
			case TutorialDomain.Squadron:
				if (Snapshots.SquadronCursorSnapshot.PresentationData.EmpireIndex != empireIndex)
				{
					return false;
				}
				break;
			case TutorialDomain.Diplomacy:
				return true;
			default:
				Diagnostics.LogError("TutorialHelper.IsSelectedEntityMine : invalid domain {0}", domain.ToString());
				return false;
			}
			return true;
		}

		/// <summary>
		/// Pairs Settlement with MinorFactionSettlement and Army with MinorFaction; every other
		/// domain reports None and false.
		/// </summary>
		public static bool TryGetOtherDomain(TutorialDomain domain, out TutorialDomain otherDomain)
		{
			switch (domain)
			{
			case TutorialDomain.Settlement:
				otherDomain = TutorialDomain.MinorFactionSettlement;
				return true;
			case TutorialDomain.Army:
				otherDomain = TutorialDomain.MinorFaction;
				return true;
			}
			otherDomain = TutorialDomain.None;
			return false;
		}

		/// <summary>
		/// Picks the completion action raised when the tutorial domain changes. Army chooses
		/// between the wreck and normal army cursor actions, and the minor faction domains classify
		/// the selected entity's empire as major, crisis, independent or lesser. Diplomacy maps to
		/// a screen change, a lesser-empire settlement returns false, and any other domain returns
		/// false.
		/// </summary>
		public static bool TryGetCompletionActionOnDomainChange(TutorialDomain domain, SimulationEntityGUID selectedEntityGUID, out TutorialCompletionActionType action)
		{
			action = TutorialCompletionActionType.Acknowledgement;
			switch (domain)
			{
			case TutorialDomain.Army:
			{
				Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
				int indexForArmy = presentationData.GetIndexForArmy((ulong)selectedEntityGUID);
				ArmyInfo armyInfo = presentationData.ArmyInfo.Data[indexForArmy];
				if (armyInfo.IsLostAtSea)
				{
					action = TutorialCompletionActionType.ArmyWreckCursorAppeared;
				}
				else
				{
					action = TutorialCompletionActionType.ArmyCursorAppeared;
				}
				return true;
			}
			case TutorialDomain.MinorFaction:
			{
				Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
				int indexForArmy = presentationData.GetIndexForArmy((ulong)selectedEntityGUID);
				int empireIndex = presentationData.ArmyInfo[indexForArmy].EmpireIndex;
				if (empireIndex < presentationData.NumberOfMajorEmpires)
				{
					action = TutorialCompletionActionType.MajorNationArmyCursorAppeared;
				}
				else if (empireIndex < presentationData.NumberOfMajorEmpires + presentationData.NumberOfMinorEmpires)
				{
					if (presentationData.EmpireInfo[empireIndex].CrisisInfoIndex >= 0)
					{
						action = TutorialCompletionActionType.HordeArmyCursorAppeared;
					}
					else
					{
						action = TutorialCompletionActionType.IndependantPeopleArmyCursorAppeared;
					}
				}
				else if (presentationData.EmpireInfo[empireIndex].IsPeaceful)
				{
					action = TutorialCompletionActionType.DecorativeLesserArmyCursorAppeared;
				}
				else
				{
					action = TutorialCompletionActionType.MilitaryLesserArmyCursorAppeared;
				}
				return true;
			}
			case TutorialDomain.MinorFactionSettlement:
			{
				Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
				int indexForSettlement = presentationData.GetIndexForSettlement((ulong)selectedEntityGUID);
				int empireIndex = presentationData.SettlementInfo[indexForSettlement].EmpireIndex;
				if (empireIndex < presentationData.NumberOfMajorEmpires)
				{
					action = TutorialCompletionActionType.MajorNationCityCursorAppeared;
				}
				else if (empireIndex < presentationData.NumberOfMajorEmpires + presentationData.NumberOfMinorEmpires)
				{
					if (presentationData.EmpireInfo[empireIndex].CrisisInfoIndex >= 0)
					{
						action = TutorialCompletionActionType.HordeCityCursorAppeared;
					}
					else
					{
						action = TutorialCompletionActionType.IndependantPeopleCityCursorAppeared;
					}
				}
				else
				{
					return false;
				}
				return true;
			}
			case TutorialDomain.Diplomacy:
				action = TutorialCompletionActionType.ScreenChangeAppeared;
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// Classifies the attacked army's empire as major, crisis, independent or lesser. Unlike
		/// the domain-change mapping, a lesser army's peacefulness comes from the army's own flags.
		/// An unknown GUID, which gives a negative index, returns false with action None.
		/// </summary>
		public static bool TryGetCompletionActionOnArmyAttack(SimulationEntityGUID attackedArmyGuid, out TutorialCompletionActionType action)
		{
			action = TutorialCompletionActionType.None;
			Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			int indexForArmy = presentationData.GetIndexForArmy((ulong)attackedArmyGuid);
			if (indexForArmy < 0)
			{
				return false;
			}
			ref ArmyInfo armyInfo = ref presentationData.ArmyInfo.Data[indexForArmy];
			int empireIndex = armyInfo.EmpireIndex;
			ref EmpireInfo empireInfo = ref presentationData.EmpireInfo[empireIndex];
			if (empireIndex < presentationData.NumberOfMajorEmpires)
			{
				action = TutorialCompletionActionType.AttackMajorNationArmy;
			}
			else if (empireIndex < presentationData.NumberOfMajorEmpires + presentationData.NumberOfMinorEmpires)
			{
				if (empireInfo.CrisisInfoIndex >= 0)
				{
					action = TutorialCompletionActionType.AttackHordeArmy;
				}
				else
				{
					action = TutorialCompletionActionType.AttackIndependantPeopleArmy;
				}
			}
			else if ((armyInfo.ArmyFlags & ArmyFlags.IsPeaceful) != 0)
			{
				action = TutorialCompletionActionType.AttackDecorativeLesserArmy;
			}
			else
			{
				action = TutorialCompletionActionType.AttackMilitaryLesserArmy;
			}
			return true;
		}

		/// <summary>
		/// Scans collectibles for one the local empire collected this turn and fires
		/// LootCollectibleAppeared for it. A food curiosity also fires LootFoodAppeared and the
		/// scan goes on, so each later collected item fires again. Any other item fires
		/// LootScienceAppeared when it matches the science definition and then returns true. If
		/// only food items were collected, every callback fires and the method still returns false.
		/// </summary>
		public static bool CheckNomadicCollectibleFound()
		{
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			int length = Snapshots.GameSnapshot.PresentationData.CollectibleInfo.Length;
			for (int i = 0; i < length; i++)
			{
				ref CollectibleInfo collectibleInfo = ref Snapshots.GameSnapshot.PresentationData.CollectibleInfo.Data[i];
				if (collectibleInfo.IsCollectedThisTurnBy(empireIndex))
				{
					Presentation.PresentationTutorialController.OnCompletionActionCallback(TutorialCompletionActionType.LootCollectibleAppeared, SimulationEntityGUID.Zero, true);
					if (TutorialTags.IsFoodCuriosityDefinition(collectibleInfo.CollectibleDefinitionName))
					{
						Presentation.PresentationTutorialController.OnCompletionActionCallback(TutorialCompletionActionType.LootFoodAppeared, SimulationEntityGUID.Zero, true);
					}
					else
					{
						if (collectibleInfo.CollectibleDefinitionName == TutorialTags.ScienceFoodDefinition)
						{
							Presentation.PresentationTutorialController.OnCompletionActionCallback(TutorialCompletionActionType.LootScienceAppeared, SimulationEntityGUID.Zero, true);
						}
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Tags a constructible item that has no construction failure.
		/// </summary>
		public static void SetConstructibleItemTags(ConstructibleDefinition constructibleDefinition, ref UIStamp stamp, bool interactive)
		{
			SetConstructibleItemTags(constructibleDefinition, ref stamp, interactive, ConstructionFailureFlags.None);
		}

		/// <summary>
		/// Adds the definition's stored tags, then the available or unavailable tag. A
		/// RequiresLuxury failure adds the missing-strategic tag. The definition must have an entry
		/// in constructibleTagsDictionary, which InitializeConstructibleSlotItemTags fills.
		/// </summary>
		public static void SetConstructibleItemTags(ConstructibleDefinition constructibleDefinition, ref UIStamp stamp, bool interactive, ConstructionFailureFlags constructionFailures)
		{
			StaticString[] tags = constructibleTagsDictionary[constructibleDefinition.Name];
			int tagCount = tags.Length;
			for (int i = 0; i < tagCount; i++)
			{
				stamp.AddTag(tags[i]);
			}
			if (interactive)
			{
				stamp.AddTag(TutorialTags.ConstructibleAvailableTag);
			}
			else
			{
				stamp.AddTag(TutorialTags.ConstructibleUnavailableTag);
			}
			if ((constructionFailures & ConstructionFailureFlags.RequiresLuxury) != ConstructionFailureFlags.None)
			{
				stamp.AddTag(TutorialTags.ConstructibleMissingStrategicTag);
			}
		}

		/// <summary>
		/// Rebuilds the constructible tag table from the constructible database. Each entry starts
		/// with the definition's own name and the generic constructible tag, then gets tags for its
		/// kind: extension traits, infrastructure, settlement evolution, unit, repeatable, or
		/// action with relocation. The same list is cleared and reused for every definition, and
		/// ToArray stores a copy for each one.
		/// </summary>
		public static void InitializeConstructibleSlotItemTags()
		{
			constructibleTagsDictionary = new Dictionary<StaticString, StaticString[]>();
			List<StaticString> tags = new List<StaticString>();
			IDatabase<ConstructibleDefinition> constructibleDatabase = Databases.GetDatabase<ConstructibleDefinition>();
			IDatabase<PointOfInterestDefinition> pointOfInterestDatabase = Databases.GetDatabase<PointOfInterestDefinition>();
			foreach (ConstructibleDefinition constructibleDefinition in constructibleDatabase)
			{
				tags.Clear();
				tags.Add(constructibleDefinition.Name);
				tags.Add(TutorialTags.ConstructibleTag);
				if (constructibleDefinition is ExtensionDistrictDefinition extensionDistrictDefinition)
				{
					tags.Add(TutorialTags.ConstructibleExtensionTag);
					if (TutorialTags.IsFIMSExtensionDefinition(constructibleDefinition.Name))
					{
						tags.Add(TutorialTags.ConstructibleFIMSTag);
						// A definition that is both FIMS and faction-specific receives
						// ConstructibleExtendedFIMSTag twice, once from each test.
						tags.Add(TutorialTags.ConstructibleExtendedFIMSTag);
					}
					if (constructibleDefinition.FactionPrerequisite.Operator != FactionPrerequisite.Operators.None && constructibleDefinition.FactionPrerequisite.FactionNames.Length != 0)
					{
						tags.Add(TutorialTags.ConstructibleFactionSpecificTag);
						tags.Add(TutorialTags.ConstructibleExtendedFIMSTag);
					}
					if (constructibleDefinition is HolySiteDefinition)
					{
						tags.Add(TutorialTags.ConstructibleHolySiteTag);
					}
					if (extensionDistrictDefinition.UnitSpawnType == UnitSpawnType.Naval)
					{
						tags.Add(TutorialTags.ConstructibleHarbourExtensionTag);
					}
					if (extensionDistrictDefinition.ExtractResource)
					{
						tags.Add(TutorialTags.ConstructibleExtractorTag);
						// For extractors that require some points of interest, the deposit
						// descriptors of the listed points decide the strategic and luxury
						// extractor tags. Contains keeps each tag to one entry even when several
						// deposits qualify.
						if (extensionDistrictDefinition.PointOfInterestPrerequisite.Constraint == PointOfInterestPrerequisite.POIConstraint.RequireSomeOfThem)
						{
							int pointOfInterestCount = extensionDistrictDefinition.PointOfInterestPrerequisite.PointOfInterestNames.Length;
							for (int i = 0; i < pointOfInterestCount; i++)
							{
								StaticString key = extensionDistrictDefinition.PointOfInterestPrerequisite.PointOfInterestNames[i];
								ResourceDepositDefinition resourceDepositDefinition = pointOfInterestDatabase.GetValue(key) as ResourceDepositDefinition;
								int descriptorCount = resourceDepositDefinition.ExploitationDescriptorReferences.Length;
								for (int j = 0; j < descriptorCount; j++)
								{
									StaticString elementName = resourceDepositDefinition.ExploitationDescriptorReferences[j].ElementName;
									if (elementName == TutorialTags.StrategicDepositDescriptorName)
									{
										if (tags.Contains(TutorialTags.ConstructibleStrategicExtractorTag))
										{
											// Moves on to the next descriptor, since a descriptor
											// that named the strategic deposit cannot also name
											// the luxury one.
											continue;
										}
										tags.Add(TutorialTags.ConstructibleStrategicExtractorTag);
									}
									if (elementName == TutorialTags.LuxuryDepositDescriptorName && !tags.Contains(TutorialTags.ConstructibleLuxuryExtractorTag))
									{
										tags.Add(TutorialTags.ConstructibleLuxuryExtractorTag);
									}
								}
							}
						}
						if (extensionDistrictDefinition.PointOfInterestPrerequisite.Constraint == PointOfInterestPrerequisite.POIConstraint.RequireAllStrategics)
						{
							if (tags.Contains(TutorialTags.ConstructibleStrategicExtractorTag))
							{
								continue;
							}
							tags.Add(TutorialTags.ConstructibleStrategicExtractorTag);
						}
						if (extensionDistrictDefinition.PointOfInterestPrerequisite.Constraint == PointOfInterestPrerequisite.POIConstraint.RequireAllLuxuries)
						{
							if (tags.Contains(TutorialTags.ConstructibleLuxuryExtractorTag))
							{
								continue;
							}
							tags.Add(TutorialTags.ConstructibleLuxuryExtractorTag);
						}
						if (extensionDistrictDefinition.IsWondrous)
						{
							tags.Add(TutorialTags.ConstructibleWondrousExtractorTag);
						}
					}
					constructibleTagsDictionary.Add(constructibleDefinition.Name, tags.ToArray());
				}
				else if (constructibleDefinition is SettlementImprovementDefinition)
				{
					tags.Add(TutorialTags.ConstructibleInfrastructureTag);
					constructibleTagsDictionary.Add(constructibleDefinition.Name, tags.ToArray());
				}
				else if (constructibleDefinition is SettlementEvolutionDefinition)
				{
					tags.Add(TutorialTags.ConstructibleSettlementEvolutionTag);
					constructibleTagsDictionary.Add(constructibleDefinition.Name, tags.ToArray());
				}
				else if (constructibleDefinition is UnitDefinition)
				{
					tags.Add(TutorialTags.ContructibleUnitTag);
					constructibleTagsDictionary.Add(constructibleDefinition.Name, tags.ToArray());
				}
				else if (constructibleDefinition is RepeatableDefinition)
				{
					tags.Add(TutorialTags.ConstructibleRepeatableTag);
					constructibleTagsDictionary.Add(constructibleDefinition.Name, tags.ToArray());
				}
				else if (constructibleDefinition is ConstructibleActionDefinition constructibleActionDefinition)
				{
					tags.Add(TutorialTags.ConstructibleActionTag);
					if (constructibleActionDefinition.ConstructibleActionType == ConstructibleActionTypes.Relocate)
					{
						tags.Add(TutorialTags.ConstructibleRelocationActionTag);
					}
					constructibleTagsDictionary.Add(constructibleDefinition.Name, tags.ToArray());
				}
				else
				{
					constructibleTagsDictionary.Add(constructibleDefinition.Name, tags.ToArray());
				}
			}
		}

		/// <summary>
		/// Clears and refills civicsDefinitionNames with every narrative event whose category
		/// element name equals civicsCategoryName.
		/// </summary>
		public static void InitializeCivicsDefinitions()
		{
			civicsDefinitionNames.Clear();
			foreach (NarrativeEventDefinition narrativeEventDefinition in Databases.GetDatabase<NarrativeEventDefinition>())
			{
				if (narrativeEventDefinition.Category.ElementName == civicsCategoryName)
				{
					civicsDefinitionNames.Add(narrativeEventDefinition.Name);
				}
			}
		}

		/// <summary>
		/// Clears the stamp, then tags the local empire's participants and adds the siege tag once
		/// when any unit has a siege-weapon definition. The siege test needs
		/// InitializeSiegeUnitDefinitions to have run, or no unit matches.
		/// </summary>
		public static void SetParticipantItemStampTags(ref UIStamp stamps, PresentationParticipant participant)
		{
			stamps.ClearTags();
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			if (participant.EmpireIndex == empireIndex)
			{
				stamps.AddTag(TutorialTags.LocalEmpireTag);
			}
			int unitCount = participant.ParticipantInfo.BattleReportUnitInfos.Length;
			for (int i = 0; i < unitCount; i++)
			{
				if (siegeUnitDefinitionNames.Contains(participant.ParticipantInfo.BattleReportUnitInfos[i].UnitDefinitionName))
				{
					stamps.AddTag(TutorialTags.SiegeUnitTag);
					break;
				}
			}
		}

		/// <summary>
		/// Clears the siege set and refills it with the names of all unit definitions in the siege
		/// weapon class.
		/// </summary>
		public static void InitializeSiegeUnitDefinitions()
		{
			siegeUnitDefinitionNames.Clear();
			List<UnitDefinition> unitDefinition = new List<UnitDefinition>();
			UnitDefinition.GetUnitDefinitionsWithClass(unitClassSiegeWeaponName, ref unitDefinition);
			int count = unitDefinition.Count;
			for (int i = 0; i < count; i++)
			{
				siegeUnitDefinitionNames.Add(unitDefinition[i].Name);
			}
		}

		/// <summary>
		/// A major empire gets the major tag, plus the local tag when it is the player's, and
		/// returns without a temperament tag. Minor empires get the minor tag with either the
		/// crisis or the independent tag, and higher indexes get the lesser tag. Both minor and
		/// lesser empires then get pacific or violent from the caller's isPeaceful.
		/// </summary>
		public static void SetEmpireInfoTags(ref EmpireInfo empireInfo, ref UIStamp stamp, bool isPeaceful)
		{
			int empireIndex = empireInfo.EmpireIndex;
			Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			if (empireIndex < presentationData.NumberOfMajorEmpires)
			{
				stamp.AddTag(TutorialTags.MajorEmpireTag);
				int localEmpireIndex = presentationData.LocalEmpireInfo.EmpireIndex;
				if (empireIndex == localEmpireIndex)
				{
					stamp.AddTag(TutorialTags.LocalEmpireTag);
				}
				return;
			}
			if (empireIndex < presentationData.NumberOfMajorEmpires + presentationData.NumberOfMinorEmpires)
			{
				stamp.AddTag(TutorialTags.MinorEmpireTag);
				if (empireInfo.CrisisInfoIndex >= 0)
				{
					stamp.AddTag(TutorialTags.CrisisFactionTag);
				}
				else
				{
					stamp.AddTag(TutorialTags.IndependantPeopleTag);
				}
			}
			else
			{
				stamp.AddTag(TutorialTags.LesserEmpireTag);
			}
			if (isPeaceful)
			{
				stamp.AddTag(TutorialTags.PacificTag);
			}
			else
			{
				stamp.AddTag(TutorialTags.ViolentTag);
			}
		}

		/// <summary>
		/// A finished ransack adds no tag. An ongoing one is tagged local when the local empire
		/// runs the army or is the target.
		/// </summary>
		public static void SetRansackInfoTags(ref RansackInfo ransackInfo, ref UIStamp stamp)
		{
			if (ransackInfo.RansackFinished)
			{
				return;
			}
			int armyEmpireIndex = ransackInfo.ArmyEmpireIndex;
			int targetEmpireIndex = ransackInfo.TargetEmpireIndex;
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			if (empireIndex == armyEmpireIndex || empireIndex == targetEmpireIndex)
			{
				stamp.AddTag(TutorialTags.LocalEmpireTag);
			}
		}

		/// <summary>
		/// Maps each army action to the tutorial tag used to stamp its UI button. An unhandled
		/// action is logged and returns the empty string.
		/// </summary>
		public static StaticString GetArmyActionStaticString(ArmyActionType armyAction)
		{
			switch (armyAction)
			{
			case ArmyActionType.AttackArmy:
				return TutorialTags.ArmyActionAttackArmyTag;
			case ArmyActionType.AttackSettlement:
				return TutorialTags.ArmyActionAttackSettlementTag;
			case ArmyActionType.Ransack:
				return TutorialTags.ArmyActionRansackTag;
			case ArmyActionType.Bribe:
				return TutorialTags.ArmyActionBribeTag;
			case ArmyActionType.TransferUnits:
				return TutorialTags.ArmyActionTransferUnitsTag;
			case ArmyActionType.StartSiege:
				return TutorialTags.ArmyActionSiegeTag;
			case ArmyActionType.CreateCampInPlace:
				return TutorialTags.ArmyActionCreateCampTag;
			case ArmyActionType.CreateCampInLand:
				return TutorialTags.ArmyActionFoundCityTag;
			case ArmyActionType.MoveStepByStep:
				return TutorialTags.ArmyActionMoveTag;
			case ArmyActionType.AutoExplore:
				return TutorialTags.ArmyActionAutoExploreTag;
			case ArmyActionType.WaitForHeal:
				return TutorialTags.ArmyActionSleepTag;
			case ArmyActionType.DoNothing:
				return TutorialTags.ArmyActionSkipTurnTag;
			case ArmyActionType.UpgradeUnits:
				return TutorialTags.ArmyActionUpgradeUnitsTag;
			case ArmyActionType.Heal:
				return TutorialTags.ArmyActionHealUnitsTag;
			case ArmyActionType.RentArmy:
				return TutorialTags.ArmyActionRentArmyTag;
			case ArmyActionType.GiveCampsToLocalEmpire:
				return TutorialTags.ArmyActionGiveCampTag;
			case ArmyActionType.RenameArmy:
				return TutorialTags.ArmyActionRenameTag;
			case ArmyActionType.Disband:
				return TutorialTags.ArmyActionDisbandUnitsTag;
			case ArmyActionType.UseAirport:
				return TutorialTags.ArmyActionUseAirportTag;
			case ArmyActionType.Bombard:
				return TutorialTags.ArmyActionBombardTag;
			case ArmyActionType.CutForest:
				return TutorialTags.ArmyActionCutForestTag;
			case ArmyActionType.CreateCampWithSettler:
				return TutorialTags.ArmyActionFoundCityWithSettlerTag;
			case ArmyActionType.WaitForHealAndFortification:
				return TutorialTags.ArmyActionSleepUntilHealedTag;
			case ArmyActionType.RenameUnit:
				return TutorialTags.ArmyActionRenameUnitTag;
			case ArmyActionType.UseStealTerritoryAbility:
				return TutorialTags.AffinityActionArmyStealTerritoryTag;
			default:
				Diagnostics.LogError("ArmyActionType: '" + armyAction.ToString() + "' is not handled and it should be");
				return StaticString.Empty;
			}
		}

		/// <summary>
		/// Maps squadron actions to their tutorial tags. An unhandled action is logged and returns
		/// the empty string.
		/// </summary>
		public static StaticString GetSquadronActionStaticString(SquadronActionType squadronAction)
		{
			switch (squadronAction)
			{
			case SquadronActionType.LaunchFighterPatrol:
				return TutorialTags.SquadronActionAirPatrolTag;
			case SquadronActionType.LaunchBomber:
				return TutorialTags.SquadronActionAirStrikeTag;
			case SquadronActionType.Disband:
				return TutorialTags.SquadronActionDisbandUnitsTag;
			case SquadronActionType.Fly:
				return TutorialTags.SquadronActionFlyTag;
			case SquadronActionType.Heal:
				return TutorialTags.SquadronActionHealUnitsTag;
			case SquadronActionType.LaunchMissile:
				return TutorialTags.SquadronActionMissileStrikeTag;
			case SquadronActionType.LaunchNuclearBomber:
				return TutorialTags.SquadronActionNuclearTag;
			case SquadronActionType.Rename:
				return TutorialTags.SquadronActionRenameTag;
			case SquadronActionType.Split:
				return TutorialTags.SquadronActionTransferUnitsTag;
			case SquadronActionType.Upgrade:
				return TutorialTags.SquadronActionUpgradeUnitsTag;
			default:
				Diagnostics.LogError("ArmyActionType: '" + squadronAction.ToString() + "' is not handled and it should be");
				return StaticString.Empty;
			}
		}

		/// <summary>
		/// Maps battle UI actions to tutorial tags. Unhandled actions are logged and return the
		/// empty string.
		/// </summary>
		public static StaticString GetUIBattleActionsStaticString(Cyrotor.Mercury.UI.UIBattleActionsType uiBattleAction)
		{
			switch (uiBattleAction)
			{
			case Cyrotor.Mercury.UI.UIBattleActionsType.AbandonCity:
				return TutorialTags.UIBattleActionAbandonCityTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.AbandonSiege:
				return TutorialTags.UIBattleActionAbandonSiegeTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.AttackUnit:
				return TutorialTags.UIBattleActionAttackUnitTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.InstantResolveBattle:
				return TutorialTags.UIBattleActionInstantResolveBattleTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.Auto:
				return TutorialTags.UIBattleActionAutomaticBattleTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.ConfirmBattle:
				return TutorialTags.UIBattleActionConfirmBattleTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.ContinueSiege:
				return TutorialTags.UIBattleActionContinueSiegeTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.EndureSiege:
				return TutorialTags.UIBattleActionEndureSiegeTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.EndPreBattlePhase:
				return TutorialTags.UIBattleActionEndDeploymentTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.EndTurn:
				return TutorialTags.UIBattleActionEndRoundTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.DisplayAttackSiege:
				return TutorialTags.UIBattleActionLaunchSiegeAttackTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.LaunchSortie:
				return TutorialTags.UIBattleActionLaunchSiegeSortieTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.MoveTo:
				return TutorialTags.UIBattleActionMoveToTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.RetreatFromBattle:
				return TutorialTags.UIBattleActionRetreatFromBattleTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.SelectUnit:
				return TutorialTags.UIBattleActionSelectNextIdleUnitTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.SkipOneRound:
				return TutorialTags.UIBattleActionSkipOneRoundTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.LocateCapturePoint:
				return TutorialTags.UIBattleActionLocateCapturePointTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.AutomaticReinforcementSelection:
				return TutorialTags.UIBattleActionAutomaticReinforcementSelectionTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.AutomaticReinforcementDeployment:
				return TutorialTags.UIBattleActionAutomaticReinforcementDeploymentTag;
			case Cyrotor.Mercury.UI.UIBattleActionsType.DeployReinforcementUnit:
				return TutorialTags.UIBattleActionDeployReinforcementUnitTag;
			default:
				Diagnostics.LogError("UIBattleActionType: '" + uiBattleAction.ToString() + "' is not handled and it should be");
				return StaticString.Empty;
			}
		}

		/// <summary>
		/// Maps settlement actions to tutorial tags. Unhandled actions are logged and return the
		/// empty string.
		/// </summary>
		public static StaticString GetSettlementActionStaticString(SettlementActionType settlementActionType)
		{
			switch (settlementActionType)
			{
			case SettlementActionType.RenameSettlement:
				return TutorialTags.SettlementActionRenameSettlementTag;
			case SettlementActionType.ChangeCapital:
				return TutorialTags.SettlementActionChangeCapitalTag;
			case SettlementActionType.AttachTerritory:
				return TutorialTags.SettlementActionAttachTerritoryTag;
			case SettlementActionType.AbsorbCity:
				return TutorialTags.SettlementActionAbsorbCityTag;
			case SettlementActionType.AcquireTerritory:
				return TutorialTags.SettlementActionAcquireTerritoryTag;
			case SettlementActionType.ToggleResearchMode:
				return TutorialTags.SettlementActionScienceModeTag;
			case SettlementActionType.ToggleMoneyMode:
				return TutorialTags.SettlementActionMoneyModeTag;
			case SettlementActionType.BanishPopulation:
				return TutorialTags.SettlementActionBanishPopulationTag;
			case SettlementActionType.SacrificePopulation:
				return TutorialTags.SettlementActionSacrificePopulationTag;
			case SettlementActionType.Procession:
				return TutorialTags.SettlementActionProcessionTag;
			case SettlementActionType.RaiseReservists:
				return TutorialTags.SettlementActionRaiseReservistArmyTag;
			case SettlementActionType.Inquisition:
				return TutorialTags.SettlementActionInquisitionTag;
			case SettlementActionType.Patronize:
				return TutorialTags.SettlementActionPatronizeMinorFactionTag;
			case SettlementActionType.Persecute:
				return TutorialTags.SettlementActionPatronizeMinorFactionTag;
			case SettlementActionType.Assimilate:
				return TutorialTags.SettlementActionAssimilateMinorFactionTag;
			default:
				Diagnostics.LogError("SettlementActionType: '" + settlementActionType.ToString() + "' is not handled and it should be");
				return StaticString.Empty;
			}
		}

		/// <summary>
		/// Maps affinity actions to tutorial tags. Unhandled actions are logged and return the
		/// empty string.
		/// </summary>
		public static StaticString GetAffinityActionStaticString(AffinityActionType affinityActionType)
		{
			switch (affinityActionType)
			{
			case AffinityActionType.ScientistToggleMode:
				return TutorialTags.AffinityActionScienceModeTag;
			case AffinityActionType.AffinityMerchantMoney:
				return TutorialTags.AffinityActionMoneyModeTag;
			case AffinityActionType.AffinityBuilderIndustry:
				return TutorialTags.AffinityActionIndustryModeTag;
			case AffinityActionType.AffinityMilitaristReservist:
				return TutorialTags.AffinityActionRaiseReservistArmyTag;
			case AffinityActionType.AffinityCulturalSuperior:
				return TutorialTags.AffinityActionBoostCulturalEconomicGainTag;
			case AffinityActionType.AffinityCulturalInfluenceBomb:
				return TutorialTags.AffinityActionInfluenceBombTag;
			case AffinityActionType.AffinityFarmerSteal:
				return TutorialTags.AffinityActionStealPopulationTag;
			case AffinityActionType.AffinityFarmerBabyBoom:
				return TutorialTags.AffinityActionBabyBoomTag;
			case AffinityActionType.StealTerritory:
				return TutorialTags.AffinityActionArmyStealTerritoryTag;
			default:
				Diagnostics.LogError("AffinityActionType: '" + affinityActionType.ToString() + "' is not handled and it should be");
				return StaticString.Empty;
			}
		}

		/// <summary>
		/// Maps diplomatic actions to tags; all treaty proposals share one tag and all treaty
		/// breaks share another. Unhandled actions return the empty string without logging.
		/// </summary>
		public static StaticString GetDiplomaticActionStaticString(DiplomaticAction action)
		{
			switch (action)
			{
			case DiplomaticAction.AcceptDemands:
				return TutorialTags.DiplomaticActionAcceptDemandsTag;
			case DiplomaticAction.RefuseDemands:
				return TutorialTags.DiplomaticActionRefuseDemandsTag;
			case DiplomaticAction.WithdrawDemands:
				return TutorialTags.DiplomaticActionWithdrawDemandsTag;
			case DiplomaticAction.SignTreaty:
				return TutorialTags.DiplomaticActionSignTreatyTag;
			case DiplomaticAction.CounterTreaty:
				return TutorialTags.DiplomaticActionCounterTreatyTag;
			case DiplomaticAction.IgnoreTreaty:
				return TutorialTags.DiplomaticActionIgnoreTreatyTag;
			case DiplomaticAction.SignAgreement:
				return TutorialTags.DiplomaticActionSignAgreementTag;
			case DiplomaticAction.CounterAgreement:
				return TutorialTags.DiplomaticActionCounterAgreementTag;
			case DiplomaticAction.IgnoreAgreement:
				return TutorialTags.DiplomaticActionIgnoreAgreementTag;
			case DiplomaticAction.NonAggressionPactOpenPeaceResolution:
				return TutorialTags.DiplomaticActionProposeEndCrisisTag;
			case DiplomaticAction.ProtectorateOpenPeaceTreaty:
				return TutorialTags.DiplomaticActionStartToFillSurrenderPropositionTag;
			case DiplomaticAction.DefensivePactProposeTreaty:
			case DiplomaticAction.OpenBorderProposeTreaty:
			case DiplomaticAction.NonAggressionPactProposeTreaty:
			case DiplomaticAction.ProtectorateProposeTribute:
				return TutorialTags.DiplomaticActionProposeTreatyTag;
			case DiplomaticAction.BreakDefensivePact:
			case DiplomaticAction.BreakOpenBorders:
			case DiplomaticAction.BreakNonAggressionPact:
			case DiplomaticAction.BreakProtectectorate:
				return TutorialTags.DiplomaticActionBreakTreatyTag;
			default:
				return StaticString.Empty;
			}
		}

		/// <summary>
		/// Only renouncing a grievance and creating a demand have tags; other grievance actions
		/// return the empty string.
		/// </summary>
		public static StaticString GetDiplomaticGrievanceActionStaticString(DiplomaticGrievanceAction action)
		{
			switch (action)
			{
			case DiplomaticGrievanceAction.RenounceGrievance:
				return TutorialTags.DiplomaticGrievanceActionRenounceGrievanceTag;
			case DiplomaticGrievanceAction.CreateDemand:
				return TutorialTags.DiplomaticGrievanceActionCreateDemandTag;
			default:
				return StaticString.Empty;
			}
		}

		/// <summary>
		/// Maps settlement statuses to tags; any other status returns the empty string.
		/// </summary>
		public static StaticString GetSettlementStatusStaticString(SettlementStatuses status)
		{
			switch (status)
			{
			case SettlementStatuses.BeingSettled:
				return TutorialTags.BeingSettledTag;
			case SettlementStatuses.Camping:
				return TutorialTags.CampTag;
			case SettlementStatuses.Evolving:
				return TutorialTags.EvolvingTag;
			case SettlementStatuses.City:
				return TutorialTags.CityTag;
			case SettlementStatuses.Relocating:
				return TutorialTags.RelocatingTag;
			default:
				return StaticString.Empty;
			}
		}

		/// <summary>
		/// None returns false with no subdomain. Each screen mode maps to its diplomacy subdomain,
		/// and an unknown mode throws.
		/// </summary>
		public static bool TryGetDiplomacySubDomain(DiplomaticScreenMode mode, out TutorialSubDomain newSubDomain)
		{
			newSubDomain = TutorialSubDomain.None;
			switch (mode)
			{
			case DiplomaticScreenMode.None:
				return false;
			case DiplomaticScreenMode.Relations:
				newSubDomain = TutorialSubDomain.DiplomacyScreenRelation;
				break;
			case DiplomaticScreenMode.Trade:
				newSubDomain = TutorialSubDomain.DiplomacyScreenTrade;
				break;
			case DiplomaticScreenMode.Treaties:
				newSubDomain = TutorialSubDomain.DiplomacyScreenTreaties;
				break;
			case DiplomaticScreenMode.Crisis:
				newSubDomain = TutorialSubDomain.DiplomacyScreenCrisis;
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}
			return true;
		}

		/// <summary>
		/// Maps each battle army screen mode to its subdomain; an unknown mode throws.
		/// </summary>
		public static TutorialSubDomain GetBattleArmyScreenSubDomain(BattleArmyScreenMode mode)
		{
			return mode switch
			{
				BattleArmyScreenMode.InBattle => TutorialSubDomain.ArmyScreenInBattle, 
				BattleArmyScreenMode.ExternalSupport => TutorialSubDomain.ArmyScreenSupport, 
				BattleArmyScreenMode.Reinforcement => TutorialSubDomain.ArmyScreenReinforcement, 
				_ => throw new ArgumentOutOfRangeException(), 
			};
		}

		/// <summary>
		/// A unit can be upgraded when it names an upgrade definition.
		/// </summary>
		public static bool IsUpgradeAvailable(ref UnitInfo unitInfo)
		{
			return !StaticString.IsNullOrEmpty(unitInfo.UpgradeDefinition);
		}

		/// <summary>
		/// Reports Free, with a logged error, when the game or diplomatic snapshot is disabled, and
		/// Free when the tile's territory is unclaimed. A territory owned by the local empire is
		/// Owned, and any non-major owner is Enemy. For other major empires, the local empire's
		/// relation state decides: OpenBorders gives Ally, War gives Neutral, and any other state
		/// gives Enemy.
		/// </summary>
		public static TerritoryOwnershipStatus GetArmyCurrentTerritoryOwner(int armyTileIndex)
		{
			if (!Snapshots.GameSnapshot.Enabled || !Snapshots.DiplomaticSnapshot.Enabled)
			{
				Diagnostics.LogError("GetArmyCurrentTerritoryOwner : Required snapshot not enabled (GameSnapshot, DiplomaticSnapshot).");
				return TerritoryOwnershipStatus.Free;
			}
			Cyrotor.Mercury.Interop.GameSnapshot.Data presentationData = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
			// The tile's territory is read from the local empire's tile info, and that index
			// selects the territory record.
			int territoryIndex = presentationData.LocalEmpireInfo.TileInfo[armyTileIndex].TerritoryIndex;
			ref TerritoryInfo territoryInfo = ref presentationData.TerritoryInfo.Data[territoryIndex];
			if (!territoryInfo.Claimed)
			{
				return TerritoryOwnershipStatus.Free;
			}
			if (territoryInfo.EmpireIndex == presentationData.LocalEmpireInfo.EmpireIndex)
			{
				return TerritoryOwnershipStatus.Owned;
			}
			if (territoryInfo.EmpireIndex >= Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires)
			{
				return TerritoryOwnershipStatus.Enemy;
			}
			// Relation summaries are indexed by empire index, so only major owners reach this
			// lookup.
			DiplomaticStateType currentState = Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[(int)territoryInfo.EmpireIndex].CurrentState;
			switch (currentState)
			{
			case DiplomaticStateType.OpenBorders:
				return TerritoryOwnershipStatus.Ally;
			case DiplomaticStateType.War:
				return TerritoryOwnershipStatus.Neutral;
			default:
				return TerritoryOwnershipStatus.Enemy;
			}
		}

		/// <summary>
		/// True only for a local army on a tile whose zone-of-control entry has a non-zero
		/// IsInfluencedByDirection value.
		/// </summary>
		public static bool IsLocalArmyInZoC(ref ArmyInfo armyInfo)
		{
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			if (armyInfo.EmpireIndex != empireIndex)
			{
				return false;
			}
			if (Snapshots.ZoneOfControlSnapshot.PresentationData.WorldMap[armyInfo.TileIndex].IsInfluencedByDirection == 0)
			{
				return false;
			}
			return true;
		}
	}
}

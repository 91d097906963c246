/*
 * Tells the UI which game features the current scenario turns on. It loads the scenario definition
 * named in the scenario snapshot from the GameScenarioDefinition database and reads one flag from
 * that definition's settings. Every feature check falls back to true when no definition is found,
 * so with no database loaded everything reads as enabled. Some flags also depend on a parent flag.
 * The turn limit comes from the end-game snapshot, and CanTransitionToEra walks the scenario's end
 * conditions to look for era limits.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{
	public static class ScenarioUtils
	{
		/// <summary>
		/// Each getter calls GetScenarioDefinition again on every read and caches nothing, so the
		/// result follows whatever the database and snapshot hold at that moment.
		/// </summary>
		public static bool AreAffinitiesEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition is null)
				{
					return true;
				}
				return scenarioDefinition.FactionSettings.EnableAffinities;
			}
		}

		public static bool AreTechnologiesEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition is null)
				{
					return true;
				}
				return scenarioDefinition.TechnologySettings.EnableTechnology;
			}
		}

		public static bool IsCulturePropagationEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition is null)
				{
					return true;
				}
				return scenarioDefinition.CultureSettings.EnableCulturePropagation;
			}
		}

		public static bool AreIdeologiesEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition is null)
				{
					return true;
				}
				return scenarioDefinition.IdeologySettings.EnableIdeologicalAxes;
			}
		}

		/// <summary>
		/// Civics are reported enabled only when ideological axes are also on. For example,
		/// EnableCivics true with EnableIdeologicalAxes false yields false.
		/// </summary>
		public static bool AreCivicsEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition == null)
				{
					return true;
				}
				return scenarioDefinition.IdeologySettings.EnableIdeologicalAxes && scenarioDefinition.CivicsSettings.EnableCivics;
			}
		}

		public static bool AreArtificialWondersEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition is null)
				{
					return true;
				}
				return scenarioDefinition.ConstructibleSettings.EnableArtificialWonders;
			}
		}

		public static bool IsReligionPropagationEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition is null)
				{
					return true;
				}
				return scenarioDefinition.ReligionSettings.EnableReligionPropagation;
			}
		}

		public static bool IsReligionCreationEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition is null)
				{
					return true;
				}
				return scenarioDefinition.ReligionSettings.EnableReligionCreation;
			}
		}

		public static bool IsReligionReformationEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition is null)
				{
					return true;
				}
				return scenarioDefinition.ReligionSettings.EnableReformation;
			}
		}

		public static bool AreCompetitiveDeedsEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition is null)
				{
					return true;
				}
				return scenarioDefinition.WorldDeedSettings.EnableWorldDeeds;
			}
		}

		public static bool AreEraStarsEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition is null)
				{
					return true;
				}
				return scenarioDefinition.EraStarSettings.EnableEraStars;
			}
		}

		/// <summary>
		/// Catch-up is reported only when era stars themselves are enabled, so turning off
		/// EnableEraStars also hides catch-up.
		/// </summary>
		public static bool IsEraStarCatchupEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition == null)
				{
					return true;
				}
				return scenarioDefinition.EraStarSettings.EnableEraStars && scenarioDefinition.EraStarSettings.EnableEraStarCatchup;
			}
		}

		/// <summary>
		/// This combines two settings objects: the era-star flag from EraStarSettings and the
		/// transition flag from EraSettings. Both must be true.
		/// </summary>
		public static bool IsEraTransitionEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition == null)
				{
					return true;
				}
				return scenarioDefinition.EraStarSettings.EnableEraStars && scenarioDefinition.EraSettings.EnableEraTransition;
			}
		}

		public static bool IsDiplomacyEnabled
		{
			get
			{
				GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
				if (scenarioDefinition is null)
				{
					return true;
				}
				return scenarioDefinition.DiplomacySettings.EnableDiplomacyActions;
			}
		}

		/// <summary>
		/// A constant that never consults the scenario definition.
		/// </summary>
		public static bool IsFameEnabled => true;

		/// <summary>
		/// Defers to the scenario's ActionSettings.IsActionValid. When no definition is found,
		/// every action type reads as enabled.
		/// </summary>
		public static bool IsActionEnabled(ActionType actionType)
		{
			GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
			if (scenarioDefinition is null)
			{
				return true;
			}
			return scenarioDefinition.ActionSettings.IsActionValid(actionType);
		}

		/// <summary>
		/// An army action with no matching ActionType mapping is treated as enabled. Any mapped
		/// action goes through the same scenario check as IsActionEnabled.
		/// </summary>
		public static bool IsArmyActionEnabled(ArmyActionType armyActionType)
		{
			if (!Utils.GameUtils.TryGetActionTypeFromArmyActionType(armyActionType, out var actionType))
			{
				return true;
			}
			return ScenarioUtils.IsActionEnabled(actionType);
		}

		/// <summary>
		/// Returns null when the database is not available; the false argument is passed through to
		/// GetDatabase unchanged. The lookup key is the scenario definition name stored in the
		/// scenario snapshot's presentation data.
		/// </summary>
		public static GameScenarioDefinition GetScenarioDefinition()
		{
			IDatabase<GameScenarioDefinition> database = Cyrotor.Framework.Databases.GetDatabase<GameScenarioDefinition>(false);
			if (database == null)
			{
				return null;
			}
			return database.GetValue(Snapshots.ScenarioSnapshot.PresentationData.ScenarioDefinitionName);
		}

		/// <summary>
		/// The out value is always set from the end-game snapshot, even when false is returned. A
		/// negative value means no limit. For example, -1 returns false, while 0 or 150 returns
		/// true.
		/// </summary>
		public static bool TryGetScenarioTurnLimit(out int turnLimit)
		{
			turnLimit = Snapshots.EndGameSnapshot.PresentationData.TurnLimit;
			return turnLimit >= 0;
		}

		/// <summary>
		/// Returns false as soon as one era-limit end condition triggered on era transition names
		/// an ending era whose EraIndex is at or below eraNumber. For example, an ending era with
		/// index 5 blocks eraNumber 5 and 6 but allows 4. When no definition is found, the method
		/// returns true.
		/// </summary>
		public static bool CanTransitionToEra(int eraNumber)
		{
			GameScenarioDefinition scenarioDefinition = ScenarioUtils.GetScenarioDefinition();
			if (scenarioDefinition == null)
			{
				return true;
			}
			int endConditionCount = scenarioDefinition.EndConditions.Length;
			for (int i = 0; i < endConditionCount; i++)
			{
				// The loop skips end conditions that are not era limits, as well as era limits
				// with any other trigger.
				if (!(scenarioDefinition.EndConditions[i] is EndGameCondition_EraLimit endGameCondition_EraLimit) || endGameCondition_EraLimit.Trigger != EndGameCondition_EraLimit.TriggerTypes.EraTransition)
				{
					continue;
				}
				// If the era reference does not resolve to an EraDefinition, that condition blocks
				// nothing.
				EraDefinition datatableElement = endGameCondition_EraLimit.EndingEraReference.GetDatatableElement<EraDefinition>();
				if (datatableElement != null && eraNumber >= datatableElement.EraIndex)
				{
					return false;
				}
			}
			return true;
		}
	}
}

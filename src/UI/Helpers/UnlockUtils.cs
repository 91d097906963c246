/*
 * Produces localized unlock text, and decisions on whether to show a locked marker, for actions
 * and resources. TryLocalize picks one of four TryLocalizeUnlockInfo overloads by the unlocking
 * element's type: technology, faction affinity, civic or faction trait. Each overload returns
 * false with an empty result on null input, and otherwise succeeds only if the localized text is
 * non-empty. The nested Actions and Resources classes take an unlock info struct by ref.
 * ShouldShowLocked decides from type, scenario settings, era and civic status. Localize returns an
 * empty string, the localized text, or logged error text.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{
	public static class UnlockUtils
	{
		#region Static Fields
		/// <summary>
		/// Localization keys for the unlock texts. The two technology keys are chosen by whether
		/// the empire has reached the technology's era.
		/// </summary>
		static string unlockInfoTechnologyFormat = "%UnlockInfo_TechnologyFormat";
		static string unlockInfoTechnologyWrongEraFormat = "%UnlockInfo_TechnologyWrongEraFormat";
		static string unlockInfoFactionAffinityFormat = "%UnlockInfo_FactionAffinityFormat";
		static string unlockInfoCivicDefinitionFormat = "%UnlockInfo_CivicDefinitionFormat";
		static string unlockInfoUnknownCivicDefinitionDescription = "%UnlockInfo_UnknownCivicDefinitionDescription";
		static string unlockFactionTraitDescription = "%UnlockInfo_FactionTraitDescription";
		#endregion

		#region Console Methods
		public static bool TryLocalize(Type unlockedByDatatableElementType, StaticString unlockedByDatatableElementName, StaticString unlockedBySubElementName, out string result)
		{
            _ = Utils.GameUtils.GetCurrentEmpireInfo();
			// IsAssignableFrom is true when the given type is the candidate or one of its base
			// types. Branches are tried in this order, so a shared base type matches the
			// technology branch first.
			if (unlockedByDatatableElementType.IsAssignableFrom(typeof(TechnologyDefinition)))
			{
				return TryLocalizeUnlockInfo(Utils.GameUtils.GetDefinition<TechnologyDefinition>(unlockedByDatatableElementName), out result);
			}
			else if (unlockedByDatatableElementType.IsAssignableFrom(typeof(FactionAffinityDefinition)))
			{
				return TryLocalizeUnlockInfo(Utils.GameUtils.GetDefinition<FactionAffinityDefinition>(unlockedByDatatableElementName), out result);
			}
			else if (unlockedByDatatableElementType.IsAssignableFrom(typeof(CivicDefinition)))
			{
				// Civics also pass the sub-element name, which is used as the chosen civic option.
				return TryLocalizeUnlockInfo(Utils.GameUtils.GetDefinition<CivicDefinition>(unlockedByDatatableElementName), unlockedBySubElementName, out result);
			}
			else if (unlockedByDatatableElementType.IsAssignableFrom(typeof(FactionTrait)))
			{
				return TryLocalizeUnlockInfo(Utils.GameUtils.GetDefinition<FactionTrait>(unlockedByDatatableElementName), out result);
			}
			else
			{
				// Types outside these four are logged and reported as failure with an empty
				// result.
				Diagnostics.LogError("UnlockInfo of Type: '" + unlockedByDatatableElementType.Name + "' cannot be localized! Consider completing UnlockUtils TryLocalize method to support more types");
				result = string.Empty;
				return false;
			}
		}

		public static bool TryLocalizeUnlockInfo(TechnologyDefinition technologyDefinition, out string result)
		{
			if (technologyDefinition == null)
			{
				result = string.Empty;
				return false;
			}

			ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

			string technologyTitle = Utils.DataUtils.GetLocalizedTitle(technologyDefinition.Name);
			// If the era has no EraUIMapper, visible error text naming the era takes the place of
			// the era name.
			string eraName = Utils.DataUtils.GetUIMapper<EraUIMapper>(technologyDefinition.EraDefinition.Name)?.EraFullName ?? Utils.TextUtils.ErrorText($"Missing UIMapper for EraDefinition: '{technologyDefinition.EraDefinition.Name}'");

			// At or below the empire's era index, the normal format is used; above it, the
			// wrong-era format. For example, a technology of era 3 with the empire in era 2 gets
			// the wrong-era text.
			if (technologyDefinition.EraDefinition.EraIndex <= empireInfo.EraIndex)
			{
				result = Utils.TextUtils.Localize(unlockInfoTechnologyFormat, technologyTitle, eraName, true, false);
			}
			else
			{
				result = Utils.TextUtils.Localize(unlockInfoTechnologyWrongEraFormat, technologyTitle, eraName, true, false);
			}

			return !string.IsNullOrEmpty(result);
		}

		public static bool TryLocalizeUnlockInfo(FactionAffinityDefinition factionAffinityDefinition, out string result)
		{
			if (factionAffinityDefinition == null)
			{
				result = string.Empty;
				return false;
			}

			string affinityTitle = Utils.DataUtils.GetLocalizedTitle(factionAffinityDefinition.Name);

			result = Utils.TextUtils.Localize(unlockInfoFactionAffinityFormat, affinityTitle, true);
			return !string.IsNullOrEmpty(result);
		}

		public static bool TryLocalizeUnlockInfo(CivicDefinition civicDefinition, StaticString civicChoiceName, out string result)
		{
			// Both the civic and the chosen option name are required.
			if (civicDefinition == null || StaticString.IsNullOrEmpty(civicChoiceName))
			{
				result = string.Empty;
				return false;
			}

            _ = Utils.GameUtils.GetCurrentEmpireInfo();
			CivicStatuses civicStatus = default(CivicStatuses);

			// A civic with no status is logged as a warning and counts as failure.
			if (!Utils.GameUtils.Society.TryGetCivicStatus(civicDefinition.Name, out civicStatus))
			{
				Diagnostics.LogWarning($"Couldn't find any CivicStatus for the Civics: '{civicDefinition.Name}'");
				result = string.Empty;
				return false;
			}

			// A non-default status yields text with the option title first and the civic title
			// second. The default status gets a generic text with no names.
			if (civicStatus != default(CivicStatuses))
			{
				string definitionTitle = Utils.DataUtils.GetLocalizedTitle(civicDefinition.Name);
				string definitionChoiceTitle = Utils.DataUtils.GetLocalizedTitle(civicChoiceName);

				result = Utils.TextUtils.Localize(unlockInfoCivicDefinitionFormat, definitionChoiceTitle, definitionTitle, true, true);
			}
			else
			{
				result = Utils.TextUtils.Localize(unlockInfoUnknownCivicDefinitionDescription, false);
			}

            return !string.IsNullOrEmpty(result);
		}

		public static bool TryLocalizeUnlockInfo(FactionTrait factionTrait, out string result)
		{
			if (factionTrait == null)
			{
				result = string.Empty;
				return false;
			}

			// The trait's contents are not used, so every non-null trait gets the same
			// description.
			result = Utils.TextUtils.Localize(unlockFactionTraitDescription, false);

			return !string.IsNullOrEmpty(result);
		}
		#endregion

		#region Foreign Methods
		public static class Actions
		{
			/// <summary>
			/// True means the locked marker should be shown. Each early exit returns false, so
			/// nothing is shown when no unlock is needed or no unlocking element is named.
			/// </summary>
			public static bool ShouldShowLockedAction(ref ActionUnlockInfo actionUnlockInfo)
			{
				// Action Unlocked, never display locked logo
				if (!actionUnlockInfo.NeedToBeUnlocked)
				{
					return false;
				}
				
				// No need to be locked but might be, just no unlockedBy
				if (StaticString.IsNullOrEmpty(actionUnlockInfo.UnlockedByDatatableElementName))
				{
					return false;
				}
				
				// Technology
				if (actionUnlockInfo.UnlockedByDatatableElementType.IsAssignableFrom(typeof(TechnologyDefinition)))
				{
					// If Technologies are disabled... return false
					if (!ScenarioUtils.AreTechnologiesEnabled)
					{
						return false;
					}

					// Technology might be locked
					ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
					TechnologyDefinition technologyDefinition = Utils.GameUtils.GetDefinition<TechnologyDefinition>(actionUnlockInfo.UnlockedByDatatableElementName);

					if (technologyDefinition == null)
					{
						Diagnostics.LogError($"Couldn't find any Technology: '{actionUnlockInfo.UnlockedByDatatableElementName}'");
						return false;
					}

					// Shown once the technology's era is at or below the empire's. For example, an
					// era 2 technology with the empire in era 3 gives true, and an era 4
					// technology gives false.
					return technologyDefinition.EraDefinition.EraIndex <= empireInfo.EraIndex;
				}

				// Affinities dont lock actions
				else if (actionUnlockInfo.UnlockedByDatatableElementType.IsAssignableFrom(typeof(FactionAffinityDefinition)))
				{
					return false;
				}
				// Civics
				else if (actionUnlockInfo.UnlockedByDatatableElementType.IsAssignableFrom(typeof(CivicDefinition)))
				{
					// If Civics are disabled... return false
					if (!ScenarioUtils.AreCivicsEnabled)
					{
						return false;
					}

					ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
					CivicStatuses civicStatus = default(CivicStatuses);

					// A missing civic status is logged as an error and hides the marker.
					if (!Utils.GameUtils.Society.TryGetCivicStatus(actionUnlockInfo.UnlockedByDatatableElementName, out civicStatus))
					{
						Diagnostics.LogError($"Couldn't find any CivicStatus for the Civics: '{actionUnlockInfo.UnlockedByDatatableElementName}'");
						return false;
					}

					// Only a non-default status shows the marker.
					if (civicStatus == default(CivicStatuses))
					{
						return false;
					}

					return true;
				}
				// Faction Traits dont lock actions
				else if (actionUnlockInfo.UnlockedByDatatableElementType.IsAssignableFrom(typeof(FactionTrait)))
				{
					return false;
				}
				else
				{
					// Shouldnt happen but just ignore if there is an unhanlded UnlockInfo
					return false;
				}
			}

			/// <summary>
			/// Returns an empty string under the same conditions as the first two exits of
			/// ShouldShowLockedAction. When TryLocalize fails, the message is logged and returned
			/// through ErrorText, so the caller still gets non-empty text.
			/// </summary>
			public static string Localize(ref ActionUnlockInfo actionUnlockInfo)
			{
				string result = string.Empty;

				if (!actionUnlockInfo.NeedToBeUnlocked || StaticString.IsNullOrEmpty(actionUnlockInfo.UnlockedByDatatableElementName))
				{
					return string.Empty;
				}

				if (!UnlockUtils.TryLocalize(actionUnlockInfo.UnlockedByDatatableElementType, actionUnlockInfo.UnlockedByDatatableElementName, actionUnlockInfo.UnlockedBySubElementName, out result))
				{
					string errorMessage = $"Couldn't make a valid translation for the ActionUnlockInfo of Action Type: '{actionUnlockInfo.ActionType.ToString()}' DatatableElement: '{actionUnlockInfo.UnlockedByDatatableElementName}' Type: '{actionUnlockInfo.UnlockedByDatatableElementType.Name}'";
					Diagnostics.LogError(errorMessage);
					return Utils.TextUtils.ErrorText(errorMessage);
				}

				return result;
			}
		}

		public static class Resources
		{
			/// <summary>
			/// Differs from the action version in three ways. Technologies are not gated by the
			/// scenario's technology setting. Any found civic status shows the marker whatever its
			/// value. Affinities, traits and any other type also show it.
			/// </summary>
			public static bool ShouldShowLockedResource(ref ResourceUnlockInfo resourceUnlockInfo)
			{
				// Resource Unlocked, never display locked logo
				if (!resourceUnlockInfo.NeedToBeUnlocked)
				{
					return false;
				}

				// No need to be locked but might be, just no unlockedBy
				if (StaticString.IsNullOrEmpty(resourceUnlockInfo.UnlockedByDatatableElementName))
				{
					return false;
				}

				// Technology
				if (resourceUnlockInfo.UnlockedByDatatableElementType.IsAssignableFrom(typeof(TechnologyDefinition)))
				{
					// Technology might be locked
					ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
					TechnologyDefinition technologyDefinition = Utils.GameUtils.GetDefinition<TechnologyDefinition>(resourceUnlockInfo.UnlockedByDatatableElementName);

					if (technologyDefinition == null)
					{
						Diagnostics.LogError($"Couldn't find any Technology: '{resourceUnlockInfo.UnlockedByDatatableElementName}'");
						return false;
					}

					// Same era test as for actions: shown when the technology's era index is at or
					// below the empire's.
					return technologyDefinition.EraDefinition.EraIndex <= empireInfo.EraIndex;
				}
				// Civics
				else if (resourceUnlockInfo.UnlockedByDatatableElementType.IsAssignableFrom(typeof(CivicDefinition)))
				{
					// If Civics are disabled... return false
					if (!ScenarioUtils.AreCivicsEnabled)
					{
						return false;
					}

					ref EmpireInfo empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
					CivicStatuses civicStatus = default(CivicStatuses);

					if (!Utils.GameUtils.Society.TryGetCivicStatus(resourceUnlockInfo.UnlockedByDatatableElementName, out civicStatus))
					{
						Diagnostics.LogError($"Couldn't find any CivicStatus for the Civics: '{resourceUnlockInfo.UnlockedByDatatableElementName}'");
						return false;
					}
					// Unlike actions, the status value itself is not checked here.
					return true;
				}
				else
				{
					// Faction affinities, faction traits and unknown types all reach this branch.
					return true;
				}
			}

			/// <summary>
			/// Same flow as Actions.Localize: empty when there is nothing to unlock, error text
			/// after logging when localization fails.
			/// </summary>
			public static string Localize(ref ResourceUnlockInfo resourceUnlockInfo)
			{
				string result = string.Empty;

				if (!resourceUnlockInfo.NeedToBeUnlocked || StaticString.IsNullOrEmpty(resourceUnlockInfo.UnlockedByDatatableElementName))
				{
					return string.Empty;
				}

				if (!UnlockUtils.TryLocalize(resourceUnlockInfo.UnlockedByDatatableElementType, resourceUnlockInfo.UnlockedByDatatableElementName, resourceUnlockInfo.UnlockedBySubElementName, out result))
				{
					string errorMessage = $"Couldn't make a valid translation for the ResourceUnlockInfo of Resource Type: '{resourceUnlockInfo.ResourceType.ToString()}' DatatableElement: '{resourceUnlockInfo.UnlockedByDatatableElementName}' Type: '{resourceUnlockInfo.UnlockedByDatatableElementType.Name}'";
					Diagnostics.LogError(errorMessage);
					return Utils.TextUtils.ErrorText(errorMessage);
				}

				return result;
			}
		}
		#endregion
	}
}

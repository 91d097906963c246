/*
 * Maps persona data onto the AI archetype bit layout and copies a preset definition into a
 * PersonaSummary. FillPersonaSummary resolves the display name, then fills archetype values, bias
 * keys and strength keys by following the preset's table references, and finally asks
 * AvatarManager for the avatar part. The summary's arrays are reused when large enough, so one
 * summary can be refilled for many presets.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Persona
{
	public static class PersonaHelper
	{
		/// <summary>
		/// Each category owns two adjacent bits: the positive value sets bit 2×index and the
		/// negative value bit 2×index+1, and any other value gives None. Category 3 positive yields
		/// 1&lt;&lt;6 = 64, negative 1&lt;&lt;7 = 128.
		/// </summary>
		public static Archetype GetAIArchetype(this PersonaArchetypeCategories category, PersonaArchetypeValue value)
		{
			int categoryIndex = (int)category;
			if (value == PersonaArchetypeValue.Positive)
			{
				return (Archetype)(1 << categoryIndex * 2);
			}
			if (value == PersonaArchetypeValue.Negative)
			{
				return (Archetype)(1 << categoryIndex * 2 + 1);
			}
			return Archetype.None;
		}

		public static void FillPersonaSummary(PersonaPresetDefinition personaPresetDefinition, ref PersonaSummary personaSummary)
		{
			if (Databases.GetDatabase<UIMapper>().TryGetValue(personaPresetDefinition.Name, out var uiMapper))
			{
				string title = uiMapper.Title;
				// Only titles recognised as localization keys go through the localization service,
				// and other titles are shown as written; without a UI mapper entry the raw preset
				// name is used.
				if (TextUtils.IsLocalizationKey(title))
				{
					title = Services.GetService<ILocalizationService>().Localize(title);
				}
				personaSummary.PersonaContent.Name = title;
			}
			else
			{
				personaSummary.PersonaContent.Name = personaPresetDefinition.Name.ToString();
			}
			if (personaSummary.PersonaContent.ArchetypeValues == null || personaSummary.PersonaContent.ArchetypeValues.Length != personaPresetDefinition.ArchetypeValuePerCategories.Length)
			{
				// Archetype values are resized to exactly the preset's length, while biases and
				// strengths below only grow, so those arrays may be longer than their counts and
				// readers must stop at BiasCount or StrengthCount.
				Array.Resize(ref personaSummary.PersonaContent.ArchetypeValues, personaPresetDefinition.ArchetypeValuePerCategories.Length);
			}
			for (int i = 0; i < personaPresetDefinition.ArchetypeValuePerCategories.Length; i++)
			{
				personaSummary.PersonaContent.ArchetypeValues[i] = (byte)personaPresetDefinition.ArchetypeValuePerCategories[i].Value;
			}
			personaSummary.PersonaContent.BiasCount = (byte)personaPresetDefinition.PersonaBiases.Length;
			if (personaSummary.PersonaContent.Biases == null || personaSummary.PersonaContent.Biases.Length < personaSummary.PersonaContent.BiasCount)
			{
				Array.Resize(ref personaSummary.PersonaContent.Biases, personaSummary.PersonaContent.BiasCount);
			}
			for (int j = 0; j < personaPresetDefinition.PersonaBiases.Length; j++)
			{
				personaSummary.PersonaContent.Biases[j] = personaPresetDefinition.PersonaBiases[j].GetDatatableElement<PersonaBiasDefinition>().Key;
			}
			personaSummary.PersonaContent.StrengthCount = (byte)personaPresetDefinition.PersonaStrengths.Length;
			if (personaSummary.PersonaContent.Strengths == null || personaSummary.PersonaContent.Strengths.Length < personaSummary.PersonaContent.StrengthCount)
			{
				Array.Resize(ref personaSummary.PersonaContent.Strengths, personaSummary.PersonaContent.StrengthCount);
			}
			for (int k = 0; k < personaPresetDefinition.PersonaStrengths.Length; k++)
			{
				personaSummary.PersonaContent.Strengths[k] = personaPresetDefinition.PersonaStrengths[k].GetDatatableElement<PersonaStrengthDefinition>().Key;
			}
			AvatarPreset avatarPreset = personaPresetDefinition.AvatarPreset.GetDatatableElement<AvatarPreset>();
			if (avatarPreset == null)
			{
				Diagnostics.LogError($"Invalid avatar preset for {personaPresetDefinition.Name}. AvatarPreset={personaPresetDefinition.AvatarPreset.ElementName}");
				// A missing avatar preset leaves AvatarSummary as it was, though the name and
				// persona content above are already overwritten.
				return;
			}
			AvatarManager.GetAvatarSummary(avatarPreset, ref personaSummary.AvatarSummary);
		}
	}
}

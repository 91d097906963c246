/*
 * Fills a wiki entry for a deed or an era star definition. It runs the base contract setup first,
 * then branches on the element's runtime type. Obsolete definitions are marked invalid and get no
 * type-specific characteristics. For competitive deeds it records the fame gain and DLC
 * prerequisite, and takes the name and description from the deed's UI mapper. It also gathers a
 * per-type localized subject (natural wonder, national project, technology, repeatable or
 * settlement improvement) into a shared static list that feeds the translated name and
 * description. For era stars it records the RPN keys per level, the fame reward, the orientation,
 * the era prerequisite and the linked deed.
 */
namespace Cyrotor.Mercury.Wiki
{
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.EffectMapper;
	using Cyrotor.Mercury.UI;
	using Cyrotor.Mercury.Wiki.Helpers;
	using Cyrotor.Framework;
	using Cyrotor.UI;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	/// <summary>Wiki wrapper class for <see cref="CompetitiveDeedDefinition"/> and <see cref="EraStarDefinition"/> data.</summary>
	public class DeedWrapper<T> : ContractWrapper<T>
		where T : IDatatableElement
	{
		// --- Members ---
		private static string[] mediaKeys = new string[] { "Picto", "NoLevel", "Bronze", "Silver", "Gold", "Level0", "Level1", "Level2", "Level3" };
		/// <summary>
		/// Scratch list reused across calls instead of being allocated each time; it is static per
		/// closed generic type, so it must be cleared before each fill.
		/// </summary>
		private static List<string> workingStringList = new List<string>();
		/// <summary>
		/// Keys used to find the mappers whose localization supplies the subject text for
		/// per-natural-wonder and per-national-project deeds.
		/// </summary>
		private static StaticString naturalWonderMapperName = new StaticString("NaturalWonder");
		private static StaticString repeatableMapperName = new StaticString("RepeatableDefinition");
		private static StaticString nationalProjectMapperName = new StaticString("NationalProjectDefinition");

		// --- Properties ---
		/// <inheritdoc/>
		public override string[] MediaKeys => mediaKeys;


		// --- Methods ---
		/// <summary>Updates data with an element from the database.</summary>
		/// <param name="element">Element to use as data.</param>
		public override void SetContract(T element)
		{
			// Save data
			base.SetContract(element);
			// Deeds and era stars are both filed under the same parent page.
			ParentTitle = "Deeds";

			// Specific elements
			if (element is CompetitiveDeedDefinition competitiveDeedDefinition)
			{
				// Filter obsolete
				if (competitiveDeedDefinition.IsObsolete)
				{
					// Returning here leaves an obsolete entry without any deed or era star
					// characteristics.
					IsValid = false;
					return;
				}

				// Gain from the referenced FameRewardDefinition; it is kept only when
				// UseCustomGain is false. For example, with UseCustomGain true and a CustomGain of
				// 5, the stored value is "5" whatever the referenced gain is.
				string fameRewardString = competitiveDeedDefinition.FameRewardReference.DefinitionReference.GetDatatableElement<FameRewardDefinition>().Gain.ToString();
				string fameGain = competitiveDeedDefinition.FameRewardReference.UseCustomGain ? competitiveDeedDefinition.FameRewardReference.CustomGain.ToString() : fameRewardString;

				Characteristics.Add("FameGain", fameGain);
				Characteristics.Add("DLCPrerequisite", competitiveDeedDefinition.DlcPrerequisite.DownloadableContent.ToString());

				// Without a UI mapper for the deed name, Name and Description keep what the base
				// setup assigned, and no subject text is collected.
				if (UIMappersHelper.TryGetValue(competitiveDeedDefinition.Name, out UIMapper uiMapper))
				{
					if (uiMapper is CompetitiveDeedUIMapper competitiveDeedUIMapper)
					{
						// Only a non-empty specified title or description replaces the current
						// text.
						if (!string.IsNullOrEmpty(competitiveDeedUIMapper.TitleSpecified))
						{
							Name = UIMappersHelper.SaveTranslationValue(competitiveDeedUIMapper.TitleSpecified);
						}

						if (!string.IsNullOrEmpty(competitiveDeedUIMapper.DescriptionSpecified))
						{
							Description = UIMappersHelper.SaveTranslationValue(competitiveDeedUIMapper.DescriptionSpecified);
						}
					}

					// Cleared so that subject strings from the previously processed deed are not
					// passed to this one's translations.
					workingStringList.Clear();
					if (competitiveDeedDefinition is CompetitiveDeedDefinition_PerNaturalWonder)
					{
						if (UIMappersHelper.TryGetValue(naturalWonderMapperName, out BreakdownSourceMapper naturalWonderSourceMapper))
						{
							workingStringList.Add(naturalWonderSourceMapper.Localization);
						}
					}
					else if (competitiveDeedDefinition is CompetitiveDeedDefinition_PerNationalProjectFamily)
					{
						if (UIMappersHelper.TryGetValue(nationalProjectMapperName, out CostModifierTargetMapper nationalProjectSourceMapper))
						{
							workingStringList.Add(nationalProjectSourceMapper.Localization);
						}
					}
					else if (competitiveDeedDefinition is CompetitiveDeedDefinition_PerTechnology competitiveDeedDefinition_PerTechnology)
					{
						// Only the first element reference is looked up, so this branch requires
						// ElementReferences to hold at least one entry.
						if (UIMappersHelper.TryGetValue(competitiveDeedDefinition_PerTechnology.ElementReferences[0].ElementName, out UIMapper technologyUIMapper))
						{
							workingStringList.Add(technologyUIMapper.Title);
						}
					}
					else if (competitiveDeedDefinition is CompetitiveDeedDefinition_PerRepeatable competitiveDeedDefinition_PerRepeatable)
					{
						// Same first-reference rule as the technology branch; the mapper title is
						// added here, not a localization.
						if (UIMappersHelper.TryGetValue(competitiveDeedDefinition_PerRepeatable.ElementReferences[0].ElementName, out UIMapper ConstructibleUIMapper))
						{
							workingStringList.Add(ConstructibleUIMapper.Title);
						}
					}
					else if (competitiveDeedDefinition is CompetitiveDeedDefinition_PerSettlementImprovement competitiveDeedDefinition_PerSettlementImprovement)
					{
						if (UIMappersHelper.TryGetValue(competitiveDeedDefinition_PerSettlementImprovement.ElementReferences[0].ElementName, out UIMapper settlementImprovementUIMapper))
						{
							workingStringList.Add(settlementImprovementUIMapper.Title);
						}
					}

					if (workingStringList.Count >= 0)
					{
						// The current Name is the text, the collected subject strings are its
						// arguments, and the third argument joins the current text with the
						// element name.
						Name = UIMappersHelper.SaveTranslationValue(Name, workingStringList, $"{Name}_{element.Name}");
						Description = UIMappersHelper.SaveTranslationValue(Description, workingStringList, $"{Description}_{element.Name}");
					}
				}
			}
			else if (element is EraStarDefinition eraStarDefinition)
			{
				// Filter obsolete
				if (eraStarDefinition.IsObsolete)
				{
					IsValid = false;
					return;
				}

				// The custom gain wins when UseCustomGain is set; otherwise the referenced
				// FameRewardDefinition is resolved for its gain.
				string eraStarFameReward = eraStarDefinition.MaxFameReward.UseCustomGain ? eraStarDefinition.MaxFameReward.CustomGain.ToString() : eraStarDefinition.MaxFameReward.DefinitionReference.GetDatatableElement<FameRewardDefinition>().Gain.ToString();

				Characteristics.Add("BaseRpn", RpnHelper.GetRpnFromKey(eraStarDefinition.BaseRpnDefinitionReference.ElementName));
				// One RPN string per level, in level order, joined into a single value.
				Characteristics.Add("LevelRpn", ListToString(eraStarDefinition.Levels.Select(l => RpnHelper.GetRpnFromKey(l.DeltaRpnDefinitionReference.ElementName))));
				Characteristics.Add("FameGain", eraStarFameReward);
				Characteristics.Add("GameplayOrientation", eraStarDefinition.GameplayOrientation.ToString());
				Characteristics.Add("GameplayOrientation_Factor", eraStarDefinition.GameplayOrientationFactor.ToString());
				Characteristics.Add("EraPrerequisite_Value", eraStarDefinition.EraPrerequisite.EraIndex.ToString());
				Characteristics.Add("EraPrerequisite_Operator", eraStarDefinition.EraPrerequisite.Operator.ToString());
				// Stores the linked deed's title instead of its raw reference.
				Characteristics.Add("Deed", TitleHelper.GetTitle(eraStarDefinition.DeedDefinition));
			}
		}
	}
}

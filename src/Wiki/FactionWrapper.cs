/*
 * Fills a wiki entry for a faction definition after the base contract setup. It picks the parent
 * page from the faction type, then adds characteristics read from the definition, its UI mappers
 * and the constructible database. Mapper titles and descriptions are passed through
 * SaveTranslationValue. When no mapper is found, they fall back to raw enum names or empty
 * strings. The gameplay orientation mapper, when found, also adds a pictogram path and name to the
 * media lists. Finally, it lists every constructible whose faction prerequisite names this faction
 * with an operator other than Exclusion.
 */
namespace Cyrotor.Mercury.Wiki
{
	using Cyrotor.Framework;
	using Cyrotor.Mercury.Data.Simulation;
	using static Cyrotor.Mercury.UI.Utils;
	using Cyrotor.Mercury.Wiki.Helpers;
	using Cyrotor.UI;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	/// <summary>Wiki wrapper class for <see cref="FactionDefinition"/> data.</summary>
	public class FactionWrapper : ContractWrapper<FactionDefinition>
	{
		// --- Members ---
		private static string[] mediaKeys = new string[] { "Small", "Medium", "Large", "Picto", "Tooltip", "Landscape", "FactionCard" };

		// --- Properties ---
		/// <inheritdoc/>
		public override string[] MediaKeys => mediaKeys;


		// --- Methods ---
		/// <summary>Updates data with an element from the database.</summary>
		/// <param name="faction">Element to use as data.</param>
		public override void SetContract(FactionDefinition faction)
		{
			base.SetContract(faction);

			// Set MTI
			if (faction.FactionType == FactionTypes.Major)
			{
				// Only Major maps to MajorFactions; every other faction type is filed under
				// MinorFactions.
				ParentTitle = "MajorFactions";
			}
			else
			{
				ParentTitle = "MinorFactions";
			}

			// Save data
			Characteristics.Add("Type", faction.FactionType.ToString());
			// A null EraDefinition passes a null name here rather than throwing.
			Characteristics.Add("EraReference", UIMappersHelper.GetEraReferenceName(faction.EraDefinition?.name));
			Characteristics.Add("EraIndex", faction.EraIndex.ToString());

			// Get UIMappers
			UIMapper factionTypeUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(faction.FactionType);
			// The raw enum name is the fallback; it is replaced by the localized title when an
			// enum UI mapper exists.
			string factionType = faction.FactionType.ToString();
			if (factionTypeUIMapper != null)
			{
				// The return value is not used; the mapper title itself is what gets stored below.
				UIMappersHelper.SaveTranslationValue(factionTypeUIMapper.Title);
				factionType = factionTypeUIMapper.Title;
			}

			Characteristics.Add("FactionType", factionType);
			Characteristics.Add("IsExclusive", faction.IsExclusive.ToString());
			Characteristics.Add("IsHidden", faction.IsHidden.ToString());
			Characteristics.Add("IsUpgradable", faction.IsUpgradable.ToString());
			Characteristics.Add("DLCPrerequisite", faction.DLCPrerequisite.DownloadableContent.ToString());

			UIMapper gameplayOrientationUIMapper = null;
			// Empty defaults keep the GameplayOrientation title and description keys present even
			// when no mapper is found.
			string gameplayOrientation = string.Empty;
			string gameplayOrientationDescription = string.Empty;
			if (UIMappersHelper.TryGetValue(new StaticString(faction.GameplayOrientation.ToString()), out gameplayOrientationUIMapper))
			{
				gameplayOrientation = gameplayOrientationUIMapper.Title;
				gameplayOrientationDescription = gameplayOrientationUIMapper.Description;
				UIMappersHelper.SaveTranslationValue(gameplayOrientation);
				UIMappersHelper.SaveTranslationValue(gameplayOrientationDescription);
				// Add picto using already searched UIMapper
				UIMappersHelper.TryGetpathAndNameForImageKey(
					gameplayOrientationUIMapper,
					new StaticString("Picto"),
					string.Format("GameplayOrientation_{0}", faction.GameplayOrientation),
					out string path,
					out string name);
				// Paths and names are appended together, so entries at the same index belong to
				// the same media.
				MediaPaths.Add(path);
				MediasName.Add(name);
			}

			Characteristics.Add("GameplayOrientation", faction.GameplayOrientation.ToString());
			Characteristics.Add("GameplayOrientation_Title", gameplayOrientation);
			Characteristics.Add("GameplayOrientation_Description", gameplayOrientationDescription);
			// Specific elements
			List<string> traits = faction.TraitReferences.Select(TitleHelper.GetTitle<FactionTrait>).ToList();
			List<string> legacyTraits = faction.LegacyTraitReferences.Select(TitleHelper.GetTitle<FactionTrait>).ToList();
			// The single affinity reference is wrapped in a list so it is formatted like the other
			// list characteristics.
			List<string> affinities = new List<string>()
			{
				TitleHelper.GetTitle(faction.FactionAffinityReference.GetDatatableElement<FactionAffinityDefinition>()).ToString(),
			};
			// The militia, naval transport and siege weapon references are each resolved to a unit
			// title.
			string militia = TitleHelper.GetTitle<UnitDefinition>(faction.MinorFactionMilitiaReference);
			string transport = TitleHelper.GetTitle<UnitDefinition>(faction.MinorFactionNavalTransportReference);
			string siegeWeapon = TitleHelper.GetTitle<UnitDefinition>(faction.MinorFactionSiegeWeaponReferences);
			Characteristics.Add("Traits", ListToString(traits));
			Characteristics.Add("LegacyTraits", ListToString(legacyTraits));
			Characteristics.Add("FactionAffinity", ListToString(affinities));
			// Each localized name goes through SaveTranslationValue, and the returned strings are
			// joined into one value.
			Characteristics.Add("LocalizedSettlementNames", ListToString(faction.LocalizedSettlementNames.Select(f => UIMappersHelper.SaveTranslationValue(f))));
			Characteristics.Add("LocalizedArmyNames", ListToString(faction.LocalizedArmyNames.Select(f => UIMappersHelper.SaveTranslationValue(f))));
			Characteristics.Add("LocalizedSquadronNames", ListToString(faction.LocalizedSquadronNames.Select(f => UIMappersHelper.SaveTranslationValue(f))));
			Characteristics.Add("MinorFactionMilitia", militia);
			Characteristics.Add("MinorFactionNavalTransport", transport);
			Characteristics.Add("MinorFactionSiegeWeapon", siegeWeapon);
			// Visual affinities keep their raw element names rather than titles.
			Characteristics.Add("VisualAffinity", ListToString(faction.UnitVisualAffinities.Select(v => v.UnitVisualAffinityReference.ElementName)));

			// Get associated contracts
			List<string> contracts = Databases
				.GetDatabase<ConstructibleDefinition>(true)
				.Where(c => c.FactionPrerequisite.FactionNames.Contains(faction.Name) && c.FactionPrerequisite.Operator != Cyrotor.Mercury.Data.Simulation.Prerequisites.FactionPrerequisite.Operators.Exclusion)
				.Select(TitleHelper.GetTitle)
				.ToList();
			// Stores the titles of the constructibles selected above, joined into a single value.
			Characteristics.Add("Unlock", ListToString(contracts));
		}
	}
}

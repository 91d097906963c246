/*
 * Builds a point of interest's wiki entry on top of the tile entry. It adds spawn terrains from
 * the world generator settings and, for resource deposits, the resource's name, type, era and
 * unlocking technology. Two static caches, the generator settings and the technology database,
 * load on first use and are then shared by all instances. The era comes from the unlocking
 * technology when one is found with a title, and from the resource otherwise.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.Wiki.Helpers;
using Cyrotor.Mercury.WorldGenerator.Generator;
using Cyrotor.UI;
using System.Collections.Generic;
using System.Linq;
namespace Cyrotor.Mercury.Wiki
{
	public class POIWrapper : TileWrapper<PointOfInterestDefinition>
	{
		/// <summary>
		/// Taken from the first settings collection element on the first SetContract and kept for
		/// the rest of the run.
		/// </summary>
		private static WorldGeneratorSettings worldGeneratorSettings;
		private static IDatabase<TechnologyDefinition> technologyDatabase;

		/// <summary>
		/// Scans every technology, each of its effects and each unlock reference, and returns the
		/// first match in database order; the out value stays null when it returns false.
		/// </summary>
		public static bool TryGetTechnologyUnlocking(ResourceDefinition resource, out TechnologyDefinition technologyDefinition)
		{
			technologyDefinition = null;
			if (technologyDatabase == null)
			{
				technologyDatabase = Databases.GetDatabase<TechnologyDefinition>();
			}

			foreach (var tech in technologyDatabase)
			{
				int count = tech.SimulationEventEffects.Length;
				for (int i = 0; i < count; i++)
				{
					if (tech.SimulationEventEffects[i] is SimulationEventEffect_UnlockResource unlockResource)
					{
						var referenceCount = unlockResource.ResourceReferences.Length;
						for (int j = 0; j < referenceCount; j++)
						{
							// The match is by name only, comparing the reference's element name
							// with the resource's name.
							if (unlockResource.ResourceReferences[j].ElementName == resource.Name)
							{
								technologyDefinition = tech;
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		public override void SetContract(PointOfInterestDefinition poi)
		{
			base.SetContract(poi);
			// This is the default parent; resource deposits replace it with "Resource" below.
			base.ParentTitle = "NaturalModifier";

			if (worldGeneratorSettings == null)
			{
				// Only the first element of the settings collection is used.
				worldGeneratorSettings = Databases.GetDatabase<WorldGeneratorSettingCollectionElement>()
					   .GetValues()[0]
					   .Settings;
			}

			// Allowed terrains
			var findPOI = worldGeneratorSettings.PointOfInterests.FirstOrDefault(p => p.Name == poi.Name.ToString());
			// When no terrains are found for this point of interest, no SpawnTerrain entry is
			// added.
			if (findPOI.Terrains != null)
			{
				List<string> spawnTerrains = findPOI.Terrains.Select(t => t.Name).ToList();
				Characteristics.Add("SpawnTerrain", ListToString(spawnTerrains));
			}

			// Resource
			if (poi.IsNaturalModifier == false)
			{
				// Natural modifiers skip this block entirely, so they keep the "NaturalModifier"
				// parent and get no resource data.
				if (poi is ResourceDepositDefinition resourceDeposit)
				{
					base.ParentTitle = "Resource";
					ResourceDefinition resourceDefinition = resourceDeposit.ResourceDefinition;

					// Name & Description
					UIMappersHelper.TryGetDescriptionAndTitle(resourceDefinition.Name, out string title, out string description);
					// The entry shows the resource's title and description, replacing those set by
					// the base call.
					Name = title;
					Description = description;

					// Resource type
					Characteristics.Add("ResourceType", resourceDefinition.ResourceType.ToString());
					Characteristics.Add("ResourceName", resourceDefinition.Name.ToString());
					
					// Tech unlocking it
					string unlockedBy = string.Empty;
					if (TryGetTechnologyUnlocking(resourceDefinition, out TechnologyDefinition tech))
					{
						// Take technology
						unlockedBy = TitleHelper.GetTitle(tech);
					}

					// If a technology is found but its title is empty, this falls through to the
					// resource's own era.
					if (!string.IsNullOrEmpty(unlockedBy))
					{
						// Add technology era index
						Characteristics.Add("EraIndex", tech.EraDefinition.EraIndex.ToString());
						// Add technology era reference index
						Characteristics.Add("EraReference", UIMappersHelper.GetEraReferenceName(tech.EraDefinition.XmlSerializableName));
					}
					// If not, take resource ones
					else
					{
						// Add resource era index
						Characteristics.Add("EraIndex", resourceDefinition.EraDefinition.EraIndex.ToString());
						// Add resource era reference index
						Characteristics.Add("EraReference", UIMappersHelper.GetEraReferenceName(resourceDefinition.EraDefinition.XmlSerializableName));
					}

					// UnlockedBy is always added for deposits, as an empty string when no
					// technology unlocks the resource.
					Characteristics.Add("UnlockedBy", unlockedBy);
				}
			}
		}
	}
}

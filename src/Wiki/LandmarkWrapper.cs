/*
 * Builds the wiki characteristics of a landmark: translated descriptor effects, minimum size,
 * landmark type, terrain type title and every localized name it may receive. Possible names are
 * gathered by scanning all name-affinity definitions for collections that reference this landmark.
 * Each call therefore walks the whole name-affinity database.
 */
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Wiki.Helpers;

namespace Cyrotor.Mercury.Wiki;

public class LandmarkWrapper : ContractWrapper<LandmarkDefinition>
{
	public override void SetContract(LandmarkDefinition landmark)
	{
		base.SetContract(landmark);
		ParentTitle = "Landmark";
		List<string> descriptorEvaluationTranslation = DescriptorHelper.GetDescriptorEvaluationTranslation(landmark.DescritorReferences, landmark.Name);
		List<string> list = new List<string>();
		foreach (LandmarkNameAffinityDefinition item in Databases.GetDatabase<LandmarkNameAffinityDefinition>())
		{
			foreach (LandmarkNameAffinityDefinition.LandmarkLocalizedNameCollection landmarkLocalizedNameCollection in item.LandmarkLocalizedNameCollections)
			{
				DatatableElementReference landmarkReference = landmarkLocalizedNameCollection.LandmarkReference;
				// Matching is by element name against the landmark's Name, and collections for
				// other landmarks are skipped.
				if (!(landmarkReference.ElementName == landmark.Name))
				{
					continue;
				}
				string[] localizedNames = landmarkLocalizedNameCollection.LocalizedNames;
				foreach (string text in localizedNames)
				{
					// Each localized name key is registered with SaveTranslationValue before being
					// listed. Names from several matching collections are appended in scan order,
					// with duplicates kept.
					UIMappersHelper.SaveTranslationValue(text);
				}
				list.AddRange(landmarkLocalizedNameCollection.LocalizedNames);
			}
		}
		base.Characteristics.Add("Effects", ListToString(descriptorEvaluationTranslation));
		base.Characteristics.Add("MinSize", landmark.MinSize.ToString());
		base.Characteristics.Add("LandmarkType", landmark.LandmarkType.ToString());
		base.Characteristics.Add("TerrainType", TitleHelper.GetTitle<TerrainTypeDefinition>(landmark.TerrainTypeReference.ElementName));
		base.Characteristics.Add("PossibleNames", ListToString(list));
	}
}

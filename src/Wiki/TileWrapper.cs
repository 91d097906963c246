/*
 * Base wrapper for tile definitions. It adds battle-rule text when the tile's UI mapper is a
 * terrain-type mapper, then splits the exploitation descriptor references into tag names and
 * translated effects. ParentTitle is set to "Tiles" at the end; POIWrapper calls this first and
 * then overwrites it.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.Wiki.Helpers;
using Cyrotor.UI;
using System.Collections.Generic;
using System.Linq;
namespace Cyrotor.Mercury.Wiki
{
	public class TileWrapper<T> : ContractWrapper<T> where T : TileDefinition
	{
		public override void SetContract(T tile)
		{
			base.SetContract(tile);

			// Both battle-rule keys are added together, and only when a mapper exists and is a
			// terrain-type mapper.
			if (UIMappersHelper.TryGetValue(tile.Name, out UIMapper value) && value is TerrainTypeUIMapper terrainTypeUIMapper)
			{
				Characteristics.Add("BattleRule_Tile", UIMappersHelper.SaveTranslationValue(terrainTypeUIMapper.BattleSpecialRuleTitle));
				Characteristics.Add("BattleRule_Description", UIMappersHelper.SaveTranslationValue(terrainTypeUIMapper.BattleSpecialRuleDescription));
			}

			// "Tag_" can appear anywhere in the name, not only at the start, and each reference
			// lands in exactly one of the two lists.
			List<string> tags = tile.ExploitationDescriptorReferences
				.Select(d => d.ElementName.ToString())
				.Where(d => d.Contains("Tag_")).ToList();

			List<string> effectDescription = DescriptorHelper.GetDescriptorEvaluationTranslation(
				tile.ExploitationDescriptorReferences.Where(d => !d.ElementName.ToString().Contains("Tag_")).ToArray(),
				tile.Name);

			Characteristics.Add("Tags", ListToString(tags));
			Characteristics.Add("Effects", ListToString(effectDescription));
			ParentTitle = "Tiles";
		}
	}
}

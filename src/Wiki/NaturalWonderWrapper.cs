/*
 * Fills the wiki entry's characteristics for a natural wonder after the base contract setup. It
 * adds the allowed biome titles, the vision-blocking flag, the translated effects, the footprint
 * size, the oceanic flag and one column per constraint field. Each constraint field becomes its
 * own list, built in a single pass, so entry i of every column belongs to the same constraint. The
 * adjacent-terrain column holds nested lists, so it is stored as JSON instead of going through
 * ListToString.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Wiki.Helpers;
using Cyrotor.UI;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Cyrotor.Mercury.Wiki
{
	public class NaturalWonderWrapper : ContractWrapper<NaturalWonderDefinition>
	{
		/// <summary>
		/// A single static array is shared by every instance, and MediaKeys returns that same array
		/// each time.
		/// </summary>
		private static string[] mediaKeys = new string[] { "Tooltip" };
		public override string[] MediaKeys => NaturalWonderWrapper.mediaKeys;

		public override void SetContract(NaturalWonderDefinition naturalWonder)
		{
			base.SetContract(naturalWonder);
			// Assigned after the base call, so this value is the one that stays in place.
			base.ParentTitle = "NaturalWonders";
			// Allowed Biomes
			string[] allowedBiomeTitles = naturalWonder.AllowedBiomeName.Select(b => TitleHelper.GetTitle<BiomeDefinition>(new StaticString(b))).ToArray();
			// Each biome name is wrapped in a StaticString so its title can be looked up, and the
			// titles are then joined by ListToString.
			Characteristics.Add("AllowedBiomes", ListToString(allowedBiomeTitles));

			// BlockVision
			Characteristics.Add("BlockVision", naturalWonder.BlockVision.ToString());

			// Effect description
			List<string> effectDescription = DescriptorHelper.GetDescriptorEvaluationTranslation(naturalWonder.EffectDescritorReferences, naturalWonder.Name);

			// Tile used
			int tileUsed = 0;
			// Footprint size counts the single-bit directions 0 to 8 that Positions has set.
			for (int i = 0; i < 9; i++)
			{
				// Example: if Positions has bits 0, 1 and 4 set, tileUsed ends at 3, and any bit
				// above 8 is ignored.
				if (naturalWonder.Positions.HasFlag((NaturalWonderDefinition.PositionDirection)(1 << i)))
				{
					tileUsed++;
				}
			}

			// Constrains
			List<string> constrains_Direction = new List<string>();
			List<string> constrains_HaveCliff = new List<string>();
			List<string> constrains_HaveRidges = new List<string>();
			List<string> constrains_HaveNoWater = new List<string>();
			List<string> constrains_WaterAdjacent = new List<string>();
			// Each constraint adds exactly one entry to each of these six lists, which keeps the
			// columns aligned by index.
			List<List<string>> constrains_AdjacentTerrainType = new List<List<string>>();
			foreach (var constrain in naturalWonder.Constrains)
			{
				constrains_Direction.Add(constrain.Direction.ToString());
				constrains_HaveCliff.Add(constrain.MustHaveAdjacentCliff.ToString());
				constrains_HaveRidges.Add(constrain.MustHaveAdjacentRidge.ToString());
				constrains_HaveNoWater.Add(constrain.MustHaveNoWater.ToString());
				constrains_WaterAdjacent.Add(constrain.WaterAjacentNeeded.ToString());
				constrains_AdjacentTerrainType.Add(constrain.AdjacentTerrainTypeNeeded);
			}

			Characteristics.Add("Constrain_Direction", ListToString(constrains_Direction));
			Characteristics.Add("Constrain_HaveCliff", ListToString(constrains_HaveCliff));
			Characteristics.Add("Constrain_HaveRidges", ListToString(constrains_HaveRidges));
			Characteristics.Add("Constrain_HaveNoWater", ListToString(constrains_HaveNoWater));
			Characteristics.Add("Constrain_WaterAdjacent", ListToString(constrains_WaterAdjacent));
			// Nested lists serialize to something like [["A","B"],[]], which keeps the grouping
			// for each constraint.
			Characteristics.Add("Constrain_AdjacentTerrainType", JsonConvert.SerializeObject(constrains_AdjacentTerrainType));


			// Size is the footprint count from the bit loop above.
			Characteristics.Add("Size", tileUsed.ToString());
			Characteristics.Add("Effects", ListToString(effectDescription));

			Characteristics.Add("Oceanic", naturalWonder.Oceanic.ToString());
		}
	}
}

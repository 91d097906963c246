/*
 * Files biome definitions under Biomes and records the element name of their default terrain type
 * as Default_Terrain.
 */
using Cyrotor.Mercury.Data.World;

namespace Cyrotor.Mercury.Wiki;

public class BiomeWrapper : ContractWrapper<BiomeDefinition>
{
	public override void SetContract(BiomeDefinition biome)
	{
		base.SetContract(biome);
		ParentTitle = "Biomes";
		base.Characteristics.Add("Default_Terrain", biome.DefaultTerrainType.ElementName.ToString());
	}
}

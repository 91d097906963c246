/*
 * Stores two shader property names and their integer ids. LoadNames looks up each id from its name
 * through ComputeShaderMaterial.GetStringId, so both ids read -1 until it has run.
 */
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.Presentation
{
    public class FxComponentLevelBuildAdderMercury
	{
		public static void LoadNames()
		{
			FxComponentLevelBuildAdderMercury.POIIndexToFxEvolverMaterialNameId = ComputeShaderMaterial.GetStringId(FxComponentLevelBuildAdderMercury.POIIndexToFxEvolverMaterialName);
			FxComponentLevelBuildAdderMercury.POICountNameId = ComputeShaderMaterial.GetStringId(FxComponentLevelBuildAdderMercury.POICountName);
		}

		public static readonly string POIIndexToFxEvolverMaterialName = "_POIIndexToFxEvolverMaterial";

		public static readonly string POICountName = "_POICount";

		public static int POIIndexToFxEvolverMaterialNameId = -1;

		public static int POICountNameId = -1;
    }
}

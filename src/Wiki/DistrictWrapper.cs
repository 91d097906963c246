/*
 * Extends the shared constructible entries with district data. It adds placement prerequisites,
 * mostly as operator/value pairs (neighbour and over-district tags, river, terrain, POI, biome,
 * cliff, visibility), plus district flags. DescriptorHelper then adds descriptor-based entries
 * straight into the same collection.
 */
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Prerequisites;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Tooltips;
using static Cyrotor.Mercury.UI.Utils;
using UnityEngine;
using Cyrotor.Mercury.Wiki.Helpers;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Animation;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor;
using System.Linq;
using Cyrotor.Graphics.Text;

namespace Cyrotor.Mercury.Wiki
{
    public class DistrictWrapper<T> : ConstructibleWrapper<T>
        where T : DistrictDefinition
    {
        public override void SetContract(T district)
        {
            // Runs first so validity, ParentTitle and the common entries are set before the
            // district ones.
            base.SetContract(district);
            Characteristics.Add("IsReplaceableOrDestroyable", district.IsReplaceableOrDestroyable.ToString());
            // SetPrerequisite writes two prefixed keys, for example
            // "NeighbourDistrictPrerequisite_Operator" and "NeighbourDistrictPrerequisite_Tags".
            SetPrerequisite(district.NeighbourTilesPrerequisite.DistrictPrerequisite, "NeighbourDistrict");
            Characteristics.Add("NeighbourDistrictOperator", district.NeighbourTilesPrerequisite.NeighbourOperator.ToString());
            SetPrerequisite(district.OverADistrictPrerequisite, "OverADistrict");
            Characteristics.Add("RiverPrerequisite", district.RiverPrerequisite.Constraint.ToString());
            Characteristics.Add("NeighbourRiverPrerequisite", district.NeighbourTilesPrerequisite.RiverPrerequisite.Constraint.ToString());
            Characteristics.Add("TerrainPrerequisite_Operator", district.TerrainPrerequisite.Constraint.ToString());
            Characteristics.Add("TerrainPrerequisite_Type", ListToString<StaticString>(district.TerrainPrerequisite.TerrainTypes));
            Characteristics.Add("NeighbourTerrainPrerequisite_Operator", district.NeighbourTilesPrerequisite.TerrainPrerequisite.Constraint.ToString());
            Characteristics.Add("NeighbourTerrainPrerequisite_Type", ListToString<StaticString>(district.NeighbourTilesPrerequisite.TerrainPrerequisite.TerrainTypes));
            Characteristics.Add("POIPrerequisite_Operator", district.PointOfInterestPrerequisite.Constraint.ToString());
            Characteristics.Add("POIPrerequisite_Type", ListToString<StaticString>(district.PointOfInterestPrerequisite.PointOfInterestNames));
            Characteristics.Add("BiomePrerequisite_Operator", district.BiomePrerequisite.Constraint.ToString());
            // Biome is a single name resolved to its title. Terrain and POI prerequisites list raw
            // names.
            Characteristics.Add("BiomePrerequisite_Type", TitleHelper.GetTitle<BiomeDefinition>(district.BiomePrerequisite.BiomeName));
            Characteristics.Add("CliffPrerequisite", district.CliffPrerequisite.Constraint.ToString());
            Characteristics.Add("VisibilityPrerequisite", district.TileVisibilityPrerequisite.Constraint.ToString());
            Characteristics.Add("ProtectFromRansack", district.ProtectsNeighboursFromRansack.ToString());
            Characteristics.Add("DistrictType", district.DistrictType.ToString());
            Characteristics.Add("IsHolySite", district.IsHolySite.ToString());
            // Receives the Characteristics collection itself and adds to it.
            DescriptorHelper.Evaluate(district, Characteristics);
        }

        /// <summary>
        /// Stores the tag operator and all tags joined into one string, under keys formed from the
        /// given prefix.
        /// </summary>
        private void SetPrerequisite(DistrictPrerequisite prerequisite, string type)
        {
            Characteristics.Add(type + "Prerequisite_Operator", prerequisite.TagOperator.ToString());
            Characteristics.Add(type + "Prerequisite_Tags", ListToString<string>(prerequisite.Tags.Select(t => t.ToString())));
        }
    }
}

// Stand-in for the game's data DistrictDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class DistrictDefinition : ConstructibleDefinition
	{
		public Cyrotor.Mercury.Data.Simulation.ConstructibleCategory Category;
		public Cyrotor.Mercury.Data.Simulation.ConstructibleType ConstructibleType;
		public Cyrotor.Framework.DatatableElementReference[] OwnDescriptorReferences;
		public string Prototype;
		public bool IsReplaceableOrDestroyable;
		public bool ProtectsNeighboursFromRansack;
		public bool IsHolySite;
		public Cyrotor.Mercury.Terrain.DistrictTypes DistrictType;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.NeighbourTilesPrerequisite NeighbourTilesPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DistrictPrerequisite OverADistrictPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.RiverPrerequisite RiverPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.TerrainPrerequisite TerrainPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.PointOfInterestPrerequisite PointOfInterestPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.BiomePrerequisite BiomePrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.CliffPrerequisite CliffPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.TileVisibilityPrerequisite TileVisibilityPrerequisite;
	}
}

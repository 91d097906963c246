// Stand-in for the world generator's settings; they hold what is set.
using System.Collections.Generic;

namespace Cyrotor.Mercury.WorldGenerator.Generator
{
	public class WorldGeneratorSettings
	{
		public struct TerrainReference
		{
			public string Name;
		}

		public struct PointOfInterest
		{
			public string Name;
			public TerrainReference[] Terrains;
		}

		public List<PointOfInterest> PointOfInterests = new List<PointOfInterest>();

		public WorldGeneratorSettings Clone()
		{
			WorldGeneratorSettings clone = (WorldGeneratorSettings)this.MemberwiseClone();
			clone.PointOfInterests = new List<PointOfInterest>(this.PointOfInterests);
			return clone;
		}
	}
}

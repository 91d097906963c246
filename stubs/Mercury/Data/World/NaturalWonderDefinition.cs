// Stand-in for the game's data NaturalWonderDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class NaturalWonderDefinition : OdinDatatableElement
	{
		[System.Flags]
		public enum PositionDirection
		{
			None = 0,
		}

		public struct Constrain
		{
			public PositionDirection Direction;

			public bool MustHaveAdjacentCliff;

			public bool MustHaveAdjacentRidge;

			public bool MustHaveNoWater;

			public bool WaterAjacentNeeded;

			public System.Collections.Generic.List<string> AdjacentTerrainTypeNeeded;
		}

		public string[] AllowedBiomeName;
		public bool BlockVision;
		public Constrain[] Constrains;
		public Cyrotor.Framework.DatatableElementReference[] EffectDescritorReferences;
		public bool Oceanic;
		public PositionDirection Positions;
		public string name;
	}
}

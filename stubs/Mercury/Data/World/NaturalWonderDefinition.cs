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

		public string[] AllowedBiomeName;
		public dynamic BlockVision;
		public dynamic Constrains;
		public Cyrotor.Framework.DatatableElementReference[] EffectDescritorReferences;
		public dynamic Oceanic;
		public dynamic Positions;
		public string name;
	}
}

// Stand-in for the game's data CulturalProximityDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class CulturalProximityDefinition : OdinDatatableElement
	{
		public float RangeMax;
		public float RangeMin;
		public Cyrotor.Framework.DatatableElementReference[] TerritoryDescriptorReferences;
	}
}

// Stand-in for the game's data of a cost: a constant or a formula found through a referenced definition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public struct CostDefinition
	{
		public Cyrotor.FixedPoint Constant;

		public Cyrotor.Framework.DatatableElementReference RpnDefinitionReference;
	}
}

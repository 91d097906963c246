// Stand-in for the game's data entry that names a visual affinity of a faction's units.
namespace Cyrotor.Mercury.Data.Simulation
{
	public struct UnitVisualAffinity
	{
		public Cyrotor.Framework.DatatableElementReference UnitVisualAffinityReference;
	}
}

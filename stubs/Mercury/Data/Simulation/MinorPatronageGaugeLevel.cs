// Stand-in for the game's data MinorPatronageGaugeLevel.
namespace Cyrotor.Mercury.Data.Simulation
{
	public struct MinorPatronageGaugeLevel
	{
		public Cyrotor.Framework.DatatableElementReference Descriptor;
		public Cyrotor.FixedPoint GaugePointToUnlock;
		public Cyrotor.Mercury.Data.Simulation.MinorGaugePermission Permission;
	}
}

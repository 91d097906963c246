// Stand-in for the game's interop type RequestBombardPreview.AntiAirDefenderSource.
namespace Cyrotor.Mercury.Interop
{
	public partial class RequestBombardPreview
	{
		public struct AntiAirDefenderSource
		{
			public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID;

			public int TileIndex;

			public Cyrotor.FixedPoint AntiAirCombatStrength;
		}
	}
}

// Stand-in for the game's data AvailableTargetAt.
namespace Cyrotor.Mercury.Data.Presentation
{
	public struct AvailableTargetAt
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID TargetGuid;
		public int TargetTileIndex;
	}
}

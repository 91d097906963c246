// Stand-in for the game's data BattleReportVision.
namespace Cyrotor.Mercury.Data.Simulation
{
	public struct BattleReportVision
	{
		public int DetectionBits;
		public int ExplorationBits;
		public int TileIndex;
		public int VisibilityBits;
	}
}

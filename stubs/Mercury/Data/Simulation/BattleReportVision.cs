// Stand-in for the game's data BattleReportVision.
namespace Cyrotor.Mercury.Data.Simulation
{
	public struct BattleReportVision
	{
	}
}

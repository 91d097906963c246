// Stand-in for the game's data BattleReportVision.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public struct BattleReportVision
	{
	}
}

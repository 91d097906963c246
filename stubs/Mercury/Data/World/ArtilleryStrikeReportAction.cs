// Stand-in for the game's data ArtilleryStrikeReportAction.
namespace Cyrotor.Mercury.Data.World
{
	public class ArtilleryStrikeReportAction
	{
	}
}

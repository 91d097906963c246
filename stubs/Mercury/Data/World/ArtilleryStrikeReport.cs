// Stand-in for the game's data ArtilleryStrikeReport.
namespace Cyrotor.Mercury.Data.World
{
	public class ArtilleryStrikeReport
	{
	}
}

// Stand-in for the game's data ArtilleryStrikeReportActionTypes.
namespace Cyrotor.Mercury.Data.World
{
	public enum ArtilleryStrikeReportActionTypes
	{
		Loaded = 0,
		Preparation = 1,
		Bombing = 2,
		Result = 3,
		ResultAcknowledge = 4,
		Ended = 5,
	}
}

// Stand-in for the game's data AirStrikeReportActionTypes.
namespace Cyrotor.Mercury.Data.World
{
	public enum AirStrikeReportActionTypes
	{
		Loaded = 0,
		Preparation = 1,
		JoinPath = 2,
		MissileStrikeJoinPath = 3,
		Dogfight = 4,
		Bombing = 5,
		Return = 6,
		Result = 7,
		ResultAcknowledge = 8,
		NuclearPreparation = 9,
		WaitForNuclearTrigger = 10,
		NuclearTrigger = 11,
		Ended = 12,
	}
}

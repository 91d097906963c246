// Stand-in for the game's data CivicActionFailureFlag.
namespace Cyrotor.Mercury.Data.Tutorial
{
	[System.Flags]
	public enum CivicActionFailureFlag
	{
		None = 0,
		InsufficientInfluence = 1 << 0,
		NotEnoughInfluence = 1 << 1,
		DistrictLimitExceeded = 1 << 2,
	}
}

// Stand-in for the game's data CameraSequenceRestrictionType.
namespace Cyrotor.Mercury.Data
{
	[System.Flags]
	public enum CameraSequenceRestrictionType
	{
		None = 0,
		Player = 1,
		Relative = 2,
		Neutral = 4,
	}
}

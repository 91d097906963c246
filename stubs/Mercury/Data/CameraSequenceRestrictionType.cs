// Stand-in for the game's data CameraSequenceRestrictionType.
namespace Cyrotor.Mercury.Data
{
	public enum CameraSequenceRestrictionType
	{
		None = 0,
		Player = 1,
		Relative = 2,
		Neutral = 3,
	}
}

// Stand-in for the game's data UnitVoiceGender.
namespace Cyrotor.Mercury.Data.Audio
{
	public enum UnitVoiceGender
	{
		None = 0,
		Any = 1,
	}
}

// Stand-in for the game's data UnitVoiceGender.
namespace Cyrotor.Mercury.Data.Audio
{
	public class UnitVoiceGender
	{
	}
}

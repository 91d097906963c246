// Stand-in for the game's data UnitVoiceKey.
namespace Cyrotor.Mercury.Data.Audio
{
	public class UnitVoiceKey
	{
	}
}

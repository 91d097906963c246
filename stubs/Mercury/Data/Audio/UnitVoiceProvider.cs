// Stand-in for the game's data UnitVoiceProvider.
namespace Cyrotor.Mercury.Data.Audio
{
	public class UnitVoiceProvider
	{
	}
}

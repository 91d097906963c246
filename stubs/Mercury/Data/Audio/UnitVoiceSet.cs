// Stand-in for the game's data UnitVoiceSet.
namespace Cyrotor.Mercury.Data.Audio
{
	public class UnitVoiceSet
	{
		public dynamic GetAudioEventHandle(object arg0)
		{
			return default;
		}
	}
}

// Stand-in for the game's data UnitVoiceParameters.
using Cyrotor.Wwise.Audio;

namespace Cyrotor.Mercury.Data.Audio
{
	public struct UnitVoiceParameters
	{
		public UnitVoiceKey UnitVoiceKey;
		public UnitVoiceProvider UnitVoiceProvider;
		public UnitVoiceGender GenderFilter;
		public AudioEntityGUID AudioEntityGUID;

		public UnitVoiceParameters(UnitVoiceKey unitVoiceKey, UnitVoiceProvider unitVoiceProvider, UnitVoiceGender genderFilter, AudioEntityGUID audioEntityGUID)
		{
			this.UnitVoiceKey = unitVoiceKey;
			this.UnitVoiceProvider = unitVoiceProvider;
			this.GenderFilter = genderFilter;
			this.AudioEntityGUID = audioEntityGUID;
		}
	}
}

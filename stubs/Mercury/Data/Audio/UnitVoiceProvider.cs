// Stand-in for the game's data UnitVoiceProvider: the voice sets a unit may speak with.
using System.Collections.Generic;

namespace Cyrotor.Mercury.Data.Audio
{
	public class UnitVoiceProvider
	{
		public List<UnitVoiceSet> UnitVoiceSets = new List<UnitVoiceSet>();

		public UnitVoiceSet PickUnitVoiceSet(UnitVoiceGender genderFilter)
		{
			for (int index = 0; index < this.UnitVoiceSets.Count; index++)
			{
				if (this.UnitVoiceSets[index].Gender == genderFilter)
				{
					return this.UnitVoiceSets[index];
				}
			}
			return this.UnitVoiceSets.Count > 0 ? this.UnitVoiceSets[0] : null;
		}
	}
}

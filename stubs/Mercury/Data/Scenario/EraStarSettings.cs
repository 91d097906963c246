// Stand-in for the game's scenario settings of era stars.
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.Data.Scenario
{
	public class EraStarSettings
	{
		public bool EnableEraStars = true;

		public bool EnableEraStarCatchup = true;

		public bool OverrideFameGain;

		public int FameGain;

		public bool OverrideMaxLevel;

		public int MaxLevel;

		public EraStarOverride[] EraStarOverrides;

		public bool IsEraStarValid(EraStarDefinition eraStarDefinition)
		{
			return this.EnableEraStars;
		}

		public bool TryGetEraStarOverride(EraStarDefinition eraStarDefinition, out EraStarOverride eraStarOverride)
		{
			if (this.EraStarOverrides != null && eraStarDefinition != null)
			{
				for (int index = 0; index < this.EraStarOverrides.Length; index++)
				{
					if (this.EraStarOverrides[index].EraStarName == eraStarDefinition.Name)
					{
						eraStarOverride = this.EraStarOverrides[index];
						return true;
					}
				}
			}
			eraStarOverride = default(EraStarOverride);
			return false;
		}
	}
}

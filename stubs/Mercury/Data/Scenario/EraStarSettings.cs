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

		public bool IsEraStarValid(EraStarDefinition eraStarDefinition)
		{
			return this.EnableEraStars;
		}

		public bool TryGetEraStarOverride(EraStarDefinition eraStarDefinition, out EraStarOverride eraStarOverride)
		{
			eraStarOverride = default(EraStarOverride);
			return false;
		}
	}
}

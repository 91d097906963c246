// Stand-in for the game's scenario override of one era star.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Scenario
{
	public struct EraStarOverride
	{
		public bool OverrideBaseThresholdRpn;

		public DatatableElementReference BaseThresholdRpnReference;

		public bool OverrideLevels;

		public int[] Levels;

		public bool OverrideFameGain;

		public int FameGain;
	}
}

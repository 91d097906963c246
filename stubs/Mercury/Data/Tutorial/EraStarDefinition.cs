// Stand-in for the game's data EraStarDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Tutorial
{
	public class EraStarDefinition : OdinDatatableElement
	{
		public struct Level
		{
			public bool UseCustomDelta;

			public int CustomDelta;
		}

		public dynamic BaseRpnDefinitionReference;
		public bool IsObsolete;
		public Level[] Levels;
		public dynamic MaxFameReward;
	}
}

// Stand-in for the game's data EraStarDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Tutorial
{
	public class EraStarDefinition : DatatableElement
	{
		public dynamic BaseRpnDefinitionReference;
		public bool IsObsolete;
		public System.Array Levels;
		public dynamic MaxFameReward;
	}
}

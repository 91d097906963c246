// Stand-in for the game's data FormationBehaviourDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class FormationBehaviourDefinition : OdinDatatableElement
	{
		public struct DummyFormationAnimationInfo
		{
		}

		public bool CombatFormationOnly;

		public dynamic DummyAnimationInfos;
		public bool HasPreparedBehaviour;
		public bool IsUnbreakable;
		public Cyrotor.Mercury.Data.FormationAnimationInfo[] LineAnimationInfos;
		public dynamic MinimumPawnsPercentage;
	}
}

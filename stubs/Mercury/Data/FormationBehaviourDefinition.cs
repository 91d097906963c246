// Stand-in for the game's data FormationBehaviourDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data
{
	public class FormationBehaviourDefinition : OdinDatatableElement
	{
		public struct DummyFormationAnimationInfo
		{
			public int Row;
			public int Column;
			public Cyrotor.Mercury.Data.AnimationMetaState MetaState;
			public Cyrotor.Mercury.Data.World.AnimationSubState SubState;
		}

		public bool CombatFormationOnly;

		public DummyFormationAnimationInfo[] DummyAnimationInfos;
		public bool HasPreparedBehaviour;
		public bool IsUnbreakable;
		public Cyrotor.Mercury.Data.FormationAnimationInfo[] LineAnimationInfos;
		public float MinimumPawnsPercentage;
	}
}

/*
 * Carries the inputs for a face-direction action: the battle unit to turn, the target direction,
 * and movement and timing options, all set once by the constructor.
 */
using Cyrotor.Graphics;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Presentation
{
	public class UnitActionFaceDirectionParameters : PresentationChoreographyActionParameters
	{
		public UnitActionFaceDirectionParameters(PresentationBattleUnit battleUnit, Direction direction, FormationMoveBehaviour behaviour, bool enemyIsMeleeAttackingUs, float delayBetweenRows, bool dontChangeState)
		{
			this.BattleUnit = battleUnit;
			this.Direction = direction;
			this.Behaviour = behaviour;
			this.EnemyIsMeleeAttackingUs = enemyIsMeleeAttackingUs;
			this.DelayBetweenRows = delayBetweenRows;
			this.DontChangeState = dontChangeState;
		}

		public PresentationBattleUnit BattleUnit;

		public Direction Direction;

		/// <summary>
		/// UnitActionFaceDirection reads only BattleUnit and Direction; this and the fields below
		/// are not read there.
		/// </summary>
		public FormationMoveBehaviour Behaviour;

		public bool EnemyIsMeleeAttackingUs;

		public float DelayBetweenRows;

		public bool DontChangeState;
	}
}

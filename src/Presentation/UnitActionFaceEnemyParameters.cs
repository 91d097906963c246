/*
 * Holds the options for UnitActionFaceEnemy. The shorter constructor sets the move and face
 * behaviours, a speed multiplier (default 1) and a turn tolerance (default 5). The longer one
 * chains to it with speed 1 and adds an explicit enemy, an enemy position and the dummy-angle
 * flag.
 */
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.Presentation
{
	public class UnitActionFaceEnemyParameters : PresentationChoreographyActionParameters
	{
		public UnitActionFaceEnemyParameters(PresentationUnit enemy, WorldPosition enemyPosition, bool useDummyAngle, FormationMoveBehaviour behaviour, FaceEnemyBehaviourFlag faceEnemyBehaviour, float epsilon) : this(behaviour, faceEnemyBehaviour, 1f, epsilon)
		{
			this.Enemy = enemy;
			this.EnemyPosition = enemyPosition;
			this.UseDummyAngle = useDummyAngle;
		}

		public UnitActionFaceEnemyParameters(FormationMoveBehaviour behaviour, FaceEnemyBehaviourFlag faceEnemyBehaviour, float speedMultiplier = 1f, float epsilon = 5f)
		{
			this.MoveBehaviour = behaviour;
			this.FaceEnemyBehaviour = faceEnemyBehaviour;
			this.SpeedMultiplier = speedMultiplier;
			this.Epsilon = epsilon;
		}

		public PresentationUnit Enemy;

		/// <summary>
		/// Defaults to Invalid, so FaceEnemy works out the position from the enemy unit's path or
		/// position unless one is given.
		/// </summary>
		public WorldPosition EnemyPosition = WorldPosition.Invalid;

		public bool UseDummyAngle;

		public FormationMoveBehaviour MoveBehaviour;

		public FaceEnemyBehaviourFlag FaceEnemyBehaviour;

		public float DelayBetweenRows;

		public float Epsilon;

		/// <summary>
		/// FaceEnemy applies 1 divided by this value when the turn completes, so a value of 0 has
		/// no inverse.
		/// </summary>
		public float SpeedMultiplier;
	}
}

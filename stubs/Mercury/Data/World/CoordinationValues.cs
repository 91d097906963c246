// Stand-in for the game's data CoordinationValues.
namespace Cyrotor.Mercury.Data.World
{
	public class CoordinationValues
	{
		public UnityEngine.Vector2 DummyOffsetAngle;
		public float MinDistanceReformationMultiplier;
		public bool UseDisciplinedVariation;

		public UnityEngine.Vector2 AnimationDelay;
		public bool AveragePathLength;
		public bool CoordinateAttackMovement;
		public UnityEngine.Vector2 DummyOffsetPosition;
		public bool SameRowAttack;
	}
}

// Stand-in for the game's data CoordinationValues.
namespace Cyrotor.Mercury.Data.World
{
	public class CoordinationValues
	{
		public dynamic DummyOffsetAngle;
		public float MinDistanceReformationMultiplier;
		public bool UseDisciplinedVariation;

		public dynamic AnimationDelay;
		public bool AveragePathLength;
		public bool CoordinateAttackMovement;
		public dynamic DummyOffsetPosition;
		public bool SameRowAttack;
	}
}

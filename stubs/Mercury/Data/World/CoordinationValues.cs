// Stand-in for the game's data CoordinationValues.
namespace Cyrotor.Mercury.Data.World
{
	public class CoordinationValues
	{
		public dynamic DummyOffsetAngle;
		public float MinDistanceReformationMultiplier;
		public bool UseDisciplinedVariation;
	}
}

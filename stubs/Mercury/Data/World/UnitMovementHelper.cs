// Stand-in for the game's data UnitMovementHelper: the run speed share of a movement type.
namespace Cyrotor.Mercury.Data.World
{
	public static class UnitMovementHelper
	{
		public static float GetRunSpeedPercentage(UnitMovementType movementType)
		{
			return 0f;
		}

		public static float GetRunSpeedPercentage(float pathLength)
		{
			return 0f;
		}

		public static UnitMovementType GetSafeMovementType(float speedPercentage)
		{
			return default(UnitMovementType);
		}
	}
}

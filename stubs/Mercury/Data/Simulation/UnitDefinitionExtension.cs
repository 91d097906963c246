// Stand-in for the game's data helpers of a unit definition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public static class UnitDefinitionExtension
	{
		public static float GetMovementSpeed(UnitDefinition definition, Cyrotor.Mercury.Data.World.UnitMovementType movementType)
		{
			if (definition == null)
			{
				return 0f;
			}
			int index = (int)movementType;
			float[] multipliers = definition.MovementSpeedMultiplierPerType;
			if (multipliers == null || index < 0 || index >= multipliers.Length)
			{
				return definition.BaseMovementSpeed;
			}
			return definition.BaseMovementSpeed * multipliers[index];
		}
	}
}

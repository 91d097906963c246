/*
 * Extension methods that turn a unit definition's base movement speed into an actual speed, either
 * for a fraction of its range or for strafing, by scaling it with per-type multipliers.
 */
using Cyrotor.Mercury.Data.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public static class UnitDefinitionExtension
    {
        public static float GetSafeMovementSpeed(this UnitDefinition definition, float speedPercentage)
        {
            // Example: speedPercentage 0.6 gives ratio 1.2, speed 1, fraction 0.2 and nextSpeed 2,
            // so the multiplier is m[1]*0.8 + m[2]*0.2.
            float ratio = speedPercentage * 2;
            int speed = Mathf.FloorToInt(ratio); // We take the previous speed step for safety
            float fraction = ratio - speed;

            // A whole ratio such as 0.5 gives ratio 1, fraction 0 and the same index twice, so the
            // result is exactly m[1]; speedPercentage must keep both indices inside the multiplier
            // array.
            int nextSpeed = Mathf.CeilToInt(ratio);
            float currentSpeedMultiplier = definition.MovementSpeedMultiplierPerType[speed] * (1.0f - fraction);
            float nextSpeedMultiplier = definition.MovementSpeedMultiplierPerType[nextSpeed] * fraction;
            float speedMultiplier = currentSpeedMultiplier + nextSpeedMultiplier;
            return definition.BaseMovementSpeed * speedMultiplier;
        }

        public static float GetStrafeMovementSpeed(this UnitDefinition definition)
        {
            // Strafing reads the multiplier at the index of UnitActionType.Strafe.
            return definition.MovementSpeedMultiplierPerType[(int)UnitActionType.Strafe] * definition.BaseMovementSpeed;
        }
    }
}

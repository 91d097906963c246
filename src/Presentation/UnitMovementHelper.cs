using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// Converts between a unit's movement type and the speed percentage that its pawns move at,
    /// on PawnHelper's walk, march, run and sprint animation movement speeds.
    /// </summary>
    public static class UnitMovementHelper
    {
        /// <summary>
        /// Number of tiles from which a path is long enough for the pawns to run.
        /// </summary>
        private const float RunPathLengthInTiles = 4f;

        /// <summary>
        /// Returns the speed percentage of a movement type: a unit that sprints sprints, one that
        /// runs or may run runs, one that marches or may jog marches, any other moving unit walks;
        /// a unit that does not move gets 0.
        /// </summary>
        public static float GetRunSpeedPercentage(UnitMovementType movementType)
        {
            if (movementType == UnitMovementType.Sprint)
            {
                return PawnHelper.GetAnimationMovementSpeed(UnitMovementType.Sprint);
            }

            if (movementType == UnitMovementType.Run || movementType == UnitMovementType.CanRun)
            {
                return PawnHelper.GetAnimationMovementSpeed(UnitMovementType.Run);
            }

            if (movementType == UnitMovementType.March || movementType == UnitMovementType.CanJog)
            {
                return PawnHelper.GetAnimationMovementSpeed(UnitMovementType.March);
            }

            if (movementType == UnitMovementType.Walk || movementType == UnitMovementType.Move)
            {
                return PawnHelper.GetAnimationMovementSpeed(UnitMovementType.Walk);
            }

            return 0f;
        }

        /// <summary>
        /// Returns the speed percentage for a path of the given length in world units: short paths
        /// are walked, and the speed grows with the length up to a run.
        /// </summary>
        public static float GetRunSpeedPercentage(float pathLength)
        {
            float runPathLength = UnitMovementHelper.RunPathLengthInTiles * TerrainHexagonMath.TerrainUniformScale;
            float ratio = runPathLength > 0f ? Mathf.Clamp01(pathLength / runPathLength) : 1f;
            return PawnHelper.GetAnimationMovementSpeed(ratio);
        }

        /// <summary>
        /// Returns the movement type whose band holds the given speed percentage: the fastest
        /// type whose speed it reaches, walk for any lower speed above 0, none at 0.
        /// </summary>
        public static UnitMovementType GetSafeMovementType(float speedPercentage)
        {
            if (speedPercentage <= 0f)
            {
                return UnitMovementType.None;
            }

            if (speedPercentage >= PawnHelper.GetAnimationMovementSpeed(UnitMovementType.Sprint))
            {
                return UnitMovementType.Sprint;
            }

            if (speedPercentage >= PawnHelper.GetAnimationMovementSpeed(UnitMovementType.Run))
            {
                return UnitMovementType.Run;
            }

            if (speedPercentage >= PawnHelper.GetAnimationMovementSpeed(UnitMovementType.March))
            {
                return UnitMovementType.March;
            }

            return UnitMovementType.Walk;
        }
    }
}

/*
 * Holds the result of a fire query (target position, flight duration and impact material) and
 * defines the provider interface, which may also adjust the launch position and forward direction
 * through ref parameters.
 */
using Cyrotor.Mercury.Data.World;
using UnityEngine;

namespace Cyrotor.Mercury.Animation
{
    public struct FireProjectileInfo
    {
        public Vector3 Position;
        public float FlightDuration;
        public string ImpactMaterial;

        public bool IsValid()
        {
            return FlightDuration > 0;
        }

        /// <summary>
        /// FlightDuration is zero here, so IsValid reports false for this value.
        /// </summary>
        public static FireProjectileInfo Zero = new FireProjectileInfo() { Position = Vector3.zero, FlightDuration = 0.0f, ImpactMaterial = null };
    }

    public interface IAlterationFireProjectileInfoProvider
    {
        FireProjectileInfo GetFireProjectileInfo(ProjectileAsset projectile, AlterationController controller, ref Vector3 position, ref Vector3 forward);
    }
}

/*
 * Supplies a FireProjectileInfo for a projectile and an alteration controller; the start position
 * and direction pass by ref, so an implementation can change the caller's vectors.
 */
using Cyrotor.Mercury.Data.World;
using UnityEngine;

namespace Cyrotor.Mercury.Animation
{
	public interface IAlterationFireProjectileInfoProvider
	{
		FireProjectileInfo GetFireProjectileInfo(ProjectileAsset projectile, AlterationController alterationController, ref Vector3 startPosition, ref Vector3 startDirection);
	}
}

/*
 * Fires a projectile when its Mecanim event occurs. It builds a launch position and its direction
 * vectors from named bones of the controller's sub-pawn, then asks the sub-pawn's info provider
 * for a target. When the provider returns a valid target, PresentationProjectileManager launches a
 * ballistic projectile toward it. Otherwise only the muzzle effect plays. Nothing happens if the
 * projectile manager has no instance.
 */
using UnityEngine;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Terrain;

namespace Cyrotor.Mercury.Animation
{
    [CreateAssetMenu(fileName = "new Alteration Fire Projectile", menuName = "Cyrotor/Alteration/Alteration Fire Projectile", order = 37)]
    public class AlterationFireProjectile : Alteration
    {
        [SerializeField]
        private string projectileOriginName = string.Empty;

        public override void StartEvent(MecanimEvent.ExecutionMode executionMode, AlterationController controller, MecanimEventInterpreter interpreter, MecanimEvent mecanimEvent, ref MecanimEventData.MecanimEventAndTimingInfo mecanimEventAndTimingInfo)
        {
            // Without the projectile manager singleton neither a projectile nor a muzzle effect
            // can be spawned, so the event only logs a warning.
            if (PresentationProjectileManager.Instance == null)
            {
                Diagnostics.LogWarning("Alteration {0} ({1}) failed because {0} is not instanciated", name, GetType(), typeof(PresentationProjectileManager));
                return;
            }

            IAlterationFireProjectileInfoProvider infoProvider = controller.SubPawn.AlterationFireProjectileInfoProvider;
            // When the sub-pawn has no projectile of its own, the manager's default projectile is
            // used.
            ProjectileAsset projectile = controller.SubPawn.Projectile ?? PresentationProjectileManager.Instance.DefaultProjectile;

            TRS parentTRSToLaunchVFXPosition = controller.SubPawn.GetBoneTRS(mecanimEvent.ParentNameToLaunchVFXPosition);
            Vector3 positionToLaunchVFX = mecanimEvent.PositionToLaunchVFX;
            TRS parentTRSToLaunchVFXRotation = controller.SubPawn.GetBoneTRS(mecanimEvent.ParentNameToLaunchVFXRotation);
            Vector3 forwardToLaunchVFX = mecanimEvent.ForwardToLaunchVFX;
            Vector3 upToLaunchVFX = mecanimEvent.UpToLaunchVFX;

            // The position goes through the full bone transform, so translation applies to it; the
            // forward and up vectors below are transformed as normals, so only their orientation
            // changes.
            Vector3 position       = parentTRSToLaunchVFXPosition.Transform(positionToLaunchVFX);
            Vector3 forward        = parentTRSToLaunchVFXRotation.TransformNormal(forwardToLaunchVFX);
            Vector3 up             = parentTRSToLaunchVFXRotation.TransformNormal(upToLaunchVFX);

            // Position and forward are passed by ref, so the provider may change the launch point
            // and direction used by both branches below.
            var info = infoProvider.GetFireProjectileInfo(projectile, controller,ref position, ref forward);

            // Valid only when FlightDuration is above zero, so a zero duration falls back to the
            // muzzle effect alone.
            if (info.IsValid())
            {
                // The impact material goes to the manager as its string hash code, or 0 when it is
                // null.
                PresentationProjectileManager.Instance.LaunchProjectile(projectile, position, forward, up, info.Position, info.FlightDuration, info.ImpactMaterial != null ? info.ImpactMaterial.GetHashCode() : 0, PresentationProjectileManager.ProjectileTrajectory.Ballistics);
            }
            else
            {
                PresentationProjectileManager.Instance.LaunchMuzzle(projectile, position, forward, up);
            }
        }

        /// <summary>
        /// These overrides only forward to the base, so loading just sets the flag.
        /// </summary>
        protected override bool Load()
        {
            return base.Load();
        }

        protected override void Unload()
        {
            base.Unload();
        }
    }
}

/*
 * Draws projectile visuals as CPU particles handed to a Shuriken particle adder. Callers queue
 * shots through LaunchProjectile or LaunchMuzzle on the singleton, and each queue is a growable
 * array with a separate live count. On each AddParticle call with a positive time step, every
 * queued muzzle emits one particle and the muzzle queue is emptied. Then each in-flight
 * ProjectileData advances along a precomputed quadratic path and emits a trail particle over the
 * distance it moved. On arrival it emits an impact particle at the target and is removed. Load
 * publishes the singleton, and Unload clears both queues, the default projectile and the
 * singleton.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Graphics.Fx;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Fx;
using Cyrotor.Mercury.Fx.GPUType;
using Cyrotor.Mercury.Interop;
using System;
using UnityEngine;
using Guid = Cyrotor.Framework.Guid;

namespace Cyrotor.Mercury.Presentation
{

    /// <summary>
    /// Flight state of one projectile. Position is a quadratic in normalized time t: pos2D =
    /// polyFactorA·t² + polyFactorB·t. Here pos2D.x is the distance along the horizontal direction
    /// to the target and pos2D.y is the height above the origin, so t = 0 is the origin and t = 1
    /// is the target. Because this is a struct held in the manager's array, its mutating Update
    /// changes the stored entry only when called on the array element itself.
    /// </summary>
    public struct ProjectileData
    {
        /// <summary>
        /// The horizontal unit direction is target minus origin with y dropped, so all vertical
        /// motion lives in pos2D.y. Only Linear and Ballistics set the factors; any other
        /// trajectory value leaves both at zero, which keeps Position at the origin.
        /// </summary>
        public ProjectileData(ProjectileAsset projectileAsset, ref Vector3 origin, ref Vector3 originDirection, ref Vector3 target, float flightDuration, int impactMaterialHash, PresentationProjectileManager.ProjectileTrajectory trajectory)
        {
            this.ProjectileAsset = projectileAsset;
            this.MuzzleDone = false;
            this.Position = origin;
            this.Lifetime = 0.0f;
            this.flightDuration = flightDuration;
            this.origin = origin;
            this.target = target;
            this.trajectory = trajectory;
            this.polyFactorA = Vector2.zero;
            this.polyFactorB = Vector2.zero;
            this.direction2D = target - origin;
            this.direction2D.y = 0.0f;
            this.direction2D.Normalize();
            this.TrailFxUniqueId = 0;
            this.ImpactMaterialHash = impactMaterialHash;
            switch (trajectory)
            {
                case PresentationProjectileManager.ProjectileTrajectory.Linear:
                    this.ComputePolyFactorLinear();
                    break;
                case PresentationProjectileManager.ProjectileTrajectory.Ballistics:
                    // The asset's SlowingFactor is negated before use; the ballistic factors make
                    // the path end on the target and start along originDirection's vertical slope.
                    this.ComputePolyFactorBallisticWithSlowingFactor(ref originDirection, -this.ProjectileAsset.SlowingFactor);
                    break;
            }
        }

        public UnityEngine.Vector3 Origin => this.origin;

        public UnityEngine.Vector3 Target => this.target;

        /// <summary>
        /// Advances by dt, clamped so that Lifetime never passes flightDuration, and recomputes
        /// Position from the quadratic. evolveDuration receives the part of dt actually flown.
        /// Example: flightDuration 2, Lifetime 1.5 and dt 1 give evolveDuration 0.5, Lifetime 2 and
        /// t = 1. Position is then the target, and the return value is false, meaning the flight is
        /// over.
        /// </summary>
        public bool Update(out float evolveDuration, float dt)
        {
            evolveDuration = Mathf.Min(this.flightDuration - this.Lifetime, dt);

            float lifetime = Mathf.Min(this.flightDuration, this.Lifetime + dt);
            float t = lifetime / this.flightDuration;
            t = Mathf.Clamp01(t);

            Vector2 pos2D = this.polyFactorA * t * t + this.polyFactorB * t;
            // Linear example: origin (0,0,0) and target (3,1,4) give direction2D (0.6,0,0.8) and
            // polyFactorB (5,1). At t = 0.5, pos2D is (2.5,0.5) and Position becomes (1.5,0.5,2).
            this.Position = origin + this.direction2D * pos2D.x;
            this.Position.y += pos2D.y;

            this.Lifetime = Mathf.Min(lifetime, flightDuration);

            return (this.Lifetime < this.flightDuration);
        }

        /// <summary>
        /// Constant-speed straight line: there is no t² term, and the t term is the full horizontal
        /// distance and height difference, so t = 1 lands exactly on the target.
        /// </summary>
        private void ComputePolyFactorLinear()
        {
            Vector3 diff = target - origin;
            Vector2 projectile2DDiff = new UnityEngine.Vector2(new Vector2(diff.x, diff.z).magnitude, diff.y);

            this.polyFactorA = UnityEngine.Vector2.zero;
            this.polyFactorB = projectile2DDiff;
        }

        /// <summary>
        /// Ballistic curve without the horizontal slowing term. x grows linearly, and y gets a t²
        /// term chosen so that the end height matches the target while the start slope follows
        /// originDirection.
        /// </summary>
        private void ComputePolyFactorBallistic(ref Vector3 originDirection)
        {
            Vector3 diff = target - origin;
            Vector2 projectile2DDiff = new UnityEngine.Vector2(new Vector2(diff.x, diff.z).magnitude, diff.y);

            this.polyFactorB.x = projectile2DDiff.x;
            float tan = (this.polyFactorB.x * originDirection.y) / (new Vector2(originDirection.x, originDirection.z).magnitude);
            this.polyFactorA.x = 0.0f;
            this.polyFactorA.y = (projectile2DDiff.y - tan);
            this.polyFactorB.y = tan;
        }

        /// <summary>
        /// slowingFactor s arrives already negated. x(t) = -s·B.x·t² + B.x·t with B.x = dx/(1-s),
        /// so x(1) = B.x·(1-s) = dx. tan scales B.x by originDirection's vertical-to-horizontal
        /// ratio, so the initial climb rate matches the launch direction. A.y = dy - tan then
        /// forces y(1) = dy. Example: SlowingFactor 0.5 gives s = -0.5; with dx = 10, B.x ≈ 6.67
        /// and A.x ≈ 3.33, which sum to 10 at t = 1.
        /// </summary>
        private void ComputePolyFactorBallisticWithSlowingFactor(ref Vector3 originDirection, float slowingFactor)
        {
            Vector3 diff = target - origin;
            Vector2 projectile2DDiff = new UnityEngine.Vector2(new Vector2(diff.x, diff.z).magnitude, diff.y);

            this.polyFactorB.x = projectile2DDiff.x / (1.0f - slowingFactor);
            float tan = (this.polyFactorB.x * originDirection.y) / (new Vector2(originDirection.x, originDirection.z).magnitude);
            this.polyFactorA.x = -slowingFactor * this.polyFactorB.x;
            this.polyFactorA.y = (projectile2DDiff.y - tan);
            this.polyFactorB.y = tan;
        }

        public ProjectileAsset ProjectileAsset;
        public bool MuzzleDone;
        public Vector3 Position;
        /// <summary>
        /// Seconds flown so far, kept between 0 and flightDuration by Update.
        /// </summary>
        public float Lifetime;
        /// <summary>
        /// Particle id shared by every trail segment of this projectile; 0 means none has been
        /// taken yet.
        /// </summary>
        public uint TrailFxUniqueId;
        /// <summary>
        /// Passed to ProjectileAsset.Impact on arrival to pick the impact effect.
        /// </summary>
        public int ImpactMaterialHash;

        private float flightDuration;
        private Vector3 origin;
        private Vector3 target;
        private PresentationProjectileManager.ProjectileTrajectory trajectory;

        private Vector2 polyFactorA;
        private Vector2 polyFactorB;
        /// <summary>
        /// Horizontal unit vector from origin toward target, with y set to 0.
        /// </summary>
        private Vector3 direction2D;
    }

    /// <summary>
    /// The launch methods only queue data; particles appear when the particle system next calls
    /// AddParticle with the frame step.
    /// </summary>
    public class PresentationProjectileManager : FxComponentShurikenNewParticleAdderCompanion
    {
        /// <summary>
        /// Set in Load and cleared in Unload, so it is null while no manager is loaded.
        /// </summary>
        public static PresentationProjectileManager Instance => PresentationProjectileManager.instance;

        /// <summary>
        /// Asset loaded from the defaultProjectile reference in ResolveDependencies; null before
        /// that or when no reference is set.
        /// </summary>
        public ProjectileAsset DefaultProjectile => this.loadedDefaultProjectile;

        public void LaunchMuzzle(ProjectileAsset projectileAsset, Vector3 position, Vector3 forward, Vector3 up)
        {
            // A null array yields max 0, so the first call allocates. The array grows by 16 slots
            // when the next write would reach its length. Example: 15 entries queued in a 16-slot
            // array make 16 >= 16, and the array grows to 31.
            int max = this.muzzles?.Length >= 0 ? this.muzzles.Length : 0;
            if (this.muzzleCount + 1 >= max)
                Array.Resize(ref this.muzzles, this.muzzleCount + 16);

            this.muzzles[this.muzzleCount] = new MuzzleData { ProjectileAsset = projectileAsset, Position = position, Forward = forward, Up = up };
            this.muzzleCount++;
        }

        public void LaunchProjectile(ProjectileAsset projectileAsset, Vector3 position, Vector3 forward, Vector3 up, Vector3 target, float flightDuration, int impactMaterialHash, ProjectileTrajectory trajectory)
        {
            // Every projectile launch also queues a muzzle flash at the launch pose.
            this.LaunchMuzzle(projectileAsset, position, forward, up);

            // Same growth rule as the muzzle queue.
            int max = this.projectiles?.Length >= 0 ? this.projectiles.Length : 0;
            if (this.projectilesCount + 1 >= max)
                Array.Resize(ref this.projectiles, this.projectilesCount + 16);

            this.projectiles[this.projectilesCount] = new ProjectileData(projectileAsset, ref position, ref forward, ref target, flightDuration, impactMaterialHash, trajectory);
            this.projectilesCount++;
        }

        public override void AddParticle(FxComponentShurikenNewParticleAdder adder, float dt, int unityFrameCount, int unityQualityLevel)
        {
            // A zero or negative step emits nothing: queued muzzles stay queued and projectiles do
            // not advance until a positive step arrives.
            if (dt <= 0.0f)
                return;

            // Muzzles queued by a launch are emitted in the same call that first advances that
            // launch's projectile.
            AddMuzzleParticles(adder, dt);

            AddTrailParticles(adder, dt);
        }

        protected override bool ResolveDependencies()
        {
            // Both the base dependencies and the default projectile must be ready. With no default
            // reference or no FxManager, only the base result counts.
            bool dependenciesResolved = base.ResolveDependencies();

            bool fxResolved = false;

            if (!this.defaultProjectile.IsNull && this.FxManager != null)
            {
                // The asset is loaded on the first call and reused on later calls.
                this.loadedDefaultProjectile = this.loadedDefaultProjectile != null ? this.loadedDefaultProjectile : AssetDatabase.LoadAsset<ProjectileAsset>(this.defaultProjectile);
                uint dai = FxEvolverMaterial.NextDoublonAvoidanceIndex();
                // Counts as resolved only when the asset loaded and its own effect dependencies
                // resolve against FxManager.
                fxResolved = this.loadedDefaultProjectile != null && this.loadedDefaultProjectile.DependenciesResolved(this.FxManager, dai);
            }
            else
                fxResolved = true;

            return dependenciesResolved && fxResolved;
        }

        protected override void Load()
        {
            // The singleton is published before base.Load runs.
            instance = this;
            // Loads the default projectile's effects only if ResolveDependencies produced the
            // asset.
            if (this.loadedDefaultProjectile != null)
                this.loadedDefaultProjectile.LoadIFN(this.FxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex());

            base.Load();
        }

        protected override void Unload()
        {
            // Dropping both queues discards every pending muzzle and in-flight projectile without
            // emitting impacts.
            this.projectiles = null;
            this.projectilesCount = 0;
            this.muzzles = null;
            this.muzzleCount = 0;

            if (this.loadedDefaultProjectile != null)
                this.loadedDefaultProjectile.UnloadIFN();
            this.loadedDefaultProjectile = null;
            this.loadedDefaultProjectileGuid = Guid.Null;

            instance = null;

            base.Unload();
        }

        /// <summary>
        /// Each queued muzzle whose asset has a Muzzle material becomes one stationary particle at
        /// the muzzle pose, evolved for the whole frame step. The material is loaded on demand
        /// first. Entries with no asset or material are skipped, and every entry is dropped when
        /// the count is reset at the end.
        /// </summary>
        private void AddMuzzleParticles(FxComponentShurikenNewParticleAdder adder, float dt)
        {
            for (int i = 0; i < this.muzzleCount; ++i)
            {
                ProjectileAsset projectileAsset = this.muzzles[i].ProjectileAsset;
                FxEvolverMaterial fxEvolverMaterial = projectileAsset != null ? projectileAsset.Muzzle : null;
                if (fxEvolverMaterial != null)
                {
                    if (!fxEvolverMaterial.Loaded)
                        fxEvolverMaterial.LoadIFN(this.FxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex());

                    int flag = 0;

                    CPUShurikenNewParticle cpuParticle = CPUShurikenNewParticle.DefaultValue();
                    cpuParticle.EvolveTime = dt;
                    cpuParticle.Particle.EvolverMaterialIndex = fxEvolverMaterial.MaterialIndex;
                    cpuParticle.EvolverIndex = fxEvolverMaterial.EvolverIndex;
                    // Each muzzle flash takes a fresh unique id.
                    cpuParticle.Particle.UniqueId = adder.GetNewParticleUniqueId();
                    cpuParticle.Particle.Pos = this.muzzles[i].Position;
                    cpuParticle.Particle.Direction = this.muzzles[i].Forward;
                    cpuParticle.Particle.Up = this.muzzles[i].Up;
                    cpuParticle.Particle.Color = UnityEngine.Color.white;
                    cpuParticle.Particle.Size = UnityEngine.Vector3.one;
                    cpuParticle.Particle.Speed = 0.0f;
                    cpuParticle.Particle.LifetimeMultiplier = 1.0f;
                    cpuParticle.Particle.Flag = flag;
                    cpuParticle.Particle.CentroidId = 0;
                    cpuParticle.Particle.StartLifetime = 0.0f;
                    cpuParticle.Particle.RevisionIndex = 0U;
                    cpuParticle.Particle.Multipurpose16Bit = (ushort)0;

                    adder.AddCPUParticle(ref cpuParticle);
                }
            }

            this.muzzleCount = 0;
        }

        /// <summary>
        /// For each in-flight projectile, this records its pose before Update, advances it, and
        /// emits a trail particle covering that step. When Update reports arrival, it also emits an
        /// impact particle and removes the entry.
        /// </summary>
        private void AddTrailParticles(FxComponentShurikenNewParticleAdder adder, float dt)
        {
            for (int i = 0; i < this.projectilesCount; ++i)
            {
                float evolveDuration = 0.0f;
                // Captured before Update: the trail particle starts here, and the Up and Bottom
                // impact orientations aim from here.
                Vector3 previousPosition = this.projectiles[i].Position;
                float previousLifetime = this.projectiles[i].Lifetime;
                ProjectileAsset projectileAsset = this.projectiles[i].ProjectileAsset;

                bool fx = this.projectiles[i].Update(out evolveDuration, dt);

                // Zero when nothing was flown during this step, in which case no trail segment is
                // emitted.
                if (evolveDuration > 0.0f)
                {
                    Vector3 direction = this.projectiles[i].Position - previousPosition;
                    float distance = direction.magnitude;
                    Vector3 normalizedDirection = direction / distance;
                    // Example: moving 6 units over an evolveDuration of 0.5 gives a speed of 12.
                    float speed = distance / evolveDuration;

                    // The tangent is horizontal and perpendicular to the travel direction;
                    // crossing the travel direction with it gives an up vector perpendicular to
                    // travel and tilted toward world up.
                    Vector3 normalizedTangent = Vector3.Cross(UnityEngine.Vector3.up, normalizedDirection);
                    Vector3 normalizedUp = Vector3.Cross(normalizedDirection, normalizedTangent).normalized; 

                    // Trail particles carry OneFrameParticleFlag, while muzzle and impact
                    // particles use 0.
                    int flag = ShurikenNewParticle.OneFrameParticleFlag;

                    FxEvolverMaterial fxEvolverMaterial = projectileAsset != null ? projectileAsset.Trail : null;
                    if (fxEvolverMaterial != null)
                    {
                        if (!fxEvolverMaterial.Loaded)
                            fxEvolverMaterial.LoadIFN(this.FxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex());

                        uint uniqueId = this.projectiles[i].TrailFxUniqueId;
                        // The id is taken on the first emitted segment and written back into the
                        // array entry, so later segments of the same projectile reuse it.
                        if (uniqueId == 0)
                        {
                            uniqueId = adder.GetNewParticleUniqueId();
                            this.projectiles[i].TrailFxUniqueId = uniqueId;
                        }

                        CPUShurikenNewParticle cpuParticle = CPUShurikenNewParticle.DefaultValue();
                        cpuParticle.EvolveTime = evolveDuration;
                        cpuParticle.Particle.EvolverMaterialIndex = fxEvolverMaterial.MaterialIndex;
                        cpuParticle.EvolverIndex = fxEvolverMaterial.EvolverIndex;
                        cpuParticle.Particle.UniqueId = uniqueId;
                        cpuParticle.Particle.Pos = previousPosition;
                        cpuParticle.Particle.Direction = normalizedDirection;
                        cpuParticle.Particle.Up = normalizedUp;
                        cpuParticle.Particle.Color = UnityEngine.Color.white;
                        cpuParticle.Particle.Size = UnityEngine.Vector3.one;
                        cpuParticle.Particle.Speed = speed;
                        cpuParticle.Particle.LifetimeMultiplier = 1.0f;
                        cpuParticle.Particle.Flag = flag;
                        cpuParticle.Particle.CentroidId = 0;
                        // Starts from the projectile's flight time before this step, so the
                        // particle's age follows the flight.
                        cpuParticle.Particle.StartLifetime = previousLifetime;
                        cpuParticle.Particle.RevisionIndex = 0U;
                        cpuParticle.Particle.Multipurpose16Bit = (ushort)0;

                        adder.AddCPUParticle(ref cpuParticle);
                    }
                }

                // Update returned false, meaning the projectile reached its target during this
                // step.
                if (fx == false)
                {
                    // Stays at its default unless Impact sets it.
                    ProjectileAsset.ImpactOrientation impactOrientation = default;
                    // A null ProjectileAsset emits no impact, like the muzzle and trail paths.
                    FxEvolverMaterial fxEvolverMaterial = projectileAsset != null ? projectileAsset.Impact(this.projectiles[i].ImpactMaterialHash, out impactOrientation) : null;
                    if (fxEvolverMaterial != null)
                    {
                        if (!fxEvolverMaterial.Loaded)
                            fxEvolverMaterial.LoadIFN(this.FxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex());

                        // Forward and world up are kept for any orientation value not handled
                        // below.
                        UnityEngine.Vector3 direction = UnityEngine.Vector3.forward;
                        UnityEngine.Vector3 up = UnityEngine.Vector3.up;

                        switch (impactOrientation)
                        {
                            case ProjectileAsset.ImpactOrientation.Up:
                                {
                                    // Up: faces along the final approach from the last position to
                                    // the target.
                                    direction = (this.projectiles[i].Target - previousPosition).normalized;
                                    UnityEngine.Vector3 normalizedTangent = UnityEngine.Vector3.Cross(UnityEngine.Vector3.up, direction);
                                    up = UnityEngine.Vector3.Cross(direction, normalizedTangent).normalized;
                                    break;
                                }
                            case ProjectileAsset.ImpactOrientation.Bottom:
                                {
                                    direction = (this.projectiles[i].Target - previousPosition).normalized;
                                    // Bottom: uses the approach with its vertical component
                                    // mirrored, so a descending shot faces upward.
                                    direction.y = -direction.y;
                                    UnityEngine.Vector3 normalizedTangent = UnityEngine.Vector3.Cross(UnityEngine.Vector3.up, direction);
                                    up = UnityEngine.Vector3.Cross(direction, normalizedTangent).normalized;
                                    break;
                                }
                            case ProjectileAsset.ImpactOrientation.Bounce:
                                {
                                    // Bounce: faces world up, with up set to the horizontal
                                    // direction from origin to target.
                                    UnityEngine.Vector3 diff = this.projectiles[i].Target - this.projectiles[i].Origin;
                                    diff.y = 0.0f;
                                    diff.Normalize();

                                    direction = UnityEngine.Vector3.up;
                                    up = diff;
                                    break;
                                }
                            case ProjectileAsset.ImpactOrientation.Regular:
                                {
                                    // Regular: faces the horizontal direction from origin to
                                    // target, with world up.
                                    UnityEngine.Vector3 diff = this.projectiles[i].Target - this.projectiles[i].Origin;
                                    diff.y = 0.0f;
                                    diff.Normalize();

                                    direction = diff;
                                    up = UnityEngine.Vector3.up;
                                    break;
                                }
                        }

                        int flag = 0;

                        CPUShurikenNewParticle cpuParticle = CPUShurikenNewParticle.DefaultValue();
                        // The impact evolves for the part of the frame left after arrival.
                        // Example: dt 1 and evolveDuration 0.5 give 0.5.
                        cpuParticle.EvolveTime = dt - evolveDuration;
                        cpuParticle.Particle.EvolverMaterialIndex = fxEvolverMaterial.MaterialIndex;
                        cpuParticle.EvolverIndex = fxEvolverMaterial.EvolverIndex;
                        cpuParticle.Particle.UniqueId = adder.GetNewParticleUniqueId();
                        // Placed at the target, where Update left Position at t = 1.
                        cpuParticle.Particle.Pos = this.projectiles[i].Target;
                        cpuParticle.Particle.Direction = direction;
                        cpuParticle.Particle.Up = up;
                        cpuParticle.Particle.Color = Color.white;
                        cpuParticle.Particle.Size = UnityEngine.Vector3.one;
                        cpuParticle.Particle.Speed = 0.0f;
                        cpuParticle.Particle.LifetimeMultiplier = 1.0f;
                        cpuParticle.Particle.Flag = flag;
                        cpuParticle.Particle.CentroidId = 0;
                        cpuParticle.Particle.StartLifetime = 0.0f;
                        cpuParticle.Particle.RevisionIndex = 0U;
                        cpuParticle.Particle.Multipurpose16Bit = (ushort)0;

                        adder.AddCPUParticle(ref cpuParticle);
                    }

                    //Swap with last & remove
                    if (i + 1 < this.projectilesCount)
                        this.projectiles[i] = this.projectiles[this.projectilesCount - 1];

                    // Only the count bounds the live range; the stale slot past it is overwritten
                    // by the next launch.
                    this.projectilesCount--;
                }
            }
        }

        /// <summary>
        /// Selects which polynomial factors ProjectileData computes.
        /// </summary>
        public enum ProjectileTrajectory
        {
            Linear,
            Ballistics
        }

        /// <summary>
        /// Launch pose, consumed once by AddMuzzleParticles.
        /// </summary>
        private struct MuzzleData
        {
            public ProjectileAsset ProjectileAsset;
            public Vector3 Position;
            public Vector3 Forward;
            public Vector3 Up;
        }

        private static PresentationProjectileManager instance;

        /// <summary>
        /// Serialized reference to the default ProjectileAsset, loaded by guid in
        /// ResolveDependencies; Guid.Null means none.
        /// </summary>
        [UnityEngine.SerializeField]
        [FakeAssetReference(typeof(ProjectileAsset))]
        private Guid defaultProjectile = Guid.Null;

        /// <summary>
        /// Entries [0, projectilesCount) are live; removal moves the last entry into the freed
        /// slot, so order is not kept.
        /// </summary>
        private ProjectileData[] projectiles;
        [NonSerialized]
        private int projectilesCount;

        /// <summary>
        /// Entries [0, muzzleCount) are queued; emptied on each AddParticle with a positive step.
        /// </summary>
        private MuzzleData[] muzzles;
        [NonSerialized]
        private int muzzleCount;

        [NonSerialized]
        private ProjectileAsset loadedDefaultProjectile;
        [NonSerialized]
        private Guid loadedDefaultProjectileGuid;
    }
}

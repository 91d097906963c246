// Stand-in for the game's data ProjectileAsset: a projectile's speed and flight, its effects, and where it hits.
namespace Cyrotor.Mercury.Data.World
{
	public class ProjectileAsset : UnityEngine.ScriptableObject
	{
		public enum ImpactOrientation
		{
			None = 0,
			Up = 1,
			Bottom = 2,
			Bounce = 3,
			Regular = 4,
		}

		public bool Loaded;
		public float MissProbability;
		public Cyrotor.Graphics.Fx.FxEvolverMaterial Muzzle;
		public float SlowingFactor;
		public float Speed;
		public Cyrotor.Graphics.Fx.FxEvolverMaterial Trail;
		public Cyrotor.Graphics.Fx.FxEvolverMaterial ImpactEffect;
		public ImpactOrientation ImpactEffectOrientation;
		public static string GroundMaterial;
		public static string WaterMaterial;

		public bool DependenciesResolved(Cyrotor.Graphics.Fx.IFxManager arg0, uint arg1)
		{
			return arg0 != null;
		}

		public UnityEngine.Vector3 HitPoint(bool miss, float spread, ref UnityEngine.Bounds bounds)
		{
			UnityEngine.Vector3 point = bounds.center + UnityEngine.Vector3.Scale(bounds.extents, UnityEngine.Random.insideUnitSphere) * spread;
			if (miss)
			{
				point.x += bounds.size.x * UnityEngine.Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));
			}
			return point;
		}

		public UnityEngine.Vector3 HitPoint(float spread)
		{
			UnityEngine.Vector2 offset = UnityEngine.Random.insideUnitCircle * spread;
			return new UnityEngine.Vector3(offset.x, 0f, offset.y);
		}

		public Cyrotor.Graphics.Fx.FxEvolverMaterial Impact(int materialHash, out ImpactOrientation orientation)
		{
			orientation = this.ImpactEffectOrientation;
			return this.ImpactEffect;
		}

		public void LoadIFN(Cyrotor.Graphics.Fx.IFxManager arg0, uint arg1)
		{
			this.Loaded = arg0 != null;
		}

		public void UnloadIFN()
		{
			this.Loaded = false;
		}
	}
}

// Stand-in for the game's data ProjectileAsset.
namespace Cyrotor.Mercury.Data.World
{
	public class ProjectileAsset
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
		public dynamic Muzzle;
		public dynamic SlowingFactor;
		public float Speed;
		public dynamic Trail;
		public static string GroundMaterial;
		public static string WaterMaterial;

		public bool DependenciesResolved(Cyrotor.Graphics.Fx.IFxManager arg0, uint arg1)
		{
			return default;
		}

		public UnityEngine.Vector3 HitPoint(bool arg0, float arg1, ref UnityEngine.Bounds arg2)
		{
			return default;
		}

		public UnityEngine.Vector3 HitPoint(float spread)
		{
			return default;
		}

		public Cyrotor.Graphics.Fx.FxEvolverMaterial Impact(int arg0, out ImpactOrientation arg1)
		{
			arg1 = default;
			return default;
		}

		public void LoadIFN(Cyrotor.Graphics.Fx.IFxManager arg0, uint arg1)
		{
		}

		public void UnloadIFN()
		{
		}
	}
}

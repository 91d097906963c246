// Stand-in for the game's terrain renderer ReductionSettings.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class ReductionSettings : UnityEngine.ScriptableObject
	{
		public enum Context
		{
			None = 0,
			Default = 1,
		}

		public static Cyrotor.Framework.Guid InstanceGuid = new Cyrotor.Framework.Guid("7d3b3d0e5c6a4f1e9a1f2c3b4d5e6f70");
		public static bool LogMissingReducedAssets;

		public Cyrotor.Graphics.TextureReduction.ReductionLevel GetMaterialReductionLevel(Context context)
		{
			return default;
		}
	}
}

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

		public static Cyrotor.Framework.Guid InstanceGuid = new Cyrotor.Framework.Guid("7c2e1d4f0a9b4c3d8e7f6a5b4c3d2e1f");
		public static bool LogMissingReducedAssets;

		public Cyrotor.Graphics.TextureReduction.ReductionLevel GetMaterialReductionLevel(Context context)
		{
			return default;
		}
	}
}

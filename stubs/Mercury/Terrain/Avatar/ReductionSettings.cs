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

		public static Cyrotor.Framework.Guid InstanceGuid;
		public static bool LogMissingReducedAssets;

		public Cyrotor.Graphics.TextureReduction.ReductionLevel GetMaterialReductionLevel(Context context)
		{
			return default;
		}
	}
}

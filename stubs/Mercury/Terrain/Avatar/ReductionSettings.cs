// Stand-in for the game's terrain renderer ReductionSettings.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class ReductionSettings
	{
		public enum Context
		{
			None = 0,
			Default = 1,
		}

		public static dynamic InstanceGuid;
		public static bool LogMissingReducedAssets;

		public dynamic GetMaterialReductionLevel(object arg0)
		{
			return default;
		}
	}
}

// Stand-in for the terrain renderer's per-hexagon visibility entry.
namespace Cyrotor.Mercury.Terrain.GPUType
{
	public struct VisibilityEntry
	{
		public static Cyrotor.Mercury.Terrain.GPUType.VisibilityEntry DefaultValue()
		{
			return default;
		}
	}
}

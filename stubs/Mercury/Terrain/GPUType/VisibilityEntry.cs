// Stand-in for the terrain renderer's per-hexagon visibility entry.
namespace Cyrotor.Mercury.Terrain.GPUType
{
	public struct VisibilityEntry
	{
		public uint VisibilityMask;

		public static VisibilityEntry DefaultValue()
		{
			return default(VisibilityEntry);
		}
	}
}

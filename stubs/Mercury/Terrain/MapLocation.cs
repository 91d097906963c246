// Stand-in for the terrain renderer's places a map can be stored in.
namespace Cyrotor.Mercury.Terrain
{
	public enum MapLocation
	{
		None = 0,
		AssetBundle = 1,
		ModsFolder = 2,
		LocalFolder = 3,
	}
}

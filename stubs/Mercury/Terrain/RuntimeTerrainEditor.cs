// Stand-in for the game's terrain renderer RuntimeTerrainEditor.
namespace Cyrotor.Mercury.Terrain
{
	public class RuntimeTerrainEditor
	{
	}
}

// Stand-in for the game's terrain renderer WorldFile.
namespace Cyrotor.Mercury.Terrain
{
	public class WorldFile
	{
	}
}

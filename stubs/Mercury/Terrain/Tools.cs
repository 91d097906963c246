// Stand-in for the game's terrain renderer Tools.
namespace Cyrotor.Mercury.Terrain
{
	public class Tools
	{
	}
}

// Stand-in for the game's terrain renderer DepictionMorph.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class DepictionMorph
	{
	}
}

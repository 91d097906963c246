// Stand-in for the game's terrain renderer HatchingInfo.
namespace Cyrotor.Mercury.Terrain
{
	public class HatchingInfo
	{
	}
}

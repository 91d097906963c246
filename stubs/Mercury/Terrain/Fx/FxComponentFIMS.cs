// Stand-in for the game's terrain renderer FxComponentFIMS.
namespace Cyrotor.Mercury.Terrain.Fx
{
	public class FxComponentFIMS
	{
	}
}

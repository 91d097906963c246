// Stand-in for the game's terrain renderer ReductionSettings.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class ReductionSettings
	{
	}
}

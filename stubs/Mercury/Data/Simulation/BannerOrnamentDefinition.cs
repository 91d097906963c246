// Stand-in for the game's data BannerOrnamentDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public struct BannerOrnamentDefinition
	{
	}
}

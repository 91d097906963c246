// Stand-in for the game's data RenderFeatures.
namespace Cyrotor.Mercury.Data
{
	public enum RenderFeatures
	{
		None = 0,
		CityTiles = 1,
		AllImprovementTierIcon = 2,
	}
}

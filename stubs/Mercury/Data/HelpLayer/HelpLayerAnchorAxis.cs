// Stand-in for the game's data HelpLayerAnchorAxis.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public enum HelpLayerAnchorAxis
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2,
	}
}

// Stand-in for the game's data HelpLayerAnchorSpecific.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public enum HelpLayerAnchorSpecific
	{
		None = 0,
		LayoutBottomCenter = 1,
		LayoutBottomLeft = 2,
		LayoutBottomRight = 3,
		LayoutCenter = 4,
		LayoutLeft = 5,
		LayoutRight = 6,
		LayoutTopCenter = 7,
		LayoutTopLeft = 8,
		LayoutTopRight = 9,
	}
}

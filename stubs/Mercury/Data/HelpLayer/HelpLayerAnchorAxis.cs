// Stand-in for the game's data HelpLayerAnchorAxis.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class HelpLayerAnchorAxis
	{
	}
}

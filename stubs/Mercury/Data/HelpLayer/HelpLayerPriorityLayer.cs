// Stand-in for the game's data HelpLayerPriorityLayer.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class HelpLayerPriorityLayer
	{
	}
}

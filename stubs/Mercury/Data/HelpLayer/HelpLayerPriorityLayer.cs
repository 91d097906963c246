// Stand-in for the game's data HelpLayerPriorityLayer.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public enum HelpLayerPriorityLayer
	{
		None = 0,

	}
}

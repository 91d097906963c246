// Stand-in for the game's data HelpLayerTags.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class HelpLayerTags
	{
	}
}

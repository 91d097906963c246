// Stand-in for the game's data HelpLayerHighlightDefinition.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class HelpLayerHighlightDefinition
	{
	}
}

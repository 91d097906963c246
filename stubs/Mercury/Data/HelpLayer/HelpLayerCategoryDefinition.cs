// Stand-in for the game's data HelpLayerCategoryDefinition.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class HelpLayerCategoryDefinition
	{
	}
}

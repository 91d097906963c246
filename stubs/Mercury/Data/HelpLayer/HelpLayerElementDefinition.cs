// Stand-in for the game's data HelpLayerElementDefinition.
namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class HelpLayerElementDefinition
	{
	}
}

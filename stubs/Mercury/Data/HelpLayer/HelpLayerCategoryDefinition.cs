// Stand-in for the game's data HelpLayerCategoryDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class HelpLayerCategoryDefinition : DatatableElement
	{
	}
}

// Stand-in for the game's data HelpLayerElementDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.HelpLayer
{
	public class HelpLayerElementDefinition : DatatableElement
	{
	}
}

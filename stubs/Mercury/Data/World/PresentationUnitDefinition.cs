// Stand-in for the game's data PresentationUnitDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class PresentationUnitDefinition : DatatableElement
	{
	}
}

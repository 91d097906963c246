// Stand-in for the game's data PresentationPawnAbstractDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class PresentationPawnAbstractDefinition : DatatableElement
	{
	}
}

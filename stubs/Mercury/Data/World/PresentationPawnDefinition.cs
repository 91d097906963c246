// Stand-in for the game's data PresentationPawnDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class PresentationPawnDefinition : DatatableElement
	{
	}
}

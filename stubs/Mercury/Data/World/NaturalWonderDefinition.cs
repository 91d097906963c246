// Stand-in for the game's data NaturalWonderDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.World
{
	public class NaturalWonderDefinition : DatatableElement
	{
	}
}

// Stand-in for the game's data ArtificialWonderDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class ArtificialWonderDefinition : DatatableElement
	{
	}
}

// Stand-in for the game's data CollectibleDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class CollectibleDefinition : DatatableElement
	{
	}
}

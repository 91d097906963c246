// Stand-in for the game's data ConstructibleDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class ConstructibleDefinition : DatatableElement
	{
	}
}

// Stand-in for the game's data InfrastructureBuiltNarratorDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class InfrastructureBuiltNarratorDefinition : DatatableElement
	{
	}
}

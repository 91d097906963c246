// Stand-in for the game's data FactionDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class FactionDefinition : DatatableElement
	{
	}
}

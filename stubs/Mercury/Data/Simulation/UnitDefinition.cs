// Stand-in for the game's data UnitDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class UnitDefinition : DatatableElement
	{
	}
}

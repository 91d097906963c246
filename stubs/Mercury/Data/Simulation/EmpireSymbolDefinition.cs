// Stand-in for the game's data EmpireSymbolDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class EmpireSymbolDefinition : DatatableElement
	{
	}
}

// Stand-in for the game's data EraDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class EraDefinition : DatatableElement
	{
	}
}

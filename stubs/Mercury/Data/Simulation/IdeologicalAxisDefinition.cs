// Stand-in for the game's data IdeologicalAxisDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class IdeologicalAxisDefinition : DatatableElement
	{
	}
}

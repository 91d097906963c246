// Stand-in for the game's data IdeologicalSectionDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class IdeologicalSectionDefinition : DatatableElement
	{
	}
}

// Stand-in for the game's data TechnologyDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class TechnologyDefinition : DatatableElement
	{
	}
}

// Stand-in for the game's data NarrativeEventDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarrativeEventDefinition : DatatableElement
	{
	}
}

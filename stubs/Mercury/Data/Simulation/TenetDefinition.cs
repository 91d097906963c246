// Stand-in for the game's data TenetDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class TenetDefinition : DatatableElement
	{
	}
}

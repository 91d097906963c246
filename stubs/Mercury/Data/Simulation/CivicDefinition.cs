// Stand-in for the game's data CivicDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class CivicDefinition : DatatableElement
	{
	}
}

// Stand-in for the game's data NationalProjectDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class NationalProjectDefinition : DatatableElement
	{
	}
}

// Stand-in for the game's data ConstructibleFamilyDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class ConstructibleFamilyDefinition : DatatableElement
	{
	}
}

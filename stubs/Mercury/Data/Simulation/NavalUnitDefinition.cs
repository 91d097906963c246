// Stand-in for the game's data NavalUnitDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class NavalUnitDefinition : UnitDefinition
	{
	}
}

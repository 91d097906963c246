// Stand-in for the game's data AirUnitDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class AirUnitDefinition : UnitDefinition
	{
	}
}

// Stand-in for the game's data EmpireWideConstructionDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class EmpireWideConstructionDefinition : ExtensionDistrictDefinition
	{
	}
}

// Stand-in for the game's data DistrictDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class DistrictDefinition : DatatableElement
	{
	}
}

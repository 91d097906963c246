// Stand-in for the game's data ExtensionDistrictDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class ExtensionDistrictDefinition : DatatableElement
	{
	}
}

// Stand-in for the game's data NavalTransportDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class NavalTransportDefinition : UnitDefinition
	{
		public Cyrotor.Mercury.Data.World.PresentationUnitDefinition PresentationUnitDefinition;
	}
}

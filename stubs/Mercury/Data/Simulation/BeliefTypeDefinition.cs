// Stand-in for the game's data definition of a type of belief.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class BeliefTypeDefinition : OdinDatatableElement
	{
		public Cyrotor.FixedPoint AmountOfExtraHoldValueToConvertTerritory;
	}
}

// Stand-in for the game's data NarratorCivicDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarratorCivicDefinition : OdinDatatableElement
	{
		public dynamic Choices;
		public string CivicName;
	}
}

// Stand-in for the game's data EraDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class EraDefinition : OdinDatatableElement
	{
		public int EraIndex;
		public Cyrotor.FixedPoint EraStarsCountEvolutionRequirement;
		public Cyrotor.Mercury.Data.Simulation.FactionTrait[] UpgradeTraits;

		public string XmlSerializableName => this.Name?.ToString();
	}
}

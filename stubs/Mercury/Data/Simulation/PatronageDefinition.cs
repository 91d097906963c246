// Stand-in for the game's data PatronageDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class PatronageDefinition : OdinDatatableElement
	{
		public enum PatronizeCurrency
		{
			None = 0,
			DiplomaticCurrency = 1,
			Influence = 2,
		}

		public Cyrotor.FixedPoint MaximumPatronGauge;
		public Cyrotor.Mercury.Data.Simulation.MinorPatronageGaugeLevel[] OrderedPatronageLevels;
	}
}

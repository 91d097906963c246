// Stand-in for the game's data CalendarDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class CalendarDefinition : OdinDatatableElement
	{
		public bool HasNegativeCase;
		public string Localization;
		public string LocalizationNegative;
		public struct Period
		{
			public int NumberOfTurns;

			public float YearsPerTurn;
		}

		public Period[] Periods;
		public float StartingDate;
		public bool UnsignedNegativeValue;
	}
}

// Stand-in for the game's data MinorFactionPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct MinorFactionPrerequisite
	{
		public enum MinorFactionConstraint
		{
			None = 0,
			AllMustPass = 1,
			MustBeACrisisFaction = 2,
			MustNotBeACrisisFaction = 3,
		}

		public MinorFactionConstraint SelectedMinorFactionConstraint;
		public Cyrotor.Mercury.Interop.MinorFactionStatuses[] StatusesConstraint;
	}
}

// Stand-in for the game's interop period of war or alliance kept in the empire statistics.
namespace Cyrotor.Mercury.Interop
{
	public struct EmpireRelationPeriod
	{
		public int OtherEmpireIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID OtherCapitalGUID;

		public int StartTurn;

		public int Duration;

		public bool IsValid
		{
			get
			{
				return this.OtherEmpireIndex >= 0;
			}
		}

		public int GetDuration(int currentTurn)
		{
			return this.Duration > 0 ? this.Duration : currentTurn - this.StartTurn;
		}

		public int PreviewDuration(int currentTurn)
		{
			return currentTurn - this.StartTurn;
		}
	}
}

// Stand-in for the game's data DiplomaticLogEntry.
namespace Cyrotor.Mercury.Data.AI
{
	public struct DiplomaticLogEntry
	{
		public Cyrotor.Mercury.Data.Simulation.DiplomaticAction DiplomaticParameter;
		public DiplomaticMoralInfluenceType InfluenceType;
		public int InitiatorEmpireIndex;
		public int InitiatorMoralDelta;
		public DiplomaticLogEntryType LogEntryType;
		public Cyrotor.Mercury.Simulation.TreatyType SecondaryParameter;
		public int TurnNumber;
	}
}

// Stand-in for the game's data DiplomacyPropertyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct DiplomacyPropertyPrerequisite
	{
		public enum Properties
		{
			None = 0,
			RelationSummaryState = 1,
			NumberOfLocalEmpireBadge = 2,
			NumberOfGrievancesAgainstEmpire = 3,
			NumberOfTradeWithOtherEmpire = 4,
			NumberOfActiveTradeWithOtherEmpire = 5,
			GetNumberOfDemandsOpenedByLocalEmpire = 6,
			DoLocalEmpireInitiatedTreaty = 7,
			RelationTreatyState = 8,
			RelationTreatyType = 9,
			LocalEmpireInitiatedAgreement = 10,
			RelationAgreementState = 11,
		}

		public Cyrotor.Mercury.Data.Simulation.Prerequisites.PropertyOperator Operator;
		public Properties Property;
		public Cyrotor.FixedPoint Value;
	}
}

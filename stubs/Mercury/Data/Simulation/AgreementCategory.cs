// Stand-in for the game's data AgreementCategory.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum AgreementCategory
	{
		INVALID = -1,
		None = -1,
		Military = 0,
		Economical = 1,
		Information = 2,
		Cultural = 3,
		MilitaryAgreementsCategory = Military,
		EconomicalAgreementsCategory = Economical,
		InformationAgreementsCategory = Information,
		CulturalAgreementsCategory = Cultural,
		War = Military,
		Maintenance = Economical,
		Research = Information,
		Influence = Cultural,
	}
}

// Stand-in for the game's data AgreementCategory.
namespace Cyrotor.Mercury.Data.Simulation
{
	[System.Flags]
	public enum AgreementCategory
	{
		None = 0,
		Research = 1 << 0,
		Maintenance = 1 << 1,
		Influence = 1 << 2,
		War = 1 << 3,
		INVALID = 1 << 4,
		CulturalAgreementsCategory = 1 << 5,
		EconomicalAgreementsCategory = 1 << 6,
		InformationAgreementsCategory = 1 << 7,
		MilitaryAgreementsCategory = 1 << 8,
		Military = 1 << 9,
		Economical = 1 << 10,
		Information = 1 << 11,
		Cultural = 1 << 12,
	}
}

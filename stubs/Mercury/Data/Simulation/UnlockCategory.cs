// Stand-in for the game's data UnlockCategory.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum UnlockCategory
	{
		None = 0,
		All = 1,
		Unknown = 2,
		Infrastructure = 3,
		Buildings = 4,
		Specializations = 5,
		Units = 6,
		Resources = 7,
		WonderStages = 8,
		CityStateFavors = 9,
		ResearchAgreements = 10,
		NamedAgreements = 11,
		Diplomacy = 12,
		DepartmentOfPlanificationAndDevelopment = 13,
	}
}

// Stand-in for the game's data DiplomaticGrievanceCategory.
namespace Cyrotor.Mercury.Data
{
	public enum DiplomaticGrievanceCategory
	{
		None = 0,
		Aggression = 1,
		Border = 2,
		Emancipation = 3,
		Ideology = 4,
		Intervention = 5,
		Religion = 6,
		Vassalization = 7,
		Diplomatic = 8,
		All_No_Indices = 9,
	}
}

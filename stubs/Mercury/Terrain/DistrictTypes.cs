// Stand-in for the game's terrain renderer DistrictTypes.
namespace Cyrotor.Mercury.Terrain
{
	public enum DistrictTypes
	{
		None = 0,
		City = 1,
		Central = 2,
		Rural = 3,
		Urban = 4,
		Exploitation = 5,
		Unknown = 6,
		Wonder = 7,
		Standard = 8,
		NationalProject = 9,
		Undefined = 10,
		Camp = 11,
		Religion = 12,
		AncientRuins = 13,
		CityCenter = 14,
	}
}

// Stand-in for the game's data DiplomaticBadge.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum DiplomaticBadge
	{
		None = 0,
		Monster = 1,
		Hero = 2,
		Pacifist = 3,
		Thief = 4,
		Warrior = 5,
		Merchant = 6,
		Count = 7,
		Integrity = 8,
		Honor = 9,
		Kindness = 10,
		Cruelty = 11,
		Pride = 12,
		Humility = 13,
	}
}

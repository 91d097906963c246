// Stand-in for the game's data UnitVoiceKey.
namespace Cyrotor.Mercury.Data.Audio
{
	public enum UnitVoiceKey
	{
		None = 0,
		DefuseBomb = 1,
		SquadronAirStrike = 2,
		ArtilleryStrike = 3,
		OnMoveTry = 4,
		OnMove = 5,
		OnAttack = 6,
		OnSiegeMove = 7,
		OnForestCut = 8,
		OnMoveToSettle = 9,
		OnMoveToSettleAsCapital = 10,
		OnRansackTry = 11,
		Tired = 12,
		Explore = 13,
		Defend = 14,
		Wake = 15,
		Sleep = 16,
		OrderDamagePlanet = 17,
		ActionInvalid = 18,
		ActionAttack = 19,
		ActionMoveAndAttack = 20,
		ActionMove = 21,
	}
}

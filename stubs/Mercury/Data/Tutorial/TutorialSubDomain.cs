// Stand-in for the game's data TutorialSubDomain.
namespace Cyrotor.Mercury.Data.Tutorial
{
	[System.Flags]
	public enum TutorialSubDomain
	{
		None = 0,
		ArmiesBattleScreenTabArmyView = 1 << 0,
		ArmiesBattleScreenTabAtWar1v1View = 1 << 1,
		ArmiesBattleScreenTabAtWarGlView = 1 << 2,
		DiplomacyScreenSelectCrisisPanel = 1 << 3,
		DiplomacyScreenSelectTradePanel = 1 << 4,
		StartOfGameBrowseFactions = 1 << 5,
		ImperialScreenNarrativeEventPopup = 1 << 6,
		ImperialScreenRevolutionEventPopup = 1 << 7,
		DiplomacyScreenRelation = 1 << 8,
		DiplomacyScreenTrade = 1 << 9,
		DiplomacyScreenTreaties = 1 << 10,
		DiplomacyScreenCrisis = 1 << 11,
		ArmyScreenInBattle = 1 << 12,
		ArmyScreenSupport = 1 << 13,
		ArmyScreenReinforcement = 1 << 14,
	}
}

// Stand-in for the game's data DebugControl.
namespace Cyrotor.Mercury.Data.AI
{
	[System.Flags]
	public enum DebugControl
	{
		None = 0,
		WantedTerritoryAnalysis = 1 << 0,
		TerritoryAnalysisType = 1 << 1,
		DiplomaticAnalysisType = 1 << 2,
		UpdatePresentationDebugger = 1 << 3,
		WantedDebugger = 1 << 4,
		DebuggerType = 1 << 5,
		SettlementRequestResult = 1 << 6,
		SettlementComputeOrderAtMax = 1 << 7,
		SettlementComputeOrder = 1 << 8,
		ArmyRequestResult = 1 << 9,
		TerritoryRequestResult = 1 << 10,
		CursorPosition = 1 << 11,
		LandUnit = 1 << 12,
		IncludeCloseBorder = 1 << 13,
		CanLostAtSea = 1 << 14,
		MilitaryRequestResult = 1 << 15,
		BattleActionToHighlight = 1 << 16,
		DiplomacyRequestResult = 1 << 17,
		DiplomaticAnalysisEmpireIndex = 1 << 18,
		WantedDiplomaticAnalaysis = 1 << 19,
		VisibilityRequestResult = 1 << 20,
	}
}

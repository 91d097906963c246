// Stand-in for the game's data InputAction: a named input action the client binds keys to.
namespace Cyrotor.Mercury.Data
{
	public struct InputAction
	{
		public string ActionId;

		public string ActionMapName;

		public bool IsMandatory;

		public InputAction(string actionMapName, string actionId, bool isMandatory)
		{
			this.ActionMapName = actionMapName;
			this.ActionId = actionId;
			this.IsMandatory = isMandatory;
		}

		public Cyrotor.StaticString ToActionName()
		{
			return new Cyrotor.StaticString(this.ActionId);
		}

		public static InputAction MandatoryOrEndTurn = new InputAction(string.Empty, "MandatoryOrEndTurn", false);
		public static InputAction SimulateLeftClick = new InputAction(string.Empty, "SimulateLeftClick", false);
		public static InputAction SimulateRightClickUI = new InputAction(string.Empty, "SimulateRightClickUI", false);
		public static InputAction SimulateRightClickGame = new InputAction(string.Empty, "SimulateRightClickGame", false);
		public static InputAction NextSelection = new InputAction(string.Empty, "NextSelection", false);
		public static InputAction PreviousSelection = new InputAction(string.Empty, "PreviousSelection", false);
		public static InputAction TogglePause = new InputAction(string.Empty, "TogglePause", false);
		public static InputAction RenameSelected = new InputAction(string.Empty, "RenameSelected", false);
		public static InputAction StartChatting = new InputAction(string.Empty, "StartChatting", false);
		public static InputAction CenterVirtualCursor = new InputAction(string.Empty, "CenterVirtualCursor", false);
		public static InputAction CameraZoomInButton = new InputAction(string.Empty, "CameraZoomInButton", false);
		public static InputAction CameraZoomOutButton = new InputAction(string.Empty, "CameraZoomOutButton", false);
		public static InputAction QuickSave = new InputAction(string.Empty, "QuickSave", false);
		public static InputAction QuickLoad = new InputAction(string.Empty, "QuickLoad", false);
		public static InputAction ShortcutEmpireScreen = new InputAction(string.Empty, "ShortcutEmpireScreen", false);
		public static InputAction ShortcutCultureScreen = new InputAction(string.Empty, "ShortcutCultureScreen", false);
		public static InputAction ShortcutTechnologyPanel = new InputAction(string.Empty, "ShortcutTechnologyPanel", false);
		public static InputAction ShortcutTechnologyScreen = new InputAction(string.Empty, "ShortcutTechnologyScreen", false);
		public static InputAction ShortcutSocietyPanel = new InputAction(string.Empty, "ShortcutSocietyPanel", false);
		public static InputAction ShortcutCivicScreen = new InputAction(string.Empty, "ShortcutCivicScreen", false);
		public static InputAction ShortcutReligionPanel = new InputAction(string.Empty, "ShortcutReligionPanel", false);
		public static InputAction ShortcutChangeReligionPanel = new InputAction(string.Empty, "ShortcutChangeReligionPanel", false);
		public static InputAction ShortcutTenetPanel = new InputAction(string.Empty, "ShortcutTenetPanel", false);
		public static InputAction ShortcutAllArmyScreen = new InputAction(string.Empty, "ShortcutAllArmyScreen", false);
		public static InputAction ShortcutAllSettlementScreen = new InputAction(string.Empty, "ShortcutAllSettlementScreen", false);
		public static InputAction ShortcutWonderScreen = new InputAction(string.Empty, "ShortcutWonderScreen", false);
		public static InputAction ShortcutEncyclopediaScreen = new InputAction(string.Empty, "ShortcutEncyclopediaScreen", false);
		public static InputAction ShortcutToggleFims = new InputAction(string.Empty, "ShortcutToggleFims", false);
		public static InputAction ShortcutToggleHex = new InputAction(string.Empty, "ShortcutToggleHex", false);
		public static InputAction ShortcutToggleIconicHexagones = new InputAction(string.Empty, "ShortcutToggleIconicHexagones", false);
		public static InputAction ShortcutNextArmy = new InputAction(string.Empty, "ShortcutNextArmy", false);
		public static InputAction ShortcutPreviousArmy = new InputAction(string.Empty, "ShortcutPreviousArmy", false);
		public static InputAction ShortcutNextSettlement = new InputAction(string.Empty, "ShortcutNextSettlement", false);
		public static InputAction ShortcutPreviousSettlement = new InputAction(string.Empty, "ShortcutPreviousSettlement", false);
		public static InputAction ShortcutMoveArmy = new InputAction(string.Empty, "ShortcutMoveArmy", false);
		public static InputAction ShortcutArmyAttack = new InputAction(string.Empty, "ShortcutArmyAttack", false);
		public static InputAction ShortcutArmyRansack = new InputAction(string.Empty, "ShortcutArmyRansack", false);
		public static InputAction ShortcutArmyCutForest = new InputAction(string.Empty, "ShortcutArmyCutForest", false);
		public static InputAction ShortcutToggleArmySleep = new InputAction(string.Empty, "ShortcutToggleArmySleep", false);
		public static InputAction ShortcutArmyClaimTerritory = new InputAction(string.Empty, "ShortcutArmyClaimTerritory", false);
		public static InputAction ShortcutToggleArmySkipOneTurn = new InputAction(string.Empty, "ShortcutToggleArmySkipOneTurn", false);
		public static InputAction ShortcutToggleArmyAutoExplore = new InputAction(string.Empty, "ShortcutToggleArmyAutoExplore", false);
		public static InputAction ShortcutToggleArmySleepUntilHealed = new InputAction(string.Empty, "ShortcutToggleArmySleepUntilHealed", false);
		public static InputAction ShortcutToggleSettlementOnlyBuildableDisplay = new InputAction(string.Empty, "ShortcutToggleSettlementOnlyBuildableDisplay", false);
		public static InputAction ShortcutToggleSettlementBuyout = new InputAction(string.Empty, "ShortcutToggleSettlementBuyout", false);
		public static InputAction ShortcutToggleSettlementListDisplay = new InputAction(string.Empty, "ShortcutToggleSettlementListDisplay", false);
		public static InputAction ShortcutBattleEndRound = new InputAction(string.Empty, "ShortcutBattleEndRound", false);
		public static InputAction ToggleUIVisibility = new InputAction(string.Empty, "ToggleUIVisibility", false);
		public static InputAction ToggleTooltipsVisibility = new InputAction(string.Empty, "ToggleTooltipsVisibility", false);
		public static InputAction ToggleHelpLayer = new InputAction(string.Empty, "ToggleHelpLayer", false);
		public static InputAction ShortcutToggleHelpLayer = new InputAction(string.Empty, "ShortcutToggleHelpLayer", false);
		public static InputAction BlinkUp = new InputAction(string.Empty, "BlinkUp", false);
		public static InputAction BlinkDown = new InputAction(string.Empty, "BlinkDown", false);
		public static InputAction PauseScrolling = new InputAction(string.Empty, "PauseScrolling", false);
		public static InputAction ActivateOrSelect = new InputAction(string.Empty, "ActivateOrSelect", false);
		public static InputAction CancelOrExit = new InputAction(string.Empty, "CancelOrExit", false);
		public static InputAction CameraPanFrontAndBackAxisPositive = new InputAction(string.Empty, "CameraPanFrontAndBackAxisPositive", false);
		public static InputAction CameraPanFrontAndBackAxisNegative = new InputAction(string.Empty, "CameraPanFrontAndBackAxisNegative", false);
		public static InputAction CameraPanRightAndLeftAxisPositive = new InputAction(string.Empty, "CameraPanRightAndLeftAxisPositive", false);
		public static InputAction CameraPanRightAndLeftAxisNegative = new InputAction(string.Empty, "CameraPanRightAndLeftAxisNegative", false);
		public static InputAction CameraUpAndDownAxisPositive = new InputAction(string.Empty, "CameraUpAndDownAxisPositive", false);
		public static InputAction CameraUpAndDownAxisNegative = new InputAction(string.Empty, "CameraUpAndDownAxisNegative", false);
		public static InputAction CameraZoomInAxisPositive = new InputAction(string.Empty, "CameraZoomInAxisPositive", false);
		public static InputAction MultiSelectionCtrlBehaviorInputAction = new InputAction(string.Empty, "MultiSelectionCtrlBehaviorInputAction", false);
		public static InputAction MultiSelectionShiftBehaviorInputAction = new InputAction(string.Empty, "MultiSelectionShiftBehaviorInputAction", false);
		public static InputAction CameraZoomOutAxisPositive = new InputAction(string.Empty, "CameraZoomOutAxisPositive", false);
		public static InputAction CameraRotateRightAndLeftAxisPositive = new InputAction(string.Empty, "CameraRotateRightAndLeftAxisPositive", false);
		public static InputAction CameraRotateRightAndLeftAxisNegative = new InputAction(string.Empty, "CameraRotateRightAndLeftAxisNegative", false);

		public static Cyrotor.Mercury.Data.InputAction None;

		public static bool operator ==(InputAction left, InputAction right)
		{
			return left.ActionMapName == right.ActionMapName && left.ActionId == right.ActionId;
		}

		public static bool operator !=(InputAction left, InputAction right)
		{
			return !(left == right);
		}

		public override bool Equals(object obj)
		{
			return obj is InputAction other && this == other;
		}

		public override int GetHashCode()
		{
			return (this.ActionMapName + ";" + this.ActionId).GetHashCode();
		}
	}
}

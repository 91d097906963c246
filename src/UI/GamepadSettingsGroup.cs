/*
 * Builds the gamepad page of the controls settings. Each time the panel begins to show, it hooks
 * the reset button and passes a fixed sequence of input actions to AddGamepadBinder, choosing one
 * of two help-layer actions by accessibility version. Hiding unhooks the reset button again. The
 * reset runs only after the player confirms it in a modal dialog, which then calls the inherited
 * ResetBindingsToDefault.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data;
using Cyrotor.UI.Interactables;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Adds no state of its own; the reset button and AddGamepadBinder are inherited from
	/// ControlsSettingsGroup rather than declared here.
	/// </summary>
	public class GamepadSettingsGroup : ControlsSettingsGroup
	{
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Subscribed on every show and removed in OnBeginHide; without that pairing, repeated
			// show and hide cycles would stack handlers and open several confirmation dialogs per
			// click.
			this.resetToDefaultButton.LeftClick += this.ResetToDefaultButton_LeftClick;
			// The actions are passed in this exact order, so reordering these calls changes the
			// order in which AddGamepadBinder receives them.
			AddGamepadBinder(InputAction.SimulateLeftClick);
			AddGamepadBinder(InputAction.SimulateRightClickUI);
			AddGamepadBinder(InputAction.SimulateRightClickGame);
			AddGamepadBinder(InputAction.MandatoryOrEndTurn);
			AddGamepadBinder(InputAction.NextSelection);
			AddGamepadBinder(InputAction.PreviousSelection);
			AddGamepadBinder(InputAction.TogglePause);
			AddGamepadBinder(InputAction.RenameSelected);
			AddGamepadBinder(InputAction.StartChatting);
			AddGamepadBinder(InputAction.CenterVirtualCursor);
			AddGamepadBinder(InputAction.CameraZoomInButton);
			AddGamepadBinder(InputAction.CameraZoomOutButton);
			AddGamepadBinder(InputAction.QuickSave);
			AddGamepadBinder(InputAction.QuickLoad);
			AddGamepadBinder(InputAction.ShortcutEmpireScreen);
			AddGamepadBinder(InputAction.ShortcutCultureScreen);
			AddGamepadBinder(InputAction.ShortcutTechnologyPanel);
			AddGamepadBinder(InputAction.ShortcutTechnologyScreen);
			AddGamepadBinder(InputAction.ShortcutSocietyPanel);
			AddGamepadBinder(InputAction.ShortcutCivicScreen);
			AddGamepadBinder(InputAction.ShortcutReligionPanel);
			AddGamepadBinder(InputAction.ShortcutChangeReligionPanel);
			AddGamepadBinder(InputAction.ShortcutTenetPanel);
			AddGamepadBinder(InputAction.ShortcutAllArmyScreen);
			AddGamepadBinder(InputAction.ShortcutAllSettlementScreen);
			AddGamepadBinder(InputAction.ShortcutWonderScreen);
			AddGamepadBinder(InputAction.ShortcutEncyclopediaScreen);
			AddGamepadBinder(InputAction.ShortcutToggleFims);
			AddGamepadBinder(InputAction.ShortcutToggleHex);
			AddGamepadBinder(InputAction.ShortcutToggleIconicHexagones);
			AddGamepadBinder(InputAction.ShortcutNextArmy);
			AddGamepadBinder(InputAction.ShortcutPreviousArmy);
			AddGamepadBinder(InputAction.ShortcutNextSettlement);
			AddGamepadBinder(InputAction.ShortcutPreviousSettlement);
			AddGamepadBinder(InputAction.ShortcutMoveArmy);
			AddGamepadBinder(InputAction.ShortcutArmyAttack);
			AddGamepadBinder(InputAction.ShortcutArmyRansack);
			AddGamepadBinder(InputAction.ShortcutArmyCutForest);
			AddGamepadBinder(InputAction.ShortcutToggleArmySleep);
			AddGamepadBinder(InputAction.ShortcutArmyClaimTerritory);
			AddGamepadBinder(InputAction.ShortcutToggleArmySkipOneTurn);
			AddGamepadBinder(InputAction.ShortcutToggleArmyAutoExplore);
			AddGamepadBinder(InputAction.ShortcutToggleArmySleepUntilHealed);
			AddGamepadBinder(InputAction.ShortcutToggleSettlementOnlyBuildableDisplay);
			AddGamepadBinder(InputAction.ShortcutToggleSettlementBuyout);
			AddGamepadBinder(InputAction.ShortcutToggleSettlementListDisplay);
			AddGamepadBinder(InputAction.ShortcutBattleEndRound);
			AddGamepadBinder(InputAction.ToggleUIVisibility);
			AddGamepadBinder(InputAction.ToggleTooltipsVisibility);
			// Exactly one help-layer action is bound: ToggleHelpLayer while the accessibility
			// version is below Update3, and ShortcutToggleHelpLayer from Update3 on.
			if (Application.Version.Accessibility < Application.AccessibilityVersion.Update3)
			{
				AddGamepadBinder(InputAction.ToggleHelpLayer);
			}
			else
			{
				AddGamepadBinder(InputAction.ShortcutToggleHelpLayer);
			}
			AddGamepadBinder(InputAction.BlinkUp);
			AddGamepadBinder(InputAction.BlinkDown);
			AddGamepadBinder(InputAction.PauseScrolling);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			// Mirrors the subscription in OnBeginShow, so the handler is attached only while the
			// panel is shown.
			this.resetToDefaultButton.LeftClick -= this.ResetToDefaultButton_LeftClick;
		}

		/// <summary>
		/// Opens a two-button confirmation instead of resetting directly. Cancel carries no action
		/// and is flagged as the dismiss choice, while Ok carries ResetBindingsToDefault, so the
		/// bindings change only when Ok is chosen.
		/// </summary>
		private void ResetToDefaultButton_LeftClick(IUIButton button)
		{
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message
			{
				Title = "%SystemSettingGamepadResetToDefaultMessageBoxConfirmationTitle",
				Description = "%SystemSettingGamepadResetToDefaultMessageBoxConfirmationDescription",
				Buttons = new MessageBoxButton.Data[]
				{
					new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, true),
					new MessageBoxButton.Data(MessageBox.Choice.Ok, ResetBindingsToDefault, false)
				}
			});
		}
	}
}

/*
 * Builds the mouse and keyboard page of the controls settings by adding one binder row per input
 * action each time the group begins to show. The rows appear in the order of the calls below. The
 * first two rows are shown locked, with a failure reason, so those two actions cannot be rebound
 * here. The reset button's click handler is attached on show and detached on hide. That handler
 * opens a confirmation dialog, and only the Ok choice runs the inherited reset of all bindings.
 */
using static Cyrotor.Framework.Application;
using Cyrotor.Framework.Input;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class MouseKeyboardSettingsGroup : ControlsSettingsGroup
	{
		protected override void OnBeginShow(bool instant)
		{
			// The base show runs first, so anything it prepares is ready before this group adds
			// its rows and hooks the button.
			base.OnBeginShow(instant);
			// This subscription is paired with the unsubscribe in OnBeginHide. Without that
			// pairing, each show would stack another handler and a single click would open several
			// dialogs.
			resetToDefaultButton.LeftClick += ResetToDefaultButton_LeftClick;
			// Passing false locks the row. SetInteractive records the NotRebindable flag, so the
			// row's tooltip lists a failure explaining why the key cannot be changed.
			AddMouseKeyboardBinder(InputAction.ActivateOrSelect).SetInteractive(value: false, UIFailureFlags.NotRebindable);
			AddMouseKeyboardBinder(InputAction.CancelOrExit).SetInteractive(value: false, UIFailureFlags.NotRebindable);
			AddMouseKeyboardBinder(InputAction.CameraPanFrontAndBackAxisPositive);
			AddMouseKeyboardBinder(InputAction.CameraPanFrontAndBackAxisNegative);
			AddMouseKeyboardBinder(InputAction.CameraPanRightAndLeftAxisPositive);
			AddMouseKeyboardBinder(InputAction.CameraPanRightAndLeftAxisNegative);
			AddMouseKeyboardBinder(InputAction.CameraUpAndDownAxisPositive);
			AddMouseKeyboardBinder(InputAction.CameraUpAndDownAxisNegative);
			AddMouseKeyboardBinder(InputAction.CameraZoomInAxisPositive);
			AddMouseKeyboardBinder(InputAction.CameraZoomOutAxisPositive);
			AddMouseKeyboardBinder(InputAction.CameraRotateRightAndLeftAxisPositive);
			AddMouseKeyboardBinder(InputAction.CameraRotateRightAndLeftAxisNegative);
			AddMouseKeyboardBinder(InputAction.MandatoryOrEndTurn);
			AddMouseKeyboardBinder(InputAction.TogglePause);
			AddMouseKeyboardBinder(InputAction.StartChatting);
			AddMouseKeyboardBinder(InputAction.ShortcutEmpireScreen);
			AddMouseKeyboardBinder(InputAction.ShortcutCultureScreen);
			AddMouseKeyboardBinder(InputAction.ShortcutTechnologyPanel);
			AddMouseKeyboardBinder(InputAction.ShortcutTechnologyScreen);
			AddMouseKeyboardBinder(InputAction.ShortcutSocietyPanel);
			AddMouseKeyboardBinder(InputAction.ShortcutCivicScreen);
			AddMouseKeyboardBinder(InputAction.ShortcutReligionPanel);
			AddMouseKeyboardBinder(InputAction.ShortcutChangeReligionPanel);
			AddMouseKeyboardBinder(InputAction.ShortcutTenetPanel);
			AddMouseKeyboardBinder(InputAction.ShortcutAllArmyScreen);
			AddMouseKeyboardBinder(InputAction.ShortcutAllSettlementScreen);
			AddMouseKeyboardBinder(InputAction.ShortcutWonderScreen);
			AddMouseKeyboardBinder(InputAction.ShortcutEncyclopediaScreen);
			AddMouseKeyboardBinder(InputAction.ShortcutToggleFims);
			AddMouseKeyboardBinder(InputAction.ShortcutToggleHex);
			AddMouseKeyboardBinder(InputAction.ShortcutToggleIconicHexagones);
			AddMouseKeyboardBinder(InputAction.ShortcutNextArmy);
			AddMouseKeyboardBinder(InputAction.ShortcutPreviousArmy);
			AddMouseKeyboardBinder(InputAction.ShortcutNextSettlement);
			AddMouseKeyboardBinder(InputAction.ShortcutPreviousSettlement);
			AddMouseKeyboardBinder(InputAction.ShortcutMoveArmy);
			AddMouseKeyboardBinder(InputAction.ShortcutArmyAttack);
			AddMouseKeyboardBinder(InputAction.ShortcutArmyRansack);
			AddMouseKeyboardBinder(InputAction.ShortcutArmyCutForest);
			AddMouseKeyboardBinder(InputAction.ShortcutToggleArmySleep);
			AddMouseKeyboardBinder(InputAction.ShortcutArmyClaimTerritory);
			AddMouseKeyboardBinder(InputAction.ShortcutToggleArmySkipOneTurn);
			AddMouseKeyboardBinder(InputAction.ShortcutToggleArmyAutoExplore);
			AddMouseKeyboardBinder(InputAction.ShortcutToggleArmySleepUntilHealed);
			AddMouseKeyboardBinder(InputAction.ShortcutToggleSettlementOnlyBuildableDisplay);
			AddMouseKeyboardBinder(InputAction.ShortcutToggleSettlementBuyout);
			AddMouseKeyboardBinder(InputAction.ShortcutToggleSettlementListDisplay);
			AddMouseKeyboardBinder(InputAction.ShortcutBattleEndRound);
			AddMouseKeyboardBinder(InputAction.QuickSave);
			AddMouseKeyboardBinder(InputAction.QuickLoad);
			AddMouseKeyboardBinder(InputAction.ToggleUIVisibility);
			AddMouseKeyboardBinder(InputAction.ToggleTooltipsVisibility);
			// Only one of the two help-layer actions is listed, and the accessibility level of the
			// running version decides which one.
			if (Version.Accessibility < VersionAccessibility.Explorer)
			{
				AddMouseKeyboardBinder(InputAction.ToggleHelpLayer);
			}
			else
			{
				AddMouseKeyboardBinder(InputAction.ShortcutToggleHelpLayer);
			}
			AddMouseKeyboardBinder(InputAction.BlinkUp);
			AddMouseKeyboardBinder(InputAction.BlinkDown);
			AddMouseKeyboardBinder(InputAction.PauseScrolling);
		}

		/// <summary>
		/// Mirrors OnBeginShow by removing the reset handler, so a hidden group no longer reacts to
		/// the button.
		/// </summary>
		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			resetToDefaultButton.LeftClick -= ResetToDefaultButton_LeftClick;
		}

		private void ResetToDefaultButton_LeftClick(IUIButton obj)
		{
			// The %-prefixed strings are localization keys, the same form that other setting items
			// pass to the localization service. Cancel has no callback, so choosing it only closes
			// the dialog. Ok calls ResetBindingsToDefault.
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message
			{
				Title = "%SystemSettingMouseKeyboardResetToDefaultMessageBoxConfirmationTitle",
				Description = "%SystemSettingMouseKeyboardResetToDefaultMessageBoxConfirmationDescription",
				Buttons = new MessageBoxButton.Data[2]
				{
					new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, true),
					new MessageBoxButton.Data(MessageBox.Choice.Ok, ResetBindingsToDefault, false)
				}
			});
		}
	}
}

/*
 * The gamepad column of a key binder. Its toggle starts a gamepad rebind, and while that rebind is
 * active it forwards only joystick button presses and releases to the shared rebind logic. The
 * label shows the action's gamepad symbol. Reset writes the default joystick key back as an
 * override with no modifiers, then refreshes the row.
 */
using Cyrotor.Framework.Input;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class SettingGamepadBinder : SettingKeyBinder
	{
		[SerializeField]
		private UIToggle gamepadKeyToggle;

		[SerializeField]
		private UILabel gamepadKeyLabel;

		/// <summary>
		/// The clear button for the binding is placed under the gamepad toggle.
		/// </summary>
		protected override Transform KeyBindingClearButtonParent => ((Component)gamepadKeyToggle).transform;

		public override void RefreshLabels(ActionMapDefinition.KeyBinding keyBinding)
		{
			gamepadKeyLabel.Text = InputUtils.GetActionSymbol(keyBinding);
		}

		public override void ResetToDefault()
		{
			ActionMapDefinition.KeyBinding defaultKeyBinding = InputUtils.GetDefaultKeyBinding(inputAction);
			// Default modifiers are used because gamepad bindings here carry none. Only the
			// joystick key code of the default binding is applied.
			InputUtils.OverrideKeyBinding(new Rebinding
			{
				Action = inputAction,
				KeyCode = defaultKeyBinding.JoystickKeyCode,
				Modifiers = default(Modifiers),
				Type = BindingType.Gamepad
			});
			Refresh();
		}

		protected override void Load()
		{
			((UIBehaviour)gamepadKeyToggle).LoadIfNecessary();
			base.Load();
			gamepadKeyToggle.Switch += GamepadKeyToggle_Switch;
			((UIControl)gamepadKeyToggle).KeyDown += GamepadKeyToggle_KeyDown;
			((UIControl)gamepadKeyToggle).KeyUp += GamepadKeyToggle_KeyUp;
		}

		protected override void Unload()
		{
			gamepadKeyToggle.Switch -= GamepadKeyToggle_Switch;
			((UIControl)gamepadKeyToggle).KeyDown -= GamepadKeyToggle_KeyDown;
			((UIControl)gamepadKeyToggle).KeyUp -= GamepadKeyToggle_KeyUp;
			base.Unload();
		}

		private void GamepadKeyToggle_Switch(IUIToggle toggle, bool state)
		{
			// A rebind starts on either toggle state, because the state value is not read.
			StartRebinding(BindingType.Gamepad, gamepadKeyToggle, gamepadKeyLabel);
		}

		private void GamepadKeyToggle_KeyDown(IUIControl control, KeyCode keyCode)
		{
			// Events from other controls are ignored. In Unity's KeyCode order, every code from
			// JoystickButton0 up is a joystick button, so keyboard and mouse codes below it are
			// filtered out.
			if (!(currentToggle != control) && keyCode >= KeyCode.JoystickButton0)
			{
				OnKeyDown(keyCode);
			}
		}

		private void GamepadKeyToggle_KeyUp(IUIControl control, KeyCode keyCode)
		{
			if (!(currentToggle != control) && keyCode >= KeyCode.JoystickButton0)
			{
				OnKeyUp(keyCode);
			}
		}
	}
}

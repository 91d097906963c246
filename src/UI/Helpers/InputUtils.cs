using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Mercury.Data;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Helpers
{
	/// <summary>
	/// Input helpers of the UI: the state of the modifier keys and of the mouse, the key bindings
	/// of the input actions (with the player's rebindings) and the symbols that show them in
	/// texts. InitializeStatics caches the input services; until then, and after ReleaseStatics,
	/// the mouse reads as not pressed and the input device as unknown.
	/// </summary>
	public static class InputUtils
	{
		/// <summary>
		/// Name of the fourth gamepad axis (the right stick, horizontally).
		/// </summary>
		public const string JoystickAxis4 = "JoystickAxis4";

		/// <summary>
		/// Name of the fifth gamepad axis (the right stick, vertically).
		/// </summary>
		public const string JoystickAxis5 = "JoystickAxis5";

		private static IInputService inputService;

		private static IDetectInputTypeService detectInputTypeService;

		private static readonly Dictionary<InputAction, ActionMapDefinition.KeyBinding> keyBindingOverrides = new Dictionary<InputAction, ActionMapDefinition.KeyBinding>();

		/// <summary>
		/// Caches the input services.
		/// </summary>
		public static void InitializeStatics()
		{
			InputUtils.inputService = Services.GetService<IInputService>();
			InputUtils.detectInputTypeService = Services.GetService<IDetectInputTypeService>();
		}

		/// <summary>
		/// Drops the input services and the rebindings made in this session.
		/// </summary>
		public static void ReleaseStatics()
		{
			InputUtils.inputService = null;
			InputUtils.detectInputTypeService = null;
			InputUtils.keyBindingOverrides.Clear();
		}

		/// <summary>
		/// The input device the player used last.
		/// </summary>
		public static InputType CurrentInputDevice()
		{
			return (InputUtils.detectInputTypeService != null) ? InputUtils.detectInputTypeService.GetLastInputType() : InputType.None;
		}

		/// <summary>
		/// Whether a control key is held.
		/// </summary>
		public static bool IsCtrlPressed()
		{
			return UnityEngine.Input.GetKey(KeyCode.LeftControl) || UnityEngine.Input.GetKey(KeyCode.RightControl);
		}

		/// <summary>
		/// Whether a shift key is held.
		/// </summary>
		public static bool IsShiftPressed()
		{
			return UnityEngine.Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey(KeyCode.RightShift);
		}

		/// <summary>
		/// Whether an alt key is held.
		/// </summary>
		public static bool IsAltPressed()
		{
			return UnityEngine.Input.GetKey(KeyCode.LeftAlt) || UnityEngine.Input.GetKey(KeyCode.RightAlt);
		}

		/// <summary>
		/// Whether the mouse button went down in this frame.
		/// </summary>
		public static bool IsMouseButtonDown(Cyrotor.Framework.Input.MouseButton mouseButton)
		{
			return InputUtils.inputService != null && InputUtils.inputService.GetMouseButtonDown(mouseButton);
		}

		/// <summary>
		/// Whether the key is a modifier key (control, shift, alt, command or windows).
		/// </summary>
		public static bool IsModifier(KeyCode keyCode)
		{
			switch (keyCode)
			{
			case KeyCode.LeftControl:
			case KeyCode.RightControl:
			case KeyCode.LeftShift:
			case KeyCode.RightShift:
			case KeyCode.LeftAlt:
			case KeyCode.RightAlt:
			case KeyCode.LeftCommand:
			case KeyCode.RightCommand:
			case KeyCode.LeftWindows:
			case KeyCode.RightWindows:
				return true;
			default:
				return false;
			}
		}

		/// <summary>
		/// The mouse position in the standardized coordinates of the main UI view: the screen
		/// position scaled to the view, with the vertical axis pointing down.
		/// </summary>
		public static Vector2 GetUIGlobalMousePosition()
		{
			Vector3 mousePosition = UnityEngine.Input.mousePosition;
			UIHierarchyManager hierarchyManager = UIHierarchyManager.Instance;
			if (hierarchyManager == null || hierarchyManager.MainFullscreenView == null || Screen.width <= 0 || Screen.height <= 0)
			{
				return new Vector2(mousePosition.x, mousePosition.y);
			}
			Rect standardizedRect = hierarchyManager.MainFullscreenView.StandardizedRect;
			float x = standardizedRect.xMin + mousePosition.x / Screen.width * standardizedRect.width;
			float y = standardizedRect.yMin + (1f - mousePosition.y / Screen.height) * standardizedRect.height;
			return new Vector2(x, y);
		}

		/// <summary>
		/// The key binding of an input action: the player's rebinding if any, else the default
		/// one.
		/// </summary>
		public static ActionMapDefinition.KeyBinding GetKeyBinding(InputAction inputAction)
		{
			ActionMapDefinition.KeyBinding keyBinding;
			if (InputUtils.keyBindingOverrides.TryGetValue(inputAction, out keyBinding))
			{
				return keyBinding;
			}
			return InputUtils.GetDefaultKeyBinding(inputAction);
		}

		/// <summary>
		/// The default key binding of an input action. No action map is loaded in this build, so
		/// the default binding is empty.
		/// </summary>
		public static ActionMapDefinition.KeyBinding GetDefaultKeyBinding(InputAction inputAction)
		{
			return default(ActionMapDefinition.KeyBinding);
		}

		/// <summary>
		/// Applies a rebinding: the primary, secondary or gamepad key of the action becomes the
		/// rebinding's key.
		/// </summary>
		public static void OverrideKeyBinding(Rebinding rebinding)
		{
			ActionMapDefinition.KeyBinding keyBinding = InputUtils.GetKeyBinding(rebinding.Action);
			if ((rebinding.Type & BindingType.Primary) != BindingType.None)
			{
				keyBinding.KeyCode = rebinding.KeyCode;
			}
			if ((rebinding.Type & BindingType.Secondary) != BindingType.None)
			{
				keyBinding.AltKeyCode = rebinding.KeyCode;
			}
			if ((rebinding.Type & BindingType.Gamepad) != BindingType.None)
			{
				keyBinding.JoystickKeyCode = rebinding.KeyCode;
			}
			InputUtils.keyBindingOverrides[rebinding.Action] = keyBinding;
		}

		/// <summary>
		/// Finds the other actions already bound to the rebinding's key and adds, for each, the
		/// rebinding that clears it. Returns whether any was found.
		/// </summary>
		public static bool TryGetDuplicateKeyBindings(Rebinding rebinding, ref List<Rebinding> duplicateResettingRebindings)
		{
			if (duplicateResettingRebindings == null)
			{
				duplicateResettingRebindings = new List<Rebinding>();
			}
			duplicateResettingRebindings.Clear();
			if (rebinding.KeyCode == KeyCode.None)
			{
				return false;
			}
			foreach (KeyValuePair<InputAction, ActionMapDefinition.KeyBinding> pair in InputUtils.keyBindingOverrides)
			{
				if (EqualityComparer<InputAction>.Default.Equals(pair.Key, rebinding.Action))
				{
					continue;
				}
				BindingType duplicateType = BindingType.None;
				if (pair.Value.KeyCode == rebinding.KeyCode)
				{
					duplicateType |= BindingType.Primary;
				}
				if (pair.Value.AltKeyCode == rebinding.KeyCode)
				{
					duplicateType |= BindingType.Secondary;
				}
				if (pair.Value.JoystickKeyCode == rebinding.KeyCode)
				{
					duplicateType |= BindingType.Gamepad;
				}
				if (duplicateType != BindingType.None)
				{
					duplicateResettingRebindings.Add(new Rebinding
					{
						Action = pair.Key,
						Type = duplicateType,
						KeyCode = KeyCode.None,
						Modifiers = default(Modifiers)
					});
				}
			}
			return duplicateResettingRebindings.Count > 0;
		}

		/// <summary>
		/// Writes a key with its modifiers, as "Ctrl + Shift + A".
		/// </summary>
		public static string LocalizeKeyCombination(KeyCode keyCode, Modifiers modifiers)
		{
			string text = string.Empty;
			if ((modifiers & Modifiers.Control) != 0)
			{
				text += "Ctrl + ";
			}
			if ((modifiers & Modifiers.Shift) != 0)
			{
				text += "Shift + ";
			}
			if ((modifiers & Modifiers.Alt) != 0)
			{
				text += "Alt + ";
			}
			if ((modifiers & Modifiers.Command) != 0)
			{
				text += "Cmd + ";
			}
			if ((modifiers & Modifiers.Windows) != 0)
			{
				text += "Win + ";
			}
			return text + keyCode.ToString();
		}

		/// <summary>
		/// The symbol that shows a key binding in a text: its gamepad key when a gamepad is used,
		/// its primary key otherwise.
		/// </summary>
		public static string GetActionSymbol(ActionMapDefinition.KeyBinding keyBinding)
		{
			KeyCode keyCode = (InputUtils.CurrentInputDevice() != InputType.None && keyBinding.JoystickKeyCode != KeyCode.None) ? keyBinding.JoystickKeyCode : keyBinding.KeyCode;
			return keyCode.GetKeyCodeSymbol();
		}

		/// <summary>
		/// The symbol that shows a key in a text.
		/// </summary>
		public static string GetKeyCodeSymbol(this KeyCode keyCode)
		{
			return "[" + keyCode.ToString() + "]";
		}

		/// <summary>
		/// The symbol of the key bound to an input action.
		/// </summary>
		public static string GetActionSymbol(InputAction inputAction)
		{
			return InputUtils.GetActionSymbol(InputUtils.GetKeyBinding(inputAction));
		}

		/// <summary>
		/// The symbol of a gamepad axis.
		/// </summary>
		public static string GetGamepadAxisSymbol(string axisName, InputType inputType)
		{
			return "[" + axisName + "]";
		}

		/// <summary>
		/// The symbol of the key that activates or selects.
		/// </summary>
		public static string GetActivateOrSelectSymbol()
		{
			return InputUtils.GetActionSymbol(InputAction.ActivateOrSelect);
		}

		/// <summary>
		/// The symbol of the key that cancels or leaves (the right click of the game).
		/// </summary>
		public static string GetCancelOrExitSymbol()
		{
			return InputUtils.GetActionSymbol(InputAction.SimulateRightClickGame);
		}

		/// <summary>
		/// The symbol of the shortcut that orders the selected army to move.
		/// </summary>
		public static string GetArmyShortcutActionSymbol()
		{
			return InputUtils.GetActionSymbol(InputAction.ShortcutMoveArmy);
		}
	}
}

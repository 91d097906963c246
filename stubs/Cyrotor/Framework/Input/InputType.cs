// Stand-in for the framework's input device families.
namespace Cyrotor.Framework.Input
{
	public enum InputType
	{
		None,
		KeyboardMouse,
		MouseKeyboard,
		MouseAndKeyboard,
		Gamepad,
		GamePad,
		GamepadGeneric,
		GamepadXbox360,
		GamepadXboxOne,
		GamepadDualShock4,
		Xbox,
		Xbox360,
		XboxOne,
		DualShock4,
		PlayStation,
		SwitchPro,
		Steam,
		Stream,
		Touch,
		CustomSchema,
		Any
	}
}

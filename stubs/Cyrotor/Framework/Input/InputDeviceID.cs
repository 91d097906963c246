// Stand-in for the framework's input device identifiers.
namespace Cyrotor.Framework.Input
{
	public enum InputDeviceID
	{
		None,
		Keyboard,
		Keyboard1,
		Mouse,
		Mouse2,
		Gamepad,
		Gamepad0,
		Touch
	}
}

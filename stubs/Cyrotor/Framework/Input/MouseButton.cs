// Stand-in for the framework's mouse buttons.
namespace Cyrotor.Framework.Input
{
	public enum MouseButton
	{
		None = -1,
		Left = 0,
		LeftButton = 0,
		Right = 1,
		Middle = 2,
		MiddleButton = 2,
		Length = 3
	}
}

// Stand-in for the maker's UI mouse button enum.
namespace Cyrotor.UI
{
	public enum MouseButton
	{
		None = -1,
		Left = 0,
		Right = 1,
		Middle = 2,
	}
}

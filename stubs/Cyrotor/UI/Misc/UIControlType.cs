// Stand-in for the maker's UI control type enum.
namespace Cyrotor.UI
{
	public enum UIControlType
	{
		Button,
		Toggles,
		TextField,
		Slider,
		DropList,
	}
}

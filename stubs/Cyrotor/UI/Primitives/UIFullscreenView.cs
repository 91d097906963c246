// Stand-in for the maker's UI view that covers the whole screen.
namespace Cyrotor.UI
{
	public class UIFullscreenView : UIView
	{
	}
}

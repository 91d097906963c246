// Stand-in for the maker's text style.
namespace Cyrotor.UI.Text
{
	public enum TextStyle
	{
		None,
		Normal,
		Bold,
		Italic,
	}
}

// Stand-in for the maker's UI round image.
namespace Cyrotor.UI.Renderers
{
	public class UIRoundImage : UIAbstractImage
	{
	}
}

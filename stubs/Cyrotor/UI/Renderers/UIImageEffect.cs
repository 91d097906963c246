// Stand-in for the maker's UI image effect.
namespace Cyrotor.UI.Renderers
{
	public class UIImageEffect : UIRenderer
	{
	}
}

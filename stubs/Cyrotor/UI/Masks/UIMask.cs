// Stand-in for the maker's UI mask component.
namespace Cyrotor.UI.Masks
{
	public class UIMask : UIComponent
	{
	}
}

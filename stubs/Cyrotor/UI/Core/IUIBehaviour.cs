// Stand-in for the maker's UI behaviour interface.
namespace Cyrotor.UI
{
	public interface IUIBehaviour
	{
		void LoadIfNecessary();
	}
}

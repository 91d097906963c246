// Stand-in for the maker's interface of a windows group refreshed with shared data.
namespace Cyrotor.UI.Windows
{
	public interface IUIWindowGroupUpdatable<TSharedData>
	{
		void Refresh(TSharedData data);

		void SpecificUpdate();
	}
}

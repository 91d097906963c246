// Stand-in for the maker's UI loading state enum.
namespace Cyrotor.UI.Windows
{
	public enum LoadingState
	{
		NotLoaded,
		Loading,
		Loaded,
		Unloading,
	}
}

// Stand-in for the maker's provider of a UI board's global filters.
namespace Cyrotor.UI.Boards.Filters
{
	public interface IUIBoardGlobalFilterProvider
	{
		int GlobalFiltersCount { get; }

		IUIBoardFilter GetGlobalFilter(int index);
	}
}

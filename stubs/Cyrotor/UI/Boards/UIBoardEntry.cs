// Stand-in for the maker's UI board entry: a row that global filters can hide.
using Cyrotor.UI.Boards.Filters;

namespace Cyrotor.UI.Boards
{
	public class UIBoardEntry : UIComponent
	{
		public bool Enabled { get; set; } = true;

		public object Data { get; set; }

		public bool Filter(IUIBoardGlobalFilterProvider globalFilters)
		{
			return globalFilters == null || this.DoFilter(globalFilters);
		}

		protected virtual bool DoFilter(IUIBoardGlobalFilterProvider globalFilters)
		{
			return true;
		}
	}
}

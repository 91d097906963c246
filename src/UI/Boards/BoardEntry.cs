/*
 * A board row that stays visible unless some global filter of type BoardFilterHideDisabled is
 * hiding disabled rows and this row is disabled.
 */
using Cyrotor.UI.Boards;
using Cyrotor.UI.Boards.Filters;

namespace Cyrotor.Mercury.UI.Boards
{
    public class BoardEntry : UIBoardEntry
    {
        #region UIBoardEntry

        protected override bool DoFilter(IUIBoardGlobalFilterProvider globalFilters)
        {
            int count = globalFilters.GlobalFiltersCount;
            for (int i = 0; i < count; i++)
            {
                // The as-cast gives null for filters of any other type, and TryFilter accepts
                // null, so only hide-disabled filters can reject the row. The first rejection
                // stops the loop.
                if (!TryFilter(globalFilters.GetGlobalFilter(i) as Filters.BoardFilterHideDisabled))
                    return false;
            }

            return true;
        }

        #endregion

        #region Private Methods
        private bool TryFilter(Filters.BoardFilterHideDisabled disableFilter)
		{
			// The row passes with no filter, when hiding is off, or when the row is enabled.
			return disableFilter == null || ( !disableFilter.HideDisabled || base.Enabled ) ;
		}

		#endregion
	}
}

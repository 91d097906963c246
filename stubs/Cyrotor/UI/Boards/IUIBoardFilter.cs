// Stand-in for the maker's UI board filter interface.
using System;

namespace Cyrotor.UI.Boards.Filters
{
	public interface IUIBoardFilter
	{
		event Action<IUIBoardFilter> FilterChanged;

		void Reset();
	}
}

/*
 * Global board filter with one flag. HideDisabled raises FilterChanged only when the value
 * actually changes, and Reset clears the flag to false.
 */
using System;
using Cyrotor.UI.Boards.Filters;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI.Boards.Filters
{
    public class BoardFilterHideDisabled : IUIBoardFilter
	{
		private bool hideDisabled;

		public event Action<IUIBoardFilter> FilterChanged;
		public bool HideDisabled
		{
			get
			{
				return hideDisabled;
			}
			set
			{
				if (hideDisabled != value)
				{
					hideDisabled = value;
					if (FilterChanged != null)
					{
						FilterChanged(this);
					}
				}
			}
		}
		public void Reset()
		{
			HideDisabled = false;
		}
	}
}

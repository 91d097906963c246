/*
 * Column header that labels a board column from its UI mapper and drives sorting through a
 * three-state toggle. Load subscribes to the toggle and fills the title and optional tooltip.
 * Unload reverses that subscription and unbinds the tooltip before the base unload. Refresh
 * mirrors the comparer's order for this column in the toggle, and a toggle switch pushes the
 * column to the comparer and re-sorts through the proxy.
 */
using Cyrotor.UI.Boards;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Framework;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Boards
{
	using static Cyrotor.Mercury.UI.Utils;
    public class BoardSortableHeader : UIBoardHeader
    {
        [SerializeField]
		private UILabel title;
		
		[SerializeField]
		private UIThreeStatesToggle sortingToggle;
		
		[SerializeField, Tooltip("Optional")]
		private UITooltip tooltip;

		public override void Load(IUIBoardProxy proxy, UIBoardColumnDefinition definition)
		{
			base.Load(proxy, definition);

            sortingToggle.Switch += SortingToggle_Switch;
            // Columns that cannot be sorted keep the toggle but make it non-interactive.
            sortingToggle.UITransform.InteractiveSelf = definition.IsSortable;

            Cyrotor.UI.UIMapper uIMapper = DataUtils.GetUIMapper(definition.Name);
			if (uIMapper != null)
			{
				title.Text = uIMapper.Title;
                if (tooltip != null)
					tooltip.Message = uIMapper.Description;
            }
			else
			{
				// Without a mapper the raw column name is shown as error text, and the tooltip
				// message is left unset.
				title.Text = TextUtils.ErrorText(definition.Name.ToString());
			}
		}

		public override void Unload()
		{
            sortingToggle.Switch -= SortingToggle_Switch;
            if (tooltip != null)
            {
                tooltip.Unbind(true);
            }

            base.Unload();
		}

		public override void Refresh()
		{
			base.Refresh();
			if ( Definition.IsSortable )
			{
                // Zero means the column has no order in the comparer, so the toggle shows
                // unspecified. A positive order sets the state to true and a negative one to
                // false.
                int sortOrder = Proxy.Comparer.FindOrder(Definition.Name);
                sortingToggle.Unspecified = (sortOrder == 0);
				if (sortOrder != 0)
				{
					sortingToggle.State = (sortOrder > 0);
				}
			}
		}
		private void SortingToggle_Switch(IUIToggle toggle, bool state)
		{
			// The toggle's new state is not read. The column name is pushed with false, and the
			// proxy then sorts.
			Proxy.Comparer.Push(Definition.Name, false);
			Proxy.Sort();
		}
    }
}

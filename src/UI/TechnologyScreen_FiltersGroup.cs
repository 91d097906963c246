/*
 * Shows the filter item list as an animated showable and keeps the combined filter as
 * UnlockCategory flags. PostLoad creates one item per category, hides any extra children and
 * selects All. Each item switch rebuilds the flags from the item states, applies them through
 * SetFilter and raises FiltersChanged. Item focus events are raised again for the drop-down, and
 * the panel height follows the scroll view, both directly and as the show animation's maximum.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TechnologyScreen_FiltersGroup : UIShowable
	{
		[SerializeField]
		private UIScrollView filtersScrollview;

		[SerializeField]
		private UITransform filtersGroup;

		[SerializeField]
		private TechnologyScreen_FilterItem filterSample;

		/// <summary>
		/// Combined flags of the selected categories; PostLoad resets it to -1 before selecting
		/// All.
		/// </summary>
		private UnlockCategory filter = (UnlockCategory)(-1);
		private TechnologyScreen_FilterItem[] allFilterItems;

		public event Action<UnlockCategory> FiltersChanged;

		public event Action FilterItemFocusGain;

		public event Action FilterItemFocusLoss;

		public UnlockCategory Filter
		{
			get
			{
				return filter;
			}
		}

		public void PostLoad(UnlockCategory[] unlockCategories)
		{
			int length = unlockCategories.Length;
			// The table can hold more children than categories; the extras are hidden below and
			// kept out of allFilterItems.
			filtersGroup.ReserveChildren(length, filterSample.transform);
			TechnologyScreen_FilterItem[] children = filtersGroup.GetComponentsInChildren<TechnologyScreen_FilterItem>();
			allFilterItems = new TechnologyScreen_FilterItem[length];
			for (int i = 0; i < length; i++)
			{
				TechnologyScreen_FilterItem filterItem = children[i];
				filterItem.Bind(unlockCategories[i]);
				filterItem.ToggleSwitch += FilterItem_StateChanged;
				filterItem.FocusGain += FilterItem_FocusGain;
				filterItem.FocusLoss += FilterItem_FocusLoss;
				allFilterItems[i] = filterItem;
			}
			int count = children?.Length ?? 0;
			for (int i = length; i < count; i++)
			{
				children[i].UITransform.VisibleSelf = false;
			}
			filter = (UnlockCategory)(-1);
			SetFilter(UnlockCategory.All);
		}

		public void PreUnload()
		{
			int count = allFilterItems?.Length ?? 0;
			for (int i = 0; i < count; i++)
			{
				TechnologyScreen_FilterItem filterItem = allFilterItems[i];
				if (filterItem != null)
				{
					filterItem.FocusGain -= FilterItem_FocusGain;
					filterItem.FocusLoss -= FilterItem_FocusLoss;
					filterItem.ToggleSwitch -= FilterItem_StateChanged;
					filterItem.Unbind();
				}
			}
			allFilterItems = null;
		}

		public void SetFilter(UnlockCategory value)
		{
			// An unchanged value returns early and leaves the item states as they are.
			if (filter == value)
			{
				return;
			}
			int count = allFilterItems?.Length ?? 0;
			for (int i = 0; i < count; i++)
			{
				TechnologyScreen_FilterItem filterItem = allFilterItems[i];
				// The All item is on only when the value is exactly All. Any other item is on when
				// its flag overlaps the value; e.g. Units|Resources turns on the Units and
				// Resources items.
				if (filterItem.UnlockCategory == UnlockCategory.All)
				{
					filterItem.SetState(value == UnlockCategory.All);
				} else {
					filterItem.SetState((value & filterItem.UnlockCategory) != 0);
				}
			}
			filter = value;
		}

		protected override void Load()
		{
			filtersScrollview.LoadIfNecessary();
			base.Load();
			filtersScrollview.UITransform.PositionOrSizeChange += Scrollview_PositionOrSizeChange;
		}

		protected override void Unload()
		{
			filtersScrollview.UITransform.PositionOrSizeChange -= Scrollview_PositionOrSizeChange;
			base.Unload();
		}

		/// <summary>
		/// The height is recomputed each time the list starts to show, so the animation targets the
		/// current scroll view size.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			AdjustHeight();
		}

		private void FilterItem_StateChanged(UnlockCategory filter, bool state) {
			// A switch of the All item, whether on or off, sets the filter to None. Any other
			// switch ORs together the categories of every item that is on, the All item included
			// if it is still on.
			UnlockCategory unlockCategory = UnlockCategory.None;
			if (filter != UnlockCategory.All) {
				int count = allFilterItems?.Length ?? 0;
				for (int i = 0; i < count; i++) {
					TechnologyScreen_FilterItem filterItem = allFilterItems[i];
					if (filterItem.State) {
						unlockCategory |= filterItem.UnlockCategory;
					}
				}
			}
			// SetFilter resyncs every item's toggle to the combined value before listeners hear of
			// it.
			SetFilter(unlockCategory);
			this.FiltersChanged?.Invoke(unlockCategory);
		}

		private void AdjustHeight()
		{
			float height = filtersScrollview.UITransform.Height;
			// The scroll view height becomes the maximum of the show animation's height item. It
			// is applied directly only when the list is fully shown or there is no such item;
			// otherwise the animation reaches it.
			IUIAnimationItem<float> animationItem = ShowAnimator?.FindItem<float>(ItemIdentifiers.Height, UITransform);
			if (animationItem != null)
			{
				animationItem.Max = height;
			}
			if (base.Visibility == VisibilityState.Shown || animationItem == null)
			{
				UITransform.Height = height;
			}
		}

		private void Scrollview_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			// Position changes are ignored; only size changes affect the height.
			if (sizeChanged)
			{
				AdjustHeight();
			}
		}

		private void FilterItem_FocusGain(IUIControl source)
		{
			this.FilterItemFocusGain?.Invoke();
		}

		private void FilterItem_FocusLoss(IUIControl source)
		{
			this.FilterItemFocusLoss?.Invoke();
		}
	}
}

/*
 * Sizes a showable to the taller of two scroll views plus the group's bottom anchor offset. It
 * recomputes that height when it begins to show and whenever either scroll view changes size. The
 * height becomes the Max of the show animator's Height item, so the show animation ends at the
 * right size. It is written directly when no such item exists or when the showable is already
 * shown.
 */
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticCrisisPanel_GrievancesDemandsShowable : UIShowable
	{
		[SerializeField]
		private UITransform scrollviewsGroup;

		[SerializeField]
		private UIScrollView myScrollview;

		[SerializeField]
		private UIScrollView theirScrollview;

		/// <summary>
		/// The scroll views are loaded before subscribing to their size events. Unload removes both
		/// handlers.
		/// </summary>
		protected override void Load()
		{
			myScrollview.LoadIfNecessary();
			theirScrollview.LoadIfNecessary();
			base.Load();
			myScrollview.UITransform.PositionOrSizeChange += Scrollviews_PositionOrSizeChange;
			theirScrollview.UITransform.PositionOrSizeChange += Scrollviews_PositionOrSizeChange;
		}

		protected override void Unload()
		{
			myScrollview.UITransform.PositionOrSizeChange -= Scrollviews_PositionOrSizeChange;
			theirScrollview.UITransform.PositionOrSizeChange -= Scrollviews_PositionOrSizeChange;
			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			RefreshHeight();
		}

		private void RefreshHeight()
		{
			// For example, heights of 300 and 420 with a bottom offset of 20 give a group height
			// of 420 and a showable height of 440.
			float scrollviewsHeight = Mathf.Max(myScrollview.UITransform.Height, theirScrollview.UITransform.Height);
			float height = scrollviewsHeight + scrollviewsGroup.BottomAnchor.Offset;
			scrollviewsGroup.UITransform.Height = scrollviewsHeight;
			bool hasHeightAnimation = false;
			if (base.ShowAnimator != null)
			{
				IUIAnimationItem<float> heightItem = base.ShowAnimator.FindItem<float>(ItemIdentifiers.Height, UITransform);
				if (heightItem != null)
				{
					heightItem.Max = height;
					hasHeightAnimation = true;
				}
			}
			if (!hasHeightAnimation)
			{
				Diagnostics.LogWarning("Showable expecting a ShowAnimator with a Height item targeting its UITransform (" + ((object)this)?.ToString() + ")");
			}
			// While animating toward Shown, the animator grows the showable to Max. In every other
			// case the height must be set here or it would stay stale.
			if (!hasHeightAnimation || base.Visibility == VisibilityState.Shown)
			{
				UITransform.Height = height;
			}
		}

		private void Scrollviews_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			// Position-only changes do not affect the height.
			if (sizeChanged)
			{
				RefreshHeight();
			}
		}
	}
}

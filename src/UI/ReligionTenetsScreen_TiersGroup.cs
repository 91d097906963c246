/*
 * Shows the tenets of one religion tier at a time through a small set of reusable tier items,
 * animating from one item to the next when the selected tier changes. DoReserveItems must run
 * before the other methods. It creates the items, sizes the group to the tallest tier and
 * subscribes to each item's visibility changes, and ReleaseItems undoes the bindings and
 * subscriptions. SelectTier binds or reuses an item for the requested tier and hides the current
 * one. When the switch is not instant, the next item is shown only after the current one reports
 * Hidden to TierItem_VisibilityChange. currentTierItemIndex and nextTierItemIndex are shared by
 * SelectTier and that handler, and -1 means no item is current or no switch is pending.
 */
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using System;
using System.Collections;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
	public class ReligionTenetsScreen_TiersGroup : UIComponent
	{
		[SerializeField]
		private UITransform tierItemsGroup;

		[SerializeField]
		private ReligionTenetsScreen_TierItem tierItemSample;

		[NonSerialized]
		private ReligionTenetsScreen_TierItem[] allTierItems;

		[NonSerialized]
		private int currentTierItemIndex;

		[NonSerialized]
		private int nextTierItemIndex = -1;
		public IEnumerator DoReserveItems()
		{
			// Two items are requested so one can hide while the other shows. The count used
			// afterwards is the number of items actually found among the children.
			int numberOfTierItems = 2;
			yield return tierItemsGroup.DoReserveChildren(numberOfTierItems, tierItemSample.transform, "_TierItem Unbound");
			allTierItems = tierItemsGroup.GetComponentsInChildren<ReligionTenetsScreen_TierItem>();
			numberOfTierItems = allTierItems.Length;
			int maxNumberOfTenetsPerTier = -1;
			float tierItemHeight = -1f;
			// Every item is sized for the largest tier so that any item can hold any tier. For
			// example, tiers with 3 and 5 tenets give a maximum of 5 and the taller of the two
			// computed heights. With no tiers, both stay at -1.
			for (int numberOfTiers = Snapshots.ReligionSnapshot.PresentationData.TenetTierInfo.Length, i = 0; i < numberOfTiers; i++)
			{
				int numberOfTenets = Snapshots.ReligionSnapshot.PresentationData.TenetTierInfo.Data[i].NumberOfTenets;
				maxNumberOfTenetsPerTier = Mathf.Max(maxNumberOfTenetsPerTier, numberOfTenets);
				tierItemHeight = Mathf.Max(tierItemHeight, tierItemSample.ComputeTierHeight(numberOfTenets));
			}
			base.UITransform.Height = tierItemHeight;
			for (int j = 0; j < numberOfTierItems; j++)
			{
				ReligionTenetsScreen_TierItem tierItem = allTierItems[j];
				tierItem.LoadIfNecessary();
				tierItem.VisibilityChange += TierItem_VisibilityChange;
				yield return tierItem.DoReserveItems(maxNumberOfTenetsPerTier);
			}
			// No item is current yet, and SelectTier treats -1 as item 0.
			currentTierItemIndex = -1;
			nextTierItemIndex = -1;
		}

		public void ReleaseItems()
		{
			for (int i = allTierItems?.Length ?? 0, j = 0; j < i; j++)
			{
				ReligionTenetsScreen_TierItem item = allTierItems[j];
				// A TierIndex of 0 or more marks an item bound to a tier, and only those items are
				// unbound.
				if (item.TierIndex >= 0)
				{
					item.Unbind();
				}
				item.VisibilityChange -= TierItem_VisibilityChange;
			}
		}

		public void SelectTier(int tierIndex, Action<int> tenetSelected, bool instant)
		{
			// Before the first selection, the first item serves as the current one.
			if (currentTierItemIndex < 0)
			{
				currentTierItemIndex = 0;
			}
			ReligionTenetsScreen_TierItem currentTierItem = allTierItems[currentTierItemIndex];
			// For the same tier, the item is refreshed in place and any pending switch is
			// cancelled. It is shown again only if it is hidden or an instant show is asked for.
			if (currentTierItem.TierIndex == tierIndex)
			{
				Refresh();
				nextTierItemIndex = -1;
				if (!currentTierItem.Shown || instant)
				{
					currentTierItem.Show(instant);
				}
				return;
			}
			ReligionTenetsScreen_TierItem nextTierItem = null;
			// An item already bound to the tier is reused. Otherwise the item after the current
			// one is taken, wrapping around (with two items, 0 gives 1 and 1 gives 0), and rebound
			// after dropping its old tier.
			if (!TryFindTierItemIndex(tierIndex, out nextTierItemIndex))
			{
				nextTierItemIndex = (currentTierItemIndex + 1) % allTierItems.Length;
				nextTierItem = allTierItems[nextTierItemIndex];
				if (nextTierItem.TierIndex != -1)
				{
					nextTierItem.Unbind();
				}
				nextTierItem.Bind(tierIndex, tenetSelected);
			}
			else
			{
				nextTierItem = allTierItems[nextTierItemIndex];
				nextTierItem.Refresh();
			}
			// Moving to a higher tier index sets toBottom true for both the hiding and the showing
			// animator.
			bool toBottom = currentTierItem.TierIndex < nextTierItem.TierIndex;
			currentTierItem.SetupHideAnimator(toBottom);
			nextTierItem.SetupShowAnimator(toBottom);
			// In instant mode the switch completes here. Otherwise nextTierItemIndex stays set,
			// and TierItem_VisibilityChange shows that item once the current one has finished
			// hiding.
			if (instant)
			{
				nextTierItem.Show(instant);
				currentTierItemIndex = nextTierItemIndex;
				nextTierItemIndex = -1;
			}
			currentTierItem.Hide(instant);
		}

		public void SelectTenet(int tenetIndex)
		{
			// The tenet selection is passed to every bound item, not just the current one.
			for (int i = allTierItems?.Length ?? 0, j = 0; j < i; j++)
			{
				if (allTierItems[j].TierIndex >= 0)
				{
					allTierItems[j].SelectTenet(tenetIndex);
				}
			}
		}

		public void Refresh()
		{
			// This needs currentTierItemIndex to have been set by SelectTier, because -1 would
			// index out of range.
			ReligionTenetsScreen_TierItem currentTierItem = allTierItems[currentTierItemIndex];
			currentTierItem.Refresh();
			RefreshStampTags();
		}

		private void RefreshStampTags()
		{
			StampUtils.RefreshTagsIfLoaded(ref Stamp, TiersGroup_Tagger);
		}

		private bool TiersGroup_Tagger(out StaticString tag)
		{
			tag = StaticString.Empty;
			// A tag is produced only while the local religion can choose a new tenet, and
			// returning false means no tag.
			if (Snapshots.ReligionSnapshot.PresentationData.GetLocalReligionInfo().CanChooseNewTenet)
			{
				tag = HelpLayerTags.CanChooseATenetTag;
				return true;
			}
			return false;
		}

		private bool TryFindTierItemIndex(int tierIndex, out int itemIndex)
		{
			for (int i = allTierItems?.Length ?? 0, j = 0; j < i; j++)
			{
				if (allTierItems[j].TierIndex == tierIndex)
				{
					itemIndex = j;
					return true;
				}
			}
			itemIndex = -1;
			return false;
		}

		private void TierItem_VisibilityChange(UIAbstractShowable source, UIAbstractShowable.VisibilityState oldVisibility, UIAbstractShowable.VisibilityState newVisibility)
		{
			// Only the current item's visibility matters. Events from other items, or events
			// arriving while no item is current, are ignored.
			if (((currentTierItemIndex >= 0) ? allTierItems[currentTierItemIndex] : null) != source)
			{
				return;
			}
			// A pending switch finishes only when the current item becomes Hidden. The next item
			// then becomes current.
			if (newVisibility == UIAbstractShowable.VisibilityState.Hidden && nextTierItemIndex >= 0)
			{
				allTierItems[nextTierItemIndex].Show(instant: false);
				currentTierItemIndex = nextTierItemIndex;
				nextTierItemIndex = -1;
			}
		}
	}
}

/*
 * Lays out three badge items, each showing one of two opposing badges: Integrity/Honor,
 * Kindness/Cruelty, or Pride/Humility. DoReserveItems must run first to clone the items and anchor
 * their tooltips. Each Refresh then shows the first badge of a pair whose level is above zero,
 * else the second, else a neutral placeholder whose tooltip names both. Level and time-out arrays
 * are indexed by the badge enum's integer value.
 */
using System.Collections;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticScreen_BadgesGroup : UIComponent
	{
		[SerializeField]
		private UITable1D badgeItemsTable;
		[SerializeField]
		private DiplomaticScreen_BadgeItem badgeItemSample;
		private DiplomaticScreen_BadgeItem[] allBadgeItems;
		public DiplomaticScreen_BadgeItem BadgeItemSample
		{
			get
			{
				return this.badgeItemSample;
			}
		}
		public IEnumerator DoReserveItems(bool isLeftPanel)
		{
			yield return this.DoReserveItems(this.badgeItemSample, isLeftPanel);
			yield break;
		}
		public IEnumerator DoReserveItems(DiplomaticScreen_BadgeItem sample, bool isLeftPanel)
		{
			// Three items, one for each badge pair handled in Refresh.
			int numberOfItems = 3;
			yield return this.badgeItemsTable.UITransform.DoReserveChildren(numberOfItems, sample.transform, "Item");
			this.allBadgeItems = this.badgeItemsTable.GetComponentsInChildren<DiplomaticScreen_BadgeItem>();
			for (int i = 0; i < numberOfItems; i++)
			{
				this.allBadgeItems[i].Tooltip.Anchor = this.UITransform;
				// Tooltips are anchored to the whole group and open to the right for the left
				// panel, to the left otherwise.
				this.allBadgeItems[i].Tooltip.AnchorMode = (isLeftPanel ? UITooltipAnchorMode.Right : UITooltipAnchorMode.Left);
			}
			yield break;
		}
		public void Refresh(int[] badgesLevel, int[] badgesTimeOut)
		{
			// The last argument is the item slot. The two badges are tried in the order given.
			this.RefreshBadgeItemAt(badgesLevel, badgesTimeOut, DiplomaticBadge.Integrity, DiplomaticBadge.Honor, 0);
			this.RefreshBadgeItemAt(badgesLevel, badgesTimeOut, DiplomaticBadge.Kindness, DiplomaticBadge.Cruelty, 1);
			this.RefreshBadgeItemAt(badgesLevel, badgesTimeOut, DiplomaticBadge.Pride, DiplomaticBadge.Humility, 2);
		}
		public void Refresh(int[] badgesLevel)
		{
			// A null time-out array makes every time out -1, so no countdown is shown.
			this.Refresh(badgesLevel, null);
		}
		private static bool TryRefreshBadgeAt(int[] badgesLevel, int[] badgesTimeOut, DiplomaticBadge badge, DiplomaticScreen_BadgeItem item)
		{
			// The enum value is used directly as the array index, so both arrays must be long
			// enough for every badge used here.
			int badgeIndex = (int)badge;
			int badgeLevel = badgesLevel[badgeIndex];
			int timeOut = (badgesTimeOut != null) ? badgesTimeOut[badgeIndex] : -1;
			// Cleared before the level check, so a badge that is not shown leaves the tutorial
			// stamp without the enabled tag.
			if (item.Stamp.IsLoaded)
			{
				item.Stamp.ClearTags();
			}
			bool result;
			if (badgeLevel <= 0)
			{
				result = false;
			}
			else
			{
				// Binds again only when the shown badge changes. Unbind first resets the old blip
				// styles.
				if (item.DiplomaticBadge != badge)
				{
					item.Unbind();
					item.Bind(badge);
				}
				if (item.Stamp.IsLoaded)
				{
					item.Stamp.AddTag(Cyrotor.Mercury.Data.Tutorial.TutorialTags.EnabledTag);
				}
				item.Refresh(badgeLevel, timeOut);
				result = true;
			}
			return result;
		}
		private void RefreshBadgeItemAt(int[] badgesLevel, int[] badgesTimeOut, DiplomaticBadge badge1, DiplomaticBadge badge2, int itemIndex)
		{
			DiplomaticScreen_BadgeItem diplomaticScreen_BadgeItem = this.allBadgeItems[itemIndex];
			// Short-circuit: the second badge is tried only when the first has level 0 or below.
			// If both fail, the item falls back to generic texts and a tooltip naming the pair.
			if (!(DiplomaticScreen_BadgesGroup.TryRefreshBadgeAt(badgesLevel, badgesTimeOut, badge1, diplomaticScreen_BadgeItem) || DiplomaticScreen_BadgesGroup.TryRefreshBadgeAt(badgesLevel, badgesTimeOut, badge2, diplomaticScreen_BadgeItem)))
			{
				diplomaticScreen_BadgeItem.Unbind();
				diplomaticScreen_BadgeItem.TooltipTarget.Title = Utils.TextUtils.Localize("%DiplomaticBadgeTitle", false);
				diplomaticScreen_BadgeItem.TooltipTarget.SetBaseDescription(Utils.TextUtils.Localize("%DiplomaticBadgeDescription", false));
				diplomaticScreen_BadgeItem.TooltipTarget.RefreshDescription(badge1, badge2);
			}
		}
	}
}

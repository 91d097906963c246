/*
 * Shows a technology's unlocks as pooled items in a one-dimensional table, sorted by
 * TechnologyUnlocksComparer. Load sets up the pool on the table and prefab with the LoadItem and
 * UnloadItem callbacks, and Unload tears the pool down before the base unload. Bind takes items
 * from the pool and appends them to the current list, and Unbind returns them, so a group should
 * be unbound before it is bound to another list.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TechnologyUnlocksGroup : UIComponent
	{
		[SerializeField]
		private UITable1D unlocksTable;

		[SerializeField]
		private PrefabReference unlockPrefab;

		[SerializeField]
		private UITransform unlockTooltipAnchor;

		[SerializeField]
		private UITooltipAnchorMode unlockTooltipAnchorMode;

		private List<TechnologyUnlockItem> unlockItems = new List<TechnologyUnlockItem>();

		private Pool<TechnologyUnlockItem> unlockItemsPool;

		private TechnologyUnlocksComparer unlockItemComparer = new TechnologyUnlocksComparer();

		public List<TechnologyUnlockItem> UnlockItems => unlockItems;

		/// <summary>
		/// Coroutine form of ReserveUnlockItems, yielding while the pool prepares count items.
		/// </summary>
		public IEnumerator DoReserveUnlockItems(int count)
		{
			yield return unlockItemsPool.DoReserveItems(count);
		}

		public void ReserveUnlockItems(int count)
		{
			unlockItemsPool.ReserveItems(count);
		}

		/// <summary>
		/// Adds the item widths, one spacing between each pair of neighbours and a margin on both
		/// sides. Example: three items 40 wide with spacing 5 and margin 10 give 120 + 10 + 20 =
		/// 150.
		/// </summary>
		public float ComputePreferredWidth()
		{
			int count = unlockItems.Count;
			float totalWidth = 0f;
			for (int i = 0; i < count; i++)
			{
				totalWidth += unlockItems[i].UITransform.Width;
			}
			return totalWidth + unlocksTable.Spacing * (float)(count - 1) + 2f * unlocksTable.Margin;
		}

		public void Bind(UnlockInfo[] unlockInfo)
		{
			if (unlockInfo != null)
			{
				int unlockCount = unlockInfo.Length;
				for (int i = 0; i < unlockCount; i++)
				{
					ref UnlockInfo currentUnlockInfo = ref unlockInfo[i];
					TechnologyUnlockItem technologyUnlockItem = unlockItemsPool.GetOrCreateItem(false);
					technologyUnlockItem.Bind(ref currentUnlockInfo);
					unlockItems.Add(technologyUnlockItem);
				}
				// Sorting runs once after all items are added and covers any items still held from
				// an earlier bind.
				SortUnlockItems();
			}
		}

		public void Unbind()
		{
			int count = unlockItems.Count;
			for (int i = 0; i < count; i++)
			{
				TechnologyUnlockItem item = unlockItems[i];
				item.Unbind();
				// Each item is unbound before it goes back to the pool.
				unlockItemsPool.ReleaseItem(item);
			}
			unlockItems.Clear();
		}

		protected override void Load()
		{
			base.Load();
			unlockItemsPool.Load(unlocksTable, unlockPrefab, LoadItem, UnloadItem);
		}

		protected override void Unload()
		{
			unlockItemsPool.Unload();
			base.Unload();
		}

		/// <summary>
		/// Pool items get the group's tooltip anchor and start hidden.
		/// </summary>
		protected virtual void LoadItem(TechnologyUnlockItem item)
		{
			item.SetTooltipAnchor(unlockTooltipAnchor, unlockTooltipAnchorMode);
			item.UITransform.VisibleSelf = false;
		}

		protected virtual void UnloadItem(TechnologyUnlockItem item)
		{
			// Clears the anchor when the pool unloads an item.
			item.SetTooltipAnchor(null, default(UITooltipAnchorMode));
		}

		private void SortUnlockItems()
		{
			unlockItems.Sort(unlockItemComparer);
			int count = unlockItems.Count;
			for (int i = 0; i < count; i++)
			{
				// Sibling indices follow the sorted list so the table lays the items out in that
				// order.
				unlockItems[i].transform.SetSiblingIndex(i);
			}
		}
	}
}

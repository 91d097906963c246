/*
 * Lays out the status icons around a unit pin in a battle report. Refresh filters the unit's
 * status categories down to the visible ones, sorts them and splits off an overflow list when they
 * exceed the slot limit. It then reuses or fetches pooled single-category items for the leading
 * categories, plus one pooled multiple-statuses item for the rest. All items come from and return
 * to the pins subset given in PostLoad, so Unbind has to run before PreUnload clears it.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Windows;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class BattleUnitPin_Statuses : UIShowable
	{
		public void PostLoad(BattleUnitPinsSubset pinsSubset)
		{
			this.pinsSubset = pinsSubset;
		}

		public void PreUnload()
		{
			this.pinsSubset = null;
		}

		public void Bind(ref BattleReportUnitInfo battleReportUnitInfo)
		{
			this.entityGUID = battleReportUnitInfo.BattleUnitGuid;
		}

		public void Unbind()
		{
			if (this.pustuleMultipleStatusesItem != null)
			{
				this.pinsSubset.ReleasePustuleMultipleStatusesItem(this.pustuleMultipleStatusesItem);
				this.pustuleMultipleStatusesItem = null;
			}
			// Releasing from index 0 returns every single-category item and leaves the list empty.
			this.ReleasePustuleStatusItems(0);
			this.entityGUID = SimulationEntityGUID.Zero;
		}

		public void Refresh(ref BattleReportUnitInfo battleReportUnitInfo)
		{
			// The circular layout stays disabled while items are added, removed and reordered. It
			// is enabled again once the final set is in place.
			this.pustuleLayout.enabled = false;
			this.FetchStatusCategories(ref battleReportUnitInfo.StatusSummary);
			this.RefreshPustuleStatusItems(this.entityGUID);
			this.RefreshMultipleStatuses(this.entityGUID);
			this.pustuleLayout.enabled = true;
		}

		private void FetchStatusCategories(ref EntityStatusSummary entityStatusSummary)
		{
			int visibleCount = 0;
			this.multipleStatusCategoryInfos.Clear();
			this.currentStatusCategoryInfos.Clear();
			for (int i = entityStatusSummary.Count, j = 0; j < i; j++)
			{
				ref EntityStatusSummary.StatusCategoryInfo categoryInfo = ref entityStatusSummary.Data[j];
				bool isNotHidden = !categoryInfo.Hidden;
				bool hasStatusNotTimedOut = !categoryInfo.AllStatusAreTimedOut;
				bool shouldBeShownInBattleUI = categoryInfo.ShouldBeShownInBattleUI;
				// A category is kept only when it is not hidden, has at least one status that has
				// not timed out, and is flagged for the battle UI.
				if (isNotHidden && hasStatusNotTimedOut && shouldBeShownInBattleUI)
				{
					this.currentStatusCategoryInfos.Add(ref categoryInfo);
					visibleCount++;
				}
			}
			AllocFreeSorter.Sort<EntityStatusSummary.StatusCategoryInfo>(this.currentStatusCategoryInfos.Data, this.currentStatusCategoryInfos.Length, new AllocFreeSorter.CompareRef<EntityStatusSummary.StatusCategoryInfo>(GameUtils.Comparers.CompareStatusCategoryInfoRef));
			// Overflow starts at index maximumNumberOfPustule - 1 because the last slot goes to
			// the overflow marker. With a limit of 3 and 5 visible categories, indices 0 and 1 get
			// icons and indices 2 to 4 are grouped. With exactly 3, all three get icons and
			// nothing is grouped.
			if (visibleCount > this.maximumNumberOfPustule)
			{
				for (int k = this.currentStatusCategoryInfos.Length, l = this.maximumNumberOfPustule - 1; l < k; l++)
				{
					this.multipleStatusCategoryInfos.Add(ref this.currentStatusCategoryInfos.Data[l]);
				}
			}
		}

		private void RefreshPustuleStatusItems(SimulationEntityGUID entityGUID)
		{
			int placedCount = 0;
			// With overflow, one slot fewer than the limit is used for icons; otherwise every
			// visible category gets its own.
			int iconCount = (this.multipleStatusCategoryInfos.Length > 0) ? (this.maximumNumberOfPustule - 1) : this.currentStatusCategoryInfos.Length;
			for (int i = 0; i < iconCount; i++)
			{
				ref EntityStatusSummary.StatusCategoryInfo categoryInfo = ref this.currentStatusCategoryInfos.Data[i];
				BattleUnitPin_PustuleStatusItem battleUnitPin_PustuleStatusItem = null;
				// The search starts at placedCount, so items already placed at the front are not
				// matched again.
				int existingIndex = this.IndexOfPustuleStatusItem(entityGUID, categoryInfo.CategoryName, placedCount);
				if (existingIndex >= 0)
				{
					battleUnitPin_PustuleStatusItem = this.currentPustuleStatusItems[existingIndex];
					// The old slot is nulled so the item is neither found twice nor released
					// below, and the item is reinserted at placedCount. For example, items [A,B]
					// with categories [B,C] become [B,A,null] and then [B,C,A,null], and the
					// release from index 2 returns A.
					this.currentPustuleStatusItems[existingIndex] = null;
					battleUnitPin_PustuleStatusItem.Refresh(ref categoryInfo);
				}
				else
				{
					battleUnitPin_PustuleStatusItem = this.pinsSubset.GetOrCreatePustuleStatusItem(this.pustuleLayout.UITransform);
					battleUnitPin_PustuleStatusItem.Bind(entityGUID, ref categoryInfo);
					battleUnitPin_PustuleStatusItem.Refresh(ref categoryInfo);
					battleUnitPin_PustuleStatusItem.Show(false);
				}
				this.currentPustuleStatusItems.Insert(placedCount++, battleUnitPin_PustuleStatusItem);
			}
			// Everything beyond iconCount is left over from the previous refresh and goes back to
			// the pool. Nulled slots are skipped.
			this.ReleasePustuleStatusItems(iconCount);
			for (int j = 0; j < iconCount; j++)
			{
				// Sibling order is set to match the sorted category order, so the layout places
				// the icons in that order.
				this.currentPustuleStatusItems[j].transform.SetSiblingIndex(j);
			}
		}

		private void RefreshMultipleStatuses(SimulationEntityGUID validGUID)
		{
			if (this.multipleStatusCategoryInfos.Length > 0)
			{
				// A multiple-statuses item is fetched and bound only when none is held. A held one
				// that belongs to another unit is rebound below.
				if (this.pustuleMultipleStatusesItem == null)
				{
					this.pustuleMultipleStatusesItem = this.pinsSubset.GetOrCreatePustuleMultipleStatusesItem(this.pustuleLayout.UITransform);
					this.pustuleMultipleStatusesItem.Bind(validGUID, this.multipleStatusCategoryInfos);
				}
				if (!this.pustuleMultipleStatusesItem.IsBoundTo(validGUID))
				{
					this.pustuleMultipleStatusesItem.Unbind();
					this.pustuleMultipleStatusesItem.Bind(validGUID, this.multipleStatusCategoryInfos);
				}
				this.pustuleMultipleStatusesItem.Refresh(this.multipleStatusCategoryInfos);
				// It is kept as the last child so it follows the single-category icons.
				this.pustuleMultipleStatusesItem.transform.SetAsLastSibling();
				this.pustuleMultipleStatusesItem.Show(false);
			}
			else
			{
				if (this.pustuleMultipleStatusesItem != null)
				{
					this.pinsSubset.ReleasePustuleMultipleStatusesItem(this.pustuleMultipleStatusesItem);
					this.pustuleMultipleStatusesItem = null;
				}
			}
		}

		private int IndexOfPustuleStatusItem(SimulationEntityGUID entityGUID, StaticString statusCategoryName, int startingIndex = 0)
		{
			int count = this.currentPustuleStatusItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				BattleUnitPin_PustuleStatusItem battleUnitPin_PustuleStatusItem = this.currentPustuleStatusItems[i];
				if (battleUnitPin_PustuleStatusItem != null && battleUnitPin_PustuleStatusItem.IsBoundTo(entityGUID, statusCategoryName))
				{
					return i;
				}
			}
			return -1;
		}

		private void ReleasePustuleStatusItems(int startingIndex = 0)
		{
			int count = this.currentPustuleStatusItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				BattleUnitPin_PustuleStatusItem battleUnitPin_PustuleStatusItem = this.currentPustuleStatusItems[i];
				if (battleUnitPin_PustuleStatusItem != null)
				{
					this.pinsSubset.ReleasePustuleStatusItem(battleUnitPin_PustuleStatusItem);
				}
			}
			// Removing the released range leaves the list exactly startingIndex long.
			this.currentPustuleStatusItems.RemoveRange(startingIndex, count - startingIndex);
		}

		[SerializeField]
		private UILayoutCircular pustuleLayout;

		/// <summary>
		/// Total slots around the pin, counting the overflow marker when there is one.
		/// </summary>
		[SerializeField]
		private int maximumNumberOfPustule = 3;

		private BattleUnitPinsSubset pinsSubset;

		private SimulationEntityGUID entityGUID = SimulationEntityGUID.Zero;

		private List<BattleUnitPin_PustuleStatusItem> currentPustuleStatusItems = new List<BattleUnitPin_PustuleStatusItem>();

		private ListOfStruct<EntityStatusSummary.StatusCategoryInfo> currentStatusCategoryInfos = new ListOfStruct<EntityStatusSummary.StatusCategoryInfo>();

		private ListOfStruct<EntityStatusSummary.StatusCategoryInfo> multipleStatusCategoryInfos = new ListOfStruct<EntityStatusSummary.StatusCategoryInfo>();

		private BattleUnitPin_PustuleMultipleStatusesItem pustuleMultipleStatusesItem;
	}
}

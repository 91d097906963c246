/*
 * Keeps a scrolling list of army and squadron entries in step with the simulation data it is
 * handed, reusing existing entries by GUID and taking new ones from a pool. Each Refresh overload
 * rebuilds the current entry list in input order, returns unmatched entries to the pool, then
 * sorts. Sorting uses this class as the comparer, reading the active sort and the descending flag
 * from the window set in DoPostLoad. DoPostLoad must therefore run before the first sort of two or
 * more entries, and PreUnload clears that window reference again.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Cyrotor.Mercury.UI
{
	public class AllMilitaryForcesWindow_MilitaryForcesList : UIShowable, IComparer<AllMilitaryForcesWindow_MilitaryForceItem>
	{
        [HeaderAttribute("List")]
        [SerializeField]
        private UIScrollView militaryForceItemsScrollview;

        [SerializeField]
        private UITransform militaryForceItemsGroup;

        [SerializeField]
        private AllMilitaryForcesWindow_MilitaryForceItem militaryForceItemSample;
        /// <summary>
        /// Pool of entry objects; set up in Load with the per-item load and unload callbacks below.
        /// </summary>
        private Pool<AllMilitaryForcesWindow_MilitaryForceItem> militaryForceItemsPool;
        /// <summary>
        /// Entries in display order; during a Refresh pass it may briefly hold null slots left by
        /// reused entries.
        /// </summary>
        private List<AllMilitaryForcesWindow_MilitaryForceItem> currentMilitaryForceItems = new List<AllMilitaryForcesWindow_MilitaryForceItem>();

        /// <summary>
        /// One comparer per sort value, indexed by the sort cast to int; slot 0 is left null, so
        /// that sort falls back to the GUID tie-break in Compare.
        /// </summary>
        public static readonly Func<AllMilitaryForcesWindow_MilitaryForceItem, AllMilitaryForcesWindow_MilitaryForceItem, int>[] MilitaryForceComparersPerSort;

        private IAllMilitaryForcesWindow allMilitaryForcesWindow;

		static AllMilitaryForcesWindow_MilitaryForcesList()
		{
			MilitaryForceComparersPerSort = new Func<AllMilitaryForcesWindow_MilitaryForceItem, AllMilitaryForcesWindow_MilitaryForceItem, int>[7];
			MilitaryForceComparersPerSort[2] = delegate(AllMilitaryForcesWindow_MilitaryForceItem lhs, AllMilitaryForcesWindow_MilitaryForceItem rhs)
			{
				return lhs.Cache.Upkeep.CompareTo(rhs.Cache.Upkeep);
			};
			MilitaryForceComparersPerSort[4] = delegate(AllMilitaryForcesWindow_MilitaryForceItem lhs, AllMilitaryForcesWindow_MilitaryForceItem rhs)
			{
				return lhs.Cache.CombatStrength.CompareTo(rhs.Cache.CombatStrength);
			};
			MilitaryForceComparersPerSort[3] = delegate(AllMilitaryForcesWindow_MilitaryForceItem lhs, AllMilitaryForcesWindow_MilitaryForceItem rhs)
			{
				return lhs.Cache.HealthRatio.CompareTo(rhs.Cache.HealthRatio);
			};
			MilitaryForceComparersPerSort[5] = delegate(AllMilitaryForcesWindow_MilitaryForceItem lhs, AllMilitaryForcesWindow_MilitaryForceItem rhs)
			{
				return lhs.Cache.CurrentMovementSpeed.CompareTo(rhs.Cache.CurrentMovementSpeed);
			};
			MilitaryForceComparersPerSort[6] = delegate(AllMilitaryForcesWindow_MilitaryForceItem lhs, AllMilitaryForcesWindow_MilitaryForceItem rhs)
			{
				return lhs.Cache.NumberOfUnits.CompareTo(rhs.Cache.NumberOfUnits);
			};
			MilitaryForceComparersPerSort[1] = delegate(AllMilitaryForcesWindow_MilitaryForceItem lhs, AllMilitaryForcesWindow_MilitaryForceItem rhs)
			{
				// Negated, so in ascending mode the larger GUID comes first.
				return lhs.Cache.SimulationEntityGUID.CompareTo(rhs.Cache.SimulationEntityGUID) * -1;
			};
		}

		protected override void Load()
		{
			militaryForceItemsGroup.LoadIfNecessary();
			militaryForceItemSample.LoadIfNecessary();
			base.Load();
			// The group and the sample are loaded first because the pool is built from them.
			militaryForceItemsPool.Load(militaryForceItemsGroup, militaryForceItemSample, LoadMilitaryForceItem, UnloadMilitaryForceItem);
		}

		protected override void Unload()
		{
			militaryForceItemsPool.Unload();
			base.Unload();
		}

		public IEnumerator DoPostLoad(IAllMilitaryForcesWindow allMilitaryForcesWindow)
		{
			this.allMilitaryForcesWindow = allMilitaryForcesWindow;
			// Asks the pool to reserve 10 entries ahead of the first Refresh.
			militaryForceItemsPool.ReserveItems(10);
			yield break;
		}

		protected override void OnEndHide(bool instant)
		{
			// Resets the vertical scroll position once hiding ends, so the list is not left
			// mid-scroll when shown again.
			militaryForceItemsScrollview.ResetVertically(false);
			base.OnEndHide(instant);
		}

		private static void LoadMilitaryForceItem(AllMilitaryForcesWindow_MilitaryForceItem item)
		{
			item.LoadIfNecessary();
			item.PostLoad();
			// Entries start hidden when the pool creates them.
			item.UITransform.VisibleSelf = false;
			item.SetTooltipAnchor(item.UITransform, UITooltipAnchorMode.OnDragTooltip_Cursor);
		}

		private static void UnloadMilitaryForceItem(AllMilitaryForcesWindow_MilitaryForceItem item)
		{
			item.PreUnload();
			item.SetTooltipAnchor(item.UITransform, UITooltipAnchorMode.DoNotAnchor);
		}

		public void PreUnload()
		{
			allMilitaryForcesWindow = null;
			// Releasing from index 0 returns every entry to the pool and empties the list.
			ReleaseMilitaryForceItems(0);
		}

		public void SortMilitaryForceItems()
		{
			currentMilitaryForceItems.Sort(this);
			int count = currentMilitaryForceItems.Count;
			for (int i = 0; i < count; i++)
			{
				// Makes the order of the child transforms follow the sorted list, since the list
				// order alone does not move anything on screen.
				currentMilitaryForceItems[i].transform.SetSiblingIndex(i);
			}
		}

		private int IndexOfMilitaryForceItem(SimulationEntityGUID armyGUID, int startingIndex = 0)
		{
			int count = currentMilitaryForceItems.Count;
			// Searching starts at startingIndex, so entries already kept in this pass are skipped
			// and a repeated GUID in the input gets its own entry.
			for (int i = startingIndex; i < count; i++)
			{
				AllMilitaryForcesWindow_MilitaryForceItem allMilitaryForcesWindow_MilitaryForceItem = currentMilitaryForceItems[i];
				// Null slots, left by entries already reused in this pass, are skipped.
				if (!(allMilitaryForcesWindow_MilitaryForceItem == null) && armyGUID == allMilitaryForcesWindow_MilitaryForceItem.Cache.SimulationEntityGUID)
				{
					return i;
				}
			}
			return -1;
		}

		private void ReleaseMilitaryForceItems(int startingIndex = 0)
		{
			int count = currentMilitaryForceItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				AllMilitaryForcesWindow_MilitaryForceItem allMilitaryForcesWindow_MilitaryForceItem = currentMilitaryForceItems[i];
				// Null slots are skipped but still removed by the RemoveRange below.
				if (!(allMilitaryForcesWindow_MilitaryForceItem == null))
				{
					allMilitaryForcesWindow_MilitaryForceItem.Unbind();
					militaryForceItemsPool.ReleaseItem(allMilitaryForcesWindow_MilitaryForceItem);
				}
			}
			// Example: with the list [C,D,A,B,null] and startingIndex 2, A and B are unbound and
			// released, and RemoveRange(2, 3) leaves [C,D].
			currentMilitaryForceItems.RemoveRange(startingIndex, count - startingIndex);
		}

		/// <summary>
		/// Reuses the entry already showing the same GUID and binds a pooled entry only for new
		/// armies. Entries before keptItemCount are the ones kept this pass; matches are searched from keptItemCount
		/// onward.
		/// </summary>
		public void Refresh(ArrayWithFrame<ArmyInfoWithUnits> armyInfos, int numberOfArmies)
		{
			// Example: the list holds [A,B,C] and the input is [C,D]. C is found at index 2, which
			// is nulled, and C is inserted at 0, giving [C,A,B,null]. D is not found from index 1,
			// so a pooled entry is bound and inserted at 1, giving [C,D,A,B,null]. The release
			// from 2 then leaves [C,D].
			int keptItemCount = 0;
			for (int i = 0; i < numberOfArmies; i++)
			{
				ref ArmyInfoWithUnits armyInfo = ref armyInfos.Data[i];
				AllMilitaryForcesWindow_MilitaryForceItem militaryForceItem = null;
				int existingItemIndex = IndexOfMilitaryForceItem(armyInfo.SimulationEntityGUID, startingIndex: keptItemCount);
				if (existingItemIndex >= 0)
				{
					militaryForceItem = currentMilitaryForceItems[existingItemIndex];
					// The old slot is nulled rather than removed, so indices after keptItemCount stay valid
					// during this pass, and the entry cannot be matched twice.
					currentMilitaryForceItems[existingItemIndex] = null;
					militaryForceItem.Refresh(ref armyInfo);
				}
				else
				{
					militaryForceItem = militaryForceItemsPool.GetOrCreateItem(false);
					militaryForceItem.Bind(ref armyInfo);
				}
				// Inserting shifts the unmatched tail right, so that tail always starts at
				// keptItemCount.
				currentMilitaryForceItems.Insert(keptItemCount++, militaryForceItem);

			}
			ReleaseMilitaryForceItems(keptItemCount);
			SortMilitaryForceItems();
		}

		/// <summary>
		/// Same matching pass as the army overload, applied to squadron data.
		/// </summary>
		public void Refresh(ArrayWithFrame<SquadronInfoWithUnits> squadronInfos, int numberOfSquadrons)
		{
			int keptItemCount = 0;
			for (int i = 0; i < numberOfSquadrons; i++)
			{
				ref SquadronInfoWithUnits squadronInfo = ref squadronInfos.Data[i];
				AllMilitaryForcesWindow_MilitaryForceItem militaryForceItem = null;
				int existingItemIndex = IndexOfMilitaryForceItem(squadronInfo.SimulationEntityGUID, startingIndex: keptItemCount);
				if (existingItemIndex >= 0)
				{
					militaryForceItem = currentMilitaryForceItems[existingItemIndex];
					// The slot is nulled rather than removed, so indices later in the list stay
					// valid and the entry cannot be matched twice.
					currentMilitaryForceItems[existingItemIndex] = null;
					militaryForceItem.Refresh(ref squadronInfo);
				}
				else
				{
					militaryForceItem = militaryForceItemsPool.GetOrCreateItem(false);
					militaryForceItem.Bind(ref squadronInfo);
				}
				currentMilitaryForceItems.Insert(keptItemCount++, militaryForceItem);

			}
			ReleaseMilitaryForceItems(keptItemCount);
			SortMilitaryForceItems();
		}

		public void Clear()
		{
			// The list is hidden before its entries are returned to the pool.
			Hide(instant: true);
			ReleaseMilitaryForceItems(0);
		}

		int IComparer<AllMilitaryForcesWindow_MilitaryForceItem>.Compare(AllMilitaryForcesWindow_MilitaryForceItem lhs, AllMilitaryForcesWindow_MilitaryForceItem rhs)
		{
			// Casting CurrentSort to int indexes the seven-slot table, so a value outside 0 to 6
			// would throw here.
			if (MilitaryForceComparersPerSort[(int)allMilitaryForcesWindow.CurrentSort] == null)
			{
				Diagnostics.LogWarning($"Not implemented {allMilitaryForcesWindow.CurrentSort}");
			}
			int comparison = MilitaryForceComparersPerSort[(int)allMilitaryForcesWindow.CurrentSort]?.Invoke(lhs, rhs) ?? 0;
			if (comparison == 0)
			{
				// Equal keys fall back to ascending GUID, which keeps the order stable between
				// refreshes.
				comparison = lhs.Cache.SimulationEntityGUID.CompareTo(rhs.Cache.SimulationEntityGUID);
			}
			if (allMilitaryForcesWindow.DescendingToggleState)
			{
				// The descending flag negates the whole result, tie-break included. For example,
				// with the upkeep sort and upkeeps of 5 and 3, the result 1 becomes -1, so the
				// entry with upkeep 5 comes first.
				comparison *= -1;
			}
			return comparison;
		}
	}
}

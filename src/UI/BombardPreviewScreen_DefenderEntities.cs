/*
 * Lays out the defender side of a bombard preview as one list per target entity type, and sizes
 * that side against the attacker panel. PostLoad must run first: it builds the per-type buckets,
 * binds and orders the child lists, and caches a height for each possible entity count, while
 * PreUnload tears these down. Refresh filters and sorts the incoming results into a scratch
 * buffer, spreads them into buckets whose indices match the sorted list array, then hands each
 * visible list its bucket. GetCorrectHeightFromAttackerHeight reads those buckets, so its answer
 * reflects only the last Refresh.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor;
	using Cyrotor.Mercury.Data.UI;
	using Cyrotor.Mercury.Interop;
	using static Cyrotor.Mercury.Interop.RequestBombardPreview;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.Mercury.UI.Helpers;
	using static Cyrotor.Mercury.UI.Helpers.GameUtils;
	using Cyrotor.UI;
	using Cyrotor.UI.Layouts;
	using Cyrotor.UI.Renderers;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class BombardPreviewScreen_DefenderEntities : UIComponent
	{
		/// <summary>
		/// Capacity of each list: the number of items and ghost rows reserved per list, and the
		/// number of entries in the cached height table.
		/// </summary>
		private const int MaxNumberOfEntitiesSlot = 7;

		[SerializeField]
		private UITransform defenderEntityListsGroup;

		[SerializeField]
		private BombardPreviewScreen_DefenderEntityList defenderEntityListSample;


		[NonSerialized]
		private BombardPreviewScreen_DefenderEntityList[] allDefenderEntityLists;

		[NonSerialized]
		private BombardPreviewScreen_DefenderEntityListComparer defenderEntityListComparer = new BombardPreviewScreen_DefenderEntityListComparer();


		/// <summary>
		/// One bucket per bound list, indexed the same as allDefenderEntityLists after sorting, so
		/// a list's own array index finds its results.
		/// </summary>
		private ListOfStruct<BombardResultPreview>[] bombardResultPreviewsPerEntityType;

		/// <summary>
		/// Scratch buffer reused on every Refresh so the filtered results can be sorted without
		/// allocating a new list.
		/// </summary>
		private ListOfStruct<BombardResultPreview> workingBombardResultPreviewInfos = new ListOfStruct<BombardResultPreview>();

		/// <summary>
		/// Entry i holds the height a list needs for i + 1 entities, so entry 2 is the height for
		/// three rows.
		/// </summary>
		private float[] entityListHeightPerNumberOfEntities;


		/// <summary>
		/// Picks the panel height so the defender and attacker sides line up. The tallest bucket
		/// wins if it already needs more room than the attacker; otherwise the smallest cached
		/// height that reaches the attacker height is used, capped at the last entry. Example: with
		/// cached heights 100, 150 and 200 and a tallest bucket of 2, an attacker height of 120
		/// gives 150 with two ghost rows, while 180 gives 200 with three.
		/// </summary>
		public float GetCorrectHeightFromAttackerHeight(float attackerHeight, out int numberOfGhostItems)
		{
			numberOfGhostItems = 0;

			// NOTE: We need to compute the maximum number of entities shown.
			int maximumNumberOfEntities = GetMaximumNumberOfEntitiesShown();

			// When every bucket is empty the index is -1, so the result is zero height with no
			// ghost rows.
			int entityListHeightPerNumberOfEntitiesIndex = maximumNumberOfEntities - 1;
			if (entityListHeightPerNumberOfEntitiesIndex < 0)
			{
				return 0;
			}

			float maximumEntityListHeight = this.entityListHeightPerNumberOfEntities[entityListHeightPerNumberOfEntitiesIndex];
			if (maximumEntityListHeight > attackerHeight)
			{
				numberOfGhostItems = maximumNumberOfEntities;
				return maximumEntityListHeight;
			}

			int entityListHeightPerNumberOfEntitiesLength = this.entityListHeightPerNumberOfEntities.Length;
			// Scans upward for the first entity count whose height reaches the attacker height, so
			// the ghost rows fill the gap.
			for (int index = 0; index < entityListHeightPerNumberOfEntitiesLength; index++)
			{
				float entityListHeight = this.entityListHeightPerNumberOfEntities[index];
				if (entityListHeight >= attackerHeight)
				{
					numberOfGhostItems = index + 1;
					return entityListHeight;
				}
			}

			// Even the tallest cached height is shorter than the attacker side, so every slot is
			// shown as a ghost row.
			numberOfGhostItems = entityListHeightPerNumberOfEntitiesLength;
			return this.entityListHeightPerNumberOfEntities[this.entityListHeightPerNumberOfEntities.Length - 1];
		}

		public void PostLoad()
		{
			// Buckets are created before the lists are reserved; both are sized from the same enum
			// value, so their indices line up.
			InitializeBombardResultPreviewsPerEntityType();

			ReserveDefenderEntityListItems();

			Array.Resize(ref this.entityListHeightPerNumberOfEntities, MaxNumberOfEntitiesSlot);
			// Every list is cloned from one sample, so the first list's measurements stand for all
			// of them.
			for (int index = 0; index < MaxNumberOfEntitiesSlot; index++)
			{
				int entityCount = index + 1;
				this.entityListHeightPerNumberOfEntities[index] = this.allDefenderEntityLists[0].ComputeWantedHeight(entityCount);
			}
		}

		public void PreUnload()
		{
			this.bombardResultPreviewsPerEntityType = null;

			ReleaseDefenderEntityListItems();

			this.entityListHeightPerNumberOfEntities = null;
		}

		/// <summary>
		/// Releases every item from the visible lists, hiding them at once when instant is true;
		/// hidden lists are skipped.
		/// </summary>
		public void ClearDefenderEntityItems(bool instant = false)
		{
			int allDefenderEntityListsLength = this.allDefenderEntityLists.Length;
			for (int index = 0; index < allDefenderEntityListsLength; index++)
			{
				BombardPreviewScreen_DefenderEntityList defenderEntityList = this.allDefenderEntityLists[index];
				if (defenderEntityList == null || defenderEntityList.UITransform.VisibleSelf == false)
				{
					continue;
				}

				defenderEntityList.ReleaseEntityItems(0, instant);
			}
		}

		public void Refresh(ref BombardPreviewInfo bombardPreviewInfo)
		{
			// Order matters: buckets are filled from the sorted scratch buffer, and the lists are
			// refreshed only after every bucket holds its results.
			FillBombardResultPreviewInfos(bombardPreviewInfo.Results, bombardPreviewInfo.ResultsCount);
			FillBombardResultPreviewsPerEntityType();

			RefreshDefenderEntityLists(ref bombardPreviewInfo);
		}

		/// <summary>
		/// Passes the same ghost count to every visible list so their rows line up across lists.
		/// </summary>
		public void RefreshGhosts(int numberOfGhostItems)
		{
			int allDefenderEntityListsLength = this.allDefenderEntityLists.Length;
			for (int index = 0; index < allDefenderEntityListsLength; index++)
			{
				BombardPreviewScreen_DefenderEntityList defenderEntityList = this.allDefenderEntityLists[index];
				if (defenderEntityList == null || defenderEntityList.UITransform.VisibleSelf == false)
				{
					continue;
				}

				int defenderListItemIndex = IndexOfDefenderListItem(defenderEntityList.BombardTargetEntityType);
				if (defenderListItemIndex >= 0)
				{
					defenderEntityList.RefreshGhosts(numberOfGhostItems);
				}
			}
		}

		private void InitializeBombardResultPreviewsPerEntityType()
		{
			// One bucket per enum value from 1 up to Settlement, matching the types bound in
			// ReserveDefenderEntityListItems.
			int bombardResultPreviewsPerEntityTypeCount = (int)BombardTargetEntityType.Settlement;
			this.bombardResultPreviewsPerEntityType = new ListOfStruct<BombardResultPreview>[bombardResultPreviewsPerEntityTypeCount];

			for (int index = 0; index < bombardResultPreviewsPerEntityTypeCount; index++)
			{
				this.bombardResultPreviewsPerEntityType[index] = new ListOfStruct<BombardResultPreview>();
			}
		}


		private void ReserveDefenderEntityListItems()
		{
			int bombardTargetEntityTypeCount = (int)BombardTargetEntityType.Settlement;
			// Clones the sample until the group holds enough children for one list per target
			// type.
			this.defenderEntityListsGroup.ReserveChildren(bombardTargetEntityTypeCount, this.defenderEntityListSample.transform);

			this.allDefenderEntityLists = new BombardPreviewScreen_DefenderEntityList[bombardTargetEntityTypeCount];

			int lastIndex = 0;

			BombardPreviewScreen_DefenderEntityList[] defenderEntityLists = this.defenderEntityListsGroup.GetComponentsInChildren<BombardPreviewScreen_DefenderEntityList>();
			for (int index = 0; index < bombardTargetEntityTypeCount; index++)
			{
				// Types are bound starting at value 1, so index 0 gets the type whose value is 1
				// and the last index gets Settlement.
				BombardTargetEntityType bombardTargetEntityType = (BombardTargetEntityType)(index + 1);

				BombardPreviewScreen_DefenderEntityList defenderEntityList = defenderEntityLists[lastIndex];
				defenderEntityList.Bind(bombardTargetEntityType, MaxNumberOfEntitiesSlot);

				this.allDefenderEntityLists[index] = defenderEntityList;
				lastIndex++;
			}

			// Hide any other entity list item set in this component...
			for (int defenderEntityListsLength = defenderEntityLists.Length; lastIndex < defenderEntityListsLength; lastIndex++)
			{
				defenderEntityLists[lastIndex].UITransform.VisibleSelf = false;
			}

			// Sorting puts Fortification first and Settlement last; sibling indices are then reset
			// so the on-screen order follows the sorted array.
			Array.Sort(this.allDefenderEntityLists, this.defenderEntityListComparer);
			{
				int allDefenderEntityListsLength = this.allDefenderEntityLists.Length;
				for (int index = 0; index < allDefenderEntityListsLength; index++)
				{
					if (this.allDefenderEntityLists[index] != null)
					{
						this.allDefenderEntityLists[index].transform.SetSiblingIndex(index);
					}
				}
			}
		}

		private void ReleaseDefenderEntityListItems()
		{
			// A null array gives a zero length, so a second call after the array is cleared does
			// nothing.
			int allDefenderEntityListsLength = this.allDefenderEntityLists?.Length ?? 0;
			for (int index = 0; index < allDefenderEntityListsLength; index++)
			{
				BombardPreviewScreen_DefenderEntityList defenderEntityList = this.allDefenderEntityLists[index];
				if (defenderEntityList != null)
				{
					defenderEntityList.Unbind();
				}
			}

			this.allDefenderEntityLists = null;
		}

		private void FillBombardResultPreviewInfos(BombardResultPreview[] bombardResultPreviews, int count)
		{
			// Results with an invalid entity, no type, or the Roundhouse type are dropped; the
			// rest are sorted so each bucket inherits that order.
			this.workingBombardResultPreviewInfos.Clear();

			for (int index = 0; index < count; index++)
			{
				ref BombardResultPreview bombardResultPreview = ref bombardResultPreviews[index];
				if (bombardResultPreview.EntityGUID.IsValid == false
				 || bombardResultPreview.BombardTargetEntityType == BombardTargetEntityType.Undefined
				 || bombardResultPreview.BombardTargetEntityType == BombardTargetEntityType.Roundhouse)
				{
					continue;
				}

				this.workingBombardResultPreviewInfos.Add(ref bombardResultPreview);
			}
			AllocFreeSorter.Sort(this.workingBombardResultPreviewInfos.Data, this.workingBombardResultPreviewInfos.Length, ComparersUtils.BombardResultPreviewFreeAllocComparer.CompareDelegate);
		}

		private void FillBombardResultPreviewsPerEntityType()
		{
			int bombardResultPreviewsPerEntityTypeLength = this.bombardResultPreviewsPerEntityType.Length;
			for (int index = 0; index < bombardResultPreviewsPerEntityTypeLength; index++)
			{
				// Buckets are cleared rather than recreated, so their storage is kept between
				// refreshes.
				this.bombardResultPreviewsPerEntityType[index]?.Clear();
			}

			int workingBombardResultPreviewInfosLength = this.workingBombardResultPreviewInfos.Length;
			for (int index = 0; index < workingBombardResultPreviewInfosLength; index++)
			{
				ref BombardResultPreview bombardResultPreview = ref this.workingBombardResultPreviewInfos.Data[index];

				BombardTargetEntityType bombardTargetEntityType = bombardResultPreview.BombardTargetEntityType;
				// Pylon results have no list of their own and are shown in the Fortification list.
				if (bombardTargetEntityType == BombardTargetEntityType.Pylon)
				{
					bombardTargetEntityType = BombardTargetEntityType.Fortification;
				}

				int defenderListItemIndex = IndexOfDefenderListItem(bombardTargetEntityType);
				this.bombardResultPreviewsPerEntityType[defenderListItemIndex].Add(ref bombardResultPreview);
			}
		}

		/// <summary>
		/// Linear search for the list bound to a type, returning its array index or -1.
		/// </summary>
		private int IndexOfDefenderListItem(BombardTargetEntityType bombardResultPreviewEntityType, int startIndex = 0)
		{
			int allDefenderEntityListsLength = this.allDefenderEntityLists.Length;
			for (int index = startIndex; index < allDefenderEntityListsLength; index++)
			{
				BombardPreviewScreen_DefenderEntityList defenderEntityList = this.allDefenderEntityLists[index];
				if (defenderEntityList == null)
				{
					continue;
				}

				if (defenderEntityList.IsBoundTo(bombardResultPreviewEntityType) == false)
				{
					continue;
				}

				return index;
			}

			return -1;
		}

		private void RefreshDefenderEntityLists(ref BombardPreviewInfo bombardPreviewInfo)
		{
			// The plain military list and the battle list swap: exactly one of them is visible,
			// depending on whether a battle is targeted.
			int militaryGroupDefenderEntityListIndex = IndexOfDefenderListItem(BombardTargetEntityType.Military);
			int militaryGroupBattleDefenderEntityListIndex = IndexOfDefenderListItem(BombardTargetEntityType.MilitaryBattle);

			this.allDefenderEntityLists[militaryGroupDefenderEntityListIndex].UITransform.VisibleSelf = bombardPreviewInfo.TargetingABattle == false;
			this.allDefenderEntityLists[militaryGroupBattleDefenderEntityListIndex].UITransform.VisibleSelf = bombardPreviewInfo.TargetingABattle;

			int allDefenderEntityListsLength = this.allDefenderEntityLists.Length;
			for (int index = 0; index < allDefenderEntityListsLength; index++)
			{
				BombardPreviewScreen_DefenderEntityList defenderEntityList = this.allDefenderEntityLists[index];

				if (defenderEntityList == null || defenderEntityList.UITransform.VisibleSelf == false)
				{
					continue;
				}

				int defenderListItemIndex = IndexOfDefenderListItem(defenderEntityList.BombardTargetEntityType);
				if (defenderListItemIndex < 0)
				{
					continue;
				}

				// Each list receives the bucket at its own index; an empty bucket leaves the list
				// with a zero count.
				defenderEntityList.Refresh(this.bombardResultPreviewsPerEntityType[defenderListItemIndex]);
			}
		}

		/// <summary>
		/// Returns the size of the largest bucket, or zero when all buckets are empty.
		/// </summary>
		private int GetMaximumNumberOfEntitiesShown()
		{
			int maximumNumberOfEntitiesShown = 0;

			int bombardResultPreviewsPerEntityTypeLength = this.bombardResultPreviewsPerEntityType.Length;
			for (int index = 0; index < bombardResultPreviewsPerEntityTypeLength; index++)
			{
				if (this.bombardResultPreviewsPerEntityType[index].Length > maximumNumberOfEntitiesShown)
				{
					maximumNumberOfEntitiesShown = this.bombardResultPreviewsPerEntityType[index].Length;
				}
			}

			return maximumNumberOfEntitiesShown;
		}




		private class BombardPreviewScreen_DefenderEntityListComparer : IComparer<BombardPreviewScreen_DefenderEntityList>
		{
			public int Compare(BombardPreviewScreen_DefenderEntityList lhs, BombardPreviewScreen_DefenderEntityList rhs)
			{
				if (lhs == null)
				{
					return 1;
				}
				if (rhs == null)
				{
					return 1;
				}

				// Always display Fortifications first
				if (lhs.BombardTargetEntityType == BombardTargetEntityType.Fortification || rhs.BombardTargetEntityType == BombardTargetEntityType.Fortification)
				{
					return lhs.BombardTargetEntityType == BombardTargetEntityType.Fortification ? -1 : 1;
				}

				// Always display Settlement last.
				if (lhs.BombardTargetEntityType == BombardTargetEntityType.Settlement || rhs.BombardTargetEntityType == BombardTargetEntityType.Settlement)
				{
					return lhs.BombardTargetEntityType == BombardTargetEntityType.Settlement ? 1 : -1;
				}

				// Types other than Fortification and Settlement keep the order of their numeric
				// enum values.
				int lhsBombardTargetEntityType = (int)lhs.BombardTargetEntityType;
				int rhsBombardTargetEntityType = (int)rhs.BombardTargetEntityType;
				return lhsBombardTargetEntityType.CompareTo(rhsBombardTargetEntityType);
			}
		}
	}
}

/*
 * Lists active religions grouped under tier headings, placing pooled
 * ReligionTenetsScreen_ReligionItem rows and a fixed array of tier labels side by side in
 * itemsTable. DoReserveItems must run before Refresh shows any row, because SortReligionItems
 * reads allTierLabels. Refresh reuses rows already bound to a religion and takes new rows from the
 * pool for other religions. Rows for religions no longer shown are released, and the remaining
 * rows are sorted with the tier labels placed between them.
 */
using System.Collections;
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Graphics.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System.Collections.Generic;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	// Manages all the religion items
	public class ReligionTenetsScreen_ReligionsList : UIComponent
	{
		// Assigned in Unity Inspector
		[SerializeField]
		private UITransform itemsTable;
		
		// Assigned in Unity Inspector
		[SerializeField]
		private UILabel tierLabelSample;

		private UILabel[] allTierLabels;
		
		// Assigned in Unity Inspector
		[SerializeField]
		private ReligionTenetsScreen_ReligionItem religionItemSample;
		
		private Pool<ReligionTenetsScreen_ReligionItem> religionItemsPool;

		private List<ReligionTenetsScreen_ReligionItem> currentReligionItems = new List<ReligionTenetsScreen_ReligionItem>();

		public IEnumerator DoReserveItems()
		{
			int numberOfTiers = Snapshots.ReligionSnapshot.PresentationData.TenetTierInfo.Length;

			var allLabels = new List<UILabel>();
			this.itemsTable.GetComponentsInChildren<UILabel>(allLabels);
			int numberOfLabels = allLabels.Count;

			// Only labels that are direct children of itemsTable count; labels nested inside rows
			// are dropped.
			for (int i = allLabels.Count - 1; i >= 0; i--)
			{
				if (allLabels[i].UITransform.Parent != this.itemsTable)
				{
					allLabels.RemoveAt(i);
					--numberOfLabels;
				}
			}

			if (numberOfLabels < numberOfTiers)
			{
				// Missing labels are cloned from the sample one per frame; with 1 label and 3
				// tiers, two are created over two frames.
				for (int i = numberOfLabels; i < numberOfTiers; i++)
				{
					allLabels.Add(this.itemsTable.InstantiateChild(this.tierLabelSample.transform).GetComponent<UILabel>());
					yield return null;
				}
			}

			// One label per tier is kept; with 5 labels and 3 tiers, labels 3 and 4 are hidden.
			this.allTierLabels = allLabels.GetRange(0, numberOfTiers).ToArray();
			for (int i = numberOfTiers; i < numberOfLabels; i++)
			{
				allLabels[i].UITransform.VisibleSelf = false;
			}
		}

		public void ReleaseItems()
		{
			this.allTierLabels = null;
		}

		public void Refresh()
		{
			int numberOfItems = 0;
			ref ArrayWithFrame<TenetInfo> tenetInfos = ref Snapshots.ReligionSnapshot.PresentationData.TenetInfo;

			for (int religionIndex = 0, count = Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Length; religionIndex < count; religionIndex++)
			{
				ref ReligionInfo religionInfo = ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo[religionIndex];

				var displayTenetTierIndex = GameUtils.Religion.ComputeMaxTenetTierIndex(ref religionInfo, ref tenetInfos);

				// A religion is listed only when active with a computed tier above 0; that tier
				// becomes the row's TierIndex.
				if (religionInfo.ReligionStatus != ReligionStatuses.Active || displayTenetTierIndex <= 0)
				{
					continue;
				}

				ReligionTenetsScreen_ReligionItem religionItem = null;
				
				// Reused rows move to the front via Insert at numberOfItems, and their old entry
				// is nulled so releasing skips them: [A(religion 0), B(religion 2)] with only
				// religion 2 shown becomes [B, A, null], and releasing from index 1 unbinds A and
				// drops both tail entries.
				int instantiatedSlotIndex = this.IndexOfReligionItem(religionIndex);
				if (instantiatedSlotIndex >= 0)
				{
					religionItem = this.currentReligionItems[instantiatedSlotIndex];
					this.currentReligionItems[instantiatedSlotIndex] = null;
				}
				else
				{
					religionItem = this.religionItemsPool.GetOrCreateItem();
					religionItem.Bind(ref religionInfo, religionIndex);
				}
				
				religionItem.Refresh(ref religionInfo, displayTenetTierIndex);
				this.currentReligionItems.Insert(numberOfItems, religionItem);
				numberOfItems++;
			}
			
			ReleaseReligionItems(numberOfItems);
			
			if (numberOfItems > 0)
			{
				SortReligionItems();
			}

			UITransform.VisibleSelf = numberOfItems > 0;
		}

		protected override void Load()
		{
			this.itemsTable.LoadIfNecessary();
			this.religionItemSample.LoadIfNecessary();

			base.Load();
			
			this.religionItemsPool.Load(this.itemsTable, this.religionItemSample);
		}

		protected override void Unload()
		{
			this.religionItemsPool.Unload();

			base.Unload();
		}

		private static int SortReligionItems(ReligionTenetsScreen_ReligionItem lhs, ReligionTenetsScreen_ReligionItem rhs)
		{
			int result = lhs.TierIndex.CompareTo(rhs.TierIndex);
			if (result != 0)
			{
				return result;
			}
			return lhs.ReligionIndex.CompareTo(rhs.ReligionIndex);
		}

		/// <summary>
		/// Rows are laid out with a tier label before the first row of each tier; tiers [1, 1, 3]
		/// give label, row, row, label, row, and every label from the third on is hidden.
		/// </summary>
		private void SortReligionItems()
		{
			// Sort by ascending tier then by religion index
			currentReligionItems.Sort(SortReligionItems);

			int count = this.currentReligionItems.Count;
			int childIndex = 0;

			int lastTierIndex = -1;
			int tierLabelIndex = 0;

			for (int i = 0; i < count; i++)
			{
				ReligionTenetsScreen_ReligionItem religionItem = this.currentReligionItems[i];

				if (religionItem.TierIndex != lastTierIndex)
				{
					UILabel tierLabel = this.allTierLabels[tierLabelIndex];
					tierLabel.Text = TextUtils.Localize("%ReligionTenetsScreenReligionListTierTitle", religionItem.TierIndex);
					tierLabel.UITransform.VisibleSelf = true;

					tierLabel.transform.SetSiblingIndex(childIndex);
					childIndex++;

					tierLabelIndex++;
					lastTierIndex = religionItem.TierIndex;
				}

				this.currentReligionItems[i].transform.SetSiblingIndex(childIndex);
				childIndex++;
			}

			int numberOfLabels = this.allTierLabels.Length;
			for (int i = tierLabelIndex; i < numberOfLabels; i++)
			{
				this.allTierLabels[i].UITransform.VisibleSelf = false;
			}
		}
		
		/// <summary>
		/// Unbinds and pools every non-null row from startingIndex on, then removes those entries
		/// from the list.
		/// </summary>
		private void ReleaseReligionItems(int startingIndex = 0)
		{
			int count = this.currentReligionItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				ReligionTenetsScreen_ReligionItem religionItem = this.currentReligionItems[i];
				if (religionItem != null)
				{
					religionItem.Unbind();
				
					this.religionItemsPool.ReleaseItem(religionItem);
				}
			}
			
			this.currentReligionItems.RemoveRange(startingIndex, count - startingIndex);
		}
		
		/// <summary>
		/// Linear scan for the non-null row bound to religionIndex; returns -1 if there is none.
		/// </summary>
		private int IndexOfReligionItem(int religionIndex, int startingIndex =0)
		{
			int count = this.currentReligionItems.Count;
			for (int i = 0; i < count; i++)
			{
				ReligionTenetsScreen_ReligionItem religionItem = this.currentReligionItems[i];
				if (religionItem != null)
				{
					if (religionItem.ReligionIndex == religionIndex)
					{
						return i;
					}
				}
			}

			return -1;
		}
	}
}

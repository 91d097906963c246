/*
 * Shows tenet items for the local religion, with each ReligionTenetItem parented inside its own
 * UIShowable slot in tenetsItemSlotTable. tenetItemsPool supplies the items and parks them under
 * tempTenetItemGroup while they are unbound. tenetItemSlotsPool holds the free slots: it starts
 * with those already in the table and grows by cloning the sample. ReligionTenetItem.Refresh
 * decides which items to bind or unbind and calls OnBindTenetItem and OnUnbindTenetItem to move
 * them into and out of slots.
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
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class ReligionTenetsScreen_CurrentTenetsGroup : UIComponent
	{
		// Assigned in Unity Inspector
		[SerializeField]
		private UITransform tenetsItemSlotTable;
		
		// Assigned in Unity Inspector
		[SerializeField]
		private UIShowable tenetItemSlotSample;

		private List<UIShowable> tenetItemSlotsPool = new List<UIShowable>();
		
		// Assigned in Unity Inspector
		[SerializeField]
		private UITransform tempTenetItemGroup;
		
		// Assigned in Unity Inspector
		[SerializeField]
		private PrefabReference tenetItemPrefab;

		private Pool<ReligionTenetItem> tenetItemsPool;

		private List<ReligionTenetItem> currentTenetItems = new List<ReligionTenetItem>();

		// Assigned in Unity Inspector
		[SerializeField]
		private UITooltip titleTooltip;

		public IEnumerator DoReserveItems()
		{
			// Reserves as many items as the snapshot has tenet tiers.
			yield return this.tenetItemsPool.DoReserveItems(Snapshots.ReligionSnapshot.PresentationData.TenetTierInfo.Length);
		}

		public void ReleaseItems()
		{
			ReligionTenetItem.Clear(ref this.tenetItemsPool, this.currentTenetItems);
		}

		public void Refresh()
		{
			bool anyTenets = Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex >= 0;
			// The whole group is hidden while the local empire has no religion (index below 0).
			this.UITransform.VisibleSelf = anyTenets;
			
			if (!anyTenets)
			{
				return;
			}

			ref ReligionInfo localReligionInfo = ref Snapshots.ReligionSnapshot.PresentationData.GetLocalReligionInfo();

			ReligionTenetItem.Refresh(ref localReligionInfo, ref this.tenetItemsPool, this.currentTenetItems, OnBindTenetItem, OnUnbindTenetItem, true);
			int numberOfTenetItems = this.currentTenetItems.Count;
			for (int i = 0; i < numberOfTenetItems; i++)
			{
				// Each slot is moved to sibling position i, so the slots in the table follow the
				// order of currentTenetItems.
				this.currentTenetItems[i].SetExpand(true, true);

				Transform transform = this.currentTenetItems[i].GetComponentInParent<UIShowable>().transform;
				transform.SetSiblingIndex(i);
			}

			titleTooltip.Message = TextUtils.Localize("%ReligionTenetsScreenActiveTenetsDescription", localReligionInfo.Name.ToString());
		}

		protected override void Load()
		{
			base.Load();
			
			this.tenetItemSlotsPool.AddRange(this.tenetsItemSlotTable.GetComponentsInChildren<UIShowable>());
			// The sample slot sits in the table too, so it is taken out to keep it from being
			// handed out as a live slot.
			this.tenetItemSlotsPool.Remove(this.tenetItemSlotSample);
			
			this.tenetItemsPool.Load(this.tempTenetItemGroup, this.tenetItemPrefab);
		}

		protected override void Unload()
		{
			this.tenetItemsPool.Unload();
			this.tenetItemSlotsPool.Clear();

			base.Unload();
		}

		private UIShowable GetOrCreateSlot()
		{
			UIShowable slot = null;
			if (this.tenetItemSlotsPool.Count > 0)
			{
				// Reuses the first free slot; when none is left, clones the sample into the table
				// and loads it.
				slot = this.tenetItemSlotsPool[0];
				this.tenetItemSlotsPool.RemoveAt(0);
			}
			else
			{
				slot = this.tenetsItemSlotTable.InstantiateChild(this.tenetItemSlotSample.transform).GetComponent<UIShowable>();
				slot.LoadIfNecessary();				
			}

			return slot;
		}

		private void ReleaseSlot(UIShowable slot)
		{
			this.tenetItemSlotsPool.Add(slot);
		}

		private void OnBindTenetItem(ReligionTenetItem item)
		{
			UIShowable slot = GetOrCreateSlot();
			
			slot.Show(false);
			
			item.transform.SetParent(slot.transform);
			item.UITransform.Width = slot.UITransform.Width;
		}

		private void OnUnbindTenetItem(ReligionTenetItem item)
		{
			// The slot must be found before reparenting, because afterwards the item's parent is
			// tempTenetItemGroup; the slot is then hidden instantly and freed.
			UIShowable slot = item.GetComponentInParent<UIShowable>();
			
			item.transform.SetParent(this.tempTenetItemGroup.transform);
			
			slot.Hide(true);

			ReleaseSlot(slot);
		}
	}
}

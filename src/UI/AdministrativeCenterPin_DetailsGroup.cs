/*
 * Holds the detail rows of an administrative center pin plus an optional pollution row, all read
 * from the owning pin's PresentationInfoRef. PostLoad reserves three rows bound to fixed item
 * types, and PreUnload releases them. Bind stores the pin that Refresh and OnBeginShow later use,
 * so Bind must come before them. Each refresh shows only the rows whose ShouldShow passes, then
 * marks the first and last shown rows for their corner styling. The pollution row appears only for
 * Level3 centers.
 */
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class AdministrativeCenterPin_DetailsGroup : UIShowable
	{
		[SerializeField]
		private UITransform detailItemsGroup;

		[SerializeField]
		private AdministrativeCenterPin_DetailsItem detailItemSample;

		[SerializeField]
		private PollutionTerritoryItem pollutionTerritoryItem;

		/// <summary>
		/// Null until PostLoad and again after PreUnload; the loops then use a count of zero.
		/// </summary>
		private AdministrativeCenterPin_DetailsItem[] detailItems;

		/// <summary>
		/// Set by Bind and cleared by Unbind; Refresh and OnBeginShow dereference it.
		/// </summary>
		private AdministrativeCenterPin administrativeCenterPin;

		public void PostLoad()
		{
			ReserveDetailItems();
		}

		public void PreUnload()
		{
			ReleaseDetailItems();
		}

		public void Bind(AdministrativeCenterPin pin)
		{
			administrativeCenterPin = pin;
			ref AdministrativeCenterInfo presentationInfoRef = ref administrativeCenterPin.PresentationInfoRef;
			// The pollution row is shown and bound only for Level3 centers, using the settlement
			// looked up by SettlementIndex in the global snapshot.
			if (CanGeneratePollution(ref presentationInfoRef))
			{
				pollutionTerritoryItem.UITransform.VisibleSelf = true;
				ref SettlementInfo settlementInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[presentationInfoRef.SettlementIndex];
				pollutionTerritoryItem.Bind(ref settlementInfo, administrativeCenterPin.PresentationInfoRef.TerritoryIndex);
			}
			else
			{
				pollutionTerritoryItem.UITransform.VisibleSelf = false;
			}
		}

		public void Unbind()
		{
			pollutionTerritoryItem.Unbind();
			administrativeCenterPin = null;
		}

		public void Refresh(AdministrativeCenterPinsConfig.Flags configFlags, bool instant = false)
		{
			RefreshDetailItems(ref administrativeCenterPin.PresentationInfoRef, instant);
			ref AdministrativeCenterInfo presentationInfoRef = ref administrativeCenterPin.PresentationInfoRef;
			// The type check runs again on every refresh, so the pollution row follows changes in
			// the center's level.
			if (CanGeneratePollution(ref presentationInfoRef))
			{
				pollutionTerritoryItem.UITransform.VisibleSelf = true;
				ref SettlementInfo settlementInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[presentationInfoRef.SettlementIndex];
				pollutionTerritoryItem.Refresh(ref settlementInfo, administrativeCenterPin.PresentationInfoRef.TerritoryIndex);
			}
			else
			{
				pollutionTerritoryItem.UITransform.VisibleSelf = false;
			}
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Rows are refreshed instantly on show, regardless of the instant argument.
			RefreshDetailItems(ref administrativeCenterPin.PresentationInfoRef, instant: true);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			// Hiding the group hides every detail row with the same instant setting.
			int count = detailItems?.Length ?? 0;
			for (int index = 0; index < count; index++)
			{
				detailItems[index].Hide(instant);
			}
		}

		private void RefreshDetailItems(ref AdministrativeCenterInfo administrativeCenterInfo, bool instant = false)
		{
			int count = detailItems?.Length ?? 0;
			for (int index = 0; index < count; index++)
			{
				AdministrativeCenterPin_DetailsItem detailItem = detailItems[index];
				// A row is refreshed only when ShouldShow passes for the current info. The first
				// and last marks are recomputed after all rows have updated their visibility.
				bool shouldShow = detailItem.ShouldShow(ref administrativeCenterInfo);
				detailItem.UpdateVisibility(shouldShow, instant);
				if (shouldShow)
				{
					detailItem.Refresh(ref administrativeCenterInfo, instant);
				}
			}
			NotifyDetailItemsPosition();
		}

		private void NotifyDetailItemsPosition()
		{
			// Walks the shown rows in order. Each has its corner radius reset, and rows after the
			// first have both marks cleared; then the first gets SetAsFirst and the last gets
			// SetAsLast. A single shown row receives both marks, and with no shown rows none is
			// marked.
			AdministrativeCenterPin_DetailsItem firstShownItem = null;
			AdministrativeCenterPin_DetailsItem lastShownItem = null;
			int count = detailItems?.Length ?? 0;
			for (int index = 0; index < count; index++)
			{
				AdministrativeCenterPin_DetailsItem detailItem = detailItems[index];
				if (detailItem.Shown)
				{
					detailItem.ResetCornerRadius();
					if (firstShownItem == null)
					{
						firstShownItem = detailItem;
					}
					else
					{
						detailItem.SetAsFirst(value: false);
						detailItem.SetAsLast(value: false);
					}
					lastShownItem = detailItem;
				}
			}
			if (firstShownItem != null)
			{
				firstShownItem.SetAsFirst(value: true);
			}
			if (lastShownItem != null)
			{
				lastShownItem.SetAsLast(value: true);
			}
		}

		private void ReserveDetailItems()
		{
			// Reserves itemCount + 1 children from the sample, then binds the first three found to
			// item types 1, 2 and 3 (type 0 is not used) and hides any further children.
			// GetComponentsInChildren must return at least three rows.
			int itemCount = 3;
			detailItemsGroup.ReserveChildren(itemCount + 1, detailItemSample.transform, "Item");
			detailItems = new AdministrativeCenterPin_DetailsItem[itemCount];
			int itemIndex = 0;
			AdministrativeCenterPin_DetailsItem[] childItems = detailItemsGroup.GetComponentsInChildren<AdministrativeCenterPin_DetailsItem>();
			for (int i = 1; i < 4; i++)
			{
				AdministrativeCenterPinItemType type = (AdministrativeCenterPinItemType)i;
				AdministrativeCenterPin_DetailsItem detailItem = childItems[itemIndex];
				detailItem.Bind(type);
				detailItems[itemIndex] = detailItem;
				itemIndex++;
			}
			for (int length = childItems.Length; itemIndex < length; itemIndex++)
			{
				childItems[itemIndex].Hide(instant: true);
			}
			// Moves the pollution item to the last sibling, so it follows the rows.
			pollutionTerritoryItem.transform.SetAsLastSibling();
		}

		private void ReleaseDetailItems()
		{
			// Unbinds each non-null row, then drops the array.
			int count = detailItems?.Length ?? 0;
			for (int index = 0; index < count; index++)
			{
				AdministrativeCenterPin_DetailsItem detailItem = detailItems[index];
				if (detailItem != null)
				{
					detailItem.Unbind();
				}
			}
			detailItems = null;
		}

		private bool CanGeneratePollution(ref AdministrativeCenterInfo adminCenterInfo)
		{
			return adminCenterInfo.Type == AdministrativeCenterType.Level3;
		}
	}
}

/*
 * Shows the local religion's tenets as a list of pooled items under a localized title that carries
 * the tenet count. Items are reserved up front, one per tenet tier, and Load must run before use
 * so the pool is tied to the table and item prefab. Refresh hides the group when the religion or
 * empire state rules it out. Otherwise it refills the items and expands them only if the fully
 * expanded list fits in the scroll view. Each pooled item's tooltip is anchored to the group while
 * loaded and released on unload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class ControlBannerReligionPopup_TenetsGroup : UIComponent
	{
		[SerializeField]
		private HorizontalTextSeparator title;

		[SerializeField]
		private PrefabReference tenetItemPrefab;

		[SerializeField]
		private UIScrollView scrollview;

		[SerializeField]
		private UITable1D table;

		private Pool<ReligionTenetItem> tenetItemsPool;

		private List<ReligionTenetItem> tenetItems = new List<ReligionTenetItem>();

		/// <summary>
		/// Coroutine step that reserves one pooled item per entry of TenetTierInfo before items are
		/// needed.
		/// </summary>
		public IEnumerable DoReserveTenetItems()
		{
			yield return this.tenetItemsPool.DoReserveItems(Snapshots.ReligionSnapshot.PresentationData.TenetTierInfo.Length);
			yield break;
		}

		public void Refresh()
		{
			if (!ControlBannerReligionPopup_TenetsGroup.CanShowTenetGroup())
			{
				base.UITransform.VisibleSelf = false;
				return;
			}
			// Also hides the group when any bit of the mask 49152 is set in the current empire's
			// MiscFlags.
			if (((int)Utils.GameUtils.GetCurrentEmpireInfo().MiscFlags & 49152) != 0)
			{
				base.UITransform.VisibleSelf = false;
				return;
			}
			int religionIndex = Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex;
			ReligionTenetItem.Refresh(ref Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[religionIndex], ref this.tenetItemsPool, this.tenetItems, null, null, false);
			this.AdjustExpansion();
			// The parameter array from TextUtils is filled in place and passed to both the title
			// and the tooltip Localize calls.
			LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[1];
			parameters[0] = new LocalizedStringParameter
			{
				StringValue = "%Tenet",
				FloatValue = (float)this.tenetItems.Count
			};
			this.title.Text = TextUtils.Localize("%ControlBannerReligionPopupTenetsTitle", parameters);
			UITooltip tooltip = this.title.GetTooltip();
			if (tooltip != null)
			{
				tooltip.Message = TextUtils.Localize("%ControlBannerReligionPopupTenetsDescription", parameters);
			}
			base.UITransform.VisibleSelf = true;
		}

		public void Clear()
		{
			ReligionTenetItem.Clear(ref this.tenetItemsPool, this.tenetItems);
		}

		/// <summary>
		/// False when the local empire has no religion (negative index) or the religion is in
		/// reformation.
		/// </summary>
		internal static bool CanShowTenetGroup()
		{
			int religionIndex = Snapshots.ReligionSnapshot.PresentationData.Local.ReligionIndex;
			if (religionIndex < 0)
			{
				return false;
			}
			ReligionInfo religionInfo = Snapshots.ReligionSnapshot.PresentationData.ReligionInfo.Data[religionIndex];
			return !Snapshots.ReligionSnapshot.PresentationData.Local.IsInReformation;
		}

		/// <summary>
		/// The table is loaded before the base and the pool, so the pool is loaded against an
		/// already loaded table.
		/// </summary>
		protected override void Load()
		{
			this.table.LoadIfNecessary();
			base.Load();
			this.tenetItemsPool.Load(this.table, this.tenetItemPrefab, new Action<ReligionTenetItem>(this.LoadTenetItem), new Action<ReligionTenetItem>(this.UnloadTenetItem));
		}

		protected override void Unload()
		{
			this.tenetItemsPool.Unload();
			base.Unload();
		}

		private void LoadTenetItem(ReligionTenetItem item)
		{
			item.Tooltip.Anchor = base.UITransform;
			// Anchors each item's tooltip to the whole group on all four sides instead of to the
			// item.
			item.Tooltip.AnchorMode = (UITooltipAnchorMode.Left | UITooltipAnchorMode.Right | UITooltipAnchorMode.Top | UITooltipAnchorMode.Bottom);
		}

		private void UnloadTenetItem(ReligionTenetItem item)
		{
			item.Tooltip.Anchor = null;
			item.Tooltip.AnchorMode = UITooltipAnchorMode.None;
		}

		/// <summary>
		/// Expands every item only when the total expanded height is strictly less than the scroll
		/// view's maximum height minus its top and bottom margins. For example, 500 - 20 - 20 = 460
		/// against 390 expands all items.
		/// </summary>
		private void AdjustExpansion()
		{
			float usableHeight = this.scrollview.MaxHeight - this.scrollview.TopMargin - this.scrollview.BottomMargin;
			float expandedHeight = this.ComputeExpandedHeight();
			bool expand = usableHeight > expandedHeight;
			int count = this.tenetItems.Count;
			for (int i = 0; i < count; i++)
			{
				this.tenetItems[i].SetExpand(expand, true);
			}
		}

		private float ComputeExpandedHeight()
		{
			int count = this.tenetItems.Count;
			// Two margins plus count - 1 gaps, e.g. margin 10, spacing 5, three items of 120 give
			// 20 + 10 + 360 = 390.
			float totalHeight = this.table.Margin * 2f + this.table.Spacing * (float)(count - 1);
			for (int i = 0; i < count; i++)
			{
				totalHeight += this.tenetItems[i].ComputeHeight(true);
			}
			return totalHeight;
		}
	}
}

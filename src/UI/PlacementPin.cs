/*
 * Shows a pin over one tile that the district placement evaluation marks valid. It displays
 * overall gains and losses, a row of extra resource items, and a duration or buyout-cost label
 * chosen by the active cursor. Bind refreshes the pin at once and, under a district placement
 * cursor, binds a breakdown tooltip whose target carries the settlement, tile and constructible
 * name. RefreshCurrentPosition restyles the pin from the hovered tile. The extra items are pooled
 * children of extraItemGroup, grown on demand and hidden when unused.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class PlacementPin : Pin<DistrictPlacementEvaluation.ValidTile>
	{
		/// <summary>
		/// Tooltip target exposing the settlement GUID, tile and constructible name through the
		/// provider interfaces. Clear resets them to Zero, -1 and Empty along with the base title
		/// and description.
		/// </summary>
		private class DistrictPlacementBreakdownTooltipTarget : TitleAndDescription, ISettlementGUIDProvider, ITileIndexProvider, IConstructibleDefinitionNameProvider
		{
			public SimulationEntityGUID SettlementGUID;

			public int TileIndex;

			public StaticString ConstructibleDefinitionName;

			SimulationEntityGUID ISettlementGUIDProvider.SettlementGUID => SettlementGUID;

			int ITileIndexProvider.TileIndex => TileIndex;

			StaticString IConstructibleDefinitionNameProvider.ConstructibleDefinitionName => ConstructibleDefinitionName;

			public override void Clear()
			{
				base.Clear();
				SettlementGUID = SimulationEntityGUID.Zero;
				TileIndex = -1;
				ConstructibleDefinitionName = StaticString.Empty;
			}
		}

		/// <summary>
		/// Static, so it is shared by every PlacementPin; Refresh passes it by ref to RefreshExtra.
		/// </summary>
		private static FimsInfo tempExtraFimsInfo;

		/// <summary>
		/// Pool of extra resource items, refilled from extraItemGroup's children on Load and
		/// whenever the pool grows.
		/// </summary>
		private List<PlacementPin_FimsItem> allExtraItems = new List<PlacementPin_FimsItem>();

		[SerializeField]
		private PlacementPin_FimsGroup topGroup;

		[SerializeField]
		private PlacementPin_FimsGroup bottomGroup;

		[SerializeField]
		private UILabel durationLabel;

		[SerializeField]
		private UITransform extraItemGroup;

		[SerializeField]
		private PlacementPin_FimsItem extraItemSample;

		[SerializeField]
		private UITransform pinLine;

		[SerializeField]
		private StyleAdditionalTagListeners styleAdditionalTagListeners;

		[SerializeField]
		private UITooltip breakdownTooltip;

		/// <summary>
		/// One target object per pin, reused across binds: BindTooltip refills it and Unbind clears
		/// it.
		/// </summary>
		private DistrictPlacementBreakdownTooltipTarget districtPlacementBreakdownTooltipTarget = new DistrictPlacementBreakdownTooltipTarget();

		public UITransform PinLine => pinLine;

		public override void Bind(DistrictPlacementEvaluation.ValidTile presentationInfo)
		{
			base.Bind(presentationInfo);
			BindTooltip();
			RefreshNow();
		}

		public override void Unbind()
		{
			breakdownTooltip.Unbind(true);
			districtPlacementBreakdownTooltipTarget.Clear();
			base.Unbind();
		}

		public override bool IsBoundTo(DistrictPlacementEvaluation.ValidTile presentationInfo)
		{
			return PresentationInfo.TileIndex == presentationInfo.TileIndex;
		}

		public void RefreshCurrentPosition(int tileIndex)
		{
			// A negative tile index means no tile is hovered, which leaves the pin with no extra
			// style tag. Otherwise the hovered pin is highlighted and every other pin is marked
			// inactive.
			bool anyHoveredTile = tileIndex >= 0;
			bool isHovered = tileIndex == PresentationInfo.TileIndex;
			RefreshStyleTags(anyHoveredTile, isHovered);
		}

		protected override void Load()
		{
			// The group is loaded before base.Load and its children are collected afterwards, so
			// the pool starts with the items present at load time.
			extraItemGroup.LoadIfNecessary();
			base.Load();
			extraItemGroup.GetComponentsInChildren(allExtraItems);
			styleAdditionalTagListeners.Reload();
		}

		protected override void Unload()
		{
			styleAdditionalTagListeners.Unload();
			base.Unload();
		}

		protected override void Refresh()
		{
			base.Refresh();
			DistrictPlacementEvaluation.ValidTile presentationInfo = PresentationInfo;
			PlacementPin_FimsGroup.Refresh(topGroup, bottomGroup, ref presentationInfo.OverallGains, ref presentationInfo.OverallLosses);
			RefreshExtra(ref tempExtraFimsInfo);
			// The label stays hidden whenever TryRefreshDurationLabel reports nothing to show, so
			// any earlier text remains unseen.
			durationLabel.UITransform.VisibleSelf = TryRefreshDurationLabel(presentationInfo);
		}

		private void RefreshStyleTags(bool anyHoveredTile, bool isHovered)
		{
			styleAdditionalTagListeners.ClearTags();
			if (anyHoveredTile)
			{
				if (isHovered)
				{
					styleAdditionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted);
				}
				else
				{
					styleAdditionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Inactive);
				}
			}
			styleAdditionalTagListeners.ApplyTags();
		}

		private bool TryRefreshDurationLabel(DistrictPlacementEvaluation.ValidTile validTile)
		{
			// -1 means no duration. Any cursor other than the two placement cursors leaves it at
			// -1, which hides the label.
			int duration = -1;
			Presentation.Cursor currentCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor;
			if (currentCursor is SettlementPlacementCursor)
			{
				if (Snapshots.SettlementPlacementCursorSnapshot.PresentationData.PlacementEvaluation.SettleType == ArmyActionType.SettleCamp)
				{
					duration = (int)FixedPoint.Ceiling(validTile.BuildTime);
				}
			}
			else if (currentCursor is DistrictPlacementCursor districtPlacementCursor)
			{
				// With a buyout action, the label shows the buyout cost of the cursor's
				// construction instead of a duration.
				if (districtPlacementCursor.BuyoutActionType != ActionType.Empty)
				{
					StaticString constructibleDefinitionName = districtPlacementCursor.ConstructibleDefinitionName;
					int index = Snapshots.SettlementCursorSnapshot.PresentationData.IndexOfAvailableConstruction(constructibleDefinitionName);
					ref AvailableConstructionInfo constructionInfo = ref Snapshots.SettlementCursorSnapshot.PresentationData.AvailableConstructionInfos[index];
					durationLabel.Text = GameUtils.Settlement.GetFormattedBuyoutCosts(ref constructionInfo, districtPlacementCursor.BuyoutActionType);
					return true;
				}
				duration = (int)FixedPoint.Ceiling(validTile.BuildTime);
			}
			// Zero still counts as a duration, so a build time of 0 still shows a label.
			if (duration >= 0)
			{
				durationLabel.Text = FormatUtils.FormatDuration(duration);
				return true;
			}
			return false;
		}

		private void BindTooltip()
		{
			// Under any other cursor the tooltip stays unbound, since Unbind already unbound it.
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is DistrictPlacementCursor)
			{
				districtPlacementBreakdownTooltipTarget.Title = "%DistrictPlacementBreakdownTitle";
				districtPlacementBreakdownTooltipTarget.Description = "%DistrictPlacementBreakdownDescription";
				districtPlacementBreakdownTooltipTarget.ConstructibleDefinitionName = Snapshots.DistrictPlacementCursorSnapshot.PresentationData.ContructibleDefinitionName;
				districtPlacementBreakdownTooltipTarget.SettlementGUID = Snapshots.DistrictPlacementCursorSnapshot.PresentationData.EntityGUID;
				districtPlacementBreakdownTooltipTarget.TileIndex = PresentationInfo.TileIndex;
				breakdownTooltip.Bind(TooltipUtils.DistrictPlacement, districtPlacementBreakdownTooltipTarget);
			}
		}

		private void RefreshExtra(ref FimsInfo fims)
		{
			int fimsTypeCount = fims.CountFimsType();
			int count = allExtraItems.Count;
			// Grows the pool only when there are more resource types to show than items. This
			// relies on CountFimsType being at least the number of nonzero fields passed to
			// AddExtra below.
			if (count < fimsTypeCount)
			{
				extraItemGroup.ReserveChildren(fimsTypeCount, extraItemSample.transform, "Item");
				extraItemGroup.GetComponentsInChildren(allExtraItems);
			}
			int index = 0;
			// Items are filled in this fixed order, skipping zero values. For example, Food 2 and
			// Money -1 with every other field zero fill items 0 and 1.
			AddExtra(fims.Food, UIResourceType.Food, ref index);
			AddExtra(fims.Industry, UIResourceType.Industry, ref index);
			AddExtra(fims.Money, UIResourceType.Money, ref index);
			AddExtra(fims.Science, UIResourceType.Science, ref index);
			AddExtra(fims.PublicOrder, UIResourceType.PublicOrder, ref index);
			AddExtra(fims.Influence, UIResourceType.Influence, ref index);
			AddExtra(fims.Faith, UIResourceType.Faith, ref index);
			// Uses the pool size from before any growth; every item after the last filled one is
			// hidden and cleared.
			while (index < count)
			{
				PlacementPin_FimsItem item = allExtraItems[index];
				item.UITransform.VisibleSelf = false;
				item.Clear();
				index++;
			}
		}

		private void AddExtra(FixedPoint value, UIResourceType resource, ref int index)
		{
			// The index advances only for a nonzero value, so the filled items stay packed with no
			// gaps.
			if (value != FixedPoint.Zero)
			{
				allExtraItems[index++].Refresh(value, resource);
			}
		}
	}
}

/*
 * Shows one resource as a collapsible row whose table holds extractor rows taken from a shared
 * pool. A refresh pass calls OnRefreshBegin first, then RefreshExtractor for each offered
 * extractor, plus the Increment methods for the counters. It then calls RefreshTradeRoad for each
 * trade road and OnRefreshEnd last. During a pass, the front of the list holds this pass's rows in
 * order, and the rest holds last pass's rows, with null holes where rows were reused. OnRefreshEnd
 * returns those leftovers to the pool and updates the labels and the expand height.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TradePanel_ResourceItem : UIComponent
	{
		/// <summary>
		/// Raised with the resource type and the new toggle state whenever the expand toggle
		/// switches.
		/// </summary>
		public event Action<ResourceType, bool> OnExpanded;

		public event Action<TradePanel_ResourceItem, UIExpandState> OnExpandStateChanged;

		public ResourceType ResourceType
		{
			get
			{
				return this.resourceType;
			}
		}

		public UIExpandState CurrentExpandState
		{
			get
			{
				return this.currentExpandState;
			}
			// Raises OnExpandStateChanged only on a real change; assigning the current state does
			// nothing.
			private set
			{
				if (this.currentExpandState != value)
				{
					this.currentExpandState = value;
					Action<TradePanel_ResourceItem, UIExpandState> onExpandStateChanged = this.OnExpandStateChanged;
					if (onExpandStateChanged == null)
					{
						return;
					}
					onExpandStateChanged(this, this.currentExpandState);
				}
			}
		}

		public void Bind(ResourceDefinition resource)
		{
			this.resourceType = resource.ResourceType;
			UIMapper resourceMapper = Utils.DataUtils.GetUIMapper(resource.Name);
			if (resourceMapper != null)
			{
				this.picto.Texture = resourceMapper.GetImage(DataUtils.ImageSize.Picto);
				this.titleLabel.Text = resourceMapper.Title;
			}
			else
			{
				this.picto.Texture = Cyrotor.UI.UITexture.None;
				this.titleLabel.Text = Utils.TextUtils.ErrorText(resource.ToString());
			}
			this.resourceItemTooltipTarget.Refresh(resource);
			this.tooltip.Bind(TooltipUtils.Resource, this.resourceItemTooltipTarget, null);
			this.picto.StyleController.SetStyleNames((resource is LuxuryResourceDefinition) ? Utils.GameUtils.Resources.LuxuryPictoStyle : Utils.GameUtils.Resources.StrategicPictoStyle);
			this.Collapse(true);
			this.UITransform.VisibleSelf = true;
		}

		public void Unbind()
		{
			this.UITransform.VisibleSelf = false;
			this.tooltip.Unbind(true);
			this.resourceItemTooltipTarget.Clear();
			this.resourceType = ResourceType.None;
			this.numberOfExtractors = -1;
			this.numberOfTradeRoads = -1;
		}

		public void OnRefreshBegin()
		{
			// OnRefreshEnd removes every slot past the rows it kept, so no null should remain
			// here; any that do are dropped with a warning.
			if (this.PurgeExtractorItems() > 0)
			{
				Diagnostics.LogWarning("Empty cells were removed from 'currentExtractorItems' when there shouldn't be any.");
			}
			int count = this.currentExtractorItems.Count;
			// Every row loses its trade road index so that OnRefreshEnd can tell which rows got no
			// RefreshTradeRoad call during this pass.
			for (int i = 0; i < count; i++)
			{
				this.currentExtractorItems[i].ResetTradeRoad();
			}
			this.numberOfExtractorItems = 0;
			this.numberOfExtractors = 0;
			this.numberOfTradeRoads = 0;
		}

		public void IncrementNumberOfExtractors()
		{
			this.numberOfExtractors++;
		}

		public void IncrementNumberOfTradeRoads()
		{
			this.numberOfTradeRoads++;
		}

		public void OnRefreshEnd(ref Pool<TradePanel_ExtractorItem> itemsPool)
		{
			// Rows from the last pass that were not reused sit after numberOfExtractorItems. They
			// are unbound, returned to the pool and cut from the list.
			this.ReleaseExtractorItems(ref itemsPool, this.numberOfExtractorItems);
			for (int i = 0; i < this.numberOfExtractorItems; i++)
			{
				TradePanel_ExtractorItem extractorItem = this.currentExtractorItems[i];
				// Rows still at -1 had no trade road this pass and go back to showing the buy
				// button.
				if (extractorItem.TradeRoadIndex < 0)
				{
					extractorItem.Refresh();
				}
			}
			this.tradeRoadCountLabel.Text = this.numberOfTradeRoads.ToString();
			this.extractorsCountLabel.Text = this.numberOfExtractors.ToString();
			// While the row is open, the height target follows the new table height. A fully
			// expanded row also snaps to the end so the new height applies at once.
			if (this.CurrentExpandState == UIExpandState.Expanded || this.CurrentExpandState == UIExpandState.Expanding)
			{
				this.UpdateHeightAnimator();
				if (this.CurrentExpandState == UIExpandState.Expanded)
				{
					this.expandAnimator.ResetAtRatio(1f, true);
				}
			}
		}

		public void RefreshExtractor(ref AvailableTradeRoadInfo availableTradeRoadInfo, int index, ref Pool<TradePanel_ExtractorItem> itemsPool)
		{
			TradePanel_ExtractorItem extractorItem = null;
			// The search starts at numberOfExtractorItems so only rows not yet placed this pass
			// are reused. Example: with list [A,B,C], the pass sees C first; C is found at 2, its
			// slot is nulled and it is inserted at 0, giving [C,A,B,null]. Then A is found at 1,
			// giving [C,A,null,B,null], and OnRefreshEnd releases B and cuts from index 2.
			int existingItemIndex = this.IndexOfExtractorItems(availableTradeRoadInfo.ExtractorGuid, this.numberOfExtractorItems);
			if (existingItemIndex >= 0)
			{
				extractorItem = this.currentExtractorItems[existingItemIndex];
				// Nulling the old slot keeps the item from being released later; a reused row is
				// not bound again.
				this.currentExtractorItems[existingItemIndex] = null;
			}
			else
			{
				extractorItem = itemsPool.GetOrCreateItem(false);
				extractorItem.Bind(ref availableTradeRoadInfo, index);
				if (this.extractorItemsTable.UITransform != extractorItem.UITransform.Parent)
				{
					extractorItem.transform.SetParent(this.extractorItemsTable.transform);
				}
			}
			this.currentExtractorItems.Insert(this.numberOfExtractorItems, extractorItem);
			this.numberOfExtractorItems++;
		}

		public void RefreshTradeRoad(ref TradeRoadInfo tradeRoadInfo)
		{
			// The extractor must have been added by RefreshExtractor in this pass; otherwise the
			// index is -1 and the list indexer throws.
			int index = this.IndexOfExtractorItems(tradeRoadInfo.ResourceExtractor, 0);
			this.currentExtractorItems[index].Refresh(ref tradeRoadInfo);
		}

		public void ReleaseAllExtractorItems(ref Pool<TradePanel_ExtractorItem> itemsPool)
		{
			this.ReleaseExtractorItems(ref itemsPool, 0);
		}

		/// <summary>
		/// The toggle is set first even when nothing else changes. An instant expand jumps the
		/// animator to its end. Otherwise the table is shown, the height target is updated and the
		/// animator runs forward. Play is called only if the animator is not already running, so
		/// during a running collapse only the direction changes.
		/// </summary>
		public void Expand(bool instant)
		{
			this.expandToggle.State = true;
			if (this.currentExpandState == UIExpandState.Expanded)
			{
				return;
			}
			if (instant)
			{
				this.CurrentExpandState = UIExpandState.Expanded;
				this.expandAnimator.ResetAtRatio(1f, true);
				return;
			}
			this.CurrentExpandState = UIExpandState.Expanding;
			this.extractorItemsTable.UITransform.VisibleSelf = true;
			this.UpdateHeightAnimator();
			this.expandAnimator.IsReversed = false;
			if (!this.expandAnimator.InProgress)
			{
				this.expandAnimator.Play();
			}
		}

		/// <summary>
		/// Mirrors Expand with the animator reversed; the table stays visible until the reversed
		/// run finishes in ExpandAnimator_InProgressChange.
		/// </summary>
		public void Collapse(bool instant)
		{
			this.expandToggle.State = false;
			if (this.currentExpandState == UIExpandState.Collapsed)
			{
				return;
			}
			if (instant)
			{
				this.CurrentExpandState = UIExpandState.Collapsed;
				this.expandAnimator.ResetAtRatio(0f, true);
				return;
			}
			this.CurrentExpandState = UIExpandState.Collapsing;
			this.expandAnimator.IsReversed = true;
			if (!this.expandAnimator.InProgress)
			{
				this.expandAnimator.Play();
			}
		}

		/// <summary>
		/// This method and CenterCameraOnExtractor read every slot without a null check; null holes
		/// exist only between RefreshExtractor and OnRefreshEnd.
		/// </summary>
		public bool ContainsExtractor(SimulationEntityGUID extractorGuid)
		{
			int count = this.currentExtractorItems.Count;
			for (int i = 0; i < count; i++)
			{
				if (this.currentExtractorItems[i].ExtratorGuid == extractorGuid)
				{
					return true;
				}
			}
			return false;
		}

		public void CenterCameraOnExtractor(SimulationEntityGUID extractor)
		{
			int count = this.currentExtractorItems.Count;
			for (int i = 0; i < count; i++)
			{
				TradePanel_ExtractorItem extractorItem = this.currentExtractorItems[i];
				if (extractorItem.ExtratorGuid == extractor)
				{
					extractorItem.CenterCameraOnExtractor();
					return;
				}
			}
		}

		protected override void Load()
		{
			this.expandToggle.LoadIfNecessary();
			this.expandAnimator.LoadIfNecessary();
			base.Load();
			this.expandToggle.Switch += this.ExpandToggle_Switch;
			this.expandAnimator.InProgressChange += this.ExpandAnimator_InProgressChange;
		}

		protected override void Unload()
		{
			this.expandToggle.Switch -= this.ExpandToggle_Switch;
			this.expandAnimator.InProgressChange -= this.ExpandAnimator_InProgressChange;
			base.Unload();
		}

		/// <summary>
		/// The height animation grows the row from its minimum by the table's height. For example,
		/// a minimum of 40 and a table 120 high give a maximum of 160.
		/// </summary>
		private void UpdateHeightAnimator()
		{
			IUIAnimationItem<float> uianimationItem = this.expandAnimator.FindItem<float>(Cyrotor.UI.Styles.ItemIdentifiers.Height, this.UITransform);
			uianimationItem.Max = uianimationItem.Min + this.extractorItemsTable.UITransform.Height;
		}

		/// <summary>
		/// Null slots are skipped; returns -1 when no row at or after startingIndex has the guid.
		/// </summary>
		private int IndexOfExtractorItems(SimulationEntityGUID extractorGuid, int startingIndex)
		{
			int count = this.currentExtractorItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				if (!(this.currentExtractorItems[i] == null) && this.currentExtractorItems[i].ExtratorGuid == extractorGuid)
				{
					return i;
				}
			}
			return -1;
		}

		private void ReleaseExtractorItems(ref Pool<TradePanel_ExtractorItem> itemsPool, int startingIndex)
		{
			int count = this.currentExtractorItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				TradePanel_ExtractorItem extractorItem = this.currentExtractorItems[i];
				if (extractorItem != null)
				{
					extractorItem.Unbind();
					itemsPool.ReleaseItem(extractorItem);
				}
			}
			// Removing the range afterwards drops the null holes as well as the released rows.
			this.currentExtractorItems.RemoveRange(startingIndex, count - startingIndex);
		}

		/// <summary>
		/// Only the end of a run matters: a reversed run ends collapsed with the table hidden, and
		/// a forward run ends expanded.
		/// </summary>
		private void ExpandAnimator_InProgressChange(UIAnimatorComponent source, bool inProgress)
		{
			if (!inProgress)
			{
				if (source.IsReversed)
				{
					this.extractorItemsTable.UITransform.VisibleSelf = false;
					this.CurrentExpandState = UIExpandState.Collapsed;
					return;
				}
				this.CurrentExpandState = UIExpandState.Expanded;
			}
		}

		private void ExpandToggle_Switch(IUIToggle source, bool state)
		{
			Action<ResourceType, bool> onExpanded = this.OnExpanded;
			if (onExpanded == null)
			{
				return;
			}
			onExpanded(this.resourceType, state);
		}

		private int PurgeExtractorItems()
		{
			int count = 0;
			// Walking backwards keeps RemoveAt from shifting slots that have not been visited yet.
			for (int itemIndex = this.currentExtractorItems.Count - 1; itemIndex >= 0; itemIndex--)
			{
				if (this.currentExtractorItems[itemIndex] == null)
				{
					this.currentExtractorItems.RemoveAt(itemIndex);
					count++;
				}
			}
			return count;
		}

		private ResourceItemTooltipTarget resourceItemTooltipTarget = new ResourceItemTooltipTarget();

		private ResourceType resourceType = ResourceType.None;

		[SerializeField]
		private UIImage picto;

		[SerializeField]
		private UILabel tradeRoadCountLabel;

		[SerializeField]
		private UILabel extractorsCountLabel;

		[SerializeField]
		private UILabel titleLabel;

		[SerializeField]
		private UITooltip tooltip;

		[SerializeField]
		private UIToggle expandToggle;

		[Header("ExtractorItems")]
		[SerializeField]
		private UITable1D extractorItemsTable;

		[SerializeField]
		private UIAnimatorComponent expandAnimator;

		private UIExpandState currentExpandState;

		private List<TradePanel_ExtractorItem> currentExtractorItems = new List<TradePanel_ExtractorItem>();

		/// <summary>
		/// Rows placed in the current pass, marking the boundary between kept and leftover entries;
		/// -1 until OnRefreshBegin, which must run before RefreshExtractor.
		/// </summary>
		private int numberOfExtractorItems = -1;

		private int numberOfExtractors = -1;

		private int numberOfTradeRoads = -1;
	}
}

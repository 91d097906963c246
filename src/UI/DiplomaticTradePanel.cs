/*
 * Shows, during diplomacy with another empire, the local empire's strategic and luxury resource
 * access on one side, and on the other the resources that empire could sell through available and
 * forward trade roads, grouped into one pooled item per resource type. RefreshNow is the hub:
 * between OnBeginShow and OnEndHide it runs whenever one of three snapshots changes. Each run
 * rebuilds the local side, then rebuilds the other side's items, reusing items from the previous
 * run in their new order and releasing leftovers. It then counts existing trade roads, applies
 * expand state and sibling order, and syncs the selection panel, map trade-road display and panel
 * height. Three fields carry state across these steps: currentResourceItems, the ordered list of
 * displayed items; allResourceItemsPerType, a lookup reset every refresh; and
 * allExpandedResources, which survives refreshes and is cleared on each show.
 */
namespace Cyrotor.Mercury.UI
{
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.Mercury.UI.Helpers;
	using Cyrotor.Mercury.UI.Windows;
	using Cyrotor.UI;
	using Cyrotor.UI.Interactables;
	using Cyrotor.UI.Layouts;
	using Cyrotor.UI.Renderers;
	using Cyrotor.UI.Windows;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	
	public class DiplomaticTradePanel : UIShowable, IDiplomaticPanel
	{
		/// <summary>
		/// Raised with the new height from RefreshHeight, and from RefreshNow when the selection
		/// panel opens or closes.
		/// </summary>
		public event Action<float> PreferredHeightChanged;
		
		/// <summary>
		/// While the selection panel is shown, the panel needs the taller of its own height and the
		/// selection panel's height.
		/// </summary>
		public float PreferredHeight
		{
			get
			{
				if (this.selectionPanel.Shown)
				{
					return Mathf.Max(this.selectionPanel.UITransform.Height, this.UITransform.Height);
				}
				else
				{
					return this.UITransform.Height;
				}
			}
		}
		
		/// <summary>
		/// Toggle off maps to imports from the selected empire, toggle on to exports to it.
		/// </summary>
		public PresentationTradeRoadController.TradeRoadDisplayType DefaultTradeRoadDisplayType
		{
			get
			{
				if (!this.importExportToggle.State)
				{
					return PresentationTradeRoadController.TradeRoadDisplayType.ImportsFromSelectedEmpire;
				}
				else
				{
					return PresentationTradeRoadController.TradeRoadDisplayType.ExportsToSelectedEmpire;
				}
			}
		}
		
		/// <summary>
		/// Reserves 12 items in each pool ahead of use; both pools are set up in Load, so this runs
		/// after it.
		/// </summary>
		public IEnumerator DoPostLoad()
		{
			yield return this.resourceItemsPool.DoReserveItems(12);
			yield return this.extractorItemsPool.DoReserveItems(12);
			this.selectionPanel.PostLoad();
		}

		public void PreUnload()
		{
			this.selectionPanel.PreUnload();
		}

		/// <summary>
		/// Each presentation start resets the toggle to imports.
		/// </summary>
		public IEnumerator OnPresentationStarted()
		{
			yield return this.myStrategicResources.DoLoadStrategicResources();
			this.myLuxuryResources.LoadItems(null);
			this.importExportToggle.State = false;
		}

		public void OnPresentationShuttingDown()
		{
			this.myStrategicResources.UnloadStrategicResources();
			this.myLuxuryResources.UnloadItems();
		}

		/// <summary>
		/// No relation (None or Pending) gives TradeFailure_NotPossible. WarFight gives
		/// TradeFailure_War unless the current empire has the WarIsPeace flag. For example,
		/// WarFight without the flag yields TradeFailure_War, and with it yields 0, meaning no
		/// failure.
		/// </summary>
		public UIFailureFlags ComputeTabsFailures(ref DiplomaticRelationSummaryInfo relationSummary)
		{
			EmpireInfo currentEmpireInfo = Utils.GameUtils.GetCurrentEmpireInfo();
			ExoticDiplomaticAbility exoticDiplomaticAbilityFlags = currentEmpireInfo.ExoticDiplomaticAbilityFlags;
			bool hasRelation = relationSummary.CurrentState != DiplomaticStateType.None && relationSummary.CurrentState != DiplomaticStateType.Pending;
			bool isAtWar = relationSummary.CurrentState == DiplomaticStateType.WarFight;
			bool warIsPeace = (exoticDiplomaticAbilityFlags & ExoticDiplomaticAbility.WarIsPeace) != 0;
			UIFailureFlags failureFlags = 0;
			if (!hasRelation)
			{
				failureFlags |= UIFailureFlags.TradeFailure_NotPossible;
			}
			else if (isAtWar && !warIsPeace)
			{
				failureFlags |= UIFailureFlags.TradeFailure_War;
			}
			return failureFlags;
		}

		/// <summary>
		/// This panel never consumes exit input.
		/// </summary>
		public bool TryCatchExitInput()
		{
			return false;
		}

		public void RefreshNow()
		{
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			ref EmpireInfo localEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];
			int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
			EmpireInfo otherEmpireInfo = Snapshots.GameSnapshot.PresentationData.EmpireInfo[otherEmpireIndex];
			ResourceInfo[] resourceInfo = localEmpireInfo.ResourceInfo;
			this.myStrategicResources.OtherEmpireIndex = otherEmpireIndex;
			this.myStrategicResources.RefreshNow();
			this.myStrategicLabel.Text = Utils.TextUtils.Localize("%DiplomaticTradePanelStrategicsTitle", localEmpireInfo.StrategicResourceAccessCount.Format());
			this.myLuxuryResources.OtherEmpireIndex = otherEmpireIndex;
			this.myLuxuryResources.Refresh(resourceInfo);
			this.myLuxuryLabel.Text = Utils.TextUtils.Localize("%DiplomaticTradePanelLuxuriesTitle", localEmpireInfo.LuxuryResourceAccessCount.Format());
			// Counts items placed at the front of currentResourceItems during this pass; the two
			// counters below are rebuilt from zero for the labels.
			int numberOfResourceItems = 0;
			this.numberOfTheirStrategics = 0;
			this.numberOfTheirLuxuries = 0;
			// Available roads and then forward roads fill slots 0 to n-1 of currentResourceItems.
			// Items from the previous pass that were not reused sit at index n and beyond, and are
			// released on the next line.
			this.RefreshAvailableTradeRoads(ref numberOfResourceItems);
			this.RefreshForwardTradeRoads(ref numberOfResourceItems);
			this.ReleaseTheirResourceItems(numberOfResourceItems);
			// Runs after the items exist, because existing trade roads are only counted on items
			// already in allResourceItemsPerType.
			this.RefreshTradeRoads();
			this.ApplyResourceItemsCounters();
			this.theirStrategicLabel.Text = Utils.TextUtils.Localize("%DiplomaticTradePanelStrategicsTitle", (float)this.numberOfTheirStrategics);
			this.theirLuxuryLabel.Text = Utils.TextUtils.Localize("%DiplomaticTradePanelLuxuriesTitle", (float)this.numberOfTheirLuxuries);
			// The previous extractor and visibility are captured before Refresh so that
			// transitions can be detected below.
			int extractorTileIndex = this.selectionPanel.ExtractorTileIndex;
			bool shown = this.selectionPanel.Shown;
			bool isSelectionShown = this.selectionPanel.Refresh();
			this.selectionPanel.UpdateVisibility(isSelectionShown);
			if (shown != isSelectionShown)
			{
				PreferredHeightChanged?.Invoke(PreferredHeight);
			}
			// With the selection open, the map shows the selected extractor's roads only when the
			// extractor changed. When the selection has just closed, the map returns to the
			// default import/export display.
			if (isSelectionShown)
			{
				if (this.selectionPanel.ExtractorTileIndex != extractorTileIndex)
				{
					Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(PresentationTradeRoadController.TradeRoadDisplayType.SelectedExtractor, otherEmpireIndex, this.selectionPanel.ExtractorTileIndex);
				}
			}
			else if (shown)
			{
				Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(this.DefaultTradeRoadDisplayType, otherEmpireIndex);
			}
			// Content stops taking input while the selection is open, and the mouse catcher is
			// enabled instead.
			this.contentGroup.InteractiveSelf = !isSelectionShown;
			this.contentGroup.GetComponentInChildren<WindowMouseCatcher>().enabled = isSelectionShown;
			this.RefreshHeight();
			// The tutorial is notified on every refresh, not only on transitions.
			if (isSelectionShown)
			{
				Presentation.PresentationTutorialController.NotifyDiplomacyTradeSelectionWindowOpened();
			}
			else
			{
				Presentation.PresentationTutorialController.NotifyDiplomacyTradeSelectionWindowClosed();
			}
		}

		/// <summary>
		/// Forgets all expand choices and returns every resource item and its extractor items to
		/// the pools.
		/// </summary>
		public void Clear()
		{
			allExpandedResources.Clear();
			this.ReleaseTheirResourceItems(0);
		}

		/// <summary>
		/// Child elements are loaded before base.Load and the pools so that both can use them.
		/// Resource items start under the strategic table; RefreshResourceItem moves new items to
		/// the luxury table when needed.
		/// </summary>
		protected override void Load()
		{
			this.theirStrategicTable.LoadIfNecessary();
			this.theirLuxuryTable.LoadIfNecessary();
			this.resourceItemSample.LoadIfNecessary();
			this.extractorItemsTmpGroup.LoadIfNecessary();
			this.extractorItemSample.LoadIfNecessary();
			this.expandAllButton.LoadIfNecessary();
			this.theirStrategicScrollview.LoadIfNecessary();
			this.theirLuxuryScrollview.LoadIfNecessary();
			this.importExportToggle.LoadIfNecessary();
			base.Load();
			this.resourceItemsPool.Load(this.theirStrategicTable, this.resourceItemSample, LoadResourceItem, UnloadResourceItem);
			this.extractorItemsPool.Load(this.extractorItemsTmpGroup, this.extractorItemSample, LoadExtractorItem, UnloadExtractorItem);
			this.theirStrategicScrollview.UITransform.PositionOrSizeChange += TheirResourceScrollViews_PositionOrSizeChange;
			this.theirLuxuryScrollview.UITransform.PositionOrSizeChange += TheirResourceScrollViews_PositionOrSizeChange;
			this.expandAllButton.LeftClick += ExpandAllButton_LeftClick;
			this.importExportToggle.Switch += ImportExportToggle_Switch;
			this.importExportToggle.UITransform.PositionOrSizeChange += ImportExportToggle_PositionOrSizeChange;
		}

		/// <summary>
		/// Detaches handlers and unloads the pools before base.Unload, in reverse of Load.
		/// </summary>
		protected override void Unload()
		{
			this.importExportToggle.UITransform.PositionOrSizeChange -= ImportExportToggle_PositionOrSizeChange;
			this.importExportToggle.Switch -= ImportExportToggle_Switch;
			this.expandAllButton.LeftClick -= ExpandAllButton_LeftClick;
			this.theirStrategicScrollview.UITransform.PositionOrSizeChange -= TheirResourceScrollViews_PositionOrSizeChange;
			this.theirLuxuryScrollview.UITransform.PositionOrSizeChange -= TheirResourceScrollViews_PositionOrSizeChange;
			this.resourceItemsPool.Unload();
			this.extractorItemsPool.Unload();
			base.Unload();
		}

		/// <summary>
		/// Expand choices reset on every show. The RefreshNow subscriptions are removed in
		/// OnEndHide rather than OnBeginHide, so refreshes continue while the hide transition
		/// plays.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			this.allExpandedResources.Clear();
			this.myStrategicResources.Show(true);
			Snapshots.GameSnapshot.PresentationDataChanged += RefreshNow;
			Snapshots.TradeSnapshot.PresentationDataChanged += RefreshNow;
			Snapshots.TradeAvailableSnapshot.PresentationDataChanged += RefreshNow;
			GodMode.Toggled += GodMode_Toggled;
			var tradeRoadDisplayType = this.DefaultTradeRoadDisplayType;
			FixImportExportTogglePosition();
			Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(tradeRoadDisplayType, Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex);
			// Paired with StopComputeOption in OnBeginHide.
			Snapshots.TradeAvailableSnapshot.StartComputeOption(TradeRoadPathComputeOptions.ExcludeBlockade);
			if (Presentation.PresentationCursorController.CurrentCursor is DiplomaticCursor_Trade tradeCursor)
			{
				tradeCursor.UpdateLocalEmpireImportationState(tradeRoadDisplayType);
			}
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			// Clears all trade-road display on the map as soon as hiding begins.
			Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(PresentationTradeRoadController.TradeRoadDisplayType.None);
			Snapshots.TradeAvailableSnapshot.StopComputeOption(TradeRoadPathComputeOptions.ExcludeBlockade);
		}

		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
			GodMode.Toggled -= GodMode_Toggled;
			Snapshots.GameSnapshot.PresentationDataChanged -= RefreshNow;
			Snapshots.TradeSnapshot.PresentationDataChanged -= RefreshNow;
			Snapshots.TradeAvailableSnapshot.PresentationDataChanged -= RefreshNow;
			// Releases every item once the panel is fully hidden.
			this.ReleaseTheirResourceItems(0);
		}

		/// <summary>
		/// Pooled items stay hidden until bound and refreshed, and are wired to the expand handlers
		/// for as long as they live in the pool.
		/// </summary>
		private void LoadResourceItem(TradePanel_ResourceItem item)
		{
			item.UITransform.VisibleSelf = false;
			item.OnExpanded += ResourceItem_OnExpanded;
			item.OnExpandStateChanged += Item_OnExpandStateChanged;
		}

		private void UnloadResourceItem(TradePanel_ResourceItem item)
		{
			item.OnExpandStateChanged -= Item_OnExpandStateChanged;
			item.OnExpanded -= ResourceItem_OnExpanded;
		}

		/// <summary>
		/// Extractor items stay hidden until used, and their buy button is routed to
		/// ExtractorItem_ClickOnBuyButton.
		/// </summary>
		private void LoadExtractorItem(TradePanel_ExtractorItem item)
		{
			item.UITransform.VisibleSelf = false;
			item.OnBuyButtonLeftClick += ExtractorItem_ClickOnBuyButton;
		}

		private void UnloadExtractorItem(TradePanel_ExtractorItem item)
		{
			item.OnBuyButtonLeftClick -= ExtractorItem_ClickOnBuyButton;
		}

		/// <summary>
		/// Array.Resize allocates the 32-slot lookup on first use. Clearing it every refresh means
		/// an item from the previous pass is found again only through currentResourceItems. Every
		/// ResourceType value used here must be below 32.
		/// </summary>
		private void RefreshAvailableTradeRoads(ref int numberOfResourceItems)
		{
			System.Array.Resize(ref allResourceItemsPerType, 32);
			System.Array.Clear(allResourceItemsPerType, 0, 32);
			
			AvailableTradeRoadInfo[] currentEmpireAvailableTradeRoad = Snapshots.TradeAvailableSnapshot.PresentationData.CurrentEmpireAvailableTradeRoad;
			int availableTradeRoadCount = ((currentEmpireAvailableTradeRoad != null) ? currentEmpireAvailableTradeRoad.Length : 0);
			int myEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.MyEmpireIndex;
			int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
			for (int i = 0; i < availableTradeRoadCount; i++)
			{
				ref AvailableTradeRoadInfo availableTradeRoad = ref currentEmpireAvailableTradeRoad[i];
				// Keeps only roads where the local empire buys from the other empire from a real
				// extractor (non-zero GUID).
				if (availableTradeRoad.BuyerIndex == myEmpireIndex && availableTradeRoad.SellerIndex == otherEmpireIndex && !(availableTradeRoad.ExtractorGuid == SimulationEntityGUID.Zero))
				{
					ResourceType resource = availableTradeRoad.Resource;
					ResourceDefinition resourceDefinition = Presentation.PresentationUIController.ResourcesDefinition[(int)resource];
					if (resourceDefinition is StrategicResourceDefinition)
					{
						// Counts road entries, not resource types: two available roads for the
						// same strategic resource add 2.
						this.numberOfTheirStrategics++;
					}
					else if (resourceDefinition is LuxuryResourceDefinition)
					{
						this.numberOfTheirLuxuries++;
					}
					
					// i is the entry's index in CurrentEmpireAvailableTradeRoad; the buy handler
					// later indexes that array with the index stored on the extractor item.
					RefreshResourceItem(ref availableTradeRoad, i, resourceDefinition, ref numberOfResourceItems);
				}
			}
		}

		/// <summary>
		/// Forward roads offered by the other empire are all shown, without the buyer, seller or
		/// extractor filter. Here i indexes AvailableForwardTradeRoads, which the buy handler reads
		/// when IsForward is set.
		/// </summary>
		private void RefreshForwardTradeRoads(ref int numberOfResourceItems)
		{
			int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
			ref TradeSnapshot.AvailableForwardTradeRoadCollection forwardTradeRoads = ref Snapshots.TradeAvailableSnapshot.PresentationData.AvailableForwardTradeRoadsPerEmpire[otherEmpireIndex];
			int count = forwardTradeRoads.Count;
			for (int i = 0; i < count; i++)
			{
				ref AvailableTradeRoadInfo forwardTradeRoad = ref forwardTradeRoads.AvailableForwardTradeRoads[i];
				ResourceType resource = forwardTradeRoad.Resource;
				ResourceDefinition resourceDefinition = Presentation.PresentationUIController.ResourcesDefinition[(int)resource];
				if (resourceDefinition is StrategicResourceDefinition)
				{
					this.numberOfTheirStrategics++;
				}
				else if (resourceDefinition is LuxuryResourceDefinition)
				{
					this.numberOfTheirLuxuries++;
				}
				RefreshResourceItem(ref forwardTradeRoad, i, resourceDefinition, ref numberOfResourceItems);
			}
		}

		/// <summary>
		/// Counts live trade roads (PoolAllocationIndex &gt;= 0) going from the other empire to the
		/// local one with a valid extractor. Roads for a resource that has no item this pass are
		/// skipped.
		/// </summary>
		private void RefreshTradeRoads()
		{
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
			int end = Snapshots.TradeSnapshot.PresentationData.TradeRoads.Length;
			for (int i = 0; i < end; i++)
			{
				ref TradeRoadInfo tradeRoad = ref Snapshots.TradeSnapshot.PresentationData.TradeRoads.Data[i];
				if (tradeRoad.PoolAllocationIndex >= 0 && tradeRoad.OriginEmpireIndex == otherEmpireIndex && tradeRoad.DestinationEmpireIndex == empireIndex && tradeRoad.ResourceExtractor.IsValid)
				{
					ResourceType tradedResource = tradeRoad.TradedResource;
					TradePanel_ResourceItem resourceItem = this.allResourceItemsPerType[(int)tradedResource];
					if (!(resourceItem == null))
					{
						resourceItem.IncrementNumberOfTradeRoads();
						// Road details are filled only for expanded resources; collapsed items
						// only count roads.
						if (allExpandedResources.Contains(tradedResource) || resourceItem.CurrentExpandState != UIExpandState.Collapsed)
						{
							resourceItem.RefreshTradeRoad(ref tradeRoad);
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds the item for a resource in three steps: first this pass's lookup, then the
		/// previous pass's list, then the pool. Example: the previous list is [Iron, Silk] and only
		/// Silk is available now. Silk is found at index 1, its slot is set to null, and it is
		/// inserted at 0, giving [Silk, Iron, null] with n=1. Releasing from 1 then frees Iron,
		/// skips the null and trims the list to [Silk].
		/// </summary>
		private void RefreshResourceItem(ref AvailableTradeRoadInfo current, int index, ResourceDefinition resourceDefinition, ref int numberOfResourceItems)
		{
			UITransform parentTable = ((resourceDefinition is StrategicResourceDefinition) ? this.theirStrategicTable.UITransform : this.theirLuxuryTable.UITransform);
			TradePanel_ResourceItem resourceItem = null;
			if (allResourceItemsPerType[(int)current.Resource] != null)
			{
				resourceItem = allResourceItemsPerType[(int)current.Resource];
			}
			else
			{
				int existingIndex = IndexOfResourceItem(resourceDefinition.ResourceType, numberOfResourceItems);
				if (existingIndex >= 0)
				{
					resourceItem = this.currentResourceItems[existingIndex];
					resourceItem.OnRefreshBegin();
					this.currentResourceItems[existingIndex] = null;
				}
				else
				{
					resourceItem = this.resourceItemsPool.GetOrCreateItem();
					resourceItem.Bind(resourceDefinition);
					resourceItem.OnRefreshBegin();
					// Pooled items may come from either table, so they are moved to the table
					// matching their category.
					if (resourceItem.UITransform.Parent != parentTable)
					{
						resourceItem.transform.SetParent(parentTable.transform);
					}
				}
				allResourceItemsPerType[(int)current.Resource] = resourceItem;
				this.currentResourceItems.Insert(numberOfResourceItems, resourceItem);
				numberOfResourceItems++;
			}
			// Each call represents one extractor offer for this resource.
			resourceItem.IncrementNumberOfExtractors();
			if (allExpandedResources.Contains(resourceDefinition.ResourceType) || resourceItem.CurrentExpandState != UIExpandState.Collapsed)
			{
				resourceItem.RefreshExtractor(ref current, index, ref this.extractorItemsPool);
			}
		}

		/// <summary>
		/// Returns the first non-null item of that type, or -1. Items before the current count are
		/// already in the per-type lookup, so a search from 0 only matches leftovers from the
		/// previous pass.
		/// </summary>
		private int IndexOfResourceItem(ResourceType resourceType, int startingIndex)
		{
			int count = this.currentResourceItems.Count;
			for (int i = 0; i < count; i++)
			{
				if (this.currentResourceItems[i] != null && this.currentResourceItems[i].ResourceType == resourceType)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Passing 0 releases everything. An item's extractor items are returned to the pool before
		/// the item itself is unbound and released. Null slots left by reuse are skipped and then
		/// trimmed.
		/// </summary>
		private void ReleaseTheirResourceItems(int startingIndex)
		{
			int count = this.currentResourceItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				TradePanel_ResourceItem resourceItem = this.currentResourceItems[i];

				if (resourceItem != null)
				{
					resourceItem.ReleaseAllExtractorItems(ref this.extractorItemsPool);
					resourceItem.Unbind();
					this.resourceItemsPool.ReleaseItem(resourceItem);
				}
			}
			this.currentResourceItems.RemoveRange(startingIndex, count - startingIndex);
		}

		/// <summary>
		/// Sibling order follows list order, which is the order of first appearance: available
		/// roads first, then forward roads. Expand or collapse is decided only by
		/// allExpandedResources.
		/// </summary>
		private void ApplyResourceItemsCounters()
		{
			int count = this.currentResourceItems.Count;
			for (int i = 0; i < count; i++)
			{
				TradePanel_ResourceItem resourceItem = this.currentResourceItems[i];
				if (resourceItem != null)
				{
					resourceItem.OnRefreshEnd(ref this.extractorItemsPool);
					resourceItem.transform.SetSiblingIndex(i);
					if (allExpandedResources.Contains(resourceItem.ResourceType))
					{
						resourceItem.Expand(instant: false);
					}
					else
					{
						resourceItem.Collapse(instant: false);
					}
				}
			}
		}

		/// <summary>
		/// Each side's height is the lowest bottom edge (Y + Height) of its two blocks plus
		/// bottomPadding, and becomes that group's height; the group's Y is then added. Example:
		/// blocks ending at 200 and 310 with padding 16 give a group height of 326, and Y 40 makes
		/// 366. If the other side reaches 500, the panel becomes min(540, max(366, 500)) = 500. The
		/// event fires only when the height actually changes.
		/// </summary>
		private void RefreshHeight()
		{
			float mySideHeight = 0f;
			mySideHeight = Mathf.Max(this.myStrategicResources.UITransform.Y + this.myStrategicResources.UITransform.Height, mySideHeight);
			mySideHeight = Mathf.Max(this.myLuxuryResources.UITransform.Y + this.myLuxuryResources.UITransform.Height, mySideHeight);
			mySideHeight += this.bottomPadding;
			this.mySideGroup.Height = mySideHeight;
			mySideHeight += this.mySideGroup.Y;
			float theirSideHeight = 0f;
			theirSideHeight = Mathf.Max(this.theirStrategicScrollview.UITransform.Y + this.theirStrategicScrollview.UITransform.Height, theirSideHeight);
			theirSideHeight = Mathf.Max(this.theirLuxuryScrollview.UITransform.Y + this.theirLuxuryScrollview.UITransform.Height, theirSideHeight);
			theirSideHeight += this.bottomPadding;
			this.theirSideGroup.Height = theirSideHeight;
			theirSideHeight += this.theirSideGroup.Y;
			float panelHeight = Mathf.Max(mySideHeight, theirSideHeight);
			panelHeight = Mathf.Min(this.maxPreferredHeight, panelHeight);
			if (!Mathf.Approximately(panelHeight, UITransform.Height))
			{
				this.UITransform.Height = panelHeight;
				PreferredHeightChanged?.Invoke(panelHeight);
			}
		}

		/// <summary>
		/// Position-only changes do not affect the panel height.
		/// </summary>
		private void TheirResourceScrollViews_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			if (sizeChanged)
			{
				this.RefreshHeight();
			}
		}

		/// <summary>
		/// Records the choice and rebuilds, so Expand or Collapse is applied and extractor details
		/// are filled or skipped.
		/// </summary>
		private void ResourceItem_OnExpanded(ResourceType resourceType, bool expand)
		{
			if (expand)
			{
				this.allExpandedResources.Add(resourceType);
			}
			else
			{
				this.allExpandedResources.Remove(resourceType);
			}
			this.RefreshNow();
		}

		/// <summary>
		/// Collapsed items give their extractor items back to the shared pool.
		/// </summary>
		private void Item_OnExpandStateChanged(TradePanel_ResourceItem source, UIExpandState expandState)
		{
			if (expandState == UIExpandState.Collapsed)
			{
				source.ReleaseAllExtractorItems(ref this.extractorItemsPool);
			}
		}

		/// <summary>
		/// Works only in GodMode. If nothing is expanded, it expands every resource that has an
		/// item this pass; otherwise it collapses all.
		/// </summary>
		private void ExpandAllButton_LeftClick(IUIButton source)
		{
			if (GodMode.Enabled)
			{
				if (allExpandedResources.Count == 0)
				{
					int resourceTypeCount = 32;
					for (int i = 0; i < resourceTypeCount; i++)
					{
						if (this.allResourceItemsPerType[i] != null)
						{
							allExpandedResources.Add((ResourceType)i);
						}
					}
				}
				else
				{
					allExpandedResources.Clear();
				}
				this.RefreshNow();
			}
		}

		private void ExtractorItem_ClickOnBuyButton(TradePanel_ExtractorItem source)
		{
			// IsForward picks the other empire's forward-road array, otherwise the local empire's
			// available-road array; the stored index must refer to the same array that was read
			// during the refresh.
			if (source.IsForward)
			{
				int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
				Presentation.PresentationCursorController.ChangeToDiplomaticCursor(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, ref Snapshots.TradeAvailableSnapshot.PresentationData.AvailableForwardTradeRoadsPerEmpire[otherEmpireIndex].AvailableForwardTradeRoads[source.AvailableTradeRoadInfoIndex]);
			}
			else
			{
				Presentation.PresentationCursorController.ChangeToDiplomaticCursor(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, ref Snapshots.TradeAvailableSnapshot.PresentationData.CurrentEmpireAvailableTradeRoad[source.AvailableTradeRoadInfoIndex]);
			}
			// Centres the camera on the extractor's tile, slightly above the vertical middle of
			// the view.
			Presentation.PresentationCameraController.CenterCameraAt(source.TileIndex, new Vector2(0.5f, 0.45f));
		}

		private void GodMode_Toggled(bool enabled)
		{
			this.RefreshNow();
		}

		/// <summary>
		/// While the selection panel is shown, the map shows the selected extractor, so the toggle
		/// leaves the display alone; RefreshNow restores the default display when the selection
		/// closes.
		/// </summary>
		private void ImportExportToggle_Switch(IUIToggle source, bool value)
		{
			if (!this.selectionPanel.Shown)
			{
				var tradeRoadDisplayType = this.DefaultTradeRoadDisplayType;
				Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(tradeRoadDisplayType, Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex);
				if (Presentation.PresentationCursorController.CurrentCursor is DiplomaticCursor_Trade tradeCursor)
				{
					tradeCursor.UpdateLocalEmpireImportationState(tradeRoadDisplayType);
				}
			}
		}

		private void ImportExportToggle_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			if (sizeChanged)
			{
				FixImportExportTogglePosition();
			}
		}

		/// <summary>
		/// Centres the toggle's bascule in the parent. Example: parent width 400 and bascule X 30
		/// give X = 170.
		/// </summary>
		private void FixImportExportTogglePosition()
		{
			this.importExportToggle.UITransform.X = this.importExportToggle.UITransform.Parent.Width * 0.5f - importExportToggleBascule.X;
		}

		/// <summary>
		/// Ordered items of the other side; during a refresh it can hold nulls left by reused
		/// items.
		/// </summary>
		private List<TradePanel_ResourceItem> currentResourceItems = new List<TradePanel_ResourceItem>();

		/// <summary>
		/// Resource types the player has expanded; kept across refreshes and cleared on show, on
		/// Clear and by the expand-all button.
		/// </summary>
		private HashSet<ResourceType> allExpandedResources = new HashSet<ResourceType>();

		[SerializeField]
		private UITransform contentGroup;

		[SerializeField]
		private DiplomaticTradePanel_SelectionPanel selectionPanel;

		[Header("My Side")]
		[SerializeField]
		private UILabel myStrategicLabel;

		[SerializeField]
		private StrategicResourcesPanel myStrategicResources;

		[SerializeField]
		private UILabel myLuxuryLabel;

		[SerializeField]
		private LuxuryResourcesPanel myLuxuryResources;

		[SerializeField]
		private UIToggle importExportToggle;

		[SerializeField]
		private UITransform importExportToggleBascule;

		[Header("Their Side")]
		[SerializeField]
		private UILabel theirStrategicLabel;

		[SerializeField]
		private UIScrollView theirStrategicScrollview;

		[SerializeField]
		private UITable1D theirStrategicTable;

		[SerializeField]
		private UILabel theirLuxuryLabel;

		[SerializeField]
		private UIScrollView theirLuxuryScrollview;

		[SerializeField]
		private UITable1D theirLuxuryTable;

		[SerializeField]
		private TradePanel_ResourceItem resourceItemSample;

		private Pool<TradePanel_ResourceItem> resourceItemsPool;

		/// <summary>
		/// Indexed by (int)ResourceType, with 32 slots, and rebuilt on every refresh.
		/// </summary>
		private TradePanel_ResourceItem[] allResourceItemsPerType;

		[SerializeField]
		private UITransform extractorItemsTmpGroup;

		[SerializeField]
		private TradePanel_ExtractorItem extractorItemSample;

		private Pool<TradePanel_ExtractorItem> extractorItemsPool;

		[SerializeField]
		private UIButton expandAllButton;

		[SerializeField]
		private float bottomPadding = 16f;

		/// <summary>
		/// Upper bound applied to the computed panel height in RefreshHeight.
		/// </summary>
		[SerializeField]
		private float maxPreferredHeight = 540f;

		[Header("Height")]
		[SerializeField]
		private UITransform mySideGroup;

		[SerializeField]
		private UITransform theirSideGroup;

		/// <summary>
		/// Number of road entries per category for the other side's labels, not the number of
		/// distinct resources.
		/// </summary>
		private int numberOfTheirStrategics;

		private int numberOfTheirLuxuries;

		/// <summary>
		/// Explicit interface members forward to UIShowable's Show and Hide.
		/// </summary>
		void IDiplomaticPanel.Show(bool instant)
		{
			base.Show(instant);
		}

		void IDiplomaticPanel.Hide(bool instant)
		{
			base.Hide(instant);
		}
	}
}

/*
 * Builds the trade view between the local empire as buyer and the minor faction under the
 * settlement cursor as seller. Each refresh walks the available trade roads from the
 * trade-available snapshot to group extractors into one pooled resource item per resource type,
 * placed in a strategic or luxury table. It then walks active trade roads from the minor faction
 * to the local empire to count and detail them per item. Which resources are expanded lives in a
 * set that survives refreshes and is pushed back onto the items at the end of each pass. A
 * selection panel shows one extractor, and showing, hiding or dropping it raises
 * SelectedExtractorChanged.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	using Cyrotor.Graphics;
	using Cyrotor.Mercury.Data;
	using Cyrotor.Mercury.Data.Simulation;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.Mercury.Presentation;
	using Cyrotor.Mercury.Simulation;
	using Cyrotor.UI;
	using Cyrotor.UI.Events;
	using Cyrotor.UI.Layouts;
	using Cyrotor.UI.Renderers;
	using Cyrotor.UI.Windows;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class MinorFactionTradePanel : UIPanel
	{
		private const string KeyStrategicsTitle = "%DiplomaticTradePanelStrategicsTitle";
		private const string KeyLuxuriesTitle = "%DiplomaticTradePanelLuxuriesTitle";

		/// <summary>
		/// Number of items pre-created in each pool by PostLoad: resource items here, extractor
		/// items on the next line.
		/// </summary>
		private const int ResourceItemsToReserve = 3;
		private const int ExtractorItemsToReserve = 4;

		[SerializeField]
		private UILabel messageLabel;

		[SerializeField]
		private UITransform contentGroup;

		[SerializeField]
		private UILabel strategicLabel;

		[SerializeField]
		private UILabel luxuryLabel;

		[SerializeField]
		private UITable1D strategicTable;

		[SerializeField]
		private UITable1D luxuryTable;

		[SerializeField]
		private TradePanel_ResourceItem resourceItemSample;

		/// <summary>
		/// Pool of resource rows; Load binds it to the strategic table and the sample, and its load
		/// and unload callbacks hook the expand events.
		/// </summary>
		private Pool<TradePanel_ResourceItem> resourceItemsPool;

		/// <summary>
		/// Resource items in display order. During a pass, the first numberOfResourceItems entries
		/// are the ones claimed in this pass; later entries are leftovers from the previous pass,
		/// some set to null when reused, and ReleaseResourceItems drops them.
		/// </summary>
		private List<TradePanel_ResourceItem> currentResourceItems = new List<TradePanel_ResourceItem>();

		/// <summary>
		/// Per-pass lookup from a resource type's integer value to its item, resized to 32 and
		/// cleared at the start of each pass so a null slot means the type has not been met yet.
		/// </summary>
		private TradePanel_ResourceItem[] allResourceItemsPerType;

		/// <summary>
		/// Resource types expanded by the user or by SelectExtractor; kept across refreshes and
		/// only emptied by ClearItems.
		/// </summary>
		private HashSet<ResourceType> allExpandedResources = new HashSet<ResourceType>();

		/// <summary>
		/// Parent given to extractor items held by the extractor pool.
		/// </summary>
		[SerializeField]
		private UITransform extractorItemsTmpGroup;

		[SerializeField]
		private TradePanel_ExtractorItem extractorItemSample;

		private Pool<TradePanel_ExtractorItem> extractorItemsPool;

		/// <summary>
		/// Per-category counters filled by RefreshAvailableTradeRoads and shown in the table
		/// titles; they count trade-road entries, not distinct resource types.
		/// </summary>
		private int numberOfStrategics;

		private int numberOfLuxuries;

		/// <summary>
		/// Detail panel for one extractor; its Shown state decides what SelectedExtractorGUID
		/// returns.
		/// </summary>
		[SerializeField]
		private TradePanel_SelectionPanel selectionPanel;

		public event Action SelectedExtractorChanged;

		/// <summary>
		/// Guid of the extractor shown in the selection panel, or Zero while the panel is hidden,
		/// so callers get no guid from a hidden panel.
		/// </summary>
		public SimulationEntityGUID SelectedExtractorGUID
		{
			get
			{
				if (this.selectionPanel.Shown)
				{
					return this.selectionPanel.ExtractorGuid;
				}

				return SimulationEntityGUID.Zero;
			}
		}

		public void PostLoad()
		{
			this.resourceItemsPool.ReserveItems(ResourceItemsToReserve);
			this.extractorItemsPool.ReserveItems(ExtractorItemsToReserve);
			this.selectionPanel.PostLoad();
		}

		public void PreUnload()
		{
			this.selectionPanel.PreUnload();
		}

		/// <summary>
		/// Lets an exit input close the selection panel first: returns true when the panel was
		/// shown and has been hidden, false when there was nothing to consume.
		/// </summary>
		public bool TryCatchExitEvent()
		{
			if (this.selectionPanel.Shown)
			{
				this.selectionPanel.Hide(false);

				if (this.SelectedExtractorChanged != null)
				{
					this.SelectedExtractorChanged.Invoke();
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Shows the selection panel for the specified extractor, expands its resource and centers the camera on it.
		/// </summary>
		/// <param name="extractorSelection"></param>
		public void SelectExtractor(SimulationEntityGUID extractorSelection)
		{
			// Each guard below logs and returns without touching the panel: the guid must map to a
			// district, that district must belong to the empire under the settlement cursor, and
			// it must extract a resource.
			int districtIndex = Snapshots.GameSnapshot.PresentationData.GetDistrictIndex((ulong)extractorSelection);

			if (districtIndex < 0)
			{
				Diagnostics.LogWarning($"ExtractorGuid '{extractorSelection}' is invalid.");
				return;
			}

			ref DistrictInfo districtInfo = ref Snapshots.GameSnapshot.PresentationData.DistrictInfo.Data[districtIndex];
			if (districtInfo.EmpireIndex != Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex)
			{
				Diagnostics.LogWarning($"District (Empire={districtInfo.EmpireIndex}) doesn't belong to the selection (Empire={Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex})?");
				return;
			}

			if (!districtInfo.ExtractResource)
			{
				Diagnostics.LogWarning("District is not an Extractor?");
				return;
			}

			// The extractor's tile locates the deposit, which gives the resource type to expand.
			int resourceDepositInfoIndex = Snapshots.WorldSnapshot.PresentationData.FindResourceDepositInfoAt(districtInfo.TileIndex);

			ref ResourceDepositInfo resourceDepositInfo = ref Snapshots.WorldSnapshot.PresentationData.ResourceDepositInfo.Data[resourceDepositInfoIndex];

			this.ShowSelectionPanel(extractorSelection);

			allExpandedResources.Add(resourceDepositInfo.Resource);

			// Refreshing here, before the search below, lets the item list reflect the newly
			// expanded resource.
			RefreshNow();

			int indexOfResourceItem = IndexOfResourceItem(resourceDepositInfo.Resource, 0);

			// No item is found when the minor faction offers no available trade road for that
			// resource; the panel is still shown but the camera is not moved.
			if (indexOfResourceItem >= 0)
            {
				currentResourceItems[indexOfResourceItem].CenterCameraOnExtractor(extractorSelection);
			}
		}

		/// <summary>
		/// Refreshes the selection panel for the cursor's empire before showing it, then notifies
		/// listeners; reached from SelectExtractor and from an extractor item's buy button.
		/// </summary>
		public void ShowSelectionPanel(SimulationEntityGUID extractorGuid)
		{
			int empireSelection = Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex;

			selectionPanel.Refresh(empireSelection, false, extractorGuid);
			selectionPanel.Show(false);

			if (this.SelectedExtractorChanged != null)
			{
				this.SelectedExtractorChanged.Invoke();
			}
		}

		/// <summary>
		/// Forgets all expansions and counters and returns every resource item, with its extractor
		/// items, to the pools.
		/// </summary>
		public void ClearItems()
		{
			this.allExpandedResources.Clear();

			this.numberOfStrategics = 0;
			this.numberOfLuxuries = 0;

			this.ReleaseResourceItems(0);
		}

		protected override void Load()
		{
			// Child widgets and samples are loaded before base.Load, and the pools after it,
			// because the pools are handed the table, group and samples.
			this.strategicTable.LoadIfNecessary();
			this.luxuryTable.LoadIfNecessary();
			this.resourceItemSample.LoadIfNecessary();

			this.extractorItemsTmpGroup.LoadIfNecessary();
			this.extractorItemSample.LoadIfNecessary();

			base.Load();

			this.resourceItemsPool.Load(this.strategicTable, this.resourceItemSample, LoadResourceItem, UnloadResourceItem);
			this.extractorItemsPool.Load(this.extractorItemsTmpGroup, this.extractorItemSample, LoadExtractorItem, UnloadExtractorItem);

			// Removed again in Unload; the two must stay paired.
			this.selectionPanel.OnCloseButtonLeftClick += SelectionPanel_ClickOnCloseButton;
		}

		protected override void Unload()
		{
			this.selectionPanel.OnCloseButtonLeftClick -= SelectionPanel_ClickOnCloseButton;

			this.resourceItemsPool.Unload();
			this.extractorItemsPool.Unload();

			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// The available-extractors computation and the Dirtyfy subscription run only while the
			// panel is shown; OnBeginHide stops and removes them, and each data change calls
			// Dirtyfy.
			Snapshots.TradeAvailableSnapshot.StartComputeOption(TradeRoadPathComputeOptions.AvailableExtractors);
			Snapshots.TradeAvailableSnapshot.PresentationDataChanged += this.Dirtyfy;
			int empireSelection = Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex;
			// Map trade roads switch to the imports of the cursor's empire; OnBeginHide sets the
			// display back to None.
			Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(PresentationTradeRoadController.TradeRoadDisplayType.ImportsFromSelectedEmpire, empireSelection);
		}

		protected override void OnBeginHide(bool instant)
		{
			// Hiding the panel hides the selection too and notifies listeners before the trade
			// computation and road display are shut off.
			this.selectionPanel.Hide(false);

			if (this.SelectedExtractorChanged != null)
			{
				this.SelectedExtractorChanged.Invoke();
			}
			Snapshots.TradeAvailableSnapshot.StopComputeOption(TradeRoadPathComputeOptions.AvailableExtractors);
			Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(PresentationTradeRoadController.TradeRoadDisplayType.None);
			Snapshots.TradeAvailableSnapshot.PresentationDataChanged -= this.Dirtyfy;
			base.OnBeginHide(instant);
		}

		protected override void Refresh()
		{
			this.messageLabel.Text = string.Empty;

			bool anyTradeRoad = false;

			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			EmpireInfo localEmpireInfo = Snapshots.GameSnapshot.PresentationData.EmpireInfo[localEmpireIndex];

			SettlementCursorSnapshot.Data dataSettlementCursorSnapshot = Snapshots.SettlementCursorSnapshot.PresentationData;
			int minorEmpireIndex = dataSettlementCursorSnapshot.EmpireIndex;
			ref EmpireInfo minorEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[minorEmpireIndex];

			// Counters restart each pass because RefreshAvailableTradeRoads only increments them.
			int numberOfResourceItems = 0;
			this.numberOfStrategics = 0;
			this.numberOfLuxuries = 0;

			// Refresh and get the number of resource displayed
			this.RefreshAvailableTradeRoads(out numberOfResourceItems);
			// Release resource and extractor items that are not needed anymore
			this.ReleaseResourceItems(numberOfResourceItems);


			// Trade-road counts and expand states are applied only when at least one resource item
			// exists; with none, the content group is hidden below and the titles keep their last
			// text.
			if (numberOfResourceItems > 0)
			{
				anyTradeRoad = true;

				// Must follow RefreshAvailableTradeRoads, which fills allResourceItemsPerType;
				// trade roads whose resource has no item this pass are skipped.
				this.RefreshTradeRoads();

				this.ApplyResourceItemsCounters();

				this.strategicLabel.Text = TextUtils.Localize(KeyStrategicsTitle, this.numberOfStrategics, false);
				this.luxuryLabel.Text = TextUtils.Localize(KeyLuxuriesTitle, this.numberOfLuxuries, false);
			}

			// Refresh the selection panel
			SimulationEntityGUID selectionGuid = this.SelectedExtractorGUID;

			// The guid captured just above lets a hide here be detected as a change. A shown
			// selection survives only if some current resource item still holds its extractor;
			// otherwise it is cleared and hidden instantly.
			if (this.selectionPanel.Shown)
			{
				SimulationEntityGUID extractorGuid = this.selectionPanel.ExtractorGuid;

				bool foundExtractorGuid = false;

				for (int i = 0, c = this.currentResourceItems.Count; (!foundExtractorGuid) && (i < c); i++)
				{
					foundExtractorGuid = this.currentResourceItems[i].ContainsExtractor(extractorGuid);
				}

				if (foundExtractorGuid)
				{
					this.selectionPanel.Refresh(minorEmpireIndex, false, this.selectionPanel.ExtractorGuid);
				}
				else
				{
					this.selectionPanel.Clear();
					this.selectionPanel.Hide(true);
				}
			}

			//changed?
			if (this.SelectedExtractorChanged != null && (selectionGuid != this.SelectedExtractorGUID))
			{
				this.SelectedExtractorChanged.Invoke();
			}

			// Show and update message label
			this.contentGroup.VisibleSelf = anyTradeRoad;
			// The message lists every failure reason; the label is hidden when the translated text
			// is empty.
			UIFailureFlags failureFlags = ComputeTradeFailureFlags(anyTradeRoad, ref minorEmpireInfo, dataSettlementCursorSnapshot.SettlementStatus);

			this.messageLabel.Text = FailureUtils.GenerateFailures(failureFlags).Translate(false);
			this.messageLabel.UITransform.VisibleSelf = !string.IsNullOrEmpty(this.messageLabel.Text);
		}

		/// <summary>
		/// NoAdvantagesBenefit is set whenever no resource item was shown, plus at most one of the
		/// others, checked in order. Example: a settlement that is not a minor faction yields
		/// NotAMinorFaction and war and permission are not checked; a minor faction at war yields
		/// TargetEmpireMinorFactionAtWar even without trade permission.
		/// </summary>
		private UIFailureFlags ComputeTradeFailureFlags(bool anyTradeRoad, ref EmpireInfo minorEmpireInfo, SettlementStatuses settlementStatus)
		{
			UIFailureFlags uiFailureFlags = UIFailureFlags.None;
			if (!anyTradeRoad) { uiFailureFlags |= UIFailureFlags.NoAdvantagesBenefit; }
			if (settlementStatus != SettlementStatuses.MinorFaction)
			{
				uiFailureFlags |= UIFailureFlags.NotAMinorFaction;
			}
			else if (minorEmpireInfo.MinorFactionStatus == MinorFactionStatuses.AtWar)
			{
				uiFailureFlags |= UIFailureFlags.TargetEmpireMinorFactionAtWar;
			}
			else if (!HasTradePermission())
			{
				uiFailureFlags |= UIFailureFlags.MissingPermissionTrade;
			}
			return uiFailureFlags;
		}

		/// <summary>
		/// Returns true when the patronage snapshot has not refreshed since it started, when it has
		/// no relation array, or when the local empire index lies past its end; otherwise tests the
		/// Trade bit of the local empire's permissions.
		/// </summary>
		private bool HasTradePermission()
		{
			bool hasTradePermission = true;

			if (!Snapshots.MinorPatronageSnapshot.HasBeenRefreshedSinceStarted)
			{
				return hasTradePermission;
			}

			MinorPatronageSnapshot.Data dataSnapshot = Snapshots.MinorPatronageSnapshot.PresentationData;

			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

			if (dataSnapshot.RelationWithMajors != null && empireIndex < dataSnapshot.RelationWithMajors.Length)
			{
				hasTradePermission = (dataSnapshot.RelationWithMajors[empireIndex].Permissions & DiplomaticPermissions.Trade) != 0;
			}

			return hasTradePermission;
		}

		/// <summary>
		/// Walks available trade roads where the local empire buys from the cursor's empire and the
		/// extractor guid is set, counting each by category and handing it to RefreshResourceItem.
		/// Example: two roads for one strategic resource and one road for a luxury give
		/// numberOfStrategics 2, numberOfLuxuries 1 and numberOfResourceItems 2.
		/// </summary>
		private void RefreshAvailableTradeRoads(out int numberOfResourceItems)
		{
			// Clear display
			numberOfResourceItems = 0;

			// Resize and clear resources cache so we can detect new resources.
			Array.Resize(ref this.allResourceItemsPerType, 32);
			Array.Clear(this.allResourceItemsPerType, 0, 32);

			// Refresh available trade roads
			AvailableTradeRoadInfo[] availableTradeRoads = Snapshots.TradeAvailableSnapshot.PresentationData.CurrentEmpireAvailableTradeRoad;
			// A null array from the snapshot counts as no roads.
			int currentEmpireAvailableTradeRoadLength = availableTradeRoads != null ? availableTradeRoads.Length : 0;

			int localEmpireIndex = Utils.GameUtils.GetCurrentEmpireInfo().EmpireIndex;
			int minorEmpireIndex = Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex;

			for (int index = 0; index < currentEmpireAvailableTradeRoadLength; index++)
			{
				ref AvailableTradeRoadInfo currentAvailableTradeRoad = ref availableTradeRoads[index];

				// Not the current view panel.
				if (currentAvailableTradeRoad.BuyerIndex != localEmpireIndex || currentAvailableTradeRoad.SellerIndex != minorEmpireIndex)
					continue;

				// Invalid extractor guid
				if (currentAvailableTradeRoad.ExtractorGuid == SimulationEntityGUID.Zero)
					continue;

				// Resources
				ResourceType resourceType = currentAvailableTradeRoad.Resource;
				// Resources that are neither strategic nor luxury still get an item but raise
				// neither counter.
				ResourceDefinition resourceDefinition = Presentation.PresentationUIController.ResourcesDefinition[(int)resourceType];

				if (resourceDefinition is StrategicResourceDefinition)
				{
					this.numberOfStrategics++;
				}
				else if (resourceDefinition is LuxuryResourceDefinition)
				{
					this.numberOfLuxuries++;
				}

				// Refresh
				this.RefreshResourceItem(ref currentAvailableTradeRoad, index, resourceDefinition, ref numberOfResourceItems);
			}
		}

		/// <summary>
		/// Walks active trade roads from the cursor's empire to the local empire, adding each to
		/// the count on its resource item; road details are refreshed only for expanded items, so
		/// collapsed items keep just a count.
		/// </summary>
		private void RefreshTradeRoads()
		{
			// Refresh available trade roads
			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			int minorEmpireIndex = Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex;

			int size = Snapshots.TradeSnapshot.PresentationData.TradeRoads.Length;

			for (int i = 0; i < size; i++)
			{
				ref TradeRoadInfo current = ref Snapshots.TradeSnapshot.PresentationData.TradeRoads.Data[i];

				// Unallocated
				if (current.PoolAllocationIndex < 0)
					continue;

				// Not our business
				if (current.OriginEmpireIndex != minorEmpireIndex || current.DestinationEmpireIndex != localEmpireIndex)
					continue;

				ResourceType resource = current.TradedResource;
				TradePanel_ResourceItem resourceItem = this.allResourceItemsPerType[(int)resource];

				if (resourceItem == null)
					continue;

				resourceItem.IncrementNumberOfTradeRoads();

				// Found expanded resource
				if (this.allExpandedResources.Contains(resource) || resourceItem.CurrentExpandState != UIExpandState.Collapsed)
				{
					resourceItem.RefreshTradeRoad(ref current);
				}
			}
		}

		/// <summary>
		/// Finds or creates the item for the road's resource, then adds the road as one extractor.
		/// The first road of a type in this pass reuses a leftover item, nulling its old slot, or
		/// takes a new one from the pool; it is inserted at numberOfResourceItems so items end in
		/// first-seen order. Example: list A,B,C with roads for B then A: B moves to index 0 giving
		/// B,A,null,C; A moves to index 1 giving B,A,null,null,C; ReleaseResourceItems(2) then
		/// frees C and trims the list to B,A.
		/// </summary>
		private void RefreshResourceItem(ref AvailableTradeRoadInfo current, int index, ResourceDefinition resourceDefinition, ref int numberOfResourceItems)
		{
			UITransform targetRoot = (resourceDefinition is StrategicResourceDefinition) ? this.strategicTable.UITransform : this.luxuryTable.UITransform;

			// Search for cached item
			TradePanel_ResourceItem resourceItem = null;

			if (this.allResourceItemsPerType[(int)current.Resource] != null)
			{
				resourceItem = this.allResourceItemsPerType[(int)current.Resource];
			}
			else
			{
				// Search in list
				int indexOfResourceItem = IndexOfResourceItem(resourceDefinition.ResourceType, numberOfResourceItems);

				if (indexOfResourceItem >= 0)
				{
					resourceItem = currentResourceItems[indexOfResourceItem];
					resourceItem.OnRefreshBegin();

					// Clear the slot.
					currentResourceItems[indexOfResourceItem] = null;
				}
				else
				{
					resourceItem = this.resourceItemsPool.GetOrCreateItem(false);

					resourceItem.Bind(resourceDefinition);
					resourceItem.OnRefreshBegin();

					// Only new pool items are reparented, into the strategic or luxury table
					// chosen by the resource definition's class.
					if (resourceItem.UITransform.Parent != targetRoot)
					{
						resourceItem.transform.SetParent(targetRoot.transform);
					}
				}

				this.allResourceItemsPerType[(int)current.Resource] = resourceItem;
				this.currentResourceItems.Insert(numberOfResourceItems, resourceItem);
				numberOfResourceItems++;
			}

			resourceItem.IncrementNumberOfExtractors();

			// Found expanded resource
			if (this.allExpandedResources.Contains(resourceDefinition.ResourceType) || resourceItem.CurrentExpandState != UIExpandState.Collapsed)
			{
				// Extractor rows are built only for expanded items, drawing from the shared
				// extractor pool.
				resourceItem.RefreshExtractor(ref current, index, ref this.extractorItemsPool);
			}
		}

		#region Resource Items
		/// <summary>
		/// Scans the whole list from index 0, skipping slots nulled during the current pass, and
		/// returns the first item of that type or -1.
		/// </summary>
		private int IndexOfResourceItem(ResourceType resourceType, int startingIndex)
		{
			for (int i = this.currentResourceItems.Count, c = 0; c < i; c++)
			{
				if (this.currentResourceItems[c] == null)
					continue;

				if (this.currentResourceItems[c].ResourceType == resourceType)
					return c;
			}

			return -1;
		}

		/// <summary>
		/// Returns every non-null item from startingIndex on to the pool after giving back its
		/// extractor items and unbinding it, then trims the list to startingIndex entries; null
		/// slots are skipped because their items were moved earlier in the list.
		/// </summary>
		private void ReleaseResourceItems(int startingIndex)
		{
			int numberOfItems = this.currentResourceItems.Count;
			for (int i = startingIndex; i < numberOfItems; i++)
			{
				TradePanel_ResourceItem current = this.currentResourceItems[i];

				if (current == null)
					continue;

				current.ReleaseAllExtractorItems(ref extractorItemsPool);

				current.Unbind();
				this.resourceItemsPool.ReleaseItem(current);
			}
			this.currentResourceItems.RemoveRange(startingIndex, numberOfItems - startingIndex);
		}

		/// <summary>
		/// Closes the pass on each item, sets its sibling index to its list position, and expands
		/// or collapses it from allExpandedResources, so the set rather than the item's previous
		/// state decides the result.
		/// </summary>
		private void ApplyResourceItemsCounters()
		{
			// In the sorted list, apply appropriated order and sets its number of trade routes from its internal count.
			for (int i = this.currentResourceItems.Count, c = 0; c < i; c++)
			{
				TradePanel_ResourceItem current = this.currentResourceItems[c];

				if (current == null)
					continue;

				current.OnRefreshEnd(ref extractorItemsPool);

				// Sets is now in the good order
				current.transform.SetSiblingIndex(c);

				if (this.allExpandedResources.Contains(current.ResourceType))
				{
					current.Expand(false);
				}
				else
				{
					current.Collapse(false);
				}
			}
		}
		#endregion

		#region Load/Unload
		/// <summary>
		/// Pool callback: new items start hidden and report expand toggles and state changes to
		/// this panel; UnloadResourceItem removes the same two handlers.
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
		/// Extractor items start hidden and route buy clicks to ShowSelectionPanel through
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
		#endregion

		#region Callbacks
		/// <summary>
		/// Records the toggle in allExpandedResources and refreshes at once so the item's trade
		/// roads and extractors are built or dropped.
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

			RefreshNow();
		}

		/// <summary>
		/// A collapsed item returns its extractor items to the pool right away rather than at the
		/// next refresh.
		/// </summary>
		private void Item_OnExpandStateChanged(TradePanel_ResourceItem source, UIExpandState expandState)
		{
			if (expandState == UIExpandState.Collapsed)
			{
				source.ReleaseAllExtractorItems(ref this.extractorItemsPool);
			}
		}

		private void ExtractorItem_ClickOnBuyButton(TradePanel_ExtractorItem source)
		{
			this.ShowSelectionPanel(source.ExtratorGuid);
		}

		/// <summary>
		/// Same hide-and-notify steps as TryCatchExitEvent, triggered by the selection panel's
		/// close button.
		/// </summary>
		private void SelectionPanel_ClickOnCloseButton()
		{
			this.selectionPanel.Hide(false);

			if (this.SelectedExtractorChanged != null)
			{
				this.SelectedExtractorChanged.Invoke();
			}
		}
		#endregion
	}
}

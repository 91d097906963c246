/*
 * Shows one workplace type's population as a row of draggable items, each standing for a batch of
 * people, and acts as a drop target while a drag is running. The owning assignation panel calls
 * Bind once. On each rebuild it calls RefreshPopulationItemsCount to split the population into
 * batch sizes, then RefreshPopulationItems to lay items out in that order, padded to the longest
 * row. Items report hover, drag and click back here by index. Those indices drive the highlight
 * ranges redrawn in Refresh and the total sent to the panel when a drag starts.
 */
using System;
using UnityEngine;

using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using Cyrotor.Wwise.Audio;

using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;

namespace Cyrotor.Mercury.UI
{
	public class PopulationManagementPanel_PopulationAssignationItem : UIPanel, IDragDropTarget
	{
		[SerializeField]
		private UIScrollView populationItemsScrollview = null;
		[SerializeField]
		private UITable2D populationItemsTable = null;
		[SerializeField]
		private PopulationManagementPanel_PopulationItem popItemSample = null;
		/// <summary>
		/// Filled from the table's children by ReservePopulationItems. Indices into it are the ones
		/// items report back and the ones ComputeItemRange walks.
		/// </summary>
		private PopulationManagementPanel_PopulationItem[] allPopItems;

		[SerializeField]
		private UITransform labelsGroup = null;
		[SerializeField]
		private UILabel outputPerPopLabel = null;
		[SerializeField]
		private UITooltip outputPerPopTooltip = null;
		/// <summary>
		/// Reused for the row's lifetime. Bind sets its title and description, and each Refresh
		/// sets its property name and settlement GUID.
		/// </summary>
		private OutputPerPopTooltipTarget outputPerPopTooltipTarget = new OutputPerPopTooltipTarget();
		[SerializeField]
		private UILabel popCountLabel = null;

		[SerializeField]
		private StyleAdditionalTagListeners styleTagsListeners;


		// -
		public static readonly StaticString InvalidDragDropTargetTag;
		public static readonly StaticString ValidDragDropTargetTag;

		// -
		private PopulationManagementPanel_PopulationAssignationPanel client = null;
		private WorkplaceTypes workplaceType = WorkplaceTypes.None;

		private string symbol = string.Empty;
		private Color color = Color.clear;

		private bool isFirst = false;
		private bool isLast = false;

		/// <summary>
		/// Index of the item where a hover or drag range starts, or -1 for none. The highlighted
		/// range runs forward from this item over the neighbours with the same Count.
		/// </summary>
		private int lastHoveredItemIndex = -1;
		private int lastDraggedItemIndex = -1;

		// - Granularity Stuff
		public static readonly int[] AllGranularities;

		/// <summary>
		/// Number of items per batch size, indexed like AllGranularities. It is written by
		/// RefreshPopulationItemsCount and read by RefreshPopulationItems, so the first must run
		/// before the second.
		/// </summary>
		private int[] itemsCountPerGranularity;
		/// <summary>
		/// Item count including line padding, as returned by RefreshPopulationItemsCount.
		/// </summary>
		private int itemsCount;


		// -
		static PopulationManagementPanel_PopulationAssignationItem()
		{
			InvalidDragDropTargetTag = new StaticString("InvalidDragDropTarget");
			ValidDragDropTargetTag = new StaticString("ValidDragDropTarget");

			
			AllGranularities = new int[] { 1, 5, 10, 20, 50, 100 };
			// The count and fill loops need ascending order. The first counting loop stops at the
			// first size that is too large, and items are laid out from the last entry down.
			Array.Sort(AllGranularities);
		}


		// - IDragDropTarget implementation
		UITransform IDragDropTarget.ItemUITransform
		{
			get { return this.UITransform; }
		}

		void IDragDropTarget.OnDragDropStarted(ref DragDropWindow.Data data)
		{
			// The valid or invalid tag is chosen from this row's InteractiveSelf, which the panel
			// sets per row before starting the drag-drop. The scroll view stays non-interactive
			// until OnDragDropStopped or OnRequestedDragStopped restores it.
			this.RefreshStyleTags(true);
			this.populationItemsScrollview.UITransform.InteractiveSelf = false;
		}

		void IDragDropTarget.OnDragDropUpdated(ref DragDropWindow.Data data)
		{

		}

		void IDragDropTarget.OnDragDropCancelled(ref DragDropWindow.Data data)
		{
			this.OnDragDropStopped();
		}

		void IDragDropTarget.OnDragDropCompleted(ref DragDropWindow.Data data)
		{
			this.OnDragDropStopped();
		}

		private void OnDragDropStopped()
		{
			this.populationItemsScrollview.UITransform.InteractiveSelf = true;

			this.RefreshStyleTags(false);
		}

		// - Assignation Item logic
		public WorkplaceTypes WorkplaceType
		{
			get { return this.workplaceType; }
		}

		public float PreferredHeight
		{
			// Scroll view height plus the labels above it. The panel sizes itself from the first
			// row's value.
			get { return this.populationItemsScrollview.UITransform.Height + this.labelsGroup.Height; }
		}

		protected override bool InitialVisibility
		{
			get { return true; }
		}

		public void Bind(WorkplaceTypes workplaceType, bool isFirst, bool isLast, PopulationManagementPanel_PopulationAssignationPanel client)
		{
			this.client = client;
			this.workplaceType = workplaceType;
			this.isFirst = isFirst;
			this.isLast = isLast;

			var mapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<WorkplaceTypeUIMapper>(workplaceType);

			if (mapper != null)
			{
				this.symbol = mapper.Symbol;
				this.color = mapper.Color;
				this.outputPerPopTooltipTarget.Title = mapper.OutputPerPopTitle;
				this.outputPerPopTooltipTarget.Description = mapper.OutputPerPopDescription;
			}
			else
			{
				this.symbol = string.Empty;
				this.color = Color.clear;
				this.outputPerPopTooltipTarget.Title = workplaceType.ToString();
				this.outputPerPopTooltipTarget.Description = ("Missing WorkplaceTypeUIMapper " + workplaceType.ToString()).ErrorText();
			}

			this.outputPerPopTooltip.Bind(TooltipUtils.PropertyBreakdown, this.outputPerPopTooltipTarget, null);


			this.RefreshStyleTags(false);
			// Starts with 16 items. RefreshPopulationItems grows the pool when a longer row is
			// needed.
			this.ReservePopulationItems(16);
		}

		public void Unbind()
		{
			int popItemCount = this.allPopItems != null ? this.allPopItems.Length : 0;
			for (int i = 0; i < popItemCount; i++)
			{
				// Items no longer point back at this row once it is unbound.
				this.allPopItems[i].Client = null;
			}
			this.allPopItems = null;

			this.styleTagsListeners.ClearTags(true, true);

			this.workplaceType = WorkplaceTypes.None;
			this.client = null;
		}

		/// <summary>
		/// Splits populationCount into batch sizes. The first pass takes one item of each size,
		/// smallest first, while the size still fits. The second pass spreads the rest from the
		/// largest size taken down to 1. For 23: one each of 1, 5 and 10 leaves 7, then 7/5 adds
		/// one 5 and 2/1 adds two 1s, giving 10, 5, 5, 1, 1, 1 (6 items).
		/// </summary>
		public int RefreshPopulationItemsCount(int populationCount)
		{
			int lineCount = this.populationItemsTable.FixedLinesCount;
			int remainingPopulation = populationCount;

			this.itemsCount = 0;

			int granularityCount = AllGranularities.Length;
			Array.Resize(ref this.itemsCountPerGranularity, granularityCount);
			Array.Clear(this.itemsCountPerGranularity, 0, granularityCount);

			// Compute the best granularity for each item
			int bestGranularityIndex = 0;
			// A population of zero or less stops at the first size, leaving every count at zero.
			for (int i = 0; i < granularityCount; i++)
			{
				int granularity = AllGranularities[i];

				if (granularity > remainingPopulation)
				{
					break;
				}

				this.itemsCountPerGranularity[i] = 1; ;
				++this.itemsCount;

				remainingPopulation -= granularity;
				bestGranularityIndex = i;
			}

			// If remaining population, pile up on top of existing items
			if (remainingPopulation > 0)
			{
				// Size 1 is always reached last and divides any remainder, so the remainder ends
				// at zero.
				for (int i = bestGranularityIndex; i >= 0 && remainingPopulation > 0; --i)
				{
					int granularity = AllGranularities[i];
					int count = remainingPopulation / granularity;

					if (count > 0)
					{
						this.itemsCountPerGranularity[i] += count;
						this.itemsCount += count;
						remainingPopulation -= count * granularity;
					}
				}
			}


			// line padding logic
			if (this.itemsCount % lineCount > 0 || this.itemsCount == 0)
			{
				// Rounds up to a whole number of table lines. With 4 lines, 6 items become 8. An
				// empty row still gets one full line of placeholders.
				this.itemsCount = this.itemsCount + (lineCount - (this.itemsCount % lineCount));
			}

			// The returned count includes padding, while itemsCountPerGranularity holds only real
			// items.
			return this.itemsCount;
		}

		/// <summary>
		/// Fills items in three runs. Real items come first, from the largest batch size down, so
		/// items with equal Count are contiguous, which ComputeItemRange relies on. Disabled
		/// placeholders with Count 0 follow, up to maxNumberOfItems. Any items beyond that are
		/// cleared to Count -1 and hidden. For 23 people and a maximum of 8, the Counts are 10, 5,
		/// 5, 1, 1, 1, 0, 0.
		/// </summary>
		public void RefreshPopulationItems(ref PopulationManagementPanel.OutputData outputData, int maxNumberOfItems)
		{
			this.ReservePopulationItems(maxNumberOfItems);

			
			int itemCount = this.allPopItems != null ? this.allPopItems.Length : 0;
			int itemIndex = 0;

			for (int i = AllGranularities.Length - 1; i >= 0; i--)
			{
				int granularity = AllGranularities[i];
				int count = this.itemsCountPerGranularity[i];

				for (int j = 0; j < count; j++)
				{
					var item = this.allPopItems[itemIndex];
					item.Refresh(granularity, itemIndex, this.color);

					item.UITransform.InteractiveSelf = true;
					item.UITransform.VisibleSelf = true;

					++itemIndex;
				}
			}

			// Reset remaining item to default
			for (; itemIndex < maxNumberOfItems; itemIndex++)
			{
				// Placeholders stay visible but non-interactive, so Refresh never moves them out
				// of Disabled.
				var item = this.allPopItems[itemIndex];
				item.Refresh(itemIndex);

				item.SetState(PopulationManagementPanel_PopulationItem.States.Disabled, true);
				item.UITransform.InteractiveSelf = false;
				item.UITransform.VisibleSelf = true;
			}


			// Hide other items
			for (; itemIndex < itemCount; itemIndex++)
			{
				// Items past the shared maximum exist only because the pool once held a longer
				// row.
				var item = this.allPopItems[itemIndex];
				item.Clear();

				item.UITransform.VisibleSelf = false;
			}

			this.Dirtyfy();
		}

		public void Refresh(ref PopulationManagementPanel.OutputData outputData, bool isPreview = false)
		{
			// Both labels colour the population word with the workplace colour looked up in Bind.
			this.outputPerPopLabel.Text = "%PopulationManagementPanelOutputPerPopulationTitle".Localize(outputData.ValuePerPop, this.symbol, "[Population]".ColorizeText(this.color));
			this.outputPerPopTooltipTarget.PropertyName = outputData.ValuePerPopProperty;
			this.outputPerPopTooltipTarget.SettlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;

			this.popCountLabel.Text = "%PopulationManagementPanelPopulationCountTitle".Localize(outputData.Pop, outputData.MaxPop, "[Population]".ColorizeText(this.color));
			// Passing null removes the preview tags when the label shows real data.
			this.popCountLabel.StyleController.SetAdditionalTags(isPreview ? PopulationManagementPanel.PreviewTags : null, false);
		}

		/// <summary>
		/// Labels always show the preview values. The count label gets the preview style only when
		/// the previewed population differs from the current one.
		/// </summary>
		public void Refresh(ref PopulationManagementPanel.OutputData outputData, ref PopulationManagementPanel.OutputData previewData)
		{
			// Hacking a bit: This is to avoid putting a data member in the widget just for a single warning UI element
			this.Refresh(ref previewData, isPreview: outputData.Pop != previewData.Pop);
		}

		internal void PopulationItem_MouseEnter(int itemIndex)
		{
			this.lastHoveredItemIndex = itemIndex;
			this.Dirtyfy();
		}

		internal void PopulationItem_MouseLeave(int itemIndex)
		{
			// A leave event only clears the hover if it comes from the item that set it. A late
			// leave from an old item then cannot wipe the hover of the item just entered.
			if (this.lastHoveredItemIndex == itemIndex)
			{
				this.lastHoveredItemIndex = -1;
				this.Dirtyfy();
			}
		}

		internal void PopulationItem_DragStart(int itemIndex, Vector2 mousePosition)
		{
			// Depending on the setting, a drag starts either from the drag gesture here or from a
			// left click in PopulationItem_LeftClick, never from both.
			if (!SettingUtils.ActivateDragDropMovementByClick)
			{
				this.StartDrag(itemIndex, mousePosition);
			}
		}

		internal void PopulationItem_LeftClick(int itemIndex)
		{
			if (SettingUtils.ActivateDragDropMovementByClick)
			{
				this.StartDrag(itemIndex, InputUtils.GetUIGlobalMousePosition());
			}
		}

		/// <summary>
		/// Called by the panel on the source row when a drag ends. It restores scrolling and drops
		/// the drag highlight.
		/// </summary>
		internal void OnRequestedDragStopped()
		{
			this.populationItemsScrollview.UITransform.InteractiveSelf = true;

			this.lastDraggedItemIndex = -1;
			this.Dirtyfy();
		}

		// - Animation
		protected override void Load()
		{
			base.Load();
			this.styleTagsListeners.Reload();
		}
		protected override void Unload()
		{
			this.styleTagsListeners.Unload();
			base.Unload();
		}

		// - Refresh
		protected override void Refresh()
		{
			// The drag range takes precedence over the hover range. Only visible, interactive
			// items change state, so placeholders stay Disabled. With Counts 10, 5, 5, 1, a drag
			// from index 1 marks items 1 and 2 Dragged, and a hover on index 3 marks item 3
			// Hovered.
			base.Refresh();

			// Highlight drag selection
			int draggedItemMinIndex = -1;
			int draggedItemMaxIndex = -1;
			// An index of -1 yields a -1..-1 range, which matches no item.
			this.ComputeItemRange(this.lastDraggedItemIndex, out draggedItemMinIndex, out draggedItemMaxIndex);


			// Highlight hover selection
			int hoveredItemMinIndex = -1;
			int hoveredItemMaxIndex = -1;
			this.ComputeItemRange(this.lastHoveredItemIndex, out hoveredItemMinIndex, out hoveredItemMaxIndex);


			// Refresh both drag and hover state for each item
			int itemsCount = this.allPopItems != null ? this.allPopItems.Length : 0;
			for (int i = 0; i < itemsCount; i++)
			{
				var item = this.allPopItems[i];
				if (item.UITransform.VisibleSelf && item.UITransform.InteractiveSelf)
				{
					if (i >= draggedItemMinIndex && i <= draggedItemMaxIndex)
					{
						item.SetState(PopulationManagementPanel_PopulationItem.States.Dragged, false);
					}
					else if (i >= hoveredItemMinIndex && i <= hoveredItemMaxIndex)
					{
						item.SetState(PopulationManagementPanel_PopulationItem.States.Hovered, false);
					}
					else
					{
						item.SetState(PopulationManagementPanel_PopulationItem.States.Default, false);
					}
				}
			}


			// Refresh mouse markers
			this.RefreshMouseMarkers();
		}

		/// <summary>
		/// The markers window is shared by all rows. It is cleared during a drag and shows the
		/// hovered total otherwise. With no hover, it is cleared only if it currently shows this
		/// workplace, so another row's markers survive.
		/// </summary>
		private void RefreshMouseMarkers()
		{
			var window = WindowsUtils.GetWindow<MouseMarkersWindow>();
			window.Dirtyfy();

			// Hide it while dragging
			if (this.lastDraggedItemIndex >= 0)
			{
				window.PopulationAssignation.Clear();
			}
			// Show for the hovered items
			else if (this.lastHoveredItemIndex >= 0)
			{
				int hoveredItemMinIndex = -1;
				int hoveredItemMaxIndex = -1;
				int hoveredItemCount = this.ComputeItemRange(this.lastHoveredItemIndex, out hoveredItemMinIndex, out hoveredItemMaxIndex);

				int popCount = this.allPopItems[hoveredItemMaxIndex].Count;

				// Hovering the first of two 5-person items shows 10.
				window.PopulationAssignation.Refresh(this.workplaceType, popCount * hoveredItemCount);
			}
			// Hide if the markers show this workplace
			else if (window.PopulationAssignation.WorkplaceType == this.workplaceType)
			{
				window.PopulationAssignation.Clear();
			}
		}

		/// <summary>
		/// The pool only grows. After reserving, it re-reads every child and sets Client on entries
		/// past the old length.
		/// </summary>
		private void ReservePopulationItems(int wantedCount)
		{
			// Create as much item as necessary
			int itemsCount = this.allPopItems != null ? this.allPopItems.Length : 0;
			if (itemsCount < wantedCount)
			{
				this.populationItemsTable.UITransform.ReserveChildren(wantedCount, this.popItemSample.transform, "Item");

				this.allPopItems = this.populationItemsTable.GetComponentsInChildren<PopulationManagementPanel_PopulationItem>();

				int newItemsCount = this.allPopItems.Length;
				for (int i = itemsCount; i < newItemsCount; i++)
				{
					this.allPopItems[i].Client = this;
				}
			}
		}

		/// <summary>
		/// Scans forward only from reference while Count stays equal, and returns the size of that
		/// run. With Counts 10, 5, 5, 1, 1, 1, reference 4 gives indices 4..5 and returns 2, while
		/// reference 1 gives 1..2. A negative reference returns 0 with both bounds at -1.
		/// </summary>
		private int ComputeItemRange(int reference, out int minIndex, out int maxIndex)
		{
			// Reference is invalid:
			if (reference < 0)
			{
				minIndex = -1;
				maxIndex = -1;
				return 0;
			}

			minIndex = reference;
			maxIndex = reference;
			int itemsCount = this.allPopItems.Length;
			int count = this.allPopItems[minIndex].Count;

			for (int i = minIndex + 1; i < itemsCount; i++)
			{
				if (this.allPopItems[i].Count != count)
				{
					break;
				}

				maxIndex = i;
			}

			// + 1 to account for first item
			return maxIndex - minIndex + 1;
		}

		private void RefreshStyleTags(bool dragDropInProgress)
		{
			// Tags are rebuilt from scratch each call and applied together at the end.
			this.styleTagsListeners.ClearTags(false, false);
			if (this.isFirst)
			{
				this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.First, false, false);
			}
			if (this.isLast)
			{
				this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Last, false, false);
			}

			if (dragDropInProgress)
			{
				this.styleTagsListeners.AddTag(this.UITransform.InteractiveSelf ? ValidDragDropTargetTag : InvalidDragDropTargetTag, false, false);
			}

			this.styleTagsListeners.ApplyTags(true);
		}

		/// <summary>
		/// The dragged total is the run size times the item Count: clicking the first of three
		/// 1-person items drags 3. The start rectangle is that of the clicked item only.
		/// Placeholders have Count 0 and are refused.
		/// </summary>
		private void StartDrag(int itemIndex, Vector2 mousePosition)
		{
			int popCount = this.allPopItems[itemIndex].Count;

			if (popCount == 0)
			{
				Diagnostics.LogError("Dragging empty items?");
				return;
			}

			// Compute item range for batching
			int draggedItemMinIndex = -1;
			int draggedItemMaxIndex = -1;
			int draggedItemCount = this.ComputeItemRange(itemIndex, out draggedItemMinIndex, out draggedItemMaxIndex);

			this.client.AssignationItem_PopulationDragStart(
				this.workplaceType,
				draggedItemCount * popCount,
				this.allPopItems[itemIndex].UITransform.GlobalRect,
				mousePosition);
			// Scrolling stays off until the panel calls OnRequestedDragStopped.
			this.populationItemsScrollview.UITransform.InteractiveSelf = false;

			this.lastDraggedItemIndex = itemIndex;
			this.Dirtyfy();
		}

		// - Classes
		private class OutputPerPopTooltipTarget : TitleAndDescription, ISettlementGUIDProvider, IPropertyNameProvider
		{
			/// <summary>
			/// Data object for the output-per-population tooltip. It reads as Zero and empty until
			/// the first Refresh, and Clear returns it to that state.
			/// </summary>
			public SimulationEntityGUID SettlementGUID = SimulationEntityGUID.Zero;
			public string PropertyName = string.Empty;

			SimulationEntityGUID ISettlementGUIDProvider.SettlementGUID
			{
				get { return this.SettlementGUID; }
			}
			string IPropertyNameProvider.PropertyName
			{
				get { return this.PropertyName; }
			}

			public override void Clear()
			{
				base.Clear();

				this.SettlementGUID = SimulationEntityGUID.Zero;
				this.PropertyName = string.Empty;
			}
		}
	}
}

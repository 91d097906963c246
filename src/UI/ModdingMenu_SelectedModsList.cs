using System.Collections.Generic;
using UnityEngine;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Layouts;

namespace Cyrotor.Mercury.UI {
	/// <summary>
	/// Lists the selected mods in a table and lets the player drag an eligible mod to a new place,
	/// with the other items sliding toward the cells they would take after the drop.
	/// </summary>
	public class ModdingMenu_SelectedModsList : UIComponent, IDragDropClient, IDragDropTarget, ModdingMenu_SelectedModsList_Item.IClient {
		/// <summary>
		/// Set on each drag update from whether the pointer hovers a drop target; when false, the
		/// list stays in its original layout.
		/// </summary>
		private bool anyDragnDropTarget;

		[SerializeField]
		private UITable2D itemsTable;

		[SerializeField]
		private ModdingMenu_SelectedModsList_Item itemSample;

		private Pool<ModdingMenu_SelectedModsList_Item> itemsPool;

		private Vector2 draggedItemShift = Vector2.zero;

		private float minReorderItemsSpeed;

		private float maxReorderItemsSpeed;

		private float minReorderItemsDistance;

		private float maxReorderItemsDistance;

		/// <summary>
		/// Index in currentItems of the item being dragged, or -1 when no drag is running. Refresh
		/// and SpecificUpdate check it to tell whether a drag is active.
		/// </summary>
		private int draggedItemIndex = -1;

		private List<IDragDropTarget> dragDropTargets = new List<IDragDropTarget>();

		private PerformanceList<Rect> allInitialRects = new PerformanceList<Rect>(16);

		/// <summary>
		/// For each item, the index of the initial rect it should slide to during a drag; -1 marks
		/// the dragged item, which follows the mouse instead.
		/// </summary>
		private PerformanceList<int> allRectIndicesPerCurrentItem = new PerformanceList<int>(16);

		private Vector2 itemWidthHeight = Vector2.zero;

		/// <summary>
		/// Kept sorted by loading index outside of drags, so a list index matches a table cell.
		/// </summary>
		private List<ModdingMenu_SelectedModsList_Item> currentItems = new List<ModdingMenu_SelectedModsList_Item>();

		private IModdingMenu client;

		[SerializeField]
		private Vector2 reorderItemsSpeedExtremas = new Vector2(800f, 1600f);

		UITransform IDragDropTarget.ItemUITransform {
			get { return this.UITransform; }
		}

		void IDragDropTarget.OnDragDropStarted(ref DragDropWindow.Data data) {
		}

		void IDragDropTarget.OnDragDropUpdated(ref DragDropWindow.Data data) {
			this.anyDragnDropTarget = data.HoveredTarget != null;
		}

		void IDragDropTarget.OnDragDropCancelled(ref DragDropWindow.Data data) {
		}

		void IDragDropTarget.OnDragDropCompleted(ref DragDropWindow.Data data) {
		}

		void IDragDropClient.OnDragDropUpdated(ref DragDropWindow.Data data) {
			// Reset all rect indices
			int allRectIndicesPerCurrentItemCount = this.allRectIndicesPerCurrentItem.Count;
			for (int i = 0; i < allRectIndicesPerCurrentItemCount; ++i) {
				this.allRectIndicesPerCurrentItem.Data[i] = i;
			}

			if (!this.anyDragnDropTarget) {
				return;
			}

			ModdingMenu_SelectedModsList_Item draggedItem = (ModdingMenu_SelectedModsList_Item)data.DraggedItem;

			// Move item to current mouse offset
			Rect tableGlobalRect = this.itemsTable.UITransform.GlobalRect;
			Vector2 tablePosition = data.GlobalMousePosition - tableGlobalRect.position;

			Vector2 tablePosition2D = this.itemsTable.UITransform.Position2D;
			Vector2 tableLocalMinimumPosition = Vector2.zero - tablePosition2D;
			// Keeps the whole dragged item inside this panel, in the table's local space.
			Vector2 tableLocalMaximumPosition = this.UITransform.WidthHeight - this.itemWidthHeight - tablePosition2D;
			Vector2 finalItemPosition = tablePosition - this.draggedItemShift;

			finalItemPosition.x = Mathf.Clamp(finalItemPosition.x, tableLocalMinimumPosition.x, tableLocalMaximumPosition.x);
			finalItemPosition.y = Mathf.Clamp(finalItemPosition.y, tableLocalMinimumPosition.y, tableLocalMaximumPosition.y);

			draggedItem.UITransform.Position2D = finalItemPosition;

			int currentReorderIndex = this.FindTableCellIndex(ref tablePosition);
			
			// If new index goes "forward" into the list
			this.allRectIndicesPerCurrentItem.Data[this.draggedItemIndex] = -1;
			if (currentReorderIndex < this.draggedItemIndex) {
				for (int i = this.draggedItemIndex - 1; i >= currentReorderIndex; --i) {
					// The shift stops at the first drag-disabled item, so that item and every item
					// before it keep their cells.
					if (this.currentItems[i].IsDragDisabled == true) {
						// Anyway, no further incrementations are necessary, since a disabled mod is incompatible with everything ^.^
						return;
					}

					++this.allRectIndicesPerCurrentItem.Data[i];
				}
			}
			// If new index goes "backward" into the list
			else if (this.draggedItemIndex < currentReorderIndex) {
				for (int i = this.draggedItemIndex + 1; i <= currentReorderIndex; ++i) {
					--this.allRectIndicesPerCurrentItem.Data[i];
				}
			}
		}

		void IDragDropClient.OnDragDropCancelled(ref DragDropWindow.Data data) {
			this.client.Dirtyfy();
			this.StopDragnDrop();
		}

		void IDragDropClient.OnDragDropCompleted(ref DragDropWindow.Data data) {
			// Dropped outside any target: a full refresh puts the items back in their sorted
			// order.
			if (data.HoveredTarget == null) {
				// Asking for a full dirtyfy gives us free reodering already done ^.^
				this.client.Dirtyfy();
			} else {
				// Move item to current mouse offset
				ModdingMenu_SelectedModsList_Item draggedItem = (ModdingMenu_SelectedModsList_Item)data.DraggedItem;
				Rect tableGlobalRect = this.itemsTable.UITransform.GlobalRect;
				Vector2 tablePosition = data.GlobalMousePosition - tableGlobalRect.position;
				draggedItem.UITransform.Position2D = tablePosition - this.draggedItemShift;

				// Get the wanted index and ask the client to move the item there
				int wantedIndex = this.FindTableCellIndex(ref tablePosition);

				// This call will result in a Selection refresh, in order to sort everything properly
				this.client.MoveTo(draggedItem.RuntimeModuleName, wantedIndex);
			}
			this.StopDragnDrop();
		}

		void ModdingMenu_SelectedModsList_Item.IClient.OnDragStart(ModdingMenu_SelectedModsList_Item item, ref Vector2 globalMousePosition) {
			// Compute initial offsets
			this.itemWidthHeight = item.UITransform.WidthHeight;
			Rect itemGlobalRect = item.UITransform.GlobalRect;
			Vector2 itemPosition = globalMousePosition - itemGlobalRect.position;
			Vector2 itemPivotOffset = item.UITransform.Pivot * this.itemWidthHeight;
			// Offset from the item's pivot to the grab point, so the item keeps the same grip on
			// the cursor while it moves.
			this.draggedItemShift = itemPosition - itemPivotOffset;

			// Store initial positions and compute associated list
			int currentItemsCount = this.currentItems.Count;
			this.allInitialRects.Resize(currentItemsCount);
			this.allRectIndicesPerCurrentItem.Resize(currentItemsCount);

			for (int i = 0; i < currentItemsCount; ++i) {
				ModdingMenu_SelectedModsList_Item currentItem = this.currentItems[i];
				this.allInitialRects.Data[i] = currentItem.UITransform.Rect;

				if (currentItem == item) {
					this.draggedItemIndex = i;
					// The dragged item gets no target rect and is skipped by the slide animation.
					this.allRectIndicesPerCurrentItem.Data[i] = -1;
				} else {
					this.allRectIndicesPerCurrentItem.Data[i] = i;
				}
			}

			// Disable components that might conflict with events
			this.itemsTable.enabled = false;

			// Start dragNdrop
			if (this.dragDropTargets.Count == 0) {
				this.dragDropTargets.Add(this);
			}

			WindowsUtils.GetWindow<DragDropWindow>().StartDragDrop(this, item, this.dragDropTargets, null, false);
		}

		private void StopDragnDrop() {
			this.itemsTable.enabled = true;

			this.itemWidthHeight = Vector2.zero;
			this.allInitialRects.Clear();
			this.allRectIndicesPerCurrentItem.Clear();
			this.draggedItemIndex = -1;
			this.draggedItemShift = Vector2.zero;
		}

		private int FindTableCellIndex(ref Vector2 tablePosition) {
			// Compute current dimensions
			int numberOfLines;
			int numberOfColumns;
			int numberOfItems;
			ComputeDimensions(out numberOfItems, out numberOfLines, out numberOfColumns);

			// Compute index
			int iWantItX = -1;

			// Precompute some stuff
			float originX = this.itemWidthHeight.x + this.itemsTable.HorizontalMargin + (this.itemsTable.HorizontalSpacing * 0.5f);
			float deltaX = this.itemWidthHeight.x + this.itemsTable.HorizontalSpacing;

			// Find X index
			iWantItX = tablePosition.x > originX ? Mathf.FloorToInt((tablePosition.x - originX) / deltaX) + 1 : 0;
			iWantItX = Mathf.Clamp(iWantItX, 0, numberOfColumns - 1);

			// Precompute some stuff
			float originY = this.itemWidthHeight.y + this.itemsTable.VerticalMargin + (this.itemsTable.VerticalSpacing * 0.5f);
			float deltaY = this.itemWidthHeight.y + this.itemsTable.VerticalSpacing;

			// Find Y index
			int iWantItY = tablePosition.y > originY ? Mathf.FloorToInt((tablePosition.y - originY) / deltaY) + 1 : 0;
			iWantItY = Mathf.Clamp(iWantItY, 0, numberOfLines - 1);

			// Compute final index, clamped into current items
			int finalIndex = Mathf.Clamp(iWantItY * numberOfColumns + iWantItX, 0, numberOfItems - 1);

			// Return result ^.^
			return finalIndex;
		}

		private void ComputeDimensions(out int numberOfItems, out int numberOfLines, out int numberOfColumns) {
			// There might be hidden items "being hidden" but currently displayed as they are during the hiding animation
			// So we use the whole list count (hidden & shown items), in order to ensure that the hidden elements animations are correct
			numberOfItems = this.currentItems.Count;
			// The table's FixedLinesCount is used as the column count. With 7 items and 3 columns
			// this gives 3 lines.
			numberOfColumns = this.itemsTable.FixedLinesCount;
			numberOfLines = (numberOfItems / numberOfColumns) + (numberOfItems % numberOfColumns > 0 ? 1 : 0);
		}

		public float ComputeTotalContentHeight() {
			if (this.currentItems.Count == 0) {
				return 0.0f;
			}

			// Compute current dimensions
			int numberOfLines;
			int numberOfColumns;
			int numberOfItems;
			ComputeDimensions(out numberOfItems, out numberOfLines, out numberOfColumns);

			// Compute content height
			Vector2 itemWidthHeight = this.itemSample.UITransform.WidthHeight;
			// With 2 lines, a 10 margin, a 5 spacing and a 40 item height: 20 + 5 + 80 = 105.
			float contentHeight = this.itemsTable.VerticalMargin * 2.0f + this.itemsTable.VerticalSpacing * ((float)numberOfLines - 1.0f) + itemWidthHeight.y * (float)numberOfLines;

			return contentHeight;
		}

		public float ComputeContentHeight(int numberOfLines) {
			if (numberOfLines == 0) {
				return 0.0f;
			}

			Vector2 itemWidthHeight = this.itemSample.UITransform.WidthHeight;
			float contentHeight = this.itemsTable.VerticalMargin * 2.0f + this.itemsTable.VerticalSpacing * ((float)numberOfLines - 1.0f) + itemWidthHeight.y * (float)numberOfLines;

			return contentHeight;
		}

		public void PostLoad(IModdingMenu client) {
			this.client = client;
		}

		public void PreUnload() {
			this.client = null;
		}

		public void Refresh(ref ModdingMenu.Selection selection) {
			// Don't refresh while dragging ^.^ !
			if (this.draggedItemIndex >= 0) {
				return;
			}

			// We know modules in selection are sorted by runtimeLoadingIndex, unselected are set at the end of the list
			PerformanceList<ModdingMenu.ModuleInfo> selectedModules = selection.AllModuleInfos;

			// With fewer than two mods selected, every entry can be dragged. Otherwise, entries of
			// type Mod have dragging disabled.
			bool forceAllowDragndrop = selection.GetNumberOfSelectedModules(RuntimeModuleType.Mod) < 2;

			int oldItemsCount = this.currentItems.Count;
			int numberOfItems = 0;
			for (int i = 0, length = selectedModules.Count; i < length; ++i) {
				ref ModdingMenu.ModuleInfo module = ref selectedModules.Data[i];

				// Modules that are not selected have a negative loading index and get no entry.
				if (module.LoadingIndex < 0) {
					continue;
				}

				ModdingMenu_SelectedModsList_Item item = null;

				// The search starts at numberOfItems, since entries before it have already been
				// placed in this pass.
				int itemIndex = this.IndexOfItem(module.RuntimeModuleInfo.Name, numberOfItems);
				if (itemIndex >= 0) {
					item = this.currentItems[itemIndex];

					// The null keeps this entry from being found again or released by
					// ReleaseItems; the item is then reinserted at the front part of the list.
					this.currentItems[itemIndex] = null;
				} else {
					item = this.itemsPool.GetOrCreateItem(false);

					item.Bind(ref module, this);
					item.Show(false);
				}

				bool dragndropEnabled = (forceAllowDragndrop == true || module.RuntimeModuleType != RuntimeModuleType.Mod);
				item.Refresh(ref module, dragndropEnabled);

				this.currentItems.Insert(numberOfItems++, item);
			}
			this.ReleaseItems(numberOfItems);

			// Sorting and reordering siblings only happen when the list did not shrink.
			if (oldItemsCount <= numberOfItems) {
				// Sort list and set sibling indices
				this.currentItems.Sort();

				// Very important: sibling indices are required for hovering concerns, as well as rendering of course
				for (int i = 0; i < numberOfItems; ++i) {
					this.currentItems[i].transform.SetSiblingIndex(i);
				}
			}
		}

		public void Clear() {
			this.ReleaseItems(0);
		}

		public void SpecificUpdate() {
			if (this.draggedItemIndex >= 0) {
				float deltaTime = Time.deltaTime;
				for (int i = 0, currentItemsCount = this.currentItems.Count; i < currentItemsCount; ++i) {
					int index = this.allRectIndicesPerCurrentItem.Data[i];

					// We do nothing for the dragged item ^.^
					if (index >= 0) {
						UITransform transform = this.currentItems[i].UITransform;
						Vector2 currentPos = transform.Position2D;
						Vector2 wantedPos = this.allInitialRects.Data[index].position;

						// Items far from their target move faster: at a distance of
						// maxReorderItemsDistance or more the scalar is 1 and the speed is at its
						// maximum, and at minReorderItemsDistance or less it is at its minimum.
						float dynamicScalar = 1.0f - Mathf.Clamp01((this.maxReorderItemsDistance - Vector2.Distance(currentPos, wantedPos)) / (this.maxReorderItemsDistance - this.minReorderItemsDistance));
						float finalSpeed = Mathf.Lerp(this.minReorderItemsSpeed, this.maxReorderItemsSpeed, dynamicScalar) * deltaTime;

						Vector2 direction = wantedPos - currentPos;
						direction.Normalize();
						Vector2 newPosition = transform.Position2D + (direction * finalSpeed);

						// NB : we have to do "string of pearls" movement so it doesn't look ridiculous. This is to make up for the inconsistent framerate/deltatime logic.
						if (Vector2.Dot(direction, wantedPos - newPosition) < 0.0f) {
							transform.Position2D = wantedPos;
						} else {
							transform.Position2D = newPosition;
						}
					}
				}
			}
		}

		void ModdingMenu_SelectedModsList_Item.IClient.OnRemoveClicked(ModdingMenu_SelectedModsList_Item item) {
			this.client.SetSelected(item.RuntimeModuleName, false);
		}

		protected override void Load() {
			this.itemsTable.LoadIfNecessary();
			this.itemSample.LoadIfNecessary();

			base.Load();

			// Precompute some stuff
			this.ComputeReorderAnimationVariables();

			// Setup pool
			this.itemsPool.Load(this.itemsTable, this.itemSample);
		}

		protected override void Unload() {
			// Release all items in the pool
			this.itemsPool.Unload();

			base.Unload();
		}

		private void ComputeReorderAnimationVariables() {
			this.itemWidthHeight = this.itemSample.UITransform.WidthHeight;

			this.minReorderItemsSpeed = Mathf.Min(this.reorderItemsSpeedExtremas.x, this.reorderItemsSpeedExtremas.y);
			this.maxReorderItemsSpeed = Mathf.Max(this.reorderItemsSpeedExtremas.x, this.reorderItemsSpeedExtremas.y);

			this.minReorderItemsDistance = this.itemWidthHeight.x;
			// The diagonal of one full row of cells (item width × columns by item height) is the
			// distance at which the slide reaches top speed.
			this.maxReorderItemsDistance = Mathf.Sqrt(this.itemWidthHeight.x * this.itemsTable.FixedLinesCount * (this.itemWidthHeight.x * this.itemsTable.FixedLinesCount) + this.itemWidthHeight.y * this.itemWidthHeight.y);
		}

		private int IndexOfItem(StaticString moduleName, int startingIndex) {
			for (int i = this.currentItems.Count, j = startingIndex; j < i; ++j) {
				ModdingMenu_SelectedModsList_Item item = this.currentItems[j];
				if (item != null && item.RuntimeModuleName == moduleName) {
					return j;
				}
			}
			return -1;
		}

		/// <summary>
		/// Hides and unbinds every item from startingIndex on, then removes those entries,
		/// including null ones.
		/// </summary>
		private void ReleaseItems(int startingIndex) {
			int itemCount = this.currentItems.Count;
			for (int i = startingIndex; i < itemCount; ++i) {
				ModdingMenu_SelectedModsList_Item item = this.currentItems[i];
				if (item != null) {
					// Hide
					item.Hide(false);

					// Clean up component
					item.Unbind();
				}
			}

			// Get rid of the cleaned up references
			this.currentItems.RemoveRange(startingIndex, itemCount - startingIndex);
		}
	}
}

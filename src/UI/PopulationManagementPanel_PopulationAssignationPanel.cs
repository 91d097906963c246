/*
 * Hosts one assignation row per workplace type and runs the drag-drop that moves population
 * between rows. PostLoad creates and binds the rows, and Refresh rebuilds their items from output
 * data indexed by the WorkplaceTypes value. A row starts a drag through
 * AssignationItem_PopulationDragStart, which sorts the other rows into valid and invalid targets
 * and hands them to the DragDropWindow. As drag client, the panel then asks the owning panel for
 * previews while hovering and sends the move order on drop. Item rebuilding pauses while a drag
 * runs, and OnDragDropStopped restores all rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor;
using Cyrotor.Graphics.Themes;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Workspace;
using Cyrotor.Wwise.Audio;

using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
	public class PopulationManagementPanel_PopulationAssignationPanel : UIShowable, IDragDropClient
	{
		[SerializeField]
		private UITransform assignationItemsTable = null;
		[SerializeField]
		private PopulationManagementPanel_PopulationAssignationItem assignationItemSample = null;
		private PopulationManagementPanel_PopulationAssignationItem[] allAssignationItems;

		private bool isDragDropInProgress = false;
		/// <summary>
		/// Indexed by row, not by workplace value. An entry is true when that workplace's
		/// population was below its maximum at the last rebuild, and drag start reads it to sort
		/// targets.
		/// </summary>
		private bool[] isValidTargetPerAssignationItem;

		[SerializeField]
		private PopulationManagementPanel_DraggedPopulationItem draggedPopulationItem = null;
		private List<IDragDropTarget> validTargets = new List<IDragDropTarget>();
		private List<IDragDropTarget> invalidTargets = new List<IDragDropTarget>();

		// - Audio
		[Header("Audio")]
		[SerializeField]
		private AudioEventHandleReference populationItemDragAudioHandle = null;
		[SerializeField]
		private AudioEventHandleReference populationItemDropAudioHandle = null;

		// -
		private IDragDropTarget lastTarget;
		private PopulationManagementPanel client;

		// -
		public void PostLoad(PopulationManagementPanel client)
		{
			this.client = client;

			int workplaceTypeCount = PopulationManagementPanel.AllWorkplaceTypes.Length;

			// The table may hold more children than workplace types. Rows past the count are
			// hidden below.
			this.assignationItemsTable.ReserveChildren(workplaceTypeCount, this.assignationItemSample.transform, "Item");
			Array.Resize(ref this.allAssignationItems, workplaceTypeCount);
			Array.Resize(ref this.isValidTargetPerAssignationItem, workplaceTypeCount);



			PopulationManagementPanel_PopulationAssignationItem[] itemsToSetup = this.assignationItemsTable.GetComponentsInChildren<PopulationManagementPanel_PopulationAssignationItem>();
			int assignationItemCount = itemsToSetup != null ? itemsToSetup.Length : 0;
			int itemIndex = 0;
			for (; itemIndex < workplaceTypeCount; itemIndex++)
			{
				PopulationManagementPanel_PopulationAssignationItem item = itemsToSetup[itemIndex];
				// Row i shows AllWorkplaceTypes[i]. The first and last flags feed the rows' style
				// tags.
				item.Bind(PopulationManagementPanel.AllWorkplaceTypes[itemIndex], itemIndex == 0, itemIndex == (workplaceTypeCount - 1), this);
				this.allAssignationItems[itemIndex] = item;
			}

			for (; itemIndex < assignationItemCount; itemIndex++)
			{
				itemsToSetup[itemIndex].UITransform.VisibleSelf = false;
			}
		}

		public void PreUnload()
		{
			int assignationItemsCount = allAssignationItems != null ? allAssignationItems.Length : 0;
			for (int i = 0; i < assignationItemsCount; i++)
			{
				this.allAssignationItems[i].Unbind();
			}
			this.allAssignationItems = null;
			this.isValidTargetPerAssignationItem = null;

			this.client = null;
		}

		public void Refresh(PopulationManagementPanel.OutputData[] dataPerWorkplaceType)
		{
			if (!this.Shown)
			{
				return;
			}

			var snapshot = Snapshots.SettlementCursorSnapshot;
			// In a conquered settlement the whole table is non-interactive and any running drag is
			// cancelled.
			bool disallowInteraction = (snapshot.PresentationData.CityFlags & CityFlags.CityIsConquered) != 0;
			this.assignationItemsTable.InteractiveSelf = !disallowInteraction;

			if (disallowInteraction && this.isDragDropInProgress)
			{
				WindowsUtils.GetWindow<DragDropWindow>().CancelDragDrop();
			}

			// Items are not rebuilt during a drag, so the dragged row's indices and counts stay as
			// they were when the drag began. Labels are still refreshed below.
			if (!this.isDragDropInProgress)
			{
				this.RefreshPopulationItems(dataPerWorkplaceType);
			}

			int assignationItemCount = allAssignationItems.Length;
			for (int i = 0; i < assignationItemCount; i++)
			{
				var item = allAssignationItems[i];
				// Output data is indexed by the workplace value, not by row position.
				ref var outputData = ref dataPerWorkplaceType[(int)item.WorkplaceType];

				item.Refresh(ref outputData);
			}
		}

		/// <summary>
		/// Preview refresh updates only the labels. Items and target validity keep their last
		/// rebuilt state.
		/// </summary>
		public void Refresh(PopulationManagementPanel.OutputData[] dataPerWorkplaceType, PopulationManagementPanel.OutputData[] previewPerWorkplaceType)
		{
			if (!this.Shown)
			{
				return;
			}

			int assignationItemCount = allAssignationItems.Length;
			for (int i = 0; i < assignationItemCount; i++)
			{
				var item = allAssignationItems[i];
				ref var outputData = ref dataPerWorkplaceType[(int)item.WorkplaceType];
				ref var previewData = ref previewPerWorkplaceType[(int)item.WorkplaceType];

				item.Refresh(ref outputData, ref previewData);
			}
		}

		// - IDragDropClient implementation
		void IDragDropClient.OnDragDropUpdated(ref DragDropWindow.Data data)
		{
			IDragDropTarget hoveredTarget = data.HoveredTarget;

			// Several updates arrive per hovered target. Only a change of target triggers a new
			// preview request or cancel.
			if (ReferenceEquals(hoveredTarget, this.lastTarget))
			{
				return;
			}

			this.lastTarget = hoveredTarget;

			var currentTargetItem = hoveredTarget as PopulationManagementPanel_PopulationAssignationItem;
			if (hoveredTarget != null)
			{
				// Previews moving the dragged count from the source workplace to the hovered row's
				// workplace.
				this.client.RequestPreview(this.draggedPopulationItem.WorkplaceType, currentTargetItem.WorkplaceType, (uint)this.draggedPopulationItem.Count);
			}
			else
			{
				this.client.CancelPreview();
			}
		}

		void IDragDropClient.OnDragDropCancelled(ref DragDropWindow.Data data)
		{
			this.OnDragDropStopped();
			this.client.CancelPreview();
		}

		void IDragDropClient.OnDragDropCompleted(ref DragDropWindow.Data data)
		{
			// SendOrder reads the dragged item's workplace and count before OnDragDropStopped
			// clears it, so this order must be kept. The preview is cancelled only when the drop
			// missed every row. The drop sound plays either way.
			var currentTargetItem = data.HoveredTarget as PopulationManagementPanel_PopulationAssignationItem;
			if (currentTargetItem != null)
			{
				this.client.SendOrder(this.draggedPopulationItem.WorkplaceType, currentTargetItem.WorkplaceType, this.draggedPopulationItem.Count);
			}

			this.OnDragDropStopped();

			// Cancel if no valid target
			if (currentTargetItem == null)
			{
				this.client.CancelPreview();
			}

			// - Audio
			UIServiceAccessManager.AudioService.Post2DEvent(this.populationItemDropAudioHandle.Value);
		}

		// - AssignationItem logic
		internal void AssignationItem_PopulationDragStart(WorkplaceTypes workplace, int count, Rect itemGlobalRect, Vector2 mousePosition)
		{
			// Blocks item rebuilding in Refresh until OnDragDropStopped.
			this.isDragDropInProgress = true;

			// Puts the dragged widget's pivot at the same spot in the grabbed item's rectangle and
			// keeps the mouse offset from it. For a rectangle with xMin 100, width 40 and pivot
			// 0.5, the pivot sits at x 120, so a mouse at x 130 gives an offset of 10.
			Vector2 localPivotPosition = new Vector2
			(
				itemGlobalRect.xMin + this.draggedPopulationItem.UITransform.Pivot.x * itemGlobalRect.width,
				itemGlobalRect.yMin + this.draggedPopulationItem.UITransform.Pivot.y * itemGlobalRect.height
			);
			Vector2 offset = mousePosition - localPivotPosition;

			this.draggedPopulationItem.Refresh(workplace, count, offset);


			// The source row is left out of both lists, and its interactivity is not changed here.
			this.validTargets.Clear();
			this.invalidTargets.Clear();
			int assignationItemsCount = this.allAssignationItems.Length;
			for (int i = 0; i < assignationItemsCount; i++)
			{
				var item = this.allAssignationItems[i];

				// Skip the source assignation item
				if (item.WorkplaceType != workplace)
				{
					bool isValidTarget = this.isValidTargetPerAssignationItem[i];
					item.UITransform.InteractiveSelf = isValidTarget;
					if (isValidTarget)
					{
						this.validTargets.Add(item);
					}
					else
					{
						this.invalidTargets.Add(item);
					}
				}
			}

			WindowsUtils.GetWindow<DragDropWindow>().StartDragDrop(this, this.draggedPopulationItem, this.validTargets, this.invalidTargets, true);

			// - Audio
			UIServiceAccessManager.AudioService.Post2DEvent(populationItemDragAudioHandle.Value);
		}

		#region Animation
		protected override void Load()
		{
			this.draggedPopulationItem.LoadIfNecessary();

			base.Load();

			// The dragged widget is loaded before the panel and stays hidden until a drag.
			this.draggedPopulationItem.UITransform.VisibleSelf = false;
		}

		/// <summary>
		/// Two passes. The first finds the longest row, so rows needing 6, 8 and 4 items all get 8
		/// slots and the shorter ones are padded with disabled placeholders. The second records
		/// target validity and fills the items.
		/// </summary>
		private void RefreshPopulationItems(PopulationManagementPanel.OutputData[] dataPerWorkplaceType)
		{
			int maxItemCount = 0;
			int assignationItemsCount = this.allAssignationItems.Length;
			for (int i = 0; i < assignationItemsCount; i++)
			{
				var item = this.allAssignationItems[i];
				ref var outputData = ref dataPerWorkplaceType[(int)item.WorkplaceType];

				int itemCount = item.RefreshPopulationItemsCount(outputData.Pop);
				if (itemCount > maxItemCount)
				{
					maxItemCount = itemCount;
				}
			}

			for (int i = 0; i < assignationItemsCount; i++)
			{
				var item = this.allAssignationItems[i];
				ref var outputData = ref dataPerWorkplaceType[(int)item.WorkplaceType];

				this.isValidTargetPerAssignationItem[i] = outputData.Pop < outputData.MaxPop;

				item.RefreshPopulationItems(ref outputData, maxItemCount);
			}

			this.RefreshHeight();
		}

		/// <summary>
		/// Uses the first row's preferred height. If the show animation has a height item, its end
		/// value is updated and snapped to when the panel is already visible; otherwise the height
		/// is set directly.
		/// </summary>
		private void RefreshHeight()
		{
			float height = this.allAssignationItems[0].PreferredHeight;

			var heightAnim = this.ShowAnimator?.FindItem<float>(ItemIdentifiers.Height, this.UITransform);
			if (heightAnim != null)
			{
				heightAnim.Max = height;
				if (this.Visibility == UIAbstractShowable.VisibilityState.Visible)
				{
					this.ShowAnimator.ResetToEnd(true);
				}
			}
			else
			{
				this.UITransform.Height = height;
			}
		}
		#endregion Animation

		/// <summary>
		/// The source row is restored through OnRequestedDragStopped, and the other rows become
		/// interactive again. The dragged workplace is read here before the dragged item is
		/// cleared.
		/// </summary>
		private void OnDragDropStopped()
		{
			int assignationItemsCount = this.allAssignationItems.Length;
			for (int i = 0; i < assignationItemsCount; i++)
			{
				var item = this.allAssignationItems[i];
				if (item.WorkplaceType == this.draggedPopulationItem.WorkplaceType)
				{
					item.OnRequestedDragStopped();
				}
				else
				{
					item.UITransform.InteractiveSelf = true;
				}
			}

			this.draggedPopulationItem.Clear();
			this.lastTarget = null;
			this.isDragDropInProgress = false;
		}
	}
}

/*
 * Shows the settlement's population assignment policy as a drop list of named policies plus one
 * expert entry, and, for expert mode, a row of workplace-type items whose left-to-right order is
 * the assignment priority. Refresh reads the settlement cursor snapshot, selects the current
 * policy and orders the items, except while a drag is in progress. A drag runs OnDragStart, then
 * OnDragMove on each drag update, while SpecificUpdate eases the other items toward their target
 * slots. On a drop over a target, the items are re-sorted by position and sent as an expert order.
 * The drag arrays are allocated in LoadExpertPolicy, so PostLoad has to run before any drag
 * starts.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	using Cyrotor.Mercury.Data.Simulation;
	using static Cyrotor.Mercury.Interop.Snapshots;
	using Cyrotor.Mercury.Sandbox;
	using Cyrotor.UI;
	using Cyrotor.UI.Interactables;
	using Cyrotor.UI.Layouts;
	using Cyrotor.UI.Renderers;
	using Cyrotor.UI.Windows;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UILabel = Cyrotor.UI.Renderers.UILabel;

	public class PopulationManagementPanel_AssignmentPolicyGroup : UIPanel, IDragDropClient, IDragDropTarget
	{
		#region Editor fields

		/// <summary>
		/// Easing factor for UpdateItemsAbscissa: each frame an item covers distance × deltaTime ×
		/// this value of its remaining gap.
		/// </summary>
		[SerializeField]
		private float expertPolicyItemSpeed = 10f;

		[SerializeField]
		private UIDropList policyDroplist;

		[SerializeField]
		private UITooltip policyItemsTooltip;

		[SerializeField]
		private UITable1D expertPolicyItemsGroup;

		[SerializeField]
		private PopulationManagementPanel_ExpertAssignmentPolicyItem expertPolicyItemSample;

		/// <summary>
		/// Full priority list sent with the expert order, holding every workplace type from 0 up to
		/// WorkplaceTypes.None minus one. Load fills it in enum order, and
		/// SendExpertAssignmentPolicyOrder permutes it in place.
		/// </summary>
		private WorkplaceTypes[] expertPolicyWorkingArray;

		/// <summary>
		/// One item per entry of PopulationManagementPanel.AllWorkplaceTypes. After a sort by X,
		/// array order is the on-screen priority order, which the drag code and
		/// SendExpertAssignmentPolicyOrder read.
		/// </summary>
		private PopulationManagementPanel_ExpertAssignmentPolicyItem[] allExpertPolicyItems;

		/// <summary>
		/// The rect this panel reports as its drop target to the drag-drop window.
		/// </summary>
		[SerializeField]
		private UITransform expertPolicyDragnDropTarget;

		#endregion

		/// <summary>
		/// True from OnDragStart until StopDragnDrop resets draggedItemIndex to -1.
		/// </summary>
		public bool ExpertModeEditingInProgress
		{
			get
			{
				return this.draggedItemIndex >= 0;
			}
		}

		#region IDragDropTarget

		UITransform IDragDropTarget.ItemUITransform
		{
			get
			{
				return this.expertPolicyDragnDropTarget;
			}
		}

		void IDragDropTarget.OnDragDropStarted(ref DragDropWindow.Data data)
		{
		}

		void IDragDropTarget.OnDragDropUpdated(ref DragDropWindow.Data data)
		{
			// Records whether the cursor is over any registered target. When it is false,
			// OnDragMove ignores the mouse and UpdateItemsAbscissa sends every item back to its
			// own slot.
			this.anyDragnDropTarget = data.HoveredTarget != null;
		}

		void IDragDropTarget.OnDragDropCancelled(ref DragDropWindow.Data data)
		{
		}

		void IDragDropTarget.OnDragDropCompleted(ref DragDropWindow.Data data)
		{
		}

		#endregion

		#region IDragDropClient

		void IDragDropClient.OnDragDropUpdated(ref DragDropWindow.Data data)
		{
			// Forwards each drag update to OnDragMove, using the item the window is dragging and
			// the current global mouse position.
			this.OnDragMove(WindowsUtils.GetWindow<DragDropWindow>().DraggedItem as PopulationManagementPanel_ExpertAssignmentPolicyItem, InputUtils.GetUIGlobalMousePosition());
		}

		void IDragDropClient.OnDragDropCancelled(ref DragDropWindow.Data data)
		{
			// Dirtyfy makes the next Refresh restore the order from the snapshot, which drops any
			// visual reordering.
			this.Dirtyfy();
			this.StopDragnDrop();
		}

		void IDragDropClient.OnDragDropCompleted(ref DragDropWindow.Data data)
		{
			// A drop outside every target is handled like a cancel.
			if (data.HoveredTarget == null)
			{
				this.Dirtyfy();
			}
			else
			{
				// The items have been moved by hand while the table was disabled, so their X
				// positions now give the user's chosen order. The sort has to come before
				// SendExpertAssignmentPolicyOrder, which reads the array order.
				Array.Sort(this.allExpertPolicyItems, SortExpertItemsByAbscissa);

				this.SendExpertAssignmentPolicyOrder();

				// Makes the sibling order match the sorted array before StopDragnDrop turns the
				// table back on.
				for (int i = this.allExpertPolicyItems.Length, j = 0; j < i; ++j)
				{
					this.allExpertPolicyItems[j].transform.SetSiblingIndex(j);
				}
			}

			this.StopDragnDrop();
		}

		#endregion

		#region Drag callbacks

		/// <summary>
		/// Records every item's start position and slot state, then hands the drag to the drag-drop
		/// window. The drag arrays must already be allocated by LoadExpertPolicy.
		/// </summary>
		internal void OnDragStart(PopulationManagementPanel_ExpertAssignmentPolicyItem item, Vector2 mousePosition)
		{
			Rect itemBounds = item.UITransform.GlobalRect;

			float clickShift = mousePosition.x - itemBounds.xMin;
			float pivotShift = item.UITransform.Pivot.x * item.UITransform.Width;
			// Offset between the grab point and the item's pivot. Example: item xMin 40, width 80,
			// pivot 0.5, mouse at 70 gives 30 − 40 = −10, so during the move the pivot stays 10
			// units right of the cursor.
			this.draggedItemAbscissaShift = clickShift - pivotShift;

			int itemsLength = this.allItemsInitialAbscissa?.Length ?? 0;
			for (int i = 0; i < itemsLength; ++i)
			{
				PopulationManagementPanel_ExpertAssignmentPolicyItem anyItem = this.allExpertPolicyItems[i];

				float itemAbscissa = anyItem.UITransform.X;
				this.allItemsInitialAbscissa[i] = itemAbscissa;
				// Blocks every item from starting a second drag until StopDragnDrop re-enables
				// them.
				anyItem.SetStartDragReactivity(false);

				if (anyItem == item)
				{
					this.draggedItemIndex = i;
					// −1 marks the dragged item as having no slot. Every other item starts out
					// targeting its own slot.
					this.allItemsTargetAbscissaIndex[i] = -1;
				}
				else
				{
					this.allItemsTargetAbscissaIndex[i] = i;
				}
			}

			// The dragged item is clamped between the first and last slot. This relies on the
			// array being sorted left to right, which Refresh and the drop handler ensure.
			this.abscissaMinMax = new Vector2(this.allItemsInitialAbscissa[0], this.allItemsInitialAbscissa[itemsLength - 1]);

			this.currentEmptySlotIndex = this.draggedItemIndex;

			// Adds this panel as the only drop target, once, on the first drag; the same list is
			// reused afterwards.
			if (this.allDragDropTargets.Count == 0)
			{
				this.allDragDropTargets.Add(this);
			}

			this.expertPolicyItemsGroup.enabled = false; // we do not to to recompute broken tables
			WindowsUtils.GetWindow<DragDropWindow>().StartDragDrop(this, item, this.allDragDropTargets);

			// The audio handle is dereferenced with .Value, so it has to be assigned in the
			// inspector.
			UIServiceAccessManager.AudioService.Post2DEvent(this.policyDragAudioHandle.Value);
		}

		/// <summary>
		/// Moves the dragged item with the mouse and, when the mouse crosses into a new gap between
		/// slots, shifts the empty slot there. Each item whose target lies between the old and new
		/// empty slot moves by one.
		/// </summary>
		internal void OnDragMove(PopulationManagementPanel_ExpertAssignmentPolicyItem item, Vector2 mousePosition)
		{
			if (!this.anyDragnDropTarget)
				return; // we do not want to move items outside of the accepted table

			Rect groupBounds = this.expertPolicyItemsGroup.UITransform.GlobalRect;
			float mouseAbscissa = mousePosition.x - groupBounds.xMin;

			// /!\ The boundaries of the item are not the same as the item particule, that's why we use precion trick
			float itemParticuleAbscissa = mousePosition.x - groupBounds.xMin - this.draggedItemAbscissaShift;
			// The item follows the pivot position derived from the grab offset, but neighbour
			// detection uses the raw mouse abscissa.
			item.UITransform.X = Mathf.Clamp(itemParticuleAbscissa, this.abscissaMinMax.x, this.abscissaMinMax.y);

			// Example with slots at 0, 100, 200 and 300, dragging item 1: the empty slot is 1 and
			// the targets are [0,−1,2,3]. A mouse at 250 gives neighbours (2,3).
			Vector2Int neighbours = PopulationManagementPanel_AssignmentPolicyGroup.FindNeighbours(this.allItemsInitialAbscissa, mouseAbscissa);

			// If the mouse is in a gap next to the empty slot, nothing needs to shift.
			if (neighbours.x == this.currentEmptySlotIndex || neighbours.y == this.currentEmptySlotIndex)
				return;

			int anchor = -1;
			int bound = -1;
			int dir = 0;
			// Moving right: with empty slot 1 and neighbours (2,3), the anchor is 1, the bound is
			// 2, the direction is −1 and the empty slot becomes 2.
			if (neighbours.x > this.currentEmptySlotIndex)
			{
				anchor = this.currentEmptySlotIndex;
				bound = neighbours.x;
				dir = -1;

				this.currentEmptySlotIndex = neighbours.x;
			}
			else if (neighbours.y < this.currentEmptySlotIndex)
			{
				anchor = neighbours.y;
				bound = this.currentEmptySlotIndex;
				dir = 1;

				this.currentEmptySlotIndex = neighbours.y;
			}

			// formule bizarre mais elle semble marcher.
			int itemCount = this.allItemsInitialAbscissa.Length;
			// Continuing the example, targets [0,−1,2,3] become [0,−1,1,3] when moving right,
			// because only target 2 lies in [1,2]. The dragged item's −1 is never in range, so it
			// keeps no slot.
			for (int i = 0; i < itemCount; ++i)
			{
				int targetPosition = this.allItemsTargetAbscissaIndex[i];
				if (targetPosition >= anchor && targetPosition <= bound)
				{
					this.allItemsTargetAbscissaIndex[i] += dir;
				}
			}
		}

		/// <summary>
		/// Returns the slot indices on either side of the value, with −1 for a missing side.
		/// Example with slots 0, 100, 200: −5 gives (−1,0), 150 gives (1,2) and 250 gives (2,−1).
		/// </summary>
		private static Vector2Int FindNeighbours(float[] slotPositions, float value)
		{
			int length = slotPositions?.Length ?? 0;
			// Needs at least one slot; a null or empty array throws here.
			if (value <= slotPositions[0])
			{
				return new Vector2Int(-1, 0);
			}
			else if (value > slotPositions[length - 1])
			{
				return new Vector2Int(length - 1, -1);
			}

			int found = -1;
			int next = -1;
			for (int i = 1; i < length; ++i)
			{
				if (value > slotPositions[i - 1] && value < slotPositions[i])
				{
					found = i - 1;
					next = i;
					break;
				}
			}

			return new Vector2Int(found, next);
		}

		private static int SortExpertItemsByAbscissa(PopulationManagementPanel_ExpertAssignmentPolicyItem lhs, PopulationManagementPanel_ExpertAssignmentPolicyItem rhs)
		{
			return lhs.UITransform.X.CompareTo(rhs.UITransform.X);
		}

		#endregion

		#region Loading data functions

		/// <summary>
		/// Creates one item per workplace type under the table, binds each to its type and to this
		/// panel, and sizes the two drag arrays to match.
		/// </summary>
		private void LoadExpertPolicy()
		{
			WorkplaceTypes[] workplaceTypes = PopulationManagementPanel.AllWorkplaceTypes;
			int itemCount = workplaceTypes.Length;

			this.allExpertPolicyItems = new PopulationManagementPanel_ExpertAssignmentPolicyItem[itemCount];

			UITransform groupTransform = this.expertPolicyItemsGroup.UITransform;
			groupTransform.ReserveChildren(itemCount, this.expertPolicyItemSample.transform, "Item");

			// Assumes the reserved children come back in the same order as workplaceTypes, because
			// items are paired with types by index.
			PopulationManagementPanel_ExpertAssignmentPolicyItem[] allInstantiatedItems = this.expertPolicyItemsGroup.GetComponentsInChildren<PopulationManagementPanel_ExpertAssignmentPolicyItem>();

			for (int i = 0; i < itemCount; ++i)
			{
				WorkplaceTypes workplaceType = workplaceTypes[i];

				PopulationManagementPanel_ExpertAssignmentPolicyItem item = allInstantiatedItems[i];

				item.Bind(workplaceType, this);

				this.allExpertPolicyItems[i] = item;
			}

			this.allItemsInitialAbscissa = new float[itemCount];
			this.allItemsTargetAbscissaIndex = new int[itemCount];
		}

		private void UnloadExportPolicy()
		{
			int itemCount = this.allExpertPolicyItems?.Length ?? 0;
			for (int i = 0; i < itemCount; ++i)
			{
				this.allExpertPolicyItems[i].Unbind();
			}

			this.allExpertPolicyItems = null;
		}

		/// <summary>
		/// Eases each item toward the initial abscissa of its target slot. Example: a gap of 100
		/// with dt 0.016 and speed 10 moves the item 16 units this frame.
		/// </summary>
		private void UpdateItemsAbscissa()
		{
			float dt = Time.deltaTime;

			int itemCount = this.allExpertPolicyItems.Length;
			for (int i = 0; i < itemCount; ++i)
			{
				// While over a target, items follow their computed slots. Otherwise every item,
				// including the dragged one, heads back to its own index.
				int indexTarget = this.anyDragnDropTarget ? this.allItemsTargetAbscissaIndex[i] : i;

				// A negative target is the dragged item, which OnDragMove positions instead.
				if (indexTarget >= 0)
				{
					float targetAbscissa = this.allItemsInitialAbscissa[indexTarget];

					float itemAbscissa = this.allExpertPolicyItems[i].UITransform.X;

					float abscissaShift = Mathf.Abs(itemAbscissa - targetAbscissa);
					if (abscissaShift < float.Epsilon)
						continue;

					this.allExpertPolicyItems[i].UITransform.X += (abscissaShift * dt * this.expertPolicyItemSpeed) * Mathf.Sign(targetAbscissa - itemAbscissa);
				}
			}
		}

		/// <summary>
		/// Shared end of every drag path: it re-enables starting drags and the table layout, and
		/// resets both indices so ExpertModeEditingInProgress turns false.
		/// </summary>
		private void StopDragnDrop()
		{
			int itemCount = this.allExpertPolicyItems?.Length ?? 0;
			for (int i = 0; i < itemCount; ++i)
			{
				this.allExpertPolicyItems[i].SetStartDragReactivity(true);
			}

			this.expertPolicyItemsGroup.enabled = true;

			this.currentEmptySlotIndex = -1;
			this.draggedItemIndex = -1;

			UIServiceAccessManager.AudioService.Post2DEvent(this.policyDropAudioHandle.Value);
		}

		/// <summary>
		/// Returns true if the working array already holds every workplace type. Otherwise it
		/// rebuilds the array in enum order and returns false.
		/// </summary>
		private bool FixExpertPolicyWorkingArray()
		{
			// Update field
			bool fieldToBeUpdated = false;
			// WorkplaceTypes.None doubles as the count of real workplace types, which run from 0
			// to None − 1.
			int workplaceTypeCount = (int)WorkplaceTypes.None;
			if (this.expertPolicyWorkingArray != null)
			{
				for (int workplaceTypeIndex = 0; workplaceTypeIndex < workplaceTypeCount; ++workplaceTypeIndex)
				{
					if (Array.IndexOf(this.expertPolicyWorkingArray, (WorkplaceTypes)workplaceTypeIndex) < 0)
					{
						fieldToBeUpdated = true;
						break;
					}
				}
			}
			else
			{
				fieldToBeUpdated = true;
			}

			if (fieldToBeUpdated)
			{
				Array.Resize(ref this.expertPolicyWorkingArray, workplaceTypeCount);

				for (int i = 0; i < workplaceTypeCount; ++i)
				{
					this.expertPolicyWorkingArray[i] = (WorkplaceTypes)i;
				}
			}

			return !fieldToBeUpdated;
		}

		#endregion

		/// <summary>
		/// The panel is shown from the start.
		/// </summary>
		protected override bool InitialVisibility
		{
			get
			{
				return true;
			}
		}

		public void PostLoad()
		{
			// The drop list is loaded first, and PreUnload tears things down in reverse order.
			this.LoadDroplist();
			this.LoadExpertPolicy();
		}

		public void PreUnload()
		{
			this.UnloadExportPolicy();
			this.UnloadDroplist();
		}

		protected override void Refresh()
		{
			// Refresh is the only place the on-screen order is rebuilt from simulation data, and
			// Dirtyfy calls elsewhere lead back to it.
			SettlementCursorSnapshot.Data settlementCursorData = SettlementCursorSnapshot.PresentationData;

			bool inAnnexion = (settlementCursorData.CityFlags & SettlementFlags.Annexed) != SettlementFlags.None;
			// An annexed settlement makes the panel non-interactive.
			this.UITransform.InteractiveSelf = !inAnnexion;

			// Cancel editing when annexation
			if (inAnnexion && this.ExpertModeEditingInProgress)
			{
				// The cancel reaches IDragDropClient.OnDragDropCancelled, which dirties the panel
				// and stops the drag.
				WindowsUtils.GetWindow<DragDropWindow>().CancelDragDrop(); // all will be auto cleared
			}

			// While dragging, the snapshot order is not reapplied, so the user's in-progress order
			// is not overwritten.
			if (this.ExpertModeEditingInProgress)
				return; // nothing to do, we do not want to disturb the users

			PopulationAssignmentPolicyDefinition selectedPolicyDefinition = settlementCursorData.PopulationAssignmentPolicyDefinitionName.GetDefinition<PopulationAssignmentPolicyDefinition>();

			// Fill the droplist
			this.policyDroplist.SelectEntry(selectedPolicyDefinition, false, true);

			// 1. Workplace order is managed by another policy => items ordered in a different order than by index.
			// 2. Policy is not managed => items ordered with the priority order (including workplace type that are not part of list)
			if (selectedPolicyDefinition != null)
			{
				int otherPolicyWorkplaceTypeCount = selectedPolicyDefinition.WorkplaceTypes?.Length ?? 0;

				int itemCount = this.allExpertPolicyItems.Length;
				for (int i = 0; i < itemCount; ++i)
				{
					PopulationManagementPanel_ExpertAssignmentPolicyItem item = this.allExpertPolicyItems[i];

					WorkplaceTypes itemWorkplaceType = this.allExpertPolicyItems[i].WorkplaceType;

					int index = Array.IndexOf(selectedPolicyDefinition.WorkplaceTypes, itemWorkplaceType);
					if (index < 0) // other policy does not manage some workplaces
					{
						// Unlisted types go after the policy's own list, in AllWorkplaceTypes
						// order. Example: a policy listing 2 types puts the type at position 3 of
						// AllWorkplaceTypes at sibling index 5.
						index = otherPolicyWorkplaceTypeCount + Array.IndexOf(PopulationManagementPanel.AllWorkplaceTypes, itemWorkplaceType);
					}

					item.transform.SetSiblingIndex(index);
					// Under a named policy the items only display the order and cannot be dragged.
					item.UITransform.InteractiveSelf = false;
				}

				this.policyItemsTooltip.Message = string.Empty;
			}
			else
			{
				int itemCount = this.allExpertPolicyItems.Length;
				for (int i = 0; i < itemCount; ++i)
				{
					PopulationManagementPanel_ExpertAssignmentPolicyItem item = this.allExpertPolicyItems[i];

					// In expert mode the settlement's stored priority order drives the sibling
					// order.
					int index = Array.IndexOf(settlementCursorData.PriorityOrderedWorkplaces, item.WorkplaceType);
					item.transform.SetSiblingIndex(index);
					item.UITransform.InteractiveSelf = true;
				}

				// Reorder all the policy
				Array.Sort(this.allExpertPolicyItems, SortExpertItemsByAbscissa);

				// The tooltip explaining expert ordering is shown only in expert mode.
				this.policyItemsTooltip.Message = "%PopulationManagementPanelExpertPolicyGroupDescription";
			}
		}

		protected override void Load()
		{
			base.Load();

			// Fills the working array with every workplace type in enum order before any expert
			// order can be sent.
			int workplaceTypeCount = (int)WorkplaceTypes.None;
			Array.Resize(ref this.expertPolicyWorkingArray, workplaceTypeCount);

			for (int i = 0; i < workplaceTypeCount; ++i)
			{
				this.expertPolicyWorkingArray[i] = (WorkplaceTypes)i;
			}
		}

		protected override void Unload()
		{
			this.expertPolicyWorkingArray = null;

			base.Unload();
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();

			// Items are only animated while a drag is active.
			if (this.draggedItemIndex >= 0)
			{
				this.UpdateItemsAbscissa();
			}
		}

		#region Droplist stuff

		/// <summary>
		/// Entries that are not definitions, including the null expert entry, are labelled with the
		/// expert policy name. If the name has no UI mapper, error text is shown instead.
		/// </summary>
		private static void BindPolicyDropListItem(UITransform item, object entry)
		{
			UILabel labelValues = item.GetComponent<UILabel>();
			labelValues.LoadIfNecessary();

			PopulationAssignmentPolicyDefinition definition = entry as PopulationAssignmentPolicyDefinition;

			UIMapper uiMapper = (definition?.Name ?? GameUtils.Settlement.PopulationAssignmentPolicyExpert).GetUIMapper();

			labelValues.Text = uiMapper?.Title ?? TextUtils.ErrorText((definition?.Name ?? GameUtils.Settlement.PopulationAssignmentPolicyExpert).ToString());

			UITooltip tooltip = item.GetTooltip();
			if (tooltip != null)
			{
				tooltip.LoadIfNecessary();

				// The shared builder is cleared before use because other callers also write to it.
				GameUtils.StringBuilder.Clear();
				GameUtils.StringBuilder.Append(uiMapper != null ? TextUtils.Localize(uiMapper.Description) : TextUtils.ErrorText("Missing UIMapper"));
				if (definition != null)
				{
					GameUtils.StringBuilder.AppendLine();
					GameUtils.StringBuilder.AppendLine();
					// Only named policies list their workplace priorities; the expert entry shows
					// just its description.
					GameUtils.Settlement.FormatWorkplacePriority(definition, PopulationManagementPanel.AllWorkplaceTypes, GameUtils.StringBuilder);
				}

				tooltip.Message = GameUtils.StringBuilder.ToString();
			}
		}

		private static void UnbindPolicyDropListItem(UITransform item)
		{
		}

		private void LoadDroplist()
		{
			this.policyDroplist.Configure(new UIDropList.BindItemDelegate(BindPolicyDropListItem), new UIDropList.UnbindItemDelegate(UnbindPolicyDropListItem));

			var policyDatabase = Framework.Databases.GetDatabase<PopulationAssignmentPolicyDefinition>();
			if (policyDatabase != null)
			{
				this.policyDroplist.Bind(policyDatabase);
			}
			else
			{
				Diagnostics.LogWarning($"{nameof(PopulationAssignmentPolicyDefinition)} database cannot be found.");
			}

			// The null entry, added after the database entries, is the expert option.
			this.policyDroplist.AddEntry(null);
			this.policyDroplist.SelectionChange += this.PolicyDroplist_SelectionChange;
		}

		private void UnloadDroplist()
		{
			this.policyDroplist.SelectionChange -= this.PolicyDroplist_SelectionChange;

			this.policyDroplist.Unbind();
		}

		/// <summary>
		/// Posts an order only if the selection differs from the snapshot's current policy, so
		/// choosing the policy already in force sends nothing.
		/// </summary>
		private void PolicyDroplist_SelectionChange(IUIDropList source, int index)
		{
			var newPolicyDefinition = this.policyDroplist.SelectedEntry as PopulationAssignmentPolicyDefinition;

			var currentPolicyDefinition = SettlementCursorSnapshot.PresentationData.PopulationAssignmentPolicyDefinitionName.GetDefinition<PopulationAssignmentPolicyDefinition>();
			if (currentPolicyDefinition == newPolicyDefinition)
				return;

			// Expert policy not selected
			if (newPolicyDefinition != null)
			{
				SandboxManager.PostOrder(new OrderSetAssignmentPolicyDefinition()
				{
					SettlementGUID = SettlementCursorSnapshot.PresentationData.SettlementGUID,
					PopulationAssignmentPolicyDefinitionName = newPolicyDefinition.Name,
				});
			}
			else
			{
				// Choosing expert sends the current item order as the expert priority.
				this.SendExpertAssignmentPolicyOrder();
			}
		}

		/// <summary>
		/// Reorders the working array in place so its first entries follow the item order, then
		/// posts it. Example: working [A,B,C] with items [C,A,B]: at i=0 C and A swap to give
		/// [C,B,A], at i=1 A and B swap to give [C,A,B], and i=2 already matches.
		/// </summary>
		private void SendExpertAssignmentPolicyOrder()
		{
			int itemCount = this.allExpertPolicyItems?.Length ?? 0;
			for (int i = 0; i < itemCount; ++i)
			{
				WorkplaceTypes itemWorkplaceType = this.allExpertPolicyItems[i].WorkplaceType;
				if (this.expertPolicyWorkingArray[i] == itemWorkplaceType)
					continue;

				int index = Array.IndexOf(this.expertPolicyWorkingArray, itemWorkplaceType);
				if (index == i) // is already sorted
					continue;

				this.expertPolicyWorkingArray[index] = this.expertPolicyWorkingArray[i];
				this.expertPolicyWorkingArray[i] = itemWorkplaceType;
			}

			// If the order is cancelled or throws, Dirtyfy lets the next Refresh restore the
			// snapshot order.
			SandboxManager.PostAndTrackOrder(new OrderSetAssignmentPolicyExpert(SettlementCursorSnapshot.PresentationData.SettlementGUID, this.expertPolicyWorkingArray)).UponCancel(this.OnExpertAssignmentPolicyOrderCancelled).UponException(this.OnExpertAssignmentPolicyOrderException);
		}

		private void OnExpertAssignmentPolicyOrderCancelled()
		{
			this.Dirtyfy();
		}

		private void OnExpertAssignmentPolicyOrderException(Exception exception)
		{
			Diagnostics.LogException(exception);
			this.Dirtyfy();
		}

		#endregion

		#region Fields

		/// <summary>
		/// Index in allExpertPolicyItems of the item being dragged, or −1 when no drag is active.
		/// </summary>
		private int draggedItemIndex = -1;

		/// <summary>
		/// Original abscissa of the items
		/// </summary>
		private float[] allItemsInitialAbscissa;

		/// <summary>
		/// <list type="number">
		/// <item>0 is the highest priority</item>
		/// <item>Item index to move at this index</item>
		/// <item>-1 means empty slot</item>
		/// </list>
		/// </summary>
		private int[] allItemsTargetAbscissaIndex;

		/// <summary>
		/// Index of the current empty slot (e.g. the position of the dragged item)
		/// </summary>
		private int currentEmptySlotIndex = -1;

		/// <summary>
		/// X holds the first slot's abscissa and Y the last, used to clamp the dragged item.
		/// </summary>
		private Vector2 abscissaMinMax;

		/// <summary>
		/// Grab offset from OnDragStart, subtracted from the mouse to place the dragged item.
		/// </summary>
		private float draggedItemAbscissaShift;

		/// <summary>
		/// Set by the drop-target update, and read by OnDragMove and UpdateItemsAbscissa.
		/// </summary>
		private bool anyDragnDropTarget;

		/// <summary>
		/// Holds only this panel once OnDragStart has added it.
		/// </summary>
		private readonly List<IDragDropTarget> allDragDropTargets = new List<IDragDropTarget>();

		#endregion

		#region Audio

		/// <summary>
		/// Events posted on drag start and on every drag end, including cancels.
		/// </summary>
		[Header("Audio")]

		[SerializeField]
		private Cyrotor.Wwise.Audio.AudioEventHandleReference policyDragAudioHandle;

		[SerializeField]
		private Cyrotor.Wwise.Audio.AudioEventHandleReference policyDropAudioHandle;

		#endregion
	}
}

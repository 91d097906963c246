/*
 * Shows the battle's external supports that are valid for the selected contender's empire as a
 * list of pooled item widgets, and drives a toggle that expands or collapses all of them at once.
 * Refresh first filters the incoming array into workingBattleExternalSupportInfos. It then
 * reconciles currentBattleExternalSupportItems against that list: items whose entity guid is still
 * listed are refreshed in place, new entries get items from the pool, and leftovers are unbound
 * and released. After a refresh the two lists line up index for index, which
 * TryGetSelectedExternalSupport relies on. PostLoad must run before Refresh, because filtering and
 * binding read the screen it stores.
 */
using System.Collections.Generic;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class BattleArmyScreen_BattleExternalSupportItemsGroup : UIShowable
	{
		/// <summary>
		/// Becomes the FixedLinesCount of an item's unit table only when that item is taken from
		/// the pool, so reused items keep the value they got at that time.
		/// </summary>
		[SerializeField]
		public int NumberOfUnitItemsPerLine = 4;

		[SerializeField]
		private PrefabReference battleExternalSupportItemPrefab;

		[SerializeField]
		private UITable1D battleExternalSupportItemsTable;

		[SerializeField]
		private UIToggle expandAllToggle;

		[SerializeField]
		private UILabel expandAllLabel;

		[SerializeField]
		private UITooltip expandAllToggleTooltip;

		private IBattleArmyScreen battleArmyScreen;

		private IExternalSupportPanel externalSupportPanel;

		private Pool<BattleArmyScreen_BattleExternalSupportItem> battleExternalSupportItemsPool;

		/// <summary>
		/// Supports that passed the empire filter in the last Refresh; entry i corresponds to
		/// currentBattleExternalSupportItems[i] once reconciliation has finished.
		/// </summary>
		private ListOfStruct<BattleExternalSupport> workingBattleExternalSupportInfos = new ListOfStruct<BattleExternalSupport>();

		/// <summary>
		/// Live items in display order; a slot is null only while a refresh is reconciling, and
		/// null slots end up past the kept range and are dropped there.
		/// </summary>
		private List<BattleArmyScreen_BattleExternalSupportItem> currentBattleExternalSupportItems = new List<BattleArmyScreen_BattleExternalSupportItem>();

		public int NumberOfFilteredExternalSupports => workingBattleExternalSupportInfos?.Length ?? 0;

		/// <summary>
		/// With no items, AreAllExternalSupportsExpanded returns true, so the label shows the
		/// reduce-all text and the toggle is set on.
		/// </summary>
		public void RefreshExpandToggle()
		{
			bool allExpanded = AreAllExternalSupportsExpanded();
			expandAllLabel.Text = (allExpanded ? "%ExternalSupportPanelReduceAllTitle" : "%ExternalSupportPanelExpandAllTitle");
			expandAllToggleTooltip.Message = (allExpanded ? "%ExternalSupportPanelReduceAllDescription" : "%ExternalSupportPanelExpandAllDescription");
			expandAllToggle.State = allExpanded;
		}

		/// <summary>
		/// Matches on EntityGuid alone and returns the first hit; the ref argument is only read,
		/// and the index-for-index alignment maps the hit to its item.
		/// </summary>
		public bool TryGetSelectedExternalSupport(ref BattleExternalSupport selectedBattleExternalSupport, out BattleArmyScreen_BattleExternalSupportItem selectedItem)
		{
			int length = workingBattleExternalSupportInfos.Length;
			for (int i = 0; i < length; i++)
			{
				if (workingBattleExternalSupportInfos.Data[i].EntityGuid == selectedBattleExternalSupport.EntityGuid)
				{
					selectedItem = currentBattleExternalSupportItems[i];
					return true;
				}
			}
			selectedItem = null;
			return false;
		}

		public void PostLoad(IBattleArmyScreen battleArmyScreen, IExternalSupportPanel externalSupportPanel)
		{
			this.battleArmyScreen = battleArmyScreen;
			this.externalSupportPanel = externalSupportPanel;
			// Six pooled items are reserved up front so the first refreshes can take from the
			// pool.
			battleExternalSupportItemsPool.ReserveItems(6);
		}

		public void PreUnload()
		{
			ReleaseBattleExternalSupportItems();
			battleArmyScreen = null;
			externalSupportPanel = null;
		}

		public void Clear()
		{
			ReleaseBattleExternalSupportItems();
		}

		/// <summary>
		/// Only the first battleExternalSupportsCount entries of the array are read, so the array
		/// may be longer than the live data.
		/// </summary>
		public void Refresh(BattleExternalSupportSnapshot.Data externalSupportData, BattleExternalSupport[] battleExternalSupports, int battleExternalSupportsCount)
		{
			PresentationBattle presentationBattle = battleArmyScreen.BattleScreen.PresentationBattle;
			FillBattleExternalSupportInfos(presentationBattle, battleExternalSupports, battleExternalSupportsCount);
			RefreshBattleExternalSupportItems(externalSupportData);
		}

		protected override void Load()
		{
			expandAllToggle.LoadIfNecessary();
			base.Load();
			// The pool builds items from the prefab into the table and runs the two callbacks,
			// which hook each item to this group's screen and panel and later unhook it.
			battleExternalSupportItemsPool.Load(battleExternalSupportItemsTable, battleExternalSupportItemPrefab, LoadBattleExternalSupportItem, UnloadBattleExternalSupportItem);
			expandAllToggle.Switch += ExpandAllToggle_Switch;
		}

		protected override void Unload()
		{
			battleExternalSupportItemsPool.Unload();
			expandAllToggle.Switch -= ExpandAllToggle_Switch;
			base.Unload();
		}

		private void FillBattleExternalSupportInfos(PresentationBattle presentationBattle, BattleExternalSupport[] battleExternalSupports, int battleExternalSupportsCount)
		{
			// The filter uses the empire of whichever contender is selected at call time, so a
			// change of selection takes effect only on the next Refresh.
			ref PresentationBattleContender selectedPresentationBattleContender = ref battleArmyScreen.BattleScreen.GetSelectedPresentationBattleContender();
			workingBattleExternalSupportInfos.Clear();
			for (int i = 0; i < battleExternalSupportsCount; i++)
			{
				BattleExternalSupport newItem = battleExternalSupports[i];
				if (newItem.IsValidForEmpire(selectedPresentationBattleContender.EmpireIndex))
				{
					workingBattleExternalSupportInfos.Add(ref newItem);
				}
			}
		}

		private void RefreshBattleExternalSupportItems(BattleExternalSupportSnapshot.Data externalSupportData)
		{
			// Reuses items whose entity is still listed and releases the rest. Positions below
			// insertIndex already hold the new order; matches are searched only from insertIndex on, and a
			// matched slot is nulled rather than removed so later indices stay put.
			int supportCount = workingBattleExternalSupportInfos?.Length ?? 0;
			int insertIndex = 0;
			for (int i = 0; i < supportCount; i++)
			{
				ref BattleExternalSupport externalSupport = ref workingBattleExternalSupportInfos.Data[i];
				BattleArmyScreen_BattleExternalSupportItem battleArmyScreen_BattleExternalSupportItem = null;
				// The search starts at insertIndex so items already placed this pass are not
				// claimed twice. Example: current [A,B,C], new [C,A]. C is found at 2, nulled and
				// inserted at 0, giving [C,A,B,null]. A is found at 1 and inserted at 1, giving
				// [C,A,null,B,null]. Releasing from 2 frees B and drops both nulls, leaving [C,A].
				int itemIndex = IndexOfParticipantItem(externalSupport.EntityGuid, insertIndex);
				if (itemIndex >= 0)
				{
					battleArmyScreen_BattleExternalSupportItem = currentBattleExternalSupportItems[itemIndex];
					// Nulling the slot instead of removing it keeps the indices of the unsearched
					// entries unchanged.
					currentBattleExternalSupportItems[itemIndex] = null;
					// A reused item keeps its existing binding and only gets the new data through
					// Refresh.
					battleArmyScreen_BattleExternalSupportItem.Refresh(externalSupportData, ref externalSupport);
				}
				else
				{
					battleArmyScreen_BattleExternalSupportItem = battleExternalSupportItemsPool.GetOrCreateItem();
					battleArmyScreen_BattleExternalSupportItem.UnitItemsTable.FixedLinesCount = NumberOfUnitItemsPerLine;
					// Fresh items are bound with the battle guid, the snapshot data and their
					// support entry.
					battleArmyScreen_BattleExternalSupportItem.Bind(battleArmyScreen.BattleScreen.PresentationBattle.BattleGuid, externalSupportData, ref externalSupport);
				}
				// Inserting at insertIndex pushes the untouched leftovers to the tail. After the loop,
				// positions 0..supportCount-1 hold exactly the filtered list and everything from supportCount on is
				// stale.
				currentBattleExternalSupportItems.Insert(insertIndex++, battleArmyScreen_BattleExternalSupportItem);
			}
			// Everything from insertIndex on is either a null slot or an item whose entity is no
			// longer listed.
			ReleaseBattleExternalSupportItems(insertIndex);
			for (int j = 0; j < supportCount; j++)
			{
				// Reordering the transform children to match the list makes the table lay items
				// out in filtered order.
				currentBattleExternalSupportItems[j].transform.SetSiblingIndex(j);
			}
		}

		private int IndexOfParticipantItem(SimulationEntityGUID entityGUID, int startIndex = 0)
		{
			int count = currentBattleExternalSupportItems.Count;
			for (int i = startIndex; i < count; i++)
			{
				BattleArmyScreen_BattleExternalSupportItem battleArmyScreen_BattleExternalSupportItem = currentBattleExternalSupportItems[i];
				// Null slots are skipped because they were already claimed earlier in this pass.
				if (battleArmyScreen_BattleExternalSupportItem != null && battleArmyScreen_BattleExternalSupportItem.BattleExternalSupportInfo.EntityGuid == entityGUID)
				{
					return i;
				}
			}
			return -1;
		}

		private void ReleaseBattleExternalSupportItems(int startIndex = 0)
		{
			int count = currentBattleExternalSupportItems.Count;
			for (int i = startIndex; i < count; i++)
			{
				// Each non-null item is unbound and then returned to the pool; null slots are
				// simply removed by the RemoveRange below.
				currentBattleExternalSupportItems[i]?.Unbind();
				if (currentBattleExternalSupportItems[i] != null)
				{
					battleExternalSupportItemsPool.ReleaseItem(currentBattleExternalSupportItems[i]);
				}
			}
			// With startIndex 0 the list is emptied, which is how Clear and PreUnload drop every
			// item.
			currentBattleExternalSupportItems.RemoveRange(startIndex, count - startIndex);
		}

		private void LoadBattleExternalSupportItem(BattleArmyScreen_BattleExternalSupportItem item)
		{
			item.PostLoad(battleArmyScreen, externalSupportPanel);
			// New items start hidden.
			item.UITransform.VisibleSelf = false;
			// Tooltips anchor to the item while it is loaded; the unload callback switches this
			// back to Never before PreUnload.
			item.SetTooltipAnchor(item.UITransform, UITooltipAnchorMode.Selector);
		}

		private void UnloadBattleExternalSupportItem(BattleArmyScreen_BattleExternalSupportItem item)
		{
			item.SetTooltipAnchor(item.UITransform, UITooltipAnchorMode.Never);
			item.PreUnload();
		}

		private bool AreAllExternalSupportsExpanded()
		{
			int count = currentBattleExternalSupportItems.Count;
			for (int i = 0; i < count; i++)
			{
				BattleArmyScreen_BattleExternalSupportItem battleArmyScreen_BattleExternalSupportItem = currentBattleExternalSupportItems[i];
				// Null slots are ignored, so an empty list counts as all expanded.
				if (battleArmyScreen_BattleExternalSupportItem != null && !battleArmyScreen_BattleExternalSupportItem.IsExpanded)
				{
					return false;
				}
			}
			return true;
		}

		private void ExpandAllExternalSupports(bool expand, bool instant = false)
		{
			int count = currentBattleExternalSupportItems.Count;
			for (int i = 0; i < count; i++)
			{
				BattleArmyScreen_BattleExternalSupportItem battleArmyScreen_BattleExternalSupportItem = currentBattleExternalSupportItems[i];
				if (!(battleArmyScreen_BattleExternalSupportItem == null))
				{
					// The toggle handler passes only expand, so instant stays false and the change
					// is not instant.
					battleArmyScreen_BattleExternalSupportItem.ExpandUnitsScrollview(expand, instant);
				}
			}
		}

		private void ExpandAllToggle_Switch(IUIToggle toggle, bool state)
		{
			// Toggle on expands every item, toggle off collapses them.
			ExpandAllExternalSupports(state);
		}
	}
}

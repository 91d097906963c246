/*
 * Keeps a row of DiplomaticScreen_ActionItem buttons in step with a list of diplomatic actions,
 * taking items from a pool and returning them to it. Refresh skips actions whose failure flags
 * match the discarding mask and reuses any item already showing an action. It binds new items for
 * the rest, releases leftovers and reorders the children to match the list. Each item's OnClick is
 * forwarded through the group's own OnClick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class DiplomaticScreen_ActionItemsGroup : UIComponent
	{
		/// <summary>
		/// Scratch arrays indexed by action count, filled by the fixed-arity Refresh overloads so
		/// those calls need no new array; slot 0 is unused. Because they are static, every group
		/// shares them and each call overwrites them.
		/// </summary>
		private static readonly DiplomaticAction[][] WorkingDiplomaticActions = new DiplomaticAction[4][]
		{
			null,
			new DiplomaticAction[1],
			new DiplomaticAction[2],
			new DiplomaticAction[3]
		};

		[SerializeField]
		private DiplomaticScreen_ActionItem actionItemSample;

		[SerializeField]
		private UITransform actionItemsGroup;

		private Pool<DiplomaticScreen_ActionItem> actionItemsPool;

		private List<DiplomaticScreen_ActionItem> currentActionItems = new List<DiplomaticScreen_ActionItem>();

		public int NumberOfActions => currentActionItems.Count;

		public event Action<DiplomaticAction> OnClick;

		/// <summary>
		/// Passes through to the pool's coroutine so items can be created before they are needed.
		/// </summary>
		public IEnumerator DoReserveItems(int number)
		{
			yield return actionItemsPool.DoReserveItems(number);
		}

		public void Refresh(DiplomaticAction action, DiplomaticActionFailureFlags discardingFailureFlags)
		{
			WorkingDiplomaticActions[1][0] = action;
			Refresh(WorkingDiplomaticActions[1], discardingFailureFlags);
		}

		public void Refresh(DiplomaticAction action1, DiplomaticAction action2, DiplomaticActionFailureFlags discardingFailureFlags = DiplomaticActionFailureFlags.None)
		{
			WorkingDiplomaticActions[2][0] = action1;
			WorkingDiplomaticActions[2][1] = action2;
			Refresh(WorkingDiplomaticActions[2], discardingFailureFlags);
		}

		public void Refresh(DiplomaticAction action1, DiplomaticAction action2, DiplomaticAction action3, DiplomaticActionFailureFlags discardingFailureFlags)
		{
			WorkingDiplomaticActions[3][0] = action1;
			WorkingDiplomaticActions[3][1] = action2;
			WorkingDiplomaticActions[3][2] = action3;
			Refresh(WorkingDiplomaticActions[3], discardingFailureFlags);
		}

		/// <summary>
		/// Items kept so far sit at the front of currentActionItems. Example with current [A, B, C]
		/// and actions [C, A]: C is found at 2, its slot is nulled and the item is inserted at 0,
		/// giving [C, A, B, null]. A is then found at 1 and inserted at 1, giving [C, A, null, B,
		/// null]. ReleaseItems(2) frees B, skips the nulls and trims the list to [C, A].
		/// </summary>
		public void Refresh(DiplomaticAction[] actions, DiplomaticActionFailureFlags discardingFailureFlags)
		{
			int itemCount = 0;
			DiplomaticActionInfo[] actionInfo = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.ActionInfo;
			int actionCount = ((actions != null) ? actions.Length : 0);
			for (int i = 0; i < actionCount; i++)
			{
				DiplomaticAction diplomaticAction = actions[i];
				// ActionInfo is indexed by the action's integer value.
				ref DiplomaticActionInfo diplomaticActionInfo = ref actionInfo[(int)diplomaticAction];
				if ((diplomaticActionInfo.DiplomaticActionFailureFlags & discardingFailureFlags) != 0)
				{
					continue;
				}
				DiplomaticScreen_ActionItem actionItem = null;
				int itemIndex = IndexOfActionItem(diplomaticAction, itemCount);
				if (itemIndex >= 0)
				{
					actionItem = currentActionItems[itemIndex];
					// The old slot is nulled rather than removed so the indices after it stay
					// valid; ReleaseItems skips the nulls.
					currentActionItems[itemIndex] = null;
				}
				else
				{
					actionItem = actionItemsPool.GetOrCreateItem();
					actionItem.Bind(diplomaticActionInfo.Action);
				}
				currentActionItems.Insert(itemCount, actionItem);
				actionItem.Refresh(ref diplomaticActionInfo);
				itemCount++;
			}
			ReleaseItems(itemCount);
			int count = currentActionItems.Count;
			// Sibling order is set to match list order, so reused items move to their new
			// positions on screen.
			for (int j = 0; j < count; j++)
			{
				currentActionItems[j].transform.SetSiblingIndex(j);
			}
		}

		public void Clear()
		{
			ReleaseItems();
		}

		public void SetTooltipAnchor(UITooltipAnchorMode anchorMode)
		{
			int count = currentActionItems.Count;
			for (int i = 0; i < count; i++)
			{
				currentActionItems[i].SetTooltipAnchor(anchorMode);
			}
		}

		/// <summary>
		/// The sample and the container are loaded before the pool, which uses them to create
		/// items.
		/// </summary>
		protected override void Load()
		{
			actionItemSample.LoadIfNecessary();
			actionItemsGroup.LoadIfNecessary();
			base.Load();
			actionItemsPool.Load(actionItemsGroup, actionItemSample, LoadActionItem, UnloadActionItem);
		}

		protected override void Unload()
		{
			actionItemsPool.Unload();
			base.Unload();
		}

		/// <summary>
		/// New pool items start hidden, and Bind makes them visible.
		/// </summary>
		private void LoadActionItem(DiplomaticScreen_ActionItem actionItem)
		{
			actionItem.OnClick += ActionItem_Click;
			actionItem.UITransform.VisibleSelf = false;
		}

		private void UnloadActionItem(DiplomaticScreen_ActionItem actionItem)
		{
			actionItem.OnClick -= ActionItem_Click;
		}

		/// <summary>
		/// Unbinds every live item from startingIndex on and returns it to the pool, then removes
		/// all of those entries, nulls included. The default of 0 clears the whole row.
		/// </summary>
		private void ReleaseItems(int startingIndex = 0)
		{
			int count = currentActionItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				DiplomaticScreen_ActionItem actionItem = currentActionItems[i];
				if ((bool)actionItem)
				{
					actionItem.Unbind();
					actionItemsPool.ReleaseItem(actionItem);
				}
			}
			currentActionItems.RemoveRange(startingIndex, count - startingIndex);
		}

		/// <summary>
		/// Returns the index of the first non-null item showing the action, or -1 if there is none.
		/// </summary>
		private int IndexOfActionItem(DiplomaticAction diplomaticAction, int startingIndex)
		{
			int count = currentActionItems.Count;
			// The search starts at startingIndex, so items already placed at the front are not
			// matched again if the same action is listed twice.
			for (int i = startingIndex; i < count; i++)
			{
				DiplomaticScreen_ActionItem actionItem = currentActionItems[i];
				if ((bool)actionItem && actionItem.DiplomaticAction == diplomaticAction)
				{
					return i;
				}
			}
			return -1;
		}

		private void ActionItem_Click(DiplomaticAction diplomaticAction)
		{
			this.OnClick?.Invoke(diplomaticAction);
		}
	}
}

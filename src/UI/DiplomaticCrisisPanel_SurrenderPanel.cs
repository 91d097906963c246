/*
 * Shows the surrender proposition between the local empire and the empire under the diplomatic
 * cursor, reading it from the diplomatic cursor snapshot and turning each player choice into a
 * sandbox order. Refresh derives a State bit set from the proposition. When that set is None it
 * clears the panel; otherwise it redraws the subtitle, the term list, the footer totals and the
 * action buttons, and places the panel and the instructions on opposite grievance sides. Demand
 * and territory term items come from two pools and are reused across refreshes by matching
 * identity. They are merged into one list, which is ordered by a stack of sort rules that the two
 * sort toggles reorder. PostLoad must run before Refresh, because Refresh reads the grievance
 * group that PostLoad stores.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public partial class DiplomaticCrisisPanel_SurrenderPanel : UIShowable, IComparer<ISurrenderTermItem>
	{
		/// <summary>
		/// Bit set built by ComputePanelState; the composite members are masks tested as (state
		/// &amp; mask) == mask, so each one needs all of its bits set.
		/// </summary>
		[Flags]
		public enum State
		{
			None = 0,
			FillingInProgress = 1,
			WaitingForAnswer = 2,
			WinnerIsMe = 4,
			FillerIsMe = 8,
			/// <summary>
			/// FillingInProgress | FillerIsMe: the local empire is the one filling a proposition
			/// that is still awaiting filling.
			/// </summary>
			AllowTermFilling = 9,
			/// <summary>
			/// AllowTermFilling plus WinnerIsMe, which is the case where the local empire both
			/// fills and wins.
			/// </summary>
			AllowTermFilling_Forced = 13,
			/// <summary>
			/// WaitingForAnswer | WinnerIsMe: a valid proposition that the local winner can accept
			/// or reject.
			/// </summary>
			AllowAnswer = 6,
			/// <summary>
			/// WaitingForAnswer | FillerIsMe: the local empire filled the proposition and now waits
			/// for the other side.
			/// </summary>
			WaitingTheirAnswer = 10
		}

		[SerializeField]
		private DiplomaticCrisisPanel_SurrenderInstructions instructions;

		[Header("Panel")]
		[SerializeField]
		private UITransform panelGroup;

		[SerializeField]
		private UILabel panelSubtitleLabel;

		[Header("Sorting")]
		[SerializeField]
		private UITransform sorterGroup;

		[SerializeField]
		private UIToggle sortByDemandGainToggle;

		[SerializeField]
		private UIToggle sortByWarScoreToggle;

		[Header("Terms")]
		[SerializeField]
		private UIScrollView allTermsScrollView;

		[SerializeField]
		private UILabel noTermLabel;

		[SerializeField]
		private UITransform allTermItemsGroup;

		[SerializeField]
		private DiplomaticCrisisPanel_SurrenderSubmissionTerm submissionDemandItem;

		[SerializeField]
		private DiplomaticCrisisPanel_SurrenderDemandTermItem demandTermItemSample;

		/// <summary>
		/// Pooled items are parented under allTermItemsGroup by Load and start hidden, until
		/// RefreshDemandTermItems binds them.
		/// </summary>
		private Pool<DiplomaticCrisisPanel_SurrenderDemandTermItem> demandTermItemPool;

		[SerializeField]
		private DiplomaticCrisisPanel_SurrenderTerritoryTermItem territoryTermItemSample;

		private Pool<DiplomaticCrisisPanel_SurrenderTerritoryTermItem> territoryTermItemPool;

		/// <summary>
		/// Kept in display order, with one slot per shown demand; slots are nulled for a moment
		/// while a refresh reuses items.
		/// </summary>
		private List<DiplomaticCrisisPanel_SurrenderDemandTermItem> currentSurrenderDemandItems = new List<DiplomaticCrisisPanel_SurrenderDemandTermItem>();

		private List<DiplomaticCrisisPanel_SurrenderTerritoryTermItem> currentSurrenderTerritoryItems = new List<DiplomaticCrisisPanel_SurrenderTerritoryTermItem>();

		/// <summary>
		/// Demand items followed by territory items, rebuilt on each RefreshTerms and re-sorted in
		/// place when a sort toggle switches.
		/// </summary>
		private List<ISurrenderTermItem> allTermItems = new List<ISurrenderTermItem>();

		/// <summary>
		/// The first rule is the primary sort key; later rules only break ties.
		/// </summary>
		private ListOfStruct<SurrenderTermItemsSort.SortRule> allTermItemsSortRules = new ListOfStruct<SurrenderTermItemsSort.SortRule>();

		/// <summary>
		/// Set by PostLoad and cleared by PreUnload; Refresh reads its MySide and TheirSide without
		/// a null check.
		/// </summary>
		[System.NonSerialized]
		private DiplomaticCrisisPanel_CrisisGroup grievancesGroup;

		[Header("Score")]
		[SerializeField]
		private UILabel warScoreLabel;

		[Header("Selection")]
		[SerializeField]
		private UILabel numberOfTermsLabel;

		[SerializeField]
		private UILabel numberOfTermsTitleLabel;

		[SerializeField]
		private UILabel selectedTermsWarScoreLabel;

		[Header("Reparations")]
		[SerializeField]
		private UILabel reparationsLabel;

		[SerializeField]
		private UILabel reparationsMoraleLabel;

		[Header("Actions")]
		[SerializeField]
		private DiplomaticScreen_ActionItemsGroup actionItemsGroup;

		[SerializeField]
		private UILabel waitingAnswerLabel;

		/// <summary>
		/// Cached by Refresh and read by the Refresh* helpers, so they must run after it is
		/// computed.
		/// </summary>
		private State currentState;

		private bool hasShownCancelAcknowledge;

		/// <summary>
		/// A value of -1 means no proposition is currently displayed, so no cancellation message is
		/// due.
		/// </summary>
		private int lastDisplayedSurrenderPropositionIndex = -1;

		public State PanelState => currentState;

		/// <summary>
		/// Returns true when it consumed the exit input: a loser who is still filling has the Fill
		/// action posted for it. In every other case the exit is left to the caller.
		/// </summary>
		public bool TryCatchExitInput()
		{
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			ref readonly SurrenderProposition surrenderProposition = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.SurrenderProposition;
			if (surrenderProposition.PoolAllocationIndex >= 0 && surrenderProposition.EmpireToFill == empireIndex && surrenderProposition.WinnerEmpire != empireIndex && surrenderProposition.CurrentPropositionStatus == TreatyStatus.AwaitingFilling)
			{
				SandboxManager.PostOrder(new OrderDiplomaticAction
				{
					OtherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex,
					DiplomaticAction = DiplomaticAction.FillPropositionSurrender
				});
				return true;
			}
			return false;
		}

		public void PostLoad(DiplomaticCrisisPanel_CrisisGroup grievances)
		{
			grievancesGroup = grievances;
			// PushSortRule inserts at the front, so the second push wins: DemandGainType
			// (increasing) becomes primary and WarScore (decreasing) breaks ties.
			PushSortRule(SurrenderTermItemsSort.Method.WarScore);
			PushSortRule(SurrenderTermItemsSort.Method.DemandGainType, increasing: true);
			RefreshSortToggle();
		}

		public void PreUnload()
		{
			grievancesGroup = null;
		}

		public bool Refresh()
		{
			DiplomaticCursorSnapshot.Data presentationData = Snapshots.DiplomaticCursorSnapshot.PresentationData;
			// A different proposition index than the one last shown means the displayed
			// proposition went away. The check needs a previous index of at least 0, so the first
			// display never triggers the message.
			if (lastDisplayedSurrenderPropositionIndex >= 0 && lastDisplayedSurrenderPropositionIndex != presentationData.RelationDetails.SurrenderPropositionIndex)
			{
				CancelSurrenderIfNecessary();
				// If the new state is None, the index stays -1 and the next proposition is not
				// treated as a replacement.
				lastDisplayedSurrenderPropositionIndex = -1;
			}
			currentState = ComputePanelState();
			if (currentState == State.None)
			{
				Clear();
				return false;
			}
			lastDisplayedSurrenderPropositionIndex = presentationData.RelationDetails.SurrenderPropositionIndex;
			ref SurrenderProposition surrender = ref presentationData.RelationDetails.SurrenderProposition;
			// Term content goes on the winner's side and the instructions on the loser's side. For
			// example, when WinnerIsMe is set, the content is on MySide and the instructions are
			// on TheirSide.
			UITransform contentSide = (((currentState & State.WinnerIsMe) != 0) ? grievancesGroup.MySide : grievancesGroup.TheirSide);
			UITransform instructionsSide = (((currentState & State.WinnerIsMe) != 0) ? grievancesGroup.TheirSide : grievancesGroup.MySide);
			RefreshContent(ref surrender, contentSide);
			instructions.Refresh(currentState, presentationData.OtherEmpireIndex);
			instructions.UITransform.Position2D = instructionsSide.Position2D;
			return true;
		}

		public void Clear()
		{
			// Passing 0 releases every pooled item back to its pool and empties both item lists.
			instructions.Clear();
			ReleaseDemandItems(0);
			ReleaseTerritoryItems(0);
			actionItemsGroup.Clear();
		}

		int IComparer<ISurrenderTermItem>.Compare(ISurrenderTermItem lhs, ISurrenderTermItem rhs)
		{
			// Delegates to SurrenderTermItemsSort with the current rule stack, so the order
			// changes whenever PushSortRule reorders the rules.
			return SurrenderTermItemsSort.Compare(lhs, rhs, allTermItemsSortRules);
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			// Clears any territory highlighting first, then marks all territories for
			// surrender-item display while the panel is visible.
			Cyrotor.Mercury.Presentation.Presentation.PresentationTerritoryHighlightController.ClearAllTerritoryVisibility();
			Cyrotor.Mercury.Presentation.Presentation.PresentationTerritoryHighlightController.SetAllTerritorySurrenderItemVisibility(value: true);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			Cyrotor.Mercury.Presentation.Presentation.PresentationTerritoryHighlightController.ClearAllTerritoryVisibility();
		}

		protected override void Load()
		{
			// The samples, toggles and action group are loaded before base.Load and before their
			// events are subscribed or the pools copy the samples.
			demandTermItemSample.LoadIfNecessary();
			territoryTermItemSample.LoadIfNecessary();
			sortByDemandGainToggle.LoadIfNecessary();
			sortByWarScoreToggle.LoadIfNecessary();
			actionItemsGroup.LoadIfNecessary();
			base.Load();
			actionItemsGroup.OnClick += ActionItemsGroup_OnClick;
			sortByDemandGainToggle.Switch += SortByDemandGainToggle_Switch;
			sortByWarScoreToggle.Switch += SortByWarScoreToggle_Switch;
			// Each pool creates its items under allTermItemsGroup from the sample and runs the
			// load and unload callbacks on them.
			demandTermItemPool.Load(allTermItemsGroup, demandTermItemSample, LoadDemandTermItem, UnloadDemandTermItem);
			territoryTermItemPool.Load(allTermItemsGroup, territoryTermItemSample, LoadTerritoryTermItem, UnloadTerritoryTermItem);
			submissionDemandItem.Switch += SubmissionTerm_OnSwitch;
		}

		protected override void Unload()
		{
			// Reverses Load: handlers are detached and the pools unloaded before base.Unload runs
			// last.
			submissionDemandItem.Switch -= SubmissionTerm_OnSwitch;
			demandTermItemPool.Unload();
			territoryTermItemPool.Unload();
			sortByDemandGainToggle.Switch -= SortByDemandGainToggle_Switch;
			sortByWarScoreToggle.Switch -= SortByWarScoreToggle_Switch;
			actionItemsGroup.OnClick -= ActionItemsGroup_OnClick;
			base.Unload();
		}

		private void LoadDemandTermItem(DiplomaticCrisisPanel_SurrenderDemandTermItem item)
		{
			// New pooled items stay hidden until they are bound; ReleaseDemandItems hides them
			// again before returning them.
			item.UITransform.VisibleSelf = false;
			item.Switch += DemandTermItemItem_OnSwitch;
		}

		private void UnloadDemandTermItem(DiplomaticCrisisPanel_SurrenderDemandTermItem item)
		{
			item.Switch -= DemandTermItemItem_OnSwitch;
		}

		private void LoadTerritoryTermItem(DiplomaticCrisisPanel_SurrenderTerritoryTermItem item)
		{
			item.UITransform.VisibleSelf = false;
			item.OnSwitch += TerritoryTermItemItem_OnSwitch;
		}

		private void UnloadTerritoryTermItem(DiplomaticCrisisPanel_SurrenderTerritoryTermItem item)
		{
			item.OnSwitch -= TerritoryTermItemItem_OnSwitch;
		}

		/// <summary>
		/// Example: local filler and winner with AwaitingFilling gives 1|8|4 = 13, which is
		/// AllowTermFilling_Forced. A filler who is not the winner with Valid gives 2|8 = 10,
		/// WaitingTheirAnswer. A Rejected proposition where the local empire is neither filler nor
		/// winner gives None.
		/// </summary>
		private State ComputePanelState()
		{
			State state = State.None;
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			ref readonly SurrenderProposition surrenderProposition = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.SurrenderProposition;
			// A missing proposition (negative pool index), or one that is cancelled or expired,
			// leaves the state None, so Refresh clears the panel.
			if (surrenderProposition.PoolAllocationIndex >= 0 && surrenderProposition.CurrentPropositionStatus != TreatyStatus.Cancelled && surrenderProposition.CurrentPropositionStatus != TreatyStatus.Expired)
			{
				if (surrenderProposition.EmpireToFill == empireIndex)
				{
					state |= State.FillerIsMe;
				}
				switch (surrenderProposition.CurrentPropositionStatus)
				{
				case TreatyStatus.AwaitingFilling:
					state |= State.FillingInProgress;
					break;
				case TreatyStatus.Valid:
					state |= State.WaitingForAnswer;
					break;
				case TreatyStatus.Rejected:
					break;
				// An unlisted status is logged and only adds the FillerIsMe and WinnerIsMe bits
				// that apply.
				default:
					global::Cyrotor.Diagnostics.LogError($"Unhandled PropositionStatus '{surrenderProposition.CurrentPropositionStatus}'");
					break;
				}
				if (empireIndex == surrenderProposition.WinnerEmpire)
				{
					state |= State.WinnerIsMe;
				}
			}
			return state;
		}

		private void RefreshContent(ref SurrenderProposition surrender, UITransform contentSide)
		{
			// Terms must be refreshed before the footer, because RefreshFooter counts inclusion
			// over the allTermItems list that RefreshTerms rebuilds.
			RefreshHeaderSubtitles(ref surrender);
			RefreshTerms(ref surrender, currentState);
			RefreshFooter(ref surrender);
			RefreshActions(currentState);
			panelGroup.UITransform.Position2D = contentSide.Position2D;
		}

		/// <summary>
		/// The demand terms come from the winner's demands (the local empire's when it won), the
		/// territory terms from the proposition; all terms are then listed together and sorted.
		/// </summary>
		private void RefreshTerms(ref SurrenderProposition surrender, State panelState)
		{
			ref DiplomaticRelationDetailInfo relationDetails = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
			if ((panelState & State.WinnerIsMe) != 0)
			{
				RefreshDemandTermItems(ref surrender, ref relationDetails.LocalDemandInfo, ref relationDetails.LocalGrievanceInfo);
			}
			else
			{
				RefreshDemandTermItems(ref surrender, ref relationDetails.OtherDemandInfo, ref relationDetails.OtherGrievanceInfo);
			}
			RefreshTerritoryTermItems(surrender.SurrenderTerritories);

			allTermItems.Clear();
			allTermItems.AddRange(currentSurrenderDemandItems);
			allTermItems.AddRange(currentSurrenderTerritoryItems);
			SortAllTermItems();
		}

		private void RefreshHeaderSubtitles(ref SurrenderProposition surrender)
		{
			if ((currentState & State.FillingInProgress) != 0)
			{
				// Any proposition still being filled gets this subtitle, whichever empire is
				// filling it.
				panelSubtitleLabel.Text = "%DiplomaticCrisisPanelSurrenderPanelYouFillSubtitle";
				return;
			}
			int empireIndex = GameUtils.GetCurrentEmpireInfo().EmpireIndex;
			// The local filler waits for the other empire's answer. Otherwise the local empire
			// answers the empire that filled the proposition.
			if (surrender.EmpireToFill == empireIndex)
			{
				panelSubtitleLabel.Text = TextUtils.Localize("%DiplomaticCrisisPanelSurrenderPanelTheyAnswerSubtitle", GameUtils.GetEmpireName(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, EmpireColor.ScreenOpponent), false);
			}
			else
			{
				panelSubtitleLabel.Text = TextUtils.Localize("%DiplomaticCrisisPanelSurrenderPanelYouAnswerSubtitle", GameUtils.GetEmpireName(surrender.EmpireToFill, EmpireColor.ScreenOpponent), false);
			}
		}

		private void RefreshSortToggle()
		{
			// With an empty rule stack, both toggles show off.
			if (allTermItemsSortRules.Length == 0)
			{
				sortByDemandGainToggle.State = false;
				sortByWarScoreToggle.State = false;
				return;
			}
			// Only the primary rule decides which toggle shows on.
			ref SurrenderTermItemsSort.SortRule elementReference = ref allTermItemsSortRules.Data[0];
			sortByDemandGainToggle.State = elementReference.Method == SurrenderTermItemsSort.Method.DemandGainType;
			sortByWarScoreToggle.State = elementReference.Method == SurrenderTermItemsSort.Method.WarScore;
		}

		/// <summary>
		/// Moves the method to the front, replacing any earlier rule for it and its direction.
		/// Example: [DemandGain up, WarScore down] with WarScore pushed becomes [WarScore down,
		/// DemandGain up].
		/// </summary>
		private void PushSortRule(SurrenderTermItemsSort.Method method, bool increasing = false)
		{
			int length = allTermItemsSortRules.Length;
			for (int i = 0; i < length; i++)
			{
				if (allTermItemsSortRules.Data[i].Method == method)
				{
					allTermItemsSortRules.RemoveAt(i);
					break;
				}
			}
			SurrenderTermItemsSort.SortRule value = new SurrenderTermItemsSort.SortRule
			{
				Method = method,
				Increasing = increasing
			};
			allTermItemsSortRules.Insert(0, ref value);
		}

		private void SortAllTermItems()
		{
			// The panel is its own comparer, and List.Sort is not stable, so items that compare
			// equal under every rule may swap. The sibling indices then copy the sorted order onto
			// the UI hierarchy.
			allTermItems.Sort(this);
			int count = allTermItems.Count;
			for (int i = 0; i < count; i++)
			{
				allTermItems[i].SetSiblingIndex(i);
			}
		}

		private void RefreshDemandTermItems(ref SurrenderProposition surrender, ref ArrayWithFrame<DiplomaticDemandInfo> allDemandInfo, ref ArrayWithFrame<DiplomaticGrievanceInfo> allGrievanceInfo)
		{
			SurrenderDemandInfo[] includedDemands = surrender.IncludedDemands;
			// Only the filler, while filling, sees every demand so it can toggle them. Any other
			// state, including a non-filler looking at a proposition being filled, shows only the
			// included demands.
			bool showsIncludedOnly = (currentState & State.AllowTermFilling) != State.AllowTermFilling;
			UIFailureFlags termFailureFlags = (UIFailureFlags)0L;
			// AccomplishedWar is passed to every demand item once the winner's war score covers
			// the overall demand cost.
			if (surrender.WinnerWarScore >= surrender.OverralDemandCost)
			{
				termFailureFlags |= UIFailureFlags.AccomplishedWar;
			}
			// Reuse example: items [A,B,C] and new demands B then D. B is found at 1, giving
			// [A,null,C], and is inserted at 0. D is new and inserted at 1, giving [B,D,A,null,C].
			// Releasing from 2 returns A and C to the pool and leaves [B,D].
			int writeIndex = 0;
			int demandCount = includedDemands?.Length ?? 0;
			for (int i = 0; i < demandCount; i++)
			{
				ref SurrenderDemandInfo surrenderDemandInfo = ref includedDemands[i];
				// Entries with a negative DemandIndex have no demand to look up and are skipped.
				if (surrenderDemandInfo.DemandIndex < 0 || (showsIncludedOnly && !surrenderDemandInfo.Included))
				{
					continue;
				}
				ref DiplomaticDemandInfo demandInfo = ref allDemandInfo.Data[surrenderDemandInfo.DemandIndex];
				_ = demandInfo.Validity;
				DiplomaticCrisisPanel_SurrenderDemandTermItem demandTermItem = null;
				// Looks for an item already bound to this demand, matched by the demand's
				// PoolAllocationIndex, so toggled items keep their UI object across refreshes.
				int existingItemIndex = IndexOfDemandItem(demandInfo.PoolAllocationIndex, writeIndex);
				if (existingItemIndex >= 0)
				{
					demandTermItem = currentSurrenderDemandItems[existingItemIndex];
					// A reused item's old slot is nulled so ReleaseDemandItems skips it. The item
					// is then re-inserted at the write position writeIndex.
					currentSurrenderDemandItems[existingItemIndex] = null;
				}
				else
				{
					demandTermItem = demandTermItemPool.GetOrCreateItem();
					// A new item is bound with i, its position in IncludedDemands, which is the
					// index it reports back in DemandTermItemItem_OnSwitch.
					demandTermItem.Bind(ref surrenderDemandInfo, ref demandInfo, i);
					demandTermItem.UITransform.VisibleSelf = true;
				}
				demandTermItem.Refresh(ref surrenderDemandInfo, termFailureFlags);
				currentSurrenderDemandItems.Insert(writeIndex, demandTermItem);
				writeIndex++;
			}
			// Everything from writeIndex on is either null (reused) or stale, and is released.
			ReleaseDemandItems(writeIndex);
		}

		/// <summary>
		/// Null slots left by reuse are skipped but still removed. A startingIndex equal to the
		/// count removes nothing.
		/// </summary>
		private void ReleaseDemandItems(int startingIndex)
		{
			int count = currentSurrenderDemandItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				DiplomaticCrisisPanel_SurrenderDemandTermItem demandTermItem = currentSurrenderDemandItems[i];
				if (null != demandTermItem)
				{
					demandTermItem.UITransform.VisibleSelf = false;
					demandTermItem.Unbind();
					demandTermItemPool.ReleaseItem(demandTermItem);
				}
			}
			currentSurrenderDemandItems.RemoveRange(startingIndex, count - startingIndex);
		}

		/// <summary>
		/// Scans every slot from index 0, skipping nulled slots, and returns the first match or -1.
		/// </summary>
		private int IndexOfDemandItem(int demandIndex, int startingIndex)
		{
			int count = currentSurrenderDemandItems.Count;
			for (int i = 0; i < count; i++)
			{
				if (null != currentSurrenderDemandItems[i] && currentSurrenderDemandItems[i].DemandIndex == demandIndex)
				{
					return i;
				}
			}
			return -1;
		}

		private void RefreshTerritoryTermItems(SurrenderTerritoryInfo[] allTerritoryTerms)
		{
			bool showsIncludedOnly = (currentState & State.AllowTermFilling) != State.AllowTermFilling;
			int writeIndex = 0;
			int territoryTermCount = allTerritoryTerms?.Length ?? 0;
			for (int i = 0; i < territoryTermCount; i++)
			{
				ref SurrenderTerritoryInfo surrenderTerritoryInfo = ref allTerritoryTerms[i];
				// Territories with a discard failure flag or the capital flag are never listed, in
				// any state; unincluded ones are also hidden when only included terms are shown.
				if ((surrenderTerritoryInfo.FailureFlags & DiplomaticCrisisPanel_SurrenderTerritoryTermItem.DiscardFailures) != 0 || (surrenderTerritoryInfo.FailureFlags & SurrenderTerritoryFailureFlags.IsCapital) != 0 || (showsIncludedOnly && !surrenderTerritoryInfo.Included))
				{
					continue;
				}
				DiplomaticCrisisPanel_SurrenderTerritoryTermItem territoryTermItem = null;
				// Territory items are matched by their position in the SurrenderTerritories array,
				// which is also the index they are bound with.
				int existingItemIndex = IndexOfTerritoryItem(i, writeIndex);
				if (existingItemIndex >= 0)
				{
					territoryTermItem = currentSurrenderTerritoryItems[existingItemIndex];
					currentSurrenderTerritoryItems[existingItemIndex] = null;
				}
				else
				{
					territoryTermItem = territoryTermItemPool.GetOrCreateItem();
					territoryTermItem.Bind(ref surrenderTerritoryInfo, i);
					territoryTermItem.UITransform.VisibleSelf = true;
				}
				territoryTermItem.Refresh(ref surrenderTerritoryInfo);
				currentSurrenderTerritoryItems.Insert(writeIndex, territoryTermItem);
				writeIndex++;
			}
			ReleaseTerritoryItems(writeIndex);
		}

		private void ReleaseTerritoryItems(int startingIndex)
		{
			int count = currentSurrenderTerritoryItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				DiplomaticCrisisPanel_SurrenderTerritoryTermItem territoryTermItem = currentSurrenderTerritoryItems[i];
				if (null != territoryTermItem)
				{
					territoryTermItem.UITransform.VisibleSelf = false;
					territoryTermItem.Unbind();
					territoryTermItemPool.ReleaseItem(territoryTermItem);
				}
			}
			currentSurrenderTerritoryItems.RemoveRange(startingIndex, count - startingIndex);
		}

		private int IndexOfTerritoryItem(int territoryIndex, int startingIndex)
		{
			int count = currentSurrenderTerritoryItems.Count;
			for (int i = 0; i < count; i++)
			{
				if (null != currentSurrenderTerritoryItems[i] && currentSurrenderTerritoryItems[i].TerritoryIndex == territoryIndex)
				{
					return i;
				}
			}
			return -1;
		}

		private void RefreshFooter(ref SurrenderProposition surrender)
		{
			// Counts only the demand and territory items; the submission term is not in
			// allTermItems and is added only to the war score cost below.
			int includedTermCount = 0;
			int count = allTermItems.Count;
			for (int i = 0; i < count; i++)
			{
				if (allTermItems[i].IsIncluded)
				{
					includedTermCount++;
				}
			}
			numberOfTermsLabel.Text = includedTermCount.ToString();
			// Slot 0 of the shared parameter array is overwritten on every call, so its value is
			// only valid for the Localize call that follows.
			LocalizedStringParameter[] localizationParameters = TextUtils.LocalizationParametersByLength[1];
			localizationParameters[0] = new LocalizedStringParameter
			{
				StringValue = includedTermCount.ToString(),
				FloatValue = includedTermCount
			};
			numberOfTermsTitleLabel.Text = TextUtils.Localize("%DiplomaticCrisisPanelSurrenderPanelSelectedTermsTitle", localizationParameters);
			// Selected cost is the included demand cost plus the included territory cost, plus the
			// submission war cost when submission is included.
			FixedPoint fixedPoint = surrender.IncludedDemandCost + surrender.IncludedTerritoriesCost;
			if (surrender.SubmissionDemand.Included)
			{
				fixedPoint += surrender.SubmissionDemand.WarCost;
			}
			selectedTermsWarScoreLabel.Text = FormatUtils.FormatAmount(fixedPoint) + " [morale]";
			warScoreLabel.Text = surrender.WinnerWarScore.Format() + " [morale]";
			ref readonly SurrenderMoneyRetribution moneyRetribution = ref surrender.MoneyRetribution;
			// Both reparation figures scale with the retribution count. For example, 3
			// retributions at a morale cost of 5 each show 15.
			reparationsMoraleLabel.Text = (moneyRetribution.NumberOfRetribution * moneyRetribution.WarMoralCostPerRetribution).Format() + " [morale]";
			reparationsLabel.Text = TextUtils.Localize("%DiplomaticCrisisPanelSurrenderPanelMoneyRetributionTitle", FormatUtils.FormatMoneyCost(moneyRetribution.NumberOfRetribution * moneyRetribution.MoneyGainPerRetribution), true);
		}

		private void RefreshActions(State panelState)
		{
			ref readonly DiplomaticRelationDetailInfo relationDetails = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
			// This is true for a filler waiting on a valid proposition. A local empire that is
			// filler and winner at once (2|4|8 = 14) also matches AllowAnswer below, so it sees
			// this label and the answer buttons together.
			bool isWaitingAnswer = (panelState & State.WaitingTheirAnswer) == State.WaitingTheirAnswer;
			waitingAnswerLabel.UITransform.VisibleSelf = isWaitingAnswer;
			if (isWaitingAnswer)
			{
				waitingAnswerLabel.Text = TextUtils.Localize("%DiplomaticCrisisPanelSurrenderPanelWaitingInstructions", GameUtils.GetEmpireName(relationDetails.OtherEmpireIndex, EmpireColor.ScreenOpponent), true);
			}
			// The Forced mask (13) contains the AllowTermFilling bits (9), so it must be tested
			// first, or the winner-filler would get Send instead of Cancel.
			if ((panelState & State.AllowTermFilling_Forced) == State.AllowTermFilling_Forced)
			{
				actionItemsGroup.Refresh(DiplomaticAction.FillPropositionSurrender, DiplomaticAction.CancelPropositionSurrender);
			}
			else if ((panelState & State.AllowTermFilling) == State.AllowTermFilling)
			{
				actionItemsGroup.Refresh(DiplomaticAction.FillPropositionSurrender, DiplomaticAction.SendPropositionSurrender);
			}
			else if ((panelState & State.AllowAnswer) == State.AllowAnswer)
			{
				actionItemsGroup.Refresh(DiplomaticAction.RejectPropositionSurrender, DiplomaticAction.AcceptPropositionSurrender);
			}
			else
			{
				actionItemsGroup.Clear();
			}
			// The tooltip side follows WinnerIsMe, the same bit Refresh uses to choose which
			// grievance side the panel sits on.
			actionItemsGroup.SetTooltipAnchor(((panelState & State.WinnerIsMe) != 0) ? UITooltipAnchorMode.Left : UITooltipAnchorMode.Right);
		}

		private void CancelSurrenderIfNecessary()
		{
			// Once the flag is set, later cancellations show no message while it stays set.
			if (!hasShownCancelAcknowledge)
			{
				MessageModalWindow.ShowMessage(new MessageModalWindow.Message
				{
					Title = "%DiplomaticCrisisPanelSurrenderPanelSurrenderCancelledAcknowledgeTitle",
					Description = "%DiplomaticCrisisPanelSurrenderPanelSurrenderCancelledAcknowledgeDescription",
					Buttons = null
				});
				hasShownCancelAcknowledge = true;
			}
		}

		/// <summary>
		/// The toggle's new state is ignored: each switch makes War Score the primary rule, and
		/// RefreshSortToggle then sets both toggles from the rule stack. The existing items are
		/// re-sorted without being rebuilt.
		/// </summary>
		private void SortByWarScoreToggle_Switch(IUIToggle source, bool state)
		{
			PushSortRule(SurrenderTermItemsSort.Method.WarScore);
			RefreshSortToggle();
			SortAllTermItems();
		}

		private void SortByDemandGainToggle_Switch(IUIToggle source, bool state)
		{
			// Same as the war score handler, but with demand gain as an increasing primary rule.
			PushSortRule(SurrenderTermItemsSort.Method.DemandGainType, increasing: true);
			RefreshSortToggle();
			SortAllTermItems();
		}

		/// <summary>
		/// Only posts the order; the item shows the new inclusion once the next Refresh reads it
		/// from the snapshot.
		/// </summary>
		private void DemandTermItemItem_OnSwitch(int surrenderDemandIndex, bool state)
		{
			SandboxManager.PostAndTrackOrder(new OrderChangeSurrenderDemandState
			{
				OtherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex,
				Included = state,
				SurrenderDemandIndex = surrenderDemandIndex
			});
		}

		private void SubmissionTerm_OnSwitch(bool state)
		{
			SandboxManager.PostOrder(new OrderChangeSurrenderSubmissionState
			{
				OtherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex,
				Included = state
			});
		}

		private void TerritoryTermItemItem_OnSwitch(int territoryIndex, bool state)
		{
			// Sends the territory's index in SurrenderTerritories, which RefreshTerritoryTermItems
			// bound to the item.
			SandboxManager.PostOrder(new OrderChangeSurrenderTerritoryState
			{
				OtherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex,
				TerritoryIndex = territoryIndex,
				Included = state
			});
		}

		private void ActionItemsGroup_OnClick(DiplomaticAction action)
		{
			// Every action button, including Fill, Send, Cancel, Accept and Reject, is sent as one
			// diplomatic action aimed at the cursor's other empire.
			SandboxManager.PostOrder(new OrderDiplomaticAction
			{
				OtherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex,
				DiplomaticAction = action
			});
		}
	}
}

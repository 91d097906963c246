using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Tutorial;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class PresentationTutorialController : PresentationController
	{
		private static readonly string ProfilerSampleName = "PresentationTutorialController Update";

		/// <summary>
		/// Mask of the three battle army screen tab sub-domains. NotifyBattleArmyScreenTabOpened
		/// clears all three before setting the new one, so it leaves at most one of them set.
		/// </summary>
		private TutorialSubDomain battleArmyScreenSubdomains = TutorialSubDomain.ArmiesBattleScreenTabArmyView | TutorialSubDomain.ArmiesBattleScreenTabAtWar1v1View | TutorialSubDomain.ArmiesBattleScreenTabAtWarGlView;

		/// <summary>
		/// Filled by the service and sorted in PrepareTutorialElements. Every index held in lock
		/// lists, slave lists, chain links, skip lists and the working lists points into this
		/// array, so replacing or reordering it requires rerunning InitializeTutorials.
		/// </summary>
		[NonSerialized]
		public TutorialElement[] AllTutorialElements;

		[HideInInspector]
		public StaticString LastOpenedNarrativeeEventName = StaticString.Empty;

		public PresentationTutorialControllerSettings ControllerSettings;

		/// <summary>
		/// Incremented at the end of each full UpdateCurrentDomainTutorialElements pass, so readers
		/// can tell that a new pass has run.
		/// </summary>
		[HideInInspector]
		public uint Frame;

		/// <summary>
		/// Turn of the last non-reminder completion or dismissal for each single-flag domain index,
		/// seeded in InitializeTutorials and read through GetLastUpdatedTurnForDomain.
		/// </summary>
		private int[] lastUpdatedTurnPerDomain = new int[TutorialHelper.DomainCapacity];

		/// <summary>
		/// Scratch list that FillWorkingListWithMatchingTutorialElementsIndex rebuilds with the
		/// indexes of elements whose UI target matched the stamp being interacted with.
		/// </summary>
		private List<int> workingTutorialIndexList = new List<int>();

		/// <summary>
		/// Indexes of Active elements, in the order they became active. Only
		/// SetTutorialElementState changes this list, and UpdateTopTutorialElementIfNeeded scans it
		/// to pick the top tutorial.
		/// </summary>
		private List<int> activeElements = new List<int>();

		/// <summary>
		/// One list per completion action, indexed by the action's integer value. Each list holds
		/// the indexes of Active or Listening elements that name that action; the lists are created
		/// lazily in InitializeTutorials.
		/// </summary>
		private List<int>[] activeElementsBoundPerAction = new List<int>[34];

		/// <summary>
		/// Indexes of elements to complete as a side effect of a UI-target interaction, gathered
		/// from SkippedTutorialIndexPerUITargets while the working list is filled.
		/// </summary>
		private List<int> workingTutorialElementToSkip = new List<int>();

		/// <summary>
		/// These four trackers hold the last turn, visibility frame, collectible frame and civic
		/// affordability seen by OnGameSnapshotPresentationDataChanged; any difference from the
		/// snapshot triggers one update pass.
		/// </summary>
		private int lastAcknowledgedTurn;

		private int lastCollectibleFrame;

		private int lastVisibilityFrame;

		private bool lastAffordabilityOfCivics;

		private TutorialCategory currentCategory;

		private TutorialDomain currentDomain;

		private TutorialSubDomain currentSubDomain;

		/// <summary>
		/// The effective currentDomain is the screen domain when one is set, otherwise this cursor
		/// domain (see UpdateCurrentDomain).
		/// </summary>
		private TutorialDomain currentCursorDomain;

		private TutorialDomain currentScreenDomain;

		private TutorialLevel currentLevel;

		private int currentLevelIndex;

		/// <summary>
		/// Index of the element shown by the tutorial window, or -1 when none is shown.
		/// </summary>
		private int topTutorialElementIndex;

		/// <summary>
		/// Entity selected under the current cursor domain. OnCompletionActionCallback accepts
		/// callbacks only for this entity or for the zero GUID.
		/// </summary>
		private SimulationEntityGUID currentSelectedEntityGuid;

		private TutorialWindow tutorialWindow;

		private ITutorialService tutorialService;

		private DomainChapter[] domainsSummary;

		/// <summary>
		/// Kept so the battle-unit selection handler can be detached from the previous cursor when
		/// the cursor changes.
		/// </summary>
		private Cursor currentCursor;

		public int TopTutorialElementIndex => topTutorialElementIndex;

		/// <summary>
		/// Returns null while no element is on top, so callers must check before reading its flags.
		/// </summary>
		public TutorialElementDefinition TopTutorialDefinition
		{
			get
			{
				if (topTutorialElementIndex < 0)
				{
					return null;
				}
				return AllTutorialElements[topTutorialElementIndex].Definition;
			}
		}

		public TutorialLevel CurrentLevel => currentLevel;

		public int CurrentLevelIndex => currentLevelIndex;

		public TutorialDomain CurrentDomain => currentDomain;

		public TutorialSubDomain CurrentSubDomain => currentSubDomain;

		public TutorialCategory CurrentCategory => currentCategory;

		/// <summary>
		/// Moves waiting elements between Locked and Asleep according to their lock count at the
		/// current level. Elements in any state other than the zero-valued one, Asleep or Active
		/// are skipped. Of the states that pass, a Locked element wakes only when its count is
		/// zero, and an Asleep or Active element is locked again when its count is positive, for
		/// example when switching to a level the element does not target, whose count is
		/// int.MaxValue.
		/// </summary>
		private void UpdateAllTutorialLocks()
		{
			int elementCount = AllTutorialElements.Length;
			for (int i = 0; i < elementCount; i++)
			{
				ref TutorialElement element = ref AllTutorialElements[i];
				if (element.State != 0 && element.State != TutorialState.Asleep && element.State != TutorialState.Active)
				{
					continue;
				}
				if (element.State == TutorialState.Locked)
				{
					if (element.LockDataPerLevel[currentLevelIndex].Locks == 0)
					{
						SetTutorialElementState(i, ref element, TutorialState.Asleep);
					}
				}
				else if (element.LockDataPerLevel[currentLevelIndex].Locks > 0)
				{
					SetTutorialElementState(i, ref element, TutorialState.Locked);
				}
			}
		}

		/// <summary>
		/// Runs on completion or dismissal. For every level it walks the elements that listed this
		/// one as a prerequisite and removes one lock from each. Example: an And element with two
		/// pending prerequisites starts at Locks = 2, drops to 1 after the first completes, and
		/// drops to 0 after the second, becoming Asleep if that level is current. An Or element
		/// starts at Locks = 1, so the first completion unlocks it and later ones find no lock to
		/// remove.
		/// </summary>
		private void UseUnlocksOfElement(ref TutorialElement element, bool unlockReminder = true)
		{
			int levelCount = element.LockDataPerLevel.Length;
			for (int i = 0; i < levelCount; i++)
			{
				ref TutorialLockData lockData = ref element.LockDataPerLevel[i];
				if (lockData.ElementToUnlockIndexes == null)
				{
					continue;
				}
				int unlockCount = lockData.ElementToUnlockIndexes.Length;
				for (int j = 0; j < unlockCount; j++)
				{
					int unlockedElementIndex = lockData.ElementToUnlockIndexes[j];
					ref TutorialElement unlockedElement = ref AllTutorialElements[unlockedElementIndex];
					if (unlockedElement.State == TutorialState.Complete || unlockedElement.State == TutorialState.Dismissed)
					{
						continue;
					}
					// When unlockReminder is false (dismissal), reminder dependents are dismissed
					// instead of unlocked, without touching their slaves.
					if (unlockedElement.Definition.IsReminder && !unlockReminder)
					{
						DismissTutorialElement(unlockedElementIndex, dismissSlaves: false);
						continue;
					}
					ref TutorialLockData unlockedLockData = ref unlockedElement.LockDataPerLevel[i];
					// The state is set directly rather than through SetTutorialElementState, and
					// only for the current level. At other levels the element only loses the lock
					// and gets its unlock turn recorded.
					if (unlockedElement.State == TutorialState.Locked || unlockedLockData.Locks > 0)
					{
						unlockedLockData.Locks--;
						if (i == currentLevelIndex && unlockedLockData.Locks == 0)
						{
							unlockedElement.State = TutorialState.Asleep;
						}
						unlockedLockData.UnlockTurn = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
					}
				}
			}
		}

		/// <summary>
		/// Restarts a reminder's timer at every level by setting its unlock turn to the current
		/// turn. Callers use this instead of completing a reminder when its target is interacted
		/// with.
		/// </summary>
		private void ResetReminderUnlockTurn(ref TutorialElement element)
		{
			int levelCount = element.LockDataPerLevel.Length;
			for (int i = 0; i < levelCount; i++)
			{
				element.LockDataPerLevel[i].UnlockTurn = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
			}
		}

		/// <summary>
		/// Turns one level's prerequisite list into lock counts. Each named prerequisite is
		/// resolved to its element through the chapter of its domain. A completed prerequisite adds
		/// no lock; for a reminder it only records the current turn as the unlock turn. A pending
		/// prerequisite marks this element Locked, adds a lock, and appends this element's index to
		/// the prerequisite's unlock list for the same level, which UseUnlocksOfElement later
		/// walks. This must run after the sort and chapter build, because the stored indexes are
		/// positions in the sorted array.
		/// </summary>
		private void InitializeLocks(ref TutorialElement element, int elementIndex, ref LevelDependentPrerequisites prerequisites, TutorialLevel level)
		{
			if (prerequisites.ElementPrerequisites == null)
			{
				return;
			}
			int levelIndex = TutorialHelper.TutorialLevelToIndex[level];
			int prerequisiteCount = prerequisites.ElementPrerequisites.Length;
			for (int i = 0; i < prerequisiteCount; i++)
			{
				ref DatatableElementReference prerequisite = ref prerequisites.ElementPrerequisites[i];
				if (StaticString.IsNullOrEmpty(prerequisite.ElementName))
				{
					continue;
				}
				TutorialElementDefinition datatableElement = prerequisite.GetDatatableElement<TutorialElementDefinition>();
				int domainIndex = TryGetDomainSummaryIndex(datatableElement.Domain);
				if (domainIndex < 0)
				{
					continue;
				}
				ref DomainChapter chapter = ref domainsSummary[domainIndex];
				int chapterEnd = chapter.StartIndex + chapter.Length;
				for (int j = chapter.StartIndex; j < chapterEnd; j++)
				{
					ref TutorialElement candidate = ref AllTutorialElements[j];
					if (!(candidate.Definition != datatableElement))
					{
						if (candidate.State == TutorialState.Complete)
						{
							if (!element.Definition.IsReminder)
							{
								break;
							}
							element.LockDataPerLevel[levelIndex].UnlockTurn = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
						}
						else
						{
							// Locked is set even when the lock is for a level that is not current.
							// UpdateAllTutorialLocks, called right afterwards in
							// PrepareTutorialElements, returns the element to Asleep when the
							// current level has no locks.
							element.State = TutorialState.Locked;
							if (prerequisites.ConditionalOperator == LevelDependentPrerequisites.Operator.Or)
							{
								element.LockDataPerLevel[levelIndex].Locks = 1;
							}
							else if (prerequisites.ConditionalOperator == LevelDependentPrerequisites.Operator.And)
							{
								element.LockDataPerLevel[levelIndex].Locks++;
							}
							ref TutorialLockData prerequisiteLockData = ref candidate.LockDataPerLevel[levelIndex];
							if (prerequisiteLockData.ElementToUnlockIndexes == null)
							{
								prerequisiteLockData.ElementToUnlockIndexes = new int[1];
							}
							else
							{
								Array.Resize(ref prerequisiteLockData.ElementToUnlockIndexes, prerequisiteLockData.ElementToUnlockIndexes.Length + 1);
							}
							prerequisiteLockData.ElementToUnlockIndexes[prerequisiteLockData.ElementToUnlockIndexes.Length - 1] = elementIndex;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Resolves each named slave reference to its element index and appends it to
		/// SlaveTutorialIndexes. References with no name, no domain or no matching element in their
		/// chapter are skipped.
		/// </summary>
		private void InitializeSlaveReferences(ref TutorialElement element)
		{
			int slaveCount = element.Definition.SlaveTutorials.Length;
			if (slaveCount <= 0)
			{
				return;
			}
			for (int i = 0; i < slaveCount; i++)
			{
				ref DatatableElementReference slaveReference = ref element.Definition.SlaveTutorials[i];
				if (StaticString.IsNullOrEmpty(slaveReference.ElementName))
				{
					continue;
				}
				TutorialElementDefinition datatableElement = slaveReference.GetDatatableElement<TutorialElementDefinition>();
				int domainIndex = TryGetDomainSummaryIndex(datatableElement.Domain);
				if (domainIndex < 0)
				{
					continue;
				}
				ref DomainChapter chapter = ref domainsSummary[domainIndex];
				int chapterEnd = chapter.StartIndex + chapter.Length;
				for (int j = chapter.StartIndex; j < chapterEnd; j++)
				{
					if (!(AllTutorialElements[j].Definition != datatableElement))
					{
						if (element.SlaveTutorialIndexes == null)
						{
							element.SlaveTutorialIndexes = new int[1];
						}
						else
						{
							Array.Resize(ref element.SlaveTutorialIndexes, element.SlaveTutorialIndexes.Length + 1);
						}
						element.SlaveTutorialIndexes[element.SlaveTutorialIndexes.Length - 1] = j;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Dismisses every slave that is not already Complete or Dismissed. It passes dismissSlaves
		/// as false, so the cascade stops at one level and does not follow the slaves' own slaves.
		/// </summary>
		private void DismissSlaveTutorials(ref TutorialElement element)
		{
			if (element.SlaveTutorialIndexes == null)
			{
				return;
			}
			int slaveCount = element.SlaveTutorialIndexes.Length;
			for (int i = 0; i < slaveCount; i++)
			{
				int slaveIndex = element.SlaveTutorialIndexes[i];
				ref TutorialElement slave = ref AllTutorialElements[slaveIndex];
				if (slave.State != TutorialState.Dismissed && slave.State != TutorialState.Complete)
				{
					DismissTutorialElement(slaveIndex, dismissSlaves: false);
				}
			}
		}

		/// <summary>
		/// Resets Priority to zero and stores the index of the chain's next element. The index is
		/// -1 when the definition names no next element or that element has no domain.
		/// </summary>
		private void InitializeTutorialChainReferences(ref TutorialElement element)
		{
			element.Priority = 0;
			ref DatatableElementReference tutorialChainNextElement = ref element.Definition.TutorialChainNextElement;
			if (StaticString.IsNullOrEmpty(tutorialChainNextElement.ElementName))
			{
				element.TutorialChainNextElementIndex = -1;
				return;
			}
			TutorialElementDefinition datatableElement = tutorialChainNextElement.GetDatatableElement<TutorialElementDefinition>();
			int domainIndex = TryGetDomainSummaryIndex(datatableElement.Domain);
			if (domainIndex < 0)
			{
				element.TutorialChainNextElementIndex = -1;
				return;
			}
			ref DomainChapter chapter = ref domainsSummary[domainIndex];
			int chapterEnd = chapter.StartIndex + chapter.Length;
			for (int i = chapter.StartIndex; i < chapterEnd; i++)
			{
				if (!(AllTutorialElements[i].Definition != datatableElement))
				{
					element.TutorialChainNextElementIndex = i;
					break;
				}
			}
		}

		/// <summary>
		/// Builds one entry per UI target. An entry is null unless the target completes on
		/// interaction and has a skip list; otherwise it holds the indexes of the listed tutorials,
		/// with -1 for any reference GetTutorialElementIndex cannot resolve.
		/// </summary>
		private void InitializeTutorialSkipReferences(ref TutorialElement tutorialElement)
		{
			int uiTargetCount = tutorialElement.Definition.UITargets.Length;
			tutorialElement.SkippedTutorialIndexPerUITargets = new int[uiTargetCount][];
			for (int i = 0; i < uiTargetCount; i++)
			{
				ref UITarget uiTarget = ref tutorialElement.Definition.UITargets[i];
				if (!uiTarget.CompleteOnInteraction || uiTarget.SkipOnCompletion == null)
				{
					tutorialElement.SkippedTutorialIndexPerUITargets[i] = null;
					continue;
				}
				tutorialElement.SkippedTutorialIndexPerUITargets[i] = new int[uiTarget.SkipOnCompletion.Length];
				for (int j = 0; j < uiTarget.SkipOnCompletion.Length; j++)
				{
					int tutorialElementIndex = GetTutorialElementIndex(uiTarget.SkipOnCompletion[j]);
					tutorialElement.SkippedTutorialIndexPerUITargets[i][j] = tutorialElementIndex;
				}
			}
		}

		/// <summary>
		/// Linear search of the referenced definition's domain chapter. Returns -1 when the domain
		/// is None or no element in that chapter carries the definition.
		/// </summary>
		private int GetTutorialElementIndex(DatatableElementReference elementReference)
		{
			TutorialElementDefinition datatableElement = elementReference.GetDatatableElement<TutorialElementDefinition>();
			int domainIndex = TryGetDomainSummaryIndex(datatableElement.Domain);
			if (domainIndex < 0)
			{
				return -1;
			}
			ref DomainChapter chapter = ref domainsSummary[domainIndex];
			int chapterEnd = chapter.StartIndex + chapter.Length;
			for (int i = chapter.StartIndex; i < chapterEnd; i++)
			{
				if (!(AllTutorialElements[i].Definition != datatableElement))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Raises the chain successor's Priority by one each time this element is completed or
		/// dismissed. The successor then beats active elements still at the priority 0 set during
		/// initialization when UpdateTopTutorialElementIfNeeded picks a top.
		/// </summary>
		private void UpdateTutorialChainPriority(ref TutorialElement element, int elementIndex)
		{
			int tutorialChainNextElementIndex = element.TutorialChainNextElementIndex;
			if (tutorialChainNextElementIndex >= 0)
			{
				ref TutorialElement nextElement = ref AllTutorialElements[tutorialChainNextElementIndex];
				nextElement.Priority++;
			}
		}

		/// <summary>
		/// Nothing happens when the new tab's flag is already set. Example: going from the army
		/// view to the 1v1 view clears the army-view bit, sets the 1v1 bit, and forces an update.
		/// </summary>
		internal void NotifyBattleArmyScreenTabOpened(BattleArmyScreenMode mode)
		{
			TutorialSubDomain battleArmyScreenSubDomain = TutorialHelper.GetBattleArmyScreenSubDomain(mode);
			if ((currentSubDomain & battleArmyScreenSubDomain) == 0)
			{
				currentSubDomain &= ~battleArmyScreenSubdomains;
				currentSubDomain |= battleArmyScreenSubDomain;
				ForceUpdate();
			}
		}

		internal void NotifyBattleArmyScreenTabClosed()
		{
			currentSubDomain &= ~battleArmyScreenSubdomains;
			ForceUpdate();
		}

		/// <summary>
		/// Diplomacy tab sub-domains are added and removed one at a time, so several can be set
		/// together. Modes with no mapped sub-domain are ignored.
		/// </summary>
		internal void NotifyDiplomacyTabOpened(DiplomaticScreenMode mode)
		{
			if (TutorialHelper.TryGetDiplomacySubDomain(mode, out var subDomain))
			{
				currentSubDomain |= subDomain;
				ForceUpdate();
			}
		}

		internal void NotifyDiplomacyTabClosed(DiplomaticScreenMode mode)
		{
			if (TutorialHelper.TryGetDiplomacySubDomain(mode, out var subDomain))
			{
				currentSubDomain &= ~subDomain;
				ForceUpdate();
			}
		}

		internal void NotifyDiplomacyCrisisSelectionWindowOpened()
		{
			currentSubDomain |= TutorialSubDomain.DiplomacyScreenSelectCrisisPanel;
			ForceUpdate();
		}

		internal void NotifyDiplomacyCrisisSelectionWindowClosed()
		{
			currentSubDomain &= ~TutorialSubDomain.DiplomacyScreenSelectCrisisPanel;
			ForceUpdate();
		}

		internal void NotifyDiplomacyTradeSelectionWindowOpened()
		{
			currentSubDomain |= TutorialSubDomain.DiplomacyScreenSelectTradePanel;
			ForceUpdate();
		}

		internal void NotifyDiplomacyTradeSelectionWindowClosed()
		{
			currentSubDomain &= ~TutorialSubDomain.DiplomacyScreenSelectTradePanel;
			ForceUpdate();
		}

		internal void NotifyNextFactionChoicePanelOpened()
		{
			currentSubDomain |= TutorialSubDomain.StartOfGameBrowseFactions;
			ForceUpdate();
		}

		internal void NotifyNextFactionChoicePanelClosed()
		{
			currentSubDomain &= ~TutorialSubDomain.StartOfGameBrowseFactions;
			ForceUpdate();
		}

		/// <summary>
		/// Stores the event name alongside the popup flag for code that reads
		/// LastOpenedNarrativeeEventName; closing the window clears both.
		/// </summary>
		internal void NotifyNarrativeWindowOpened(StaticString narrativeEventName)
		{
			currentSubDomain |= TutorialSubDomain.ImperialScreenNarrativeEventPopup;
			LastOpenedNarrativeeEventName = narrativeEventName;
			ForceUpdate();
		}

		internal void NotifyNarrativeWindowClosed()
		{
			currentSubDomain &= ~TutorialSubDomain.ImperialScreenNarrativeEventPopup;
			LastOpenedNarrativeeEventName = StaticString.Empty;
			ForceUpdate();
		}

		/// <summary>
		/// Unlike the other notifiers, this only changes the flag and forces no update, so the
		/// change is seen on the next update pass.
		/// </summary>
		internal void NotifyRevolutionStartedPopupVisibilityChanged(bool isVisible)
		{
			if (isVisible)
			{
				currentSubDomain |= TutorialSubDomain.ImperialScreenRevolutionEventPopup;
			}
			else
			{
				currentSubDomain &= ~TutorialSubDomain.ImperialScreenRevolutionEventPopup;
			}
		}

		/// <summary>
		/// Resets the trackers so the next presentation snapshot is compared against zero and
		/// false.
		/// </summary>
		private void PresentationDataChangedInitialize()
		{
			lastAcknowledgedTurn = 0;
			lastCollectibleFrame = 0;
			lastVisibilityFrame = 0;
			lastAffordabilityOfCivics = false;
		}

		/// <summary>
		/// Collects every reason for a refresh and runs at most one update pass. A turn difference
		/// in either direction counts, but the visibility and collectible frames count only when
		/// they increase, so an older frame is ignored. A new collectible frame also runs
		/// TutorialHelper.CheckNomadicCollectibleFound before the update.
		/// </summary>
		private void OnGameSnapshotPresentationDataChanged()
		{
			GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			int currentTurn = presentationData.CurrentTurn;
			bool needsUpdate = false;
			if (lastAcknowledgedTurn != currentTurn)
			{
				lastAcknowledgedTurn = currentTurn;
				needsUpdate = true;
			}
			int visibilityFrame = presentationData.VisibilityInfo.Frame;
			if (lastVisibilityFrame < visibilityFrame)
			{
				lastVisibilityFrame = visibilityFrame;
				needsUpdate = true;
			}
			int collectibleFrame = presentationData.CollectibleInfo.Frame;
			if (lastCollectibleFrame < collectibleFrame)
			{
				lastCollectibleFrame = collectibleFrame;
				TutorialHelper.CheckNomadicCollectibleFound();
				needsUpdate = true;
			}
			// Civic affordability is read for the local empire only; a flip in either direction
			// triggers the update.
			int index = presentationData.LocalEmpireInfo.EmpireIndex;
			if (lastAffordabilityOfCivics != presentationData.EmpireInfo[index].CanAffordEnactCivic)
			{
				lastAffordabilityOfCivics = presentationData.EmpireInfo[index].CanAffordEnactCivic;
				needsUpdate = true;
			}
			if (needsUpdate)
			{
				UpdateCurrentDomainTutorialElements();
			}
		}

		/// <summary>
		/// This and each snapshot handler below refresh only when the current domain is one that
		/// snapshot feeds, so data changes for other screens cause no pass.
		/// </summary>
		private void OnReligionSnapshotDataChanged()
		{
			if (currentDomain != TutorialDomain.ReligionScreen && currentDomain != TutorialDomain.ReligionScreenPantheon && currentDomain != TutorialDomain.ReligionScreenShrine)
			{
				return;
			}
			UpdateCurrentDomainTutorialElements();
		}

		private void OnDiplomaticCursorSnapshotDataChanged()
		{
			if (currentDomain != TutorialDomain.DiplomaticCursor)
			{
				return;
			}
			UpdateCurrentDomainTutorialElements();
		}

		private void OnSettlementCursorSnapshotDataChanged()
		{
			if (currentDomain != TutorialDomain.SettlementCursor && currentDomain != TutorialDomain.SettlementCursorSmall)
			{
				return;
			}
			UpdateCurrentDomainTutorialElements();
		}

		private void OnArmyCursorSnapshotDataChanged()
		{
			if (currentDomain != TutorialDomain.ArmyCursor && currentDomain != TutorialDomain.ArmyCursorGarrison)
			{
				return;
			}
			UpdateCurrentDomainTutorialElements();
		}

		private void OnDistrictPlacementCursorSnapshotDataChanged()
		{
			if (currentDomain != TutorialDomain.DistrictPlacementCursor)
			{
				return;
			}
			UpdateCurrentDomainTutorialElements();
		}

		private void OnSettlementPlacementCursorSnapshotDataChanged()
		{
			if (currentDomain != TutorialDomain.SettlementPlacementCursor)
			{
				return;
			}
			UpdateCurrentDomainTutorialElements();
		}

		/// <summary>
		/// Moves the selection handler from the old battle unit cursor to the new one, then reports
		/// the new cursor's current selection at once, so a unit already selected when the cursor
		/// appears still counts.
		/// </summary>
		private void OnPresentationCursorChanged(Cursor cursor)
		{
			if (currentCursor is BattleUnitCursor battleUnitCursor)
			{
				battleUnitCursor.SelectedBattleUnitChanged -= OnBattleUnitSelectionChanged;
			}
			currentCursor = cursor;
			if (cursor is BattleUnitCursor battleUnitCursor2)
			{
				battleUnitCursor2.SelectedBattleUnitChanged += OnBattleUnitSelectionChanged;
				OnBattleUnitSelectionChanged(battleUnitCursor2.BattleGuid, battleUnitCursor2.BattleUnitGuid);
			}
		}

		/// <summary>
		/// Only units of the local empire count. The battle GUID, not the unit GUID, is passed as
		/// the entity, so it must be zero or equal currentSelectedEntityGuid to pass the filter in
		/// OnCompletionActionCallback.
		/// </summary>
		private void OnBattleUnitSelectionChanged(SimulationEntityGUID battleGUID, SimulationEntityGUID battleUnitGUID)
		{
			if ((currentCursor as BattleUnitCursor).BattleUnit.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
			{
				OnCompletionActionCallback(TutorialCompletionActionType.BattleUnitSelected, battleGUID);
			}
		}

		/// <summary>
		/// Maps the domain to its summary index and reads the turn that UpdateTurnPerDomain
		/// recorded or InitializeTutorials seeded.
		/// </summary>
		public int GetLastUpdatedTurnForDomain(TutorialDomain domain)
		{
			int domainIndex = TryGetDomainSummaryIndex(domain);
			return lastUpdatedTurnPerDomain[domainIndex];
		}

		/// <summary>
		/// Searches only the chapter of the definition's domain; returns false with a default
		/// element when nothing matches.
		/// </summary>
		public bool TryGetTutorialElement(TutorialElementDefinition definition, out TutorialElement element)
		{
			int domainIndex = TryGetDomainSummaryIndex(definition.Domain);
			ref DomainChapter chapter = ref domainsSummary[domainIndex];
			int chapterEnd = chapter.StartIndex + chapter.Length;
			for (int i = chapter.StartIndex; i < chapterEnd; i++)
			{
				ref TutorialElement candidate = ref AllTutorialElements[i];
				if (candidate.Definition == definition)
				{
					element = candidate;
					return true;
				}
			}
			element = default(TutorialElement);
			return false;
		}

		/// <summary>
		/// Start-up order matters. Helper tables are built first. The coroutine then waits for
		/// ITutorialService to be bound and for the cursor controller to exist. Only after both are
		/// available and all events are subscribed are the tutorials loaded and prepared.
		/// </summary>
		public override IEnumerator DoStart()
		{
			OnPresentationControllerStarting();
			Presentation.PresentationTutorialController = this;
			tutorialWindow = WindowsUtils.GetWindow<TutorialWindow>();
			TutorialHelper.InitializeConstructibleSlotItemTags();
			TutorialHelper.InitializeCivicsDefinitions();
			TutorialHelper.InitializeSiegeUnitDefinitions();
			yield return Services.DoWaitForBindService<ITutorialService>(delegate(ITutorialService x)
			{
				tutorialService = x;
			});
			tutorialService.TutorialLevelChanged += ChangeTutorialLevel;
			tutorialService.TutorialCategoryChanged += ChangeTutorialCategory;
			Snapshots.GameSnapshot.PresentationDataChanged += OnGameSnapshotPresentationDataChanged;
			Snapshots.SettlementCursorSnapshot.PresentationDataChanged += OnSettlementCursorSnapshotDataChanged;
			Snapshots.DistrictPlacementCursorSnapshot.PresentationDataChanged += OnDistrictPlacementCursorSnapshotDataChanged;
			Snapshots.SettlementPlacementCursorSnapshot.PresentationDataChanged += OnSettlementPlacementCursorSnapshotDataChanged;
			Snapshots.ArmyCursorSnapshot.PresentationDataChanged += OnArmyCursorSnapshotDataChanged;
			Snapshots.ReligionSnapshot.PresentationDataChanged += OnReligionSnapshotDataChanged;
			Snapshots.ReligionUISnapshot.PresentationDataChanged += OnReligionSnapshotDataChanged;
			Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged += OnDiplomaticCursorSnapshotDataChanged;
			// Yields one frame at a time until the cursor controller is registered.
			while (Presentation.PresentationCursorController == null)
			{
				yield return null;
			}
			Presentation.PresentationCursorController.CursorChange += OnPresentationCursorChanged;
			InitializeTutorials();
			OnPresentationControllerStarted();
		}

		/// <summary>
		/// Unsubscribes everything DoStart subscribed. The cursor controller may already be gone,
		/// hence the null check before detaching from it.
		/// </summary>
		public override IEnumerator DoShutdown()
		{
			Snapshots.GameSnapshot.PresentationDataChanged -= OnGameSnapshotPresentationDataChanged;
			Snapshots.SettlementCursorSnapshot.PresentationDataChanged -= OnSettlementCursorSnapshotDataChanged;
			Snapshots.DistrictPlacementCursorSnapshot.PresentationDataChanged -= OnDistrictPlacementCursorSnapshotDataChanged;
			Snapshots.SettlementPlacementCursorSnapshot.PresentationDataChanged -= OnSettlementPlacementCursorSnapshotDataChanged;
			Snapshots.ArmyCursorSnapshot.PresentationDataChanged -= OnArmyCursorSnapshotDataChanged;
			Snapshots.ReligionSnapshot.PresentationDataChanged -= OnReligionSnapshotDataChanged;
			Snapshots.ReligionUISnapshot.PresentationDataChanged -= OnReligionSnapshotDataChanged;
			Snapshots.DiplomaticCursorSnapshot.PresentationDataChanged -= OnDiplomaticCursorSnapshotDataChanged;
			tutorialService.TutorialLevelChanged -= ChangeTutorialLevel;
			tutorialService.TutorialCategoryChanged -= ChangeTutorialCategory;
			tutorialService = null;
			if (Presentation.PresentationCursorController != null)
			{
				Presentation.PresentationCursorController.CursorChange -= OnPresentationCursorChanged;
			}
			Presentation.PresentationTutorialController = null;
			OnPresentationControllerShutdown();
			yield break;
		}

		/// <summary>
		/// Clears saved progress in the service and reloads the elements, keeping the current
		/// screen and cursor domains.
		/// </summary>
		public void ResetTutorials()
		{
			tutorialService.ResetAllTutorial();
			InitializeTutorials(resetDomain: false);
		}

		/// <summary>
		/// Returns to the default cursor with no screen override and no sub-domain flags.
		/// </summary>
		public void ResetDomain()
		{
			currentDomain = TutorialDomain.DefaultCursor;
			currentSubDomain = TutorialSubDomain.None;
			currentCursorDomain = TutorialDomain.DefaultCursor;
			currentScreenDomain = TutorialDomain.None;
		}

		/// <summary>
		/// Acts only when the effective domain or the selected entity changes. For a selection the
		/// local empire does not own, the domain is swapped for the alternative TryGetOtherDomain
		/// gives. When there is none, the old domain's waiting elements are put to sleep and the
		/// cursor domain becomes None. For owned selections, a domain-change completion action is
		/// fired without its own update, because UpdateCurrentDomain below runs the pass anyway.
		/// </summary>
		public void SetCursorDomain(TutorialDomain domain, SimulationEntityGUID selectedEntityGUID)
		{
			if (currentDomain != domain || !(currentSelectedEntityGuid == selectedEntityGUID))
			{
				// Stored before the completion callback below, whose filter requires the GUID to
				// match currentSelectedEntityGuid.
				currentSelectedEntityGuid = selectedEntityGUID;
				if (selectedEntityGUID != SimulationEntityGUID.Zero)
				{
					if (!TutorialHelper.IsSelectedEntityOwnedByLocalEmpire(domain, selectedEntityGUID))
					{
						if (!TutorialHelper.TryGetOtherDomain(domain, out var otherDomain))
						{
							// With nextDomain set to None, no element keeps a shared flag, so all
							// waiting elements of the old domain go to sleep.
							PutToSleepElementFromDomain(currentDomain, TutorialDomain.None);
							currentCursorDomain = TutorialDomain.None;
							currentSubDomain = TutorialSubDomain.None;
							UpdateCurrentDomain();
							return;
						}
						domain = otherDomain;
					}
					if (TutorialHelper.TryGetCompletionActionOnDomainChange(domain, selectedEntityGUID, out var action))
					{
						OnCompletionActionCallback(action, selectedEntityGUID, update: false);
					}
				}
				// Sub-domain flags are cleared on every cursor change that gets this far.
				PutToSleepElementFromDomain(currentDomain, domain);
				currentCursorDomain = domain;
				currentSubDomain = TutorialSubDomain.None;
				UpdateCurrentDomain();
			}
		}

		/// <summary>
		/// A screen domain overrides the cursor domain until UnsetScreenDomain is called with the
		/// same domain.
		/// </summary>
		public void SetScreenDomain(TutorialDomain domain)
		{
			if (currentDomain != domain)
			{
				PutToSleepElementFromDomain(currentDomain, domain);
				currentScreenDomain = domain;
				UpdateCurrentDomain();
			}
		}

		/// <summary>
		/// Ignored unless the given domain is the screen domain in force. In that case, elements
		/// not shared with the cursor domain go to sleep and the cursor domain becomes current
		/// again.
		/// </summary>
		public void UnsetScreenDomain(TutorialDomain domain)
		{
			if (currentScreenDomain != 0 && currentScreenDomain == domain)
			{
				PutToSleepElementFromDomain(currentDomain, currentCursorDomain);
				currentScreenDomain = TutorialDomain.None;
				UpdateCurrentDomain();
			}
		}

		/// <summary>
		/// Only Beginner and Advanced are accepted; any other value leaves the level unchanged. The
		/// new level index selects which LockDataPerLevel entry counts, so locks are re-evaluated
		/// before the update pass.
		/// </summary>
		public void ChangeTutorialLevel(TutorialLevel level)
		{
			switch (level)
			{
			case TutorialLevel.Advanced:
			case TutorialLevel.Beginner:
				currentLevel = level;
				currentLevelIndex = TutorialHelper.TutorialLevelToIndex[currentLevel];
				UpdateAllTutorialLocks();
				UpdateCurrentDomainTutorialElements();
				break;
			}
		}

		public void ChangeTutorialCategory(TutorialCategory category)
		{
			currentCategory = category;
			UpdateCurrentDomainTutorialElements();
		}

		/// <summary>
		/// Clears NotVisible on every active element so all become candidates again. With
		/// resetTopElement, the current top is dropped and a new one is chosen.
		/// </summary>
		public void ForceRefreshTutorialWindow(bool resetTopElement = false)
		{
			if (resetTopElement)
			{
				topTutorialElementIndex = -1;
			}
			ResetActiveElementsVisibility();
			UpdateTopTutorialElementIfNeeded();
		}

		public void ForceUpdate()
		{
			UpdateCurrentDomainTutorialElements();
		}

		/// <summary>
		/// Completes the active elements whose UI target matches the stamp. Listening matches are
		/// not completed: reminders have their unlock turn restarted, and other listening elements
		/// are left as they are. After the first completion, the skip list gathered for all matches
		/// is completed too, except entries already Complete. The list is then cleared, so later
		/// iterations find it empty. One update pass follows.
		/// </summary>
		public void OnUIComponentInteraction(ref UIStamp stamp)
		{
			if (!stamp.IsLoaded || (currentDomain == TutorialDomain.None && currentSubDomain == TutorialSubDomain.None))
			{
				return;
			}
			// The found flag is discarded; the tags go on to be matched against each target's
			// GUITags.
			UIStampsManager.Instance.TryFindStampData(stamp.RegistrationId, out var _, out var tags);
			FillWorkingListWithMatchingTutorialElementsIndex(currentDomain, ref stamp, tags);
			int count = workingTutorialIndexList.Count;
			if (count <= 0)
			{
				return;
			}
			for (int i = 0; i < count; i++)
			{
				int index = workingTutorialIndexList[i];
				ref TutorialElement element = ref AllTutorialElements[index];
				if (element.State == TutorialState.Listening)
				{
					if (element.Definition.IsReminder)
					{
						ResetReminderUnlockTurn(ref element);
					}
					continue;
				}
				CompleteTutorialElement(index);
				if (workingTutorialElementToSkip.Count != 0)
				{
					int skipCount = workingTutorialElementToSkip.Count;
					for (int j = 0; j < skipCount; j++)
					{
						if (AllTutorialElements[workingTutorialElementToSkip[j]].State != TutorialState.Complete)
						{
							CompleteTutorialElement(workingTutorialElementToSkip[j]);
						}
					}
					workingTutorialElementToSkip.Clear();
				}
			}
			UpdateCurrentDomainTutorialElements();
		}

		/// <summary>
		/// Runs only when the GUID is zero or is the currently selected entity. The bound list is
		/// walked from the end because completing an element unregisters it from this same list,
		/// which would shift entries still to visit in a forward walk. Reminders are not completed
		/// but get their unlock turn restarted. The update pass runs only if update is true and at
		/// least one non-reminder was completed.
		/// </summary>
		public void OnCompletionActionCallback(TutorialCompletionActionType action, SimulationEntityGUID selectedEntityGuid, bool update = true)
		{
			if (!(selectedEntityGuid != SimulationEntityGUID.Zero) || !(selectedEntityGuid != currentSelectedEntityGuid))
			{
				ref List<int> boundElementIndexes = ref activeElementsBoundPerAction[(int)action];
				int count = boundElementIndexes.Count;
				bool anyCompleted = false;
				for (int listIndex = count - 1; listIndex >= 0; listIndex--)
				{
					int boundElementIndex = boundElementIndexes[listIndex];
					ref TutorialElement boundElement = ref AllTutorialElements[boundElementIndex];
					if (boundElement.Definition.IsReminder)
					{
						ResetReminderUnlockTurn(ref boundElement);
						continue;
					}
					anyCompleted = true;
					CompleteTutorialElement(boundElementIndex);
				}
				if (update && anyCompleted)
				{
					UpdateCurrentDomainTutorialElements();
				}
			}
		}

		/// <summary>
		/// Acknowledging is valid only for elements that complete on close or are reminders; any
		/// other element is logged and left unchanged.
		/// </summary>
		public void OnTopTutorialAcknowledged()
		{
			if (!TopTutorialDefinition.CompleteOnTutorialClosed && !TopTutorialDefinition.IsReminder)
			{
				Diagnostics.LogError($"TutorialDefinition '{TopTutorialDefinition.Name}' shouldn't be acknowledge.");
				return;
			}
			CompleteTutorialElement(topTutorialElementIndex);
			UpdateCurrentDomainTutorialElements();
		}

		public void OnTopTutorialDismissed()
		{
			DismissTutorialElement(topTutorialElementIndex);
			UpdateCurrentDomainTutorialElements();
		}

		/// <summary>
		/// Completes the element when its definition completes on close or it is a reminder, and
		/// dismisses it otherwise; dismissal also dismisses its slaves.
		/// </summary>
		public void OnTopTutorialClosed(TutorialElementDefinition definition)
		{
			if (definition.CompleteOnTutorialClosed || definition.IsReminder)
			{
				CompleteTutorialElement(topTutorialElementIndex);
			}
			else
			{
				DismissTutorialElement(topTutorialElementIndex);
			}
			UpdateCurrentDomainTutorialElements();
		}

		/// <summary>
		/// Marks the top element not visible and re-runs top selection so another element can take
		/// its place.
		/// </summary>
		public void OnTopTutorialTargetNotVisible()
		{
			AllTutorialElements[topTutorialElementIndex].NotVisible = true;
			UpdateTopTutorialElementIfNeeded();
		}

		/// <summary>
		/// Handled as an interaction on the stamp; the effective domain is then recomputed, which
		/// runs a second update pass.
		/// </summary>
		public void NotifyCulturalOsmosisAppendixToggle(ref UIStamp stamp)
		{
			OnUIComponentInteraction(ref stamp);
			UpdateCurrentDomain();
		}

		/// <summary>
		/// Single-flag domains map to their own summary index, and any combination of flags maps to
		/// DomainCapacity, the shared chapter. None gives -1, which callers must check before
		/// indexing.
		/// </summary>
		private int TryGetDomainSummaryIndex(TutorialDomain domain)
		{
			if (domain == TutorialDomain.None)
			{
				return -1;
			}
			if (TutorialHelper.HasMoreThanOneFlag((uint)domain))
			{
				return TutorialHelper.DomainCapacity;
			}
			return TutorialHelper.TutorialDomainToIndex[domain];
		}

		/// <summary>
		/// Overload for domain values held as ints, as used while building chapters.
		/// </summary>
		private int TryGetDomainSummaryIndex(int domain)
		{
			return TryGetDomainSummaryIndex((TutorialDomain)domain);
		}

		/// <summary>
		/// This method keeps activeElements and activeElementsBoundPerAction in step with the
		/// state. Entering Active adds the element to activeElements and registers its completion
		/// actions, unless it comes from Listening, which already holds them. Entering Listening
		/// registers the actions unless the element comes from Active, in which case only the
		/// active entry is dropped. Entering Locked, Asleep, Complete or Dismissed removes whatever
		/// the previous state held.
		/// </summary>
		private void SetTutorialElementState(int index, ref TutorialElement element, TutorialState state)
		{
			if (element.State == state)
			{
				return;
			}
			TutorialState previousState = element.State;
			element.State = state;
			switch (state)
			{
			case TutorialState.Active:
				activeElements.Add(index);
				if (previousState != TutorialState.Listening)
				{
					RegisterElementToAction(ref element, index);
				}
				break;
			case TutorialState.Listening:
				if (previousState != TutorialState.Active)
				{
					RegisterElementToAction(ref element, index);
				}
				else
				{
					activeElements.Remove(index);
				}
				break;
			case TutorialState.Locked:
			case TutorialState.Asleep:
			case TutorialState.Complete:
			case TutorialState.Dismissed:
				if (previousState == TutorialState.Active)
				{
					activeElements.Remove(index);
					UnregisterElementToAction(ref element, index);
				}
				else if (previousState == TutorialState.Listening)
				{
					UnregisterElementToAction(ref element, index);
				}
				break;
			case TutorialState.Invalid:
				Diagnostics.LogError("Invalid Tutorial State");
				break;
			}
		}

		/// <summary>
		/// Order of steps: dependents are unlocked first, then the state change removes the element
		/// from the active and action lists. The result is saved, the current domain's turn is
		/// recorded for non-reminders, slaves are dismissed, and the chain successor's priority is
		/// raised.
		/// </summary>
		private void CompleteTutorialElement(int elementIndex)
		{
			ref TutorialElement element = ref AllTutorialElements[elementIndex];
			UseUnlocksOfElement(ref element);
			SetTutorialElementState(elementIndex, ref element, TutorialState.Complete);
			tutorialService.SaveTutorialElement(ref element);
			if (!element.Definition.IsReminder)
			{
				UpdateTurnPerDomain(currentDomain);
			}
			DismissSlaveTutorials(ref element);
			UpdateTutorialChainPriority(ref element, elementIndex);
		}

		/// <summary>
		/// Same sequence as CompleteTutorialElement, except that reminder dependents are dismissed
		/// instead of unlocked, and slaves are dismissed only when dismissSlaves is true.
		/// </summary>
		private void DismissTutorialElement(int elementIndex, bool dismissSlaves = true)
		{
			ref TutorialElement element = ref AllTutorialElements[elementIndex];
			UseUnlocksOfElement(ref element, unlockReminder: false);
			SetTutorialElementState(elementIndex, ref element, TutorialState.Dismissed);
			tutorialService.SaveTutorialElement(ref element);
			if (!element.Definition.IsReminder)
			{
				UpdateTurnPerDomain(currentDomain);
			}
			if (dismissSlaves)
			{
				DismissSlaveTutorials(ref element);
			}
			UpdateTutorialChainPriority(ref element, elementIndex);
		}

		/// <summary>
		/// Example: with the screen domain set to ReligionScreen and the cursor domain ArmyCursor,
		/// currentDomain is ReligionScreen; after UnsetScreenDomain it falls back to ArmyCursor.
		/// </summary>
		private void UpdateCurrentDomain()
		{
			currentDomain = ((currentScreenDomain != 0) ? currentScreenDomain : currentCursorDomain);
			UpdateCurrentDomainTutorialElements();
		}

		/// <summary>
		/// Re-evaluates the current domain's chapter and the shared chapter, whose elements
		/// UpdateElement filters by domain overlap, then refreshes the top element. With no domain
		/// or no category, element states are left alone and only the top is cleared.
		/// </summary>
		private void UpdateCurrentDomainTutorialElements()
		{
			if (currentDomain == TutorialDomain.None || currentCategory == TutorialCategory.None)
			{
				UpdateTopTutorialElementIfNeeded();
				return;
			}
			int domainIndex = TryGetDomainSummaryIndex(currentDomain);
			ref DomainChapter chapter = ref domainsSummary[domainIndex];
			int chapterEnd = chapter.StartIndex + chapter.Length;
			for (int i = chapter.StartIndex; i < chapterEnd; i++)
			{
				UpdateElement(ref AllTutorialElements[i], i);
			}
			ref DomainChapter sharedChapter = ref domainsSummary[TutorialHelper.DomainCapacity];
			chapterEnd = sharedChapter.StartIndex + sharedChapter.Length;
			for (int j = sharedChapter.StartIndex; j < chapterEnd; j++)
			{
				ref TutorialElement currentElement = ref AllTutorialElements[j];
				UpdateElement(ref currentElement, j);
			}
			UpdateTopTutorialElementIfNeeded();
			Frame++;
		}

		/// <summary>
		/// Records the current turn under the domain's summary index.
		/// </summary>
		private void UpdateTurnPerDomain(TutorialDomain domain)
		{
			int domainIndex = TryGetDomainSummaryIndex(domain);
			lastUpdatedTurnPerDomain[domainIndex] = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
		}

		/// <summary>
		/// Evaluates only Asleep, Listening and Active elements whose domain flags overlap the
		/// current domain. Passing prerequisites makes the element Active and clears NotVisible.
		/// Failing them makes a reminder Listening, so it still receives interactions and
		/// completion actions, makes any other element Asleep, and drops the top if it was this
		/// element.
		/// </summary>
		private void UpdateElement(ref TutorialElement currentElement, int index)
		{
			if (currentElement.State != TutorialState.Asleep && currentElement.State != TutorialState.Listening && currentElement.State != TutorialState.Active)
			{
				return;
			}
			if ((currentElement.Definition.Domain & currentDomain) == 0)
			{
				return;
			}
			if (TutorialHelper.CheckPrerequisites(ref currentElement, currentDomain, currentSubDomain, currentLevel, currentCategory, currentSelectedEntityGuid))
			{
				SetTutorialElementState(index, ref currentElement, TutorialState.Active);
				currentElement.NotVisible = false;
			}
			else
			{
				if (currentElement.Definition.IsReminder)
				{
					SetTutorialElementState(index, ref currentElement, TutorialState.Listening);
				}
				else
				{
					SetTutorialElementState(index, ref currentElement, TutorialState.Asleep);
				}
				if (topTutorialElementIndex == index)
				{
					topTutorialElementIndex = -1;
				}
			}
		}

		/// <summary>
		/// Keeps the current top while TutorialHelper.IsElementVisible accepts it. Otherwise it
		/// picks the visible active element with the highest Priority, starting from -1 so that
		/// priority 0 qualifies. Ties go to the element earlier in activeElements, since only a
		/// strictly higher priority replaces the candidate. Example: priorities 0, 2, 2 pick the
		/// second. The window is marked dirty whenever the top is cleared or re-picked.
		/// </summary>
		private void UpdateTopTutorialElementIfNeeded()
		{
			if (currentDomain == TutorialDomain.None || currentCategory == TutorialCategory.None)
			{
				topTutorialElementIndex = -1;
				tutorialWindow.Dirtyfy();
				return;
			}
			bool needsNewTop = topTutorialElementIndex == -1;
			if (!needsNewTop)
			{
				needsNewTop = !TutorialHelper.IsElementVisible(ref AllTutorialElements[topTutorialElementIndex]);
			}
			if (needsNewTop)
			{
				topTutorialElementIndex = -1;
				int topIndex = -1;
				int topPriority = -1;
				int count = activeElements.Count;
				for (int i = 0; i < count; i++)
				{
					int activeElementIndex = activeElements[i];
					ref TutorialElement activeElement = ref AllTutorialElements[activeElementIndex];
					if (TutorialHelper.IsElementVisible(ref activeElement) && activeElement.Priority > topPriority)
					{
						topPriority = activeElement.Priority;
						topIndex = activeElementIndex;
					}
				}
				if (topIndex >= 0)
				{
					topTutorialElementIndex = topIndex;
				}
				tutorialWindow.Dirtyfy();
			}
		}

		/// <summary>
		/// Undoes the NotVisible flag set by OnTopTutorialTargetNotVisible and by failed visibility
		/// checks on earlier tops.
		/// </summary>
		private void ResetActiveElementsVisibility()
		{
			for (int i = 0; i < activeElements.Count; i++)
			{
				int index = activeElements[i];
				ref TutorialElement element = ref AllTutorialElements[index];
				element.NotVisible = false;
			}
		}

		/// <summary>
		/// Puts to sleep each waiting element of the domain being left that does not also belong to
		/// nextDomain. Shared-chapter elements that overlap the old domain but not the next one go
		/// to sleep too. Example: a shared element flagged A|B stays awake when moving from A to B
		/// but sleeps when moving from A to C. Elements in the zero-valued, Complete or Dismissed
		/// states are left alone.
		/// </summary>
		private void PutToSleepElementFromDomain(TutorialDomain domain, TutorialDomain nextDomain)
		{
			if (domain == TutorialDomain.None)
			{
				return;
			}
			int domainIndex = TryGetDomainSummaryIndex(domain);
			ref DomainChapter chapter = ref domainsSummary[domainIndex];
			int chapterEnd = chapter.StartIndex + chapter.Length;
			for (int i = chapter.StartIndex; i < chapterEnd; i++)
			{
				ref TutorialElement domainElement = ref AllTutorialElements[i];
				if (domainElement.State != 0 && domainElement.State != TutorialState.Complete && domainElement.State != TutorialState.Dismissed && (domainElement.Definition.Domain & nextDomain) == 0)
				{
					SetTutorialElementState(i, ref domainElement, TutorialState.Asleep);
				}
			}
			ref DomainChapter sharedChapter = ref domainsSummary[TutorialHelper.DomainCapacity];
			chapterEnd = sharedChapter.StartIndex + sharedChapter.Length;
			for (int j = sharedChapter.StartIndex; j < chapterEnd; j++)
			{
				ref TutorialElement sharedElement = ref AllTutorialElements[j];
				if (sharedElement.State != 0 && sharedElement.State != TutorialState.Complete && sharedElement.State != TutorialState.Dismissed && (sharedElement.Definition.Domain & domain) != 0 && (sharedElement.Definition.Domain & nextDomain) == 0)
				{
					SetTutorialElementState(j, ref sharedElement, TutorialState.Asleep);
				}
			}
		}

		/// <summary>
		/// Resets both scratch lists, then fills them from the domain's chapter and from the
		/// shared-chapter elements that overlap the domain.
		/// </summary>
		private void FillWorkingListWithMatchingTutorialElementsIndex(TutorialDomain domain, ref UIStamp stamp, StaticString[] tags)
		{
			workingTutorialIndexList.Clear();
			workingTutorialElementToSkip.Clear();
			int keyGuid = stamp.KeyGuid;
			int domainIndex = TryGetDomainSummaryIndex(domain);
			ref DomainChapter chapter = ref domainsSummary[domainIndex];
			int chapterEnd = chapter.StartIndex + chapter.Length;
			for (int i = chapter.StartIndex; i < chapterEnd; i++)
			{
				ref TutorialElement currentElement = ref AllTutorialElements[i];
				TryFillElementInWorkingList(ref currentElement, i, keyGuid, tags);
			}
			ref DomainChapter sharedChapter = ref domainsSummary[TutorialHelper.DomainCapacity];
			chapterEnd = sharedChapter.StartIndex + sharedChapter.Length;
			for (int j = sharedChapter.StartIndex; j < chapterEnd; j++)
			{
				ref TutorialElement sharedElement = ref AllTutorialElements[j];
				if ((sharedElement.Definition.Domain & domain) != 0)
				{
					TryFillElementInWorkingList(ref sharedElement, j, keyGuid, tags);
				}
			}
		}

		/// <summary>
		/// Only Listening and Active elements can match. The first UI target that completes on
		/// interaction, carries the stamp's key and passes the tag check adds the element once,
		/// together with that target's skip indexes. The break keeps later targets from adding the
		/// element again.
		/// </summary>
		private void TryFillElementInWorkingList(ref TutorialElement currentElement, int index, int stampGuid, StaticString[] tags)
		{
			if (currentElement.State != TutorialState.Listening && currentElement.State != TutorialState.Active)
			{
				return;
			}
			TutorialElementDefinition definition = currentElement.Definition;
			if (definition.UITargets == null || definition.UITargets.Length == 0)
			{
				return;
			}
			int uiTargetCount = definition.UITargets.Length;
			for (int i = 0; i < uiTargetCount; i++)
			{
				ref UITarget uiTarget = ref definition.UITargets[i];
				if (uiTarget.CompleteOnInteraction && uiTarget.Stamp == stampGuid && TutorialHelper.CheckTags(uiTarget.GUITags, tags))
				{
					workingTutorialIndexList.Add(index);
					if (currentElement.SkippedTutorialIndexPerUITargets[i] != null)
					{
						workingTutorialElementToSkip.AddRange(currentElement.SkippedTutorialIndexPerUITargets[i]);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Rebuilds all runtime state from the service. Level, category, top and selection are
		/// reset; elements are loaded and prepared; and the per-action lists are created or
		/// emptied. Each domain's last turn is seeded to CurrentTurn minus
		/// TurnBetweenTutorialsPerDomain, for example 10 - 3 = 7, as though the domain's last
		/// tutorial ended that many turns ago. The update pass runs only once the controller's
		/// status is Started.
		/// </summary>
		private void InitializeTutorials(bool resetDomain = true)
		{
			if (resetDomain)
			{
				ResetDomain();
			}
			currentLevel = tutorialService.Level;
			currentLevelIndex = TutorialHelper.TutorialLevelToIndex[currentLevel];
			currentCategory = tutorialService.Category;
			topTutorialElementIndex = -1;
			currentSelectedEntityGuid = SimulationEntityGUID.Zero;
			activeElements.Clear();
			LastOpenedNarrativeeEventName = StaticString.Empty;
			PresentationDataChangedInitialize();
			// Passed by ref, so the service may replace the array.
			tutorialService.LoadAllTutorial(ref AllTutorialElements);
			PrepareTutorialElements();
			int actionCount = activeElementsBoundPerAction.Length;
			for (int i = 0; i < actionCount; i++)
			{
				if (activeElementsBoundPerAction[i] == null)
				{
					activeElementsBoundPerAction[i] = new List<int>(8);
				}
				else
				{
					activeElementsBoundPerAction[i].Clear();
				}
			}
			int domainCount = TutorialHelper.DomainCapacity;
			for (int j = 0; j < domainCount; j++)
			{
				// The seeded turns are left unchanged while the game snapshot is disabled.
				if (Snapshots.GameSnapshot.Enabled)
				{
					lastUpdatedTurnPerDomain[j] = Snapshots.GameSnapshot.PresentationData.CurrentTurn - ControllerSettings.TurnBetweenTutorialsPerDomain;
				}
			}
			if (base.Status == PresentationController.PresentationControllerStatusEnum.Started)
			{
				UpdateCurrentDomainTutorialElements();
			}
		}

		/// <summary>
		/// Resets the lock data for each level, sorts the array, builds the chapters, then resolves
		/// cross-references for every element not already complete. A level the definition does not
		/// target gets Locks = int.MaxValue, so the element stays locked at that level. UnlockTurn
		/// starts at int.MaxValue until an unlock records a real turn.
		/// </summary>
		private void PrepareTutorialElements()
		{
			int chapterCount = TutorialHelper.DomainCapacity + 1;
			int levelCount = TutorialHelper.TutorialLevelToIndex.Count;
			int elementCount = AllTutorialElements.Length;
			for (int i = 0; i < elementCount; i++)
			{
				ref TutorialElement element = ref AllTutorialElements[i];
				for (int j = 0; j < levelCount; j++)
				{
					TutorialLevel tutorialLevel = TutorialHelper.TutorialIndexToLevel[j];
					ref TutorialLockData lockData = ref element.LockDataPerLevel[j];
					lockData.UnlockTurn = int.MaxValue;
					if (((uint)tutorialLevel & (uint)element.Definition.Level) != 0)
					{
						lockData.Locks = 0;
					}
					else
					{
						lockData.Locks = int.MaxValue;
					}
					lockData.ElementToUnlockIndexes = null;
				}
			}
			// Indexes are stable only after this sort. The chapter scan below assumes elements
			// with the same domain end up next to each other.
			Array.Sort(AllTutorialElements);
			domainsSummary = new DomainChapter[chapterCount];
			// Leading elements whose domain is zero belong to no chapter.
			int startIndex = -1;
			for (int k = 0; k < elementCount; k++)
			{
				if (AllTutorialElements[k].Definition.Domain != 0)
				{
					startIndex = k;
					break;
				}
			}
			// Example: sorted domains 0, A, A, B, A|C, B|C give chapter A start 1 length 2,
			// chapter B start 3 length 1, and the shared chapter start 4 length 2. Domains with no
			// elements keep a zero-length chapter, so scans over them do nothing.
			int chapterDomain = (int)AllTutorialElements[startIndex].Definition.Domain;
			int chapterIndex = TryGetDomainSummaryIndex(chapterDomain);
			ref DomainChapter chapter = ref domainsSummary[chapterIndex];
			chapter.StartIndex = startIndex;
			for (int l = startIndex + 1; l < elementCount; l++)
			{
				int elementDomain = (int)AllTutorialElements[l].Definition.Domain;
				if (elementDomain == chapterDomain)
				{
					continue;
				}
				// A single-flag domain opens a new chapter at its own summary index. Any
				// multi-flag domain goes into the shared chapter at DomainCapacity, which is
				// opened only once, on the first multi-flag element (chapterIndex < DomainCapacity). This
				// relies on the sort placing all multi-flag domains after the single-flag ones.
				if (!TutorialHelper.HasMoreThanOneFlag((uint)elementDomain))
				{
					chapter.Length = l - chapter.StartIndex;
					chapterDomain = elementDomain;
					chapterIndex = TryGetDomainSummaryIndex(chapterDomain);
					chapter = ref domainsSummary[chapterIndex];
					chapter.StartIndex = l;
				}
				else if (chapterIndex < TutorialHelper.DomainCapacity)
				{
					chapter.Length = l - chapter.StartIndex;
					// From here chapterDomain holds DomainCapacity as a marker, so each later
					// multi-flag element stays in the shared chapter without reopening it.
					chapterDomain = TutorialHelper.DomainCapacity;
					chapterIndex = TutorialHelper.DomainCapacity;
					chapter = ref domainsSummary[chapterDomain];
					chapter.StartIndex = l;
				}
			}
			// Closes whichever chapter was open last.
			chapter.Length = elementCount - chapter.StartIndex;
			for (int m = 0; m < elementCount; m++)
			{
				ref TutorialElement element = ref AllTutorialElements[m];
				// Elements already complete get no locks, slave, chain or skip references.
				if (element.State != TutorialState.Complete)
				{
					InitializeLocks(ref element, m, ref element.Definition.BeginnerPrerequisites, TutorialLevel.Beginner);
					InitializeLocks(ref element, m, ref element.Definition.AdvancedPrerequisites, TutorialLevel.Advanced);
					UpdateAllTutorialLocks();
					InitializeSlaveReferences(ref element);
					InitializeTutorialChainReferences(ref element);
					InitializeTutorialSkipReferences(ref element);
				}
			}
		}

		/// <summary>
		/// Adds the element once per listed action, so an action listed twice adds it twice.
		/// </summary>
		private void RegisterElementToAction(ref TutorialElement element, int elementIndex)
		{
			int actionCount = element.Definition.CompletionActions.Length;
			for (int i = 0; i < actionCount; i++)
			{
				TutorialCompletionActionType action = element.Definition.CompletionActions[i];
				activeElementsBoundPerAction[(int)action].Add(elementIndex);
			}
		}

		/// <summary>
		/// List.Remove drops one occurrence of the index per listed action, matching the additions
		/// made by RegisterElementToAction.
		/// </summary>
		private void UnregisterElementToAction(ref TutorialElement element, int elementIndex)
		{
			int actionCount = element.Definition.CompletionActions.Length;
			for (int i = 0; i < actionCount; i++)
			{
				TutorialCompletionActionType action = element.Definition.CompletionActions[i];
				activeElementsBoundPerAction[(int)action].Remove(elementIndex);
			}
		}
	}
}

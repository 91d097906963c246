/*
 * Shows the diplomatic history between two empires as a list of rows, one per log entry, with a
 * turn header row after each group of entries from the same turn. The panel reads the log entries
 * and empire indices from the diplomatic snapshot and binds one pooled action row per entry,
 * keeping allEntryActions in step with the log by index. Each action row builds its own text and
 * hides itself when that text is empty. The panel then walks the visible rows, reuses or takes
 * header rows from a second pool, and moves them into place among the rows. Finally it returns
 * surplus rows of both kinds to their pools.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Binding;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	/// <summary>
	/// One row of the history list, bound to a single log entry. The comparer orders rows by turn
	/// and then by log index; rows whose turn or index is not positive order before the others, and
	/// rhs is checked first.
	/// </summary>
	public class DiplomaticScreen_HistoryEntryAction : UIComponent, IComparer<DiplomaticScreen_HistoryEntryAction>
	{
		[SerializeField]
		private UILabel actionLabel;

		[SerializeField]
		private UILabel moraleLabel;

		[SerializeField]
		private UIAbstractImage portraitBackground;

		[SerializeField]
		private UIImage portraitPicto;

		/// <summary>
		/// Stays -1 while unbound; Unbind sets it back to -1.
		/// </summary>
		[NonSerialized]
		private int turn = -1;

		/// <summary>
		/// Position of the bound entry in the log, shown in debug text and used as the second sort
		/// key.
		/// </summary>
		[NonSerialized]
		private int actionIndex = -1;

		public int Turn => turn;

		public int ActionIndex => actionIndex;

		/// <summary>
		/// The target is whichever of the two empires did not start the action. For example, with
		/// current 0 and other 3, initiator 0 gives target 3 and initiator 3 gives target 0. An
		/// initiator that is neither empire also gives target 0, the current empire.
		/// </summary>
		public void Bind(int currentEmpireIndex, int otherEmpireIndex, ref DiplomaticLogEntry entry, int index)
		{
			turn = entry.TurnNumber;
			actionIndex = index;
			bool isLocalEmpireInitiator = currentEmpireIndex == entry.InitiatorEmpireIndex;
			int initiatorEmpireIndex = entry.InitiatorEmpireIndex;
			int targetEmpireIndex = (isLocalEmpireInitiator ? otherEmpireIndex : currentEmpireIndex);
			actionLabel.Text = GetLogText(initiatorEmpireIndex, targetEmpireIndex, isLocalEmpireInitiator, ref entry);
			// An empty text means this entry is not shown from the local empire's side, so the row
			// is hidden and the panel's header pass skips it.
			UITransform.VisibleSelf = !string.IsNullOrEmpty(actionLabel.Text);
			if (UITransform.VisibleSelf)
			{
				// Morale is filled in only for visible rows, and a zero delta leaves the label
				// blank.
				moraleLabel.Text = ((entry.InitiatorMoralDelta != 0) ? GameUtils.Diplomacy.FormatMoraleGain(entry.InitiatorMoralDelta) : string.Empty);
				portraitPicto.Texture = GameUtils.GetEmpireIcon(initiatorEmpireIndex);
				portraitBackground.Color = GameUtils.GetEmpireColor(initiatorEmpireIndex);
			}
		}

		public void Unbind()
		{
			turn = -1;
			actionIndex = -1;
			UITransform.VisibleSelf = false;
		}

		int IComparer<DiplomaticScreen_HistoryEntryAction>.Compare(DiplomaticScreen_HistoryEntryAction lhs, DiplomaticScreen_HistoryEntryAction rhs)
		{
			// A value at or below zero marks a row as unset.
			if (rhs.Turn <= 0 || rhs.actionIndex <= 0)
			{
				return 1;
			}
			if (lhs.Turn <= 0 || lhs.actionIndex <= 0)
			{
				return -1;
			}
			int turnComparison = lhs.Turn.CompareTo(rhs.Turn);
			if (turnComparison != 0)
			{
				return turnComparison;
			}
			return lhs.actionIndex.CompareTo(rhs.actionIndex);
		}

		/// <summary>
		/// With GodMode on, every entry gets two raw debug lines instead of localized text, so no
		/// entry is hidden. Otherwise the log type picks one of four formatters. An unknown type is
		/// logged and its error text is returned, and because that text is not empty the row stays
		/// visible.
		/// </summary>
		private string GetLogText(int initiatorEmpireIndex, int targetEmpireIndex, bool isLocalEmpireSource, ref DiplomaticLogEntry entry)
		{
			if (GodMode.Enabled)
			{
				GameUtils.StringBuilder.Clear();
				GameUtils.StringBuilder.AppendInNewLine(string.Format("[{0}] {1} from Empire {2} at turn {3}:", actionIndex, entry.LogEntryType, entry.InitiatorEmpireIndex, entry.TurnNumber));
				// The influence type is shown by name only for Influence entries; for other types
				// it appears as its number.
				string influenceTypeText = ((entry.LogEntryType == DiplomaticLogEntryType.Influence) ? entry.InfluenceType.ToString() : ((int)entry.InfluenceType).ToString());
				string parameterText;
				// DiplomaticParameter is read as a different enum depending on the log type, the
				// same way the matching formatter below reads it.
				if (entry.LogEntryType == DiplomaticLogEntryType.Resource)
				{
					ResourceType resourceType = (ResourceType)entry.DiplomaticParameter;
					UIMapper resourceUIMapper = GameUtils.Resources.GetUIMapper(resourceType);
					parameterText = ((resourceUIMapper != null) ? (resourceUIMapper.Symbol + " " + TextUtils.Localize(resourceUIMapper.Title)) : resourceType.ToString());
				}
				else if (entry.LogEntryType == DiplomaticLogEntryType.DiplomaticAction)
				{
					parameterText = ((DiplomaticAction)entry.DiplomaticParameter).ToString();
				}
				else if (entry.LogEntryType == DiplomaticLogEntryType.AIMood)
				{
					parameterText = ((AIMoodMessage)entry.DiplomaticParameter).ToString();
				}
				else
				{
					parameterText = entry.DiplomaticParameter.ToString();
				}
				GameUtils.StringBuilder.AppendInNewLine(string.Format("{0} | {1} | {2}", parameterText, entry.SecondaryParameter, influenceTypeText));
				return TextUtils.DebugInfoText(GameUtils.StringBuilder.ToString());
			}
			// Both names use EmpireColor.Local, whichever side started the action.
			string initiatorEmpireName = GameUtils.GetEmpireName(initiatorEmpireIndex, EmpireColor.Local);
			string targetEmpireName = GameUtils.GetEmpireName(targetEmpireIndex, EmpireColor.Local);
			DiplomaticLogEntryType logEntryType = entry.LogEntryType;
			switch (logEntryType)
			{
			case DiplomaticLogEntryType.DiplomaticAction:
				return GetDiplomaticTransactionText(isLocalEmpireSource, ref entry, initiatorEmpireName, targetEmpireName);
			case DiplomaticLogEntryType.Resource:
				return GetResourceTradeText(ref entry, initiatorEmpireName, targetEmpireName);
			case DiplomaticLogEntryType.AIMood:
				return GetMoodMessageText(isLocalEmpireSource, ref entry, initiatorEmpireName);
			case DiplomaticLogEntryType.Influence:
				return GetInfluenceEventText(isLocalEmpireSource, ref entry, initiatorEmpireName, targetEmpireName);
			}
			string errorMessage = $"Unhandled enum '{entry.LogEntryType.GetType()}' value: '{entry.LogEntryType}' ";
			Diagnostics.LogError(errorMessage);
			return TextUtils.ErrorText(errorMessage);
		}

		/// <summary>
		/// An undefined action value returns visible error text, while a missing UI mapper returns
		/// an empty string, which hides the row. The switch decides how SecondaryParameter is read
		/// and whether a detail string becomes a third format argument. Actions that are not listed
		/// get only the two empire names.
		/// </summary>
		private string GetDiplomaticTransactionText(bool isLocalEmpireSource, ref DiplomaticLogEntry entry, string initiatorName, string targetName)
		{
			if (!Enum.IsDefined(typeof(DiplomaticAction), entry.DiplomaticParameter))
			{
				string errorMessage = $"Enum type '{"DiplomaticAction"}' have no value for '{entry.DiplomaticParameter}'.";
				Diagnostics.LogError(errorMessage);
				return TextUtils.ErrorText(errorMessage);
			}
			DiplomaticAction diplomaticAction = (DiplomaticAction)entry.DiplomaticParameter;
			if (!DataUtils.EnumUIMappers.TryGetEnumUIMapper<DiplomaticActionUIMapper>(diplomaticAction, out var uiMapper))
			{
				return string.Empty;
			}
			string detailText = string.Empty;
			switch (diplomaticAction)
			{
			// Peaceful contact is shown only when the local empire made it.
			case DiplomaticAction.PEACEFUL_CONTACT:
				if (!isLocalEmpireSource)
				{
					return string.Empty;
				}
				break;
			case DiplomaticAction.DECLARATION_OF_FRIENDSHIP:
			case DiplomaticAction.DEFENSIVE_PACT:
			case DiplomaticAction.RESEARCH_EXCHANGE:
			case DiplomaticAction.ARMISTICE:
			case DiplomaticAction.COMMERCIAL_PACT:
			case DiplomaticAction.WALK_THROUGH:
			case DiplomaticAction.TRADE_DEAL:
			case DiplomaticAction.FEDERATION:
			{
				TreatyType treatyType = (TreatyType)entry.SecondaryParameter;
				DiplomaticTreatyTypeUIMapper treatyUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper<DiplomaticTreatyTypeUIMapper>(treatyType);
				// A missing treaty mapper gives error text rather than an empty string, so the
				// detail argument is still passed below.
				detailText = ((treatyUIMapper != null) ? TextUtils.Localize(treatyUIMapper.Title) : TextUtils.ErrorText($"Treaty {treatyType}"));
				break;
			}
			case DiplomaticAction.PROPOSE_AGREEMENT:
			case DiplomaticAction.ACCEPT_AGREEMENT:
			case DiplomaticAction.REFUSE_AGREEMENT:
			case DiplomaticAction.CANCEL_AGREEMENT:
			case DiplomaticAction.BREAK_AGREEMENT:
			case DiplomaticAction.BREAK_AGREEMENT_SURRENDER:
			case DiplomaticAction.BREAK_AGREEMENT_MILITARY_DECLARATION_OF_WAR:
			case DiplomaticAction.BREAK_AGREEMENT_NOT_MILITARY_DECLARATION_OF_WAR:
			case DiplomaticAction.COUNTER_PROPOSAL_1:
			case DiplomaticAction.COUNTER_PROPOSAL_2:
			case DiplomaticAction.COUNTER_PROPOSAL_3:
			case DiplomaticAction.COUNTER_PROPOSAL_4:
			{
				AgreementCategory agreementCategory = (AgreementCategory)entry.SecondaryParameter;
				DiplomaticAgreementCategoryUIMapper agreementUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper<DiplomaticAgreementCategoryUIMapper>(agreementCategory);
				detailText = ((agreementUIMapper != null) ? TextUtils.Localize(agreementUIMapper.Title) : TextUtils.ErrorText($"Agreement {agreementCategory}"));
				break;
			}
			}
			// The format call takes a third argument only when a detail string was built.
			if (!string.IsNullOrEmpty(detailText))
			{
				return TextUtils.Localize(uiMapper.LogTitle, initiatorName, targetName, detailText);
			}
			return TextUtils.Localize(uiMapper.LogTitle, initiatorName, targetName);
		}

		private string GetResourceTradeText(ref DiplomaticLogEntry entry, string initiatorName, string targetName)
		{
			// An undefined resource value is only logged. The cast and lookup still run, and a
			// missing mapper then shows as error text.
			if (!Enum.IsDefined(typeof(ResourceType), entry.DiplomaticParameter))
			{
				Diagnostics.LogError($"Enum type '{"ResourceType"}' have no value for '{entry.DiplomaticParameter}'.");
			}
			ResourceType resourceType = (ResourceType)entry.DiplomaticParameter;
			UIMapper resourceUIMapper = GameUtils.Resources.GetUIMapper(resourceType);
			string resourceText = ((resourceUIMapper != null) ? (resourceUIMapper.Symbol + " " + TextUtils.Localize(resourceUIMapper.Title)) : TextUtils.ErrorText($"Resource {resourceType}"));
			// The arguments go in the order initiator, resource, target.
			return TextUtils.Localize("%DiplomaticHistoryResourceTradeTitle", initiatorName, resourceText, targetName);
		}

		/// <summary>
		/// Mood messages are shown only when the other empire is the initiator. Messages that lead
		/// to the None, Normal or Undefined state are hidden.
		/// </summary>
		private string GetMoodMessageText(bool isLocalEmpireSource, ref DiplomaticLogEntry entry, string initiatorName)
		{
			if (isLocalEmpireSource)
			{
				return string.Empty;
			}
			AIBehaviourState moodDestinationState = GameUtils.Diplomacy.GetMoodDestinationState(entry.DiplomaticParameter);
			if (moodDestinationState == AIBehaviourState.None || moodDestinationState == AIBehaviourState.Normal || moodDestinationState == AIBehaviourState.Undefined)
			{
				return string.Empty;
			}
			UIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(moodDestinationState);
			if (enumUIMapper == null)
			{
				return TextUtils.ErrorText($"Missing UIMapper for enum '{moodDestinationState.GetType().Name}' value: '{moodDestinationState}'.");
			}
			// The mapper title is passed to the format call as it is.
			return TextUtils.Localize("%DiplomaticHistoryMoodMessageTitle", initiatorName, enumUIMapper.Title);
		}

		/// <summary>
		/// The first group of influence types is shown only when the local empire is the initiator.
		/// The second group is shown only when the other empire is. All other types are shown for
		/// both sides. Count is logged as invalid, but the mapper lookup still runs for it.
		/// </summary>
		private string GetInfluenceEventText(bool isLocalEmpireSource, ref DiplomaticLogEntry entry, string initiatorName, string targetName)
		{
			switch (entry.InfluenceType)
			{
			case DiplomaticMoralInfluenceType.TreatyBreakAbortingDeclarationOfWar:
			case DiplomaticMoralInfluenceType.RefugePrivileged:
			case DiplomaticMoralInfluenceType.EnemyAtHomeClearance:
			case DiplomaticMoralInfluenceType.EnemyMilitaryForCivilianActionClearance:
			case DiplomaticMoralInfluenceType.DiscussionOtherEmpire:
			case DiplomaticMoralInfluenceType.RefugeProtection:
			case DiplomaticMoralInfluenceType.SharesRivals:
			case DiplomaticMoralInfluenceType.AttackingAggressive:
			case DiplomaticMoralInfluenceType.PublicOpinionVictory:
				if (!isLocalEmpireSource)
				{
					return string.Empty;
				}
				break;
			case DiplomaticMoralInfluenceType.MilitaryAction:
			case DiplomaticMoralInfluenceType.GiftInfluence:
			case DiplomaticMoralInfluenceType.CaptureVillage:
			case DiplomaticMoralInfluenceType.RefugeProtectionOtherEmpire:
			case DiplomaticMoralInfluenceType.InnocentBencheKilled:
			case DiplomaticMoralInfluenceType.EnemyAtHome:
			case DiplomaticMoralInfluenceType.EnemyMilitaryForCivilianAction:
			case DiplomaticMoralInfluenceType.CoveringOtherEmpire:
			case DiplomaticMoralInfluenceType.InnocentBencheNear:
				if (isLocalEmpireSource)
				{
					return string.Empty;
				}
				break;
			default:
				if (entry.InfluenceType == DiplomaticMoralInfluenceType.Count)
				{
					Diagnostics.LogError($"Invalid enum '{entry.InfluenceType.GetType()}' value: '{entry.InfluenceType}'.");
				}
				break;
			}
			DiplomaticMoralInfluenceTypeUIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper<DiplomaticMoralInfluenceTypeUIMapper>(entry.InfluenceType);
			if (enumUIMapper == null)
			{
				return TextUtils.ErrorText($"Missing '{"DiplomaticMoralInfluenceTypeUIMapper"}' for enum '{entry.InfluenceType.GetType().Name}' value: '{entry.InfluenceType}'.");
			}
			return TextUtils.Localize(enumUIMapper.LogTitle, initiatorName, targetName);
		}
	}
	/// <summary>
	/// A turn header row. The panel finds a header to reuse by its Turn value.
	/// </summary>
	public class DiplomaticScreen_HistoryEntryTurn : UIComponent
	{
		[SerializeField]
		private UILabel turnLabel;

		/// <summary>
		/// Holds 0 until the first Bind call and -1 after Unbind.
		/// </summary>
		private int turn;

		public int Turn => turn;

		public void Bind(int currentTurn)
		{
			turn = currentTurn;
			turnLabel.Text = TextUtils.Localize("%EndTurnWindowTurnNumberFormat", currentTurn);
			UITransform.VisibleSelf = true;
		}

		public void Unbind()
		{
			UITransform.VisibleSelf = false;
			turn = -1;
		}
	}
	public class DiplomaticScreen_HistoryPanel : UIShowable
	{
		[SerializeField]
		private UITransform entriesContainer;

		[SerializeField]
		private UIButton closeButton;

		[SerializeField]
		private DiplomaticScreen_HistoryEntryAction entryActionSample;

		[SerializeField]
		private DiplomaticScreen_HistoryEntryTurn entryTurnSample;

		/// <summary>
		/// Both pools create rows under entriesContainer, so headers and action rows share one
		/// sibling order.
		/// </summary>
		private Pool<DiplomaticScreen_HistoryEntryAction> entryActionPool;

		private Pool<DiplomaticScreen_HistoryEntryTurn> entryTurnPool;

		/// <summary>
		/// Item i is the row bound to log entry i, including hidden rows.
		/// </summary>
		private PerformanceList<DiplomaticScreen_HistoryEntryAction> allEntryActions;

		/// <summary>
		/// The first part holds the headers placed during the current header pass. Items after that
		/// part are headers left from an earlier pass that can be reused, or null slots whose
		/// header was already taken.
		/// </summary>
		private PerformanceList<DiplomaticScreen_HistoryEntryTurn> allEntryTurns;

		/// <summary>
		/// These three values are the key Refresh compares to decide whether rows need rebinding. A
		/// value of -1 never matches a real count, so the first Refresh after a reset binds every
		/// entry.
		/// </summary>
		private int currentEmpireIndex = -1;

		private int otherEmpireIndex = -1;

		private int previousActionEntriesCount = -1;

		/// <summary>
		/// Clears the cached key so the first Refresh binds every entry, then reserves rows in both
		/// pools.
		/// </summary>
		public IEnumerator OnPresentationStarted()
		{
			currentEmpireIndex = -1;
			otherEmpireIndex = -1;
			previousActionEntriesCount = -1;
			yield return entryActionPool.DoReserveItems(20);
			yield return entryTurnPool.DoReserveItems(10);
		}

		public void OnPresentationShuttingDown()
		{
			// Passing 0 releases every row and header back to its pool.
			ReleaseActionEntries(0);
			ReleaseTurnEntries(0);
			currentEmpireIndex = -1;
			otherEmpireIndex = -1;
			previousActionEntriesCount = -1;
		}

		/// <summary>
		/// The entries appear without animation, so withFadeInAnimation changes nothing here.
		/// </summary>
		public void Refresh(bool force = false, bool withFadeInAnimation = true)
		{
			// A ref to the snapshot data, so the relation details are read in place.
			ref DiplomaticRelationDetailInfo relationDetails = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
			int entryCount = relationDetails.DiplomaticLogEntries?.Length ?? 0;
			int bindStartIndex = 0;
			// The key matches only when the empires and the entry count are the same as before. In
			// that case binding starts at the count, so no row is rebound, but the headers are
			// still rebuilt. Any change to the key, or force, rebinds every entry from 0.
			if (!force && currentEmpireIndex == relationDetails.LocalEmpireIndex && otherEmpireIndex == relationDetails.OtherEmpireIndex && previousActionEntriesCount == entryCount)
			{
				bindStartIndex = previousActionEntriesCount;
			}
			BindActionEntries(bindStartIndex, ref relationDetails);
			AddTurnEntries();
			currentEmpireIndex = relationDetails.LocalEmpireIndex;
			otherEmpireIndex = relationDetails.OtherEmpireIndex;
			previousActionEntriesCount = entryCount;
		}

		/// <summary>
		/// Both callbacks of each pool hide the row, so a row becomes visible only through its own
		/// Bind call.
		/// </summary>
		protected override void Load()
		{
			base.Load();
			closeButton.LoadIfNecessary();
			closeButton.LeftClick += CloseButton_LeftClick;
			entryActionSample.LoadIfNecessary();
			entryTurnSample.LoadIfNecessary();
			entryActionPool.Load(entriesContainer, entryActionSample, delegate(DiplomaticScreen_HistoryEntryAction x)
			{
				x.UITransform.VisibleSelf = false;
			}, delegate(DiplomaticScreen_HistoryEntryAction x)
			{
				x.UITransform.VisibleSelf = false;
			});
			entryTurnPool.Load(entriesContainer, entryTurnSample, delegate(DiplomaticScreen_HistoryEntryTurn x)
			{
				x.UITransform.VisibleSelf = false;
			}, delegate(DiplomaticScreen_HistoryEntryTurn x)
			{
				x.UITransform.VisibleSelf = false;
			});
		}

		protected override void Unload()
		{
			entryActionPool.Unload();
			entryTurnPool.Unload();
			closeButton.LeftClick -= CloseButton_LeftClick;
			base.Unload();
		}

		/// <summary>
		/// Subscribes to GodMode toggles while the panel is shown, because the row text depends on
		/// GodMode.Enabled even when the refresh key does not change. OnBeginHide removes the
		/// subscription.
		/// </summary>
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			GodMode.Toggled += GodMode_Toggled;
			Refresh();
		}

		protected override void OnBeginHide(bool instant)
		{
			GodMode.Toggled -= GodMode_Toggled;
			base.OnBeginHide(instant);
		}

		protected override void OnEndHide(bool instant)
		{
			base.OnEndHide(instant);
		}

		/// <summary>
		/// Rows that already exist are rebound in place, and missing ones come from the pool and
		/// are appended, so indices stay the same as log indices. Releasing from the bound count
		/// trims rows for entries that are no longer in the log.
		/// </summary>
		private void BindActionEntries(int startingIndex, ref DiplomaticRelationDetailInfo relationInfo)
		{
			ListOfStruct<DiplomaticLogEntry> diplomaticLogEntries = relationInfo.DiplomaticLogEntries;
			int entryCount = diplomaticLogEntries?.Length ?? 0;
			int boundEntryCount = startingIndex;
			for (int i = startingIndex; i < entryCount; i++)
			{
				ref DiplomaticLogEntry entry = ref diplomaticLogEntries.Data[i];
				DiplomaticScreen_HistoryEntryAction entryAction;
				if (i < allEntryActions.Count)
				{
					entryAction = allEntryActions.Data[i];
				}
				else
				{
					entryAction = entryActionPool.GetOrCreateItem();
					allEntryActions.Add(entryAction);
				}
				entryAction.Bind(relationInfo.LocalEmpireIndex, relationInfo.OtherEmpireIndex, ref entry, i);
				boundEntryCount++;
			}
			ReleaseActionEntries(boundEntryCount);
		}

		/// <summary>
		/// A header for a group is placed right before the first visible row of the next turn, so
		/// each header follows its group. For example, visible turns 3, 3 and 5 with current turn 7
		/// place a "3" header before the turn-5 row and a "5" header at the end. If the current
		/// turn is 5, only the "3" header is added.
		/// </summary>
		private void AddTurnEntries()
		{
			int count = allEntryActions.Count;
			// This can start from a hidden row's turn. The previousVisibleEntry check keeps any
			// header from appearing before the first visible row.
			int groupTurn = ((count > 0) ? allEntryActions.Data[0].Turn : 0);
			int numberOfTurnEntries = 0;
			DiplomaticScreen_HistoryEntryAction previousVisibleEntry = null;
			for (int i = 0; i < count; i++)
			{
				DiplomaticScreen_HistoryEntryAction entryAction = allEntryActions.Data[i];
				if (!entryAction.UITransform.VisibleSelf)
				{
					continue;
				}
				if (groupTurn != entryAction.Turn && previousVisibleEntry != null)
				{
					Transform transform = AddTurnEntry(groupTurn, ref numberOfTurnEntries).transform;
					groupTurn = entryAction.Turn;
					int headerSiblingIndex = transform.GetSiblingIndex();
					int entrySiblingIndex = entryAction.transform.GetSiblingIndex();
					// Moves the header to sit directly before the first entry of the next turn.
					// When the header is currently above that entry, removing it shifts the entry
					// up by one, hence entrySiblingIndex - 1; e.g. header at 3 and entry at 7 puts the
					// header at 6.
					transform.SetSiblingIndex((headerSiblingIndex < entrySiblingIndex) ? (entrySiblingIndex - 1) : entrySiblingIndex);
				}
				previousVisibleEntry = entryAction;
				groupTurn = entryAction.Turn;
			}
			int currentTurn = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
			// The last group gets a trailing header only when it is not the current turn. If no
			// row is visible, no header is added.
			if (previousVisibleEntry != null && previousVisibleEntry.Turn != currentTurn)
			{
				AddTurnEntry(groupTurn, ref numberOfTurnEntries).transform.SetAsLastSibling();
			}
			// Releases the leftover headers after the part placed in this pass; null slots are
			// skipped and then removed.
			ReleaseTurnEntries(numberOfTurnEntries);
		}

		/// <summary>
		/// An existing header for the same turn is taken and its slot set to null, so it cannot be
		/// taken twice in one pass. Otherwise a new header is taken from the pool and bound. In
		/// either case it is inserted at the end of the placed part and the counter grows by one.
		/// </summary>
		private DiplomaticScreen_HistoryEntryTurn AddTurnEntry(int turn, ref int numberOfTurnEntries)
		{
			DiplomaticScreen_HistoryEntryTurn entryTurn = null;
			int existingTurnIndex = IndexOfTurnEntry(turn, numberOfTurnEntries);
			if (existingTurnIndex >= 0)
			{
				entryTurn = allEntryTurns.Data[existingTurnIndex];
				allEntryTurns.Data[existingTurnIndex] = null;
			}
			else
			{
				entryTurn = entryTurnPool.GetOrCreateItem();
				entryTurn.Bind(turn);
			}
			allEntryTurns.Insert(numberOfTurnEntries, entryTurn);
			numberOfTurnEntries++;
			return entryTurn;
		}

		/// <summary>
		/// Scans the whole list from index 0 and skips null slots. The first header with a matching
		/// turn wins.
		/// </summary>
		private int IndexOfTurnEntry(int turn, int startingIndex)
		{
			int count = allEntryTurns.Count;
			for (int i = 0; i < count; i++)
			{
				DiplomaticScreen_HistoryEntryTurn entryTurn = allEntryTurns.Data[i];
				if (entryTurn != null && entryTurn.Turn == turn)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Unbinds rows before they go back to the pool, so they keep no turn or index. Calling
		/// this with the current count does nothing.
		/// </summary>
		private void ReleaseActionEntries(int startingIndex = 0)
		{
			int count = allEntryActions.Count;
			if (startingIndex != count)
			{
				for (int i = startingIndex; i < count; i++)
				{
					DiplomaticScreen_HistoryEntryAction entryAction = allEntryActions.Data[i];
					if (entryAction != null)
					{
						entryAction.Unbind();
						entryActionPool.ReleaseItem(entryAction);
					}
				}
				allEntryActions.RemoveRange(startingIndex, count - startingIndex);
			}
		}

		/// <summary>
		/// Turn headers work the same way as action rows, and null slots left by AddTurnEntry are
		/// removed as well.
		/// </summary>
		private void ReleaseTurnEntries(int startingIndex = 0)
		{
			int count = allEntryTurns.Count;
			if (startingIndex != count)
			{
				for (int i = startingIndex; i < count; i++)
				{
					DiplomaticScreen_HistoryEntryTurn entryTurn = allEntryTurns.Data[i];
					if (entryTurn != null)
					{
						entryTurn.Unbind();
						entryTurnPool.ReleaseItem(entryTurn);
					}
				}
				allEntryTurns.RemoveRange(startingIndex, count - startingIndex);
			}
		}

		/// <summary>
		/// Forces a rebind, because GodMode changes the text but not the empires or the entry
		/// count.
		/// </summary>
		private void GodMode_Toggled(bool isGodMode)
		{
			Refresh(force: true);
		}

		private void CloseButton_LeftClick(IUIButton source)
		{
			Hide();
		}
	}
}

/*
 * Drives the map cursor for one selected army: it asks the pathfinding controller, asynchronously,
 * what the army would do at the hovered tile, stores that answer in LastArmyActionParam, and draws
 * the path, the move area and a delayed battle preview from it. A left click runs
 * ValidateCurrentAction, which either posts the matching order or first opens a confirmation modal
 * for war, siege break or trade destruction. Accepting a modal records the condition in
 * conditionAlreadyMet and re-enters SendOrderOrOpenModal until no unconfirmed condition is left.
 * freezeCurrentAction blocks new hover requests from the click until the order ticket completes or
 * the modal is cancelled. A partial unit selection, kept as a prefix of SelectedUnits, turns moves
 * into split orders.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Input;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI;
using static Cyrotor.Mercury.UI.Utils;
using UnityEngine;
using Cyrotor.IO;
using Transition = Cyrotor.Mercury.Simulation.TransitionFlags;

namespace Cyrotor.Mercury.Presentation
{
	/// <summary>
	/// Abstract base for army cursors; subclasses override the virtual feedback and activation
	/// hooks, and a plain ArmyCursor is treated differently when going back after an order.
	/// </summary>
	public abstract class BaseArmyCursor : Cursor
	{
		/// <summary>
		/// Latest answer from the action-at-position request; order building, feedback drawing and
		/// validation all read this one struct.
		/// </summary>
		public BaseArmyCursor.ArmyActionParam LastArmyActionParam;
		/// <summary>
		/// Set when a click arrives while a request is still pending, so that the completion
		/// handler validates once the answer is in.
		/// </summary>
		public bool ValidateActionOnCompletion;
		/// <summary>
		/// At most one action-at-position request is tracked; a newer request cancels the previous
		/// one and stale completions are dismissed.
		/// </summary>
		private ArmyActionAtAsyncOperation currentArmyActionAtOperation;
		private MessageModalWindow.Message destroyTradeMessage;
		private MessageModalWindow.Message breakSiegeMessage;
		private MessageModalWindow.Message declareWarMessage;
		/// <summary>
		/// Completion callbacks are built once in InitializeActionDelegates and reused for every
		/// request, so no new delegate is created per hover.
		/// </summary>
		private Action orderTicketUponCompletion;
		private Action<RequestAsyncOperation> armyActionAtUponCompletion;
		/// <summary>
		/// Remembered so that RefreshAsyncRequestDynamicPathfindingFeedback can repeat the last
		/// request with the same forced action and penultimate tile.
		/// </summary>
		private PathArmyAction lastForcedPathArmyAction;
		private ReachableTileAsyncOperation currentReachableTileOperation;
		private AStarAsyncOperation currentPathfindingOperation;
		/// <summary>
		/// Movement ratio last seen in the army snapshot; the move area is re-requested only when
		/// the ratio changes, and StopReachableTilesFeedback resets it to zero so the next non-zero
		/// ratio asks again.
		/// </summary>
		private FixedPoint lastMovementRatio;
		/// <summary>
		/// Id of the preview shown for the hovered target; zero means none, and
		/// LockBattlePreviewFeedback moves it into lockedBattlePreviewId.
		/// </summary>
		private uint battlePreviewId;
		/// <summary>
		/// Seconds left before Update creates a battle preview; zero or below means no preview is
		/// pending.
		/// </summary>
		private float battlePreviewRequestTimer;
		private Action<RequestAsyncOperation> updateReachableTilesFeedbackUponCompletion;
		/// <summary>
		/// True from the moment an order is being sent or a modal is open until the ticket
		/// completes or the modal is cancelled; while set, hover requests and validation do
		/// nothing.
		/// </summary>
		private bool freezeCurrentAction;
		/// <summary>
		/// Preview kept on screen while an order is in flight; it is hidden if the order fails and
		/// forgotten if it succeeds.
		/// </summary>
		private uint lockedBattlePreviewId;
		/// <summary>
		/// Number of meaningful entries at the start of SelectedUnits; zero means the whole army
		/// acts.
		/// </summary>
		public int SelectedUnitCount;
		/// <summary>
		/// Fixed buffer of unit GUIDs with 16 slots from the constructor; only the first
		/// SelectedUnitCount entries count.
		/// </summary>
		public SimulationEntityGUID[] SelectedUnits;
		/// <summary>
		/// True only while the snapshot army belongs to the local empire; OnClick validates only
		/// when it is set.
		/// </summary>
		public bool CanSendOrder;
		protected PostOrderTicket orderTicket;
		private SimulationEntityGUID selectedArmyGuid;
		private PresentationArmy selectedPresentationArmy;
		private PresentationUnit selectedPresentationUnit;
		private bool selectedArmyIsMoving;
		/// <summary>
		/// Confirmation flags the player has already accepted for the pending order, so each modal
		/// is shown only once per click; cleared when the order is sent or a modal is cancelled.
		/// </summary>
		private Cyrotor.Mercury.Interop.PathArmyActionConditionFlags conditionAlreadyMet;
		private ulong lastArmyActionToFocusGUID;
		private ITouchService touchService;
		/// <summary>
		/// Reused buffers for modal descriptions; they are cleared after each ToString so the next
		/// message starts empty.
		/// </summary>
		private StringBuilder workingStringBuilder = new StringBuilder(4096);
		private StringBuilder secondWorkingStringBuilder = new StringBuilder(4096);
		/// <summary>
		/// Penultimate tile passed to the last request, kept for refresh; -1 means none.
		/// </summary>
		private int lastPenultimateTileIndex = -1;
		public bool ShowMouseCursorWindow = true;
		/// <summary>
		/// Hexagons currently marked as move area, kept so that HideReachableTiles can unmark
		/// exactly those.
		/// </summary>
		private List<OffsetCoords> tilesInMoveArea = new List<OffsetCoords>();
		/// <summary>
		/// Tile the cursor came from when it entered a tile holding another entity; reset to -1 on
		/// every position change.
		/// </summary>
		protected int penultimateTileIndexCandidate = -1;
		/// <summary>
		/// Static, so it is raised for every army cursor after each current action request
		/// completes.
		/// </summary>
		public static event Action OnMove;
		public event Action<SimulationEntityGUID> SelectedEntityChanged;

		/// <summary>
		/// Fixes the selection capacity at 16 and builds the cached callbacks and modal messages
		/// before any request can complete.
		/// </summary>
		public BaseArmyCursor()
		{
			this.SelectedUnits = new SimulationEntityGUID[16];
			this.InitializeActionDelegates();
		}

		/// <summary>
		/// Appends one war-declaration line for the given empire, starting on a new line when the
		/// builder already holds text. If that empire has vassals, the count passed is vassals plus
		/// one (2 vassals gives 3.0); if it is itself a vassal, the liege's summary supplies the
		/// name and count instead; otherwise the single-empire text is used.
		/// </summary>
		public static void FillDeclarWarDescription(StringBuilder stringBuilder, int otherEmpireIndex)
		{
			if (stringBuilder.Length > 0)
			{
				stringBuilder.AppendString("\n");
			}
			string empireName = GameUtils.GetEmpireName(otherEmpireIndex, EmpireColor.Hud, false, false);
			// Indexed by the other empire's index into the local empire's relation summaries, so
			// otherEmpireIndex must lie within that array.
			DiplomaticRelationSummaryInfo otherDiplomaticRelationSummaryInfo = Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[otherEmpireIndex];
			if (otherDiplomaticRelationSummaryInfo.OtherEmpireVassalsCount > 0)
			{
				stringBuilder.AppendString(TextUtils.Localize("%ModalConfirmDeclareWarAndOrderLiege", empireName, (float)(otherDiplomaticRelationSummaryInfo.OtherEmpireVassalsCount + 1)));
			}
			else if (otherDiplomaticRelationSummaryInfo.OtherEmpireLiegeIndex >= 0)
			{
				DiplomaticRelationSummaryInfo diplomaticRelationSummaryInfo = Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[otherDiplomaticRelationSummaryInfo.OtherEmpireLiegeIndex];
				stringBuilder.AppendString(TextUtils.Localize("%ModalConfirmDeclareWarAndOrderLiege", GameUtils.GetEmpireName(diplomaticRelationSummaryInfo.OtherEmpireIndex, EmpireColor.Hud, false, false), (float)(diplomaticRelationSummaryInfo.OtherEmpireVassalsCount + 1)));
			}
			else
			{
				stringBuilder.AppendString(TextUtils.Localize("%ModalConfirmDeclareWarAndOrderEmpire", empireName, false));
			}
		}

		/// <summary>
		/// Builds the text for ransacking a trade road: entries at or above NumberOfMajorEmpires
		/// are skipped, the local empire adds its own allied-route line, and the other major
		/// empires are joined with ", " into empireStringBuilder. For affected [0, 3, 7] with local
		/// empire 0 and five majors, the result is the allied line, a newline, then the other-route
		/// line naming empire 3; empire 7 is dropped.
		/// </summary>
		public static void FillDestroyTrade(StringBuilder stringBuilder, StringBuilder empireStringBuilder, int[] affectedEmpires, int numberOfAffectedEmpires)
		{
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			bool isLocalEmpireAffected = false;
			int listedEmpireCount = 0;
			for (int i = 0; i < numberOfAffectedEmpires; i++)
			{
				int affectedEmpireIndex = affectedEmpires[i];
				if (affectedEmpireIndex < Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires)
				{
					if (affectedEmpireIndex == empireIndex)
					{
						isLocalEmpireAffected = true;
					}
					else
					{
						// The separator goes before every listed name except the first, so no
						// trailing comma is left.
						if (listedEmpireCount > 0)
						{
							empireStringBuilder.AppendString(", ");
						}
						listedEmpireCount++;
						empireStringBuilder.AppendString(GameUtils.GetEmpireName(affectedEmpireIndex, EmpireColor.Hud, false, false));
					}
				}
			}
			if (isLocalEmpireAffected)
			{
				stringBuilder.AppendString(TextUtils.Localize("%ModalConfirmRansackAlliedTradeRoadContent", false));
				stringBuilder.AppendString("\n");
			}
			// Appended even when no other empire was listed, in which case the name argument is an
			// empty string.
			stringBuilder.AppendString(TextUtils.Localize("%ModalConfirmRansackOtherTradeRoadContent", empireStringBuilder.ToString(), false));
		}

		public bool HasAnyBattlePreview
		{
			get
			{
				// True while a preview is shown for the hovered target or a locked one is kept for
				// an order in flight.
				return this.battlePreviewId > 0U || this.lockedBattlePreviewId != 0U;
			}
		}

		public SimulationEntityGUID EntityGUID
		{
			get
			{
				return this.selectedArmyGuid;
			}
		}

		/// <summary>
		/// Resolved from the service registry on first access and cached; if the lookup yields
		/// null, it is retried on the next access.
		/// </summary>
		protected ITouchService TouchService
		{
			get
			{
				if (this.touchService == null)
				{
					this.touchService = Cyrotor.Framework.Services.GetService<ITouchService>();
				}
				return this.touchService;
			}
		}

		protected PresentationArmy SelectedPresentationArmy
		{
			get
			{
				return this.selectedPresentationArmy;
			}
		}

		/// <summary>
		/// Unit count from the army cursor snapshot, or zero when the snapshot is disabled,
		/// describes another army or has no unit info, so comparisons with SelectedUnitCount are
		/// only meaningful once the snapshot matches this army.
		/// </summary>
		protected int UnitCount
		{
			get
			{
				if (!Snapshots.ArmyCursorSnapshot.Enabled || Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID != this.selectedArmyGuid || Snapshots.ArmyCursorSnapshot.PresentationData.UnitInfo == null)
				{
					return 0;
				}
				return Snapshots.ArmyCursorSnapshot.PresentationData.UnitInfo.Length;
			}
		}

		/// <summary>
		/// Repeats the last action request with the forced action and penultimate tile it used, for
		/// example after the army stops moving.
		/// </summary>
		public virtual void RefreshAsyncRequestDynamicPathfindingFeedback()
		{
			this.AsyncRequestDynamicPathfindingFeedback(this.lastForcedPathArmyAction, this.lastPenultimateTileIndex);
		}

		/// <summary>
		/// Starts a new asynchronous query for what the selected units would do at the cursor tile;
		/// ArmyActionAt_UponCompletion handles the answer through the cached delegate.
		/// </summary>
		protected void AsyncRequestDynamicPathfindingFeedback(PathArmyAction forcedPathArmyAction = PathArmyAction.None, int penultimateTileIndex = -1)
		{
			// Does nothing while a finger is dragging on a touch screen, so panning the map sends
			// no requests.
			if (this.TouchService != null && this.TouchService.IsTouchActive && this.TouchService.IsFingerDragging)
			{
				return;
			}
			// While an order or modal is pending, the stored answer must not change under it.
			if (this.freezeCurrentAction)
			{
				return;
			}
			// Cancelling the older request makes the newest hover the only one whose answer is
			// applied.
			if (this.currentArmyActionAtOperation != null)
			{
				this.currentArmyActionAtOperation.Cancel();
				this.currentArmyActionAtOperation = null;
			}
			// Until the answer arrives the action is marked impossible with no action, so reading
			// the struct in between never shows the previous tile's action.
			this.LastArmyActionParam.ArmyActionFailureFlags = ArmyActionFailureFlags.Impossible;
			this.LastArmyActionParam.ArmyActionAtPosition = PathArmyAction.None;
			int queriedUnitCount = this.SelectedUnitCount;
			// With no explicit unit selection the query is made for every unit of the army, e.g. 6
			// for a six-unit army.
			if (queriedUnitCount == 0)
			{
				queriedUnitCount = this.SelectedPresentationArmy.ArmyInfo.NumberOfUnits;
			}
			this.lastForcedPathArmyAction = forcedPathArmyAction;
			this.lastPenultimateTileIndex = penultimateTileIndex;
			this.currentArmyActionAtOperation = Presentation.PresentationPathfindingController.GetArmyActionAt(this.selectedArmyGuid, this.SelectedUnits, queriedUnitCount, this.worldPosition.ToTileIndex(), forcedPathArmyAction, penultimateTileIndex);
			this.currentArmyActionAtOperation.UponCompletion(this.armyActionAtUponCompletion);
			// The preview from the previous tile is removed at once; a new one can only come after
			// this request completes and the delay runs out.
			this.StopBattlePreviewFeedback();
		}

		/// <summary>
		/// Copies the finished request into LastArmyActionParam, redraws or hides the feedback, and
		/// then runs any validation deferred by a click.
		/// </summary>
		protected virtual void ArmyActionAt_UponCompletion(RequestAsyncOperation operation)
		{
			// A completion from a replaced request is only dismissed, so an old answer cannot
			// overwrite a newer one.
			if (this.currentArmyActionAtOperation != operation)
			{
				operation.Dismiss();
				return;
			}
			this.LastArmyActionParam.TargetedEntityGuid = this.currentArmyActionAtOperation.ArmyActionAtRequest.TargetGUID;
			this.LastArmyActionParam.PathArmyActionConditionFlags = this.currentArmyActionAtOperation.ArmyActionAtRequest.PathActionConditionFlags;
			this.LastArmyActionParam.PathArmyActionFailureFlags = this.currentArmyActionAtOperation.ArmyActionAtRequest.PathActionFailureFlags;
			this.LastArmyActionParam.ArmyActionFailureFlags = this.currentArmyActionAtOperation.ArmyActionAtRequest.ArmyActionFailureFlags;
			this.LastArmyActionParam.AirportFailureFlags = this.currentArmyActionAtOperation.ArmyActionAtRequest.AvailableAirportFailureFlags;
			this.LastArmyActionParam.BattleReinforcementFailureFlags = this.currentArmyActionAtOperation.ArmyActionAtRequest.BattleReinforcementFailureFlags;
			// For an unreachable target the path, action and all indexes are reset (indexes to -1,
			// ransack count to 0) and the drawn path is hidden.
			if ((this.LastArmyActionParam.PathArmyActionFailureFlags & PathArmyActionFailureFlags.TargetUnreachable) != PathArmyActionFailureFlags.None)
			{
				this.LastArmyActionParam.PathToMousePosition.Clear();
				this.LastArmyActionParam.ArmyActionAtPosition = PathArmyAction.None;
				this.LastArmyActionParam.TargetedEmpireIndex = -1;
				this.LastArmyActionParam.DestinationOwnerEmpireIndex = -1;
				this.LastArmyActionParam.TargetedTileIndex = -1;
				this.LastArmyActionParam.RansackNumberOfTargetedEmpire = 0;
				this.StopDynamicPathfindingFeedback();
			}
			else
			{
				this.currentArmyActionAtOperation.ArmyActionAtRequest.PathToTarget.CopyTo(ref this.LastArmyActionParam.PathToMousePosition);
				this.LastArmyActionParam.ArmyActionAtPosition = this.currentArmyActionAtOperation.ArmyActionAtRequest.PathArmyActionAtPosition;
				this.LastArmyActionParam.TargetedEmpireIndex = this.currentArmyActionAtOperation.ArmyActionAtRequest.TargetEmpireIndex;
				this.LastArmyActionParam.DestinationOwnerEmpireIndex = this.currentArmyActionAtOperation.ArmyActionAtRequest.DestinationEmpireIndex;
				this.LastArmyActionParam.TargetedTileIndex = this.currentArmyActionAtOperation.ArmyActionAtRequest.TargetTileIndex;
				this.LastArmyActionParam.RansackNumberOfTargetedEmpire = this.currentArmyActionAtOperation.ArmyActionAtRequest.RansackNumberOfTargetedEmpire;
				// The ransack array is created once, sized from the first answer's array, and
				// reused for every later answer.
				if (this.LastArmyActionParam.RansackTargetedEmpireIndexes == null)
				{
					this.LastArmyActionParam.RansackTargetedEmpireIndexes = new int[this.currentArmyActionAtOperation.ArmyActionAtRequest.RansackTargetedEmpireIndexes.Length];
				}
				Array.Copy(this.currentArmyActionAtOperation.ArmyActionAtRequest.RansackTargetedEmpireIndexes, this.LastArmyActionParam.RansackTargetedEmpireIndexes, this.currentArmyActionAtOperation.ArmyActionAtRequest.RansackTargetedEmpireIndexes.Length);
				this.UpdateDynamicPathfindingFeedback();
			}
			// The operation is dismissed and the field cleared before validating, because
			// ValidateCurrentAction defers again while this field is non-null.
			this.currentArmyActionAtOperation.Dismiss();
			this.currentArmyActionAtOperation = null;
			// Runs at most once per deferral; the flag is cleared after validating.
			if (this.ValidateActionOnCompletion)
			{
				this.ValidateCurrentAction();
				this.ValidateActionOnCompletion = false;
			}
			Action onMove = BaseArmyCursor.OnMove;
			if (onMove == null)
			{
				return;
			}
			onMove();
		}

		/// <summary>
		/// Checks the stored answer when the player clicks; any failure plays the tired voice and
		/// sends nothing, and success plays the action sound and sends the order or opens a modal.
		/// </summary>
		protected virtual void ValidateCurrentAction()
		{
			if (this.SelectedPresentationArmy == null)
			{
				return;
			}
			// A click during a pending request is deferred until ArmyActionAt_UponCompletion has
			// the answer.
			if (this.currentArmyActionAtOperation != null)
			{
				this.ValidateActionOnCompletion = true;
				return;
			}
			if (this.freezeCurrentAction)
			{
				return;
			}
			if (this.LastArmyActionParam.PathToMousePosition.ResultStatus != PathResultStatus.TargetInvalid && this.LastArmyActionParam.ArmyActionAtPosition != PathArmyAction.Fly && (this.LastArmyActionParam.PathToMousePosition.ResultStatus != PathResultStatus.OriginAndTargetInvalid || (this.LastArmyActionParam.ArmyActionAtPosition != PathArmyAction.Move && this.LastArmyActionParam.ArmyActionAtPosition != PathArmyAction.Attack && this.LastArmyActionParam.ArmyActionAtPosition != PathArmyAction.Siege)))
			{
				this.CurrentActionFailed_PlayAudio();
				return;
			}
			// Unavailable and None are never sent as orders.
			if (this.LastArmyActionParam.ArmyActionAtPosition == PathArmyAction.Unavailable || this.LastArmyActionParam.ArmyActionAtPosition == PathArmyAction.None)
			{
				this.CurrentActionFailed_PlayAudio();
				return;
			}
			// Any failure flag of the four kinds blocks the order, even when an action was found.
			if (this.LastArmyActionParam.PathArmyActionFailureFlags != PathArmyActionFailureFlags.None || this.LastArmyActionParam.ArmyActionFailureFlags != ArmyActionFailureFlags.None || this.LastArmyActionParam.AirportFailureFlags != AvailableAirportFailureFlags.None || this.LastArmyActionParam.BattleReinforcementFailureFlags != BattleReinforcementFailureFlags.None)
			{
				this.CurrentActionFailed_PlayAudio();
				return;
			}
			this.CurrentActionValidated_PlayAudio();
			this.SendOrderOrOpenModal();
		}

		/// <summary>
		/// Creates the cached completion delegates and the three confirmation messages; all three
		/// share one cancel handler that unfreezes the cursor and forgets accepted conditions.
		/// </summary>
		private void InitializeActionDelegates()
		{
			this.armyActionAtUponCompletion = new Action<RequestAsyncOperation>(this.ArmyActionAt_UponCompletion);
			this.orderTicketUponCompletion = new Action(this.OrderTicket_UponCompletion);
			this.updateReachableTilesFeedbackUponCompletion = new Action<RequestAsyncOperation>(this.UpdateReachableTilesFeedbackUponAsyncOperationCompletion);
			Func<bool> item = new Func<bool>(this.MessageModalWindow_CancelModal);
			// Its description is filled in SendOrderOrOpenModal from FillDestroyTrade just before
			// it is shown.
			this.destroyTradeMessage = new MessageModalWindow.Message
			{
				Title = "%ModalConfirmRansackAlliedTradeRoadTitle",
				Description = string.Empty,
				Buttons = new MessageBoxButton.Data[]
				{
					new MessageBoxButton.Data(MessageBox.Choice.Cancel, item, true),
					new MessageBoxButton.Data(MessageBox.Choice.Ok, new Func<bool>(this.MessageModalWindow_AcceptDestroyTradeOrder), false)
				}
			};
			this.breakSiegeMessage = new MessageModalWindow.Message
			{
				Title = "%BreakSiegeWarningTitle",
				Description = "%BreakSiegeWarningDescription",
				Buttons = new MessageBoxButton.Data[]
				{
					new MessageBoxButton.Data(MessageBox.Choice.No, item, true),
					new MessageBoxButton.Data(MessageBox.Choice.Yes, new Func<bool>(this.MessageModalWindow_AcceptBreakSiege), false)
				}
			};
			// Its description is filled in SendOrderOrOpenModal from the targeted and destination
			// empires just before it is shown.
			this.declareWarMessage = new MessageModalWindow.Message
			{
				Title = "%ModalConfirmDeclareWarAndOrderTitle",
				Description = string.Empty,
				Buttons = new MessageBoxButton.Data[]
				{
					new MessageBoxButton.Data(MessageBox.Choice.No, item, true),
					new MessageBoxButton.Data(MessageBox.Choice.Yes, new Func<bool>(this.MessageModalWindow_AcceptDeclareWarAndPostOrder), false)
				}
			};
		}

		/// <summary>
		/// Chooses the order builder for the stored action; Attack and Siege share one builder, and
		/// an unhandled action logs an error and returns null.
		/// </summary>
		private Order CreateOrderFromCurrentAction()
		{
			switch (this.LastArmyActionParam.ArmyActionAtPosition)
			{
			case PathArmyAction.Move:
				return this.GetMoveOrder(this.LastArmyActionParam.PathToMousePosition);
			case PathArmyAction.Attack:
			case PathArmyAction.Siege:
				return this.GetAttackOrder(ref this.LastArmyActionParam.PathToMousePosition, this.LastArmyActionParam.TargetedEntityGuid);
			case PathArmyAction.TransferUnit:
				return this.GetTransferUnitOrder(ref this.LastArmyActionParam.PathToMousePosition, this.LastArmyActionParam.TargetedEntityGuid);
			case PathArmyAction.JoinBattle:
				return this.GetJoinBattleOrder(ref this.LastArmyActionParam.PathToMousePosition, this.LastArmyActionParam.TargetedEntityGuid);
			case PathArmyAction.SettleCampCursor:
				return this.GetSettleCampOrder(ref this.LastArmyActionParam.PathToMousePosition);
			case PathArmyAction.SettleCityCursor:
				return this.GetSettleCityOrder(ref this.LastArmyActionParam.PathToMousePosition);
			case PathArmyAction.AdvancedCityDeployCursor:
				return this.GetUseSettlerOrder(ref this.LastArmyActionParam.PathToMousePosition);
			case PathArmyAction.Ransack:
				return this.GetRansackOrder(ref this.LastArmyActionParam.PathToMousePosition);
			case PathArmyAction.CutForest:
				return this.GetCutForestOrder(ref this.LastArmyActionParam.PathToMousePosition);
			case PathArmyAction.Fly:
				return this.GetFlyOrder(this.LastArmyActionParam.TargetedTileIndex);
			case PathArmyAction.StealTerritory:
				return this.GetStealTerritoryOrder(this.LastArmyActionParam.PathToMousePosition);
			}
			Diagnostics.LogError(string.Format("PathArmyAction not handled : {0}", this.LastArmyActionParam.ArmyActionAtPosition));
			return null;
		}

		/// <summary>
		/// Decorates the last entries of the rendered path for the given action: the final entry
		/// gets the action icon and, for some actions, a curved arrowed line style. Move and None
		/// leave the path as drawn, and a failed action always shows the failed icon.
		/// </summary>
		protected static void ApplyActionToCurrentVisualPath(PathArmyAction armyAction, ref AStarResults path, bool isSuccessful)
		{
			if (armyAction == PathArmyAction.Move || armyAction == PathArmyAction.None)
			{
				return;
			}
			// With fewer than one or two visual entries these indexes go negative and the matching
			// step below is skipped.
			int targetInfoIndex = Presentation.PresentationPathfindRenderingController.VisualInfoCount - 1;
			int penultimateInfoIndex = Presentation.PresentationPathfindRenderingController.VisualInfoCount - 2;
			bool isCombatAction = false;
			PresentationPathfindRenderingController.LineStyleFlags lineStyleFlags = PresentationPathfindRenderingController.LineStyleFlags.None;
			PresentationPathfindRenderingController.IconType iconType = PresentationPathfindRenderingController.IconType.None;
			PresentationPathfindRenderingController.IconType penultimateIconType = PresentationPathfindRenderingController.IconType.None;
			switch (armyAction)
			{
			case PathArmyAction.Attack:
				iconType = PresentationPathfindRenderingController.IconType.Attack;
				lineStyleFlags = (PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Dotted | PresentationPathfindRenderingController.LineStyleFlags.Arrow);
				penultimateIconType = PresentationPathfindRenderingController.IconType.None;
				isCombatAction = true;
				break;
			case PathArmyAction.Siege:
				iconType = PresentationPathfindRenderingController.IconType.Siege;
				lineStyleFlags = (PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Dotted | PresentationPathfindRenderingController.LineStyleFlags.Arrow);
				penultimateIconType = PresentationPathfindRenderingController.IconType.None;
				isCombatAction = true;
				break;
			case PathArmyAction.SettleCampCursor:
				iconType = PresentationPathfindRenderingController.IconType.SettleCamp;
				penultimateIconType = PresentationPathfindRenderingController.IconType.None;
				break;
			case PathArmyAction.SettleCityCursor:
				iconType = PresentationPathfindRenderingController.IconType.SettleCapital;
				penultimateIconType = PresentationPathfindRenderingController.IconType.None;
				break;
			case PathArmyAction.TransferUnit:
				iconType = PresentationPathfindRenderingController.IconType.Transfert;
				lineStyleFlags = (PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Dotted | PresentationPathfindRenderingController.LineStyleFlags.Arrow);
				penultimateIconType = PresentationPathfindRenderingController.IconType.None;
				break;
			case PathArmyAction.Ransack:
				iconType = PresentationPathfindRenderingController.IconType.Ransack;
				penultimateIconType = PresentationPathfindRenderingController.IconType.None;
				break;
			case PathArmyAction.CutForest:
				iconType = PresentationPathfindRenderingController.IconType.CutForest;
				penultimateIconType = PresentationPathfindRenderingController.IconType.None;
				break;
			case PathArmyAction.JoinBattle:
				iconType = PresentationPathfindRenderingController.IconType.BattleMove;
				lineStyleFlags = (PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Arrow);
				penultimateIconType = PresentationPathfindRenderingController.IconType.None;
				isCombatAction = true;
				break;
			case PathArmyAction.Unavailable:
				iconType = PresentationPathfindRenderingController.IconType.ActionFailed;
				penultimateIconType = PresentationPathfindRenderingController.IconType.None;
				break;
			case PathArmyAction.StealTerritory:
				iconType = PresentationPathfindRenderingController.IconType.Ransack;
				penultimateIconType = PresentationPathfindRenderingController.IconType.None;
				break;
			}
			if (!isSuccessful)
			{
				iconType = PresentationPathfindRenderingController.IconType.ActionFailed;
			}
			if (targetInfoIndex >= 0)
			{
				ref PresentationPathfindRenderingController.PathfindVisualInfo targetVisualInfo = ref Presentation.PresentationPathfindRenderingController.PathFindVisualInfos[targetInfoIndex];
				targetVisualInfo.IconType = iconType;
				targetVisualInfo.IconOnLine = false;
				// The line style is replaced only for actions that set one, so settling, ransack
				// and similar keep the path's own style.
				if (lineStyleFlags != PresentationPathfindRenderingController.LineStyleFlags.None)
				{
					targetVisualInfo.LineStyle = lineStyleFlags;
				}
				// Attack, Siege and JoinBattle mark the target as reached in one turn when the
				// path has at most one step, or when its second-to-last step has Turn below 2. For
				// three steps whose step 1 has Turn 1, TurnToReach becomes 1; with Turn 3 the
				// rendered values are left alone.
				if (isCombatAction)
				{
					bool isReachedOnFirstTurn = false;
					int stepCount = path.StepCount;
					if (isSuccessful)
					{
						if (stepCount <= 1)
						{
							isReachedOnFirstTurn = true;
						}
						else
						{
							isReachedOnFirstTurn = (path.Steps[path.StepCount - 2].Turn < 2);
						}
					}
					if (isReachedOnFirstTurn)
					{
						targetVisualInfo.TurnToReach = 1;
						targetVisualInfo.SecondLineTurnToReach = 1;
					}
				}
			}
			if (penultimateInfoIndex >= 0)
			{
				bool hasPenultimateIcon = penultimateIconType != PresentationPathfindRenderingController.IconType.None;
				if (hasPenultimateIcon)
				{
					ref PresentationPathfindRenderingController.PathfindVisualInfo penultimateVisualInfo = ref Presentation.PresentationPathfindRenderingController.PathFindVisualInfos[penultimateInfoIndex];
					penultimateVisualInfo.IconType = penultimateIconType;
					penultimateVisualInfo.IconOnLine = false;
				}
			}
		}

		/// <summary>
		/// Redraws the path preview from the stored answer: it schedules the battle preview first,
		/// hides the path when it is empty or an attack has no valid target, fills the visual path,
		/// applies the action decoration and marks a split for a partial selection.
		/// </summary>
		protected virtual void UpdateDynamicPathfindingFeedback()
		{
			this.UpdateBattlePreviewFeedback();
			if (this.LastArmyActionParam.PathToMousePosition.StepCount == 0)
			{
				Presentation.PresentationPathfindRenderingController.HidePath();
				return;
			}
			if (this.LastArmyActionParam.ArmyActionAtPosition == PathArmyAction.Attack || this.LastArmyActionParam.ArmyActionAtPosition == PathArmyAction.Siege)
			{
				if (!this.LastArmyActionParam.TargetedEntityGuid.IsValid)
				{
					Presentation.PresentationPathfindRenderingController.HidePath();
					return;
				}
			}
			Presentation.PresentationPathfindRenderingController.FillVisualPathForPreview(this.SelectedPresentationArmy, ref this.LastArmyActionParam.PathToMousePosition, PathfindType.AllPlayerController);
			bool hasNoFailure = this.LastArmyActionParam.PathArmyActionFailureFlags == PathArmyActionFailureFlags.None && this.LastArmyActionParam.ArmyActionFailureFlags == ArmyActionFailureFlags.None && this.LastArmyActionParam.AirportFailureFlags == AvailableAirportFailureFlags.None && this.LastArmyActionParam.BattleReinforcementFailureFlags == BattleReinforcementFailureFlags.None;
			// A partial selection has some units chosen but not all, e.g. 2 of 5; zero selected
			// means the whole army moves.
			bool isPartialSelection = this.SelectedUnitCount != this.UnitCount && this.SelectedUnitCount > 0;
			BaseArmyCursor.ApplyActionToCurrentVisualPath(this.LastArmyActionParam.ArmyActionAtPosition, ref this.LastArmyActionParam.PathToMousePosition, hasNoFailure);
			if (isPartialSelection)
			{
				bool canSelectionDoAction = (this.LastArmyActionParam.PathArmyActionFailureFlags & PathArmyActionFailureFlags.NoSettlerInSelectedForces) == PathArmyActionFailureFlags.None && (this.LastArmyActionParam.ArmyActionFailureFlags & ArmyActionFailureFlags.TargetTransformInvalid) == ArmyActionFailureFlags.None;
				// The split marker is drawn on visual entry 1 for multi-step paths, plain moves
				// and failed selections; a one-step action by a capable selection is left
				// undecorated.
				if (this.LastArmyActionParam.PathToMousePosition.StepCount > 1 || this.LastArmyActionParam.ArmyActionAtPosition == PathArmyAction.Move || this.LastArmyActionParam.ArmyActionAtPosition == PathArmyAction.None || !canSelectionDoAction)
				{
					ref PresentationPathfindRenderingController.PathfindVisualInfo splitVisualInfo = ref Presentation.PresentationPathfindRenderingController.PathFindVisualInfos[1];
					if (canSelectionDoAction)
					{
						// Split when the chosen units can perform the action, forbidden-move when
						// they lack a settler or the target transform is invalid.
						splitVisualInfo.IconType = PresentationPathfindRenderingController.IconType.Split;
					}
					else
					{
						splitVisualInfo.IconType = PresentationPathfindRenderingController.IconType.ForbiddenMove;
					}
					splitVisualInfo.LineStyle = (PresentationPathfindRenderingController.LineStyleFlags.Curved | PresentationPathfindRenderingController.LineStyleFlags.Dotted | PresentationPathfindRenderingController.LineStyleFlags.Arrow);
					splitVisualInfo.IconOnLine = false;
				}
			}
			// Pushes all visual-info changes made above to the renderer in one call.
			Presentation.PresentationPathfindRenderingController.UpdateVisualPath();
		}

		/// <summary>
		/// Cancels the pending action request, the move area and the path with its preview
		/// together, as used when the cursor is deactivated.
		/// </summary>
		protected void StopFeedbacks()
		{
			if (this.currentArmyActionAtOperation != null)
			{
				this.currentArmyActionAtOperation.Cancel();
				this.currentArmyActionAtOperation = null;
			}
			this.StopReachableTilesFeedback();
			this.StopDynamicPathfindingFeedback();
		}

		protected virtual void StopDynamicPathfindingFeedback()
		{
			Presentation.PresentationPathfindRenderingController.HidePath();
			this.StopBattlePreviewFeedback();
		}

		/// <summary>
		/// Keeps the current preview on screen while an order is in flight by handing it to the
		/// controller as locked; a previously locked preview is hidden first so only one stays
		/// locked.
		/// </summary>
		protected void LockBattlePreviewFeedback()
		{
			if (this.battlePreviewId > 0U)
			{
				if (this.lockedBattlePreviewId > 0U)
				{
					Presentation.PresentationBattlePreviewController.HidePresentationBattlePreview(this.lockedBattlePreviewId);
					this.lockedBattlePreviewId = 0U;
				}
				Presentation.PresentationBattlePreviewController.LockPresentationBattlePreview(this.battlePreviewId);
				this.lockedBattlePreviewId = this.battlePreviewId;
				this.battlePreviewId = 0U;
			}
		}

		/// <summary>
		/// Hides the hovered preview, drops unbound previews, and zeroes the timer so Update will
		/// not create one later.
		/// </summary>
		protected void StopBattlePreviewFeedback()
		{
			if (this.battlePreviewId > 0U)
			{
				Presentation.PresentationBattlePreviewController.HidePresentationBattlePreview(this.battlePreviewId);
				this.battlePreviewId = 0U;
			}
			Presentation.PresentationBattlePreviewController.ClearAllUnboundPreview();
			this.battlePreviewRequestTimer = 0f;
		}

		/// <summary>
		/// Cancels any pending move-area request, unmarks the tiles and resets the remembered
		/// movement ratio.
		/// </summary>
		protected void StopReachableTilesFeedback()
		{
			if (this.currentReachableTileOperation != null)
			{
				this.currentReachableTileOperation.Cancel();
				this.currentReachableTileOperation = null;
			}
			this.HideReachableTiles();
			this.lastMovementRatio = FixedPoint.Zero;
		}

		/// <summary>
		/// The tile list is cleared even when no feedback provider exists, so it never refers to
		/// stale markings.
		/// </summary>
		private void HideReachableTiles()
		{
			if (Presentation.WorldMapFeedbackProvider != null)
			{
				int count = this.tilesInMoveArea.Count;
				for (int i = 0; i < count; i++)
				{
					Presentation.WorldMapFeedbackProvider.SetMoveArea(this.tilesInMoveArea[i], false);
				}
			}
			this.tilesInMoveArea.Clear();
		}

		/// <summary>
		/// Cancels an earlier move-area request before starting a new one for the selected army.
		/// </summary>
		private void AsyncRequestReachableTilesFeedback()
		{
			if (this.currentReachableTileOperation != null)
			{
				this.currentReachableTileOperation.Cancel();
			}
			this.currentReachableTileOperation = Presentation.PresentationPathfindingController.GetReachableTilesFor(this.selectedArmyGuid, 1);
			this.currentReachableTileOperation.UponCompletion(this.updateReachableTilesFeedbackUponCompletion);
		}

		/// <summary>
		/// Replaces the old move area with the result: it unmarks previous tiles, then marks each
		/// reachable tile and records its hexagon so it can be unmarked later.
		/// </summary>
		private void UpdateReachableTilesFeedbackUponAsyncOperationCompletion(RequestAsyncOperation operation)
		{
			ReachableResults reachableTileResults = this.currentReachableTileOperation.Request.ReachableTileResults;
			this.currentReachableTileOperation = null;
			this.HideReachableTiles();
			for (int i = 0; i < reachableTileResults.NumberOfTiles; i++)
			{
				OffsetCoords hexagonOffsetFromTileIndex = WorldPosition.GetHexagonOffsetFromTileIndex(reachableTileResults.ReachableTileIndexes[i]);
				Presentation.WorldMapFeedbackProvider.SetMoveArea(hexagonOffsetFromTileIndex, true);
				this.tilesInMoveArea.Add(hexagonOffsetFromTileIndex);
			}
		}

		/// <summary>
		/// Arms the delayed battle preview only for a valid, failure-free Attack or Siege on a
		/// non-empty path while the army stands still and has no running go-to action; Update
		/// creates the preview when the delay runs out.
		/// </summary>
		private void UpdateBattlePreviewFeedback()
		{
			this.StopBattlePreviewFeedback();
			if (this.selectedArmyIsMoving)
			{
				return;
			}
			int goToActionInfoIndex = Snapshots.ArmyCursorSnapshot.PresentationData.GoToActionInfoIndex;
			if (goToActionInfoIndex > 0)
			{
				Interop.ActionStatus actionStatus = Snapshots.GameSnapshot.PresentationData.ArmyGoToActionInfo[goToActionInfoIndex].ActionStatus;
				if (actionStatus == Interop.ActionStatus.Running)
				{
					return;
				}
			}
			if (this.LastArmyActionParam.PathToMousePosition.StepCount == 0)
			{
				return;
			}
			if (this.LastArmyActionParam.ArmyActionAtPosition != PathArmyAction.Attack && this.LastArmyActionParam.ArmyActionAtPosition != PathArmyAction.Siege)
			{
				return;
			}
			if (!this.LastArmyActionParam.TargetedEntityGuid.IsValid)
			{
				return;
			}
			if (this.LastArmyActionParam.ArmyActionFailureFlags != ArmyActionFailureFlags.None || this.LastArmyActionParam.PathArmyActionFailureFlags != PathArmyActionFailureFlags.None)
			{
				return;
			}
			PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(this.LastArmyActionParam.TargetedEntityGuid);
			PresentationDistrict district = Presentation.PresentationEntityFactoryController.GetDistrict(this.LastArmyActionParam.TargetedEntityGuid);
			// The target may have vanished since the request; a warning is logged and no preview
			// is scheduled.
			if (army == null && district == null)
			{
				Diagnostics.LogWarning(string.Format("UpdateBattlePreviewFeedback cannot proceed ; targetEntity #{0} is now invalid", this.LastArmyActionParam.TargetedEntityGuid));
				return;
			}
			this.battlePreviewRequestTimer = Presentation.PresentationBattlePreviewController.BattlePreviewRequestDelay;
		}

		/// <summary>
		/// Plays the cursor click sound for the validated action; TransferUnit, JoinBattle and
		/// unlisted actions stay silent.
		/// </summary>
		private void CurrentActionValidated_PlayAudio()
		{
			switch (this.LastArmyActionParam.ArmyActionAtPosition)
			{
			case PathArmyAction.Move:
				SendAudioEvent(AudioEvents.MoveArmyCursorClick);
				return;
			case PathArmyAction.Attack:
				SendAudioEvent(AudioEvents.AttackArmyCursorClick);
				return;
			case PathArmyAction.Siege:
				SendAudioEvent(AudioEvents.SiegeCityCursorClick);
				return;
			case PathArmyAction.TransferUnit:
			case PathArmyAction.JoinBattle:
				break;
			case PathArmyAction.SettleCampCursor:
				SendAudioEvent(AudioEvents.CampSettlementCursorClick);
				return;
			case PathArmyAction.SettleCityCursor:
				SendAudioEvent(AudioEvents.FirstCitySettlementCursorClick);
				return;
			case PathArmyAction.AdvancedCityDeployCursor:
				SendAudioEvent(AudioEvents.AdvancedCitySettlementCursorClick);
				return;
			case PathArmyAction.Ransack:
				SendAudioEvent(AudioEvents.RansackCursorClick);
				return;
			case PathArmyAction.CutForest:
				SendAudioEvent(AudioEvents.CutForestCursorClick);
				break;
			default:
				return;
			}
		}

		/// <summary>
		/// Plays the army's voice line for the order just sent; a Move whose path contains any step
		/// with the Move transition flag uses the attempt line instead of the plain one.
		/// </summary>
		private void CurrentActionOrderSent_PlayUnitVoice()
		{
			switch (this.LastArmyActionParam.ArmyActionAtPosition)
			{
			case PathArmyAction.Move:
			{
				bool hasMoveTransition = false;
				int i = 0;
				while (i < this.LastArmyActionParam.PathToMousePosition.StepCount)
				{
					hasMoveTransition |= ((this.LastArmyActionParam.PathToMousePosition.Steps[i].Transition & Transition.Move) > Transition.None);
					i++;
				}
				if (hasMoveTransition)
				{
					this.selectedPresentationArmy.PlayUnitVoice(UnitVoiceKey.OnMoveTry);
					return;
				}
				this.selectedPresentationArmy.PlayUnitVoice(UnitVoiceKey.OnMove);
				return;
			}
			case PathArmyAction.Attack:
				this.selectedPresentationArmy.PlayUnitVoice(UnitVoiceKey.OnAttack);
				return;
			case PathArmyAction.Siege:
				this.selectedPresentationArmy.PlayUnitVoice(UnitVoiceKey.OnSiegeMove);
				return;
			case PathArmyAction.CutForest:
				this.selectedPresentationArmy.PlayUnitVoice(UnitVoiceKey.OnForestCut);
				return;
			case PathArmyAction.SettleCityCursor:
			case PathArmyAction.AdvancedCityDeployCursor:
				this.selectedPresentationArmy.PlayUnitVoice(UnitVoiceKey.OnMoveToSettle);
				return;
			case PathArmyAction.SettleCampCursor:
				this.selectedPresentationArmy.PlayUnitVoice(UnitVoiceKey.OnMoveToSettleAsCapital);
				return;
			case PathArmyAction.Ransack:
				this.selectedPresentationArmy.PlayUnitVoice(UnitVoiceKey.OnRansackTry);
				return;
			}
		}

		/// <summary>
		/// Played for every refused click, whatever the reason.
		/// </summary>
		private void CurrentActionFailed_PlayAudio()
		{
			this.selectedPresentationArmy.PlayUnitVoice(UnitVoiceKey.Tired);
		}

		/// <summary>
		/// Tells the tutorial about the order: any path longer than one step counts as an army
		/// move, attacks and sieges may map to a target-specific completion, and settling counts as
		/// settling.
		/// </summary>
		private void CurrentActionOrderSent_NotifyTutorial()
		{
			if (this.LastArmyActionParam.PathToMousePosition.StepCount > 1)
			{
				Cyrotor.Mercury.Presentation.PresentationTutorialController presentationTutorialController = Presentation.PresentationTutorialController;
				if (presentationTutorialController != null)
				{
					presentationTutorialController.OnCompletionActionCallback(TutorialCompletionActionType.MoveArmy, this.SelectedPresentationArmy.SimulationEntityGuid, true);
				}
			}
			switch (this.LastArmyActionParam.ArmyActionAtPosition)
			{
			case PathArmyAction.Attack:
			case PathArmyAction.Siege:
			{
				TutorialCompletionActionType value;
				if (TutorialHelper.TryGetCompletionActionOnArmyAttack(this.LastArmyActionParam.TargetedEntityGuid, out value))
				{
					Cyrotor.Mercury.Presentation.PresentationTutorialController tutorialController = Presentation.PresentationTutorialController;
					if (tutorialController != null)
					{
						tutorialController.OnCompletionActionCallback(value, this.SelectedPresentationArmy.SimulationEntityGuid, true);
					}
				}
				break;
			}
			case PathArmyAction.SettleCampCursor:
			case PathArmyAction.SettleCityCursor:
				Presentation.PresentationTutorialController.OnCompletionActionCallback(TutorialCompletionActionType.SettleArmyCursor, this.selectedArmyGuid, true);
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Freezes the cursor, then walks the confirmation conditions in the order war, siege
		/// break, trade destruction; the first one required but not yet accepted opens its modal
		/// and returns. Once none is left it plays feedback, locks the preview, builds and posts
		/// the order, and tracks the ticket until OrderTicket_UponCompletion unfreezes the cursor.
		/// </summary>
		private void SendOrderOrOpenModal()
		{
			this.freezeCurrentAction = true;
			if (this.LastArmyActionParam.PathArmyActionConditionFlags != PathArmyActionConditionFlags.None)
			{
				// The war modal is skipped when the game rules forbid declaring war or the targets
				// are not warring; then the later conditions are checked and the order may go out
				// without a declaration.
				if ((this.LastArmyActionParam.PathArmyActionConditionFlags & PathArmyActionConditionFlags.AlreadyAtWarAccepted) != PathArmyActionConditionFlags.None && (this.conditionAlreadyMet & PathArmyActionConditionFlags.AlreadyAtWarAccepted) == PathArmyActionConditionFlags.None && (this.LastArmyActionParam.PathArmyActionFailureFlags & PathArmyActionFailureFlags.GameRulesForbidDeclareWar) == PathArmyActionFailureFlags.None && (this.LastArmyActionParam.PathArmyActionFailureFlags & PathArmyActionFailureFlags.GameRulesForbiddenOrNotWarring) == PathArmyActionFailureFlags.None)
				{
					this.workingStringBuilder.AppendString(TextUtils.Localize("%ModalConfirmDeclareWarAndOrderDescription", false));
					if (this.LastArmyActionParam.TargetedEmpireIndex >= 0)
					{
						BaseArmyCursor.FillDeclarWarDescription(this.workingStringBuilder, this.LastArmyActionParam.TargetedEmpireIndex);
					}
					// A destination owner that differs from the targeted empire gets its own line,
					// which FillDeclarWarDescription starts on a new line.
					if (this.LastArmyActionParam.DestinationOwnerEmpireIndex >= 0 && this.LastArmyActionParam.DestinationOwnerEmpireIndex != this.LastArmyActionParam.TargetedEmpireIndex)
					{
						BaseArmyCursor.FillDeclarWarDescription(this.workingStringBuilder, this.LastArmyActionParam.DestinationOwnerEmpireIndex);
					}
					this.declareWarMessage.Description = this.workingStringBuilder.ToString();
					this.workingStringBuilder.Clear();
					MessageModalWindow.ShowMessage(ref this.declareWarMessage);
					return;
				}
				if ((this.LastArmyActionParam.PathArmyActionConditionFlags & PathArmyActionConditionFlags.SiegeBreakAccepted) != PathArmyActionConditionFlags.None && (this.conditionAlreadyMet & PathArmyActionConditionFlags.SiegeBreakAccepted) == PathArmyActionConditionFlags.None)
				{
					MessageModalWindow.ShowMessage(ref this.breakSiegeMessage);
					return;
				}
				if ((this.LastArmyActionParam.PathArmyActionConditionFlags & PathArmyActionConditionFlags.RansackDestroyAccepted) != PathArmyActionConditionFlags.None && (this.conditionAlreadyMet & PathArmyActionConditionFlags.RansackDestroyAccepted) == PathArmyActionConditionFlags.None)
				{
					BaseArmyCursor.FillDestroyTrade(this.workingStringBuilder, this.secondWorkingStringBuilder, this.LastArmyActionParam.RansackTargetedEmpireIndexes, this.LastArmyActionParam.RansackNumberOfTargetedEmpire);
					this.destroyTradeMessage.Description = this.workingStringBuilder.ToString();
					this.workingStringBuilder.Clear();
					this.secondWorkingStringBuilder.Clear();
					MessageModalWindow.ShowMessage(ref this.destroyTradeMessage);
					return;
				}
			}
			this.CurrentActionOrderSent_PlayUnitVoice();
			this.CurrentActionOrderSent_NotifyTutorial();
			// Called before posting so the preview for this target stays visible while the order
			// is in flight.
			this.LockBattlePreviewFeedback();
			Order order = this.CreateOrderFromCurrentAction();
			this.orderTicket = SandboxManager.PostAndTrackOrder(order);
			this.orderTicket.UponCompletion(this.orderTicketUponCompletion);
			// Accepted conditions apply to this one order only; the next click asks again.
			this.conditionAlreadyMet = PathArmyActionConditionFlags.None;
			// Any subclass other than ArmyCursor leaves this cursor right after sending.
			if (!(this is ArmyCursor))
			{
				this.Back();
			}
		}

		/// <summary>
		/// Ends the freeze started by SendOrderOrOpenModal. On failure or a missing ticket the
		/// locked preview is hidden; on success the locked id is forgotten, the tutorial is told
		/// about go-to, split and transfer orders, and a selection within a multi-unit army is
		/// cleared.
		/// </summary>
		private void OrderTicket_UponCompletion()
		{
			this.freezeCurrentAction = false;
			if (this.orderTicket == null || this.orderTicket.Result != PostOrderResponse.Success)
			{
				if (this.lockedBattlePreviewId > 0U)
				{
					Presentation.PresentationBattlePreviewController.HidePresentationBattlePreview(this.lockedBattlePreviewId);
					this.lockedBattlePreviewId = 0U;
				}
				this.orderTicket = null;
				return;
			}
			this.lockedBattlePreviewId = 0U;
			OrderGoTo orderGoTo = this.orderTicket.Billet as OrderGoTo;
			if (orderGoTo != null)
			{
				Cyrotor.Mercury.Presentation.PresentationTutorialController presentationTutorialController = Presentation.PresentationTutorialController;
				if (presentationTutorialController != null)
				{
					presentationTutorialController.OnCompletionActionCallback(TutorialCompletionActionType.MoveArmy, orderGoTo.SimulationEntityGUID, true);
				}
			}
			OrderSplitArmy orderSplitArmy = this.orderTicket.Billet as OrderSplitArmy;
			if (orderSplitArmy != null)
			{
				Cyrotor.Mercury.Presentation.PresentationTutorialController tutorialController = Presentation.PresentationTutorialController;
				if (tutorialController != null)
				{
					tutorialController.OnCompletionActionCallback(TutorialCompletionActionType.SplitArmy, orderSplitArmy.ArmySimulationEntityGUID, true);
				}
			}
			OrderSplitAndGoTo orderSplitAndGoTo = this.orderTicket.Billet as OrderSplitAndGoTo;
			if (orderSplitAndGoTo != null)
			{
				Cyrotor.Mercury.Presentation.PresentationTutorialController tutorialController = Presentation.PresentationTutorialController;
				if (tutorialController != null)
				{
					tutorialController.OnCompletionActionCallback(TutorialCompletionActionType.SplitArmy, orderSplitAndGoTo.SimulationEntityGUID, true);
				}
			}
			OrderTransferUnits orderTransferUnits = this.orderTicket.Billet as OrderTransferUnits;
			if (orderTransferUnits != null)
			{
				Cyrotor.Mercury.Presentation.PresentationTutorialController tutorialController = Presentation.PresentationTutorialController;
				if (tutorialController != null)
				{
					tutorialController.OnCompletionActionCallback(TutorialCompletionActionType.MergeArmy, orderTransferUnits.SourceArmyGUID, true);
				}
			}
			if (this.UnitCount > 1)
			{
				this.UnselectAll(true);
			}
			this.orderTicket = null;
		}

		/// <summary>
		/// Switches to the battle report cursor when a finished attack go-to action belongs to this
		/// army; any other status, army or action type is ignored.
		/// </summary>
		private void HandleFinishedGoToActionIFN(ref ArmyGoToActionInfo armyGoToActionInfo)
		{
			if (armyGoToActionInfo.ActionStatus != Interop.ActionStatus.Finished)
			{
				return;
			}
			if (armyGoToActionInfo.ActionArmy != this.selectedArmyGuid)
			{
				return;
			}
			switch (armyGoToActionInfo.ActionType)
			{
			case ArmyGoToActionType.AttackOrder:
				Presentation.PresentationCursorController.ChangeToBattleReportCursor(armyGoToActionInfo.ActionTarget);
				return;
			default:
				return;
			}
		}

		/// <summary>
		/// Posts a war declaration against the diplomatic group leader of the targeted empire and
		/// of the destination owner, where each index is valid, then marks war as accepted and
		/// re-enters SendOrderOrOpenModal to check the remaining conditions.
		/// </summary>
		private bool MessageModalWindow_AcceptDeclareWarAndPostOrder()
		{
			this.LockBattlePreviewFeedback();
			if (this.LastArmyActionParam.TargetedEmpireIndex >= 0)
			{
				SandboxManager.PostOrder(new OrderDeclareAnyWar
				{
					OtherEmpireIndex = Snapshots.DiplomaticSnapshot.PresentationData.GetDiplomaticGroupLeaderEmpireIndex(this.LastArmyActionParam.TargetedEmpireIndex)
				});
			}
			if (this.LastArmyActionParam.DestinationOwnerEmpireIndex >= 0)
			{
				SandboxManager.PostOrder(new OrderDeclareAnyWar
				{
					OtherEmpireIndex = Snapshots.DiplomaticSnapshot.PresentationData.GetDiplomaticGroupLeaderEmpireIndex(this.LastArmyActionParam.DestinationOwnerEmpireIndex)
				});
			}
			this.conditionAlreadyMet |= PathArmyActionConditionFlags.AlreadyAtWarAccepted;
			this.SendOrderOrOpenModal();
			return true;
		}

		/// <summary>
		/// Marks trade destruction as accepted and resumes the send sequence, which may still show
		/// no further modal and post the order.
		/// </summary>
		private bool MessageModalWindow_AcceptDestroyTradeOrder()
		{
			this.conditionAlreadyMet |= PathArmyActionConditionFlags.RansackDestroyAccepted;
			this.SendOrderOrOpenModal();
			return true;
		}

		/// <summary>
		/// Marks breaking the siege as accepted and resumes the send sequence.
		/// </summary>
		private bool MessageModalWindow_AcceptBreakSiege()
		{
			this.conditionAlreadyMet |= PathArmyActionConditionFlags.SiegeBreakAccepted;
			this.SendOrderOrOpenModal();
			return true;
		}

		/// <summary>
		/// Shared by the three modals: unfreezes the cursor and forgets accepted conditions, so no
		/// order is sent and the next click starts over.
		/// </summary>
		private bool MessageModalWindow_CancelModal()
		{
			this.freezeCurrentAction = false;
			this.conditionAlreadyMet = PathArmyActionConditionFlags.None;
			return true;
		}

		/// <summary>
		/// The focus request is acknowledged before the lookup, so it is consumed even when the
		/// army cannot be found or zoomed to.
		/// </summary>
		private bool TryFocusOnNewlySplitArmy()
		{
			SimulationEntityGUID lastArmyToFocus = Snapshots.ArmyCursorSnapshot.PresentationData.LastArmyToFocus;
			Snapshots.ArmyCursorSnapshot.AcknowledgeFocus();
			int index;
			if (!Snapshots.GameSnapshot.PresentationData.TryGetIndexForArmy((ulong)lastArmyToFocus, out index))
			{
				return false;
			}
			if (!ArmyScreen.TryZoomAndSelectArmy(index))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// For paths of more than one step, a partial selection splits off and moves the chosen
		/// units, otherwise the whole army goes. For a single step, a partial selection splits in
		/// place on the tile of step 0, otherwise a go-to is still issued.
		/// </summary>
		protected Order GetMoveOrder(AStarResults astarResults)
		{
			if (astarResults.StepCount > 1)
			{
				if (this.SelectedUnitCount != this.UnitCount && this.SelectedUnitCount > 0)
				{
					// Copied to an array of exactly SelectedUnitCount entries because
					// SelectedUnits always has 16 slots.
					SimulationEntityGUID[] selectedUnitGuids = new SimulationEntityGUID[this.SelectedUnitCount];
					Array.Copy(this.SelectedUnits, selectedUnitGuids, this.SelectedUnitCount);
					return new OrderSplitAndGoTo(Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, ref astarResults, selectedUnitGuids);
				}
				return new OrderGoTo(Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, ref astarResults);
			}
			else
			{
				if (this.SelectedUnitCount != this.UnitCount && this.SelectedUnitCount > 0)
				{
					SimulationEntityGUID[] selectedUnitGuids = new SimulationEntityGUID[this.SelectedUnitCount];
					Array.Copy(this.SelectedUnits, selectedUnitGuids, this.SelectedUnitCount);
					int tileIndex = astarResults.Steps[0].TileIndex;
					return new OrderSplitArmy(Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, new WorldPosition(tileIndex), selectedUnitGuids);
				}
				return new OrderGoTo(Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, ref astarResults);
			}
		}

		/// <summary>
		/// Returns null when the target is this army itself; otherwise the chosen units transfer
		/// directly when at most one step separates them, or first walk the path and then merge.
		/// </summary>
		protected Order GetTransferUnitOrder(ref AStarResults path, SimulationEntityGUID targetGuid)
		{
			if (targetGuid == this.EntityGUID)
			{
				return null;
			}
			SimulationEntityGUID[] selectedUnitGuids = new SimulationEntityGUID[this.SelectedUnitCount];
			Array.Copy(this.SelectedUnits, selectedUnitGuids, this.SelectedUnitCount);
			SimulationEntityGUID entityGUID = this.EntityGUID;
			if (path.StepCount <= 1)
			{
				return new OrderTransferUnits(entityGUID, targetGuid, selectedUnitGuids);
			}
			return new OrderGoToAndMerge(entityGUID, ref path, targetGuid, selectedUnitGuids);
		}

		/// <summary>
		/// A one-step path starts the battle at once, with auto-resolve read from the registry
		/// (false when unset); longer paths walk first and then start the battle.
		/// </summary>
		protected Order GetAttackOrder(ref AStarResults path, SimulationEntityGUID targetGUID)
		{
			if (path.StepCount == 1)
			{
				return new OrderCreateBattle(Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, targetGUID)
				{
					UseAutoResolve = Cyrotor.Framework.Application.Registry.GetValue<bool>(Registers.EnableBattleAutoResolve, false)
				};
			}
			return new OrderGoToAndCreateBattle(Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, ref path, targetGUID);
		}

		protected Order GetJoinBattleOrder(ref AStarResults path, SimulationEntityGUID battleGuid)
		{
			return new OrderGoToAndJoinBattle(Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, ref path, battleGuid);
		}

		/// <summary>
		/// With an empty path the army ransacks the cursor tile in place; otherwise it walks and
		/// ransacks at the end.
		/// </summary>
		protected Order GetRansackOrder(ref AStarResults path)
		{
			if (path.StepCount < 1)
			{
				return new OrderRansack(this.EntityGUID, this.worldPosition.ToTileIndex(), false);
			}
			return new OrderGoToAndRansack(this.EntityGUID, ref path);
		}

		/// <summary>
		/// With an empty path the army cuts forest where it stands; otherwise it walks there first.
		/// </summary>
		protected Order GetCutForestOrder(ref AStarResults path)
		{
			if (path.StepCount < 1)
			{
				return new OrderCutForest
				{
					ArmyGUID = this.EntityGUID,
					StopAction = false
				};
			}
			return new OrderGoToAndCutForest(this.EntityGUID, ref path);
		}

		/// <summary>
		/// Fly ignores the path and uses only the target tile stored with the answer.
		/// </summary>
		protected Order GetFlyOrder(int tileIndex)
		{
			return new OrderUseAirport(this.EntityGUID, tileIndex);
		}

		/// <summary>
		/// With an empty path the army converts into a city where it stands; the path variant
		/// passes true to mark a city rather than a camp.
		/// </summary>
		protected Order GetSettleCityOrder(ref AStarResults path)
		{
			if (path.StepCount < 1)
			{
				return new OrderArmyConvertToCity
				{
					ArmyGUID = this.EntityGUID
				};
			}
			return new OrderGoToAndSettle(this.EntityGUID, ref path, true);
		}

		/// <summary>
		/// Same split as GetSettleCityOrder, but the path variant passes false for a camp.
		/// </summary>
		protected Order GetSettleCampOrder(ref AStarResults path)
		{
			if (path.StepCount < 1)
			{
				return new OrderArmySettle
				{
					ArmyGUID = this.EntityGUID
				};
			}
			return new OrderGoToAndSettle(this.EntityGUID, ref path, false);
		}

		/// <summary>
		/// Needs a settler among the selected units, or among all units when none is selected;
		/// without one it logs a warning and returns null.
		/// </summary>
		protected Order GetUseSettlerOrder(ref AStarResults path)
		{
			int settlerUnitInfoIndex;
			if (!this.TryFindAnySettlerUnitInfoIndex(out settlerUnitInfoIndex))
			{
				Diagnostics.LogWarning(string.Format("Army '{0}' has no Settler but SettlementPlacementCursor was started in AdvancedCity mode.", this.EntityGUID));
				return null;
			}
			SimulationEntityGUID simulationEntityGUID = Snapshots.ArmyCursorSnapshot.PresentationData.UnitInfo[settlerUnitInfoIndex].SimulationEntityGUID;
			if (path.StepCount < 1)
			{
				return new OrderUseSettlerAbility
				{
					ArmyGUID = this.EntityGUID,
					UnitGUID = simulationEntityGUID
				};
			}
			return new OrderGoToAndUseSettlerAbility(this.EntityGUID, ref path, simulationEntityGUID);
		}

		/// <summary>
		/// With an empty path the army's territory-stealing action is toggled in place; otherwise
		/// it walks there first.
		/// </summary>
		private Order GetStealTerritoryOrder(AStarResults path)
		{
			if (path.StepCount < 1)
			{
				return new OrderToggleArmyStealTerritoryAction(this.EntityGUID);
			}
			return new OrderGoToAndStealTerritory(this.EntityGUID, ref path);
		}

		/// <summary>
		/// Grows the caller's array to at least SelectedUnitCount entries and fills it from the
		/// selection; the out count tells the caller how many entries are meaningful.
		/// </summary>
		public void FillSelectedUnits(ref SimulationEntityGUID[] refSelectedUnits, out int outSelectedUnitCount)
		{
			outSelectedUnitCount = this.SelectedUnitCount;
			if (refSelectedUnits.Length < this.SelectedUnitCount)
			{
				Array.Resize<SimulationEntityGUID>(ref refSelectedUnits, this.SelectedUnitCount);
			}
			this.SelectedUnits.CopyTo(ref refSelectedUnits, 0);
		}

		public bool IsSelected(SimulationEntityGUID unitGuid)
		{
			for (int i = 0; i < this.SelectedUnitCount; i++)
			{
				if (this.SelectedUnits[i] == unitGuid)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Selects every unit listed in the army snapshot, in snapshot order, and restarts the
		/// snapshot with that selection; with a mismatched snapshot UnitCount is zero and the
		/// selection becomes empty.
		/// </summary>
		public void SelectAll()
		{
			this.SelectedUnitCount = this.UnitCount;
			for (int i = 0; i < this.SelectedUnitCount; i++)
			{
				this.SelectedUnits[i] = Snapshots.ArmyCursorSnapshot.PresentationData.UnitInfo[i].SimulationEntityGUID;
			}
			Snapshots.ArmyCursorSnapshot.Start(this.EntityGUID, this.SelectedUnits, this.SelectedUnitCount);
		}

		/// <summary>
		/// Appends a unit unless already selected, then restarts the snapshot with the new
		/// selection.
		/// </summary>
		public void SelectUnit(SimulationEntityGUID unitGuid)
		{
			for (int i = 0; i < this.SelectedUnitCount; i++)
			{
				if (this.SelectedUnits[i] == unitGuid)
				{
					return;
				}
			}
			this.SelectedUnits[this.SelectedUnitCount] = unitGuid;
			this.SelectedUnitCount++;
			Snapshots.ArmyCursorSnapshot.Start(this.EntityGUID, this.SelectedUnits, this.SelectedUnitCount);
		}

		/// <summary>
		/// Clears the old entries, then copies the first unitCount GUIDs in their given order.
		/// </summary>
		public void SelectUnits(SimulationEntityGUID[] unitGUIDs, int unitCount)
		{
			for (int i = 0; i < this.SelectedUnitCount; i++)
			{
				this.SelectedUnits[i] = SimulationEntityGUID.Zero;
			}
			this.SelectedUnitCount = 0;
			for (int j = 0; j < unitCount; j++)
			{
				this.SelectedUnits[this.SelectedUnitCount] = unitGUIDs[j];
				this.SelectedUnitCount++;
			}
			Snapshots.ArmyCursorSnapshot.Start(this.EntityGUID, this.SelectedUnits, this.SelectedUnitCount);
		}

		/// <summary>
		/// Restarts the snapshot with no selection only if something was selected; passing false
		/// keeps the cursor active, as DeactivateCursor does.
		/// </summary>
		public void UnselectAll(bool goBackToBaseCursor = true)
		{
			if (this.SelectedUnitCount > 0)
			{
				for (int i = 0; i < this.SelectedUnitCount; i++)
				{
					this.SelectedUnits[i] = SimulationEntityGUID.Zero;
				}
				this.SelectedUnitCount = 0;
				Snapshots.ArmyCursorSnapshot.Start(this.EntityGUID, null, 0);
			}
			if (goBackToBaseCursor)
			{
				this.GoBackToBaseCursorIfNoSelectedUnits();
			}
		}

		/// <summary>
		/// Removes by swapping the last selected entry into the freed slot, so order is not kept:
		/// removing A from [A, B, C] leaves [C, B].
		/// </summary>
		public void UnselectUnit(SimulationEntityGUID unitGuid)
		{
			for (int i = 0; i < this.SelectedUnitCount; i++)
			{
				if (this.SelectedUnits[i] == unitGuid)
				{
					int lastSelectedIndex = this.SelectedUnitCount - 1;
					this.SelectedUnits[i] = this.SelectedUnits[lastSelectedIndex];
					this.SelectedUnits[lastSelectedIndex] = SimulationEntityGUID.Zero;
					this.SelectedUnitCount--;
					Snapshots.ArmyCursorSnapshot.Start(this.EntityGUID, this.SelectedUnits, this.SelectedUnitCount);
					break;
				}
			}
			// Runs even when the unit was not found, so an empty selection may still send the
			// cursor back.
			this.GoBackToBaseCursorIfNoSelectedUnits();
		}

		/// <summary>
		/// Acts on whichever cursor is current, not necessarily this one; an ArmyCursor stays
		/// active with no selected units.
		/// </summary>
		private void GoBackToBaseCursorIfNoSelectedUnits()
		{
			Cursor currentCursor = Presentation.PresentationCursorController.CurrentCursor;
			if (!(currentCursor is ArmyCursor) && this.SelectedUnitCount <= 0)
			{
				currentCursor.Back();
			}
		}

		/// <summary>
		/// Subscribes to snapshot changes before ActivateCursor starts the snapshot, then keeps
		/// orders disabled until the first snapshot update confirms ownership.
		/// </summary>
		public sealed override void Activate(SimulationEntityGUID simulationEntityGuid)
		{
			Snapshots.ArmyCursorSnapshot.PresentationDataChanged += this.ArmyCursorSnapshot_PresentationDataChanged;
			this.ShowMouseCursorWindow = true;
			this.ActivateCursor(simulationEntityGuid);
			this.CanSendOrder = false;
			this.isMouseCovered = false;
		}

		/// <summary>
		/// Tears down in reverse: selection and feedback first, then the subscription and the
		/// snapshots.
		/// </summary>
		public sealed override void Deactivate()
		{
			this.DeactivateCursor();
			Snapshots.ArmyCursorSnapshot.PresentationDataChanged -= this.ArmyCursorSnapshot_PresentationDataChanged;
			Snapshots.ArmyCursorSnapshot.Stop();
			Snapshots.MinorPatronageSnapshot.Stop(MinorPatronageSnapshot.ActivationFlags.ImperialPanel);
		}

		/// <summary>
		/// A left click with orders allowed validates the current action; any other click goes to
		/// the base cursor.
		/// </summary>
		public override void OnClick(MouseButton mouseButton)
		{
			if (this.CanSendOrder && mouseButton == MouseButton.Left)
			{
				this.ValidateCurrentAction();
				return;
			}
			base.OnClick(mouseButton);
		}

		/// <summary>
		/// Switching to the same army does nothing; otherwise the cursor is fully deactivated and
		/// reactivated, and listeners are told the new army.
		/// </summary>
		public virtual void ChangeEntity(SimulationEntityGUID armyGuid)
		{
			if (armyGuid != this.selectedArmyGuid)
			{
				this.DeactivateCursor();
				this.ActivateCursor(armyGuid);
				Action<SimulationEntityGUID> selectedEntityChanged = this.SelectedEntityChanged;
				if (selectedEntityChanged == null)
				{
					return;
				}
				selectedEntityChanged(armyGuid);
			}
		}

		/// <summary>
		/// Debug panel showing the cursor state and the selected army's path node indexes, with a
		/// button to refresh pawn visibility.
		/// </summary>
		public override void OnDraw()
		{
			base.OnDraw();
			GUILayout.Label(string.Format("CanSendOrder: {0}", this.CanSendOrder), Array.Empty<GUILayoutOption>());
			GUILayout.Label(string.Format("SelectedArmyGUID: {0}", this.selectedArmyGuid), Array.Empty<GUILayoutOption>());
			GUILayout.Label(string.Format("LastArmyActionAtPosition: {0}", this.LastArmyActionParam.ArmyActionAtPosition), Array.Empty<GUILayoutOption>());
			if (this.selectedPresentationArmy != null)
			{
				GUILayout.Label(string.Format("TileIndex: {0}({1}), ArmyInfo.TileIndex: {2} ({3})", new object[]
				{
					this.selectedPresentationArmy.TileIndex,
					this.SelectedPresentationArmy.WorldPosition,
					this.selectedPresentationArmy.ArmyInfo.TileIndex,
					new WorldPosition(this.selectedPresentationArmy.ArmyInfo.TileIndex)
				}), Array.Empty<GUILayoutOption>());
				GUILayout.Label(string.Format("PathNodeStartIndex: {0}\nPathNodeCurrentIndex: {1}\nPathNodeCancelIndex: {2}", this.selectedPresentationArmy.ArmyInfo.ArmyPathNodeStartIndex, this.selectedPresentationArmy.ArmyInfo.ArmyPathNodeCurrentIndex, this.selectedPresentationArmy.ArmyInfo.ArmyPathNodeCancelIndex), Array.Empty<GUILayoutOption>());
				if (GUILayout.Button("RefreshVisibility", "PopupWindow.Button", Array.Empty<GUILayoutOption>()))
				{
					this.selectedPresentationArmy.UpdatePawnsVisibility();
				}
			}
		}

		/// <summary>
		/// When the cursor enters a tile holding another valid entity, the tile it came from
		/// becomes the penultimate candidate, unless that is the army's own tile. Moving from tile
		/// 40 onto an enemy at 41 gives 40; coming from the army's tile gives -1.
		/// </summary>
		public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
		{
			base.OnPositionChanged(newPosition, oldPosition);
			this.penultimateTileIndexCandidate = -1;
			PresentationEntity validEntityUnderCursor = Presentation.PresentationCursorController.GetValidEntityUnderCursor();
			if (validEntityUnderCursor != null)
			{
				int tileIndex = oldPosition.ToTileIndex();
				if (this.EntityGUID != validEntityUnderCursor.SimulationEntityGuid && tileIndex != Snapshots.ArmyCursorSnapshot.PresentationData.TileIndex)
				{
					this.penultimateTileIndexCandidate = tileIndex;
				}
			}
		}

		/// <summary>
		/// Resolves the presentation army lazily if it was not spawned at activation, and counts
		/// the preview delay down each frame.
		/// </summary>
		public override void Update()
		{
			base.Update();
			if (this.selectedPresentationArmy == null)
			{
				this.SelectPresentationArmyIFP();
			}
			if (this.battlePreviewRequestTimer > 0f)
			{
				this.battlePreviewRequestTimer -= Time.deltaTime;
				if (this.battlePreviewRequestTimer <= 0f)
				{
					// A preview already shown is hidden before the new one replaces it, so only
					// one hovered preview exists.
					if (this.battlePreviewId > 0U)
					{
						Presentation.PresentationBattlePreviewController.HidePresentationBattlePreview(this.battlePreviewId);
					}
					this.battlePreviewId = Presentation.PresentationBattlePreviewController.CreatePresentationBattlePreview(this.selectedArmyGuid, this.LastArmyActionParam.TargetedEntityGuid, ref this.LastArmyActionParam.PathToMousePosition);
					this.battlePreviewRequestTimer = 0f;
				}
			}
		}

		/// <summary>
		/// Searches the selected units when any are selected, otherwise every unit in the snapshot,
		/// and returns the first settler's unit-info index, or -1 and false.
		/// </summary>
		public bool TryFindAnySettlerUnitInfoIndex(out int unitInfoIndex)
		{
			if (this.SelectedUnitCount > 0)
			{
				for (int i = 0; i < this.SelectedUnitCount; i++)
				{
					// A selected unit missing from the snapshot gives a negative index and is
					// skipped.
					int index = Snapshots.ArmyCursorSnapshot.PresentationData.IndexOfUnitInfo(this.SelectedUnits[i]);
					if (index >= 0 && Snapshots.ArmyCursorSnapshot.PresentationData.UnitInfo[index].IsSettler)
					{
						unitInfoIndex = index;
						return true;
					}
				}
			}
			else
			{
				int unitInfoCount = Snapshots.ArmyCursorSnapshot.PresentationData.UnitInfo.Length;
				for (int j = 0; j < unitInfoCount; j++)
				{
					if (Snapshots.ArmyCursorSnapshot.PresentationData.UnitInfo[j].IsSettler)
					{
						unitInfoIndex = j;
						return true;
					}
				}
			}
			unitInfoIndex = -1;
			return false;
		}

		public virtual void RefreshPathfindingFeedback()
		{
		}

		/// <summary>
		/// Binds the cursor to an army: stores its GUID, tries to resolve its presentation, starts
		/// the snapshots with no unit selection, resets the flags and moves the cursor to the
		/// highlighted position.
		/// </summary>
		protected virtual void ActivateCursor(SimulationEntityGUID armyGuid)
		{
			this.selectedArmyGuid = armyGuid;
			this.SelectPresentationArmyIFP();
			Snapshots.ArmyCursorSnapshot.Start(armyGuid, null, 0);
			Snapshots.AffinityPanelSnapshot.SelectArmy(armyGuid);
			GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			int indexForArmy = presentationData.GetIndexForArmy((ulong)armyGuid);
			// The army must be present in the game snapshot; its owner is the lending empire when
			// it is a mercenary, otherwise its own empire.
			ref ArmyInfo armyInfo = ref presentationData.ArmyInfo.Data[indexForArmy];
			int ownerEmpireIndex = (armyInfo.MercenaryIndex >= 0) ? presentationData.MercenaryInfo[armyInfo.MercenaryIndex].LenderEmpireIndex : armyInfo.EmpireIndex;
			// Minor-empire patronage data is started only when it has not been refreshed since it
			// last started.
			if (GameUtils.IsMinorEmpire(ownerEmpireIndex) && !Snapshots.MinorPatronageSnapshot.HasBeenRefreshedSinceStarted)
			{
				Snapshots.MinorPatronageSnapshot.Start(ownerEmpireIndex, MinorPatronageSnapshot.ActivationFlags.ImperialPanel);
			}
			this.CanSendOrder = false;
			this.isMouseCovered = false;
			this.selectedArmyIsMoving = false;
			this.worldPosition = (this.lastWorldPosition = Presentation.PresentationCursorController.CurrentHighlightedPosition);
			this.ActivateTutorialDomain();
		}

		protected override void ActivateTutorialDomain()
		{
			Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.Army, this.selectedArmyGuid);
		}

		/// <summary>
		/// Undoes ActivateCursor: selection is cleared without leaving the cursor, feedback is
		/// stopped while the army GUID is still set, then presentation hooks are removed and the
		/// GUID zeroed.
		/// </summary>
		protected virtual void DeactivateCursor()
		{
			this.worldPosition = (this.lastWorldPosition = WorldPosition.Invalid);
			this.UnselectAll(false);
			this.StopFeedbacks();
			this.UnselectPresentationArmyIFP();
			this.selectedArmyGuid = SimulationEntityGUID.Zero;
			Snapshots.AffinityPanelSnapshot.SelectArmy(SimulationEntityGUID.Zero);
			this.CanSendOrder = false;
			this.isMouseCovered = false;
			this.selectedArmyIsMoving = false;
		}

		protected void SendCancelArmyMovementOrder()
		{
			SandboxManager.PostOrder(new OrderCancelArmyMovement(this.SelectedPresentationArmy.SimulationEntityGuid));
		}

		/// <summary>
		/// Reacts to each army snapshot update: focus on a newly split army first, then handle a
		/// vanished army, a finished go-to action, units that left the army, order permission and
		/// the move area.
		/// </summary>
		protected virtual void ArmyCursorSnapshot_PresentationDataChanged()
		{
			ArmyCursorSnapshot.Data presentationData = Snapshots.ArmyCursorSnapshot.PresentationData;
			int goToActionInfoIndex = presentationData.GoToActionInfoIndex;
			if ((presentationData.FocusState & ArmyCursorSnapshot.Flags.FocusOn) != ArmyCursorSnapshot.Flags.None && this.TryFocusOnNewlySplitArmy())
			{
				return;
			}
			// The army no longer exists: after a finished battle preparation the cursor follows
			// the battle's target; with an order in flight it stays; otherwise it goes back.
			if (!presentationData.EntityGUID.IsValid)
			{
				if (goToActionInfoIndex >= 0)
				{
					ref ArmyGoToActionInfo goToActionInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyGoToActionInfo.Data[goToActionInfoIndex];
					if (goToActionInfo.ActionType == ArmyGoToActionType.PrepareBattle && goToActionInfo.ActionStatus == Interop.ActionStatus.Finished)
					{
						SimulationEntityGUID actionTarget = goToActionInfo.ActionTarget;
						this.ChangeEntity(actionTarget);
						return;
					}
				}
				if (this.orderTicket != null)
				{
					return;
				}
				this.Back();
				return;
			}
			if (goToActionInfoIndex >= 0)
			{
				ref ArmyGoToActionInfo currentGoToActionInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyGoToActionInfo.Data[goToActionInfoIndex];
				this.HandleFinishedGoToActionIFN(ref currentGoToActionInfo);
			}
			// An update for another army stops here, so selection and permissions only follow this
			// army's data.
			if (this.selectedArmyGuid != Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID)
			{
				return;
			}
			int selectedUnitCount = this.SelectedUnitCount;
			// Iterates backwards because UnselectUnit swaps the last entry into the removed slot;
			// that entry has then already been checked.
			for (int i = selectedUnitCount - 1; i >= 0; i--)
			{
				ref SimulationEntityGUID selectedUnitGuid = ref this.SelectedUnits[i];
				if (Snapshots.ArmyCursorSnapshot.PresentationData.IndexOfUnitInfo(selectedUnitGuid) < 0)
				{
					this.UnselectUnit(selectedUnitGuid);
				}
			}
			this.CanSendOrder = (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == Snapshots.ArmyCursorSnapshot.PresentationData.EmpireIndex);
			FixedPoint movementRatio = Snapshots.ArmyCursorSnapshot.PresentationData.MovementRatio;
			// Only a changed movement ratio triggers a new move-area request.
			if (this.lastMovementRatio != movementRatio)
			{
				this.lastMovementRatio = movementRatio;
				this.AsyncRequestReachableTilesFeedback();
			}
		}

		/// <summary>
		/// Takes the army only when it and its unit are spawned, marking it selected and hooking
		/// position and visibility changes; otherwise the field stays null and Update tries again.
		/// </summary>
		private void SelectPresentationArmyIFP()
		{
			PresentationArmy army = Presentation.PresentationEntityFactoryController.GetArmy(this.selectedArmyGuid);
			if (army != null && army.PresentationUnit != null)
			{
				this.selectedPresentationArmy = army;
				this.selectedPresentationArmy.PositionChanged += this.PresentationArmy_PositionChanged;
				this.selectedPresentationArmy.PresentationEntityFeedback.SetSelected(true, PresentationEntityFeedback.ActivationFlags.Presentation);
				this.selectedPresentationUnit = this.selectedPresentationArmy.PresentationUnit;
				this.selectedPresentationUnit.VisibilityChanged += this.PresentationUnit_VisibilityChanged;
			}
		}

		/// <summary>
		/// Reverses SelectPresentationArmyIFP, releasing the army and the unit separately since
		/// each may be set.
		/// </summary>
		private void UnselectPresentationArmyIFP()
		{
			if (this.selectedPresentationArmy != null)
			{
				this.selectedPresentationArmy.PresentationEntityFeedback.SetSelected(false, PresentationEntityFeedback.ActivationFlags.Presentation);
				this.selectedPresentationArmy.PositionChanged -= this.PresentationArmy_PositionChanged;
				this.selectedPresentationArmy = null;
			}
			if (this.selectedPresentationUnit != null)
			{
				this.selectedPresentationUnit.VisibilityChanged -= this.PresentationUnit_VisibilityChanged;
				this.selectedPresentationUnit = null;
			}
		}

		/// <summary>
		/// Leaves the cursor when the selected unit becomes invisible, unless the local empire owns
		/// it or rents it as a mercenary.
		/// </summary>
		private void PresentationUnit_VisibilityChanged(PresentationVisualStatus status)
		{
			if (this.selectedPresentationUnit == null)
			{
				return;
			}
			if (this.selectedPresentationUnit.IsVisible)
			{
				return;
			}
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			if (this.selectedPresentationUnit.EmpireIndex == empireIndex)
			{
				return;
			}
			int mercenaryIndex = this.selectedPresentationArmy.ArmyInfo.MercenaryIndex;
			if (mercenaryIndex >= 0 && Snapshots.GameSnapshot.PresentationData.MercenaryInfo[mercenaryIndex].RenterEmpireIndex == empireIndex)
			{
				return;
			}
			this.Back();
		}

		/// <summary>
		/// Tracks movement only for the local empire's armies; when the army reaches its last tile
		/// the action request is repeated from the new position.
		/// </summary>
		private void PresentationArmy_PositionChanged(bool isLastTile)
		{
			int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			if (this.SelectedPresentationArmy.EmpireIndex != empireIndex)
			{
				return;
			}
			bool isMoving = !isLastTile;
			if (isMoving != this.selectedArmyIsMoving)
			{
				this.selectedArmyIsMoving = isMoving;
				if (!isMoving)
				{
					this.RefreshAsyncRequestDynamicPathfindingFeedback();
				}
			}
		}

		/// <summary>
		/// Holds one answer to the action-at-position query: the action found, its failure and
		/// condition flags, the target, the path to the cursor and the empire indexes used for
		/// confirmations; index fields use -1 for none.
		/// </summary>
		public struct ArmyActionParam
		{
			public PathArmyActionFailureFlags PathArmyActionFailureFlags;
			public PathArmyActionConditionFlags PathArmyActionConditionFlags;
			public ArmyActionFailureFlags ArmyActionFailureFlags;
			public AvailableAirportFailureFlags AirportFailureFlags;
			public BattleReinforcementFailureFlags BattleReinforcementFailureFlags;
			public PathArmyAction ArmyActionAtPosition;
			public SimulationEntityGUID TargetedEntityGuid;
			public AStarResults PathToMousePosition;
			/// <summary>
			/// Only the first RansackNumberOfTargetedEmpire entries are read by FillDestroyTrade.
			/// </summary>
			public int[] RansackTargetedEmpireIndexes;
			public int RansackNumberOfTargetedEmpire;
			public int DestinationOwnerEmpireIndex;
			public int TargetedEmpireIndex;
			public int TargetedTileIndex;
		}
	}
}

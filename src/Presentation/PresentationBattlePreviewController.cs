/*
 * Tracks battle previews per attacker and defender pair and drives them from sandbox preview
 * requests and battle lifecycle events. CreatePresentationBattlePreview keeps at most one
 * interactive request in flight and returns its ticket. Its completion stores the result and
 * prepares the preview, and HidePresentationBattlePreview or LockPresentationBattlePreview act
 * only when given that same ticket. OnBattleStarted, OnBattleConfirmed and OnBattleDeployed move
 * previews through their statuses, and when no preview exists for a battle, the first two rebuild
 * one through a separate restore request. Each kind of operation has its own pool.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationBattlePreviewController : PresentationController
    {
        // Tweaking
        public float BattlePreviewRequestDelay = 0.5f;
        public float BattlePreviewDisplayDelay = 0.5f;

        // Private members
        private List<PresentationBattlePreview> presentationBattlePreviews = new List<PresentationBattlePreview>();
        /// <summary>
        /// Pool of interactive operations, each built with RequestAsyncOperation_Dismissed as its
        /// dismissed callback, so they stay apart from the restore pool.
        /// </summary>
        private Queue<BattlePreviewRequestAsyncOperation> freeRequestBattlePreviews = new Queue<BattlePreviewRequestAsyncOperation>();
        /// <summary>
        /// Pool of restore operations, each built with RequestRestoreAsyncOperation_Dismissed,
        /// which re-queues the operation it receives.
        /// </summary>
        private Queue<BattlePreviewRequestAsyncOperation> freeRequestRestoreBattlePreviews = new Queue<BattlePreviewRequestAsyncOperation>();
        /// <summary>
        /// The one interactive operation in flight, or null; a new call to
        /// CreatePresentationBattlePreview cancels it.
        /// </summary>
        private BattlePreviewRequestAsyncOperation requestAsyncOperation = null;
        /// <summary>
        /// Ticket of the current interactive preview; uint.MaxValue means none, and Hide and Lock
        /// ignore any ticket that differs from it.
        /// </summary>
        private uint requestTicketNumber = uint.MaxValue;
        /// <summary>
        /// Result of the last completed interactive request; while it is null and an operation is
        /// pending, Hide and Lock cancel that operation instead of touching a preview.
        /// </summary>
        private RequestBattlePreview battlePreviewRequest = null;

        // Public members
        public List<PresentationBattlePreview> BattlePreviews
        {
            get { return this.presentationBattlePreviews; }
        }

        /// <summary>
        /// Raised with true when a requested preview is prepared, and with false whenever one is
        /// hidden, locked or cancelled; OnDisplayBattlePreview forwards other changes.
        /// </summary>
        public event Action<PresentationBattlePreview, bool> OnBattlePreviewVisibilityChanged;

        public override IEnumerator DoStart()
        {
            this.OnPresentationControllerStarting();
            Presentation.PresentationBattlePreviewController = this;
            this.OnPresentationControllerStarted();
            yield break;
        }

        public override IEnumerator DoShutdown()
        {
            Presentation.PresentationBattlePreviewController = null;
            this.OnPresentationControllerShutdown();
            yield break;
        }

        /// <summary>
        /// Linear search that returns the first preview whose attacker and defender both match; on
        /// a miss the out value is null and the result is false.
        /// </summary>
        public bool TryGetPresentationBattlePreview(SimulationEntityGUID attackGUID, SimulationEntityGUID defenderGUID, out PresentationBattlePreview presentationBattlePreview)
        {
            int count = this.presentationBattlePreviews.Count;
            for (int i = 0; i < count; ++i)
            {
                if (presentationBattlePreviews[i].AttackerGUID == attackGUID && presentationBattlePreviews[i].DefenderGUID == defenderGUID)
                {
                    presentationBattlePreview = presentationBattlePreviews[i];
                    return true;
                }
            }
            presentationBattlePreview = default;
            return false;
        }

        public void ClearAllUnboundPreview()
        {
            PresentationBattlePreview currentPreview = null;
            // The preview tied to the in-flight request is spared, so clearing never removes the
            // one currently being fetched.
            if (requestAsyncOperation != null)
            {
                TryGetPresentationBattlePreview(requestAsyncOperation.Request.AttackerGUID, requestAsyncOperation.Request.DefenderGUID, out currentPreview);
            }

            // Walks backwards because ReleasePresentationBattlePreview removes entries from this
            // same list.
            for (int i = presentationBattlePreviews.Count - 1; i >= 0; --i)
            {
                PresentationBattlePreview presentationBattlePreview = presentationBattlePreviews[i];
                // Releases only previews whose status is ordered at or before
                // WaitBattleConfirmation; statuses after it in the enum are kept, and each
                // released one is force-hidden first.
                if (presentationBattlePreview != currentPreview && presentationBattlePreview.CurrentStatus <= PresentationBattlePreview.Status.WaitBattleConfirmation)
                {
                    ReleasePresentationBattlePreview(presentationBattlePreview.AttackerGUID, presentationBattlePreview.DefenderGUID, true);
                }
            }
        }

        /// <summary>
        /// Returns 0 when the source army is unknown, when the target is neither an army nor a
        /// district, or when the pair's preview is locked; otherwise it returns the new request's
        /// ticket.
        /// </summary>
        public uint CreatePresentationBattlePreview(SimulationEntityGUID armyEntityGUID, SimulationEntityGUID targetEntityGUID, ref AStarResults astarResults)
        {
            PresentationArmy sourceArmy = Presentation.PresentationEntityFactoryController.GetArmy((ulong)armyEntityGUID);
            PresentationArmy targetArmy = Presentation.PresentationEntityFactoryController.GetArmy((ulong)targetEntityGUID);
            PresentationDistrict targetDistrict = Presentation.PresentationEntityFactoryController.GetDistrict((ulong)targetEntityGUID);

            if (sourceArmy == null)
            {
                return 0;
            }

            if (targetArmy == null && targetDistrict == null)
            {
                return 0;
            }

            PresentationBattlePreview presentationBattlePreview;
            this.TryGetPresentationBattlePreview(armyEntityGUID, targetEntityGUID, out presentationBattlePreview);
            if (presentationBattlePreview != null && presentationBattlePreview.CurrentStatus == PresentationBattlePreview.Status.LockPreview)
            {
                return 0;
            }

            // Only one interactive request is kept: a newer call cancels the older one and forgets
            // its ticket, so a later Hide or Lock with the old ticket is ignored.
            if (requestAsyncOperation != null)
            {
                requestAsyncOperation.Cancel();
                requestAsyncOperation = null;
                requestTicketNumber = uint.MaxValue;
            }

            // Retrieve or create new BattlePreviewRequestAsyncOperation
            if (freeRequestBattlePreviews.Count > 0)
            {
                requestAsyncOperation = freeRequestBattlePreviews.Dequeue();
            }
            else
            {
                requestAsyncOperation = new BattlePreviewRequestAsyncOperation(this.RequestAsyncOperation_Dismissed);
            }

            // Try to find previous position
            WorldPosition previousPosition;
            // With a five-step path, the previous position is Steps[3] and the target is Steps[4];
            // with a one-step path, the previous position falls back to the source army's own
            // tile.
            if (astarResults.StepCount >= 2)
            {
                previousPosition = new WorldPosition(astarResults.Steps[astarResults.StepCount - 2].TileIndex);
            }
            else
            {
                previousPosition = new WorldPosition(sourceArmy.ArmyInfo.TileIndex);
            }

            // Try to find target position
            WorldPosition targetPosition = WorldPosition.Invalid;
            // With no path at all, the target position comes from the target army, or else from
            // the district.
            if (astarResults.StepCount >= 1)
            {
                targetPosition = new WorldPosition(astarResults.Steps[astarResults.StepCount - 1].TileIndex);
            }
            else if (targetArmy != null)
            {
                targetPosition = targetArmy.WorldPosition;
            }
            else if (targetDistrict != null)
            {
                targetPosition = targetDistrict.WorldPosition;
            }

            // Interactive previews pass a default battle GUID, while
            // RestorePresentationBattlePreview passes the real battle's GUID.
            requestAsyncOperation.Start(armyEntityGUID, targetEntityGUID, previousPosition, targetPosition, default(SimulationEntityGUID));

            // Refresh existing preview or create a new one
            if (presentationBattlePreview == null)
            {
                presentationBattlePreview = new PresentationBattlePreview(armyEntityGUID, targetEntityGUID, requestAsyncOperation.TicketNumber);
                this.presentationBattlePreviews.Add(presentationBattlePreview);
            }

            requestAsyncOperation.UponCompletion(RequestAsyncOperation_Completed);

            Diagnostics.Log($"CreatePresentationBattlePreview attacker #{armyEntityGUID}, defender #{targetEntityGUID}, ticketnumber #{requestAsyncOperation.TicketNumber}.");
            // This ticket is what the caller must pass back to HidePresentationBattlePreview or
            // LockPresentationBattlePreview.
            this.requestTicketNumber = requestAsyncOperation.TicketNumber;
            return requestTicketNumber;
        }

        public void HidePresentationBattlePreview(uint battlePreviewId)
        {
            Diagnostics.Log($"HidePresentationBattlePreview for ticket #{battlePreviewId} with current ticket #{requestTicketNumber}.");
            // A ticket from a superseded request is ignored.
            if (battlePreviewId != requestTicketNumber)
            {
                Diagnostics.Log("HidePresentationBattlePreview different ticket number.");
                return;
            }

            // While the result has not arrived yet, the pending request is cancelled and nothing
            // else changes; the ticket stays current.
            if (battlePreviewRequest == null && requestAsyncOperation != null)
            {
                Diagnostics.Log("HidePresentationBattlePreview nothing to hide yet.");
                requestAsyncOperation.Cancel();
                return;
            }

            PresentationBattlePreview presentationBattlePreview;
            if (this.TryGetPresentationBattlePreview(battlePreviewRequest.AttackerGUID, battlePreviewRequest.DefenderGUID, out presentationBattlePreview))
            {
                presentationBattlePreview.HidePresentationBattlePreview(false);
                OnBattlePreviewVisibilityChanged?.Invoke(presentationBattlePreview, false);

                // Clearing the result and the ticket makes any later Hide or Lock with this ticket
                // do nothing.
                battlePreviewRequest = null;
                requestTicketNumber = uint.MaxValue;
            }
            else
            {
                Diagnostics.Log("HidePresentationBattlePreview presentationBattlePreview not yet created.");
            }
        }

        /// <summary>
        /// Unlike Hide, this works by pair and skips the ticket check, yet it still clears the
        /// shared result and ticket, even when the pair is not the current one.
        /// </summary>
        public void CancelPresentationBattlePreview(SimulationEntityGUID attackerGUID, SimulationEntityGUID defenderGUID)
        {
            PresentationBattlePreview PresentationBattlePreview;
            if (!TryGetPresentationBattlePreview(attackerGUID, defenderGUID, out PresentationBattlePreview))
            {
                return;
            }

            Diagnostics.Log($"CancelPresentationBattlePreview attacker #{PresentationBattlePreview.AttackerGUID}, defender #{PresentationBattlePreview.DefenderGUID}");

            PresentationBattlePreview.HidePresentationBattlePreview(false);
            OnBattlePreviewVisibilityChanged?.Invoke(PresentationBattlePreview, false);

            battlePreviewRequest = null;
            requestTicketNumber = uint.MaxValue;
        }

        /// <summary>
        /// Uses the same ticket and pending-result checks as Hide. Once a pair is locked,
        /// CreatePresentationBattlePreview returns 0 for it until the preview is released.
        /// </summary>
        public void LockPresentationBattlePreview(uint battlePreviewId)
        {
            Diagnostics.Log($"KeepPresentationBattlePreviewDefenders for ticket #{battlePreviewId} with current ticket #{requestTicketNumber}.");
            if (battlePreviewId != requestTicketNumber)
            {
                Diagnostics.Log("LockPresentationBattlePreview different ticket number.");
                return;
            }

            if (battlePreviewRequest == null && requestAsyncOperation != null)
            {
                Diagnostics.Log("LockPresentationBattlePreview nothing to keep yet.");
                requestAsyncOperation.Cancel();
                return;
            }

            PresentationBattlePreview presentationBattlePreview;
            if (!this.TryGetPresentationBattlePreview(battlePreviewRequest.AttackerGUID, battlePreviewRequest.DefenderGUID, out presentationBattlePreview))
            {
                Diagnostics.Log("LockPresentationBattlePreview presentationBattlePreview not yet created.");
                return;
            }

            // A preview still in Delay is only locked and reported hidden, without a hide call; a
            // preview already on display is also hidden with true.
            if (presentationBattlePreview.CurrentStatus == PresentationBattlePreview.Status.Delay)
            {
                Diagnostics.Log("LockPresentationBattlePreview presentationBattlePreview not yet displayed.");
                presentationBattlePreview.SetLockPreviewStatus();
                OnBattlePreviewVisibilityChanged?.Invoke(presentationBattlePreview, false);
                return;
            }

            Diagnostics.Log($"LockPresentationBattlePreview attacker #{presentationBattlePreview.AttackerGUID}, defender #{presentationBattlePreview.DefenderGUID}, battlePreviewId {battlePreviewId}");
            presentationBattlePreview.SetLockPreviewStatus();
            presentationBattlePreview.HidePresentationBattlePreview(true);
            OnBattlePreviewVisibilityChanged?.Invoke(presentationBattlePreview, false);
        }

        /// <summary>
        /// forceHideBattleArena hides the preview and raises the event before the release; without
        /// it, the preview is released and dropped with no event.
        /// </summary>
        public void ReleasePresentationBattlePreview(SimulationEntityGUID armyEntityGUID, SimulationEntityGUID targetEntityGUID, bool forceHideBattleArena = false)
        {
            PresentationBattlePreview presentationBattlePreview;
            if (!TryGetPresentationBattlePreview(armyEntityGUID, targetEntityGUID, out presentationBattlePreview))
            {
                Diagnostics.Log($"Could not find PresentationBattlePreview with armyEntityGUID={armyEntityGUID}, targetEntityGUID={targetEntityGUID}.");
                return;
            }

            Diagnostics.Log($"ReleasePresentationBattlePreview attacker #{presentationBattlePreview.AttackerGUID}, defender #{presentationBattlePreview.DefenderGUID}");

            if(forceHideBattleArena)
            {
                presentationBattlePreview.HidePresentationBattlePreview(false);
                OnBattlePreviewVisibilityChanged?.Invoke(presentationBattlePreview, false);
            }

            presentationBattlePreview.Release();
            presentationBattlePreviews.Remove(presentationBattlePreview);
        }


        // Interop events
        public void OnBattleStarted(SimulationEntityGUID battleGUID)
        {
            PresentationBattle presentationBattle;
            // Battles unknown to the report controller are ignored by all three lifecycle
            // handlers.
            if (!Presentation.PresentationBattleReportController.TryGetBattle(battleGUID, out presentationBattle))
            {
                return;
            }

            PresentationBattlePreview presentationBattlePreview;
            if (!TryGetPresentationBattlePreview(presentationBattle.Attacker.ArmyGuid, presentationBattle.GetDefenderGuid(), out presentationBattlePreview))
            {
                // With no local preview for this battle, one is rebuilt directly in
                // WaitBattleConfirmation.
                RestorePresentationBattlePreview(battleGUID, PresentationBattlePreview.Status.WaitBattleConfirmation);
                return;
            }

            presentationBattlePreview.SetWaitBattleConfirmationStatus();
        }

        public void OnBattleConfirmed(SimulationEntityGUID battleGUID)
        {
            PresentationBattle presentationBattle;
            if (!Presentation.PresentationBattleReportController.TryGetBattle(battleGUID, out presentationBattle))
            {
                return;
            }

            SimulationEntityGUID defenderGuid = presentationBattle.GetDefenderGuid();

            PresentationBattlePreview presentationBattlePreview;
            bool hasPreview = TryGetPresentationBattlePreview(presentationBattle.Attacker.ArmyGuid, defenderGuid, out presentationBattlePreview);
            if (presentationBattlePreview != null && presentationBattlePreview.DefenderPosition != presentationBattle.DefenderPosition)
            {
                // We did not clear the battle preview correctly, e.g. we removed a unit outside of the battle preview process but the battle is still confirmed on the server
                ReleasePresentationBattlePreview(presentationBattle.Attacker.ArmyGuid, defenderGuid, false);
                // Forcing hasPreview to false makes the stale preview be replaced by a restored
                // one.
                hasPreview = false;
            }

            if (!hasPreview)
            {
                RestorePresentationBattlePreview(battleGUID, PresentationBattlePreview.Status.WaitBattleDeploymentEnd);
                return;
            }

            // A matching preview only changes status here; no new request is sent for it.
            presentationBattlePreview.SetWaitBattleDeploymentEndStatus();
        }

        public void OnBattleDeployed(SimulationEntityGUID battleGUID)
        {
            PresentationBattle presentationBattle;
            if (!Presentation.PresentationBattleReportController.TryGetBattle(battleGUID, out presentationBattle))
            {
                return;
            }

            PresentationBattlePreview presentationBattlePreview;
            if (!TryGetPresentationBattlePreview(presentationBattle.Attacker.ArmyGuid, presentationBattle.GetDefenderGuid(), out presentationBattlePreview))
            {
                // Deployment only ends existing previews; nothing is restored at this stage.
                return;
            }

            presentationBattlePreview.SetEndStatus();
        }

        public void OnDisplayBattlePreview(PresentationBattlePreview presentationBattlePreview, bool shown)
        {
            OnBattlePreviewVisibilityChanged?.Invoke(presentationBattlePreview, shown);
        }


        // Internal Update
        internal override void OnUpdate()
        {
            if (this.status != PresentationControllerStatusEnum.Started)
            {
                return;
            }

            // Iterating from the end means that removing the current entry during its update does
            // not skip any remaining one.
            for (int index = presentationBattlePreviews.Count - 1; index >= 0; --index)
            {
                PresentationBattlePreview presentationBattlePreview = presentationBattlePreviews[index];

                // Hidden and End previews are skipped in both the update and late-update passes.
                if (presentationBattlePreview.CurrentStatus == PresentationBattlePreview.Status.Hidden)
                {
                    continue;
                }
                if (presentationBattlePreview.CurrentStatus == PresentationBattlePreview.Status.End)
                {
                    continue;
                }

                presentationBattlePreview.OnUpdate();
            }
        }

        internal override void OnLateUpdate()
        {
            if (this.status != PresentationControllerStatusEnum.Started)
            {
                return;
            }

            int presentationBattlePreviewCount = presentationBattlePreviews.Count;
            for (int i = 0; i < presentationBattlePreviewCount; ++i)
            {
                PresentationBattlePreview presentationBattlePreview = presentationBattlePreviews[i];

                if (presentationBattlePreview.CurrentStatus == PresentationBattlePreview.Status.Hidden)
                {
                    continue;
                }
                if (presentationBattlePreview.CurrentStatus == PresentationBattlePreview.Status.End)
                {
                    continue;
                }

                presentationBattlePreview.OnLateUpdate();
            }
        }


        // Private Methods

        // Requests
        private void RequestAsyncOperation_Completed(RequestAsyncOperation operation)
        {
            Diagnostics.Log($"RequestAsyncOperation_Completed for ticket #{(operation as BattlePreviewRequestAsyncOperation).TicketNumber}.");

            // Reads the result from the field rather than from the operation argument, so this
            // relies on the completed operation being the active one.
            battlePreviewRequest = requestAsyncOperation.Request;

            PresentationBattlePreview presentationBattlePreview;
            TryGetPresentationBattlePreview(battlePreviewRequest.AttackerGUID, battlePreviewRequest.DefenderGUID, out presentationBattlePreview);
            if (presentationBattlePreview != null)
            {
                presentationBattlePreview.PreparePresentationBattlePreview(battlePreviewRequest);

                // The shown event fires only when a preview for the pair still exists; the result
                // is stored either way.
                OnBattlePreviewVisibilityChanged?.Invoke(presentationBattlePreview, true);
            }
            // RequestAsyncOperation_Dismissed, the callback this operation was built with, pools
            // it and clears the field.
            requestAsyncOperation.Dismiss();
        }

        private void RequestAsyncOperation_Dismissed(RequestAsyncOperation operation)
        {
            Diagnostics.Log($"RequestAsyncOperation_Dismissed for ticket #{(operation as BattlePreviewRequestAsyncOperation).TicketNumber}.");

            // Pools the current field rather than operation, so this assumes the dismissed operation is
            // the active one.
            freeRequestBattlePreviews.Enqueue(requestAsyncOperation);
            // With the field cleared, the next Create has nothing to cancel, and
            // ClearAllUnboundPreview no longer spares any preview.
            requestAsyncOperation = null;
        }

        // Restore
        private void RestorePresentationBattlePreview(SimulationEntityGUID battleGUID, PresentationBattlePreview.Status status)
        {
            // Rebuilds a preview for a battle that has no local one, through its own pooled
            // operation. It never touches requestAsyncOperation or requestTicketNumber, so
            // restored previews fall outside the ticket checks of Hide and Lock.
            PresentationBattle presentationBattle;
            if (!Presentation.PresentationBattleReportController.TryGetBattle(battleGUID, out presentationBattle))
            {
                return;
            }

            SimulationEntityGUID attackerGuid = presentationBattle.Attacker.ArmyGuid;
            SimulationEntityGUID defenderGuid = presentationBattle.GetDefenderGuid();

            PresentationArmy attacker = Presentation.PresentationEntityFactoryController.GetArmy((ulong)attackerGuid);
            PresentationArmy target = Presentation.PresentationEntityFactoryController.GetArmy((ulong)defenderGuid);
            PresentationDistrict targetDistrict = Presentation.PresentationEntityFactoryController.GetDistrict((ulong)defenderGuid);

            if (attacker == null)
            {
                return;
            }

            if (target == null && targetDistrict == null)
            {
                return;
            }

            BattlePreviewRequestAsyncOperation asyncOperation = null;
            if (freeRequestRestoreBattlePreviews.Count > 0)
            {
                asyncOperation = freeRequestRestoreBattlePreviews.Dequeue();
            }
            else
            {
                asyncOperation = new BattlePreviewRequestAsyncOperation(RequestRestoreAsyncOperation_Dismissed);
            }

            // The attacker is placed at its unit's current destination when it has a presentation
            // unit, and otherwise at the army's position.
            WorldPosition attackPosition = attacker.PresentationUnit?.GetCurrentDestination() ?? attacker.WorldPosition;
            WorldPosition targetPosition = target != null ? target.WorldPosition : targetDistrict.WorldPosition;
            asyncOperation.Start(attackerGuid, defenderGuid, attackPosition, targetPosition, battleGUID);

            PresentationBattlePreview presentationBattlePreview;
            if (TryGetPresentationBattlePreview(attackerGuid, defenderGuid, out presentationBattlePreview))
            {
                Diagnostics.LogError($"PresentationBattlePreview already exists for armyEntityGUID={attackerGuid} and targetEntityGUID={defenderGuid}.");
            }

            presentationBattlePreview = new PresentationBattlePreview(attackerGuid, defenderGuid, asyncOperation.TicketNumber);
            // The status is set before the preview joins the list, so the update passes and unit
            // visibility see it from the start.
            presentationBattlePreview.CurrentStatus = status;
            presentationBattlePreviews.Add(presentationBattlePreview);

            asyncOperation.UponCompletion(RequestRestoreAsyncOperation_Completed);

            Diagnostics.Log($"RestorePresentationBattlePreview created ticket #{asyncOperation.TicketNumber}.");
        }

        private void RequestRestoreAsyncOperation_Completed(RequestAsyncOperation operation)
        {
            // Uses the operation it was given rather than a shared field, so several restores can
            // be pending at once.
            BattlePreviewRequestAsyncOperation asyncOperation = operation as BattlePreviewRequestAsyncOperation;
            Diagnostics.Log($"RequestRestoreAsyncOperation_Completed for ticket #{asyncOperation.TicketNumber}.");

            RequestBattlePreview battleRequest = asyncOperation.Request;
            PresentationBattlePreview presentationBattlePreview;
            TryGetPresentationBattlePreview(battleRequest.AttackerGUID, battleRequest.DefenderGUID, out presentationBattlePreview);
            if (presentationBattlePreview != null)
            {
                presentationBattlePreview.RestorePresentationBattlePreview(battleRequest);
            }

            asyncOperation.Dismiss();
        }

        private void RequestRestoreAsyncOperation_Dismissed(RequestAsyncOperation operation)
        {
            BattlePreviewRequestAsyncOperation asyncOperation = operation as BattlePreviewRequestAsyncOperation;
            Diagnostics.Log($"RequestAsyncOperation_Dismissed for ticket #{asyncOperation.TicketNumber}.");

            // Re-queues the operation it was given, whereas the interactive handler enqueues the
            // requestAsyncOperation field.
            freeRequestRestoreBattlePreviews.Enqueue(asyncOperation);
        }
    }
}

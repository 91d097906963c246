/*
 * Implements an army cursor that always asks pathfinding feedback for the empire attack action,
 * and highlights the tiles an army can hit. Activation, every position change and every refresh
 * send that feedback request. When the cursor snapshot's presentation data changes, the code
 * collects target tiles from the first two army action entries. It then stops highlights on tiles
 * that are gone and starts highlights on tiles that are new. Deactivation stops every highlight. A
 * left click on the army itself cancels its movement and backs out.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Presentation;
using UnityEngine;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Presentation
{
    public class ArmyAttackCursor : BaseArmyCursor
    {
        #region Private Static Members

        /// <summary>
        /// This value is passed as the forced action in every pathfinding feedback request this
        /// cursor makes.
        /// </summary>
        private static PathArmyAction forcedArmyAction = PathArmyAction.EmpireAttack;
        private static StaticString feedbackGroupName = new StaticString("ArmyAttackCursorFeedbacks");
        /// <summary>
        /// feedbackIds and feedbackTileIndexes are parallel lists: entry i is the feedback started
        /// on tile i. They are static, so every instance of this cursor shares them.
        /// </summary>
        private static List<int> feedbackIds = new List<int>(8);
        private static List<int> feedbackTileIndexes = new List<int>(8);
        /// <summary>
        /// Scratch list rebuilt on each update to hold the current target tiles.
        /// </summary>
        private static List<int> workingTileList = new List<int>(8);

        #endregion

        #region Public Methods

        /// <summary>
        /// Goes back to the plain army cursor for the same army while its GUID is valid, and to the
        /// default cursor otherwise.
        /// </summary>
        public override void Back()
        {
            if (EntityGUID.IsValid)
            {
                Presentation.PresentationCursorController.ChangeToArmyCursor(EntityGUID);
            }
            else
            {
                Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
            }
        }

        #region Public Overrides

        public override void OnPositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
        {
            base.OnPositionChanged(newPosition, oldPosition);
            // Passes the base class's penultimateTileIndexCandidate along with the forced attack
            // action.
            AsyncRequestDynamicPathfindingFeedback(forcedArmyAction, penultimateTileIndexCandidate);
        }

        public override void OnClick(MouseButton mouseButton)
        {
            if (mouseButton == MouseButton.Left)
            {
                // A left click on the army itself cancels its movement and leaves this cursor. The
                // click must happen while orders can be sent and the mouse is not covered. The
                // return skips the base click handling.
                if (CanSendOrder && !this.isMouseCovered && this.LastArmyActionParam.TargetedEntityGuid == this.EntityGUID)
                {
                    SendCancelArmyMovementOrder();
                    Back();
                    return;
                }
            }

            base.OnClick(mouseButton);
        }

        public override void RefreshPathfindingFeedback()
        {
            AsyncRequestDynamicPathfindingFeedback(forcedArmyAction, penultimateTileIndexCandidate);
        }

        #endregion

        #region Protected Overrides

        protected override void ActivateCursor(SimulationEntityGUID armyGuid)
        {
            base.ActivateCursor(armyGuid);
            // Passes -1 as the penultimate tile on activation instead of the candidate used on
            // later updates.
            AsyncRequestDynamicPathfindingFeedback(forcedArmyAction, -1);
        }

        protected override void DeactivateCursor()
        {
            // Highlights are stopped before the base deactivation runs.
            StopTargetsFeedback();
            base.DeactivateCursor();
        }

        protected override void ArmyCursorSnapshot_PresentationDataChanged()
        {
            base.ArmyCursorSnapshot_PresentationDataChanged();
            StartOrUpdateTargetsFeedback();
        }

        #endregion

        #region Private Methods

        private void StartOrUpdateTargetsFeedback()
        {
            workingTileList.Clear();
            // Indexes 0 and 1 are read without a bounds check, so ArmyActions must hold at least
            // two entries. The ref locals read them in place.
            ref var regularAttackInfo = ref Snapshots.ArmyCursorSnapshot.PresentationData.ArmyActions[0];
            ref var ransackInfo = ref Snapshots.ArmyCursorSnapshot.PresentationData.ArmyActions[1];

            // A tile listed by both entries is added twice, but the Contains check below still
            // starts only one feedback for it.
            for (int i = 0; i < regularAttackInfo.TargetsCount; i++)
            {
                workingTileList.Add(regularAttackInfo.TargetsPositions[i]);
            }
            for (int i = 0; i < ransackInfo.TargetsCount; i++)
            {
                workingTileList.Add(ransackInfo.TargetsPositions[i]);
            }

            // Walking backwards lets RemoveAt drop entries without shifting ones not yet visited,
            // which keeps the two parallel lists aligned.
            for (int i = feedbackTileIndexes.Count - 1; i >= 0; i--)
            {
                var tileIndex = feedbackTileIndexes[i];
                if (!workingTileList.Contains(tileIndex))
                {
                    var id = feedbackIds[i];
                    Presentation.PresentationTileFeedbackController.StopFeedback(ref id, 0f);
                    feedbackIds.RemoveAt(i);
                    feedbackTileIndexes.RemoveAt(i);
                }
            }

            // Only tiles without a feedback get a new one. For example, going from tiles {5, 9} to
            // {9, 12} stops 5, leaves 9 running and starts 12.
            int count = workingTileList.Count;
            for (int i = 0; i < count; i++)
            {
                var tileIndex = workingTileList[i];
                if (!feedbackTileIndexes.Contains(tileIndex))
                {
                    var id = Presentation.PresentationTileFeedbackController.StartFeedback(tileIndex, 0, ref feedbackGroupName, PresentationEntityLevelBuildEnums.TileFeedback.Passage, PresentationTileFeedbackController.OptionsEnum.None, 0);
                    feedbackIds.Add(id);
                    feedbackTileIndexes.Add(tileIndex);
                }
            }
        }

        /// <summary>
        /// Stops every running highlight and empties both lists, so the next update starts from
        /// nothing.
        /// </summary>
        private void StopTargetsFeedback()
        {
            var count = feedbackIds.Count;
            for (int i = 0; i < count; i++)
            {
                var id = feedbackIds[i];
                Presentation.PresentationTileFeedbackController.StopFeedback(ref id, 0f);
            }
            feedbackIds.Clear();
            feedbackTileIndexes.Clear();
        }

        #endregion

        #endregion
    }
}

/*
 * Drives the map cursor that picks a tile for a new district around a settlement. Activate starts
 * the settlement, affinity panel and district placement snapshots, subscribes to placement data
 * changes and turns on the yield and frontier displays; Deactivate undoes each of these and clears
 * the tile feedback. Placement updates for other settlements are ignored, and matching ones
 * refresh the tile feedback. A left click posts an editor order directly in god mode, or opens a
 * confirmation message listing failed placement conditions, or otherwise passes to the base class.
 * OnDraw prints the synergy yields of each hex direction as plain GUI labels.
 */
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    using static Cyrotor.Mercury.UI.Utils;

    public class DistrictPlacementCursor : ConstructiblePlacementCursor<DistrictPlacementEvaluation>
    {
        protected override ConstructiblePlacementCursorSnapshot<DistrictPlacementEvaluation> PlacementCursorSnapshot =>
            Snapshots.DistrictPlacementCursorSnapshot;

        /// <summary>
        /// Virtual so a subclass can evaluate a district other than ConstructibleDefinitionName.
        /// </summary>
        protected virtual StaticString DistrictToEvaluate => ConstructibleDefinitionName;

        public DistrictPlacementCursor()
        {
            // Built once and reused for every failed click; only Description changes. No has a
            // null callback, and Yes calls SendConstructionOrder, so the player can still confirm
            // placement despite the listed conditions.
            conditionMessage = new MessageModalWindow.Message()
            {
                Title = "%DistrictPlacementEvaluationConditionFlagsTitle",
                Description = null,
                Buttons = new MessageBoxButton.Data[]
                {
                    new MessageBoxButton.Data(MessageBox.Choice.No, (System.Func<bool>)null, true),
                    new MessageBoxButton.Data(MessageBox.Choice.Yes, SendConstructionOrder)
                }
            };
        }

        public override void Activate(SimulationEntityGUID settlementGUID)
        {
            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            Snapshots.SettlementCursorSnapshot.Start(settlementGUID);
            Snapshots.AffinityPanelSnapshot.SelectSettlement(settlementGUID);

            // The first evaluation uses the map position highlighted when the cursor opens.
            WorldPosition worldPosition = Presentation.PresentationCursorController.CurrentHighlightedPosition;
            Snapshots.DistrictPlacementCursorSnapshot.Start(localEmpireIndex, settlementGUID, DistrictToEvaluate, worldPosition);

            // Removed again in Deactivate; an Activate without a matching Deactivate would add
            // this handler a second time.
            Snapshots.DistrictPlacementCursorSnapshot.PresentationDataChanged += this.OnPresentationDataChanged;
            Presentation.PresentationFimsController.StartDistrictPlacementFims(settlementGUID);
            Presentation.PresentationFrontiersController.OnSettlementLockedByCursor(settlementGUID);
            // The base class runs after all snapshots have been started.
            base.Activate(settlementGUID);
        }

        public override void Deactivate()
        {
            Presentation.PresentationFrontiersController.OnSettlementUnlockedByCursor();
            Presentation.PresentationFimsController.StopDistrictPlacementFIMS();

            // A Zero GUID clears the affinity panel's settlement selection.
            Snapshots.AffinityPanelSnapshot.SelectSettlement(SimulationEntityGUID.Zero);
            Snapshots.SettlementCursorSnapshot.Stop();
            Snapshots.DistrictPlacementCursorSnapshot.Stop();
            Snapshots.DistrictPlacementCursorSnapshot.PresentationDataChanged -= this.OnPresentationDataChanged;
            this.tileFeedbacks.Clear();

            base.Deactivate();
        }

        public override void OnClick(MouseButton mouseButton)
        {
            if (mouseButton != MouseButton.Left)
            {
                base.OnClick(mouseButton);
            }
            else
            {
                // A click on an invalid position is ignored.
                if (!this.isCurrentPositionValid)
                {
                    return;
                }

                // God mode skips every placement condition and creates the district on the current
                // tile through an editor order.
                if (GodMode.Enabled)
                {
                    // CHEAT - create district directly
                    EditorOrderCreateExtensionDistrictAt order = new EditorOrderCreateExtensionDistrictAt()
                    {
                        DistrictDefinitionName = this.ConstructibleDefinitionName,
                        TileIndex = this.currentPosition.ToTileIndex(),
                    };
                    Cyrotor.Mercury.Sandbox.SandboxManager.PostOrder(order);

                    this.SendAudioEvent(Cyrotor.Mercury.Audio.AudioEvents.DistrictPlacementCursorClick);

                    // Stay open only when repeat placement is allowed and shift is held
                    bool isShiftHeld = UnityEngine.Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey(KeyCode.RightShift);
                    // The cursor returns to the settlement cursor unless repeat placement is
                    // allowed and a shift key is held; with CanRepeatPlacement true and no shift
                    // held, it still returns.
                    if (!this.CanRepeatPlacement || !isShiftHeld)
                    {
                        Presentation.PresentationCursorController.ChangeToSettlementCursor(this.settlementGUID);
                    }
                    return;
                }
                
                var currentPlacement = Snapshots.DistrictPlacementCursorSnapshot.PresentationData.PlacementEvaluation;
                // The flags array shares CurrentPositionIndex with ValidTiles, so this reads the
                // flags of the tile under the cursor.
                var errorCondition = currentPlacement.ConditionalFlagsTileIndexes[currentPlacement.CurrentPositionIndex];

                // Any nonzero flag stops the base click and shows the confirmation message
                // instead.
                if (errorCondition != Interop.DistrictPlacementConditionFlags.None)
                {
                    IFailureWorker<DistrictPlacementConditionFlags> failureWorker = FailureUtils.GenerateFailures(errorCondition);
                    // A type conflict gets two parameters: first the localized title of the
                    // district already on the tile, then that of the district being placed.
                    if ((errorCondition & Interop.DistrictPlacementConditionFlags.DistrictTypeConflict) != Interop.DistrictPlacementConditionFlags.None)
                    {
                        ref DistrictPlacementEvaluation.ValidTile currentTile = ref currentPlacement.ValidTiles[currentPlacement.CurrentPositionIndex];
                        // Maps the tile to an index into DistrictInfo.Data.
                        int localIndex = Snapshots.GameSnapshot.PresentationData.GetDistrictIndexAt(currentTile.TileIndex);
                        var districtNameByIndex = Snapshots.GameSnapshot.PresentationData.DistrictInfo.Data[localIndex].DistrictDefinitionName;
                        failureWorker.AppendParam(DistrictPlacementConditionFlags.DistrictTypeConflict, DataUtils.GetLocalizedTitle(districtNameByIndex))
                            .AppendParam(DistrictPlacementConditionFlags.DistrictTypeConflict, DataUtils.GetLocalizedTitle(this.ConstructibleDefinitionName));
                    }
                    // Overwrites the text left from any earlier failed click.
                    this.conditionMessage.Description = failureWorker.Translate();
                    MessageModalWindow.ShowMessage(ref this.conditionMessage);
                    this.SendAudioEvent(Cyrotor.Mercury.Audio.AudioEvents.DistrictPlacementCursorClick);
                    return;
                }

                // Reached only for a valid position with no condition flags set.
                base.OnClick(mouseButton);
            }
        }

        public override void OnDraw() 
        {
            base.OnDraw();

            var dp = Snapshots.DistrictPlacementCursorSnapshot.PresentationData;
            // An index of -1 or a null tile array means there is no evaluation yet, so nothing is
            // drawn.
            if (dp.PlacementEvaluation.CurrentPositionIndex == -1 || dp.PlacementEvaluation.ValidTiles == null)
                return;

            var currentTile = dp.PlacementEvaluation.ValidTiles[dp.PlacementEvaluation.CurrentPositionIndex];

            // Directions 0 to 5 are the six hex directions, cast to Direction and used as indexes
            // into Synergies.
            for (int d = 0; d < 6; d++)
            {
                Direction direction = (Direction)d;
                ref var s = ref currentTile.Synergies[d];
                if (s.SynergyState == DistrictPlacementEvaluation.SynergyStates.None)
                    GUILayout.Label($"{direction}: No synergy");
                else
                    GUILayout.Label($"{direction}: District={GetFims(ref s.NewDistrictGains)}, Neighbour={GetFims(ref s.NeighbourGains)}");
            }
        }


        protected override void OnPresentationDataChanged()
        {
            var placement = Snapshots.DistrictPlacementCursorSnapshot.PresentationData;
            // The snapshot can report data for another settlement; such updates skip both the base
            // handler and the feedback refresh.
            if (placement.EntityGUID != this.settlementGUID)
            {
                // ignore presentation data that don't match the current settlement
                return;
            }

            base.OnPresentationDataChanged();

            // Rebuilds the tile feedback from the valid tiles, their count and the current index.
            tileFeedbacks.UpdateWith(placement.PlacementEvaluation.ValidTiles,
               placement.PlacementEvaluation.ValidTileCount,
               placement.PlacementEvaluation.CurrentPositionIndex);
        }

        protected override void ActivateTutorialDomain()
        {
            Presentation.PresentationTutorialController.SetCursorDomain(
                Mercury.Data.Tutorial.TutorialDomain.District_Placement, this.settlementGUID);
        }

        /// <summary>
        /// Appends each nonzero yield as a short prefix and its value with no separator, for
        /// example "F=" and the food value followed directly by "S=" and the science value when
        /// only those two are nonzero; when every yield is zero the result is empty. Faith uses the
        /// prefix "R".
        /// </summary>
        private string GetFims(ref FimsInfo fims)
        {
            string text = string.Empty;

            if (fims.Food != FixedPoint.Zero)
            {
                text += "F=" + fims.Food.ToString();
            }
            if (fims.Industry != FixedPoint.Zero)
            {
                text += "I=" + fims.Industry.ToString();
            }
            if (fims.Money != FixedPoint.Zero)
            {
                text += "M=" + fims.Money.ToString();
            }
            if (fims.Science != FixedPoint.Zero)
            {
                text += "S=" + fims.Science.ToString();
            }
            if (fims.Faith != FixedPoint.Zero)
            {
                text += "R=" + fims.Faith.ToString();
            }
            if (fims.Influence != FixedPoint.Zero)
            {
                text += "IN=" + fims.Influence.ToString();
            }
            if (fims.PublicOrder != FixedPoint.Zero)
            {
                text += "PO=" + fims.PublicOrder.ToString();
            }
            return text;
        }

        /// <summary>
        /// Shared by every failed click; see the constructor.
        /// </summary>
        private MessageModalWindow.Message conditionMessage;
        private DistrictPlacementTileFeedback tileFeedbacks = new DistrictPlacementTileFeedback(
               new StaticString("DistrictPlacement_ValidTileFeedbackGroup"),
               5);
    }
}

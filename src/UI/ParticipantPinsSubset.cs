/*
 * Shows one pin per battle participant while a battle-report cursor is current, places each pin
 * over the participant's tile, and marks pins selected or highlighted from the cursor. Activation
 * binds the current cursor and its battle. A cursor change unbinds and rebinds them, and the
 * shared fields battleReportCursor and presentationBattle record what is bound. Battle changes and
 * executed actions call Dirtyfy so Refresh reloads every participant. Selection changes and cursor
 * moves only recompute the selected and highlighted flags on existing pins. PinMustBeShown filters
 * participants by battle state, local empire, deployment and screen bounds, and pin line height
 * and sideways offset shrink with camera distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    [Serializable]
    public class ParticipantPinsSubset : PinsSubset_Old<PresentationParticipant>
    {
        /// <summary>
        /// Divided by the camera-to-tile distance to give the pin line height, so lines shrink as
        /// the camera pulls back: with 3500 at distance 70 the line is 50 high.
        /// </summary>
        [SerializeField] private float pinLineHeightFactor = 3500f;
        /// <summary>
        /// Also divided by distance: with 1500 at distance 100 the pin shifts 15 units right, and
        /// only when a deployed unit shares its tile under a battle-report cursor.
        /// </summary>
        [SerializeField] private float xOffsetIfOtherPinPresent = 1500f;

        /// <summary>
        /// Set by BindCursors only when the current cursor is a BattleReportCursor; null tells
        /// UnbindCursors there is nothing to detach.
        /// </summary>
        private BattleReportCursor battleReportCursor;
        /// <summary>
        /// Battle of the bound cursor. While it is null, Refresh and the position handler do
        /// nothing and PinMustBeShown hides every pin.
        /// </summary>
        private PresentationBattle presentationBattle;

        public override System.Collections.IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();
            // Subscribed once the base start has finished, and removed again in
            // OnPresentationShuttingDown.
            Presentation.Presentation.PresentationCursorController.PositionChanged += PresentationCursorController_PositionChanged;
        }

        public override void OnPresentationShuttingDown()
        {
            // Clears the pin data before the handler is detached and the base shuts down.
            SetPresentationInfo((IList<PresentationParticipant>)null);
            Presentation.Presentation.PresentationCursorController.PositionChanged -= PresentationCursorController_PositionChanged;
            base.OnPresentationShuttingDown();
        }

        public override bool IsReadyForActivation()
        {
            // PinMustBeShown reads the local empire index from the game snapshot, so activation
            // waits until that snapshot has been refreshed.
            return Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted;
        }

        public override void OnLocalEmpireChange(int localEmpireIndex)
        {
            base.OnLocalEmpireChange(localEmpireIndex);
            // The local empire decides the isLocalEmpire branches in PinMustBeShown, so every pin
            // must be re-evaluated.
            Dirtyfy();
        }

        public override void OnCursorChange(Presentation.Cursor cursor)
        {
            base.OnCursorChange(cursor);
            // When inactive, nothing is rebound here because OnActivated binds later. Unbinding
            // first detaches the handlers from the old cursor before BindCursors reads the new
            // one.
            if (Activated)
            {
                UnbindCursors();
                BindCursors();
            }
            Dirtyfy();
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            BindCursors();
            Dirtyfy();
        }

        protected override void OnDeactivated()
        {
            // Detached before the base deactivation, in reverse of OnActivated.
            UnbindCursors();
            base.OnDeactivated();
        }

        protected override void Refresh()
        {
            // When there is no battle or its state is not valid for selection, the existing pin
            // data is left untouched.
            if (presentationBattle != null && presentationBattle.IsBattleStateValidForSelection)
            {
                // The participant list is set first so the selection and highlight passes walk the
                // updated pins.
                SetPresentationInfo(presentationBattle.AllParticipants);
                RefreshSelectedParticipant();
                RefreshHighlightedParticipant();
            }
        }

        protected override bool PinMustBeShown(PresentationParticipant presentationParticipant, int index)
        {
            if (presentationBattle == null || !presentationBattle.IsBattleStateValidForSelection)
            {
                return false;
            }

            ref ParticipantInfo participantInfo = ref presentationParticipant.ParticipantInfo;
            // These four checks drop participants without a valid GUID, a tile, a role or any
            // battle report units; a null unit array counts as zero.
            if (!participantInfo.ParticipantGUID.IsValid)
                return false;
            if (participantInfo.TileIndex < 0)
                return false;
            if (participantInfo.ParticipantRole == ParticipantRole.None)
                return false;
            if ((participantInfo.BattleReportUnitInfos?.Length ?? 0) <= 0)
                return false;

            // Hide pin if the player is in contender or reinforcement mode but not participating
            PresentationBattleStatus presentationBattleStatus = presentationBattle.CurrentBattleState;

            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            bool isLocalEmpire = presentationParticipant.EmpireIndex == localEmpireIndex;

            // From PlayerContenderStart onward in enum order, foreign participants on unexplored
            // tiles are hidden. Outside ContenderRound, pins also need the local empire to be the
            // current playing empire.
            if (presentationBattleStatus >= PresentationBattleStatus.PlayerContenderStart)
            {
                if(!isLocalEmpire && !Presentation.Presentation.PresentationVisibilityController.IsTileExplored(participantInfo.TileIndex))
                {
                    return false;
                }

                if(presentationBattleStatus != PresentationBattleStatus.ContenderRound &&
                    presentationBattle.CurrentPlayingEmpireIndex != localEmpireIndex)
                {
                    return false;
                }
            }

            // Hide pin if the player don't have units remaining to deploy - Local empire
            if (presentationBattleStatus <= PresentationBattleStatus.PlayerContenderStart)
            {
                // At exactly PlayerContenderStart both this branch and the one above apply. Up to
                // that state the local empire's pin stays only while it has an undeployed unit,
                // and foreign pins pass this step.
                if (isLocalEmpire && !presentationParticipant.HasAnyUndeployedUnit())
                {
                    return false;
                }
            }
            else if (participantInfo.AreAllUnitsDeployedOrDead()) // Hide pin if all units are deployed or dead - Foreign empire
            {
                // After PlayerContenderStart, any participant, local or foreign, whose units are
                // all deployed or dead is hidden.
                return false;
            }

            Camera camera = CameraGraphicService.Camera;
            var cameraPosition = camera.transform.position;
            Vector3 worldPosition = PositioningUtils.ComputeWorldPosition(participantInfo.TileIndex);

            float distance = Vector3.Distance(cameraPosition, worldPosition);

            // The screen test adds the pin line height, using the same formula as
            // RefreshPinPosition. For example, 3500 at distance 100 adds 35 to the height.
            float selfPinLineHeightRatio = pinLineHeightFactor / distance;
            // Vector2 is a struct, so this local copy can be grown without changing the shared
            // default size.
            Vector2 defaultPinWidthAndHeight = defaultPinWidthAndHeightWithoutLine;
            defaultPinWidthAndHeight.y += selfPinLineHeightRatio;

            return PositioningUtils.IsPinInsideScreen(
                PositioningUtils.ComputeScreenPosition(ref worldPosition, camera), defaultPinWidthAndHeight);
        }
        
        protected override void RefreshPinPosition(Pin<PresentationParticipant> pin, int index)
        {
            // The cast expects every pin in this subset to be a ParticipantPin.
            ParticipantPin participantPin = (ParticipantPin) pin;
            ref ParticipantInfo participantInfo = ref participantPin.PresentationInfo.ParticipantInfo;

            Camera camera = CameraGraphicService.Camera;
            var cameraPosition = camera.transform.position;
            Vector3 worldPosition = PositioningUtils.ComputeWorldPosition(participantInfo.TileIndex);
            float distance = Vector3.Distance(cameraPosition, worldPosition);

            Vector2 offset = new Vector2(0, 0);
            // The offset applies only under a battle-report cursor with a deployed unit standing
            // on this participant's tile; otherwise the pin sits exactly at the tile's screen
            // position.
            if (Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor &&
                AnyDeployedUnitOnTheSameTile(ref participantInfo))
            {
                offset.x += xOffsetIfOtherPinPresent / distance;
            }

            Vector2 position = PositioningUtils.ComputeScreenPosition(ref worldPosition, camera);

            participantPin.PinLine.Height = pinLineHeightFactor / distance;
            participantPin.UITransform.Position2D = position + offset;
        }

        protected override int ComputeRowIndex(PresentationParticipant info, int index)
        {
            return WorldPosition.RowFromTileIndex(info.ParticipantInfo.TileIndex);
        }

        protected override void OnPinShown(Pin<PresentationParticipant> pin, bool instant)
        {
            base.OnPinShown(pin, instant);

            // A pin that is just becoming visible gets its selected and highlighted state
            // immediately, using the same rules as RefreshSelectedParticipant and
            // RefreshHighlightedParticipant.
            var selectedParticipantGuid = FindSelectedParticipantGuid();
            FindHighlightedParticipant(out SimulationEntityGUID highlightedParticipantGuid,
                out WorldPosition highlightedPosition);
            ParticipantPin participantPin = (ParticipantPin) pin;
            PresentationParticipant info = participantPin.PresentationInfo;
            participantPin.SetSelected(selectedParticipantGuid == info.ParticipantInfo.ParticipantGUID);
            // FindHighlightedParticipant fills only one criterion and leaves the other at Zero or
            // Invalid. A hovered unit's army GUID is matched against the participant's entity
            // GUID; otherwise the highlighted world position is matched.
            participantPin.SetHighlighted(highlightedParticipantGuid == info.SimulationEntityGuid ||
                                          (info.WorldPosition == highlightedPosition));
        }

        protected override void OnPinHidden(Pin<PresentationParticipant> pin, bool instant)
        {
            base.OnPinHidden(pin, instant);
            ParticipantPin participantPin = (ParticipantPin) pin;
            // Cleared so no hidden pin keeps a selected or highlighted state.
            participantPin.SetSelected(false);
            participantPin.SetHighlighted(false);
        }

        private void BindCursors()
        {
            // The `as` cast yields null for any other cursor type, in which case nothing is bound
            // and presentationBattle stays null.
            battleReportCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as BattleReportCursor;
            if (battleReportCursor != null)
            {
                battleReportCursor.BattleReferenceChanged += BattleReportCursor_BattleReferenceChanged;
                // A cursor is checked against both derived types independently, and the event of
                // each type it matches is subscribed.
                if (battleReportCursor is BattleReportParticipantCursor battleReportParticipantCursor)
                {
                    battleReportParticipantCursor.SelectedParticipantChanged += BattleReportParticipantCursor_SelectedParticipantChanged;
                }

                if (battleReportCursor is BattleUnitCursor battleUnitCursor)
                {
                    battleUnitCursor.SelectedBattleUnitChanged += BattleUnitCursor_SelectedBattleUnitChanged;
                }

                // BindReferencedBattle subscribes on the battle directly, so the cursor's battle
                // must be non-null here.
                BindReferencedBattle(battleReportCursor.Battle);
            }
        }

        private void UnbindCursors()
        {
            if (battleReportCursor != null)
            {
                // Detaches in reverse of BindCursors: battle first, then the derived-cursor
                // events, then the base event.
                UnbindReferencedBattle();

                if (battleReportCursor is BattleUnitCursor battleUnitCursor)
                {
                    battleUnitCursor.SelectedBattleUnitChanged -= BattleUnitCursor_SelectedBattleUnitChanged;
                }

                if (battleReportCursor is BattleReportParticipantCursor battleReportParticipantCursor)
                {
                    battleReportParticipantCursor.SelectedParticipantChanged -= BattleReportParticipantCursor_SelectedParticipantChanged;
                }

                battleReportCursor.BattleReferenceChanged -= BattleReportCursor_BattleReferenceChanged;
                // Cleared so a second call does nothing.
                battleReportCursor = null;
            }
        }

        private void BindReferencedBattle(PresentationBattle battle)
        {
            presentationBattle = battle;
            presentationBattle.ActionExecuted += PresentationBattle_ActionExecuted;
        }

        private void UnbindReferencedBattle()
        {
            if (presentationBattle != null)
            {
                presentationBattle.ActionExecuted -= PresentationBattle_ActionExecuted;
                presentationBattle = null;
            }
        }

        private void RefreshSelectedParticipant()
        {
            var selectedParticipantGuid = FindSelectedParticipantGuid();
            int pinCount = pins.Count;
            for (int i = 0; i < pinCount; i++)
            {
                // Entries that are not ParticipantPin are skipped.
                ParticipantPin participantPin = pins.Data[i] as ParticipantPin;
                if (participantPin != null)
                {
                    // With no participant cursor the GUID is Zero, so only a pin whose GUID equals
                    // Zero would be marked selected.
                    participantPin.SetSelected(participantPin.PresentationInfo.ParticipantInfo.ParticipantGUID == selectedParticipantGuid);
                }
            }
        }

        private SimulationEntityGUID FindSelectedParticipantGuid()
        {
            var selectedParticipantCursor =
                Presentation.Presentation.PresentationCursorController.CurrentCursor as BattleReportParticipantCursor;
            if (selectedParticipantCursor == null)
                return SimulationEntityGUID.Zero;

            return selectedParticipantCursor.ParticipantGuid;
        }

        private void FindHighlightedParticipant(out SimulationEntityGUID armyGuid, out WorldPosition highlightedPosition)
        {
            armyGuid = SimulationEntityGUID.Zero;
            highlightedPosition = WorldPosition.Invalid;

            // A hovered battle unit highlights by its army GUID; any other cursor highlights by
            // the controller's highlighted position.
            if (Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor hoveredBattleUnitCursor)
            {
                armyGuid = hoveredBattleUnitCursor.BattleUnit.BattleUnitInfoRef.ArmyGuid;
            }
            else
            {
                highlightedPosition = Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition;
            }
        }

        private void RefreshHighlightedParticipant()
        {
            int pinCount = pins.Count;

            FindHighlightedParticipant(out SimulationEntityGUID highlightedParticipantGuid,
                out WorldPosition highlightedPosition);

            for (int i = 0; i < pinCount; i++)
            {
                if (pins.Data[i] is ParticipantPin participantPin)
                {
                    bool isHighlighted = highlightedParticipantGuid == participantPin.PresentationInfo.SimulationEntityGuid ||
                                         (participantPin.PresentationInfo.WorldPosition ==
                                          highlightedPosition);
                    participantPin.SetHighlighted(isHighlighted);
                }
            }
        }

        private bool AnyDeployedUnitOnTheSameTile(ref ParticipantInfo participantInfo)
        {
            WorldPosition worldPosition = new WorldPosition(participantInfo.TileIndex);
            // Looks up whichever battle is at this tile through the battle report controller,
            // independent of the bound presentationBattle.
            PresentationBattle battleAt = Presentation.Presentation.PresentationBattleReportController.GetBattleAt(
                worldPosition);
            if (battleAt == null)
                return false;

            // True only if the arena holds a unit at that tile and that unit is Deployed.
            return battleAt.Arena.TryGetUnitAt(worldPosition, out PresentationBattleUnit unit) &&
                   unit.BattleUnitInfoRef.BattleUnitState == BattleUnitState.Deployed;
        }

        private void BattleReportCursor_BattleReferenceChanged(PresentationBattle presentationBattle)
        {
            // Moves the ActionExecuted subscription from the old battle to the new one before
            // marking the pins dirty.
            UnbindReferencedBattle();
            BindReferencedBattle(presentationBattle);
            Dirtyfy();
        }

        private void BattleReportParticipantCursor_SelectedParticipantChanged(SimulationEntityGUID battleGUID, SimulationEntityGUID participantGUID)
        {
            // Both passes run because a selection change can alter both states; while inactive the
            // event is ignored.
            if (Activated)
            {
                RefreshHighlightedParticipant();
                RefreshSelectedParticipant();
            }
        }

        private void BattleUnitCursor_SelectedBattleUnitChanged(SimulationEntityGUID battleGUID, SimulationEntityGUID battleUnitGUID)
        {
            if (Activated)
            {
                RefreshHighlightedParticipant();
                RefreshSelectedParticipant();
            }
        }
        
        private void PresentationCursorController_PositionChanged(WorldPosition newPosition, WorldPosition oldPosition)
        {
            // A cursor move can only change highlights, so selection is left alone.
            if (presentationBattle != null && presentationBattle.IsBattleStateValidForSelection)
            {
                RefreshHighlightedParticipant();
            }
        }

        private void PresentationBattle_ActionExecuted(PresentationBattle presentationBattle)
        {
            // An executed action can deploy or kill units, which PinMustBeShown depends on, so a
            // full refresh is requested.
            Dirtyfy();
        }
    }
}

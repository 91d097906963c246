/*
 * Shows pins over the units of the battle under the cursor, but only while a squadron-damage or
 * army-bombard cursor is active. Activating subscribes to cursor moves. Each move looks up the
 * battle at the highlighted position, stores it through HoveredPresentationBattle (which moves the
 * ActionExecuted subscription to the new battle) and calls Dirtyfy. Refresh passes that battle's
 * units to SetPresentationInfo, PinMustBeShown filters them, and RefreshPinPosition places each
 * pin with a connecting line that gets shorter as the camera moves away. Deactivating detaches
 * both the cursor handler and the battle handler.
 */
namespace Cyrotor.Mercury.UI
{
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.Mercury.UI.Helpers;
    using System;
    using UnityEngine;

    /// <summary>
    /// Pins which contains the <see cref="PresentationBattleUnit"/> of ennemy units able to answer the bombardment on the hovered tile.
    /// </summary>
    [Serializable]
    public class BombardmentBattleUnitPinsSubset : PinsSubset_Old<PresentationBattleUnit>
    {
        #region Fields

        /// <summary>
        /// Divided by the camera-to-pin distance to get the line height. For example, at distance
        /// 700 the line is 3500 / 700 = 5 high. PinMustBeShown and RefreshPinPosition use the same
        /// formula, so the on-screen test covers the line that is actually drawn.
        /// </summary>
        [SerializeField]
        private float pinLineHeightFactor = 3500;

        private PresentationBattle hoveredPresentationBattle = null;

        #endregion

        #region Properties

        public override bool AlwaysActivated => false;

        protected override bool RefreshEvenIfCameraNotMoving => true;

        /// <summary>
        /// The setter detaches the old battle before storing the new one, so a battle that is no
        /// longer hovered stops calling Dirtyfy. Assigning the same battle again detaches and
        /// reattaches it, so it keeps a single subscription. Assigning null leaves nothing
        /// attached.
        /// </summary>
        private PresentationBattle HoveredPresentationBattle
        {
            get
            {
                return hoveredPresentationBattle;
            }
            set
            {
                if (hoveredPresentationBattle != null)
                {
                    hoveredPresentationBattle.ActionExecuted -= PresentationActionExecuted;
                }

                hoveredPresentationBattle = value;

                if (this.hoveredPresentationBattle != null)
                {
                    hoveredPresentationBattle.ActionExecuted += PresentationActionExecuted;
                }
            }
        }

        #endregion

        #region PinsSubset_Old<PresentationBattleUnit> overrides

        /// <summary>
        /// Uses type tests, so subclasses of either cursor type also qualify.
        /// </summary>
        public override bool IsReadyForActivation()
        {
            Cyrotor.Mercury.Presentation.Cursor currentCursor = Presentation.PresentationCursorController.CurrentCursor;

            return currentCursor is BaseSquadronDamageCursor
                || currentCursor is ArmyBombardCursor;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            Presentation.PresentationCursorController.PositionChanged += PresentationCursorControllerOnPositionChanged;
        }

        protected override void OnDeactivated()
        {
            Presentation.PresentationCursorController.PositionChanged -= PresentationCursorControllerOnPositionChanged;
            // Setting the property to null goes through its setter, which removes the
            // ActionExecuted handler from the last hovered battle.
            this.HoveredPresentationBattle = null;
            base.OnDeactivated();
        }

        protected override void Refresh()
        {
            SetPresentationInfo(this.HoveredPresentationBattle?.AllUnits, int.MaxValue);
        }

        protected override bool PinMustBeShown(PresentationBattleUnit presentationInfo, int index)
        {
            // A unit whose SimulationEntityGuid is 0 is treated as having no simulation entity and
            // gets no pin.
            if (presentationInfo == null || presentationInfo.SimulationEntityGuid == 0)
            {
                return false;
            }

            if (this.HoveredPresentationBattle == null)
            {
                return false;
            }

            if (!this.HoveredPresentationBattle.IsBattleStateValidForSelection)
            {
                return false;
            }

            int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            // Until the battle state passes WaitingExecutionOfAllActions, only the local empire's
            // units are pinned. This compares the numeric order of BattleState values.
            if ((BattleState)this.HoveredPresentationBattle.CurrentBattleState <= BattleState.WaitingExecutionOfAllActions && presentationInfo.EmpireIndex != localEmpireIndex)
            {
                return false;
            }

            int tileIndex = presentationInfo.BattleUnitInfoRef.WorldPosition.ToTileIndex();
            if (!Presentation.PresentationVisibilityController.IsTileVisible(tileIndex))
            {
                return false;
            }

            if (presentationInfo.BattleUnitInfo.BattleUnitState != BattleUnitState.Alive)
            {
                return false;
            }

            // A stealth unit of another empire is shown only if its tile is detected. The local
            // empire's own stealth units always pass this check.
            if (presentationInfo.BattleUnitInfoRef.IsStealth && presentationInfo.EmpireIndex != localEmpireIndex && !Presentation.PresentationVisibilityController.IsTileDetected(tileIndex))
            {
                return false;
            }

            Camera camera = CameraGraphicService.Camera;
            Vector3 pinPosition = PositioningUtils.ComputePawnsPinPosition(presentationInfo);
            Vector2 screenPosition = PositioningUtils.ComputeScreenPosition(ref pinPosition, camera);
            float distanceCameraToPin = Vector3.Distance(pinPosition, camera.transform.position);

            Vector2 pinDimension = defaultPinWidthAndHeightWithoutLine;
            // Adds the same line height that RefreshPinPosition gives the pin, so a pin counts as
            // on screen while its line is still visible.
            pinDimension.y += pinLineHeightFactor / distanceCameraToPin;

            return PositioningUtils.IsPinInsideScreen(screenPosition, pinDimension);
        }

        protected override void RefreshPinPosition(Pin<PresentationBattleUnit> pin, int index)
        {
            BattleUnitPin battleUnitPin = (BattleUnitPin)pin;
            Camera camera = CameraGraphicService.Camera;
            Vector3 pinPosition = PositioningUtils.ComputePawnsPinPosition(battleUnitPin.PresentationInfo);
            Vector2 screenPosition = PositioningUtils.ComputeScreenPosition(ref pinPosition, camera);
            float distanceCameraToPin = Vector3.Distance(pinPosition, camera.transform.position);

            battleUnitPin.PinLine.Height = pinLineHeightFactor / distanceCameraToPin;
            battleUnitPin.UITransform.Position2D = screenPosition;
        }

        protected override int ComputeRowIndex(PresentationBattleUnit info, int index)
        {
            return info.WorldPosition.Row;
        }

        #endregion

        #region Callbacks

        private void PresentationCursorControllerOnPositionChanged(WorldPosition newWorldPosition, WorldPosition oldWorldPosition)
        {
            // Looks up the battle at CurrentHighlightedPosition rather than at the handler's
            // argument. A null result clears the hovered battle, and Refresh then passes null
            // units.
            this.HoveredPresentationBattle = Presentation.PresentationBattleReportController.GetBattleAt(Presentation.PresentationCursorController.CurrentHighlightedPosition);
            Dirtyfy();
        }

        private void PresentationActionExecuted(PresentationBattle presentationBattle)
        {
            Dirtyfy();
        }

        #endregion
    }
}

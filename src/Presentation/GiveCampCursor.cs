/*
 * Cursor used while an army chooses a settlement to give its camp to. Activate starts the
 * give-camp snapshot for the army and listens for its data. The first data update that matches
 * this army centres the camera on the settlement of the first entry in the local empire's sorted
 * give-camp list. A left click with no valid entity under the cursor returns to the default
 * cursor. Any other click, and a left click on an entity, goes to the base cursor.
 */
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;

namespace Cyrotor.Mercury.Presentation
{
    public class GiveCampCursor : Cursor
    {
        public SimulationEntityGUID ArmyGUID
        {
            get { return this.armyGUID; }
        }

        public override void Activate(SimulationEntityGUID armyGUID)
        {
            IWorldMapProvider worldMapService = RenderContextAccess.GetInstance<IWorldMapProvider>(this.renderContext);
            // Remains null when no world map provider instance is found for this render context.
            this.worldMapFeedbackProvider = worldMapService != null ? worldMapService.WorldMapFeedbackProvider : null;

            this.armyGUID = armyGUID;
            // Arms the one-shot camera centring for this activation.
            this.firstDataChanged = true;

            Snapshots.GiveCampCursorSnapshot.Start(armyGUID);
            Snapshots.GiveCampCursorSnapshot.PresentationDataChanged += this.GiveCampCursorSnapshot_PresentationDataChanged;

            base.Activate(armyGUID);
        }

        public override void Deactivate()
        {
            // Base deactivation runs first, and then the snapshot subscription is removed and the
            // snapshot stopped.
            base.Deactivate();

            Snapshots.GiveCampCursorSnapshot.PresentationDataChanged -= this.GiveCampCursorSnapshot_PresentationDataChanged;
            Snapshots.GiveCampCursorSnapshot.Stop();

            this.firstDataChanged = false;
            this.armyGUID = SimulationEntityGUID.Zero;
            this.worldMapFeedbackProvider = null;
        }

        public override void Back()
        {
            Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
        }

        public override void OnClick(MouseButton mouseButton)
        {
            if (mouseButton == MouseButton.Left)
            {
                PresentationEntity entityView = Presentation.PresentationCursorController.GetValidEntityUnderCursor();
                if (entityView == null)
                {
                    this.Back();
                    return;
                }
            }

            base.OnClick(mouseButton);
        }

        protected override void ActivateTutorialDomain()
        {
            Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.Camera, SimulationEntityGUID.Zero);
        }

        [Cyrotor.Graphics.RenderContext.RenderContextAttribute]
        private int renderContext;

        private SimulationEntityGUID armyGUID = SimulationEntityGUID.Zero;

        private IWorldMapFeedbackProvider worldMapFeedbackProvider;

        private bool firstDataChanged;

        private void GiveCampCursorSnapshot_PresentationDataChanged()
        {
            if (!this.firstDataChanged)
            {
                return;
            }

            GiveCampCursorSnapshot.Data data = Snapshots.GiveCampCursorSnapshot.PresentationData;
            if (data.ArmyGUID != this.armyGUID)
            {
                // Skip self inflicted events
                return;
            }

            if (data.LocalEmpireSortedGiveCampInfo.Length > 0)
            {
                // Entry 0 of the sorted list is taken. Its settlement index selects the settlement
                // whose tile the camera is centred on.
                ref AvailableGiveCampInfo givecampInfo = ref data.LocalEmpireSortedGiveCampInfo.Data[0];
                ref SettlementInfo settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[givecampInfo.SettlementInfoIndex];
                Presentation.PresentationCameraController.CenterCameraAt(settlementInfo.TileIndex);
            }

            // Cleared even when the list was empty, so later updates never move the camera during
            // this activation.
            this.firstDataChanged = false;
        }
    }
}

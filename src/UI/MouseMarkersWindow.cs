/*
 * Shows a text box beside the mouse for one of a fixed set of marker clients, each of which
 * decides whether it applies and what text and state to show. On Load the window lists the clients
 * in priority order. Refresh keeps one current client and activates the first activable one when
 * there is none. Each frame SpecificUpdate asks the current client to rebuild its text only when
 * that client is dirty, then clamps the box inside the window near the mouse. Clients subscribe to
 * the cursor's mouse-covered event between presentation start and shutdown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using UnityEngine;
using Cursor = Cyrotor.Mercury.Presentation.Cursor;

namespace Cyrotor.Mercury.UI
{
    public partial class MouseMarkersWindow : GameWindow
    {
        /// <summary>
        /// Invisible must stay the first member, value 0, because SpecificUpdate hides the box when
        /// the state compares equal to 0.
        /// </summary>
        public enum MarkerState
        {
            Invisible,
            Instructive,
            Valid,
            Invalid
        }

        /// <summary>
        /// A client is drawn only while it is the window's current client, and only on frames after
        /// something has set its dirty flag.
        /// </summary>
        public abstract class AbstractClient
        {
            private MouseMarkersWindow mouseMarkerWindow;
            private bool isActivated;
            private bool dirty;

            public abstract bool IsActivable { get; }
            public virtual bool HiddenOverUI => true;
            public bool IsActivated => isActivated;
            public bool Dirty => dirty;

            /// <summary>
            /// Implementations append their text to the builder and return its kind; an empty
            /// builder hides the box whatever state is returned.
            /// </summary>
            protected abstract MarkerState Refresh(StringBuilder text);

            public virtual void OnPresentationStarted()
            {
                Cursor.OnMouseCovered += Dirtyfy;
            }

            public virtual void OnPresentationShuttingDown()
            {
                Cursor.OnMouseCovered -= Dirtyfy;
            }

            public virtual void OnCursorChanged(Cursor cursor)
            {
            }

            public MarkerState RefreshNow(StringBuilder text)
            {
                // The flag is cleared before Refresh runs, so a Dirtyfy raised during Refresh
                // survives and triggers another rebuild on a later frame.
                dirty = false;
                // While the mouse is over UI, clients that hide over UI return Invisible without
                // calling Refresh, and the builder stays empty.
                if (HiddenOverUI && UIInteractivityManager.IsMouseCovered)
                {
                    return MarkerState.Invisible;
                }
                return Refresh(text);
            }

            public void Activate(MouseMarkersWindow window)
            {
                // The window is stored before OnActivate so that OnInvalidInput already reaches it
                // during activation; IsActivated turns true only afterwards.
                mouseMarkerWindow = window;
                OnActivate();
                isActivated = true;
            }

            public void Deactivate()
            {
                // The teardown runs in reverse order: the flag drops first and the window
                // reference is cleared last, so OnDeactivate can still give invalid-input
                // feedback.
                isActivated = false;
                OnDeactivate();
                mouseMarkerWindow = null;
            }

            protected virtual void OnActivate()
            {
            }

            protected virtual void OnDeactivate()
            {
            }

            protected void Dirtyfy()
            {
                dirty = true;
            }

            protected void OnInvalidInput()
            {
                // Without an active window the call does nothing.
                mouseMarkerWindow?.FeedbackInvalidInput();
            }
        }

        /// <summary>
        /// These instances are created once per window and are also reachable by other code through
        /// these fields; Load decides which of them take part and in what order.
        /// </summary>
        public readonly InfluenceBombClient InfluenceBomb = new InfluenceBombClient();

        public readonly CampCreationClient CampCreation = new CampCreationClient();

        public readonly BaseArmyCursorClient BaseArmyCursor = new BaseArmyCursorClient();

        public readonly DistrictPlacementCursorClient DistrictPlacementCursor = new DistrictPlacementCursorClient();

        public readonly EmpireWideConstructionPlacementCursorClient EmpireWidePlacementCursor = new EmpireWideConstructionPlacementCursorClient();

        public readonly BattleCursorClient BattleCursor = new BattleCursorClient();

        public readonly ArmyBombardClient ArmyBombard = new ArmyBombardClient();

        public readonly SquadronDamageClient SquadronDamageCursor = new SquadronDamageClient();

        public readonly PopulationAssignationClient PopulationAssignation = new PopulationAssignationClient();

        public readonly ResourceDepositInvestmentClient ResourceDepositInvestementClient = new ResourceDepositInvestmentClient();

        public readonly StealTerritoryCursorClient StealTerritoryClient = new StealTerritoryCursorClient();

        public readonly PingCursorClient PingClient = new PingCursorClient();

        public bool IsBoxVisible => boxPanel.Shown;

        [SerializeField]
        private MouseMarkersWindow_BoxPanel boxPanel;

        [SerializeField]
        private UIAnimatorComponent invalidInputAnimator;

        /// <summary>
        /// The box is placed at the mouse position plus this offset before it is clamped to the
        /// window.
        /// </summary>
        [SerializeField]
        private Vector2 defaultBoxOffset = new Vector2(28f, 0f);

        /// <summary>
        /// List order is priority order: TryFindClient picks the first activable entry.
        /// </summary>
        private List<AbstractClient> allClients = new List<AbstractClient>();

        private AbstractClient currentClient;

        private StringBuilder stringBuilder = new StringBuilder();

        private TerrainTooltipHolderWindow terrainTooltipWindow;

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();
            for (int i = 0; i < allClients.Count; i++)
            {
                allClients[i].OnPresentationStarted();
            }
            terrainTooltipWindow = Helpers.WindowsUtils.GetWindow<TerrainTooltipHolderWindow>();
        }

        public override void OnPresentationShuttingDown()
        {
            terrainTooltipWindow = null;
            for (int i = 0; i < allClients.Count; i++)
            {
                allClients[i].OnPresentationShuttingDown();
            }
            base.OnPresentationShuttingDown();
        }

        public override void OnCursorChange(Cursor cursor)
        {
            base.OnCursorChange(cursor);
            for (int i = 0; i < allClients.Count; i++)
            {
                allClients[i].OnCursorChanged(cursor);
            }
            Dirtyfy();
        }

        public void FeedbackInvalidInput()
        {
            if (!invalidInputAnimator.InProgress)
            {
                // The animation restarts only when it is not already running, so repeated invalid
                // inputs during one playback do not cut it short.
                invalidInputAnimator.ResetToBeginning(withEvents: true);
                invalidInputAnimator.Play();
            }
        }

        protected override void Load()
        {
            base.Load();
            allClients.Add(InfluenceBomb);
            allClients.Add(CampCreation);
            // StealTerritoryClient is added third, ahead of the clients declared before it, so it
            // wins over them when several are activable.
            allClients.Add(StealTerritoryClient);
            allClients.Add(BaseArmyCursor);
            allClients.Add(DistrictPlacementCursor);
            allClients.Add(EmpireWidePlacementCursor);
            allClients.Add(BattleCursor);
            allClients.Add(ArmyBombard);
            allClients.Add(SquadronDamageCursor);
            allClients.Add(PopulationAssignation);
            allClients.Add(ResourceDepositInvestementClient);
            allClients.Add(PingClient);
        }

        protected override void Unload()
        {
            if (currentClient != null)
            {
                // The current client is deactivated before the list is cleared so its OnDeactivate
                // still runs with the window attached.
                currentClient.Deactivate();
                currentClient = null;
            }
            allClients.Clear();
            base.Unload();
        }

        protected override void SpecificUpdate()
        {
            base.SpecificUpdate();
            if (currentClient == null)
            {
                return;
            }
            // A current client that is no longer activable is not drawn here; Refresh is where it
            // gets replaced, and this only calls the window's own Dirtyfy.
            if (!currentClient.IsActivable)
            {
                Dirtyfy();
                return;
            }
            if (currentClient.Dirty)
            {
                MarkerState markerState = currentClient.RefreshNow(stringBuilder);
                // The box shows only for a non-Invisible state with non-empty text.
                boxPanel.UpdateVisibility(markerState != 0 && stringBuilder.Length > 0);
                if (boxPanel.Hidden)
                {
                    return;
                }
                boxPanel.SetText(markerState, stringBuilder);
                // The builder is cleared after the panel has copied it into its label, so the same
                // builder can be reused on the next rebuild.
                stringBuilder.Clear();
                terrainTooltipWindow.ForceTooltipUnbind();
            }
            // The position is recomputed on every frame while the box is shown, even without a
            // rebuild, so the box keeps following the mouse.
            if (boxPanel.Shown)
            {
                boxPanel.UITransform.Position2D = ComputeBoxPosition();
            }
        }

        protected override void Refresh()
        {
            base.Refresh();
            if (currentClient != null && !currentClient.IsActivable)
            {
                currentClient.Deactivate();
                currentClient = null;
                boxPanel.Hide();
            }
            // A new client is searched for only when none is current, so a higher-priority client
            // that becomes activable does not displace one that is still activable.
            if (currentClient == null && TryFindClient(out currentClient))
            {
                currentClient.Activate(this);
            }
        }

        private bool TryFindClient(out AbstractClient result)
        {
            result = null;
            for (int i = 0; i < allClients.Count; i++)
            {
                AbstractClient abstractClient = allClients[i];
                if (abstractClient.IsActivable)
                {
                    result = abstractClient;
                    break;
                }
            }
            return result != null;
        }

        private Vector2 ComputeBoxPosition()
        {
            UITransform uITransform = boxPanel.UITransform;
            // With a zero pivot the computed position is the box's corner, which is what the
            // clamping against window size minus box size assumes.
            uITransform.Pivot = Vector2.zero;
            uITransform.LeftAnchor = uITransform.LeftAnchor.SetAttach(attach: false);
            Vector2 mousePosition = UIInteractivityManager.Instance.GetMousePosition();
            Vector2 widthHeight = uITransform.WidthHeight;
            Vector2 windowWidthHeight = base.UITransform.WidthHeight;
            Vector2 boxPosition = mousePosition + defaultBoxOffset;
            // Example: window 1920×1080, box 300×50, mouse (1800, 500), offset (28, 0). Then x =
            // min(1828, 1620) = 1620 and y = min(500, 1030) = 500. A box larger than the window
            // gives a negative limit, and the following Max pins it to 0.
            boxPosition.x = Mathf.Min(boxPosition.x, windowWidthHeight.x - widthHeight.x);
            boxPosition.x = Mathf.Max(boxPosition.x, 0f);
            boxPosition.y = Mathf.Min(boxPosition.y, windowWidthHeight.y - widthHeight.y);
            boxPosition.y = Mathf.Max(boxPosition.y, 0f);
            // The left anchor's offset is added back to x after clamping.
            return boxPosition + new Vector2(uITransform.LeftAnchor.Offset, 0f);
        }
    }

    /// <summary>
    /// The box that follows the mouse with the text of the active mouse marker client; its text
    /// colour tells whether the text instructs, confirms or refuses.
    /// </summary>
    public class MouseMarkersWindow_BoxPanel : Cyrotor.UI.Windows.UIPanel
    {
        [SerializeField]
        private Cyrotor.UI.Renderers.UILabel label;

        [SerializeField]
        private Color instructiveColor = Color.white;

        [SerializeField]
        private Color validColor = Color.white;

        [SerializeField]
        private Color invalidColor = Color.red;

        /// <summary>
        /// The kind of the text shown last.
        /// </summary>
        public MouseMarkersWindow.MarkerState MarkerState { get; private set; }

        /// <summary>
        /// Shows the text with the colour of its kind; the builder is only read.
        /// </summary>
        public void SetText(MouseMarkersWindow.MarkerState markerState, StringBuilder text)
        {
            // The state is recorded even when no label is assigned.
            this.MarkerState = markerState;
            if (this.label == null)
            {
                return;
            }
            this.label.Text = text.ToString();
            // Invisible and Valid both fall to the default branch and use the valid colour.
            switch (markerState)
            {
                case MouseMarkersWindow.MarkerState.Instructive:
                    this.label.Color = this.instructiveColor;
                    break;
                case MouseMarkersWindow.MarkerState.Invalid:
                    this.label.Color = this.invalidColor;
                    break;
                default:
                    this.label.Color = this.validColor;
                    break;
            }
        }
    }
}

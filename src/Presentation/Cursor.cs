/*
 * Provides the base cursor behaviour that concrete cursors override. It tracks the current and
 * previous world positions and whether the mouse is covered. Activate copies the controller's
 * highlighted position into both positions and then calls the subclass's tutorial hook. Deactivate
 * marks both positions invalid. By default a right click calls Back, and a left click selects the
 * first target under the mouse. Update sets or clears hover feedback on that target every time it
 * runs.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using Cyrotor.Framework;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Sound;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public abstract class Cursor
    {
        #region Public Variables

        /// <summary>
        /// Holds a bit mask with only the PresentationCursorTarget layer set, built in the
        /// constructor.
        /// </summary>
        public int LayerMask;

        public bool TraverseAll;

        #endregion

        #region Protected Variables

        protected WorldPosition worldPosition;
        protected WorldPosition lastWorldPosition;
        protected bool isMouseCovered;

        private IAudioModulesService audioModulesService;

        #endregion

        #region Constructors

        public Cursor()
        {
            // Converts the layer index into a single-bit mask, for example layer 9 gives 512.
            this.LayerMask = 1 << UnityEngine.LayerMask.NameToLayer("PresentationCursorTarget");
            this.TraverseAll = true;

            // The audio service is looked up once here, and SendAudioEvent uses it afterwards.
            audioModulesService = Services.GetService<IAudioModulesService>();
        }

        #endregion

        #region Public Methods

        public abstract void Back();

        public virtual void Activate(SimulationEntityGUID simulationEntityGUID)
        {
            // Setting both positions to the same value means the first position change sees no
            // stale previous position.
            this.worldPosition = this.lastWorldPosition = Presentation.PresentationCursorController.CurrentHighlightedPosition;

            this.ActivateTutorialDomain();
        }

        public virtual void Deactivate()
        {
            // Both positions become Invalid, so nothing from the last activation carries over.
            this.worldPosition = this.lastWorldPosition = WorldPosition.Invalid;
        }

        public virtual void OnPositionChanged(WorldPosition @new, WorldPosition last)
        {
            this.worldPosition = @new;
            this.lastWorldPosition = last;
        }

        public virtual void OnClick(MouseButton mouseButton)
        {
            if (mouseButton == MouseButton.Right)
            {
                Back();
            }
            else if (mouseButton == MouseButton.Left)
            {
                Presentation.PresentationCursorController.SelectFirstTargetUnderMouse();
            }
        }

        public virtual void OnDrag(MouseButton mouseButton)
        {
        }

        public virtual void OnDown(MouseButton mouseButton)
        {
        }

        public virtual void OnDraw()
        {

        }

        public virtual void OnGUI()
        {

        }

        public virtual void OnUp(MouseButton mouseButton)
        {
        }

        /// <summary>
        /// This event is static and has no arguments: a change on any cursor raises it, and
        /// handlers must read the new state elsewhere.
        /// </summary>
        public static event System.Action OnMouseCovered;

        public virtual void OnMouseCoveredChanged(bool isMouseCovered)
        {
            this.isMouseCovered = isMouseCovered;
            // With no subscribers the event is null and the invoke is skipped.
            OnMouseCovered?.Invoke();
        }

        public virtual void Update()
        {
            var entity = Presentation.PresentationCursorController.GetFirstTargetUnderMouse();
            // The hover is cleared both when nothing is under the mouse and when the entity there
            // cannot show hover feedback.
            if (entity != null && entity.CanShowHoveredFeedback)
            {
                Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.SetHoveredByCursor(entity);
            }
            else
            {
                Presentation.PresentationCursorController.PresentationUnitFeedbackHolderManager.SetHoveredByCursor(null);
            }
        }

        protected void SendAudioEvent(StaticString audioEvent)
        {
            audioModulesService.SendAudioEvent(audioEvent);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Activate calls this after it has set both positions.
        /// </summary>
        protected abstract void ActivateTutorialDomain();

        #endregion
    }
}

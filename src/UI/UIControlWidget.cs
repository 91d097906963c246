/*
 * Base for interactive widgets that route input through a UIControlResponder. The responder is
 * built on first use by a subclass factory, and every public input event is a pass-through to it.
 * It is registered with the UIInteractivityManager singleton while the widget is loaded and
 * globally visible. Transform visibility and interactivity changes keep that registration, the
 * manager's static revision counter and the responder's state in step. Audio plays only for
 * subclasses that also implement IAudioControllerOwner.
 */
using UnityEngine;

using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Audio;

using UnityDebug = UnityEngine.Debug;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// IsMask is fixed to false and Contains defers to the UITransform, so hit testing uses the
    /// transform's shape unless a subclass overrides Contains.
    /// </summary>
    [RequireComponent(typeof(UITransform))]
    [ExecuteInEditMode]
    public abstract class UIControlWidget : UIWidget, IUIControl
    {
        #region Events

        /// <summary>
        /// As with every event below, subscribing goes through ControlResponder, which creates the
        /// responder if none exists yet.
        /// </summary>
        public event System.Action<IUIControl, Vector2> Tick
        {
            add { this.ControlResponder.Tick += value; }
            remove { this.ControlResponder.Tick -= value; }
        }
        public event System.Action<IUIControl, Vector2> MouseEnter
        {
            add { this.ControlResponder.MouseEnter += value; }
            remove { this.ControlResponder.MouseEnter -= value; }
        }

        public event System.Action<IUIControl, Vector2> MouseLeave
        {
            add { this.ControlResponder.MouseLeave += value; }
            remove { this.ControlResponder.MouseLeave -= value; }
        }

        public event System.Action<IUIControl, Vector2> LeftMouseDown
        {
            add { this.ControlResponder.LeftMouseDown += value; }
            remove { this.ControlResponder.LeftMouseDown -= value; }
        }

        public event System.Action<IUIControl, Vector2> LeftMouseUp
        {
            add { this.ControlResponder.LeftMouseUp += value; }
            remove { this.ControlResponder.LeftMouseUp -= value; }
        }

        public event System.Action<IUIControl, Vector2> MiddleMouseDown
        {
            add { this.ControlResponder.MiddleMouseDown += value; }
            remove { this.ControlResponder.MiddleMouseDown -= value; }
        }

        public event System.Action<IUIControl, Vector2> MiddleMouseUp
        {
            add { this.ControlResponder.MiddleMouseUp += value; }
            remove { this.ControlResponder.MiddleMouseUp -= value; }
        }

        public event System.Action<IUIControl, Vector2> RightMouseDown
        {
            add { this.ControlResponder.RightMouseDown += value; }
            remove { this.ControlResponder.RightMouseDown -= value; }
        }

        public event System.Action<IUIControl, Vector2> RightMouseUp
        {
            add { this.ControlResponder.RightMouseUp += value; }
            remove { this.ControlResponder.RightMouseUp -= value; }
        }

        public event System.Action<IUIControl> FocusGain
        {
            add { this.ControlResponder.FocusGain += value; }
            remove { this.ControlResponder.FocusGain -= value; }
        }

        public event System.Action<IUIControl> FocusLoss
        {
            add { this.ControlResponder.FocusLoss += value; }
            remove { this.ControlResponder.FocusLoss -= value; }
        }

        public event System.Action<IUIControl, float> MouseScroll
        {
            add { this.ControlResponder.MouseScroll += value; }
            remove { this.ControlResponder.MouseScroll -= value; }
        }

        public event System.Action<IUIControl, Vector2> AxisUpdate2D
        {
            add { this.ControlResponder.AxisUpdate2D += value; }
            remove { this.ControlResponder.AxisUpdate2D -= value; }
        }

        public event System.Action<IUIControl, KeyCode> KeyDown
        {
            add { this.ControlResponder.KeyDown += value; }
            remove { this.ControlResponder.KeyDown -= value; }
        }

        public event System.Action<IUIControl, KeyCode> KeyUp
        {
            add { this.ControlResponder.KeyUp += value; }
            remove { this.ControlResponder.KeyUp -= value; }
        }
        #endregion
        #region Properties

        /// <summary>
        /// Visibility needs the component enabled, up to date and globally visible; IsInteractive
        /// adds global transform interactivity, so a widget can be visible without being
        /// interactive, but never the reverse.
        /// </summary>
        public bool IsVisible { get { return this.enabled && this.IsUpToDate && this.TransformVisibleGlobally; } }
        public bool IsInteractive { get { return this.enabled && this.IsUpToDate && this.TransformVisibleGlobally && this.TransformInteractiveGlobally; } }
        public bool IsMask { get { return false; } }

        /// <summary>
        /// 1 &lt;&lt; 12 is 4096, so the default mask 4096 - 1 = 4095 has the twelve lowest flag
        /// bits set.
        /// </summary>
        [SerializeField, HideInInspector]
        private UIEventBlockingMask blockedEvents = (UIEventBlockingMask)(1 << 12) - 1; // Block all events by default.  

        public virtual UIEventBlockingMask BlockedEvents { get { return this.blockedEvents; } set { this.blockedEvents = value; } }

        [SerializeField, HideInInspector]
        private bool focusable;
        public bool Focusable { get { return this.focusable; } set { this.focusable = value; } }
        public bool Focused { get { return this.ControlResponder.Focused; } }

        /// <summary>
        /// Reads the field instead of ControlResponder, so the responder must already exist, as it
        /// does after Load.
        /// </summary>
        public bool Hovered { get { return this.controlResponder.Hovered; } }

        /// <summary>
        /// Empty here; the renderer-owning subclasses override these to allocate and release their
        /// renderer's atoms.
        /// </summary>
        protected override void AllocateAtoms() { }
        protected override void DeallocateAtoms() { }
        #endregion

        protected UIControlResponder controlResponder;
        /// <summary>
        /// Builds the responder through the subclass factory on first access and caches it in
        /// controlResponder for every later call.
        /// </summary>
        protected UIControlResponder ControlResponder
        {
            get
            {
                if (this.controlResponder == null)
                {
                    this.controlResponder = this.InstantiateResponder();
                }
                return this.controlResponder;
            }
        }

        protected abstract UIControlResponder InstantiateResponder();

        public virtual bool Contains(Vector2 pointPosition)
        {
            return this.UITransform.Contains(pointPosition);
        }

        /// <summary>
        /// Widgets that do not implement IAudioControllerOwner skip the sound without any error.
        /// </summary>
        public virtual void TryTriggerAudioEvent(StaticString interactivityEvent)
        {
            IAudioControllerOwner owner = this as IAudioControllerOwner;
            if (owner != null)
            {
                owner.AudioController.TryTriggerEvent(interactivityEvent);
            }
        }

        /// <summary>
        /// Uses the field directly, like Hovered; reactivity is refreshed only while the widget is
        /// visible.
        /// </summary>
        public virtual void ResetState()
        {
            this.controlResponder.ResetState();
            if (this.IsVisible)
            {
                this.controlResponder.UpdateReactivity(false);
            }
        }

        /// <summary>
        /// Asks the manager to offer the event to this widget's responder alone; the second
        /// overload also supplies the mouse screen position.
        /// </summary>
        public bool TryCatchEvent(ref InputEvent inputEvent)
        {
            return UIInteractivityManager.Instance.TryCatchEventByOneResponder(this.ControlResponder, ref inputEvent);
        }
        public bool TryCatchEvent(ref InputEvent inputEvent, Vector2 mouseScreenPosition)
        {
            return UIInteractivityManager.Instance.TryCatchEventByOneResponder(this.ControlResponder, ref inputEvent, mouseScreenPosition);
        }

        #region UIWidget implementation
        protected override void Load()
        {
            base.Load();

            if (this.ControlResponder == null)
            {
                this.InstantiateResponder();
            }

            // Registration depends on visibility at load time; a widget loaded while hidden is
            // registered later by OnTransformVisibleGloballyChanged.
            if (this.IsVisible)
            {
                UIInteractivityManager.Instance.RegisterResponder(this.controlResponder);
            }
        }

        protected override void Unload()
        {
            // Unregistration is skipped when no manager instance exists.
            if (UIInteractivityManager.Instance != null)
            {
                UIInteractivityManager.Instance.UnregisterResponder(this.ControlResponder);
            }

            base.Unload();
        }

        protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
        {
            base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);

            if (this.Loaded)
            {
                // Every visibility change of a loaded widget increments the shared static counter
                // before the responder is registered or unregistered.
                ++UIInteractivityManager.SortedRespondersRevisionIndex;

                if (currentlyVisible)
                {
                    UIInteractivityManager.Instance.RegisterResponder(this.controlResponder);
                }
                else
                {
                    UIInteractivityManager.Instance.UnregisterResponder(this.controlResponder);
                }

                // A widget that is hidden or not interactive has its responder state cleared
                // first; reactivity is then refreshed with true here, whereas the interactivity
                // handler passes false.
                if (!this.IsInteractive)
                {
                    this.controlResponder.ResetState();
                }

                this.controlResponder.UpdateReactivity(true);
            }
        }

        protected override void OnTransformInteractiveGloballyChanged(bool previouslyInteractive, bool currentlyInteractive)
        {
            if (this.Loaded)
            {
                // Only a responder with a non-negative ResponderIndex bumps the counter; the state
                // reset and the reactivity update run either way.
                if (this.controlResponder.ResponderIndex >= 0)
                {
                    ++UIInteractivityManager.SortedRespondersRevisionIndex;
                }

                if (!this.IsInteractive)
                {
                    this.ControlResponder.ResetState();
                }

                this.ControlResponder.UpdateReactivity(false);
            }
        }
        #endregion
    }
}

/*
 * Adds button behaviour to a control widget. Each click event passes through to a
 * UIButtonResponder that the base class creates lazily. Audio is driven by a serialized
 * AudioController whose profile is told which interactivity events a button can play.
 * HandleOnMouseDown and HandleDoubleClicks are fixed to false.
 */
using UnityEngine;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Audio;
using Cyrotor.UI.Renderers;


namespace Cyrotor.Mercury.UI
{
    [RequireComponent(typeof(UITransform))]
    [ExecuteInEditMode]
    public abstract class UIButtonWidget : UIControlWidget, IUIButton, IAudioControllerOwner
    {
        #region Events

        /// <summary>
        /// Adding or removing a handler goes through ButtonResponder, so subscribing before Load
        /// already creates the responder.
        /// </summary>
        public event System.Action<IUIButton> LeftClick
        {
            add { this.ButtonResponder.LeftClick += value; }
            remove { this.ButtonResponder.LeftClick -= value; }
        }
        public event System.Action<IUIButton> MiddleClick
        {
            add { this.ButtonResponder.MiddleClick += value; }
            remove { this.ButtonResponder.MiddleClick -= value; }
        }

        public event System.Action<IUIButton> RightClick
        {
            add { this.ButtonResponder.RightClick += value; }
            remove { this.ButtonResponder.RightClick -= value; }
        }

        public event System.Action<IUIButton> DoubleLeftClick
        {
            add { this.ButtonResponder.DoubleLeftClick += value; }
            remove { this.ButtonResponder.DoubleLeftClick -= value; }
        }

        public event System.Action<IUIButton> DoubleMiddleClick
        {
            add { this.ButtonResponder.DoubleMiddleClick += value; }
            remove { this.ButtonResponder.DoubleMiddleClick -= value; }
        }

        public event System.Action<IUIButton> DoubleRightClick
        {
            add { this.ButtonResponder.DoubleRightClick += value; }
            remove { this.ButtonResponder.DoubleRightClick -= value; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Always false, and assignments are discarded, so this option cannot be switched on
        /// through this class.
        /// </summary>
        public bool HandleOnMouseDown
        {
            get { return false; }
            set { }
        }

        public bool HandleDoubleClicks
        {
            get { return false; }
            set { }
        }
        #endregion

        #region IAudioControllerOwner

        /// <summary>
        /// Serialized but hidden in the inspector, and this class never assigns it; SetAudioProfile
        /// and the audio trigger in UIControlWidget both expect it to be present.
        /// </summary>
        [SerializeField, HideInInspector]
        private AudioController audioController;
        AudioController IAudioControllerOwner.AudioController { get { return this.audioController; } }

        public void SetAudioProfile(AudioProfile audioProfile)
        {
            this.audioController.Profile = audioProfile;
        }

        /// <summary>
        /// Lists the eight events the button's profile may play: enter, leave, and single and
        /// double clicks for each of the three mouse buttons.
        /// </summary>
        void IAudioControllerOwner.InitializeAudioProfile(AudioProfile audioProfile)
        {
            audioProfile.Initialize(
                AudioEvent.Interactivity.MouseEnter,
                AudioEvent.Interactivity.MouseLeave,
                AudioEvent.Interactivity.LeftClick,
                AudioEvent.Interactivity.DoubleLeftClick,
                AudioEvent.Interactivity.MiddleClick,
                AudioEvent.Interactivity.DoubleMiddleClick,
                AudioEvent.Interactivity.RightClick,
                AudioEvent.Interactivity.DoubleRightClick);
        }
        #endregion
        
        #region UIWidget implementation

        /// <summary>
        /// ButtonResponder casts ControlResponder to UIButtonResponder, so an override returning
        /// any other responder type would make every click event accessor throw
        /// InvalidCastException.
        /// </summary>
        protected override UIControlResponder InstantiateResponder()
        {
            return new UIButtonResponder(this);
        }
        #endregion

        private UIButtonResponder ButtonResponder { get { return (UIButtonResponder)this.ControlResponder; } }
    }

}

/*
 * Adds toggle behaviour to a control widget. It keeps a serialized on/off state, passes the Switch
 * and double-click events through to a UIToggleResponder, and owns an AudioController whose
 * profile is told about enter, leave, switch-on and switch-off sounds. The double-click,
 * explorer-like and mouse-up options are fixed to false.
 */
using UnityEngine;

using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Audio;
using Cyrotor.UI.Styles.Scene;


namespace Cyrotor.Mercury.UI
{
    [RequireComponent(typeof(UITransform))]
    [ExecuteInEditMode]
    public abstract class UIToggleWidget : UIControlWidget, IUIToggle, IAudioControllerOwner
    {
        #region Events
        /// <summary>
        /// Subscribing here or to DoubleLeftClick goes through ToggleResponder, which creates the
        /// responder if it does not exist yet.
        /// </summary>
        public event System.Action<IUIToggle, bool> Switch
        {
            add { this.ToggleResponder.Switch += value; }
            remove { this.ToggleResponder.Switch -= value; }
        }

        public event System.Action<IUIToggle, bool> DoubleLeftClick
        {
            add { this.ToggleResponder.DoubleLeftClick += value; }
            remove { this.ToggleResponder.DoubleLeftClick -= value; }
        }
        #endregion

        #region Properties
        [SerializeField]
        [Header("Toggle")]
        private bool state;
        /// <summary>
        /// The setter stores the value and asks the responder to refresh its reactivity, creating
        /// the responder if needed; the setter itself raises no Switch event.
        /// </summary>
        public bool State { get { return this.state; } set { this.state = value; this.ToggleResponder.UpdateReactivity(false); } }

        /// <summary>
        /// This class only stores and exposes the flag; it never reads it itself.
        /// </summary>
        [SerializeField]
        private bool clickDoesntSwitchOff;

        public bool ClickDoesntSwitchOff { get { return this.clickDoesntSwitchOff; } set { this.clickDoesntSwitchOff = value; } }

        /// <summary>
        /// These three options always return false and ignore any value written to them.
        /// </summary>
        public bool HandleDoubleClicks
        {
            get { return false; }
            set { }
        }
        public bool WindowsExplorerLike
        {
            get { return false; }
            set { }
        }
        public bool HandleOnMouseUp
        {
            get { return false; }
            set { }
        }
        #endregion

        #region IAudioControllerOwner

        [SerializeField, HideInInspector]
        private AudioController audioController;
        AudioController IAudioControllerOwner.AudioController { get { return this.audioController; } }

        public void SetAudioProfile(AudioProfile audioProfile)
        {
            this.audioController.Profile = audioProfile;
        }

        /// <summary>
        /// Four events are declared, against the button's eight, because a toggle only sounds on
        /// enter, leave, switch-on and switch-off.
        /// </summary>
        void IAudioControllerOwner.InitializeAudioProfile(AudioProfile audioProfile)
        {
            audioProfile.Initialize(
                AudioEvent.Interactivity.MouseEnter,
                AudioEvent.Interactivity.MouseLeave,
                AudioEvent.Interactivity.SwitchOn,
                AudioEvent.Interactivity.SwitchOff);
        }
        #endregion
        
        #region UIWidget implementation

        /// <summary>
        /// ToggleResponder casts to UIToggleResponder, so this override fixes the responder type
        /// that every toggle event and the State setter depend on.
        /// </summary>
        protected override UIControlResponder InstantiateResponder()
        {
            return new UIToggleResponder(this);
        }
        #endregion

        private UIToggleResponder ToggleResponder { get { return (UIToggleResponder)this.ControlResponder; } }
    }
}

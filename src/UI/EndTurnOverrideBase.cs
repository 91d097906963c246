/*
 * Shared base for end-turn overrides that keeps the registration flag itself and only talks to the
 * end-turn window when that flag must change. A subclass sets the protected properties, implements
 * IsRegistrationDirty and ShouldRegister, and calls Refresh. Refresh asks ShouldRegister only when
 * the registration is dirty, then registers or unregisters to match its answer. Activate, Load,
 * Unload and OnEndTurnOverrideChanged are empty hooks for subclasses.
 */
using Cyrotor.UI;
using Cyrotor.UI.Audio;
using Cyrotor.UI.Multiplayer;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    [Serializable]
    public abstract class EndTurnOverrideBase : IEndTurnOverride
    {
        #region Inspector fields
        [SerializeField]
        private UITexture icon = UITexture.None;
        [SerializeField]
        private AudioProfile audioProfile;
        #endregion

        #region Private fields
        [NonSerialized] // Not needed, just to make it clear
        private bool isRegistered;
        #endregion

        #region IEndTurnOverride
        public bool IsRegistered
        {
            get
            {
                return isRegistered;
            }
        }

        public virtual AudioProfile AudioProfile
        {
            get
            {
                return audioProfile;
            }
        }

        public virtual UITexture Icon
        {
            get
            {
                return icon;
            }
        }

        public bool Ignorable
        {
            get;
            protected set;
        }

        public bool Interactable
        {
            get;
            protected set;
        }

        public bool AutoActivate
        {
            get;
            protected set;
        }

        public int Priority
        {
            get;
            protected set;
        }

        public string Tooltip
        {
            get;
            protected set;
        }

        public virtual void Activate()
        {
        }

        public virtual void Load()
        {
        }
        public virtual void Unload()
        {
        }
        public virtual void OnEndTurnOverrideChanged(IEndTurnOverride currentOverride)
        {
        }

        /// <summary>
        /// Only unregisters when the flag says registered, so repeated calls do not hit the window
        /// again; the flag is cleared so a later Refresh can register anew.
        /// </summary>
        public void Unregister(EndTurnWindow endTurnWindow)
        {
            if (this.isRegistered)
            {
                endTurnWindow.UnregisterOverride(this);
                this.isRegistered = false;
            }
        }

        protected void Refresh(EndTurnWindow endTurnWindow)
        {
            if (!IsRegistrationDirty())
            {
                return;
            }

            bool shouldRegister = ShouldRegister();
            // Comparing with the stored flag keeps a steady answer from re-registering on every
            // refresh; a registered override whose ShouldRegister stays true makes no window call.
            if (this.isRegistered != shouldRegister)
            {
                if (shouldRegister)
                {
                    endTurnWindow.RegisterOverride(this);
                }
                else
                {
                    endTurnWindow.UnregisterOverride(this);
                }
                this.isRegistered = shouldRegister;
            }
        }

        protected abstract bool IsRegistrationDirty();

        protected abstract bool ShouldRegister();
        #endregion
    }
}

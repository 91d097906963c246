/*
 * Base window for intrusive content. Its explicit IIntrusiveWindow members record which
 * IntrusiveData (type and Id) the window shows, apply that data's audio profile and keep the
 * closure callback, then pass the data to the subclass's abstract Bind and Unbind. Exit input and
 * RequestClosure only invoke the callback supplied at Bind. Showing and hiding set and clear the
 * narrator controller's IntrusiveIsDisplayed flag.
 */
using System;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Audio;
using Cyrotor.UI.Windows;


namespace Cyrotor.Mercury.UI
{
    public abstract class IntrusiveWindow : GameWindow, IIntrusiveWindow
    {
        private IntrusiveData.Type intrusiveType;
        private int intrusiveId = -1;

        private AudioProfile initialAudioProfile;
        private Action onClosureRequested;

        UIWindow IIntrusiveWindow.Window => this;

        /// <summary>
        /// Exit events not consumed by the base window become a closure request and are reported as
        /// handled.
        /// </summary>
        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            if (base.CatchInputEvent(ref inputEvent))
            {
                return true;
            }

            if (inputEvent.IsExitEvent())
            {
                this.RequestClosure();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Falls back to the profile captured in Load when the data carries none. This keeps a
        /// window re-bound to data without a profile from keeping the previous data's profile.
        /// </summary>
        void IIntrusiveWindow.Bind(ref IntrusiveData intrusiveData, Action onClosureRequested)
        {
            this.intrusiveType = intrusiveData.IntrusiveType;
            this.intrusiveId = intrusiveData.Id;
            this.SetAudioProfile(intrusiveData.IntrusiveAudioProfile ?? this.initialAudioProfile);
            this.onClosureRequested = onClosureRequested;

            this.Bind(ref intrusiveData);
        }

        /// <summary>
        /// The subclass unbinds first, while identity and callback are still set. Afterwards the
        /// window reports Invalid/-1 and matches no valid data.
        /// </summary>
        void IIntrusiveWindow.Unbind()
        {
            this.Unbind();

            this.onClosureRequested = null;
            this.intrusiveType = IntrusiveData.Type.Invalid;
            this.intrusiveId = -1;
        }

        bool IIntrusiveWindow.IsBoundTo(ref IntrusiveData data)
        {
            return data.Equals(this.intrusiveType, this.intrusiveId);
        }

        bool IIntrusiveWindow.IsBoundTo(IntrusiveData.Type type, int id)
        {
            return type == this.intrusiveType && this.intrusiveId == id;
        }

        void IIntrusiveWindow.RequestClosure()
        {
            this.RequestClosure();
        }

        protected override void Load()
        {
            base.Load();
            // Captured after base.Load so it records the profile the window was loaded with; Bind
            // uses it as the fallback.
            this.initialAudioProfile = this.AudioController.Profile;
        }

        protected override void Unload()
        {
            this.initialAudioProfile = null;
            base.Unload();
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);
            Mercury.Presentation.Presentation.PresentationNarratorController.IntrusiveIsDisplayed = true;
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);
            Mercury.Presentation.Presentation.PresentationNarratorController.IntrusiveIsDisplayed = false;
        }

        /// <summary>
        /// Does nothing when the window is unbound, since the callback is then null.
        /// </summary>
        protected void RequestClosure()
        {
            this.onClosureRequested?.Invoke();
        }

        protected abstract void Bind(ref IntrusiveData data);

        protected abstract void Unbind();
    }
}

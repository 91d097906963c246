/*
 * Base for the session's finite states. Begin subscribes to session and metadata changes, stores
 * the concrete state type under the "SessionState" metadata key and starts DoRun as a coroutine.
 * Run then steps that coroutine each tick until it finishes, and End unsubscribes. Subclasses
 * override DoRun and the change handlers, and a stopped session sends any state to
 * SessionState_Shutdown.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Runtime;

namespace Cyrotor.Mercury.Session
{
    using System;
    using System.Collections;
    using UnityEngine;

    internal abstract class SessionState : FiniteState
    {
        public SessionState(Cyrotor.Mercury.Session.Session session)
        {
            this.Session = session;
        }

        public override void Begin(params object[] parameters)
        {
            base.Begin(parameters);
            this.Session.SessionChange += new EventHandler<SessionChangeEventArgs>(this.Session_SessionChange);
            this.Session.MetadataChange += new EventHandler<MetadataChangeEventArgs>(this.Session_MetadataChange);
            this.Session.Metadata.SetMetadata<string>("SessionState", base.GetType().ToString());
            // Exceptions thrown inside DoRun are passed to ExceptionHandler.
            this.coroutine = Cyrotor.Coroutine.StartCoroutine(this.DoRun(parameters), new EventHandler<CoroutineExceptionEventArgs>(this.ExceptionHandler));
        }

        public override void End(bool abort)
        {
            base.End(abort);
            this.Session.MetadataChange -= new EventHandler<MetadataChangeEventArgs>(this.Session_MetadataChange);
            this.Session.SessionChange -= new EventHandler<SessionChangeEventArgs>(this.Session_SessionChange);
        }

        public override void Run()
        {
            base.Run();
            if (this.coroutine != null)
            {
                this.coroutine.Run();
                if (this.coroutine.IsFinished)
                {
                    this.coroutine = null;
                }
            }
        }

        protected virtual IEnumerator DoRun(params object[] parameters)
        {
            yield break;
        }

        /// <summary>
        /// Adds each frame's time and reports it as progress for taskName: with deltaTime 0.2 and
        /// 0.5 seconds it takes three frames, the last reporting 0.6 of 0.5. Zero or fewer seconds
        /// returns at once.
        /// </summary>
        protected IEnumerator DoWaitForSeconds(string taskName, float seconds)
        {
            float accumulator = 0f;
            while (accumulator < seconds)
            {
                yield return null;
                accumulator += Time.deltaTime;
                LoadingScreen.SetProgress(taskName, accumulator, seconds);
            }
        }

        protected virtual void Session_MetadataChange(object sender, MetadataChangeEventArgs e)
        {
        }

        /// <summary>
        /// On stop, the handlers are removed before the shutdown state is posted, so no further
        /// changes reach this state.
        /// </summary>
        protected virtual void Session_SessionChange(object sender, SessionChangeEventArgs e)
        {
            if (e.SessionChangeAction == SessionChangeAction.Stopped)
            {
                this.Session.MetadataChange -= new EventHandler<MetadataChangeEventArgs>(this.Session_MetadataChange);
                this.Session.SessionChange -= new EventHandler<SessionChangeEventArgs>(this.Session_SessionChange);
                this.Session.PostStateChange(typeof(SessionState_Shutdown), new object[0]);
            }
        }

        /// <summary>
        /// Logs the exception and, when a runtime is available, sends it to its out-of-game state
        /// with a popup showing the exception.
        /// </summary>
        private void ExceptionHandler(object sender, CoroutineExceptionEventArgs e)
        {
            Diagnostics.LogException(e.Exception, 0);
            IRuntimeService service = Services.GetService<IRuntimeService>();
            if ((service != null) && (service.Runtime != null))
            {
                ExceptionPopup popup = new ExceptionPopup(e.Exception);
                service.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), new object[] { popup });
            }
        }

        private Cyrotor.Coroutine coroutine;

        public Cyrotor.Mercury.Session.Session Session;
    }
}

/*
 * Base for objects that drive a session through a finite state machine. DoStart posts the
 * machine's initial state when one is set, and LateUpdate advances the machine each frame, so
 * posted changes take effect there. PostStateChange forwards requests to the machine, and a wait
 * helper reports loading progress each frame.
 */
using System;
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Session;
using UnityEngine;

namespace Cyrotor.Mercury.Game
{
    internal abstract class GameInterface : IAsynchronousBehaviour
    {
        #region Constructor

        public GameInterface(Session.Session session)
        {
            this.Session = session;
            this.FiniteStateMachine = new FiniteStateMachine();
        }

        ~GameInterface()
        {
            this.Dispose(false);
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Returns an empty string when no state is current, and otherwise the type name of the
        /// current state.
        /// </summary>
        internal string CurrentStateName
        {
            get
            {
                return this.FiniteStateMachine.CurrentState == null ? String.Empty : this.FiniteStateMachine.CurrentState.GetType().Name;
            }
        }

        protected internal Session.Session Session
        {
            get;
            private set;
        }

        protected FiniteStateMachine FiniteStateMachine
        {
            get;
            private set;
        }

        #endregion Properties

        #region Methods

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual IEnumerator DoShutdown()
        {
            yield break;
        }

        public virtual IEnumerator DoStart()
        {
            if (this.FiniteStateMachine.InitialStateType != null)
            {
                this.FiniteStateMachine.PostStateChange(this.FiniteStateMachine.InitialStateType);
            }

            yield break;
        }

        public virtual void LateUpdate()
        {
            this.FiniteStateMachine.Update();
        }

        public void PostStateChange(Type type, params object[] parameters)
        {
            this.FiniteStateMachine.PostStateChange(type, parameters);
        }

        /// <summary>
        /// The disposed flag makes repeated calls return at once; the disposing flag is set only on
        /// the explicit Dispose path, not from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed == false)
            {
                if (disposing && this.disposing == false)
                {
                    this.disposing = true;
                }

                this.disposed = true;
            }
        }

        // Utilities
        protected IEnumerator DoWaitForSeconds(string taskName, float seconds)
        {
            // Adds each frame's delta time and reports progress after it. With seconds at 1 and
            // about 0.016 per frame, the loop runs about 60 frames and the last report may exceed
            // seconds. With seconds at 0, no progress is reported.
            float accumulator = 0.0f;
            while (accumulator < seconds)
            {
                yield return null;
                accumulator += Time.deltaTime;

                Mercury.LoadingScreen.SetProgress(taskName, accumulator, seconds);
            }
        }
        #endregion Methods

        #region Attributes

        private bool disposed;
        private bool disposing;

        #endregion Attributes
    }
}

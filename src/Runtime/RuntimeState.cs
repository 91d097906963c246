/*
 * Base for the runtime's finite states. On Begin it queues any RuntimeStatePopup parameters,
 * raising PopupEnqueued for each, then starts DoRun as a coroutine that Run advances once per
 * call; End empties the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Cyrotor.Framework;

namespace Cyrotor.Mercury.Runtime {
    internal abstract class RuntimeState : Framework.FiniteState {
        /// <summary>
        /// Raised after the popup is added, so handlers already see it in Popups.
        /// </summary>
        public event Action PopupEnqueued;

        Coroutine coroutine;
        Queue<RuntimeStatePopup> popups = new Queue<RuntimeStatePopup>();

        /// <summary>
        /// Returns the live queue; dequeuing from it removes popups from this state.
        /// </summary>
        public Queue<RuntimeStatePopup> Popups => this.popups;

        #region FiniteState Members

        public override void Begin(params object[] parameters) {
            base.Begin(parameters);

            // Resets the LogitechGSDK color scheme to DEFAULT on entering the state.
            LogitechGSDK.SetScheme(LogitechGSDK.ColorScheme.DEFAULT);

            if (parameters != null && parameters.Length > 0) {
                for (int parameterIndex = 0; parameterIndex < parameters.Length; parameterIndex++) {
                    if (parameters[parameterIndex] is RuntimeStatePopup popup) {
                        this.EnqueuePopup(popup);
                    }
                }
            }

            // Starts after popups are queued, so DoRun already finds them in Popups.
            this.coroutine = Coroutine.StartCoroutine(this.DoRun(parameters));
        }

        public override void End(bool abort) {
            base.End(abort);

            popups.Clear();
        }

        public override void Run() {
            base.Run();

            if (this.coroutine != null) {
                this.coroutine.Run();

                // A finished coroutine is dropped so later Run calls skip it.
                if (this.coroutine.IsFinished) {
                    this.coroutine = null;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The default body waits one step and ends; subclasses override it for their own work.
        /// </summary>
        protected virtual IEnumerator DoRun(params object[] parameters) {
            yield return null;
        }

        protected void EnqueuePopup(RuntimeStatePopup newPopup) {
            popups.Enqueue(newPopup);

            PopupEnqueued?.Invoke();
        }

        #endregion
    }
}

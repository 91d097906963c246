/*
 * Serves as the base for every game client state. Begin starts DoRun as a coroutine with the
 * state's parameters, Run advances it on each call until it finishes, and exceptions reported by
 * the coroutine are logged. Subclasses put their flow in DoRun and reach the shared client through
 * GameClient.
 */
using System.Collections;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Game
{
    internal abstract class GameClientState : FiniteState
    {
        /// <summary>
        /// Null once DoRun has finished, so later Run calls only run the base.
        /// </summary>
        private Coroutine coroutine;

        #region Constructors

        public GameClientState(GameClient gameClient)
        {
            this.GameClient = gameClient;
        }

        #endregion
        #region Protected Properties

        protected GameClient GameClient { get; }

        #endregion

        public override void Begin(params object[] parameters)
        {
            // Base.
            base.Begin(parameters);

            // Start coroutine.
            this.coroutine = Coroutine.StartCoroutine(this.DoRun(parameters), this.ExceptionHandler);
        }

        public override void Run()
        {
            // Base.
            base.Run();

            // Update coroutines.
            if (this.coroutine != null)
            {
                this.coroutine.Run();

                if (this.coroutine.IsFinished)
                {
                    this.coroutine = null;
                }
            }
        }

        #region Routines

        protected virtual IEnumerator DoRun(params object[] parameters)
        {
            yield break;
        }

        #endregion

        private void ExceptionHandler(object sender, CoroutineExceptionEventArgs e)
        {
            Diagnostics.LogException(e.Exception);
        }
    }
}

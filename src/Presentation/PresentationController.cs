using Cyrotor.Framework;

namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// Base class for the controllers in Presentation layer.
    /// </summary>
    public abstract class PresentationController : Behaviour
    {
        /// <summary>
        /// Moves from NotStarted to Starting to Started to Shutdown through the protected On*
        /// helpers; derived classes must call them from DoStart and DoShutdown.
        /// </summary>
        public enum PresentationControllerStatusEnum
        {
            NotStarted,
            Starting,
            Started,
            Shutdown
        }

        /// <summary>
        /// Status of this Presentation Controller.
        /// </summary>
        [System.NonSerialized]
        protected PresentationControllerStatusEnum status = PresentationControllerStatusEnum.NotStarted;

        /// <summary>
        /// Gets the status of this Presentation Controller.
        /// </summary>
        public PresentationControllerStatusEnum Status => status;

        /// <summary>
        /// Indicates if this Presentation layer has been shutdown or not.
        /// </summary>
        public bool HasBeenShutdown => status == PresentationControllerStatusEnum.Shutdown;

        /// <summary>
        /// Indicates if this Presentation layer has been started or not.
        /// </summary>
        public bool HasBeenStarted => status == PresentationControllerStatusEnum.Started;

        /// <summary>
        /// Coroutine for starting this Presentation layer.
        /// </summary>
        public abstract System.Collections.IEnumerator DoStart();

        /// <summary>
        /// Coroutine for stopping this Presentation layer.
        /// </summary>
        public abstract System.Collections.IEnumerator DoShutdown();

        /// <summary>
        /// Number of load operations required by this controller.
        /// </summary>
        /// <returns>Default 1.</returns>
        public virtual int LoadingPartCount()
        {
            return 1;
        }

        /// <summary>
        /// Number of load operations executed by this controller.
        /// </summary>
        /// <returns>Default 1 if the Start coroutine has finished, 0 otherwise.</returns>
        public virtual int PartLoaded()
        {
            // Counts as loaded only once Started, so a controller stuck in Starting holds loading
            // progress at 0.
            return HasBeenStarted ? 1 : 0;
        }

        /// <summary>
        /// Update method called at the beginning of the frame.
        /// </summary>
        internal virtual void OnUpdate()
        {
        }

        /// <summary>
        /// Update method called at the end of the frame.
        /// </summary>
        internal virtual void OnLateUpdate()
        {
        }

        /// <summary>
        /// Just called to reflect the fact that the derived classed has shut down.
        /// </summary>
        protected void OnPresentationControllerShutdown()
        {
            this.status = PresentationControllerStatusEnum.Shutdown;
        }

        /// <summary>
        /// Just called to reflect the fact that the derived classed has started.
        /// Needed because our generic PresentationController initialization routines cannot access the derived class implementations.
        /// </summary>
        protected void OnPresentationControllerStarted()
        {
            this.status = PresentationControllerStatusEnum.Started;
        }

        /// <summary>
        /// Just called to reflect the fact that the derived classed is in the starting process.
        /// </summary>
        protected void OnPresentationControllerStarting()
        {
            this.status = PresentationControllerStatusEnum.Starting;
        }
    }
}

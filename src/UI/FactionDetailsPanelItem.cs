/*
 * Base for the panel's items. It tracks whether an item is bound and whether async work is still
 * pending, and calls the subclass's Present once both conditions allow it: immediately in OnBind
 * if nothing is running, or later from the completion callback when the last operation finishes.
 */
using System;
using Cyrotor.UI;
using Cyrotor.UI.Bindings;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;

namespace Cyrotor.Mercury.UI
{
    public abstract class FactionDetailsPanelItem : UIComponent
    {
        public bool CanBeShown
        {
            get
            {
                return isBound && !isWaitingForAsync;
            }
        }

        public abstract void Unbind();

        protected override void Load()
        {
            base.Load();

            isBound = false;
            isWaitingForAsync = false;
        }

        protected abstract bool AnyAsyncOperationStarted();
        protected abstract void Present();

        protected void OnBind()
        {
            isBound = true;

            // Subclasses start their async operations before calling OnBind, so the pending check
            // here sees any operation still in the Processing state.
            isWaitingForAsync = AnyAsyncOperationStarted();
            if (CanBeShown)
            {
                Present();
            }
        }

        protected void OnUnbind()
        {
            isBound = false;
        }

        /// <summary>
        /// Each finishing operation re-checks all of them. With two operations, the first to
        /// complete sees the other still processing, and only the last one triggers Present.
        /// Callbacks arriving after Unbind are ignored.
        /// </summary>
        protected void AsyncOperation_UponCompletion(Cyrotor.Mercury.RequestAsyncOperation asyncOperation)
        {
            if (isBound == false)
            {
                return;
            }

            isWaitingForAsync = AnyAsyncOperationStarted();
            if (CanBeShown)
            {
                Present();
            }
        }

        /// <summary>
        /// After logging, a failed operation goes through the completion path, so the item can
        /// still become showable and present whatever data it has.
        /// </summary>
        protected void AsyncOperation_UponException(Cyrotor.Mercury.RequestAsyncOperation asyncOperation, Exception exception)
        {
            Cyrotor.UI.Diagnostics.LogException(exception);

            AsyncOperation_UponCompletion(asyncOperation);
        }

        private bool isBound;
        private bool isWaitingForAsync;
    }
}

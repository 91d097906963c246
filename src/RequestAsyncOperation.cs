/*
 * Tracks one request sent to the sandbox as a small state machine that starts in Started and moves
 * once to Success, Exception or Cancelled. SendRequestToSandbox posts the request and chains the
 * ticket's callbacks, which close the operation through TryClose or Close(exception). Callers
 * attach handlers with the Upon methods and can poll IsDone or yield on DoWaitForCompletion. When
 * a cancelled operation's request comes back, Close dismisses it by calling the dismissed action
 * and then Reset.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using System;
using System.Collections;
namespace Cyrotor.Mercury
{
    public abstract class RequestAsyncOperation : IAsyncOperation
    {
        /// <summary>
        /// True from posting until the request completes, and TryClose refuses to close while it is
        /// set; volatile, so no read uses a cached value.
        /// </summary>
        public volatile bool IsWaitingForSandbox;
        public uint TicketNumber;
        Action<RequestAsyncOperation> operationDismissed;
        Action<RequestAsyncOperation> operationCompleted;
        Action<RequestAsyncOperation> operationCancelled;
        Action<RequestAsyncOperation, Exception> operationException;
        public RequestAsyncOperation(Action<RequestAsyncOperation> dismissedAction)
        {
            // A new operation is already live, so handlers can be attached before Start is called.
            Status = AsyncStatus.Started;
            this.operationDismissed = dismissedAction;
        }
        public Exception LastException { get; private set; }
        public bool IsDone { get => Status != AsyncStatus.Started; }
        public AsyncStatus Status { get; private set; }
        public IEnumerator DoWaitForCompletion()
        {
            // Yields once per iteration until any terminal status is reached; run as a coroutine,
            // it checks once per frame.
            while (this.Status == AsyncStatus.Started)
            {
                yield return null;
            }
            yield break;
        }
        public virtual void Cancel()
        {
            // Only the status changes here; the sandbox request keeps running, and when it
            // finishes, Close dismisses the operation.
            if (this.Status == AsyncStatus.Started)
            {
                this.Status = AsyncStatus.Cancelled;
            }
        }
        public void Dismiss()
        {
            this.operationDismissed(this);
            this.Reset();
        }
        public virtual bool TryClose()
        {
            if (this.IsWaitingForSandbox)
            {
                return false;
            }
            this.Close();
            return true;
        }
        public RequestAsyncOperation UponCompletion(Action<RequestAsyncOperation> operationCompleted)
        {
            // If the operation has already succeeded, the handler runs now; if it is still
            // running, the handler is stored, replacing any earlier one; any other status ignores
            // it. The other Upon methods follow the same pattern.
            switch (this.Status)
            {
                case AsyncStatus.Success: operationCompleted(this); break;
                case AsyncStatus.Started: this.operationCompleted = operationCompleted; break;
            }
            return this;
        }
        public RequestAsyncOperation UponException(Action<RequestAsyncOperation, Exception> operationException)
        {
            switch (this.Status)
            {
                case AsyncStatus.Exception: operationException(this, this.LastException); break;
                case AsyncStatus.Started: this.operationException = operationException; break;
            }
            return this;
        }
        public RequestAsyncOperation UponCancellation(Action<RequestAsyncOperation> operationCancelled)
        {
            switch (this.Status)
            {
                case AsyncStatus.Cancelled: operationCancelled(this); break;
                case AsyncStatus.Started: this.operationCancelled = operationCancelled; break;
            }
            return this;
        }
        protected virtual void Close()
        {
            switch (this.Status)
            {
                // A cancelled operation is dismissed rather than completed, so no success handler
                // runs.
                case AsyncStatus.Cancelled: this.Dismiss(); break;
                case AsyncStatus.Started:
                    this.Status = AsyncStatus.Success;
                    if (this.operationCompleted != null)
                    {
                        this.operationCompleted(this);
                    }
                    break;
            }
        }
        protected virtual void Close(Exception exception)
        {
            switch (this.Status)
            {
                case AsyncStatus.Cancelled: this.Dismiss(); break;
                // The exception is kept so that an UponException attached later still receives it.
                case AsyncStatus.Started:
                    this.LastException = exception;
                    this.Status = AsyncStatus.Exception;
                    if (this.operationException != null)
                    {
                        this.operationException(this, exception);
                    }
                    break;
            }
        }
        protected void Start()
        {
            // Resets the flags for reuse; handlers attached earlier stay in place.
            this.IsWaitingForSandbox = false;
            this.LastException = null;
            this.Status = AsyncStatus.Started;
        }
        protected void SendRequestToSandbox(Request request)
        {
            // Set before posting, so a TryClose that arrives in between cannot close the operation
            // early.
            this.IsWaitingForSandbox = true;
            PostRequestTicket p = SandboxManager.PostAndTrackRequest(request);
            this.TicketNumber = p.Billet.TicketNumber;

            p.UponCompletion(SandboxRequest_UponCompletion).UponException(SandboxRequest_UponException);

        }
        protected virtual void Reset()
        {
            this.LastException = null;
            // Clears the error and the success and exception handlers, so a dismissed operation no
            // longer holds them.
            this.operationCompleted = null;
            this.operationException = null;
        }
        protected void SandboxRequest_UponCompletion()
        {
            this.IsWaitingForSandbox = false;
            // Completion goes through TryClose, so a subclass override can still decline to close.
            this.TryClose();
        }
        protected void SandboxRequest_UponException(Exception exception)
        {
            this.LastException = exception;
            this.Close(this.LastException);
        }
    }
}

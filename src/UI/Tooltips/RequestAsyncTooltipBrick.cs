/*
 * Base class for tooltip bricks whose data comes from a request sent to the effect mapper service.
 * Bind stops if the base bind fails; otherwise it runs the synchronous TryBind and always tries to
 * start the async request as well. For that, a pooled or new request is filled by TryBindRequest
 * and, if accepted, sent as a tracked operation. When the operation completes, fails or is
 * cancelled, its request goes back to the pool, and the data of a completed operation is bound
 * through the typed BindRequestedData overload.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
  using Cyrotor;
  using Cyrotor.Framework;
  using Cyrotor.Mercury.EffectMapper;
  using Cyrotor.Mercury.Interop;
  using System;
  using System.Collections.Generic;

  public abstract partial class RequestAsyncTooltipBrick<TRequest> : AsyncTooltipBrick<RequestTooltipAsyncOperation> where TRequest : Request, new()
  {
    /// <summary>
    /// Holds requests that are free for reuse. ReleaseRequest and a rejected TryBindRequest add to
    /// it, and GetOrCreateRequest takes from the front.
    /// </summary>
    private List<TRequest> requestsPool = new List<TRequest>();

    protected abstract bool TryBindRequest(string message, object target, object context, TRequest request);

    protected abstract bool BindRequestedData(TRequest request);

    /// <summary>
    /// The data of a finished operation is bound through the request that it answered.
    /// </summary>
    protected sealed override bool BindRequestedData(RequestTooltipAsyncOperation requestAsyncOperation)
    {
      // The operation must be non-null and must carry a request of this brick's type; otherwise
      // nothing is bound and the result is false.
      return requestAsyncOperation != null && requestAsyncOperation.CurrentRequest is TRequest request && this.BindRequestedData(request);
    }

    protected sealed override bool Bind(string message, object target, object context)
    {
      bool isShown = false;
      if (!base.Bind(message, target, context))
        return false;
      // The non-short-circuit | starts the async request even when TryBind has already returned
      // true, so the brick shows if either part succeeds.
      bool isShownBySyncBind = isShown | this.TryBind(message, target, context);
      return isShownBySyncBind | this.TryStartAsyncOperation(message, target, context);
    }

    protected virtual bool TryBind(string message, object target, object context) => true;

    private bool TryStartAsyncOperation(string message, object target, object context)
    {
      TRequest request = this.GetOrCreateRequest();
      // A rejected request goes straight back to the pool so that it can be reused.
      if (!this.TryBindRequest(message, target, context, request))
      {
        this.requestsPool.Add(request);
        return false;
      }
      // Completion, failure and cancellation all go through handlers that release the request.
      this.TrackAsyncOperation(Services.GetService<IEffectMapperService>().GetRequestTooltipAsyncOperation((Request)request).UponCompletion(new Action<RequestAsyncOperation>(this.OnRequestTooltipAsyncOperationCompleted)).UponException(new Action<RequestAsyncOperation, Exception>(this.OnRequestTooltipAsyncOperationFailed)).UponCancellation(new Action<RequestAsyncOperation>(this.OnRequestTooltipAsyncOperationCancelled)));
      return true;
    }

    private TRequest GetOrCreateRequest()
    {
      TRequest request = default (TRequest);
      if (this.requestsPool.Count > 0)
      {
        request = this.requestsPool[0];
        this.requestsPool.RemoveAt(0);
      }
      // The null-coalescing also covers a null entry taken from the pool.
      return request ?? new TRequest();
    }

    /// <summary>
    /// Gives the request of a finished operation back to the pool, for the next bind.
    /// </summary>
    private void ReleaseRequest(RequestAsyncOperation requestAsyncOperation)
    {
      // A request is released only when it belongs to a tooltip operation, has this brick's type,
      // and is not already in the pool, so repeated callbacks for one operation add it only once.
      if (requestAsyncOperation is RequestTooltipAsyncOperation requestTooltipAsyncOperation && requestTooltipAsyncOperation.CurrentRequest is TRequest request && !this.requestsPool.Contains(request))
      {
        this.requestsPool.Add(request);
      }
    }

    private void OnRequestTooltipAsyncOperationCancelled(
      RequestAsyncOperation requestAsyncOperation)
    {
      this.ReleaseRequest(requestAsyncOperation);
    }

    private void OnRequestTooltipAsyncOperationCompleted(
      RequestAsyncOperation requestAsyncOperation)
    {
      this.ReleaseRequest(requestAsyncOperation);
      this.OnAsyncOperationCompleted(requestAsyncOperation);
    }

    private void OnRequestTooltipAsyncOperationFailed(
      RequestAsyncOperation requestAsyncOperation,
      Exception exception)
    {
      this.ReleaseRequest(requestAsyncOperation);
      this.OnAsyncOperationFailed(requestAsyncOperation, exception);
    }
  }
}

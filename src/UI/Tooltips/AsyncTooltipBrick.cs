/*
 * Base for tooltip bricks whose content arrives through a RequestAsyncOperation. A subclass starts
 * a request, attaches OnAsyncOperationCompleted and OnAsyncOperationFailed as callbacks and passes
 * it to TrackAsyncOperation. While that operation is stored the brick is not ready, and on
 * completion BindRequestedData decides whether it can be shown. Rebinding or unbinding cancels a
 * request that is still pending.
 */
using Cyrotor;
using Cyrotor.Mercury;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
  public abstract class AsyncTooltipBrick<TAsyncOperation> : TooltipBrick where TAsyncOperation : RequestAsyncOperation
  {
    protected TAsyncOperation currentAsyncOperation;
    private bool canBeShown;

    public override bool IsReady => object.Equals((object) this.currentAsyncOperation, (object) null);

    public override bool CanBeShown => this.IsReady && this.canBeShown;

    public override void Unbind()
    {
      if (!object.Equals((object) this.currentAsyncOperation, (object) null))
      {
        this.currentAsyncOperation.Cancel();
        TAsyncOperation asyncOperation = default (TAsyncOperation);
        this.currentAsyncOperation = asyncOperation;
      }
      base.Unbind();
    }

    protected override bool Bind(string message, object target, object context)
    {
      if (!object.Equals((object) this.currentAsyncOperation, (object) null))
        this.Unbind();
      bool bound = base.Bind(message, target, context);
      // canBeShown is true here only when nothing is pending; for a tracked request the completion
      // callback sets it from BindRequestedData.
      this.canBeShown = bound && this.IsReady;
      return bound;
    }

    protected abstract bool BindRequestedData(TAsyncOperation request);

    protected void TrackAsyncOperation(RequestAsyncOperation asyncOperation)
    {
      AsyncStatus status = asyncOperation.Status;
      // An operation that is no longer pending is not stored, so IsReady stays true.
      if (status != AsyncStatus.Pending)
        return;
      this.currentAsyncOperation = asyncOperation as TAsyncOperation;
    }

    protected void OnAsyncOperationCompleted(RequestAsyncOperation asyncOperation)
    {
      this.canBeShown = this.BindRequestedData(asyncOperation as TAsyncOperation);
      asyncOperation.Dismiss();
      this.currentAsyncOperation = default (TAsyncOperation);
    }

    protected void OnAsyncOperationFailed(RequestAsyncOperation asyncOperation, Exception exception)
    {
      Diagnostics.LogException(exception);
      asyncOperation.Dismiss();
      this.currentAsyncOperation = default (TAsyncOperation);
    }
  }
}

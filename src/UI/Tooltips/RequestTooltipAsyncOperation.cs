/*
 * An async operation that keeps the request it sends to the sandbox, so that tooltip bricks can
 * read that request back through CurrentRequest.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
  using Cyrotor;
  using Cyrotor.Framework;
  using Cyrotor.Mercury.EffectMapper;
  using Cyrotor.Mercury.Interop;
  using System;

  public class RequestTooltipAsyncOperation : RequestAsyncOperation
  {
    private Request currentRequest;

    public RequestTooltipAsyncOperation(
      Action<RequestAsyncOperation> dismissedAction)
      : base(dismissedAction)
    {
    }

    public Request CurrentRequest => this.currentRequest;

    public void Start(Request request)
    {
      // The request is stored before the operation starts and before it is sent; Reset clears it.
      this.currentRequest = request;
      this.Start();
      this.SendRequestToSandbox(request);
    }

    protected override void Reset()
    {
      base.Reset();
      this.currentRequest = (Request) null;
    }
  }
}

/*
 * Requests the faith breakdown of a religion in one territory, creating the request on the first
 * Start and reusing it afterwards. Callers read results through FaithBreakdownRequest, which is
 * null before the first Start.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using System;

namespace Cyrotor.Mercury.EffectMapper {
    public class FaithBreakdownAsyncOperation : RequestAsyncOperation
    {
        public FaithBreakdownAsyncOperation(Action<RequestAsyncOperation> dismissedAction) : base(dismissedAction) { }

        public RequestFaithBreakdown FaithBreakdownRequest
        {
            get
            {
                return this.faithBreakdownRequest;
            }
        }

        public void Start(int religionIndex, int territoryIndex)
        {
            base.Start();
            if (this.faithBreakdownRequest == null)
            {
                this.faithBreakdownRequest = new RequestFaithBreakdown();
            }

            // Start does not clear the breakdown output; it is emptied only in Reset.
            this.faithBreakdownRequest.ReligionIndex = religionIndex;
            this.faithBreakdownRequest.TerritoryIndex = territoryIndex;
            base.SendRequestToSandbox(this.faithBreakdownRequest);
        }

        /// <summary>
        /// The breakdown output is cleared when the operation is dismissed, so it stays readable
        /// after the close.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            this.faithBreakdownRequest.PropertyBreakdownOutput.Clear();
        }

        private RequestFaithBreakdown faithBreakdownRequest;
    }
}

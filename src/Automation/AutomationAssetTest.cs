/*
 * Base ScriptableObject for automation tests. Subclasses supply the DoTest coroutine. The order
 * helpers post an order to the sandbox and wait on its ticket; when forceSuccess is set, they keep
 * reposting the same order until the ticket's result is Processed.
 */
using System;
using System.Collections;
using UnityEngine;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;

namespace Cyrotor.Mercury.Automation
{
    public abstract class AutomationAssetTest : ScriptableObject
    {
        public abstract IEnumerator DoTest();

        /// <summary>
        /// Has the event-handler signature for coroutine exceptions and only passes e.Exception to
        /// Diagnostics.LogException.
        /// </summary>
        protected void DefaultExceptionHandler(object sender, CoroutineExceptionEventArgs e)
        {
            Diagnostics.LogException(e.Exception);
        }
        protected IEnumerator DoPostAndWaitOrder(Order order, int empireIndex, bool forceSuccess = true)
        {
            PostOrderTicket ticket;

            do
            {
                // A fresh ticket is taken on every pass and waited on. With forceSuccess false,
                // the loop runs exactly once, whatever the result.
                ticket = SandboxManager.PostAndTrackOrder(order, empireIndex);
                yield return ticket.DoWaitForCompletion();
            }
            while (forceSuccess && ticket.Result != PostOrderResponse.Processed);
        }

        protected IEnumerator DoPostAndWaitOrder(EditorOrder order, bool forceSuccess = true)
        {
            PostOrderTicket ticket;

            do
            {
                // EditorOrder variant: same retry loop, but posted without an empire index.
                ticket = SandboxManager.PostAndTrackOrder(order);
                yield return ticket.DoWaitForCompletion();
            }
            while (forceSuccess && ticket.Result != PostOrderResponse.Processed);
        }
    }
}

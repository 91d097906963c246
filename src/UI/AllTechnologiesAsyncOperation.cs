/*
 * Sends a sandbox request for the technologies of one empire as an asynchronous operation,
 * creating the request object on the first start and reusing it afterwards with only the empire
 * index changed.
 */
using Cyrotor.Mercury.Interop;
using System;

namespace Cyrotor.Mercury.UI
{
	public class AllTechnologiesAsyncOperation : RequestAsyncOperation
	{
		public RequestAllTechnologies AllTechnologiesRequest;

		public AllTechnologiesAsyncOperation(Action<RequestAsyncOperation> dismissedAction)
			: base(dismissedAction)
		{
		}

		public void Start(int myEmpireIndex)
		{
			Start();
			if (AllTechnologiesRequest == null)
			{
				AllTechnologiesRequest = new RequestAllTechnologies();
			}
			AllTechnologiesRequest.EmpireIndex = myEmpireIndex;
			SendRequestToSandbox(AllTechnologiesRequest);
		}
	}
}

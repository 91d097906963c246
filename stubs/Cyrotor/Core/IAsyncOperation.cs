// Stand-in for the framework's asynchronous operation contract.
using System.Collections;

namespace Cyrotor
{
	public interface IAsyncOperation
	{
		AsyncStatus Status { get; }

		bool IsDone { get; }

		IEnumerator DoWaitForCompletion();

		void Cancel();
	}
}

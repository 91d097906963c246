// Stand-in for the framework's asynchronous operation on a request that may be cancelled safely.
namespace Cyrotor
{
	public interface SafeOptionalAsyncOperation<TRequest, TResult> : IAsyncOperation
	{
	}
}

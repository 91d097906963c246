// Stand-in for the framework's asynchronous operation status.
namespace Cyrotor
{
	public enum AsyncStatus
	{
		None,
		Pending,
		Started,
		Running,
		Processing,
		InProgress,
		Success,
		Completed,
		Cancelled,
		Faulted,
		Exception
	}
}

// Stand-in for the framework's asynchronous operation status (Started is the other name of Pending: a request reads as pending once started; Completed the other name of Success: a request answered reads as completed).
namespace Cyrotor
{
	public enum AsyncStatus
	{
		None,
		Pending,
		Started = Pending,
		Running,
		Processing,
		InProgress,
		Success,
		Completed = Success,
		Cancelled,
		Faulted,
		Exception
	}
}

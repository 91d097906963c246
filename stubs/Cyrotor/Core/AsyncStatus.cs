// Stand-in for the framework's asynchronous operation status (Started and Running are other names of Pending, Completed of Success: a request reads as pending once started, as completed once answered).
namespace Cyrotor
{
	public enum AsyncStatus
	{
		None,
		Pending,
		Started = Pending,
		Running = Pending,
		Processing,
		InProgress,
		Success,
		Completed = Success,
		Cancelled,
		Faulted,
		Exception
	}
}

// Stand-in for the framework's reason given to a member whose connection is ended.
namespace Cyrotor.Framework.Session
{
	public enum NetworkConnectionError
	{
		None,
		ConnectionRejected
	}
}

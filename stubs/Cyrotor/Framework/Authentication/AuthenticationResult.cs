// Stand-in for the framework's authentication results.
namespace Cyrotor.Framework.Authentication
{
	public enum AuthenticationResult
	{
		Invalid,
		Valid,
		Waiting,
		AuthenticationSuccess,
		AuthenticationFailed,
		AuthenticationRevoked,
		AuthenticationTimedOut,
		ErrorOccurred
	}
}

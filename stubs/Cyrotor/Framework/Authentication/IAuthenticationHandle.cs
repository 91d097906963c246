// Stand-in for the framework's authentication handle.
namespace Cyrotor.Framework.Authentication
{
	public interface IAuthenticationHandle
	{
	}
}

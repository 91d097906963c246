// Stand-in for the framework's authentication service.
namespace Cyrotor.Framework.Authentication
{
	public interface IAuthenticationService : IService
	{
	}
}

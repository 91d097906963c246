// Stand-in for the framework's networking service.
namespace Cyrotor.Framework.Networking
{
	public interface INetworkingService : IService
	{
	}
}

// Stand-in for the framework's matchmaking service.
namespace Cyrotor.Framework.Matchmaking
{
	public interface IMatchmakingService : IService
	{
	}
}

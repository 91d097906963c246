// Stand-in for the framework's platform friends service.
namespace Cyrotor.Framework.DigitalDistribution
{
	public interface IFriendsService : IService
	{
		bool IsFriend(UserIdentifier userIdentifier);
	}
}

// Stand-in for the game's interop type INotificationData.
namespace Cyrotor.Mercury.Interop
{
	public interface INotificationData
	{
	}
}

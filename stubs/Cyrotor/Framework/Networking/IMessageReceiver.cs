// Stand-in for the framework's message receiver.
namespace Cyrotor.Framework.Networking
{
	public interface IMessageReceiver
	{
	}
}

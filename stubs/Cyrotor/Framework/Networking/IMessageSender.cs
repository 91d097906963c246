// Stand-in for the framework's message sender.
namespace Cyrotor.Framework.Networking
{
	public interface IMessageSender
	{
	}
}

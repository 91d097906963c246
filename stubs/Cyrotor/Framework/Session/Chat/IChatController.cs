// Stand-in for the framework's interface of a session that carries a chat.
namespace Cyrotor.Framework.Session.Chat
{
	public interface IChatController
	{
	}
}

// Stand-in for the mod service SDK's user profile and server message.
namespace ModIO
{
	public class UserProfile
	{
		public int id;

		public string username;
	}

	public class APIMessage
	{
		public int code;

		public string message;
	}
}

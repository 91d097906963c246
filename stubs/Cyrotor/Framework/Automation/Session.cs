// Stand-in for the framework's automation session: no automation runs unless a configuration is set.
namespace Cyrotor.Framework.Automation
{
	public static class Session
	{
		public static SessionConfiguration SessionConfiguration { get; set; }

		public static string LastMessage { get; private set; }

		public static void SetLastMessage(string message)
		{
			Session.LastMessage = message;
		}
	}

	public class SessionConfiguration
	{
		public string OutputFolder { get; set; }

		public string Name { get; set; }

		public string MultiplayerSessionName { get; set; }
	}
}

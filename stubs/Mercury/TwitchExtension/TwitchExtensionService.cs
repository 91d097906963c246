// Stand-in for the streaming extension's service: no server is reachable, so a connection reports that the service is unavailable.
namespace Cyrotor.Mercury.TwitchExtension
{
	public class TwitchExtensionService : ITwitchExtensionService
	{
		public bool PendingRequest { get; private set; }

		public bool IsConnected { get; private set; }

		public ConnexionFailureFlags ConnexionFailureFlag { get; private set; }

		public string TestGameId { get; private set; }

		public string TestEmpireId { get; private set; }

		public void Connect(string pin)
		{
			this.IsConnected = false;
			this.PendingRequest = false;
			this.ConnexionFailureFlag = ConnexionFailureFlags.ServiceUnavailable;
		}

		public void Disconnect()
		{
			this.IsConnected = false;
		}

		public void GetTestRequest()
		{
			this.ConnexionFailureFlag = ConnexionFailureFlags.ServiceUnavailable;
		}
	}
}

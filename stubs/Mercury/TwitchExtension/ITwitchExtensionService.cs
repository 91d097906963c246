// Stand-in for the streaming extension's service contract.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.TwitchExtension
{
	public interface ITwitchExtensionService : IService
	{
		bool PendingRequest { get; }

		bool IsConnected { get; }

		ConnexionFailureFlags ConnexionFailureFlag { get; }

		string TestGameId { get; }

		string TestEmpireId { get; }

		void Connect(string pin);

		void Disconnect();

		void GetTestRequest();
	}
}

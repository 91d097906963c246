// Stand-in for the game's streaming extension service contract.
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.TwitchExtension
{
	public interface ITwitchExtensionService
	{
		bool IsConnected { get; }

		bool PendingRequest { get; }

		ConnexionFailureFlags ConnexionFailureFlag { get; }

		string TestGameId { get; }

		string TestEmpireId { get; }

		void Connect(string pin);

		void Disconnect();

		void GetTestRequest();
	}
}

// Stand-in for the store SDK's signed-in user; nobody is signed in, so no ticket is ever issued.
namespace Cyrotor.Steamworks.Interop
{
	public class SteamUser
	{
		public AsyncOperation<EResult> RequestEncryptedAppTicket()
		{
			return new AsyncOperation<EResult>(EResult.NotLoggedOn);
		}

		public bool GetEncryptedAppTicket(ref byte[] ticket, uint maxTicketSize, ref uint ticketSize)
		{
			ticketSize = 0;
			return false;
		}
	}
}

// Stand-in for the mod service SDK's sign-in calls; the service is not available here, every sign-in fails on a later frame.
using System;

namespace ModIO
{
	public static class UserAccountManagement
	{
		public static void AuthenticateWithSecurityCode(string securityCode, Action<UserProfile> onSuccess, Action<WebRequestError> onError)
		{
			RequestDispatcher.Post(() => onError?.Invoke(WebRequestError.GenerateLocal(APIClient.UnavailableMessage)));
		}

		public static void AuthenticateWithSteamEncryptedAppTicket(byte[] encryptedAppTicket, bool hasUserAcceptedTerms, Action<UserProfile> onSuccess, Action<WebRequestError> onError)
		{
			RequestDispatcher.Post(() => onError?.Invoke(WebRequestError.GenerateLocal(APIClient.UnavailableMessage)));
		}
	}
}

// Stand-in for the mod service SDK's web client; the service is not available here, every request fails on a later frame.
using System;

namespace ModIO
{
	public static class APIClient
	{
		public const string UnavailableMessage = "The mod service is not available.";

		public static void GetTermsOfUse(ExternalAuthenticationProvider authenticationProvider, Action<TermsOfUseInfo> successCallback, Action<WebRequestError> errorCallback)
		{
			RequestDispatcher.Post(() => errorCallback?.Invoke(WebRequestError.GenerateLocal(APIClient.UnavailableMessage)));
		}

		public static void SendSecurityCode(string emailAddress, Action<APIMessage> successCallback, Action<WebRequestError> errorCallback)
		{
			RequestDispatcher.Post(() => errorCallback?.Invoke(WebRequestError.GenerateLocal(APIClient.UnavailableMessage)));
		}
	}
}

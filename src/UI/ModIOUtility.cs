/*
 * Static wrapper over the mod.io calls used by the sign-in panels, allowing one request at a time.
 * Each API method calls SetServerRequestMessage, which refuses while the status is Request.
 * Otherwise it sets Request and raises ServerStatusChanged, after which the mod.io call is issued
 * and the caller's callbacks are stored. mod.io's replies set Success or Failure (keeping the
 * error), raise ServerStatusChanged again, then run and clear the stored callback. Panels read
 * ServerStatusType to enable controls and TermsOfUseInfo for the last fetched terms.
 */
using System;

using UnityEngine;

using Cyrotor;
using Cyrotor.Steamworks.Interop;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public static class ModIOUtility
	{
		#region Member Types
		public enum ServerStatusTypes
		{
			None,
			Request,
			Success,
			Failure
		}
		#endregion

		#region Static
		/// <summary>
		/// Only set on a successful terms fetch and never cleared, so it can still hold terms
		/// fetched for an earlier provider.
		/// </summary>
		private static ModIO.TermsOfUseInfo lastTermsOfUseInfo = null;
		/// <summary>
		/// Callbacks of the single accepted request. They are replaced by each new request and
		/// cleared after either outcome.
		/// </summary>
		private static Action onSuccess = null;
		private static Action onFailure = null;
		#endregion

		#region Events
		public static event Action<ServerStatusTypes> ServerStatusChanged;
		#endregion

		#region Data
		public static bool IsUserLoggedIn
		{
			get
			{
				// All three must hold: a profile exists, the token is marked valid, and the local
				// user is loaded.
				return ModIO.LocalUser.Profile != null && ModIO.LocalUser.AuthenticationState == ModIO.AuthenticationState.ValidToken && ModIO.LocalUser.isLoaded;
			}
		}

		public static ModIO.TermsOfUseInfo TermsOfUseInfo
		{
			get
			{
				return lastTermsOfUseInfo;
			}
		}

		// State
		private static string serverRequestMessage = string.Empty;
		private static ServerStatusTypes serverStatusType = ServerStatusTypes.None;
		private static ModIO.WebRequestError serverRequestError = null;
		
		public static ServerStatusTypes ServerStatusType
		{
			get
			{
				return serverStatusType;
			}
		}

		public static ModIO.WebRequestError ServerRequestError
		{
			get
			{
				return serverRequestError;
			}
		}
		#endregion

		#region API
		public static void LogoutUser()
		{
            // Signs out by replacing LocalUser with a fresh instance and saving it. Nothing
            // happens when nobody is logged in.
            if (IsUserLoggedIn)
            {
                ModIO.LocalUser.instance = new ModIO.LocalUser();
                ModIO.LocalUser.Save();
            }
        }

		/// <summary>
		/// Returns false, without calling mod.io or touching the status, when a request is already
		/// pending.
		/// </summary>
		public static bool GetTermsOfUse(ModIO.ExternalAuthenticationProvider authentificationProvider, Action onSuccess = null, Action onFailure = null)
		{
			if (SetServerRequestMessage($"GetTermsOfUse {authentificationProvider}") == true)
			{
				ModIO.APIClient.GetTermsOfUse(authentificationProvider, GetTermsOfUse_Success, GetTermsOfUse_Failure);
				ModIOUtility.onSuccess = onSuccess;
				ModIOUtility.onFailure = onFailure;
				return true;
			}
			return false;
		}
		
		public static bool SendSecurityCode(string email, Action onSuccess = null, Action onFailure = null)
		{
			if (SetServerRequestMessage("SendSecurityCode " + email) == true)
			{
				ModIO.APIClient.SendSecurityCode(email, SendSecurityCode_Success, SendSecurityCode_Failure);
				ModIOUtility.onSuccess = onSuccess;
				ModIOUtility.onFailure = onFailure;
				return true;
			}
			return false;
		}

		public static bool AuthenticateWithSecurityCode(string digits, Action onSuccess = null, Action onFailure = null)
		{
			if (SetServerRequestMessage("SendDigits") == true)
			{
				ModIO.UserAccountManagement.AuthenticateWithSecurityCode(digits, AuthenticateWithSecurityCode_Success, AuthenticateWithSecurityCode_Failure);
				ModIOUtility.onSuccess = onSuccess;
				ModIOUtility.onFailure = onFailure;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same flow as the other requests, but with no return value. The agreedUseOfTerms flag
		/// goes straight to mod.io.
		/// </summary>
		public static void AuthenticateWithSteam(byte[] encryptedAppTicket, uint encryptedAppTicketSize, bool agreedUseOfTerms, Action onSuccess = null, Action onFailure = null)
		{
			if (SetServerRequestMessage($"Steam Authentification") == true)
			{
				ModIO.UserAccountManagement.AuthenticateWithSteamEncryptedAppTicket(encryptedAppTicket, agreedUseOfTerms, AuthenticateWithSteamEncryptedAppTicket_Success, AuthenticateWithSteamEncryptedAppTicket_Failure);
				ModIOUtility.onSuccess = onSuccess;
				ModIOUtility.onFailure = onFailure;
			}
		}
		#endregion

		#region Utility
		/// <summary>
		/// Unity calls this automatically at startup, after the first scene loads by default. It
		/// gives mod.io's UserDataStorage a null active user id.
		/// </summary>
		[RuntimeInitializeOnLoadMethod]
		private static void InitializeOnLoad()
		{
			ModIO.UserDataStorage.SetActiveUser((string)null);
		}
		#endregion

		#region CallBacks
		private static void GetTermsOfUse_Success(ModIO.TermsOfUseInfo info)
		{
			// The terms are stored before the status turns Success, so listeners and
			// IsReadyForShowing see the new info.
			lastTermsOfUseInfo = info;
			SetServerResponse();
			InvokeSuccess();
		}

		private static void GetTermsOfUse_Failure(ModIO.WebRequestError error)
		{
			SetServerResponse(error);
			InvokeFailure();
		}

		private static void SendSecurityCode_Success(ModIO.APIMessage message)
		{
			SetServerResponse();
			InvokeSuccess();
		}

		private static void SendSecurityCode_Failure(ModIO.WebRequestError error)
		{
			SetServerResponse(error);
			InvokeFailure();
		}

		private static void AuthenticateWithSecurityCode_Success(ModIO.UserProfile userProfile)
		{
			// A null profile is treated as failure. A local error is generated so
			// ServerRequestError is non-null and the failure callback runs.
			if (userProfile == null)
			{
				Diagnostics.LogWarning("[ModIOUtility] Something's went wrong (the requested user profile is missing), please try again.");
				SetServerResponse(ModIO.WebRequestError.GenerateLocal("Invalid UserProfile"));
				InvokeFailure();
				return;
			}

			SetServerResponse();
			InvokeSuccess();
		}

		private static void AuthenticateWithSecurityCode_Failure(ModIO.WebRequestError error)
		{
			SetServerResponse(error);
			InvokeFailure();
		}

		private static void AuthenticateWithSteamEncryptedAppTicket_Success(ModIO.UserProfile userProfile)
		{
			if (userProfile == null)
			{
				Diagnostics.LogWarning("[ModIOUtility] Something's went wrong (the requested user profile is missing), please try again.");
				SetServerResponse(ModIO.WebRequestError.GenerateLocal("Invalid UserProfile"));
				InvokeFailure();
				return;
			}

			SetServerResponse();
			InvokeSuccess();
		}

		private static void AuthenticateWithSteamEncryptedAppTicket_Failure(ModIO.WebRequestError error)
		{
			SetServerResponse(error);
			InvokeFailure();
		}
		#endregion

		#region Tools
		private static bool SetServerRequestMessage(string message)
		{
			// Only Request blocks a new request; None, Success and Failure all accept one. The
			// current message is used only in this log.
			if (ServerStatusType == ServerStatusTypes.Request)
			{
				Diagnostics.LogError("[ModIOUtility] Cannot send two server request at the same time:\n- Current Message: " + serverRequestMessage + "\n- New Message: " + message);
				return false;
			}
			serverStatusType = ServerStatusTypes.Request;
			serverRequestMessage = message;
			ServerStatusChanged?.Invoke(serverStatusType);
			return true;
		}

		private static void SetServerResponse()
		{
			serverStatusType = ServerStatusTypes.Success;
			serverRequestError = null;
			ServerStatusChanged?.Invoke(serverStatusType);
		}

		private static void SetServerResponse(ModIO.WebRequestError error)
		{
			serverStatusType = ServerStatusTypes.Failure;
			serverRequestError = error;
			ServerStatusChanged?.Invoke(serverStatusType);
		}

		private static void ResetServerStatusMessage()
		{
			serverRequestMessage = string.Empty;
			serverStatusType = ServerStatusTypes.None;
			serverRequestError = null;
			ServerStatusChanged?.Invoke(serverStatusType);
		}

		private static void InvokeSuccess()
		{
			// Both stored callbacks are cleared after running, so neither fires for a later
			// request.
			onSuccess?.Invoke();
			onSuccess = null;
			onFailure = null;
		}

		private static void InvokeFailure()
		{
			onFailure?.Invoke();
			onSuccess = null;
			onFailure = null;
		}
		#endregion
	}
}

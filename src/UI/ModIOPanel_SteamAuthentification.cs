/*
 * Plain class, not a UI component, that signs the user in to mod.io with a Steam encrypted app
 * ticket. The first RequestAuthentification asks Steam for a ticket, copies it into a buffer
 * trimmed to its real size, then calls ModIOUtility.AuthenticateWithSteam. Later calls reuse the
 * cached ticket and go straight to mod.io. AuthentificationSuccess is raised once mod.io returns a
 * user profile. Steam failures are only logged, and no failure callback is given to mod.io.
 */
using System;

using UnityEngine;

using Cyrotor;
using Cyrotor.Steamworks.Interop;

namespace Cyrotor.Mercury.UI
{
	public class ModIOPanel_SteamAuthentification
	{
		#region Events
		public event Action AuthentificationSuccess;
		#endregion

		#region Data
		/// <summary>
		/// Pending Steam ticket request, or null when there is none. It is kept so
		/// CancelAuthentificationIFN can cancel it.
		/// </summary>
		private AsyncOperation<EResult> requestEncryptedAppTicket = null;
		/// <summary>
		/// Stays null until a ticket is fetched. Any non-null value makes RequestAuthentification
		/// skip the Steam request.
		/// </summary>
		private byte[] encryptedAppTicket;
		private uint encryptedAppTicketSize;
		#endregion

		#region Settings
		public void RequestAuthentification()
		{
			if (this.encryptedAppTicket == null)
			{
				this.requestEncryptedAppTicket = SteamAPI.SteamUser.RequestEncryptedAppTicket()
					.UponCompletion(RequestEncryptedAppTicket_UponCompletion)
					.UponException(RequestEncryptedAppTicket_UponException);
			}
			else
			{
				Authentify();
			}
		}

		public void CancelAuthentificationIFN()
		{
			this.requestEncryptedAppTicket?.Cancel();
			this.requestEncryptedAppTicket = null;
		}
		#endregion

		#region Callbacks
		private void RequestEncryptedAppTicket_UponCompletion(EResult result)
		{
			if (result == EResult.OK)
			{
				// A 1024-byte buffer is filled, and Steam reports the real length in
				// encryptedAppTicketSize. The array is then shrunk to it; a 240-byte ticket leaves
				// a 240-element array.
				encryptedAppTicket = new byte[1024];
				encryptedAppTicketSize = 0;
				if (SteamAPI.SteamUser.GetEncryptedAppTicket(ref encryptedAppTicket, (uint)encryptedAppTicket.Length, ref encryptedAppTicketSize) == true)
				{
					Array.Resize(ref encryptedAppTicket, (int)encryptedAppTicketSize);
					Authentify();
				}
				else
				{
					Diagnostics.LogError("[ModIO] SteamUser: GetEncryptedAppTicket failed");
				}
			}
			else
			{
				Diagnostics.LogError($"[ModIO] SteamUser.RequestEncryptedAppTicket failed: {result}");
			}
			// Cleared on every completion outcome, so a later cancel has nothing to cancel.
			this.requestEncryptedAppTicket = null;
		}

		private void Authentify()
		{
			// True is passed for agreedUseOfTerms. ModIOUtility ignores the call while another
			// request is pending.
			ModIOUtility.AuthenticateWithSteam(encryptedAppTicket, encryptedAppTicketSize, true, RequestSteamAuthentication_Success, null);
		}

		private void RequestEncryptedAppTicket_UponException(Exception exception)
		{
			Diagnostics.LogException(exception);
		}

		private void RequestSteamAuthentication_Success()
		{
			this.AuthentificationSuccess?.Invoke();
		}
		#endregion
	}
}

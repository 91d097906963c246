// Stand-in for the store SDK's digital distribution client; the store client is not running here: nothing is owned, a purchase opens nothing and is never paid, no lobby can be reached; an invitation is accepted only when a caller raises it.
using System;
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Steamworks.DigitalDistribution
{
	public class SteamworksDigitalDistributionClient : Manager, IDigitalDistributionClient, IDigitalDistributionService, IDownloadableContentService, IInvitationsService
	{
		public const string UnavailableMessage = "The store client is not running.";

		public event Action<NetworkIdentifier> MultiplayerInviteAccepted;

		public DigitalPlatform GetDigitalPlatform()
		{
			return DigitalPlatform.Steam;
		}

		public AsyncOperation<NetworkIdentifier> TranslateSteamIDLobby(ulong steamIDLobby)
		{
			return new AsyncOperation<NetworkIdentifier>(new InvalidOperationException(SteamworksDigitalDistributionClient.UnavailableMessage));
		}

		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();
			Services.AddService<IDigitalDistributionService>(this);
			Services.AddService<IDownloadableContentService>(this);
			Services.AddService<IInvitationsService>(this);
		}

		public bool IsInstalled(int number)
		{
			return false;
		}

		public bool IsSubscribed(DownloadableContentIdentifier identifier)
		{
			return false;
		}

		public void RaiseMultiplayerInviteAccepted(NetworkIdentifier lobbyIdentifier)
		{
			this.MultiplayerInviteAccepted?.Invoke(lobbyIdentifier);
		}

		public void AttachMultiplayerInviteContext(NetworkIdentifier lobbyIdentifier)
		{
		}

		public void DetachMultiplayerInviteContext()
		{
		}

		public void ShowMultiplayerInviteOverlay(NetworkIdentifier lobbyIdentifier)
		{
		}

		public void OpenPurchaseOverlay(DownloadableContentIdentifier identifier)
		{
		}
	}
}

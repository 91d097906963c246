// Stand-in for the store SDK's digital distribution client; the store client is not running here: nothing is owned, a purchase opens nothing and is never paid, no lobby can be reached; an invitation is accepted only when a caller raises it; the statistics hold what the game sets.
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Achievements;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Steamworks.DigitalDistribution
{
	/// <summary>
	/// Registers itself under four service interfaces once the base binding finishes; statistics
	/// live only in a dictionary keyed by each name's text, and an AddToValue write to a new name
	/// starts from zero.
	/// </summary>
	public class SteamworksDigitalDistributionClient : Manager, IDigitalDistributionClient, IDigitalDistributionService, IDownloadableContentService, IInvitationsService, IStatisticsAndAchievementsService
	{
		public const string UnavailableMessage = "The store client is not running.";

		private readonly Dictionary<string, double> statistics = new Dictionary<string, double>();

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
			Services.AddService<IStatisticsAndAchievementsService>(this);
		}

		public void SetStatistic(StaticString name, float value, SetStatisticMode mode)
		{
			this.statistics.TryGetValue(name.ToString(), out double current);
			this.statistics[name.ToString()] = mode == SetStatisticMode.AddToValue ? current + value : value;
		}

		public bool TryGetStatistic(StaticString name, ref double value)
		{
			return this.statistics.TryGetValue(name.ToString(), out value);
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

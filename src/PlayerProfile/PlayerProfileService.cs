using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using Cyrotor.Framework;
using Cyrotor.IO;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.DigitalDistribution;
using Cyrotor.Mercury.HttpRequest;
using Cyrotor.Mercury.Persona;

namespace Cyrotor.Mercury.PlayerProfile
{
	/// <summary>
	/// The player's profile: the local avatar and custom personae (saved in the registry), the
	/// personae the player can pick, the trophies read from their definitions, the droppables and
	/// chests, and the sign-in to the online profile service. Every remote call is a request
	/// polled each frame; its outcome is reported through the events. Without the online service
	/// the requests fail, the connection status says so, and the service works from the local data.
	/// </summary>
	public partial class PlayerProfileService : Manager, IPlayerProfileService, IPersonaListingService, IPlayerProfileSlotController, IEncyclopediaService, ITrophyService, ICustomPersonaeService, IChestService, IDroppableService
	{
		/// <summary>
		/// The number of custom personae the player can keep.
		/// </summary>
		public const int CustomPersonaeCapacity = 4;

		private readonly List<Cyrotor.Mercury.PlayerProfile.HttpRequest> requests = new List<Cyrotor.Mercury.PlayerProfile.HttpRequest>();

		private PlayerProfileSummary playerProfileSummary;

		private PlayerProfileConnectionStatus connectionStatus = PlayerProfileConnectionStatus.NotConnected;

		private HttpClient httpClient;

		private ConnectRequest connectRequest;

		private GetPlayerPersonaRequest getPlayerPersonaRequest;

		private PostPlayerPersonaRequest postPlayerPersonaRequest;

		private DeletePlayerPersonaRequest deletePlayerPersonaRequest;

		private GetEncyclopediaHealthCheckRequest encyclopediaHealthCheckRequest;

		private IAvatarService avatarService;

		private IPersonaService personaService;

		private IDownloadableContentService downloadableContentService;

		private bool isEncyclopediaOnline;

		private readonly BinaryMemoryStream workingStream = new BinaryMemoryStream();

		public event Action<ResponseState> ConnexionUpdated;

		public event Action<ResponseState> PlayerPersonaGot;

		public event Action<ResponseState> PlayerPersonaPosted;

		public event Action NotificationRaised;

		/// <summary>
		/// When true, every local persona saved as the champion is also posted to the online profile.
		/// </summary>
		public bool ActivatePersonaRemoteSave
		{
			get
			{
				return Application.Registry.GetValue<bool>(Registers.ActivatePersonaRemoteSave, false);
			}

			set
			{
				Application.Registry.SetValue<bool>(Registers.ActivatePersonaRemoteSave, value);
			}
		}

		public PlayerProfileConnectionStatus ConnectionStatus
		{
			get
			{
				return this.connectionStatus;
			}
		}

		public ref PlayerProfileSummary PlayerProfileSummary
		{
			get
			{
				return ref this.playerProfileSummary;
			}
		}

		public ListOfStruct<NotificationMetagame> NotificationMetagame { get; } = new ListOfStruct<NotificationMetagame>();

		/// <summary>
		/// True once the encyclopedia answered its health check.
		/// </summary>
		public bool IsOnline
		{
			get
			{
				return this.isEncyclopediaOnline;
			}
		}

		/// <summary>
		/// The encyclopedia's address, from the registry.
		/// </summary>
		public string WikiEndPoint
		{
			get
			{
				return Application.Registry.GetValue<string>(Registers.WikiEndPoint, "https://encyclopedia.example/");
			}
		}

		/// <summary>
		/// Signs in with a username and password; the outcome comes through <see cref="ConnexionUpdated"/>.
		/// </summary>
		public void Connect(string username, string password)
		{
			if (this.connectRequest.IsRunning)
			{
				return;
			}

			this.connectionStatus = PlayerProfileConnectionStatus.Connecting;
			this.connectRequest.Start(this.httpClient, username, password);
		}

		/// <summary>
		/// Signs in again with the token kept from the last sign-in; without one, the connection fails
		/// at once as unauthorized.
		/// </summary>
		public void Connect()
		{
			if (this.connectRequest.IsRunning)
			{
				return;
			}

			if (string.IsNullOrEmpty(this.playerProfileSummary.LocalData.Token))
			{
				this.connectionStatus = PlayerProfileConnectionStatus.NotConnected;
				this.ConnexionUpdated?.Invoke(ResponseState.Unauthorized);
				return;
			}

			this.connectionStatus = PlayerProfileConnectionStatus.Connecting;
			this.connectRequest.Start(this.httpClient, this.playerProfileSummary.LocalData.Token);
		}

		/// <summary>
		/// Forgets the token and everything read from the online profile.
		/// </summary>
		public void Disconnect()
		{
			this.playerProfileSummary.LocalData.Token = string.Empty;
			this.playerProfileSummary.LocalData.UserId = string.Empty;
			this.playerProfileSummary.ServerBasedData = default(PlayerProfileSummary.ServerSummary);
			Application.Registry.RemoveValue(Registers.Token);
			Application.Registry.RemoveValue(Registers.UserId);
			this.connectionStatus = PlayerProfileConnectionStatus.NotConnected;
			this.ClearRemoteData();
			this.ConnexionUpdated?.Invoke(ResponseState.None);
		}

		/// <summary>
		/// Keeps the local avatar as the shared avatar and saves it in the registry.
		/// </summary>
		public void SaveLocalAvatar()
		{
			if (this.avatarService == null || !this.playerProfileSummary.LocalData.LocalAvatarId.Allocated)
			{
				return;
			}

			this.avatarService.GetAvatarSummary(this.playerProfileSummary.LocalData.LocalAvatarId, ref this.playerProfileSummary.SharedData.AvatarSummary);
			this.playerProfileSummary.SharedData.LastModificationDate = DateTime.UtcNow.Ticks;
			this.workingStream.Clear();
			this.workingStream.Write(this.playerProfileSummary.SharedData.AvatarSummary.Version);
			byte[] keys = this.playerProfileSummary.SharedData.AvatarSummary.ElementKeyBySlots ?? new byte[0];
			this.workingStream.Write((byte)keys.Length);
			this.workingStream.Write(keys, 0, keys.Length);
			Application.Registry.SetValue<string>(Registers.LocalAvatar, Convert.ToBase64String(this.workingStream.ToArray()));
		}

		/// <summary>
		/// Copies the given persona into the custom persona at the index and saves it in the
		/// registry. The champion persona also becomes the shared persona (and is posted when the
		/// remote save is on).
		/// </summary>
		public void SaveLocalPersona(PersonaId personaId, int customPersonaIndex)
		{
			PersonaId[] localPersonaeId = this.playerProfileSummary.LocalData.LocalPersonaeId;
			if (this.personaService == null || customPersonaIndex < 0 || customPersonaIndex >= localPersonaeId.Length)
			{
				return;
			}

			PersonaSummary personaSummary = default(PersonaSummary);
			this.personaService.FillPersonaSummaryFrom(personaId, ref personaSummary);
			personaSummary.Key = new PersonaSummary.PersonaUniqueKey { Domain = PersonaSummary.PersonaDomain.Local, UniqueIdentifier = customPersonaIndex };
			if (!localPersonaeId[customPersonaIndex].Allocated)
			{
				localPersonaeId[customPersonaIndex] = this.personaService.CreatePersona(personaSummary.PersonaContent.Name ?? string.Empty);
			}

			if (localPersonaeId[customPersonaIndex].Index != personaId.Index)
			{
				this.personaService.ForcePersonaSummaryTo(localPersonaeId[customPersonaIndex], ref personaSummary);
			}

			this.WriteLocalPersona(customPersonaIndex, ref personaSummary);
			if (customPersonaIndex == this.ChampionPersonaIndex)
			{
				personaSummary.CopyTo(ref this.playerProfileSummary.SharedData.PersonaSummary);
				this.playerProfileSummary.SharedData.LastModificationDate = DateTime.UtcNow.Ticks;
				if (this.ActivatePersonaRemoteSave && this.connectionStatus == PlayerProfileConnectionStatus.Connected)
				{
					this.PostPlayerPersona();
				}
			}
		}

		/// <summary>
		/// Posts the shared persona to the online profile; the outcome comes through <see cref="PlayerPersonaPosted"/>.
		/// </summary>
		public void PostPlayerPersona()
		{
			int userId;
			if (!this.TryGetUserId(out userId))
			{
				this.PlayerPersonaPosted?.Invoke(ResponseState.Unauthorized);
				return;
			}

			if (!this.postPlayerPersonaRequest.IsRunning)
			{
				this.postPlayerPersonaRequest.Start(this.httpClient, userId, ref this.playerProfileSummary.SharedData.PersonaSummary);
			}
		}

		/// <summary>
		/// Reads the persona of the online profile; the outcome comes through <see cref="PlayerPersonaGot"/>.
		/// </summary>
		public void GetPlayerPersona()
		{
			int userId;
			if (!this.TryGetUserId(out userId))
			{
				this.PlayerPersonaGot?.Invoke(ResponseState.Unauthorized);
				return;
			}

			if (!this.getPlayerPersonaRequest.IsRunning)
			{
				this.getPlayerPersonaRequest.Start(this.httpClient, userId);
			}
		}

		/// <summary>
		/// Deletes the persona of the online profile.
		/// </summary>
		public void DeletePlayerPersona()
		{
			int userId;
			if (this.TryGetUserId(out userId) && !this.deletePlayerPersonaRequest.IsRunning)
			{
				this.deletePlayerPersonaRequest.Start(this.httpClient, userId);
			}
		}

		/// <summary>
		/// Reads again what the online profile holds: its persona, the personae it lists, the
		/// remote persona statuses, the droppables and the chests.
		/// </summary>
		public void RefreshFromRemoteProfile()
		{
			this.GetPlayerPersona();
			this.GetPersonae();
			this.GetRemotePersonaStatuses();
			this.GetDroppables();
			this.GetChests();
		}

		public void MarkNotificationMetagameAsRead(int notificationId)
		{
			for (int index = 0; index < this.NotificationMetagame.Length; index++)
			{
				if (this.NotificationMetagame.Data[index].NotificationId == notificationId)
				{
					this.NotificationMetagame.Data[index].IsRead = true;
				}
			}
		}

		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();

			this.httpClient = new HttpClient();
			this.connectRequest = this.AddRequest(new ConnectRequest(this.ConnectRequest_Dismissed));
			this.getPlayerPersonaRequest = this.AddRequest(new GetPlayerPersonaRequest(this.GetPlayerPersonaRequest_Dismissed));
			this.postPlayerPersonaRequest = this.AddRequest(new PostPlayerPersonaRequest(this.PostPlayerPersonaRequest_Dismissed));
			this.deletePlayerPersonaRequest = this.AddRequest(new DeletePlayerPersonaRequest(null));
			this.encyclopediaHealthCheckRequest = this.AddRequest(new GetEncyclopediaHealthCheckRequest(this.EncyclopediaHealthCheckRequest_Dismissed));
			this.CreatePersonaRequests();
			this.CreateDroppableRequests();

			this.playerProfileSummary.LocalData.Token = Application.Registry.GetValue<string>(Registers.Token, string.Empty);
			this.playerProfileSummary.LocalData.UserId = Application.Registry.GetValue<string>(Registers.UserId, string.Empty);
			this.playerProfileSummary.LocalData.LocalPersonaeId = new PersonaId[PlayerProfileService.CustomPersonaeCapacity];
			this.playerProfileSummary.LocalData.LastSlotSummaries = new PlayerProfileSummary.LastSlotSummary[0];

			// The services are given before the local data is loaded: the persona and avatar
			// managers wait for them before they give the services that loading needs.
			Services.AddService<IPlayerProfileService>(this);
			Services.AddService<IPersonaListingService>(this);
			Services.AddService<IPlayerProfileSlotController>(this);
			Services.AddService<IEncyclopediaService>(this);
			Services.AddService<ITrophyService>(this);
			Services.AddService<ICustomPersonaeService>(this);
			Services.AddService<IChestService>(this);
			Services.AddService<IDroppableService>(this);
		}

		public override IEnumerator DoStart()
		{
			yield return base.DoStart();

			yield return Services.DoWaitForBindService<IDownloadableContentService>(service => this.downloadableContentService = service);
			yield return Services.DoWaitForBindService<IAvatarService>(service => this.avatarService = service);
			yield return Services.DoWaitForBindService<IPersonaService>(service => this.personaService = service);

			this.LoadLocalAvatar();
			this.LoadLocalPersonae();
			this.RefreshTrophyNotifications();

			this.encyclopediaHealthCheckRequest.Start(this.httpClient);
			if (!string.IsNullOrEmpty(this.playerProfileSummary.LocalData.Token))
			{
				this.Connect();
			}
		}

		public override IEnumerator DoShutdown()
		{
			if (this.httpClient != null)
			{
				this.httpClient.Dispose();
				this.httpClient = null;
			}

			yield return base.DoShutdown();
		}

		private void Update()
		{
			for (int index = 0; index < this.requests.Count; index++)
			{
				this.requests[index].NotifyIfNeeded();
			}
		}

		private T AddRequest<T>(T request) where T : Cyrotor.Mercury.PlayerProfile.HttpRequest
		{
			this.requests.Add(request);
			return request;
		}

		private bool TryGetUserId(out int userId)
		{
			userId = 0;
			return this.connectionStatus == PlayerProfileConnectionStatus.Connected && int.TryParse(this.playerProfileSummary.LocalData.UserId, out userId);
		}

		private void LoadLocalAvatar()
		{
			AvatarSummary avatarSummary = default(AvatarSummary);
			bool loaded = false;
			string encoded = Application.Registry.GetValue<string>(Registers.LocalAvatar, string.Empty);
			if (!string.IsNullOrEmpty(encoded))
			{
				try
				{
					BinaryMemoryStream reader = new BinaryMemoryStream(Convert.FromBase64String(encoded));
					avatarSummary.Version = reader.ReadByte();
					avatarSummary.ElementKeyBySlots = new byte[reader.ReadByte()];
					for (int index = 0; index < avatarSummary.ElementKeyBySlots.Length; index++)
					{
						avatarSummary.ElementKeyBySlots[index] = reader.ReadByte();
					}

					loaded = this.avatarService.IsSummaryValid(ref avatarSummary);
				}
				catch (Exception exception)
				{
					Diagnostics.LogWarning("The local avatar could not be read: {0}", exception.Message);
				}
			}

			if (loaded)
			{
				this.playerProfileSummary.LocalData.LocalAvatarId = this.avatarService.CreateAvatar(Application.UserName, avatarSummary, true);
				this.avatarService.GetAvatarSummary(this.playerProfileSummary.LocalData.LocalAvatarId, ref this.playerProfileSummary.SharedData.AvatarSummary);
			}
			else if (AvatarManager.ValidAvatarPresets.Length > 0)
			{
				// A player with no saved avatar gets a random one, drawn from the valid presets, and keeps it.
				this.playerProfileSummary.LocalData.LocalAvatarId = this.avatarService.CreateRandomAvatar(Application.UserName, new Random().Next(), true);
				this.SaveLocalAvatar();
			}
			else
			{
				Diagnostics.LogWarning("The player has no local avatar: none is saved and no avatar preset is valid.");
			}
		}

		private void LoadLocalPersonae()
		{
			PersonaId[] localPersonaeId = this.playerProfileSummary.LocalData.LocalPersonaeId;
			for (int index = 0; index < localPersonaeId.Length; index++)
			{
				string encoded = Application.Registry.GetValue<string>(string.Format(Registers.LocalPersona, index), string.Empty);
				if (string.IsNullOrEmpty(encoded))
				{
					continue;
				}

				PersonaSummary personaSummary = default(PersonaSummary);
				try
				{
					personaSummary.Unpack(new BinaryMemoryStream(Convert.FromBase64String(encoded)));
				}
				catch (Exception exception)
				{
					Diagnostics.LogWarning("The local persona {0} could not be read: {1}", index, exception.Message);
					continue;
				}

				personaSummary.Key = new PersonaSummary.PersonaUniqueKey { Domain = PersonaSummary.PersonaDomain.Local, UniqueIdentifier = index };
				localPersonaeId[index] = this.personaService.CreatePersona(personaSummary.PersonaContent.Name ?? string.Empty);
				this.personaService.ForcePersonaSummaryTo(localPersonaeId[index], ref personaSummary);
				if (index == this.ChampionPersonaIndex)
				{
					personaSummary.CopyTo(ref this.playerProfileSummary.SharedData.PersonaSummary);
				}
			}

			// A player who has saved no persona gets his first one from his avatar: the profile's persona panel edits the first.
			if (!Array.Exists(localPersonaeId, id => id.Allocated))
			{
				this.TryAddNewCustomPersona();
			}
		}

		private void WriteLocalPersona(int customPersonaIndex, ref PersonaSummary personaSummary)
		{
			this.workingStream.Clear();
			personaSummary.Pack(this.workingStream);
			Application.Registry.SetValue<string>(string.Format(Registers.LocalPersona, customPersonaIndex), Convert.ToBase64String(this.workingStream.ToArray()));
		}

		private void ConnectRequest_Dismissed(Cyrotor.Mercury.PlayerProfile.HttpRequest request)
		{
			ConnectRequest connect = (ConnectRequest)request;
			if (connect.ResponseState == ResponseState.None)
			{
				this.connectionStatus = PlayerProfileConnectionStatus.Connected;
				this.playerProfileSummary.LocalData.Token = connect.Token;
				this.playerProfileSummary.LocalData.UserId = connect.UserId;
				Application.Registry.SetValue<string>(Registers.Token, connect.Token);
				Application.Registry.SetValue<string>(Registers.UserId, connect.UserId);
				this.ConnexionUpdated?.Invoke(connect.ResponseState);
				this.RefreshFromRemoteProfile();
				return;
			}

			this.connectionStatus = PlayerProfileConnectionStatus.ConnexionFailed;
			if ((connect.ConnexionFailures & ConnexionFailureFlags.UsernameOrPasswordUnknown) != 0)
			{
				this.playerProfileSummary.LocalData.Token = string.Empty;
				Application.Registry.RemoveValue(Registers.Token);
			}

			this.ConnexionUpdated?.Invoke(connect.ResponseState);
		}

		private void GetPlayerPersonaRequest_Dismissed(Cyrotor.Mercury.PlayerProfile.HttpRequest request)
		{
			if (request.ResponseState == ResponseState.None && this.getPlayerPersonaRequest.DistantPlayerProfile.SharedData.LastModificationDate > this.playerProfileSummary.SharedData.LastModificationDate)
			{
				this.getPlayerPersonaRequest.DistantPlayerProfile.SharedData.CopyTo(ref this.playerProfileSummary.SharedData);
				this.getPlayerPersonaRequest.DistantPlayerProfile.ServerBasedData.CopyTo(ref this.playerProfileSummary.ServerBasedData);
			}

			this.PlayerPersonaGot?.Invoke(request.ResponseState);
		}

		private void PostPlayerPersonaRequest_Dismissed(Cyrotor.Mercury.PlayerProfile.HttpRequest request)
		{
			this.PlayerPersonaPosted?.Invoke(request.ResponseState);
		}

		private void EncyclopediaHealthCheckRequest_Dismissed(Cyrotor.Mercury.PlayerProfile.HttpRequest request)
		{
			this.isEncyclopediaOnline = request.ResponseState == ResponseState.None;
		}

		/// <summary>
		/// The registry keys of the player profile.
		/// </summary>
		public static class Registers
		{
			public const string Token = "Player/Profile/Token";

			public const string UserId = "Player/Profile/UserId";

			public const string LocalAvatar = "Player/Profile/LocalAvatar";

			public const string LocalPersona = "Player/Profile/LocalPersona{0}";

			public const string ChampionPersonaIndex = "Player/Profile/ChampionPersonaIndex";

			public const string ActivatePersonaRemoteSave = "Player/Profile/ActivatePersonaRemoteSave";

			public const string ValidatedTrophies = "Player/Profile/ValidatedTrophies";

			public const string WikiEndPoint = "Settings/PlayerProfile/WikiEndPoint";
		}

		/// <summary>
		/// The failures found when a trophy definition is validated, as <see cref="TrophyFailureFlags"/>.
		/// </summary>
		public static class TrophyDefinitionValidationFailureFlags
		{
			public const TrophyFailureFlags None = TrophyFailureFlags.None;

			public const TrophyFailureFlags RequireDownloadableContent = TrophyFailureFlags.RequireDownloadableContent;

			public const TrophyFailureFlags InvalidAchievement = TrophyFailureFlags.InvalidAchievement;
		}
	}
}

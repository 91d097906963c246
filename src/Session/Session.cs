#define LOGITECH

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Options;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.Session.Chat;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.DigitalDistribution;
using DownloadableContentAccessibility = Cyrotor.Mercury.DigitalDistribution.DownloadableContentAccessibility;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Persona;
using Cyrotor.UI;

namespace Cyrotor.Mercury.Session {
	using static Cyrotor.Mercury.UI.Utils;

	public class Session : Cyrotor.Framework.Session.Session, IChatController, ISessionSlotController, IEnumerable<SessionSlot>, IEnumerable {
		private readonly Dictionary<NetworkIdentifier, AvatarSummary> avatarSummariesPerUser = new Dictionary<NetworkIdentifier, AvatarSummary>();
		private StringBuilder stringBuilder = new StringBuilder();
		private readonly List<SessionSlot> sessionSlots = new List<SessionSlot>();
		private ListOfStruct<AvailablePersona> workingAvailablePersona = new ListOfStruct<AvailablePersona>();
		private readonly Dictionary<NetworkIdentifier, MemberData> memberData = new Dictionary<NetworkIdentifier, MemberData>();
		private static Regex mentionRegex = new Regex("@\\w+");
		public NetworkIdentifier GameServerIdentifier {
			get;
			internal set;
		}
		public bool IsMultiplayerGame {
			get {
				return base.SessionMode == SessionMode.Multiplayer;
			}
		}
		internal GameClient GameClient {
			get;
			private set;
		}
		internal GameServer GameServer {
			get;
			private set;
		}
		internal bool QuickStart {
			get;
			private set;
		}
		public event EventHandler<SessionSlotChangeEventArgs> SessionSlotChange;
		public Session() {
			base.FiniteStateMachine.RegisterState(new SessionState_ConnectedToServer(this));
			base.FiniteStateMachine.RegisterState(new SessionState_ConnectingToServer(this));
			base.FiniteStateMachine.RegisterState(new SessionState_Disconnected(this));
			base.FiniteStateMachine.RegisterState(new SessionState_DisconnectedFromServer(this));
			base.FiniteStateMachine.RegisterState(new SessionState_HostGame(this));
			base.FiniteStateMachine.RegisterState(new SessionState_JoinGame(this));
			base.FiniteStateMachine.RegisterState(new SessionState_Kicked(this));
			base.FiniteStateMachine.RegisterState(new SessionState_LobbyMember(this));
			base.FiniteStateMachine.RegisterState(new SessionState_LobbyOwner(this));
			base.FiniteStateMachine.RegisterState(new SessionState_Migration(this));
			base.FiniteStateMachine.RegisterState(new SessionState_Shutdown(this));
			base.FiniteStateMachine.RegisterState(new SessionState_Staging(this));
			base.FiniteStateMachine.RegisterState(new SessionState_Unstaging(this));
			base.Chat.RegisterHook(new ChatMessageHook_Localization());
			base.Chat.RegisterHook(new ChatMessageHook_EliminatedSlot()); 
			base.Chat.RegisterHook(new ChatMessageHook_SandboxMessage());
		}
		public override void LateUpdate() {
			base.LateUpdate();
			if (GameServer != null) {
				GameServer.LateUpdate();
			}
			if (GameClient != null) {
				GameClient.LateUpdate();
			}
		}
		public int GetStartingEraIndex() {
			if (Application.Version.Accessibility > Cyrotor.Framework.Accessibility.Public) {
				return 0;
			}
			var behaviourOption = Services.GetService<IGameOptionsService>().GetOption(GameOptionsManager.StartingEraOptionName);
			var eraDefinition = Databases.GetDatabase<EraDefinition>().GetValue(new StaticString(behaviourOption.CurrentValue));
			return eraDefinition.EraIndex;
		}
		public PaletteDefinition GetCurrentPalette() {
			var currentPlayerColorPalette = Application.Registry.GetValue<string>(Registers.PaletteName, "Palette_Standard");
			return Databases.GetDatabase<PaletteDefinition>().GetValue(new StaticString(currentPlayerColorPalette));
		}

		public bool TryGetMemberData(NetworkIdentifier networkIdentifier, out MemberData memberData) {
			return this.memberData.TryGetValue(networkIdentifier, out memberData);
		}

		internal IEnumerator DoStartNewGameClient() {
			LoadingScreen.Lock("startnewgameclient");
			ILocalizationService service = Services.GetService<ILocalizationService>();
			LoadingScreen.SetTitle("Starting new game client");
			yield return null;
			this.GameClient = new GameClient(this);
			yield return this.GameClient.DoStart();
			LoadingScreen.SetProgress("Session.DoStartNewGameClient", 1f);
			LoadingScreen.Unlock("startnewgameclient");
		}

		internal IEnumerator DoStartNewGameServer() {
			LoadingScreen.Lock("startnewgameserver");
			ILocalizationService service = Services.GetService<ILocalizationService>();
			LoadingScreen.SetTitle("Starting new game server");
			yield return null;
			this.GameServer = new GameServer(this, false);
			yield return this.GameServer.DoStart();
			LoadingScreen.SetProgress("Session.DoStartNewGameServer", 1f);
			LoadingScreen.Unlock("startnewgameserver");
		}

		internal IEnumerator DoStartNewGameServerForRehost() {
			this.GameServer = new GameServer(this, true);
			yield return this.GameServer.DoStart();
			yield break;
		}

		internal void SetQuickStart(bool enabled) {
			QuickStart = enabled;
		}

		internal void UpdateAvatarSummaryForSlot(SessionSlot slot) {
			AvatarSummary avatarSummary = slot.AvatarSummary;
			if (slot.IsHuman) {
				AvatarSummary userAvatarSummary;
				if (this.avatarSummariesPerUser.TryGetValue(slot.AssignedUser.NetworkIdentifier, out userAvatarSummary)) {
					userAvatarSummary.CopyTo(ref avatarSummary);
				} else {
					Services.GetService<IAvatarService>().GetRandomAvatarSummary(slot.Index, ref avatarSummary);
				}
			} else {
				var personaSummary = slot.PersonaSummary;
				personaSummary.AvatarSummary.CopyTo(ref avatarSummary);
			}
			slot.AvatarSummary = avatarSummary;
		}
		internal string GetUserNameForSlot(SessionSlot slot) {
			string text = string.Empty;
			MemberData memberData;
			if (slot.IsHuman && this.memberData.TryGetValue(slot.AssignedUser.NetworkIdentifier, out memberData)) {
				text = memberData.UserName;
			}
			return text;
		}

		internal void ChangePersonaForSlot(int slotIndex, ref PersonaSummary newPersonaSummary)
		{
			var slot = this.Slots[slotIndex];
			var personaSummary = slot.PersonaSummary;
			newPersonaSummary.CopyTo(ref personaSummary);
			slot.PersonaSummary = personaSummary;

			// AVATAR
			if (!slot.IsHuman)
			{
				UpdateAvatarSummaryForSlot(slot);
			}
		}

		private void AssignPersonaTo(SessionSlot slot, ref ListOfStruct<AvailablePersona> stillAvailablePersona) {
			var personaSummary = slot.PersonaSummary;
			
			if (Application.CommandLineArguments.OpenDev)
			{
				var playerProfileSlotController = Services.GetService<IPlayerProfileSlotController>();
				playerProfileSlotController.FillDefaultPersonaFor(slot.Index, ref personaSummary); 
			}
			else
			{
				var successfullAssignement = false;
				string personaDomain = Application.Registry.GetValue<string>(string.Format(Registers.SlotPersonaDomain, slot.Index), string.Empty);
				var personaID = long.Parse(Application.Registry.GetValue<string>(string.Format(Registers.SlotPersonaUniqueID, slot.Index), "-1"));
				PersonaSummary.PersonaDomain personaSummaryPersonaDomain;
				if (Enum.TryParse(personaDomain, out personaSummaryPersonaDomain))
				{
					var availablePersonaCount = stillAvailablePersona.Length;
					for (var i = 0; i < availablePersonaCount; i++)
					{
						ref var availablePersona = ref stillAvailablePersona.Data[i];
						if ((availablePersona.PersonaSummary.Key.Domain ==
						     personaSummaryPersonaDomain) &&
						    (availablePersona.PersonaSummary.Key.UniqueIdentifier == personaID))
						{
							successfullAssignement = true;
							availablePersona.PersonaSummary.CopyTo(ref personaSummary); 
							stillAvailablePersona.RemoveAt(i);
							break;
						}
					}
				}

				if (!successfullAssignement)
				{
					FillRandomPersonaForSlot(slot.Index, ref stillAvailablePersona, ref personaSummary);
				}
			}

			slot.PersonaSummary = personaSummary;

			// AVATAR
			if (!slot.IsHuman)
			{
				UpdateAvatarSummaryForSlot(slot);
			}
		}

		private AvatarSummary GetLocalPlayerAvatarSummary() {
			return Services.GetService<IPlayerProfileService>().PlayerProfileSummary.SharedData.AvatarSummary;
		}

		public void ParseMessage(NetworkIdentifier networkIdentifier, ChatMessageFlags chatMessageFlags, string message, out string output)
		{
			output = message;
			NetworkIdentifier mentionedIdentifier = default(NetworkIdentifier);
			if (message.Contains("@"))
			{
				MatchCollection matchCollection = Session.mentionRegex.Matches(message);
				foreach (object match in matchCollection)
				{
					try
					{
						string mention = match.ToString();
						MemberData memberData;
						if (!NetworkIdentifier.TryParse(mention.Substring(1), ref mentionedIdentifier) || !TryGetMemberData(mentionedIdentifier, out memberData))
						{
							continue;
						}
						SessionSlot sessionSlot;
						PaletteDefinition currentPalette = GetCurrentPalette();
						Color32 color;
						if (Slots.TryGetSlot(mentionedIdentifier, out sessionSlot))
						{
							color = currentPalette.MajorEmpiresColors[sessionSlot.ColorIndex].TertiaryColor;
						} else {
							color = Color.white;
						}
						string userName = memberData.UserName;
						string coloredUserName = string.Concat(new string[]
						{
							"<c=",
							color.r.ToString("x2"),
							color.g.ToString("x2"),
							color.b.ToString("x2"),
							">",
							userName,
							"</c>"
						});
						output = output.Replace(mention, coloredUserName);
						break;
					} catch (Exception ex) {
						Diagnostics.LogException(ex, LogOptions.None);
					}
				}
			}
		}

		public void FormatMessage(string input, out string message)
		{
			message = input;
			if (!message.Contains("@"))
			{
				return;
			}
			MatchCollection matchCollection = Session.mentionRegex.Matches(message);
			foreach (object match in matchCollection)
			{
				try
				{
					string mention = match.ToString();
					string value = mention.Substring(1);
					if (string.IsNullOrEmpty(value))
					{
						continue;
					}
					string replace = value;
					MemberData memberData;
					foreach (Member member in base.Members)
					{
						if (TryGetMemberData(member.NetworkIdentifier, out memberData) && (memberData.UserName == value))
						{
							replace = "@" + member.NetworkIdentifier.ToString();
							message = message.Replace(mention, replace);
							break;
						}
					}
				}
				catch(Exception ex)
				{
					Diagnostics.LogException(ex);
				}
			}
		}

		int ISessionSlotController.Count {
			get {
				return this.sessionSlots.Count;
			}
		}

		public ISessionSlotController Slots {
			get {
				return this;
			}
		}

		public SessionSlot this[int index] {
			get {
				return this.sessionSlots[index];
			}
		}

		IEnumerator<SessionSlot> IEnumerable<SessionSlot>.GetEnumerator() {
			return this.sessionSlots.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return this.sessionSlots.GetEnumerator();
		}
		void ISessionSlotController.SetSlotCount(int count) {
			if (count > this.sessionSlots.Count) {
				IPersonaListingService personaListingService = Services.GetService<IPersonaListingService>();
				this.workingAvailablePersona.Clear();
				personaListingService.FillAvailablePersona(this.workingAvailablePersona, true);
				for (int i = 0; i < this.sessionSlots.Count; i++) {
					SessionSlot sessionSlot = this.sessionSlots[i];
					for (int j = this.workingAvailablePersona.Length - 1; j >= 0; j--) {
						ref AvailablePersona availablePersona = ref this.workingAvailablePersona.Data[j];
						if (availablePersona.PersonaSummary.Key.Domain == sessionSlot.PersonaSummary.Key.Domain && availablePersona.PersonaSummary.Key.UniqueIdentifier == sessionSlot.PersonaSummary.Key.UniqueIdentifier) {
							this.workingAvailablePersona.RemoveAt(j);
							break;
						}
					}
				}
				for (int k = this.sessionSlots.Count; k < count; k++) {
					SessionSlot newSlot = new SessionSlot(k);
					this.sessionSlots.Add(newSlot);
					if (base.IsHosting) {
						this.InitializeSessionSlotColor(newSlot);
						this.InitializeSessionSlotFaction(newSlot);
						this.InitializeSessionSlotGameDifficulty(newSlot);
						this.InitializeSessionSlotSymbol(newSlot);
						this.InitializeSessionSlotBannerOrnament(newSlot);
						this.AssignPersonaTo(newSlot, ref this.workingAvailablePersona);
						newSlot.UserName = GetUserNameForSlot(newSlot);
						this.Slots.Commit(SessionSlotCommitOptions.None);
					}
					this.OnSessionSlotChange(new SessionSlotChangeEventArgs(SessionSlotChangeAction.Added, newSlot));
				}
				if (base.IsHosting) {
					base.Metadata.SetMetadata<int>("GameOption_SlotCount", count);
					return;
				}  else {
					return;
				}
			} else if (count < this.sessionSlots.Count) {
				int remainingToRemove = this.sessionSlots.Count - count;
				Stack<SessionSlot> aiSlots = new Stack<SessionSlot>(from slot in this.sessionSlots
				where !slot.IsHuman
				select slot);
				while (remainingToRemove > 0 && aiSlots.Count > 0) {
					SessionSlot removedSlot = aiSlots.Pop();
					this.sessionSlots.Remove(removedSlot);
					this.OnSessionSlotChange(new SessionSlotChangeEventArgs(SessionSlotChangeAction.Removed, removedSlot));
					remainingToRemove--;
				}
				if (remainingToRemove > 0) {
					Stack<SessionSlot> humanSlots = new Stack<SessionSlot>(from slot in this.sessionSlots
					where slot.IsHuman && slot.AssignedUser != base.LocalMember
					select slot);
					while (remainingToRemove > 0 && humanSlots.Count > 0) {
						SessionSlot removedHumanSlot = humanSlots.Pop();
						this.sessionSlots.Remove(removedHumanSlot);
						this.OnSessionSlotChange(new SessionSlotChangeEventArgs(SessionSlotChangeAction.Removed, removedHumanSlot));
						remainingToRemove--;
					}
				}
				if (base.IsHosting) {
					base.Metadata.SetMetadata<int>("GameOption_SlotCount", count);
				}
				int index = 0;
				foreach (SessionSlot sessionSlot in this.sessionSlots) {
					sessionSlot.Index = index;
					index++;
				}
				this.Slots.Commit(SessionSlotCommitOptions.None);
			}
		}
		SessionSlot ISessionSlotController.GetSlot(int index) {
			if (index < 0 || index >= this.sessionSlots.Count) {
				return null;
			}
			return this.sessionSlots[index];
		}
		SessionSlot ISessionSlotController.GetSlot(Member member) {
			for (int i = 0; i < this.sessionSlots.Count; i++) {
				if (this.sessionSlots[i].AssignedUser != null && this.sessionSlots[i].AssignedUser.NetworkIdentifier == member.NetworkIdentifier) {
					return this.sessionSlots[i];
				}
			}
			return null;
		}
		SessionSlot ISessionSlotController.GetSlot(NetworkIdentifier identifier) {
			SessionSlot result;
			for (int i = 0; i < this.sessionSlots.Count; i++) {
				if (this.sessionSlots[i].AssignedUser != null && this.sessionSlots[i].AssignedUser.NetworkIdentifier == identifier) {
					result = this.sessionSlots[i];
					return result;
				}
			}
			result = null;
			return result;
		}
		bool ISessionSlotController.TryGetSlot(int index, out SessionSlot slot) {
			if (index < 0 || index >= this.sessionSlots.Count) {
				slot = null;
				return false;
			}
			slot = this.sessionSlots[index];
			return true;
		}
		bool ISessionSlotController.TryGetSlot(Member member, out SessionSlot slot) {
			slot = null;
			if (member == null) {
				return false;
			}
			for (int i = 0; i < this.sessionSlots.Count; i++) {
				if (this.sessionSlots[i].AssignedUser != null && this.sessionSlots[i].AssignedUser.NetworkIdentifier == member.NetworkIdentifier) {
					slot = this.sessionSlots[i];
					return true;
				}
			}
			return false;
		}
		bool ISessionSlotController.TryGetSlot(NetworkIdentifier identifier, out SessionSlot slot) {
			slot = null;
			for (int i = 0; i < this.sessionSlots.Count; i++) {
				if (this.sessionSlots[i].AssignedUser != null && this.sessionSlots[i].AssignedUser.NetworkIdentifier == identifier) {
					slot = this.sessionSlots[i];
					return true;
				}
			}
			return false;
		}
		int ISessionSlotController.Commit(SessionSlotCommitOptions options) {
			if (!base.IsHosting) {
				return -1;
			}
			int committedCount = 0;
			for (int i = 0; i < this.sessionSlots.Count; i++) {
				SessionSlot.Patch patch;
				if (this.sessionSlots[i].Commit(out patch, options)) {
					if (base.SessionMode == SessionMode.Multiplayer) {
						this.SendChatMessage(ChatEncoding.SessionSlot.Encode(patch));
					}
					this.OnSessionSlotChange(new SessionSlotChangeEventArgs(SessionSlotChangeAction.Updated, this.sessionSlots[i]));
					committedCount++;
				}
			}
			return committedCount;
		}

		public void FillRandomPersonaForSlot(int seed, ref ListOfStruct<AvailablePersona> availablePersonaList, ref PersonaSummary output)
		{
			var availablePersonaCount = availablePersonaList.Length;
			var randomIndex = RandomHelper.Next(seed, 0, availablePersonaCount);
			availablePersonaList.Data[randomIndex].PersonaSummary.CopyTo(ref output);
			availablePersonaList.RemoveAt(randomIndex);
		}
		private void InitializeSessionSlotColor(SessionSlot slot) {
			string sessionSlotColorIndexRegistryKey = string.Format(Registers.SlotColorName, slot.Index);
			slot.ColorIndex = Application.Registry.GetValue<int>(sessionSlotColorIndexRegistryKey, -1); // read registry
			var availableColorIndexes = new List<int>();
			this.GetAvailableColorIndexes(slot.Index, ref availableColorIndexes, true);
			if (slot.ColorIndex == -1 || !availableColorIndexes.Contains(slot.ColorIndex)) {
				if (availableColorIndexes.Count > 0) {
					slot.ColorIndex = availableColorIndexes[0];
					Application.Registry.SetValue<int>(sessionSlotColorIndexRegistryKey, slot.ColorIndex); // write registry
					return;
				}
				Diagnostics.LogError("Could not find any available color left for SessionSlot '{0}'", new object[]
				{
					slot
				});
				slot.ColorIndex = 0;
			}
		}

		private void InitializeSessionSlotFaction(SessionSlot slot) {
			string sessionSlotFactionNameRegistryKey = string.Format(Registers.SlotFactionName, slot.Index);
			slot.FactionName = new StaticString(Application.Registry.GetValue<string>(sessionSlotFactionNameRegistryKey, string.Empty));
			List<StaticString> availableFactionNames = new List<StaticString>();
			this.GetAvailableFactionNames(slot.Index, ref availableFactionNames, true);
			if (!availableFactionNames.Contains(slot.FactionName)) {
				if (availableFactionNames.Count == 0) {
					Diagnostics.LogError("Could not find any available faction left for SessionSlot '{0}', falling back to a second instance of an exclusive faction.", new object[]
					{
						slot
					});
					this.GetAvailableFactionNames(slot.Index, ref availableFactionNames, false);
				}
				slot.FactionName = availableFactionNames[0];
				Application.Registry.SetValue<StaticString>(sessionSlotFactionNameRegistryKey, slot.FactionName);
			}
		}

		private void InitializeSessionSlotGameDifficulty(SessionSlot slot) {
			IGameOptionsService service = Services.GetService<IGameOptionsService>();
			GameOption gameOption = (GameOption)service.GetOption(GameOptionsManager.GameDifficultyOptionName);
			string currentValue = gameOption.CurrentValue;
			OptionState[] states = gameOption.OptionDefinition.States;
			for (int i = 0; i < states.Length; i++) {
				if (states[i].Value == currentValue) {
					slot.GameDifficulty = new StaticString("GameDifficulty_" + currentValue);
					return;
				}
			}
			Diagnostics.LogWarning("Cannot find game difficulty option '" + currentValue + "' fallback to '" + gameOption.OptionDefinition.Default + "'.");
			currentValue = gameOption.OptionDefinition.Default;
			slot.GameDifficulty = new StaticString("GameDifficulty_" + currentValue);
		}

		private void InitializeSessionSlotSymbol(SessionSlot slot) {
			string sessionSlotSymbolRegistryKey = string.Format(Registers.SlotEmpireSymbolName, slot.Index);
			slot.EmpireSymbol = new StaticString(Application.Registry.GetValue<string>(sessionSlotSymbolRegistryKey, string.Empty));
			List<StaticString> availableSymbolNames = new List<StaticString>();
			this.FillAvailableSymbolNames(slot.Index, availableSymbolNames, true);
			if (!availableSymbolNames.Contains(slot.EmpireSymbol)) {
				if (availableSymbolNames.Count == 0) {
					Diagnostics.LogError("Could not find any available symbol left for SessionSlot '{0}', falling back to a second instance of an exclusive symbol.", new object[]
					{
						slot
					});
					this.FillAvailableSymbolNames(slot.Index, availableSymbolNames, false);
				}
				slot.EmpireSymbol = availableSymbolNames[0];
				Application.Registry.SetValue<StaticString>(sessionSlotSymbolRegistryKey, slot.EmpireSymbol);
			}
		}
		
		private void InitializeSessionSlotBannerOrnament(SessionSlot slot) {
			string sessionSlotBannerOrnamentRegistryKey = string.Format(Registers.SlotBannerOrnament, slot.Index);
			slot.BannerOrnament = new StaticString(Application.Registry.GetValue<string>(sessionSlotBannerOrnamentRegistryKey, BannerOrnamentDefinition.DefaultBannerOrnamentName.ToString()));
			List<StaticString> availableBannerOrnamentNames = new List<StaticString>();
			this.FillAvailableBannerOrnamentNames(slot.Index, availableBannerOrnamentNames);
			if (!availableBannerOrnamentNames.Contains(slot.BannerOrnament)) {
				slot.BannerOrnament = BannerOrnamentDefinition.DefaultBannerOrnamentName;
				Application.Registry.SetValue(sessionSlotBannerOrnamentRegistryKey, slot.BannerOrnament.ToString());
			}
		}

		protected override IEnumerator DoShutdown() {
			if (this.GameClient != null) {
				yield return this.GameClient.DoShutdown();
			}
			if (this.GameServer != null) {
				yield return this.GameServer.DoShutdown();
			}
			this.GameClient = null;
			this.GameServer = null;
			LoadingScreen.Unlock("launchgame");
			LoadingScreen.Unlock("startnewgameclient");
			LoadingScreen.Unlock("startnewgameserver");
			yield return base.DoShutdown();
			yield break;
		}

		protected override void InitializeMetadataPolicies() {
			base.InitializeMetadataPolicies();
			base.SetMetadataPolicy("GameClientAuthenticated", MetadataPolicy.None);
			base.SetMetadataPolicy("GameClientConnected", MetadataPolicy.None);
			base.SetMetadataPolicy("HotJoin", MetadataPolicy.None);
			base.SetMetadataPolicy("Ready", MetadataPolicy.None);
			base.SetMetadataPolicy("Rehosting", MetadataPolicy.None);
			base.SetMetadataPolicy("SessionState", MetadataPolicy.None);
			base.SetMetadataPolicy("SkipCountdown", MetadataPolicy.None);
			base.SetMetadataPolicy("PlayingGameLocally", MetadataPolicy.None);
			base.SetMetadataPolicy("AllReady", MetadataPolicy.Broadcast);
			base.SetMetadataPolicy("gcs", MetadataPolicy.Broadcast);
			base.SetMetadataPolicy("GSD", MetadataPolicy.Broadcast);
			base.SetMetadataPolicy("GameServerIdentifier", MetadataPolicy.Broadcast);
			base.SetMetadataPolicy("LoadingGame", MetadataPolicy.Broadcast);
			base.SetMetadataPolicy("PlayingGame", MetadataPolicy.Broadcast);
			base.SetMetadataPolicy("SessionConfigurationComplete", MetadataPolicy.Broadcast);
			MetadataPolicy policy = MetadataPolicy.LobbyRule | MetadataPolicy.Persistent | MetadataPolicy.Broadcast;
			base.SetMetadataPolicy("ver", policy);
			base.SetMetadataPolicy("AllowSpectator", policy);
			base.SetMetadataPolicy("ep", policy);
			base.SetMetadataPolicy("dlcs", policy);
			base.SetMetadataPolicy("gs", policy);
			base.SetMetadataPolicy("gt", policy);
			base.SetMetadataPolicy("osc", policy);
			base.SetMetadataPolicy("rh", policy);
			base.SetMetadataPolicy("rmc", policy);
			base.SetMetadataPolicy("sn", policy);
			base.SetMetadataPolicy("GameOption_SlotCount", policy);
			base.SetMetadataPolicy("GameOption_StartingEra", policy);
			IDatabase<GameOptionDefinition> database = Databases.GetDatabase<GameOptionDefinition>();
			if (database != null) {
				MetadataPolicy gameOptionPolicy = MetadataPolicy.LobbyRule | MetadataPolicy.Persistent;
				foreach (GameOptionDefinition gameOptionDefinition in database) {
					if (gameOptionDefinition.Name.ToString() != "GameOption_SlotCount") {
						base.SetMetadataPolicy(gameOptionDefinition.Name.ToString(), gameOptionPolicy);
					}
				}
			}
		}
		protected void Kick(NetworkIdentifier networkIdentifier, MemberKickReason memberKickReason) {
			if (base.SessionMode == SessionMode.Multiplayer) {
				base.Kick(networkIdentifier, (int)memberKickReason);
			}
		}
		protected override void OnSessionChange(SessionChangeEventArgs e) {
			base.OnSessionChange(e);
			if (e.Session.SessionMode == SessionMode.Multiplayer) {
				if (e.SessionChangeAction == SessionChangeAction.Joined || e.SessionChangeAction == SessionChangeAction.Hosting) {
					if (base.IsHosting) {
						base.Chat.PostMessage("%SystemChatMessage_LobbyOwner", ChatMessageFlags.Recipient | ChatMessageFlags.LogMessage);
					} else {
						MemberData memberData;
						if (this.TryGetMemberData(base.Lobby.LobbyOwner.NetworkIdentifier, out memberData)) {
							string message = TextUtils.StartLocalize("%SystemChatMessage_LobbyMember", 1).AddParam(memberData.UserName, false).Translate("You joined " + memberData.UserName + "'s game.");
							base.Chat.PostMessage(message, ChatMessageFlags.Recipient | ChatMessageFlags.LogMessage);
						}
					}
				}
			}
			switch (e.SessionChangeAction) {
			case SessionChangeAction.Joined:
				if (base.IsHosting) {
					base.FiniteStateMachine.PostStateChange(typeof(SessionState_LobbyOwner), new object[0]);
				} else {
					base.FiniteStateMachine.PostStateChange(typeof(SessionState_LobbyMember), new object[0]);
				}
				AvatarSummary avatarSummary = GetLocalPlayerAvatarSummary();
				this.SendChatMessage(ChatEncoding.Avatar.Encode(ref avatarSummary));
				this.SendChatMessage(ChatEncoding.Login.Encode());
				break;
			case SessionChangeAction.Hosting:
				AvatarSummary hostAvatarSummary = GetLocalPlayerAvatarSummary();
				this.SendChatMessage(ChatEncoding.Avatar.Encode(ref hostAvatarSummary));
				this.SendChatMessage(ChatEncoding.Login.Encode());
				break;
			}

			if (e.SessionChangeAction == SessionChangeAction.Joined || e.SessionChangeAction == SessionChangeAction.Hosting) {
				if (e.Session != null && e.Session.Lobby != null) {
					e.Session.Lobby.LobbyMemberDataChange -= new EventHandler<LobbyMemberDataChangeEventArgs>(this.Lobby_LobbyMemberDataChange);
					e.Session.Lobby.LobbyMemberDataChange += new EventHandler<LobbyMemberDataChangeEventArgs>(this.Lobby_LobbyMemberDataChange);
					string loginData = ChatEncoding.Login.Encode();
					e.Session.Lobby.SetLobbyMemberData(e.Session.LocalMember.NetworkIdentifier, "login", loginData);
					foreach (Member member in base.Members) {
						this.TryDecodeMemberData(member.NetworkIdentifier);
					}
				}
			} else if (e.Session != null && e.Session.Lobby != null) {
				e.Session.Lobby.LobbyMemberDataChange -= new EventHandler<LobbyMemberDataChangeEventArgs>(this.Lobby_LobbyMemberDataChange);
			}
			INetworkingService service = Services.GetService<INetworkingService>();
			if (service != null) {
				switch (e.SessionChangeAction) {
				case SessionChangeAction.Joined:
				case SessionChangeAction.Hosting:
					service.ConnectionFailed -= new EventHandler<ConnectionFailedEventArgs>(this.INetworkingService_ConnectionFailed);
					service.ConnectionFailed += new EventHandler<ConnectionFailedEventArgs>(this.INetworkingService_ConnectionFailed);
					break;
				case SessionChangeAction.Changed:
					break;
				case SessionChangeAction.LeftOrClosed:
					service.ConnectionFailed -= new EventHandler<ConnectionFailedEventArgs>(this.INetworkingService_ConnectionFailed);
					break;
				}
			}
			if (e.SessionChangeAction == SessionChangeAction.Hosting && base.SessionMode == SessionMode.SinglePlayer) {
				IEnumerator<SessionSlot> slotEnumerator = this.Slots.GetEnumerator();
				try {
					while (slotEnumerator.MoveNext()) {
						SessionSlot sessionSlot = slotEnumerator.Current;
						sessionSlot.IsLocked = false;
					}
				} finally {
					if (slotEnumerator != null) {
						slotEnumerator.Dispose();
					}
				}
			}
		}
		protected override void OnMemberChange(MemberChangeEventArgs e) {
			if (base.SessionMode == SessionMode.Multiplayer && base.IsHosting && e.MemberChangeAction == MemberChangeAction.Added) {
				base.Metadata.SetMetadata("AllReady", false);
			}
			base.OnMemberChange(e);
			if (this.Slots.Count == 0) {
				return;
			}

			if (base.IsHosting && base.SessionMode == SessionMode.Multiplayer) {
				if (e.MemberChangeAction == MemberChangeAction.Added) {
					if (base.Metadata.GetMetadata<GameStatus>("gs", GameStatus.Staging) == GameStatus.Staging) {
						int slotIndex = -1;
						GameSaveDescriptor gameSaveDescriptor = Services.GetService<Cyrotor.Mercury.Game.IGameSerializationService>().GameSaveDescriptor;
						if (gameSaveDescriptor != null && gameSaveDescriptor.GameSaveSessionSlotDescriptors != null) {
							UserCredentials userCredentials = e.Member.UserCredentials;
							for (int i = 0; i < gameSaveDescriptor.GameSaveSessionSlotDescriptors.Length; i++) {
								GameSaveSessionSlotDescriptor gameSaveSessionSlotDescriptor = gameSaveDescriptor.GameSaveSessionSlotDescriptors[i];
								UserCredentials savedUserCredentials = default(UserCredentials);
								if (gameSaveSessionSlotDescriptor != null && UserCredentials.TryParse(gameSaveSessionSlotDescriptor.UserCredentials, ref savedUserCredentials) && userCredentials.DigitalPlatform == savedUserCredentials.DigitalPlatform && userCredentials.UserIdentifier == savedUserCredentials.UserIdentifier) {
									SessionSlot savedSlot = this.Slots[i];
									if (!savedSlot.IsHuman && !savedSlot.IsLocked && savedSlot.IsAlive) {
										slotIndex = i;
										break;
									} else {
										break;
									}
								}
							}
						}
						if (slotIndex < 0) {
							int firstFreeSlotIndex = -1;
							int count = this.Slots.Count;
							for (int j = 0; j < count; j++) {
								SessionSlot candidateSlot = this.Slots[j];
								if (!candidateSlot.IsHuman && !candidateSlot.IsLocked && candidateSlot.IsAlive) {
									if (firstFreeSlotIndex == -1) {
										firstFreeSlotIndex = j;
									}
									if (gameSaveDescriptor != null && gameSaveDescriptor.GameSaveSessionSlotDescriptors != null) {
										GameSaveSessionSlotDescriptor candidateSlotDescriptor = gameSaveDescriptor.GameSaveSessionSlotDescriptors[j];
										UserCredentials candidateUserCredentials = default(UserCredentials);
										if (candidateSlotDescriptor == null || string.IsNullOrEmpty(candidateSlotDescriptor.UserCredentials) || !UserCredentials.TryParse(candidateSlotDescriptor.UserCredentials, ref candidateUserCredentials)) {
											slotIndex = j;
											break;
										}
									}
								}
							}
							if (slotIndex == -1) {
								slotIndex = firstFreeSlotIndex;
							}
						}
						if (slotIndex >= 0) {
							SessionSlot assignedSlot = this.Slots[slotIndex];
							assignedSlot.Assign(e.Member);
							this.UpdateAvatarSummaryForSlot(assignedSlot);
							assignedSlot.UserName = this.GetUserNameForSlot(assignedSlot);
							assignedSlot.IsReady = false;
							int occupiedSlotCount = this.Slots.Count((SessionSlot s) => s.IsHuman || s.IsLocked);
							base.Metadata.SetMetadata<int>("osc", occupiedSlotCount);
							if (e.Member.NetworkIdentifier != base.LocalMember.NetworkIdentifier) {
								Slots.Commit(SessionSlotCommitOptions.IgnoreDirtyFlag);
							}
						} else if (base.Metadata.GetMetadata<bool>("AllowSpectator")) {
							SessionSlot spectatorSlot;
							if (!this.Slots.TryGetSlot(e.Member.NetworkIdentifier, out spectatorSlot)) {
								Slots.Commit(SessionSlotCommitOptions.IgnoreDirtyFlag);
							}
						} else {
							this.Kick(e.Member.NetworkIdentifier, MemberKickReason.NoSessionSlotsAvailable);
						}
					} else {
						this.Kick(e.Member.NetworkIdentifier, MemberKickReason.HotJoinDisabledWhileGameIsRunning);
					}
				}
				if (e.MemberChangeAction == MemberChangeAction.Removed) {
					SessionSlot slot = this.Slots.GetSlot(e.Member);
					if (slot != null) {
						slot.Assign(null);
						this.UpdateAvatarSummaryForSlot(slot);
						slot.UserName = this.GetUserNameForSlot(slot);
						slot.IsReady = false;
						this.Slots.Commit(SessionSlotCommitOptions.None);
						this.UpdateDownloadableContentSharing();
					}
					int remainingOccupiedSlotCount = this.Slots.Count((SessionSlot s) => s.IsHuman || s.IsLocked);
					base.Metadata.SetMetadata<int>("osc", remainingOccupiedSlotCount);
				}
				this.UpdateAllUsersReady();
			}
			if (e.MemberChangeAction == MemberChangeAction.Removed) {
				MemberData memberData;
				if (base.SessionMode == SessionMode.Multiplayer && this.memberData.TryGetValue(e.Member.NetworkIdentifier, out memberData)) {
					base.Chat.PostMessage("%SystemChatMessage_LobbyMemberLeft," + memberData.UserName, ChatMessageFlags.Recipient | ChatMessageFlags.LogMessage);
				}
				this.avatarSummariesPerUser.Remove(e.Member.NetworkIdentifier);
				this.memberData.Remove(e.Member.NetworkIdentifier);
			}
		}
		protected override void OnChatMessageReceived(ChatMessageReceivedEventArgs e) {
			base.OnChatMessageReceived(e);
			string command;
			string[] parameters;
			if (Cyrotor.Framework.Session.ChatEncoding.TryDecode(e.Message, out command, out parameters)) {
				if (base.IsHosting && command != null) {
					switch (command) {
					case "avatar":
					{
						AvatarSummary avatarSummary;
						if (ChatEncoding.Avatar.TryDecode(parameters, out avatarSummary)) {
							if (this.avatarSummariesPerUser.ContainsKey(e.NetworkIdentifier)) {
								this.avatarSummariesPerUser[e.NetworkIdentifier] = avatarSummary;
							} else {
								this.avatarSummariesPerUser.Add(e.NetworkIdentifier, avatarSummary);
							}
							SessionSlot slot;
							if (this.Slots.TryGetSlot(e.NetworkIdentifier, out slot)) {
								AvatarSummary slotAvatarSummary = slot.AvatarSummary;
								avatarSummary.CopyTo(ref slotAvatarSummary);
								slot.AvatarSummary = slotAvatarSummary;
								this.Slots.Commit(SessionSlotCommitOptions.None);
							}
						}
						return;
					}
					case "query-become-spectator":
					{
						NetworkIdentifier networkIdentifier;
						if (ChatEncoding.QueryBecomeSpectator.TryDecode(parameters, out networkIdentifier)) {
							SessionSlot slot;
							if ((networkIdentifier == e.NetworkIdentifier || e.NetworkIdentifier == base.LocalMember.NetworkIdentifier) && this.Slots.TryGetSlot(networkIdentifier, out slot)) {
								slot.Assign(null);
								int occupiedSlotCount = this.Slots.Count((SessionSlot s) => s.AssignedUser != null || s.IsLocked);
								base.Metadata.SetMetadata<int>("osc", occupiedSlotCount);
								this.Slots.Commit(SessionSlotCommitOptions.None);
							}
						}
						return;
					}
					case "login":
					{
						long versionNumber;
						string userName;
						string crossCompatibilityVersion;
						string runtimeHash;
						int downloadableContents;
						bool canCrossplay;
						if (ChatEncoding.Login.TryDecode(parameters, out userName, out versionNumber, out crossCompatibilityVersion, out downloadableContents, out runtimeHash, out canCrossplay)) {
							Cyrotor.Framework.Version version = new Cyrotor.Framework.Version(versionNumber);
							if (version.Major == Application.Version.Major && version.Minor == Application.Version.Minor && version.SerializationToleranceLevel == Application.Version.SerializationToleranceLevel) {
								SessionSlot existingSlot;
								if ((base.Metadata.GetMetadata<bool>("LoadingGame") || base.Metadata.GetMetadata<bool>("PlayingGame")) && !this.Slots.TryGetSlot(e.NetworkIdentifier, out existingSlot)) {
									this.Kick(e.NetworkIdentifier, MemberKickReason.SpectatorsKickedOnLaunch);
									return;
								}
								if (crossCompatibilityVersion != Application.MultiplayerCrossCompatibilityVersion) {
									this.Kick(e.NetworkIdentifier, MemberKickReason.MismatchingMutiplayerCrossCompatibilityVersion);
									return;
								}
								IRuntimeService service = Services.GetService<IRuntimeService>();
								if (runtimeHash != service.Runtime.HashKey) {
									this.Kick(e.NetworkIdentifier, MemberKickReason.MismatchingRuntimeHash);
									return;
								}
								Member member;
								if (base.TryGetMember(e.NetworkIdentifier, out member)) {
									DigitalPlatform exclusivePlatform = base.Metadata.GetMetadata<DigitalPlatform>("ep", DigitalPlatform.None);
									if (exclusivePlatform != DigitalPlatform.None && member.UserCredentials.DigitalPlatform != exclusivePlatform) {
										this.Kick(e.NetworkIdentifier, MemberKickReason.PlatformExclusive);
									}
									if (exclusivePlatform == DigitalPlatform.None && !canCrossplay) {
										this.Kick(e.NetworkIdentifier, MemberKickReason.CannotCrossplay);
									}
								}
								this.memberData[e.NetworkIdentifier] = new MemberData {
									UserName = userName,
									DownloadableContents = downloadableContents,
									CanCrossplay = canCrossplay
								};
								SessionSlot slot;
								if (this.Slots.TryGetSlot(e.NetworkIdentifier, out slot)) {
									slot.DownloadableContents = downloadableContents;
									slot.UserName = userName;
									this.Slots.Commit(SessionSlotCommitOptions.None);
								}
								this.UpdateDownloadableContentSharing();
								if (slot != null) {
									base.Chat.PostMessage("%SystemChatMessage_LobbyMemberLogin," + userName, ChatMessageFlags.Recipient);
								} else {
									base.Chat.PostMessage("%SystemChatMessage_LobbySpectator," + userName, ChatMessageFlags.Recipient);
								}
							} else {
								this.Kick(e.NetworkIdentifier, MemberKickReason.MismatchingApplicationVersion);
							}
						} else {
							this.Kick(e.NetworkIdentifier, MemberKickReason.MismatchingChatEncoding);
						}
						return;
					}
					case "query-assign":
					{
						int index;
						if (ChatEncoding.QueryAssign.TryDecode(parameters, out index)) {
							Member member;
							if (!base.TryGetMember(e.NetworkIdentifier, out member)) {
								Diagnostics.LogError("Could not find user {0}.", new object[]
								{
									e.NetworkIdentifier
								});
							} else {
								SessionSlot newSlot = this.Slots.GetSlot(index);
								if (newSlot != null && (newSlot.IsLocked || (newSlot.AssignedUser != null && newSlot.AssignedUser.NetworkIdentifier != member.NetworkIdentifier))) {
									break;
								}
								SessionSlot previousSlot = this.Slots.GetSlot(member);
								if (previousSlot != null) {
									previousSlot.Assign(null);
									this.UpdateAvatarSummaryForSlot(previousSlot);
									previousSlot.UserName = GetUserNameForSlot(previousSlot);
									previousSlot.IsReady = false;
								}
								if (newSlot != null) {
									newSlot.Assign(member);
									this.UpdateAvatarSummaryForSlot(newSlot);
									newSlot.UserName = GetUserNameForSlot(newSlot);
								}
								this.Slots.Commit(SessionSlotCommitOptions.None);
								this.UpdateAllUsersReady();
							}
						}
						break;
					}
					case "query-color":
					{
						int slotIndex;
						int colorIndex;
						if (ChatEncoding.QueryColor.TryDecode(parameters, out slotIndex, out colorIndex)) {
							SessionSlot slot = this.Slots.GetSlot(slotIndex);
							if (slot != null && slot.ColorIndex != colorIndex) {
								bool saveInRegistry = e.NetworkIdentifier == base.LocalMember.NetworkIdentifier;
								this.AssignFactionColorIfPossible(slot, colorIndex, saveInRegistry);
							}
						}
						break;
					}
					case "query-faction":
					{
						int slotIndex;
						string factionName;
						if (ChatEncoding.QueryFaction.TryDecode(parameters, out slotIndex, out factionName)) {
							SessionSlot slot = this.Slots.GetSlot(slotIndex);
							StaticString newFactionName = new StaticString(factionName);
							if (slot != null && slot.FactionName != newFactionName) {
								this.AssignSlotFactionIfPossible(slot, newFactionName);
							}
						}
						break;
					}
					case "query-persona":
					{
						int slotIndex;
						PersonaSummary personaSummary;
						if (ChatEncoding.QueryPersona.TryDecode(parameters, out slotIndex, out personaSummary)) {
							SessionSlot sessionSlot = this.Slots.GetSlot(slotIndex);
							var alreadyUsed = sessionSlot != null && (sessionSlot.PersonaSummary.Key.Domain == personaSummary.Key.Domain) && (sessionSlot.PersonaSummary.Key.UniqueIdentifier == personaSummary.Key.UniqueIdentifier);
							if (sessionSlot != null && (!alreadyUsed))
							{
								bool saveInRegistry = e.NetworkIdentifier == base.LocalMember.NetworkIdentifier && this.IsMultiplayerGame == false;
								this.AssignPersonaIfPossible(sessionSlot, personaSummary, saveInRegistry);
							}
						}
						break;
					}
					case "query-empire-symbol":
					{
						int slotIndex;
						string empireSymbol;
						if (ChatEncoding.QueryEmpireSymbol.TryDecode(parameters, out slotIndex, out empireSymbol)) {
							SessionSlot slot = this.Slots.GetSlot(slotIndex);
							StaticString newSymbolName = new StaticString(empireSymbol);
							if (slot != null && slot.EmpireSymbol != newSymbolName) {
								bool saveInRegistry = e.NetworkIdentifier == base.LocalMember.NetworkIdentifier;
								this.AssignSlotSymbolIfPossible(slot, newSymbolName, saveInRegistry);
							}
						}
						break;
					}
					case "query-banner-ornament":
					{
						int slotIndex;
						string bannerOrnament;
						if (ChatEncoding.QueryBannerOrnament.TryDecode(parameters, out slotIndex, out bannerOrnament)) {
							SessionSlot slot = this.Slots.GetSlot(slotIndex);
							StaticString newBannerOrnamentName = new StaticString(bannerOrnament);
							if (slot != null && slot.BannerOrnament != newBannerOrnamentName) {
								bool saveInRegistry = e.NetworkIdentifier == base.LocalMember.NetworkIdentifier;
								this.AssignSlotBannerOrnamentIfPossible(slot, newBannerOrnamentName, saveInRegistry);
							}
						}
						break;
					}
					case "query-game-difficulty":
					{
						int slotIndex;
						string gameDifficulty;
						if (ChatEncoding.QueryGameDifficulty.TryDecode(parameters, out slotIndex, out gameDifficulty)) {
							SessionSlot slot = this.Slots.GetSlot(slotIndex);
							StaticString newGameDifficulty = new StaticString(gameDifficulty);
							if (slot != null && slot.GameDifficulty != newGameDifficulty) {
								this.AssignSlotGameDifficultyIfPossible(slot, newGameDifficulty);
							}
						}
						break;
					}

					case "query-lock":
					{
						int slotIndex;
						bool isLocked;
						if (ChatEncoding.QueryLock.TryDecode(parameters, out slotIndex, out isLocked)) {
							SessionSlot sessionSlot = this.Slots.GetSlot(slotIndex);
							if (sessionSlot != null)
							{
								sessionSlot.IsLocked = isLocked;
							}
							int occupiedSlotCount = this.Slots.Count((SessionSlot s) => s.AssignedUser != null || s.IsLocked);
							base.Metadata.SetMetadata<int>("osc", occupiedSlotCount);
							this.Slots.Commit(SessionSlotCommitOptions.None);
						}
						break;
					}
					case "ready":
					{
						int slotIndex;
						bool isReady;
						if (ChatEncoding.Ready.TryDecode(parameters, out slotIndex, out isReady)) {
							SessionSlot slot = this.Slots.GetSlot(slotIndex);
							if (slot != null) {
								slot.IsReady = isReady;
							}
							this.Slots.Commit(SessionSlotCommitOptions.None);
							this.UpdateAllUsersReady();
							return;
						}
						break;
					}
					}
				}
				if (command != null) {
					switch (command) {
					case "login":
						long versionNumber;
						string userName;
						string crossCompatibilityVersion;
						string runtimeHash;
						int downloadableContents;
						bool canCrossplay;
						if (ChatEncoding.Login.TryDecode(parameters, out userName, out versionNumber, out crossCompatibilityVersion, out downloadableContents, out runtimeHash, out canCrossplay)) {
							this.memberData[e.NetworkIdentifier] = new MemberData {
								UserName = userName,
								DownloadableContents = downloadableContents,
								CanCrossplay = canCrossplay
							};
							return;
						}
						break;
					case "query-color-response":
					{
						int slotIndex;
						int colorIndex;
						bool lateRequest;
						if (ChatEncoding.QueryColorResponse.TryDecode(parameters, out slotIndex, out colorIndex, out lateRequest) && !lateRequest) {
							SessionSlot slot;
							if (this.Slots.TryGetSlot(slotIndex, out slot)) {
								slot.ColorIndex = colorIndex;
								this.OnSessionSlotChange(new SessionSlotChangeEventArgs(SessionSlotChangeAction.Updated, slot));
							}
						}
						return;
					}
					case "query-persona-response":
					{
						bool lateRequest;
						int slotIndex;
						PersonaSummary personaSummary;
						SessionSlot sessionSlot;
						if (ChatEncoding.QueryPersonaResponse.TryDecode(parameters, out slotIndex, out personaSummary, out lateRequest) && !lateRequest && this.Slots.TryGetSlot(slotIndex, out sessionSlot))
						{
							ChangePersonaForSlot(slotIndex, ref personaSummary);
							this.Slots.Commit(SessionSlotCommitOptions.None);
							this.OnSessionSlotChange(new SessionSlotChangeEventArgs(SessionSlotChangeAction.Updated, sessionSlot));
						}

						return;
					}
					case "query-faction-response":
					{
						int slotIndex;
						string factionName;
						bool lateRequest;
						if (ChatEncoding.QueryFactionResponse.TryDecode(parameters, out slotIndex, out factionName, out lateRequest) && !lateRequest) {
							SessionSlot slot;
							if (this.Slots.TryGetSlot(slotIndex, out slot)) {
								slot.FactionName = new StaticString(factionName);
								this.OnSessionSlotChange(new SessionSlotChangeEventArgs(SessionSlotChangeAction.Updated, slot));
							}
						}
						return;
					}
					case "query-empire-symbol-response":
					{
						int slotIndex;
						string empireSymbol;
						bool lateRequest;
						if (ChatEncoding.QueryEmpireSymbolResponse.TryDecode(parameters, out slotIndex, out empireSymbol, out lateRequest) && !lateRequest) {
							SessionSlot slot;
							if (this.Slots.TryGetSlot(slotIndex, out slot)) {
								slot.EmpireSymbol = new StaticString(empireSymbol);
								this.OnSessionSlotChange(new SessionSlotChangeEventArgs(SessionSlotChangeAction.Updated, slot));
							}
						}
						return;
					}
					case "slot":
					{
						SessionSlot.Patch patch;
						if (ChatEncoding.SessionSlot.TryDecode(parameters, out patch)) {
							SessionSlot slot;
							if (this.Slots.TryGetSlot(patch.Index, out slot)) {
								slot.Update(patch, this);
								this.OnSessionSlotChange(new SessionSlotChangeEventArgs(SessionSlotChangeAction.Updated, slot));
							}
							return;
						}
						return;
					}
					}
				}
			}
		}
		protected override void OnHostChange(HostChangeEventArgs e) {
			base.OnHostChange(e);
			if (e.IsHosting) {
				this.avatarSummariesPerUser.Clear();
				for (int i = 0; i < this.Slots.Count; i++) {
					SessionSlot sessionSlot = this.Slots[i];
					if (sessionSlot.IsHuman) {
						AvatarSummary avatarSummary = sessionSlot.AvatarSummary;
						AvatarSummary avatarSummaryCopy = default(AvatarSummary);
						avatarSummary.CopyTo(ref avatarSummaryCopy);
						this.avatarSummariesPerUser.Add(sessionSlot.AssignedUser.NetworkIdentifier, avatarSummaryCopy);
					}
				}
				this.UpdateDownloadableContentSharing();
				base.Metadata.SetMetadata("Ready", false);
				base.Metadata.SetMetadata<DigitalPlatform>("ep", DigitalPlatform.None);
				foreach (KeyValuePair<NetworkIdentifier, MemberData> entry in this.memberData) {
					if (!entry.Value.CanCrossplay) {
						this.Kick(entry.Key, MemberKickReason.CannotCrossplay);
					}
				}
				SessionSlot localSlot = this.Slots.GetSlot(base.LocalMember.NetworkIdentifier);
				if (localSlot != null) {
					localSlot.IsReady = false;
					this.Slots.Commit(SessionSlotCommitOptions.None);
				}
			}
		}
		protected override void OnMetadataChange(MetadataChangeEventArgs e) {
			base.OnMetadataChange(e);
			string key = e.Key;
			if (key != null) {
				switch (key) {
				case "GameServerIdentifier":
				{
					NetworkIdentifier networkIdentifier = default(NetworkIdentifier);
					string metadata = base.Metadata.GetMetadata("GameServerIdentifier");
					if (!NetworkIdentifier.TryParse(metadata, ref networkIdentifier)) {
						throw new InvalidOperationException("Unable to parse the game server network identifier from metadata '" + metadata + "'.");
					}
					this.GameServerIdentifier = networkIdentifier;
					break;
				}
				case "Ready":
				{
					bool isReady = base.Metadata.GetMetadata<bool>("Ready");
					SessionSlot localSlot;
					if (this.Slots.TryGetSlot(base.LocalMember, out localSlot)) {
						this.SendChatMessage(ChatEncoding.Ready.Encode(localSlot.Index, isReady));
					}
					break;
				}
				case "AllowSpectator":
					if (base.IsHosting) {
						foreach (Member member in base.Members) {
							SessionSlot sessionSlot;
							if (!this.Slots.TryGetSlot(member.NetworkIdentifier, out sessionSlot)) {
								base.Kick(member.NetworkIdentifier, 1);
							}
						}
					}
					break;
				case "PlayingGameLocally":
				{
					bool playingGameLocally;
					if (bool.TryParse(e.Value, out playingGameLocally) && playingGameLocally) {
						LoadingScreen.Unlock("launchgame");
					}
					break;
				}
				case "GameOption_SlotCount":
					this.Slots.SetSlotCount(int.Parse(e.Value));
					break;
				case "GameOption_GameDifficulty":
					foreach (SessionSlot sessionSlot in this.Slots) {
						this.InitializeSessionSlotGameDifficulty(sessionSlot);
					}
					if (base.IsHosting) {
						this.Slots.Commit(SessionSlotCommitOptions.None);
					}
					break;
				case "GameOption_StartingEra":
					foreach (SessionSlot sessionSlot in this.Slots) {
						this.InitializeSessionSlotFaction(sessionSlot);
					}
					if (base.IsHosting) {
						this.Slots.Commit(SessionSlotCommitOptions.None);
					}
					break;
				case "dlcs":
				{
					Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService service = Services.GetService<Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService>();
					int downloadableContents = 0;
					if (int.TryParse(e.Value, out downloadableContents)) {
						foreach (DownloadableContent downloadableContent in service) {
							int dlcBit = 1 << downloadableContent.Number;
							if ((downloadableContents & dlcBit) != 0) {
								downloadableContent.Accessibility |= DownloadableContentAccessibility.Shared;
							} else {
								downloadableContent.Accessibility &= ~DownloadableContentAccessibility.Shared;
							}
						}
					}
					break;
				}
				}
			}
		}
		protected override void OnMemberKickRequest(MemberKickRequestEventArgs e) {
			base.OnMemberKickRequest(e);
			if (e.NetworkIdentifier == base.LocalMember.NetworkIdentifier) {
				base.PostStateChange(typeof(SessionState_Kicked), new object[]
				{
					e.Reason
				});
			}
		}

		private List<int> GetAvailableColorIndexes(int targetSlotIndex, ref List<int> availableColorIndexes, bool applyExclusivity) {
			availableColorIndexes.Clear();
			int colorCount = this.GetCurrentPalette().MajorEmpiresColors.Length;

			for (int i = 0; i < colorCount; i++) {
				if (!applyExclusivity || !this.sessionSlots.Exists((SessionSlot slot) => slot.Index != targetSlotIndex && slot.ColorIndex == i)) {
					availableColorIndexes.Add(i);
				}
			}
			return availableColorIndexes;
		}

		private List<StaticString> GetAvailableFactionNames(int targetSlotIndex, ref List<StaticString> availableFactionNames, bool applyExclusivity) {
			availableFactionNames.Clear();
			int startingEraIndex = this.GetStartingEraIndex();
			IDatabase<FactionDefinition> database = Databases.GetDatabase<FactionDefinition>();
			database.GetValues();
			int downloadableContents = 0;
			string dlcsMetadata;
			if (base.Metadata.TryGetMetadata("dlcs", out dlcsMetadata)) {
				downloadableContents = int.Parse(dlcsMetadata);
			}
			foreach (FactionDefinition faction in database) {
				if (!faction.IsHidden && DownloadableContentHelper.IsValidInSession(downloadableContents, ref faction.DLCPrerequisite) && (int)faction.EraIndex == startingEraIndex && (!applyExclusivity || !faction.IsExclusive || !this.sessionSlots.Exists((SessionSlot slot) => slot.Index != targetSlotIndex && slot.FactionName == faction.Name))) {
					availableFactionNames.Add(faction.Name);
				}
			}
			return availableFactionNames;
		}

		private void FillAvailableSymbolNames(int targetSlotIndex, List<StaticString> availableSymbolNames, bool applyExclusivity) {
			availableSymbolNames.Clear();
			IDatabase<EmpireSymbolDefinition> database = Databases.GetDatabase<EmpireSymbolDefinition>();
			int downloadableContents = 0;
			string dlcsMetadata;
			if (base.Metadata.TryGetMetadata("dlcs", out dlcsMetadata)) {
				downloadableContents = int.Parse(dlcsMetadata);
			}
			foreach (EmpireSymbolDefinition empireSymbolDefinition in database) {
				if (DownloadableContentHelper.IsValidInSession(downloadableContents, ref empireSymbolDefinition.DownloadableContentPrerequisite)) {
					StaticString symbolName = empireSymbolDefinition.Name;
					if (!applyExclusivity || !this.sessionSlots.Exists((SessionSlot slot) => slot.Index != targetSlotIndex && slot.EmpireSymbol == symbolName)) {
						availableSymbolNames.Add(symbolName);
					}
				}
			}
		}

		private void FillAvailableBannerOrnamentNames(int targetSlotIndex, List<StaticString> availableBannerOrnamentNames) {
			availableBannerOrnamentNames.Clear();
			IDatabase<BannerOrnamentDefinition> database = Databases.GetDatabase<BannerOrnamentDefinition>();
			int downloadableContents = 0;
			string dlcsMetadata;
			if (base.Metadata.TryGetMetadata("dlcs", out dlcsMetadata)) {
				downloadableContents = int.Parse(dlcsMetadata);
			}
			BannerOrnamentDefinition[] orderedValues = DatabaseExtensions.GetOrderedValues<BannerOrnamentDefinition>(database);
			for (int i = 0; i < orderedValues.Length; i++) {
				ref BannerOrnamentDefinition bannerOrnamentDefinition = ref orderedValues[i];
				if (DownloadableContentHelper.IsValidInSession(downloadableContents, ref bannerOrnamentDefinition.DLCPrerequisite)) {
					availableBannerOrnamentNames.Add(bannerOrnamentDefinition.Name);
				}
			}
		}

		private void AssignFactionColorIfPossible(SessionSlot slot, int colorIndex, bool saveInRegistry) {
			PaletteDefinition currentPalette = this.GetCurrentPalette();

			if (colorIndex < 0 || colorIndex >= currentPalette.MajorEmpiresColors.Length) {
				this.SendChatMessage(ChatEncoding.QueryColorResponse.Encode(slot.Index, slot.ColorIndex, false));
				return;
			}
			IEnumerator<SessionSlot> slotEnumerator = this.Slots.GetEnumerator();
			try {
				while (slotEnumerator.MoveNext()) {
					SessionSlot otherSlot = slotEnumerator.Current;
					if (otherSlot != slot && otherSlot.ColorIndex == colorIndex) {
						if (otherSlot.AssignedUser == null || (otherSlot.AssignedUser == base.LocalMember && slot.AssignedUser == null)) {
							if (saveInRegistry) {
								Application.Registry.SetValue(string.Format(Registers.SlotColorName, otherSlot.Index), slot.ColorIndex.ToString());
							}
							otherSlot.ColorIndex = slot.ColorIndex;
							break;
						}
						this.SendChatMessage(ChatEncoding.QueryColorResponse.Encode(slot.Index, slot.ColorIndex, false));
						return;
					}
				}
			} finally {
				if (slotEnumerator != null) {
					slotEnumerator.Dispose();
				}
			}
			if (saveInRegistry) {
				Application.Registry.SetValue(string.Format(Registers.SlotColorName, slot.Index), colorIndex.ToString());
			}
			slot.ColorIndex = colorIndex;
			this.Slots.Commit(SessionSlotCommitOptions.None);
		}
		private void AssignSlotFactionIfPossible(SessionSlot slot, StaticString newFactionName) {
			FactionDefinition factionDefinition;
			if (!Databases.GetDatabase<FactionDefinition>().TryGetValue(newFactionName, out factionDefinition)) {
				Diagnostics.LogError("Could not find faction '{0}'", new object[]
				{
					newFactionName
				});
				return;
			}
			int startingEraIndex = this.GetStartingEraIndex();
			if ((int)factionDefinition.EraIndex != startingEraIndex) {
				this.SendChatMessage(ChatEncoding.QueryFactionResponse.Encode(slot.Index, slot.FactionName.ToString(), false));
				return;
			}
			if (factionDefinition.IsExclusive) {
				IEnumerator<SessionSlot> slotEnumerator = this.Slots.GetEnumerator();
				try {
					while (slotEnumerator.MoveNext()) {
						SessionSlot otherSlot = slotEnumerator.Current;
						if (otherSlot != slot && otherSlot.FactionName == newFactionName) {
							if (otherSlot.AssignedUser == null || (otherSlot.AssignedUser == base.LocalMember && slot.AssignedUser == null)) {
								otherSlot.FactionName = slot.FactionName;
								break;
							}
							this.SendChatMessage(ChatEncoding.QueryFactionResponse.Encode(slot.Index, slot.FactionName.ToString(), false));
							return;
						}
					}
				} finally {
					if (slotEnumerator != null) {
						slotEnumerator.Dispose();
					}
				}
			}
			slot.FactionName = newFactionName;
			this.Slots.Commit(SessionSlotCommitOptions.None);
		}
		
		private void AssignPersonaIfPossible(SessionSlot slot, PersonaSummary personaSummary, bool saveInRegistry)
		{
			var personaListingService = Services.GetService<IPlayerProfileSlotController>();

			using (var iterator = this.Slots.GetEnumerator()) {
				while (iterator.MoveNext()) {
					var isMe = iterator.Current == slot;
					var isAi = iterator.Current.IsHuman == false;
					var isEqual = (iterator.Current.AssignedUser == base.LocalMember || iterator.Current.AssignedUser == null)
					                && (iterator.Current.PersonaSummary.Key.Domain == personaSummary.Key.Domain)
					                && (iterator.Current.PersonaSummary.Key.UniqueIdentifier == personaSummary.Key.UniqueIdentifier);
					if (isMe == false && isAi && isEqual) {
						if (slot.AssignedUser == null) {
							var switchablePersonaSummary = slot.PersonaSummary;
							if (saveInRegistry) {
								Application.Registry.SetValue<long>(string.Format(Registers.SlotPersonaUniqueID, iterator.Current.Index), switchablePersonaSummary.Key.UniqueIdentifier);
								Application.Registry.SetValue<PersonaSummary.PersonaDomain>(string.Format(Registers.SlotPersonaDomain, iterator.Current.Index), switchablePersonaSummary.Key.Domain);
							}

							ChangePersonaForSlot(iterator.Current.Index, ref switchablePersonaSummary);
						
							Slots.Commit(SessionSlotCommitOptions.None);
							break;
						}
						this.SendChatMessage(ChatEncoding.QueryPersonaResponse.Encode(slot.Index, slot.PersonaSummary, false));
						return;
					}
				}
			}

			if (saveInRegistry) {
				Application.Registry.SetValue<long>(string.Format(Registers.SlotPersonaUniqueID, slot.Index), personaSummary.Key.UniqueIdentifier);
				Application.Registry.SetValue<PersonaSummary.PersonaDomain>(string.Format(Registers.SlotPersonaDomain, slot.Index), personaSummary.Key.Domain);
			}
			
			ChangePersonaForSlot(slot.Index, ref personaSummary);
			
			Slots.Commit(SessionSlotCommitOptions.None);
		}
		private void AssignSlotSymbolIfPossible(SessionSlot slot, StaticString newSymbolName, bool saveInRegistry) {
			EmpireSymbolDefinition empireSymbolDefinition;
			if (!Databases.GetDatabase<EmpireSymbolDefinition>().TryGetValue(newSymbolName, out empireSymbolDefinition)) {
				Diagnostics.LogError(string.Format("Could not find EmpireSymbol '{0}'", newSymbolName));
				return;
			}
			using (IEnumerator<SessionSlot> slotEnumerator = this.Slots.GetEnumerator()) {
				while (slotEnumerator.MoveNext()) {
					SessionSlot otherSlot = slotEnumerator.Current;
					if (otherSlot != slot && otherSlot.EmpireSymbol == newSymbolName) {
						if (otherSlot.AssignedUser == null || (otherSlot.AssignedUser == base.LocalMember && slot.AssignedUser == null)) {
							if (saveInRegistry) {
								Application.Registry.SetValue<StaticString>(string.Format(Registers.SlotEmpireSymbolName, otherSlot.Index), slot.EmpireSymbol);
							}
							otherSlot.EmpireSymbol = slot.EmpireSymbol;
							break;
						}
						this.SendChatMessage(ChatEncoding.QueryEmpireSymbolResponse.Encode(slot.Index, slot.EmpireSymbol.ToString(), false));
						return;
					}
				}
			}
			if (saveInRegistry) {
				Application.Registry.SetValue<StaticString>(string.Format(Registers.SlotEmpireSymbolName, slot.Index), newSymbolName);
			}
			slot.EmpireSymbol = newSymbolName;
			this.Slots.Commit(SessionSlotCommitOptions.None);
		}
		
		private void AssignSlotBannerOrnamentIfPossible(SessionSlot slot, StaticString newBannerOrnamentName, bool saveInRegistry) {
			BannerOrnamentDefinition bannerOrnamentDefinition;
			if (!Databases.GetDatabase<BannerOrnamentDefinition>().TryGetValue(newBannerOrnamentName, out bannerOrnamentDefinition)) {
				Diagnostics.LogError(string.Format("Could not find EmpireSymbol '{0}'", newBannerOrnamentName));
				return;
			}
			if (saveInRegistry) {
				Application.Registry.SetValue<StaticString>(string.Format(Registers.SlotBannerOrnament, slot.Index), newBannerOrnamentName);
			}
			slot.BannerOrnament = newBannerOrnamentName;
			Slots.Commit(SessionSlotCommitOptions.None);
		}
		
		private void AssignSlotGameDifficultyIfPossible(SessionSlot slot, StaticString newGameDifficulty) {
			GameDifficultyDefinition gameDifficultyDefinition;
			if (!Databases.GetDatabase<GameDifficultyDefinition>().TryGetValue(newGameDifficulty, out gameDifficultyDefinition)) {
				Diagnostics.LogError("Could not find game difficulty '{0}'", new object[]
				{
					newGameDifficulty
				});
				return;
			}
			slot.GameDifficulty = newGameDifficulty;
			this.Slots.Commit(SessionSlotCommitOptions.None);
		}
		private void OnSessionSlotChange(SessionSlotChangeEventArgs e) {
			if (this.SessionSlotChange != null) {
				this.SessionSlotChange(this, e);
			}
			switch (e.Action) {
			case SessionSlotChangeAction.Added:
			case SessionSlotChangeAction.Updated:
				if (e.Slot.AssignedUser == base.LocalMember) {
					bool isReady = base.Metadata.GetMetadata<bool>("Ready");
					bool isLoadingGame = base.Metadata.GetMetadata<bool>("LoadingGame");
					bool isPlayingGame = base.Metadata.GetMetadata<bool>("PlayingGame");
					if (isLoadingGame && !isPlayingGame && !isReady) {
						base.Metadata.SetMetadata("Ready", true);
					}
					string paletteName = Application.Registry.GetValue<string>(Registers.PaletteName, "Palette_Standard");
					IDatabase<PaletteDefinition> database = Databases.GetDatabase<PaletteDefinition>();
					if (database != null) {
						PaletteDefinition palette = database.GetValue(new StaticString(paletteName));
						if (palette != null && palette.MajorEmpiresColors != null && palette.MajorEmpiresColors.Length != 0) {
#if LOGITECH
							LogitechGSDK.SetColor(LogitechGSDK.ColorKey.RGB_SCHEME_0, (palette.MajorEmpiresColors[e.Slot.ColorIndex]).SecondaryColor);
							LogitechGSDK.SetColor(LogitechGSDK.ColorKey.RGB_SCHEME_1, (palette.MajorEmpiresColors[e.Slot.ColorIndex]).PrimaryColor);
							LogitechGSDK.SetColor(LogitechGSDK.ColorKey.RGB_SCHEME_2, (palette.MajorEmpiresColors[e.Slot.ColorIndex]).TertiaryColor);
							LogitechGSDK.SetScheme(LogitechGSDK.ColorScheme.DEFAULT);
#endif
						}
					}
				}
				break;
			case SessionSlotChangeAction.Removed:
				if (!base.Metadata.GetMetadata<bool>("AllowSpectator") && e.Slot.AssignedUser != null) {
					base.Kick(e.Slot.AssignedUser.NetworkIdentifier, (int)MemberKickReason.NoSessionSlotsAvailable);
				}
				break;
			}
		}
		private void INetworkingService_ConnectionFailed(object sender, ConnectionFailedEventArgs e) {
			if (base.IsOpened && base.SessionMode == SessionMode.Multiplayer && base.LocalMember.NetworkIdentifier == e.NetworkIdentifier) {
				base.FiniteStateMachine.PostStateChange(typeof(SessionState_Disconnected), new object[0]);
			}
		}
		private void Lobby_LobbyMemberDataChange(object sender, LobbyMemberDataChangeEventArgs e) {
			if (base.Lobby != null && base.Lobby.NetworkIdentifier == e.Lobby.NetworkIdentifier) {
				this.TryDecodeMemberData(e.NetworkIdentifier);
			}
		}
		private void TryDecodeMemberData(NetworkIdentifier networkIdentifier) {
			string loginData = base.Lobby.GetLobbyMemberData(networkIdentifier, "login");
			if (!string.IsNullOrEmpty(loginData)) {
				string command;
				string[] parameters;
				if (Cyrotor.Framework.Session.ChatEncoding.TryDecode(loginData, out command, out parameters)) {
					string userName;
					string crossCompatibilityVersion;
					string runtimeHash;
					long versionNumber;
					int downloadableContents;
					bool canCrossplay;
					if (ChatEncoding.Login.TryDecode(parameters, out userName, out versionNumber, out crossCompatibilityVersion, out downloadableContents, out runtimeHash, out canCrossplay)) {
						this.memberData[networkIdentifier] = new MemberData {
							UserName = userName,
							DownloadableContents = downloadableContents,
							CanCrossplay = canCrossplay
						};
					}
				}
			}
		}
		private void UpdateAllUsersReady() {
			bool value = true;

			using (var iterator = this.Slots.GetEnumerator()) {
				while (iterator.MoveNext()) {
					value &= (iterator.Current.IsReady || iterator.Current.AssignedUser == null);
				}
			}

			base.Metadata.SetMetadata("AllReady", value);
		}
		private void UpdateDownloadableContentSharing() {
			Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService service = Services.GetService<Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService>();
			int sharedByClients = 0;
			if (base.SessionMode == SessionMode.Multiplayer) {
				foreach (DownloadableContent downloadableContent in from d in service
				where d.Sharing == DownloadableContentSharing.SharedByClient
				select d) {
					int dlcBit = 1 << downloadableContent.Number;
					foreach (SessionSlot sessionSlot in this.Slots) {
						if ((sessionSlot.DownloadableContents & dlcBit) != 0) {
							sharedByClients |= dlcBit;
							break;
						}
					}
				}
			}
			int accessibleContents = 0;
			foreach (DownloadableContent downloadableContent in service) {
				if ((7 & (int)downloadableContent.Accessibility) == 7) {
					accessibleContents |= 1 << downloadableContent.Number;
				}
			}
			int value = accessibleContents | sharedByClients;
			base.Metadata.SetMetadata<int>("dlcs", value);
		}
		class ChatMessageHook_Localization : IChatMessageHook
		{
			public ChatMessageHookResult PrePostMessageHook(ChatMessageFlags chatMessageFlags, ref string message)
			{
				return ChatMessageHookResult.Approve;
			}

			public ChatMessageHookResult PreReceiveMessageHook(ChatMessageFlags chatMessageFlags, ref string message)
			{
				if (message.StartsWith("%"))
				{
					ILocalizationService service = Services.GetService<ILocalizationService>();
					if (service == null)
					{
						return ChatMessageHookResult.Reject;
					}
					string[] messageParts = message.Split(String.Separators);
					if (messageParts.Length == 1)
					{
						message = service.Localize(message) ?? message;
					}
					else
					{
						LocalizedStringParameter[] parameters = new LocalizedStringParameter[messageParts.Length - 1];
						for (int i = 0; i < parameters.Length; i++)
						{
							parameters[i] = new LocalizedStringParameter
							{
								StringValue = messageParts[i + 1]
							};
						}

						message = service.Localize(messageParts[0], parameters) ?? message;
					}
				}

				return ChatMessageHookResult.Approve;
			}
		}
		
		class ChatMessageHook_EliminatedSlot : IChatMessageHook
		{
			public ChatMessageHookResult PrePostMessageHook(ChatMessageFlags chatMessageFlags, ref string message) {
				return ChatMessageHookResult.Approve;
			}

			public ChatMessageHookResult PreReceiveMessageHook(ChatMessageFlags chatMessageFlags, ref string message) {
				if (message.StartsWith("eliminated-slot/")) {
					var localizationService = Services.GetService<ILocalizationService>();
					if (localizationService != null) {
						var messageParsing = message.Split(new[] {'/'});
						int eliminatedSlotIndex;
						if (!int.TryParse(messageParsing[1], out eliminatedSlotIndex)) {
							Cyrotor.Framework.Session.ChatEncoding.InvalidArgumentType("eliminated-slot", messageParsing, 1, eliminatedSlotIndex);
						} else if (((ISessionSlotController)Services.GetService<ISessionService>().Session).TryGetSlot(eliminatedSlotIndex, out SessionSlot sessionSlot)) {
							sessionSlot.IsAlive = false;
						} else {
							Diagnostics.LogWarning($"ChatMessageHook_EliminatedSlot.PreReceiveMessageHook : Failed to get session slot at index {eliminatedSlotIndex}");
						}
					}

					return ChatMessageHookResult.Discard;
				}

				return ChatMessageHookResult.Approve;
			}
		}
		
		class ChatMessageHook_SandboxMessage : IChatMessageHook {
			public ChatMessageHookResult PrePostMessageHook(ChatMessageFlags chatMessageFlags, ref string message) {
				return ChatMessageHookResult.Approve;
			}

			public ChatMessageHookResult PreReceiveMessageHook(ChatMessageFlags chatMessageFlags, ref string message) {
				if (message.StartsWith("sandbox-message/")) {
					try {
						var messageParsing = message.Split(new[] {'/'});
						MessageModalWindow.ShowMessage(new MessageModalWindow.Message() {
							Title = messageParsing[1],
							Description = messageParsing[2],
							Buttons = new[] {
								new MessageBoxButton.Data(MessageBox.Choice.Ok, null, true)
							}
						});
					} catch {
					}
					return ChatMessageHookResult.Discard;
				}

				return ChatMessageHookResult.Approve;
			}
		}

	}
}

/*
 * Runs the lobby host's setup. After the base coroutine, it publishes version, runtime-hash and
 * per-module runtime metadata. It then builds the lobby from a save, a state-share header or
 * registry options. If the session metadata already holds a complete configuration, it only flags
 * GSD and resizes the slots to a save's count. Finally it publishes the occupied-slot count, the
 * ready or configuration-complete flags and a DLC bitmask. While active, AllReady turning true
 * moves the session to hosting, and losing the host role moves it to the member lobby.
 */
using System;
using System.Collections;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Options;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.DigitalDistribution;
using DownloadableContentAccessibility = Cyrotor.Mercury.DigitalDistribution.DownloadableContentAccessibility;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.StateShare;

namespace Cyrotor.Mercury.Session
{
	internal class SessionState_LobbyOwner : SessionState_LobbyUser
	{
		public SessionState_LobbyOwner(Session session) : base(session)
		{ }

		protected override IEnumerator DoRun(params object[] parameters)
		{
			// The base class's DoRun enumerator is yielded before any metadata below is set.
			yield return base.DoRun(parameters);
			// AllReady starts false, so the metadata handler below does not post the hosting state
			// until something sets it true.
			Session.Metadata.SetMetadata("AllReady", false);
			Session.Metadata.SetMetadata("ver", Cyrotor.Framework.Application.Version.ToString());
			Session.Metadata.SetMetadata<int>("gs", 1); //default
			IRuntimeService runtimeService = Services.GetService<IRuntimeService>();
			Session.Metadata.SetMetadata("rh", runtimeService.Runtime.HashKey);
			var moduleNamesArray = runtimeService.Runtime.Configuration.Select(configuration => configuration.ModuleName.ToString()).ToArray();
			// The configuration module names are joined with a single backslash: ["Core", "Ext"]
			// gives "Core\Ext".
			var concat = string.Join("\\", moduleNamesArray);
			Session.Metadata.SetMetadata("rmc", concat);
			int runtimeModuleIndex = 0;
			// Each module gets its own key, rmc0, rmc1 and so on, and the index advances only
			// after a successful lookup. A module the runtime service cannot resolve throws and
			// ends this coroutine.
			foreach (RuntimeModule runtimeModule in runtimeService.Runtime.RuntimeModules)
			{
				// The framework check's message is discarded; only its replacement name is used as
				// the lookup key and in the published value.
				Cyrotor.Framework.Runtime.Runtime.CheckRuntimeModuleName(runtimeModule.name, out var _, out var replacement);
				StaticString runtimeModuleName = new(replacement);
				RuntimeModuleInfo runtimeModuleInfo = default;
				if (runtimeService.TryGetRuntimeModule(runtimeModuleName, ref runtimeModuleInfo))
				{
					var moduleKey = string.Format("{0}{1}", "rmc", runtimeModuleIndex);
					// For index 0 this gives key "rmc0" and value "name\GUID\Version\CRC32\0",
					// where the ending is a literal backslash followed by the digit zero.
					var moduleValue = string.Format("{0}\\{1}\\{2}\\{3}\\0", runtimeModuleName, runtimeModule.GUID, runtimeModule.Version, runtimeModuleInfo.CRC32);
					Session.Metadata.SetMetadata(moduleKey, moduleValue);
					runtimeModuleIndex++;
				}
				else
				{
					throw new Cyrotor.Framework.Runtime.RuntimeException("Missing information for runtime module (name: '" + runtimeModule.name + "').");
				}
			}
			IMetadataController metadataController = this.Session.Metadata;
			IGameSerializationService serializationService = Services.GetService<IGameSerializationService>();
			GameSaveDescriptor saveDescriptor = serializationService.GameSaveDescriptor;

			// When slots, a session name and every stateful game option are already in the
			// metadata, all of the setup below is skipped and the else branch runs instead.
			if (!CheckMinimalInitialization())
			{
				IGameScenarioService serviceScenario = Services.GetService<IGameScenarioService>();
				GameScenarioDefinition scenario = serviceScenario.GameScenarioDefinition;

				IGameOptionsService serviceOptions = Services.GetService<IGameOptionsService>();

				IStateShareBufferManagerService serviceStateShare = Services.GetService<IStateShareBufferManagerService>();
				// The state-share service may be absent; the header is then null and that source
				// is skipped.
				StateShareHeader stateShareHeader = serviceStateShare?.GetStateShareHeader();

				// Sources are tried in order: a save descriptor, then a state-share header, then
				// the registry. Each branch loads game options and sets gt.
				if (saveDescriptor != null)
				{
					serviceOptions.LoadFromGameSaveDescriptor(saveDescriptor);

					// Copies only the first "sn" entry found in the save's metadata; a save
					// without one leaves sn unset here.
					for (int index = 0, length = saveDescriptor.GameSaveSessionDescriptor.Metadata.Length; index < length; ++index)
					{
						if (saveDescriptor.GameSaveSessionDescriptor.Metadata[index].Key == "sn")
						{
							this.Session.Metadata.SetMetadata("sn", saveDescriptor.GameSaveSessionDescriptor.Metadata[index].Value);
							break;
						}
					}
					Session.Metadata.SetMetadata<int>("gt", saveDescriptor.Turn);
				}
				else if (stateShareHeader != null)
				{
					// Apply the initial config early so that all the slot data can be applied.
					var localization = Services.GetService<ILocalizationService>();
					var sessionName = "%SessionNameFormat";
					// Without a localization service the raw "%SessionNameFormat" key becomes the
					// session name.
					if (localization is not null)
					{
						sessionName = localization.Localize(sessionName, "{0_UserName}'s game", new LocalizedStringParameter { StringValue = Application.UserName });
					}
					Session.Metadata.SetMetadata("sn", sessionName);
					Session.Metadata.SetMetadata<int>("gt", 0);
					serviceOptions.LoadFromGameOptionSummary(ref stateShareHeader.GameOptionSummary);
					// The seed is set after the option summary is loaded, so the header's
					// WorldSeed overrides any seed the summary carried.
					serviceOptions.SetOption(GameOptionsManager.SeedOptionName, stateShareHeader.WorldSeed.ToString());
				}
				else
				{
					ILocalizationService service = Services.GetService<ILocalizationService>();
					string defaultSessionName = "%SessionNameFormat";
					if (service != null)
					{
						defaultSessionName = service.Localize(defaultSessionName, "{0_UserName}'s game", new LocalizedStringParameter { StringValue = Application.UserName });
					}
					Session.Metadata.SetMetadata("sn", defaultSessionName);
					this.Session.Metadata.SetMetadata<int>("gt", 0);

					serviceOptions.LoadFromRegistry();
				}
				this.Session.Metadata.SetMetadata("ScenarioName", scenario != null ? scenario.Name.ToString() : null);
				this.Session.Metadata.SetMetadata("IsEditingScenario", serviceScenario.IsScenarioEdition);

				// Configuring slot count
				int slotCount = 4; // Default
				// Priority is the save's slot descriptors, then the scenario's major empires, then
				// the header's slots, then the GameOption_SlotCount option. A value of 4 remains
				// only when the option path runs and the option is null.
				if (saveDescriptor != null)
				{
					slotCount = saveDescriptor.GameSaveSessionSlotDescriptors.Length;
				}
				else if (scenario != null)
				{
					slotCount = scenario.MajorEmpires.Length;
				}
				else if (stateShareHeader != null)
				{
					slotCount = stateShareHeader.Slots.Length;
				}
				// Overrides slot count 
				else if (serviceOptions != null)
				{
					IGameOption gameOption = serviceOptions.GetOption(new StaticString("GameOption_SlotCount"));
					if (gameOption != null && gameOption.IsNull == false)
					{
						// A non-integer value such as "abc" makes TryParse write 0 into slotCount,
						// which the clamp below raises to 1, not back to 4.
						if (int.TryParse(gameOption.CurrentValue, out slotCount) == false)
						{
							Diagnostics.LogError("[GameOption] '{0}' value must be an integer. Current value is '{1}'", "GameOption_SlotCount", gameOption.CurrentValue);
						}
					}
				}
				if (slotCount < 1)
				{
					Diagnostics.LogError("[GameOption] '{0}' value must be greater or equal to 1. Current value is '{1}'", "GameOption_SlotCount", slotCount);
					slotCount = 1;
				}
				this.Session.Slots.SetSlotCount(slotCount);

				// Fills only slots below the count just set. A negative ColorIndex or an empty
				// symbol or ornament string leaves the slot's current value.
				if (saveDescriptor != null && saveDescriptor.GameSaveSessionSlotDescriptors != null)
				{
					// Init saved slots
					for (int slotIndex = 0; slotIndex < saveDescriptor.GameSaveSessionSlotDescriptors.Length; ++slotIndex)
					{
						GameSaveSessionSlotDescriptor gameSaveSessionSlotDescriptor = saveDescriptor.GameSaveSessionSlotDescriptors[slotIndex];
						if (this.Session != null && slotIndex < this.Session.Slots.Count)
						{
							SessionSlot sessionSlot = this.Session.Slots[slotIndex];

							if (gameSaveSessionSlotDescriptor.ColorIndex >= 0)
							{
								sessionSlot.ColorIndex = gameSaveSessionSlotDescriptor.ColorIndex;
							}

							sessionSlot.IsAlive = gameSaveSessionSlotDescriptor.IsAlive;
							sessionSlot.FactionName = new StaticString(gameSaveSessionSlotDescriptor.FactionDefinitionName);
							sessionSlot.GameDifficulty = new StaticString(gameSaveSessionSlotDescriptor.GameDifficulty);
							if (string.IsNullOrEmpty(gameSaveSessionSlotDescriptor.EmpireSymbol) == false)
							{
								sessionSlot.EmpireSymbol = new StaticString(gameSaveSessionSlotDescriptor.EmpireSymbol);
							}
							if (string.IsNullOrEmpty(gameSaveSessionSlotDescriptor.EmpireBannerOrnament) == false)
							{
								sessionSlot.BannerOrnament = new StaticString(gameSaveSessionSlotDescriptor.EmpireBannerOrnament);
							}
						}
					}
				}

				int localSlotIndex = 0; // Used in case that we can't find any free slot when we're restoring a game save file
				if (saveDescriptor != null)
				{
					if (saveDescriptor.GameSaveSessionSlotDescriptors != null)
					{
						IDigitalDistributionService cameFromDirectionService = Services.GetService<IDigitalDistributionService>();
						UserIdentifier localUserIdentifier = cameFromDirectionService.GetUserIdentifier();
						DigitalPlatform localDigitalPlatform = cameFromDirectionService.GetDigitalPlatform();

						// In case we can't find any free slot to assign to our local player we use last free slot found
						localSlotIndex = -1;
						int lastFreeSlotIndex = -1;
						UserCredentials userCredentials = default;

						// Scans alive slots whose credentials parse. The first such slot is kept
						// as the fallback, and a slot matching the local platform and user id wins
						// and stops the scan. With parseable alive slots 1 and 3 and the local
						// user in 3, the result is 3; with no match it is 1; with no parseable
						// slot it is 0 and a warning is logged.
						for (int i = 0; i < saveDescriptor.GameSaveSessionSlotDescriptors.Length; ++i)
						{
							GameSaveSessionSlotDescriptor gameSaveSessionSlotDescriptor = saveDescriptor.GameSaveSessionSlotDescriptors[i];
							if (gameSaveSessionSlotDescriptor == null || gameSaveSessionSlotDescriptor.IsAlive == false)
							{
								continue;
							}

							if (UserCredentials.TryParse(gameSaveSessionSlotDescriptor.UserCredentials, ref userCredentials))
							{
								if (lastFreeSlotIndex == -1)
								{
									lastFreeSlotIndex = i;
								}

								if (userCredentials.DigitalPlatform == localDigitalPlatform && userCredentials.UserIdentifier == localUserIdentifier)
								{
									localSlotIndex = i;
									break;
								}
							}
						}

						if (localSlotIndex == -1)
						{
							localSlotIndex = lastFreeSlotIndex;

							if (localSlotIndex == -1)
							{
								Diagnostics.LogWarning($"Was unable to find a free slot (alive) to assign the local player to; using default index 0.");
								localSlotIndex = 0;
							}
						}
					}
				}
				else if (stateShareHeader != null)
				{
					// Each database is read once here and then searched linearly by byte key for
					// every header slot.
					FactionDefinition[] factionDefinitions = Databases.GetDatabase<FactionDefinition>(false).GetValues();
					GameDifficultyDefinition[] gameDifficultyDefinitions = Databases.GetDatabase<GameDifficultyDefinition>(false).GetValues();
					EmpireSymbolDefinition[] empireSymbolDefinitions = Databases.GetDatabase<EmpireSymbolDefinition>(false).GetValues();

					// Indexes the header's slots up to slotCount, stopping early when the header
					// holds fewer slots than that.
					for (int index = 0; index < slotCount && index < stateShareHeader.Slots.Length; index++)
					{
						var slotInfo = stateShareHeader.Slots[index];
						var slot = this.Session.Slots[index];

						var avatarSummary = slot.AvatarSummary;
						// Avatar data goes both into the slot's AvatarSummary and into
						// PersonaSummary.AvatarSummary, each through a local that is assigned back
						// to the slot.
						slotInfo.AvatarSummary.CopyTo(ref avatarSummary);
						slot.AvatarSummary = avatarSummary;

						var personaSummary = slot.PersonaSummary;
						slotInfo.PersonaContent.CopyTo(ref personaSummary.PersonaContent);
						slotInfo.AvatarSummary.CopyTo(ref personaSummary.AvatarSummary);
						slot.PersonaSummary = personaSummary;

						var faction = GetDefinitionWithKey(slotInfo.FactionId, factionDefinitions);
						slot.FactionName = faction.Name;

						var gameDifficulty = GetDefinitionWithKey(slotInfo.GameDifficultyId, gameDifficultyDefinitions);
						slot.GameDifficulty = gameDifficulty.Name;

						slot.ColorIndex = slotInfo.ColorId;

						// An EmpireSymbolId of 0xFF skips the lookup and leaves the slot's
						// EmpireSymbol unchanged.
						if (slotInfo.EmpireSymbolId != 0xFF)
						{
							var empireSymbol = GetDefinitionWithKey(slotInfo.EmpireSymbolId, empireSymbolDefinitions);
							slot.EmpireSymbol = empireSymbol.Name;
						}
					}
				}

				// Assigning local member to one slot
				var localMemberSlot = this.Session.Slots[localSlotIndex];
				// localSlotIndex is still 0 for state-share and fresh lobbies, so only a save can
				// place the local member elsewhere. Index 0 exists because slotCount was clamped
				// to at least 1.
				localMemberSlot.Assign(this.Session.LocalMember);
				this.Session.UpdateAvatarSummaryForSlot(localMemberSlot);
				localMemberSlot.UserName = this.Session.GetUserNameForSlot(localMemberSlot);

				var playerProfileSlotController = Services.GetService<IPlayerProfileSlotController>();
				playerProfileSlotController?.InitializeSlotWithInfluencerPersonae();

				// All slot edits above, including the local member's assignment and the influencer
				// personae, are committed in this single call.
				this.Session.Slots.Commit(SessionSlotCommitOptions.None);

				// When restoring a saved game in single mode, start right away
				if (saveDescriptor != null && Session.SessionMode == Cyrotor.Framework.Session.SessionMode.Single)
				{
					this.Session.SetQuickStart(true);
				}
			}
			else
			{
				// stuff the GSD bool in, so whomever (client or host) needs to check for it during the migration states
				Session.Metadata.SetMetadata("GSD", true);
				// Configure the slots, if we're restoring a saved game the number of slots may be different than the current session's slots
				if (saveDescriptor != null)
				{
					int slotCountInSaveDescriptor = saveDescriptor.GameSaveSessionSlotDescriptors.Length;
					if (Session.Slots.Count != slotCountInSaveDescriptor)
					{
						Session.Slots.SetSlotCount(slotCountInSaveDescriptor);
					}
				}
			}

			// Counted before the branch below clears IsLocked, so locked slots still count. Two
			// human slots plus one locked slot give an osc of 3.
			int occupiedSlotCount = Session.Slots.Count(s => s.IsHuman || s.IsLocked);
			this.Session.Metadata.SetMetadata<int>("osc", occupiedSlotCount);
			// Quick start marks everything ready, skips the countdown and then clears the flag, so
			// it applies once. Otherwise every slot is unlocked and unready and the configuration
			// is flagged complete.
			if (this.Session.QuickStart)
			{
				Session.Metadata.SetMetadata("Ready", true);
				this.Session.Metadata.SetMetadata("AllReady", true);
				Session.Metadata.SetMetadata("SkipCountdown", true);
				this.Session.SetQuickStart(false);
			}
			else
			{
				foreach (SessionSlot session in Session.Slots)
				{
					session.IsLocked = false;
					session.IsReady = false;
				}
				this.Session.Metadata.SetMetadata("SessionConfigurationComplete", true);
			}

			{
				// send the DLCs the host has to everyone in case someone's configuration isn't the same as the host's
				var availableDownloadableContents = Services.GetService<Cyrotor.Mercury.DigitalDistribution.IDownloadableContentService>().Where(d => (d.Accessibility & DownloadableContentAccessibility.Available) == DownloadableContentAccessibility.Available).ToList();
				int downloadableContents = 0;
				// Each available DLC sets the bit at its Number: numbers 0 and 3 give 9. C# uses
				// only the low five bits of an int shift count, so Number 32 sets bit 0 again.
				availableDownloadableContents.ForEach(d => downloadableContents |= 1 << d.Number);
				this.Session.Metadata.SetMetadata<int>("dlcs", downloadableContents);
			}
		}

		protected override void Session_MetadataChange(object sender, MetadataChangeEventArgs e)
		{
			switch (e.Key)
			{
			case "AllReady": //!\ Key also used on client side, so don't rename !
				// Only a true value posts the hosting state; AllReady going back to false is
				// ignored.
				if (Session.Metadata.GetMetadata<bool>("AllReady"))
				{
					this.Session.PostStateChange(typeof(SessionState_HostGame));
				}
				break;
			}
		}

		protected override void Session_HostChange(object sender, HostChangeEventArgs e)
		{
			// Losing the host role hands this session over to the member lobby state.
			if (e.IsHosting == false)
			{
				this.Session.PostStateChange(typeof(SessionState_LobbyMember));
			}
		}

		/// <summary>
		/// Returns true only when slots exist, sn is non-empty, and every option with states has a
		/// metadata value. The seed option may be empty. A text option may also be empty when its
		/// default is that same empty value.
		/// </summary>
		private bool CheckMinimalInitialization()
		{
			if (this.Session.Slots.Count == 0)
			{
				return false;
			}

			if (string.IsNullOrEmpty(this.Session.Metadata.GetMetadata("sn")))
			{
				return false;
			}

			foreach (GameOptionDefinition gameOptionDefinition in Databases.GetDatabase<GameOptionDefinition>(true))
			{
				GameOptionDefinition optionDefinition = gameOptionDefinition;

				if (optionDefinition.States == null || optionDefinition.States.Length == 0)
				{
					continue;
				}

				string metadata = this.Session.Metadata.GetMetadata(optionDefinition.Name.ToString());

				// If the game option is an empty text, it normally means that option isn't present in any session metadata.
				if (gameOptionDefinition is TextGameOptionDefinition && string.IsNullOrEmpty(metadata) && metadata == gameOptionDefinition.Default)
				{
					continue;
				}

				if (string.IsNullOrEmpty(metadata) && optionDefinition.Name != GameOptionsManager.SeedOptionName)
				{
					Diagnostics.LogWarning("CheckMinimalInitialization() failed because game option '{0}' is null.", optionDefinition.Name.ToString());
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the first definition whose Key matches; if none matches, it logs an error and
		/// returns null.
		/// </summary>
		private T GetDefinitionWithKey<T>(byte key, T[] definitions) where T : DatatableElementWithByteKey
		{
			for (int i = 0; i < definitions.Length; i++)
			{
				if (definitions[i].Key == key)
				{
					return definitions[i];
				}
			}

			Diagnostics.LogError($"Invalid key ('{key}') for definition of type '{typeof(T).FullName}'.");
			return null;
		}
	}
}

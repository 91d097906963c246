/*
 * Runs the staging runtime state, which creates or reuses a session and sets it up from the
 * runtime parameters. Begin caches the parameters and picks out a rehost parameter. When one is
 * present, Begin points the serialization service at its save; otherwise it clears any earlier
 * save and scenario. DoRun then either replays OnSessionStarted on the live session when
 * rehosting, or shuts the session down, subscribes to SessionChange and starts a new Mercury
 * session. The Started event reaches OnSessionStarted, which opens the session according to the
 * first cached parameter. Open failures and a true PlayingGameLocally value move the runtime state
 * machine on, to OutGame or to InGame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Framework.Game;
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.WorldGenerator;

namespace Cyrotor.Mercury.Runtime
{
	internal class RuntimeState_Staging : RuntimeState
	{
		/// <summary>
		/// Only RuntimeStateParameter items from Begin. Element 0 selects how OnSessionStarted
		/// opens the session, while ShouldShowLobby scans all of them.
		/// </summary>
		private RuntimeStateParameter[] runtimeStateParameters;
		/// <summary>
		/// Non-null when any Begin parameter is a rehost parameter. It makes DoRun reuse the
		/// current session and makes OnSessionStarted reset lobby metadata instead of opening.
		/// </summary>
		private RuntimeStateRehostParameter runtimeStateRehostParameter;

		public override void Begin(params object[] parameters)
		{
			this.runtimeStateParameters = null;

			if (parameters != null)
			{
				this.runtimeStateParameters = parameters.Where(parameter => parameter is RuntimeStateParameter).Cast<RuntimeStateParameter>().ToArray();
			}

			base.Begin(parameters);

			IGameSerializationService gameSerializationService = Services.GetService<IGameSerializationService>();
			IGameScenarioService gameScenarioService = Services.GetService<IGameScenarioService>();
			runtimeStateRehostParameter = (parameters != null ? parameters.FirstOrDefault(parameter => parameter is RuntimeStateRehostParameter) : null) as RuntimeStateRehostParameter;

			if (runtimeStateRehostParameter != null)
			{
				// A rehost without its own save descriptor falls back to the latest valid one from
				// the serialization service.
				gameSerializationService.GameSaveDescriptor = runtimeStateRehostParameter.GameSaveDescriptor ?? gameSerializationService.GetLatestValidGameSaveDescriptor();
			}
			else
			{
				// Outside a rehost, any save, scenario and edition flag left from earlier are
				// cleared, so OnSessionStarted must set them again from the parameters.
				gameSerializationService.GameSaveDescriptor = null;
				gameScenarioService.GameScenarioDefinition = null;
				gameScenarioService.IsScenarioEdition = false;
			}
		}

		public override void End(bool abort)
		{
			// The SessionChange handler added in DoRun is removed here. The session's
			// MetadataChange handler is removed only when the session reports ShuttingDown.
			base.End(abort);

			ISessionService sessionService = Services.GetService<ISessionService>();
			if (sessionService != null)
			{
				sessionService.SessionChange -= SessionService_SessionChange;
			}
		}

		public override void Run()
		{
			base.Run();
		}

		/// <summary>
		/// Scans the cached parameters in order, and the first one of a deciding kind settles the
		/// answer. Quick start, single-player save, FTUX start and startup share return false, and
		/// FTUX start also sets isFtuxStart. A scenario parameter returns true only with the
		/// OpenDev command-line flag. Lobby, game server, custom map, lobby type and
		/// multiplayer-save parameters are skipped, so a list holding only those returns true.
		/// </summary>
		public bool ShouldShowLobby(out bool isFtuxStart)
		{
			isFtuxStart = false;
			int stateParametersCount = this.runtimeStateParameters != null ? this.runtimeStateParameters.Length : 0;

			for (int i = 0; i < stateParametersCount; i++)
			{
				if (this.runtimeStateParameters[i] is RuntimeStateQuickStartParameter)
				{
					return false;
				}
				else if (this.runtimeStateParameters[i] is RuntimeStateScenarioParameter)
				{
					if (Cyrotor.Mercury.Application.CommandLineArguments.OpenDev)
					{
						return true;
					}
					return false;
				}
				else if (this.runtimeStateParameters[i] is RuntimeStateGameSaveDescriptorParameter gameSaveDescriptorParameter && gameSaveDescriptorParameter.GameSaveDescriptor.GameSaveSessionDescriptor.SessionMode == SessionMode.SinglePlayer)
				{
					return false;
				}
				else if (this.runtimeStateParameters[i] is RuntimeStateFTUXStartParameter)
				{
					isFtuxStart = true;
					return false;
				}
				else if (this.runtimeStateParameters[i] is RuntimeStateStartupStateShareParameter)
				{
					return false;
				}
			}

			return true;
		}

		protected virtual void OnSessionShutDown()
		{
		}

		/// <summary>
		/// Stops this state from reacting to metadata changes of a session that is going away.
		/// </summary>
		protected virtual void OnSessionShutingDown(Cyrotor.Framework.Session.Session session)
		{
			session.MetadataChange -= Session_MetadataChange;
		}

		protected virtual void OnSessionStarted(Cyrotor.Framework.Session.Session session)
		{
			// Removing before adding leaves exactly one subscription, even if this runs more than
			// once for the same session.
			session.MetadataChange -= Session_MetadataChange;
			session.MetadataChange += Session_MetadataChange;

			if (this.runtimeStateRehostParameter != null)
			{
				// On a rehost, this client's per-member flags are reset to false. The host also
				// resets the lobby-wide flags and sets the server identifier to
				// NetworkIdentifier.Zero. Each side then posts its lobby state: owner for the
				// host, member otherwise. No Open call is made.
				IMetadataController metadata = session.Metadata;
				metadata.SetMetadata("GameClientAuthenticated", false);
				metadata.SetMetadata("GameClientConnected", false);
				metadata.SetMetadata("HotJoin", false);
				metadata.SetMetadata("Ready", false);
				metadata.SetMetadata("SkipCountdown", false);
				metadata.SetMetadata("PlayingGameLocally", false);

				if (session.IsHosting)
				{
					metadata.SetMetadata("AllReady", false);
					metadata.SetMetadata("GSD", false);
					metadata.SetMetadata("GameServerIdentifier", NetworkIdentifier.Zero.ToString());
					metadata.SetMetadata("LoadingGame", false);
					metadata.SetMetadata("PlayingGame", false);

					session.PostStateChange(typeof(SessionState_LobbyOwner));
				}
				else
				{
					session.PostStateChange(typeof(SessionState_LobbyMember));
				}

				return;
			}
			else if (this.runtimeStateParameters != null && this.runtimeStateParameters.Length > 0)
			{
				if (this.runtimeStateParameters[0] is RuntimeStateLobbyParameter)
				{
					RuntimeStateLobbyParameter lobbyStateParameter = (RuntimeStateLobbyParameter)this.runtimeStateParameters[0];
					// Joins an existing lobby by its identifier.
					session.Open(lobbyStateParameter.Identifier, ExceptionHandler);
					return;
				}
				else if (this.runtimeStateParameters[0] is RuntimeStateGameServerParameter)
				{
					RuntimeStateGameServerParameter gameServerStateParameter = (RuntimeStateGameServerParameter)this.runtimeStateParameters[0];
					// Connects straight to a game server address.
					session.Open(gameServerStateParameter.Address, ExceptionHandler);
					return;
				}
				else if (this.runtimeStateParameters[0] is RuntimeStateGameSaveDescriptorParameter)
				{
					RuntimeStateGameSaveDescriptorParameter gameSaveDescriptorParameter = (RuntimeStateGameSaveDescriptorParameter)this.runtimeStateParameters[0];
					// When the descriptor or its session descriptor is null, this block is skipped
					// and the session opens through the default Open at the end.
					if (gameSaveDescriptorParameter != null && gameSaveDescriptorParameter.GameSaveDescriptor != null && gameSaveDescriptorParameter.GameSaveDescriptor.GameSaveSessionDescriptor != null)
					{
						IGameSerializationService gameSerializationService = Services.GetService<IGameSerializationService>();
						IRuntimeService runtimeService = Services.GetService<IRuntimeService>();

						// A save whose storage container no longer exists is rejected, and the
						// runtime returns to OutGame with an invalid-save popup.
						if (!gameSaveDescriptorParameter.GameSaveDescriptor.StorageContainerInfo.ContainerExists())
						{
							Diagnostics.LogWarning($"Invalid game save descriptor, container does not exist: '{gameSaveDescriptorParameter.GameSaveDescriptor.StorageContainerInfo.Name}'.");
							// The stale descriptor is cleared only if it is the one the
							// serialization service currently holds.
							if (gameSaveDescriptorParameter.GameSaveDescriptor == gameSerializationService.GameSaveDescriptor)
							{
								gameSerializationService.GameSaveDescriptor = null;
							}
							RuntimeStatePopup popup = new RuntimeStatePopup
							{
								Title = "%InvalidSaveTitle",
								Message = "%InvalidSaveDescription",
							};
							runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), popup);
						}
						else if (gameSaveDescriptorParameter.GameSaveDescriptor.GameSaveSessionDescriptor == null || gameSaveDescriptorParameter.GameSaveDescriptor.GameSaveSessionDescriptor.Metadata == null)
						{
							RuntimeStatePopup popup = new RuntimeStatePopup
							{
								Title = "%InvalidSaveTitle",
								Message = "%InvalidSaveDescription",
							};
							runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), popup);
						}
						else
						{
							// Reads the runtime hash stored under the 'rh' key of the saved
							// session metadata.
							Metadata runtimeHashMetadata = gameSaveDescriptorParameter.GameSaveDescriptor.GameSaveSessionDescriptor.Metadata.FirstOrDefault(metadata => metadata.Key == "rh");
							if (string.IsNullOrEmpty(runtimeHashMetadata.Value))
							{
								// An empty hash is rejected only at Internal accessibility or
								// higher. Lower levels log a warning and go on to load the save.
								if (Cyrotor.Framework.Application.Version.Accessibility >= Accessibility.Internal)
								{
									RuntimeStatePopup popup = new RuntimeStatePopup
									{
										Title = "%InvalidSaveTitle",
										Message = "%InvalidSaveDescription",
									};
									runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), popup);
									return;
								}
								else
								{
									Diagnostics.LogWarning($"Missing runtime hash metadata in game save descriptor; bypassing check because of accessibility level {Cyrotor.Framework.Application.Version.Accessibility}.");
								}
							}
							else if (runtimeHashMetadata.Value != runtimeService.Runtime.HashKey)
							{
								RuntimeStatePopup popup = new RuntimeStatePopup
								{
									Title = "%InvalidSaveTitle",
									Message = "%InvalidRuntimeHashDescription",
								};
								runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), popup);
								return;
							}

							// A save that names a scenario restores that definition in play mode,
							// not edition. Without a name, the scenario service keeps what Begin
							// left.
							if (!StaticString.IsNullOrEmpty(gameSaveDescriptorParameter.GameSaveDescriptor.ScenarioName))
							{
								GameScenarioDefinition scenarioDefinition = Databases.GetDatabase<GameScenarioDefinition>().GetValue(gameSaveDescriptorParameter.GameSaveDescriptor.ScenarioName);
								IGameScenarioService gameScenarioService = Services.GetService<IGameScenarioService>();
								gameScenarioService.GameScenarioDefinition = scenarioDefinition;
								gameScenarioService.IsScenarioEdition = false;
							}

							gameSerializationService.GameSaveDescriptor = gameSaveDescriptorParameter.GameSaveDescriptor;

							// Single player opens a local session. Multiplayer sets GSD and opens
							// a lobby of the saved matchmaking type. Any other mode opens nothing,
							// and the return below also skips the default Open.
							switch (gameSaveDescriptorParameter.GameSaveDescriptor.GameSaveSessionDescriptor.SessionMode)
							{
								case Framework.Session.SessionMode.SinglePlayer:
									session.Open(ExceptionHandler);
									break;
								case Framework.Session.SessionMode.Multiplayer:
									session.Metadata.SetMetadata("GSD", true);
									LobbyType lobbyType = gameSaveDescriptorParameter.GameSaveDescriptor.GameSaveSessionDescriptor.MatchmakingLobbyType;
									session.Open(lobbyType, ExceptionHandler);
									break;
							}
						}

						return;
					}
				}
				else if (this.runtimeStateParameters[0] is RuntimeStateScenarioParameter)
				{
					RuntimeStateScenarioParameter scenarioStateParameter = (RuntimeStateScenarioParameter)this.runtimeStateParameters[0];
					// If the name is not in the database, only an error is logged and execution
					// falls through to the default Open.
					GameScenarioDefinition scenarioDefinition = Databases.GetDatabase<GameScenarioDefinition>().GetValue(new StaticString(scenarioStateParameter.ScenarioName));
					if (scenarioDefinition != null)
					{
						IGameScenarioService gameScenarioService = Services.GetService<IGameScenarioService>();
						gameScenarioService.GameScenarioDefinition = scenarioDefinition;
						gameScenarioService.IsScenarioEdition = scenarioStateParameter.IsScenarioEdition;

						// Edition mode rebuilds the world generator output from the scenario's
						// terrain asset, sized by its major empire count and world wrap. It then
						// loads the serialized edition orders. A terrain or orders asset that
						// fails to load throws.
						if (scenarioStateParameter.IsScenarioEdition)
						{
							var worldGeneratorService = Services.GetService<IWorldGeneratorService>();
							var gameOptionsService = Services.GetService<IGameOptionsService>();
							var terrainSave = AssetDatabase.TryLoadAsset(scenarioDefinition.TerrainGuid, (TerrainSave)null);

							if (terrainSave == null)
							{
								throw new Exception($"Fail to load terrain for scenario '{scenarioDefinition.Name}'.");
							}

							gameOptionsService.WorldGeneratorOutput = new WorldGeneratorOutput();
							gameOptionsService.WorldGeneratorOutput.Import(terrainSave, scenarioDefinition.MajorEmpires.Length, scenarioDefinition.WorldWrap);

							if (!scenarioDefinition.EditionOrdersGuid.IsNull)
							{
								var editionOrdersTextAsset = AssetDatabase.TryLoadAsset(scenarioDefinition.EditionOrdersGuid, (UnityEngine.TextAsset)null);

								if (editionOrdersTextAsset == null)
								{
									throw new Exception($"Fail to load edition orders for scenario '{scenarioDefinition.Name}'.");
								}

								gameScenarioService.SerializedEditionOrders = editionOrdersTextAsset.text;
							}
							else
							{
								// Clears orders left by an earlier scenario when this one has
								// none.
								gameScenarioService.SerializedEditionOrders = null;
							}
						}

						// Only logged; the session is still opened below. With no lobby nor first-time screen to
						// ready it, the scenario starts as a quick start.
						if (!(session is Cyrotor.Mercury.Session.Session scenarioSession))
						{
							Diagnostics.LogError($"{session.GetType().FullName} does not support quick start.");
						}
						else if (!this.ShouldShowLobby(out bool _) && !this.runtimeStateParameters.Any(parameter => parameter is RuntimeStateFTUXStartParameter))
						{
							scenarioSession.SetQuickStart(true);
						}

						session.Open(ExceptionHandler);
						return;
					}
					else
					{
						Diagnostics.LogError($"Scenario definition '{scenarioStateParameter.ScenarioName}' not found.");
					}
				}
				else if (this.runtimeStateParameters[0] is RuntimeStateCustomMapParameter)
				{
					RuntimeStateCustomMapParameter customMapStateParameter = (RuntimeStateCustomMapParameter)this.runtimeStateParameters[0];
					// Quick-start custom map: fills EmpireCount slots in order, so the available
					// personas and empire symbols must each number at least EmpireCount.
					OutgameUtils.LobbyScreen.UseMap(customMapStateParameter.MapName, customMapStateParameter.EmpireCount);

					Cyrotor.Mercury.Session.Session concreteSession = session as Cyrotor.Mercury.Session.Session;
					if (concreteSession != null)
					{
						concreteSession.Slots.SetSlotCount(customMapStateParameter.EmpireCount);
						
						IPersonaListingService personaListingService = Services.GetService<IPersonaListingService>();

						ListOfStruct<AvailablePersona> availablePersonas = new ListOfStruct<AvailablePersona>();
						availablePersonas.Clear();
						personaListingService.FillAvailablePersona(availablePersonas, true);

						var empireSymbols = Cyrotor.Framework.Databases.GetDatabase<EmpireSymbolDefinition>().GetValues();
						IAvatarService avatarService = Services.GetService<IAvatarService>();

						ISessionSlotController slots = concreteSession.Slots;
						for (int i = 0; i < customMapStateParameter.EmpireCount; i++)
						{
						  SessionSlot slot = slots.GetSlot(i);
						  PersonaSummary personaSummary = default(PersonaSummary);
						  // Only PersonaContent is copied into a fresh summary; the other summary
						  // fields keep their defaults.
						  availablePersonas.Data[i].PersonaSummary.PersonaContent.CopyTo(ref personaSummary.PersonaContent);
						  slot.PersonaSummary = personaSummary;
						  // Slot i takes color index i, the i-th empire symbol and a random avatar
						  // summary requested with index i. For example, slot 2 gets color 2 and
						  // the third symbol.
						  slot.ColorIndex = i;
						  slot.EmpireSymbol = empireSymbols[i].Name;
						  
						  AvatarSummary avatarSummary = default(AvatarSummary);
						  avatarService.GetRandomAvatarSummary(i, ref avatarSummary);
						  slot.AvatarSummary = avatarSummary;
						}

						// No return follows, so the session still opens through the default Open
						// at the end. The quick-start and startup-share branches below behave the
						// same way.
						concreteSession.SetQuickStart(true);
					}
					else
					{
						Diagnostics.LogError($"{session.GetType().FullName} does not support quick start.");
					}
				}
				else if (this.runtimeStateParameters[0] is RuntimeStateQuickStartParameter)
				{
					Cyrotor.Mercury.Session.Session concreteSession = session as Cyrotor.Mercury.Session.Session;
					if (concreteSession != null)
					{
						concreteSession.SetQuickStart(true);
					}
					else
					{
						Diagnostics.LogError($"{session.GetType().FullName} does not support quick start.");
					}
				}
				else if (this.runtimeStateParameters[0] is RuntimeStateStartupStateShareParameter)
				{
					Cyrotor.Mercury.Session.Session concreteSession = session as Cyrotor.Mercury.Session.Session;
					if (concreteSession != null)
					{
						concreteSession.SetQuickStart(true);
					}
					else
					{
						Diagnostics.LogError($"{session.GetType().FullName} does not support quick start.");
					}
				}
				else if (this.runtimeStateParameters[0] is RuntimeStateLobbyTypeParameter)
				{
					RuntimeStateLobbyTypeParameter lobbyStateParameter = (RuntimeStateLobbyTypeParameter)this.runtimeStateParameters[0];
					// Opens with the requested lobby type instead of the default open.
					session.Open(lobbyStateParameter.LobbyType, ExceptionHandler);
					return;
				}
			}

			// Open new lobby by default
			session.Open(ExceptionHandler);
		}

		protected override System.Collections.IEnumerator DoRun(params object[] parameters)
		{
			// Rehost with a live session: nothing is shut down or created, and OnSessionStarted is
			// replayed on that session. A rehost without a session takes the normal path below.
			ISessionService sessionService = Services.GetService<ISessionService>();

			if (this.runtimeStateRehostParameter != null && sessionService.Session != null)
			{
				this.OnSessionStarted(sessionService.Session);
				yield break;
			}

			// The old session is fully shut down before the handler is attached. This keeps its
			// shutdown events from reaching this state; the handler is then in place before
			// StartSessionOfType raises Started.
			yield return sessionService.DoShutdownSession();

			sessionService.SessionChange -= this.SessionService_SessionChange;
			sessionService.SessionChange += this.SessionService_SessionChange;

			sessionService.StartSessionOfType(typeof(Cyrotor.Mercury.Session.Session));
		}

		/// <summary>
		/// Matches the exact full type name, so subclasses of these exceptions fall to the default
		/// case. Join and open failures show a lost-connection popup, and a connect failure asks
		/// the player to check the internet connection. Anything else is logged and wrapped in an
		/// ExceptionPopup. Every case returns the runtime to OutGame.
		/// </summary>
		private void ExceptionHandler(object sender, CoroutineExceptionEventArgs e)
		{
			IRuntimeService runtimeService = Services.GetService<IRuntimeService>();

			switch (e.Exception.GetType().FullName)
			{
				case "Cyrotor.Framework.Session.SessionOpenException":
				case "Cyrotor.Photon.PhotonClientJoinRoomException":
					RuntimeStatePopup popup = new RuntimeStatePopup
					{
						Title = "%NetworkConnectionLostTitle",
						Message = "%JoinGameScreenInvalidLobbyTitle",
					};
					runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), popup);
					break;
				case "Cyrotor.Photon.PhotonClientConnectException":
					RuntimeStatePopup connectionPopup = new RuntimeStatePopup
					{
						Title = "%UIGameClientStateDisconnectedTitle",
						Message = "%CheckYourInternetNetworkConnection",
					};
					runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), connectionPopup);
					break;
				default:
					Diagnostics.LogException(e.Exception);
					runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), new ExceptionPopup(e.Exception));
					break;
			}
		}

		private void Session_MetadataChange(object sender, MetadataChangeEventArgs e)
		{
			switch (e.Key)
			{
				case "PlayingGameLocally":
					{
						bool isPlayingLocally;
						// Only a value that parses as true moves to InGame; false or unparseable
						// values are ignored.
						if (bool.TryParse(e.Value, out isPlayingLocally) && isPlayingLocally)
						{
							IRuntimeService runtimeService = Services.GetService<IRuntimeService>();
							runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_InGame));
						}
					}
					break;
				case "SessionState":
					break;
			}
		}

		private void SessionService_SessionChange(object sender, global::Cyrotor.Framework.Session.SessionChangeEventArgs e)
		{
			// Handles only ShuttedDown, ShuttingDown and Started. The actions listed at the end
			// are ignored on purpose, and any action not listed throws NotImplementedException.
			switch (e.SessionChangeAction)
			{
				case SessionChangeAction.ShutteddDown:
					OnSessionShutDown();
					break;
				case SessionChangeAction.ShuttingDown:
					OnSessionShutingDown(e.Session);
					break;
				case SessionChangeAction.Started:
					OnSessionStarted(e.Session);
					break;
				default:
					throw new NotImplementedException();
				case SessionChangeAction.Created:
				case SessionChangeAction.StartupFailed:
				case SessionChangeAction.Creation:
				case SessionChangeAction.Open:
				case SessionChangeAction.Opened:
				case SessionChangeAction.Hosting:
				case SessionChangeAction.Join:
				case SessionChangeAction.Joined:
				case SessionChangeAction.Loaded:
				case SessionChangeAction.Selected:
				case SessionChangeAction.MultiplayerModeChanged:
				case SessionChangeAction.StateMachine_StateBegin:
				case SessionChangeAction.StateMachine_StateEnd:
					break;
			}
		}
	}
}

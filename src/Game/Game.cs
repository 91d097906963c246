/*
 * Starts and stops the game's sandbox. DoStart is a coroutine that runs Worker_StartSandbox on a
 * BackgroundWorker and yields once per frame until the worker stops, then rethrows any error
 * captured by Worker_RunWorkerCompleted. The worker chooses one kind of start settings (a save
 * descriptor, a scenario edit, a scenario play or a new game built from options and session
 * slots), passes it to SandboxManager.Start and polls that operation until it is done. While the
 * worker runs, sandbox progress strings are forwarded as worker progress. DoShutdown cancels and
 * awaits a running worker, then shuts down the sandbox and finally the base game.
 */
using System.Linq;
using System.Collections;
using System.ComponentModel;
using System.Threading;

using Cyrotor.Framework;
using Cyrotor.Framework.Game;
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.StateShare;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Persona;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.StateShare;
using Cyrotor.Mercury.WorldGenerator;

namespace Cyrotor.Mercury.Game
{
	internal class Game : Cyrotor.Framework.Game.Game
	{
        /// <summary>
        /// Reused list that the persona listing service fills in scenario edit mode; it is cleared
        /// before each fill so personas from an earlier start do not remain.
        /// </summary>
        private ListOfStruct<AvailablePersona> workingAvailablePersona = new ListOfStruct<AvailablePersona>();

        /// <summary>
        /// Set while a start is in progress. DoStart refuses to run while it is set, DoShutdown
        /// cancels and clears it, and Worker_ReportProgress reports through it.
        /// </summary>
        private BackgroundWorker backgroundWorker;

        /// <summary>
        /// Written by Worker_RunWorkerCompleted and read by DoStart after its wait loop to decide
        /// between success, cancellation and error.
        /// </summary>
        private RunWorkerCompletedEventArgs backgroundWorkerCompletedEventArgs;

		/// <summary>
		/// Detaches the handlers and turns off progress reporting before cancelling, so a late
		/// progress or completion callback does not reach this instance; only then is the sandbox
		/// shut down, followed by the base shutdown.
		/// </summary>
		public override IEnumerator DoShutdown() {

			if (this.backgroundWorker != null) {

				this.backgroundWorker.WorkerReportsProgress = false;
				this.backgroundWorker.ProgressChanged -= new ProgressChangedEventHandler (Worker_ProgressChanged);
				this.backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler (Worker_RunWorkerCompleted);

                // CancelAsync only sets CancellationPending; Worker_StartSandbox checks that flag
                // in its polling loop and cancels the sandbox operation in response.
                this.backgroundWorker.CancelAsync();

				// Thread.Sleep(0) gives up the rest of the time slice, and yield return null
				// resumes the coroutine on a later frame, so shutdown does not block while the
				// worker winds down.
				while (this.backgroundWorker.IsBusy) {
					Thread.Sleep (0);
					yield return null;
				}
				this.backgroundWorker = null;
			}

			var sandboxOperation = SandboxManager.Shutdown();
			yield return sandboxOperation.DoWaitForCompletion();
			yield return base.DoShutdown();
		}

		public override IEnumerator DoStart() {

			// A worker that is still set means an earlier start has not finished or has not been
			// shut down.
			if (this.backgroundWorker != null) throw new System.InvalidOperationException("Game instance is already starting; consider shutting the game first.");
			yield return base.DoStart();
			// Progress reporting and cancellation are both enabled so that sandbox progress can be
			// forwarded and DoShutdown can stop the start; handlers are attached before
			// RunWorkerAsync.
			this.backgroundWorker = new BackgroundWorker ();
			this.backgroundWorker.WorkerReportsProgress = true;
			this.backgroundWorker.WorkerSupportsCancellation = true;
			this.backgroundWorker.ProgressChanged += new ProgressChangedEventHandler (Worker_ProgressChanged);
			this.backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler (Worker_RunWorkerCompleted);

			// Cleared so that the checks below only see this run's completion arguments.
			this.backgroundWorkerCompletedEventArgs = null;
			this.backgroundWorker.DoWork += new DoWorkEventHandler (this.Worker_StartSandbox);
			this.backgroundWorker.RunWorkerAsync ();

			// Polls once per frame instead of blocking, so the caller of the coroutine keeps
			// running during sandbox startup.
			while (this.backgroundWorker.IsBusy) {
				yield return null;
			}
			// Cleared before the results are inspected, so a later DoStart passes the
			// already-starting check even if this one throws below.
			this.backgroundWorker = null;

			if (this.backgroundWorkerCompletedEventArgs.Cancelled) {
				Diagnostics.Log ("Background worker has returned because it was cancelled.");
				throw new System.NotImplementedException ();
			}

			// BackgroundWorker captures an exception thrown in Worker_StartSandbox as Error; it is
			// rethrown here to the coroutine's caller.
			if (this.backgroundWorkerCompletedEventArgs.Error != null) {
				Diagnostics.Log ("Background worker has returned with error: {0}", this.backgroundWorkerCompletedEventArgs.Error.Message);
				throw this.backgroundWorkerCompletedEventArgs.Error;
			}
			Diagnostics.Log ("Background worker has returned.");

		}
		/// <summary>
		/// Stores the completion arguments for DoStart to inspect once the worker is no longer
		/// busy.
		/// </summary>
		private void Worker_RunWorkerCompleted (object sender, RunWorkerCompletedEventArgs e) {
			this.backgroundWorkerCompletedEventArgs = e;
		}
		private void Worker_ProgressChanged (object sender, ProgressChangedEventArgs e) {
			
		}

		/// <summary>
		/// Runs on the worker thread. Start settings are chosen in priority order: a save
		/// descriptor if the serialization service holds one; otherwise the session's
		/// "ScenarioName" metadata selects scenario edit or scenario play; otherwise a new game is
		/// built from game options and session slots.
		/// </summary>
		private void Worker_StartSandbox(object sender, DoWorkEventArgs e) {

            BackgroundWorker worker = (BackgroundWorker)sender;

            try
            {
                // Subscribed first so that progress is forwarded for the whole start; it is
                // removed both in the catch block and on normal exit.
                SandboxManager.Progress += this.Worker_ReportProgress;

                var sessionService = (Services.GetService<Framework.Session.ISessionService>());
                if (sessionService == null)
                    throw new Framework.MissingServiceException(typeof(Framework.Session.ISessionService));

                object sandboxStartSettings;
                var gameSerializationService = Services.GetService<IGameSerializationService>();

                // Loading a save keeps the descriptor as it is, except that the current session's
                // mode, lobby type (Unknown when there is no lobby) and metadata are written into
                // it.
                if (gameSerializationService != null && gameSerializationService.GameSaveDescriptor != null)
                {
                    gameSerializationService.GameSaveDescriptor.GameSaveSessionDescriptor = new GameSaveSessionDescriptor
                    {
                        SessionMode = sessionService.Session.SessionMode,
                        MatchmakingLobbyType = (sessionService.Session.Lobby != null) ? sessionService.Session.Lobby.LobbyType : LobbyType.Unknown,
                        Metadata = sessionService.Session.Metadata.ToArray(),
                    };
                    sandboxStartSettings = gameSerializationService.GameSaveDescriptor;
                }
                else
                {
                    // Casts to the concrete Session type to reach the slot controller; slotCount
                    // sets the size of every per-empire array below, one entry per slot.
                    var sessionSlotController = ((Session.Session)sessionService.Session).Slots;
                    var slotCount = sessionSlotController.Count;

                    var gameOptionsService = Services.GetService<IGameOptionsService>();
                    var stateShareBufferManageService = Services.GetService<IStateShareBufferManagerService>();

                    var scenarioName = sessionService.Session.Metadata.GetMetadata("ScenarioName");
                    if (!string.IsNullOrEmpty(scenarioName))
                    {
                        var scenarioDefinition = Framework.Databases.GetDatabase<GameScenarioDefinition>().GetValue(scenarioName);
                        // A scenario name with no matching definition stops the start with an
                        // ArgumentNullException that names the missing scenario.
                        if (scenarioDefinition == null)
                            throw new System.ArgumentNullException("ScenarioName", string.Format("Scenario definition '{0}' not found.", scenarioName));

                        // Edit mode builds its settings from the scenario definition, the options'
                        // world generator output and the serialized edition orders; personas and
                        // symbols then come from the listing service and the symbol database by
                        // position, not from the session slots.
                        bool editMode = sessionService.Session.Metadata.GetMetadata<bool>("IsEditingScenario");
                        if (editMode)
                        {
                            var scenarioService = Services.GetService<IGameScenarioService>();
                            var scenarioEditionStartSettings = ScenarioEditionStartSettings.Create(scenarioDefinition, gameOptionsService.WorldGeneratorOutput, scenarioService.SerializedEditionOrders);

                            var personaListingService = Services.GetService<IPersonaListingService>();
                            this.workingAvailablePersona.Clear();
                            personaListingService.FillAvailablePersona(this.workingAvailablePersona, true);
                            // Fills each persona entry of the settings from the available persona
                            // at the same index, in listing order.
                            for (int i = 0; i < scenarioEditionStartSettings.PersonaContents.Length; i++)
                            {
                                this.workingAvailablePersona.Data[i].PersonaSummary.PersonaContent.CopyTo(ref scenarioEditionStartSettings.PersonaContents[i]);
                            }

                            var empireSymbolDefinitions = Framework.Databases.GetDatabase<EmpireSymbolDefinition>().GetValues();
                            // StartingSymbols[i] receives the name of the i-th symbol definition,
                            // in the order the database returns them.
                            for (int i = 0; i < scenarioEditionStartSettings.StartingSymbols.Length; i++)
                            {
                                scenarioEditionStartSettings.StartingSymbols[i] = empireSymbolDefinitions[i].Name;
                            }

                            sandboxStartSettings = scenarioEditionStartSettings;
                        }
                        else
                        {
                            // Playing a scenario copies the difficulty, persona, symbol and banner
                            // of each session slot into the array entry with the same index.
                            var scenarioStartSettings = new ScenarioStartSettings();
                            scenarioStartSettings.ScenarioName = scenarioDefinition.Name;
                            scenarioStartSettings.GameDifficultyNames = new StaticString[slotCount];
                            scenarioStartSettings.PersonaContents = new PersonaContent[slotCount];
                            scenarioStartSettings.StartingSymbols = new StaticString[slotCount];
                            scenarioStartSettings.StartingOrnamentBanner = new StaticString[slotCount];
                            for (int index = 0; index < slotCount; index++)
                            {
                                var sessionSlot = sessionSlotController.GetSlot(index);
                                scenarioStartSettings.GameDifficultyNames[index] = sessionSlot.GameDifficulty;
                                var personaSummary = sessionSlot.PersonaSummary;
                                personaSummary.PersonaContent.CopyTo(ref scenarioStartSettings.PersonaContents[index]);
                                scenarioStartSettings.StartingSymbols[index] = sessionSlot.EmpireSymbol;
                                scenarioStartSettings.StartingOrnamentBanner[index] = sessionSlot.BannerOrnament;
                            }
                            scenarioStartSettings.SessionMode = sessionService.Session.SessionMode;
                            scenarioStartSettings.MatchmakingLobbyType = (sessionService.Session.Lobby != null) ? sessionService.Session.Lobby.LobbyType : LobbyType.Unknown;
                            scenarioStartSettings.Metadata = sessionService.Session.Metadata.ToArray();

                            sandboxStartSettings = scenarioStartSettings;
                        }
                    }
                    else
                    {
                        // Random options are resolved first, so the world generator input and the
                        // seed, era and end-condition values read below are concrete choices.
                        gameOptionsService.ResolveAllRandomOptions();

                        // The world is generated only when the options hold no output yet; an
                        // existing output is reused. Each empire's Id is its slot index and its
                        // Name is that slot's faction name.
                        if (gameOptionsService.WorldGeneratorOutput == null)
                        {
                            var worldGeneratorService = Services.GetService<IWorldGeneratorService>();
                            var worldGeneratorInput = worldGeneratorService.CreateWorldGeneratorFromGameOptions();
                            worldGeneratorInput.Empires = new EmpireDefinition[slotCount];
                            for (int index = 0; index < slotCount; index++)
                            {
                                worldGeneratorInput.Empires[index] = new EmpireDefinition();
                                worldGeneratorInput.Empires[index].Id = index;
                                worldGeneratorInput.Empires[index].Name = ((Session.Session)sessionService.Session).Slots.GetSlot(index).FactionName;
                            }
                            var generator = new Cyrotor.Mercury.WorldGenerator.Generator.WorldGenerator();
                            try {
                                gameOptionsService.WorldGeneratorOutput = generator.Generate(worldGeneratorInput);
                            } catch(System.Exception exception) {
                                Diagnostics.LogException(exception);
                                throw exception;
                            }
                        }

                        var stateShareTransactionService = Services.GetService<IStateShareTransactionService>();
                        SandboxStartSettings newGameSettings;
                        // StateShareStartSettings carrying a copy of the startup buffer are used
                        // only when the transaction service reports a startup buffer and the
                        // buffer manager returns one; otherwise plain SandboxStartSettings are
                        // used. Both kinds are filled the same way below.
                        if (stateShareTransactionService != null && stateShareTransactionService.HasStartupBuffer && stateShareBufferManageService.GetStartupBuffer() != null)
                        {
                            var stateShareStartSettings = new StateShareStartSettings();
                            stateShareBufferManageService.GetStartupBuffer().CopyTo(ref stateShareStartSettings.StartupStateShareBuffer);
                            newGameSettings = stateShareStartSettings;
                        }
                        else
                        {
                            newGameSettings = new SandboxStartSettings();
                        }

                        var seedOptionText = gameOptionsService.GetOption(GameOptionsManager.SeedOptionName).CurrentValue;
                        // The seed must parse as an int: "12345" gives 12345, while non-numeric
                        // text or a value outside int range logs an error and falls back to seed
                        // 0.
                        if (!int.TryParse(seedOptionText, out newGameSettings.WorldSeed))
                        {
                            Diagnostics.LogError("Fail to parse seed option value '{0}'", seedOptionText);
                            newGameSettings.WorldSeed = 0;
                        }

                        // Every session slot is counted as a major empire.
                        newGameSettings.NumberOfMajorEmpires = slotCount;

                        // Builds whose accessibility is above Internal always start in "Era0";
                        // internal builds take the starting era option.
                        if (Framework.Application.Version.Accessibility > Framework.Accessibility.Internal)
                            newGameSettings.StartingEraName = new StaticString("Era0");
                        else
                            newGameSettings.StartingEraName = new StaticString(gameOptionsService.GetOption(GameOptionsManager.StartingEraOptionName).CurrentValue);


                        newGameSettings.StartingFactionNames = new StaticString[slotCount];
                        newGameSettings.GameDifficultyNames = new StaticString[slotCount];
                        newGameSettings.StartingColors = new int[slotCount];
                        newGameSettings.PersonaContents = new PersonaContent[slotCount];
                        newGameSettings.AvatarSummaries = new AvatarSummary[slotCount];
                        newGameSettings.StartingSymbols = new StaticString[slotCount];
                        newGameSettings.StartingOrnamentBanner = new StaticString[slotCount];
                        // Entry i of every per-empire array describes session slot i, so faction,
                        // color, difficulty, symbol, banner, persona and avatar stay aligned.
                        for (int index = 0; index < slotCount; index++)
                        {
                            var sessionSlot = sessionSlotController.GetSlot(index);
                            newGameSettings.StartingFactionNames[index] = sessionSlot.FactionName;
                            newGameSettings.StartingColors[index] = sessionSlot.ColorIndex;
                            newGameSettings.GameDifficultyNames[index] = sessionSlot.GameDifficulty;
                            newGameSettings.StartingSymbols[index] = sessionSlot.EmpireSymbol;
                            newGameSettings.StartingOrnamentBanner[index] = sessionSlot.BannerOrnament;
                            var personaListing = sessionSlot.PersonaSummary;
                            personaListing.PersonaContent.CopyTo(ref newGameSettings.PersonaContents[index]);
                            sessionSlot.AvatarSummary.CopyTo(ref newGameSettings.AvatarSummaries[index]);
                        }
                        newGameSettings.WorldGeneratorOutput = gameOptionsService.WorldGeneratorOutput;
                        newGameSettings.GameOptionSummary = CreateGameOptionCollection();
                        newGameSettings.SessionMode = sessionService.Session.SessionMode;
                        newGameSettings.MatchmakingLobbyType = (sessionService.Session.Lobby != null) ? sessionService.Session.Lobby.LobbyType : LobbyType.Unknown;
                        newGameSettings.Metadata = sessionService.Session.Metadata.ToArray();
                        var endGameConditionName = gameOptionsService.GetOption(GameOptionsManager.EndGameConditionOptionName).CurrentValue;
                        newGameSettings.EndGameCondition = new StaticString(endGameConditionName);

                        sandboxStartSettings = newGameSettings;
                    }
                }

                // The serialization format comes from gameSerializationService here, when it is
                // registered, even when the options path was taken.
                var sandboxThreadStartSettings = new SandboxThreadStartSettings(sandboxStartSettings);
                if (gameSerializationService != null)
                    sandboxThreadStartSettings.SerializationFormat = gameSerializationService.SerializationFormat;
                var sandboxOperation = SandboxManager.Start(sandboxThreadStartSettings);

                // Busy-waits on the worker thread, checking CancellationPending on each pass; on
                // cancellation the sandbox operation is cancelled and e.Cancel marks the worker's
                // result as cancelled.
                while (!sandboxOperation.IsDone)
                {
                    if (worker.CancellationPending)
                    {
                        sandboxOperation.Cancel();
                        e.Cancel = true;
                        break;
                    }

                    Thread.Sleep(0);
                }

                // An exception recorded by the sandbox operation is rethrown, so it passes through
                // the catch below and reaches DoStart as the worker's Error.
                if (sandboxOperation.LastException != null)
                    throw sandboxOperation.LastException;

                // Progress 100 is reported only when the operation completed; a cancelled start
                // reports nothing here.
                if (sandboxOperation.Status == AsyncStatus.Completed)
                {
                    worker.ReportProgress(100);
                }
            }
            catch (System.Exception exception)
            {
                // Unsubscribes before rethrowing, so the static Progress event no longer refers to
                // this instance after a failed start.
                SandboxManager.Progress -= this.Worker_ReportProgress;
                Diagnostics.LogException(exception);
                throw exception;
            }

            SandboxManager.Progress -= this.Worker_ReportProgress;
          }

		/// <summary>
		/// Sandbox progress arrives as text, and only strings that parse as an int are forwarded:
		/// "42" reports 42, while "loading" is dropped.
		/// </summary>
		private void Worker_ReportProgress (string progress) {
			int progressValue;
			if (int.TryParse(progress, out progressValue)) {
				this.backgroundWorker.ReportProgress(progressValue);
			}
		}

		/// <summary>
		/// Adds one pair per option that is not null: the definition's key, and the current state
		/// index narrowed to a byte.
		/// </summary>
		private GameOptionSummary CreateGameOptionCollection() {
			GameOptionSummary gameOptionSummary = new GameOptionSummary {
				GameOptionIds = new byte[4],
				GameOptionChoices = new byte[2]
			};
			IGameOptionsService service = Services.GetService<IGameOptionsService>();
			foreach (GameOption gameOption in service.AllGameOptions) {
				if (!gameOption.IsNull) {
					byte key = gameOption.OptionDefinition.Key;
					byte stateIndex = (byte)gameOption.CurrentStateIndex;
					gameOptionSummary.Add (key, stateIndex);
				}
			}
			return gameOptionSummary;
		}
	}
}

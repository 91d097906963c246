/*
 * Runtime state that finishes loading. It records the database revision, commits the databases and
 * runs its own coroutine, which initializes data and the simulation, notifies the effect mapper
 * and UI, and waits for the UI to reach DatabaseLoaded. When that finishes, Run chooses what comes
 * next in priority order: a save named by LoadGame, the latest save, a command-line lobby, a
 * state-share startup buffer, the first auto-start save container, and finally plain out-game.
 * Branches that post a state or load a save return at once, so only the first match applies.
 */
using System;
using System.Collections;

using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Presentation;
using Cyrotor.Framework.Runtime;
using static Cyrotor.Framework.Services;
using Cyrotor.Framework.Simulation;
using Cyrotor.Framework.StateShare;
using Cyrotor.Framework.Storage;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.StateShare;
using Cyrotor.Mercury.UI;

using UnityEngine;

namespace Cyrotor.Mercury.Runtime {
    internal class RuntimeState_Bootstrapper : RuntimeState {
        #region States

        /// <summary>
        /// Separate from the coroutine RuntimeState.Begin starts, which runs the default DoRun and
        /// only waits one step; this one runs the loading sequence below.
        /// </summary>
        Coroutine coroutine;

        /// <summary>
        /// Revision of the databases as read before Commit in Begin.
        /// </summary>
        public int DatabaseRevision {
            get;
            private set;
        }

        /// <summary>
        /// Counts loading runs across all bootstrapper instances; DoRun adds one at its start, so
        /// the first load sees 1.
        /// </summary>
        public static int RuntimeLoadRevision = 0;

        #endregion States

        #region FiniteState Members

        public override void Begin(params object[] parameters) {
            base.Begin(parameters);

            this.DatabaseRevision = Databases.CurrentRevision;

            Databases.Commit();

            this.coroutine = Coroutine.StartCoroutine(this.DoRun());
        }

        public override void End(bool abort) {
            base.End(abort);
        }

        public override void Run() {
            base.Run();

            if (this.coroutine != null) {
                this.coroutine.Run();

                if (this.coroutine.IsFinished) {
                    this.coroutine = null;

                    // LoadGame is resolved against the game save directory, e.g. "slot1" becomes
                    // <GameSaveDirectory>/slot1; a missing save or null descriptor falls through
                    // to the checks below.
                    if (!String.IsNullOrEmpty(Cyrotor.Mercury.Application.CommandLineArguments.LoadGame)) {
                        var gameSerializationService = Services.GetService<IGameSerializationService>();
                        var loadGamePath = System.IO.Path.Combine(Mercury.Application.GameSaveDirectory, Cyrotor.Mercury.Application.CommandLineArguments.LoadGame);

                        if (gameSerializationService.SaveExists(loadGamePath)) {
                            var descriptor = gameSerializationService.RetrieveGameSaveDescriptorFromSave(loadGamePath);
                            if (descriptor != null) {
                                var runtimeService = Services.GetService<IRuntimeService>();
                                Diagnostics.Log($"Automatic loading of save '{descriptor.StorageContainerInfo.Name}'...");

                                var gameSaveParameter = new RuntimeStateGameSaveDescriptorParameter(descriptor);
                                runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), gameSaveParameter);
                                return;
                            }
                        }
                    }

                    // When LoadLatestSave returns false, the lobby, state-share and auto-start
                    // checks still run.
                    if (Cyrotor.Mercury.Application.CommandLineArguments.LoadLatest) {
                        if (Services.GetService<IGameSerializationService>().LoadLatestSave()) {
                            return;
                        }
                    }

                    if (Cyrotor.Mercury.Application.CommandLineArguments.ConnectLobby != NetworkIdentifier.Zero) {
                        Diagnostics.Log($"+connect_lobby {Cyrotor.Mercury.Application.CommandLineArguments.ConnectLobby}");

                        var runtimeService = Services.GetService<IRuntimeService>();
                        var lobbyParameter = new RuntimeStateLobbyParameter(Cyrotor.Mercury.Application.CommandLineArguments.ConnectLobby);
                        runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), lobbyParameter);

                        // Reset to Zero so a later bootstrap does not reconnect to the same lobby.
                        Cyrotor.Mercury.Application.CommandLineArguments.ConnectLobby = NetworkIdentifier.Zero;
                        return;
                    }

                    var stateShareTransactionService = Services.GetService<IStateShareTransactionService>();
                    if (stateShareTransactionService != null) {
                        // With a startup buffer but IsFtuxDone returning false, nothing is posted
                        // here and the auto-start check follows.
                        if (stateShareTransactionService.HasStartupBuffer) {
                            if (FTUXScreen.IsFtuxDone()) {
                                var runtimeService = Services.GetService<IRuntimeService>();
                                var lobbyParameter = new RuntimeStateStartupStateShareParameter();
                                runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), lobbyParameter);

                                return;
                            }
                        }
                        else if (!stateShareTransactionService.HasStartupGameStateSucceeded) {
                            // The error is shown without returning, so startup still goes on to
                            // the auto-start save check.
                            MessageModalWindow.ShowMessage(new MessageModalWindow.Message() {
                                Title = "%StateShareStartupGameStateErrorTitle",
                                Description = "%StateShareStartupGameStateErrorDescription",
                                Buttons = new MessageBoxButton.Data[] {
                                    new MessageBoxButton.Data(MessageBox.Choice.Ok, null)
                                }
                            });
                        }
                    }

                    // Only the first auto-start container is considered; an existing container
                    // with a readable descriptor is loaded, otherwise out-game starts with no
                    // parameter.
                    var gameContainerService = Services.GetService<IGameContainerService>();
                    var storageContainerInfo = gameContainerService.GetFirstAutoStartStorageContainerInfo();

                    if (storageContainerInfo.ContainerExists()) {
                        var descriptor = Services.GetService<IGameSerializationService>().RetrieveGameSaveDescriptorFromSave(storageContainerInfo);
                        if (descriptor != null) {
                            var runtimeService = Services.GetService<IRuntimeService>();
                            Diagnostics.Log($"Automatic loading of save '{descriptor.StorageContainerInfo.Name}'...");

                            var gameSaveParameter = new RuntimeStateGameSaveDescriptorParameter(descriptor);
                            // If the descriptor is null startup goes to plain out-game instead.
                            runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), gameSaveParameter);
                        } else {
                            Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame));
                        }
                    } else {
                        Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame));
                    }
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Increments RuntimeLoadRevision before any initialization, so each load gets a new
        /// counter value.
        /// </summary>
        protected virtual IEnumerator DoRun() {
            RuntimeLoadRevision++;

            DataController.Initialize();

            SimulationController.Compile();

            Services.GetService<IEffectMapperControlService>().AfterDatabaseLoaded();
            // One frame passes between the effect mapper notification and the UI notification.
            yield return null;

            IUIService uiService = Services.GetService<IUIService>();
            uiService.AfterDatabasesLoaded();

            // Relies on IUIService.State values being ordered, so any state at or past
            // DatabaseLoaded ends the wait; until then the coroutine, and with it the next-state
            // choice in Run, is held back.
            if (uiService.UIState < IUIService.State.DatabaseLoaded) {
                while (uiService.UIState < IUIService.State.DatabaseLoaded) {
                    yield return null;
                }
            }
        }

        #endregion
    }
}

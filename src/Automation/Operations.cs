/*
 * Drives automated test runs of the game through coroutines that an automation session yields on.
 * Each step polls shared snapshots and services once per frame and fails through an Assert timeout
 * when a condition is not reached in time. A runtime transition is requested by posting a target
 * state to the runtime finite state machine, then waiting in order for that state and for the
 * loading screen to hide. The in-game helpers pass turns by watching the sandbox state name and
 * frame counter. The out-game and staging helpers load saves, join or host lobbies and mark
 * players ready, and the UI groups click through menus and windows. Progress is reported through
 * Session.SetLastMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Automation;
using static Cyrotor.Framework.Automation.Session;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Matchmaking;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.Storage;
using Cyrotor.Mercury.AI;
using Cyrotor.Mercury.Avatar;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI;

using UnityEngine;
using static Cyrotor.Mercury.Interop.Snapshots;

namespace Cyrotor.Mercury.Automation
{
    using Session = Cyrotor.Framework.Automation.Session;
    /// <summary>
    /// Groups the automation steps by the runtime phase they expect: in-game, out-game, staging,
    /// and the two UI-driven groups. Most steps assert the expected runtime state on entry, so a
    /// step yielded from the wrong phase fails at once instead of hanging.
    /// </summary>
    static class Operations
    {
        /// <summary>
        /// The static constructor sets this to a fresh GUID string, so each process starts with a
        /// different value. It stays that way unless something assigns this public field.
        /// </summary>
        public static string GameSessionID;

        /// <summary>
        /// Help text for the four placeholders that TakeScreenshot replaces. The replacement code
        /// never reads this text, so the two must be kept in step by hand when a placeholder is
        /// added or renamed.
        /// </summary>
        public static string ScreenshotDocumentation = "The output path of the screenshot. "
            + "Format predefined string are replaced : \n{date} : the date yyyy-MM-dd-hh-mm-ss.\n{version} : version id.\n{turn} : turn index.\n{elapsedTime} : elapsed Time since launch";

        static Operations()
        {
            Operations.GameSessionID = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Coroutine that waits for the loading screen to hide.
        /// </summary>
        /// <returns></returns>
        public static IEnumerator DoWaitForLoadingScreenToHide()
        {
            // The wait has a 240-second budget counted from the first poll. The failure message is
            // rebuilt on every frame with the loading screen's current joined tags, so a timeout
            // reports which tags were still holding the screen open.
            var timer = new Stopwatch();
            timer.Start();
            while (LoadingScreen.Visible)
            {
                Assert.CheckTimeout(240, timer, "Wait for loading screen to hide. LoadingScreen='" + LoadingScreen.GetJoinedTags() + "'");
                yield return null;
            }
        }

        /// <summary>
        /// Coroutine that waits for the runtime to reach a specific state.
        /// </summary>
        /// <typeparam name="T">RuntimeState subclass the runtime should be waited on.</typeparam>
        /// <returns></returns>
        public static IEnumerator DoWaitForRuntimeState<T>() where T : RuntimeState
        {
            // The service may not be registered yet, so it is fetched again each frame until both
            // it and its Runtime exist. This first phase has its own 60-second budget.
            var runtimeService = Services.GetService<IRuntimeService>();

            var timer = new Stopwatch();
            timer.Start();
            while (runtimeService == null || runtimeService.Runtime == null)
            {
                runtimeService = Services.GetService<IRuntimeService>();
                Assert.CheckTimeout(60, timer, "Wait for runtime service.");
                yield return null;
            }

            // A fresh stopwatch gives the state wait its own 60 seconds, separate from the time
            // spent waiting for the service. The test uses 'is T', so a state that derives from T
            // also ends the wait.
            timer = new Stopwatch();
            timer.Start();
            while (!(runtimeService.Runtime.FiniteStateMachine.CurrentState is T))
            {
                // The message names the expected state type, the current state's type or the text
                // null when there is no current state, and the loading screen tags. This lets a
                // timeout show where the state machine actually stopped.
                Assert.CheckTimeout(60, timer, "Wait for runtime state '" + typeof(T).Name + "' " +
                                               "(current state: '" +
                                               (runtimeService.Runtime.FiniteStateMachine.CurrentState is null
                                                   ? "null"
                                                   : runtimeService.Runtime.FiniteStateMachine.CurrentState.GetType()
                                                       .Name) + "', " +
                                               "LoadingScreen='" + LoadingScreen.GetJoinedTags() + "').");
                yield return null;
            }
        }

        /// <summary>
        /// Coroutine that take screen shot.
        /// </summary>
        /// <param name="pathFormat">The path can contain predefined string mentioned in <see cref="ScreenshotDocumentation"/></param>
        /// <returns></returns>
        public static IEnumerator DoTakeScreenshot(string pathFormat)
        {
            // The capture is requested first, and the coroutine then yields one frame. Unity's
            // ScreenCapture performs the capture at the end of the frame, so the request gets that
            // frame to complete before the caller resumes.
            Operations.TakeScreenshot(pathFormat);
            yield return Coroutine.DoWaitForNumberOfFrames(1);
        }

        /// <summary>
        /// Take a screenshot immediately, without yield till the UI finish its process. Call this method at the end of a frame.
        /// </summary>
        /// <param name="pathFormat"></param>
        public static void TakeScreenshot(string pathFormat)
        {
            const string DATE = "{date}";
            const string VERSION = "{version}";
            const string TURN = "{turn}";
            const string ELAPSED_TIME = "{elapsedTime}";
            var path = pathFormat;
            // Images always go into a Screenshots subfolder of the session output folder, which is
            // created here if it is missing. pathFormat is treated as a file name relative to that
            // folder.
            var saveFolder = Path.Combine(Session.SessionConfiguration.OutputFolder, "Screenshots");
            if (!Directory.Exists(saveFolder))
            {
                Directory.CreateDirectory(saveFolder);
            }

            if (path.Contains(DATE))
            {
                // The hh pattern gives the hour on a 12-hour clock with no AM/PM marker. For
                // example, 14:05:09 ends the stamp in -02-05-09.
                path = path.Replace(DATE, DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss"));
            }

            if (path.Contains(VERSION))
            {
                path = path.Replace(VERSION, Cyrotor.Framework.Application.Version.ToString());
            }

            if (path.Contains(TURN))
            {
                // A turn of 0 counts as invalid. The error is logged and the placeholder becomes
                // Invalid_Turn, but no exception is raised, so the capture still happens. Example:
                // 'shot_{turn}' at turn 12 becomes 'shot_12'.
                if (GameSnapshot.PresentationData.CurrentTurn != 0)
                {
                    path = path.Replace(TURN, GameSnapshot.PresentationData.CurrentTurn.ToString());
                }
                else
                {
                    Diagnostics.LogError("Invalid turn number.");
                    path = path.Replace(TURN, "Invalid_Turn");
                }
            }

            if (path.Contains(ELAPSED_TIME))
            {
                // The elapsed time is a float number of seconds turned into text by ToString. The
                // file name can therefore contain a decimal separator, such as 'run_12.5' for
                // '{elapsedTime}' read as 12.5.
                path = path.Replace(ELAPSED_TIME, Time.realtimeSinceStartup.ToString());
            }

            // The .png extension is always appended, so pathFormat should not carry one. From here
            // on saveFolder holds the full file path. Example: 'TestOutGameUI_1' becomes
            // OutputFolder/Screenshots/TestOutGameUI_1.png.
            path += ".png";
            saveFolder = Path.Combine(saveFolder, path);

            ScreenCapture.CaptureScreenshot(saveFolder);
        }

        public static class InGame
        {
            /// <summary>
            /// Coroutine that brings back to the main menu.
            /// </summary>
            public static IEnumerator DoLeaveGame()
            {
                // The step requires the in-game state on entry. It then pauses two seconds of real
                // time, which game time scale does not affect, before requesting the change.
                Assert.CheckRuntimeState<RuntimeState_InGame>();
                Session.SetLastMessage("Leaving game...");

                yield return new WaitForSecondsRealtime(2.0f);

                var timer = new Stopwatch();
                timer.Start();

                var runtimeService = Services.GetService<IRuntimeService>();
                Assert.IsNotNull(runtimeService);
                Assert.IsNotNull(runtimeService.Runtime);
                Assert.IsNotNull(runtimeService.Runtime.FiniteStateMachine);

                // The OutGame state is posted with a null parameter. The step then waits first for
                // the state type and afterwards for the loading screen to hide, so the final
                // message is only set once the main menu phase is fully reached.
                runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), null);
                yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
                yield return Operations.DoWaitForLoadingScreenToHide();

                Session.SetLastMessage("Game left, currently in main menu.");
            }


            /// <summary>
            /// Called once per polled frame while a turn is passing. It receives the index of the
            /// turn being played, which is the turn before the one being reached.
            /// </summary>
            public delegate void TickDelegate(int turnIndex);

            /// <summary>
            /// Gate asked before the automation posts its own ready order. It receives the turn
            /// being passed to and must return true within a 10-second budget, or the run fails.
            /// </summary>
            public delegate bool AllowSetPlayerReadyDelegate(int turnIndex);

            /// <summary>
            /// Coroutine that asks the pass of number of turn for the given session.
            /// </summary>
            /// <param name="numberOfTurns">The number of turns the simulation should run. Must be positive and non null.</param>
            public static IEnumerator DoPassNumberOfTurns(int numberOfTurns = 1, TickDelegate tickDelegate = null, AllowSetPlayerReadyDelegate allowSetPlayerReadyDelegate = null)
            {
                // Zero or negative counts fail here, before any state is read.
                Assert.IsTrue(numberOfTurns > 0, "Parameter must be a positive non null integer (numberOfTurns >= 1).");
                Assert.CheckRuntimeState<RuntimeState_InGame>();

                var globalTimer = new Stopwatch();

                // Targets are computed from this starting turn instead of being re-read each
                // iteration. For example, starting at turn 7 with numberOfTurns 3, the loop aims
                // for turns 8, 9 and 10.
                var initialTurnIndex = InGame.GetCurrentTurn();

                var sessionService = Services.GetService<ISessionService>();
                var isOnline = sessionService.Session.SessionMode == SessionMode.Network;
                var mercurySession = sessionService.Session as Mercury.Session.Session;

                // Offline, one member is assumed and the slot check below is skipped. Online, the
                // member count is read once before the loop, and the Mercury session cast is only
                // dereferenced in that case.
                var memberCount = 1;
                if (isOnline)
                {
                    memberCount = mercurySession.MemberCount;
                }

                for (var iterator = 1; iterator <= numberOfTurns; ++iterator)
                {
                    // Starting one frame back makes the first check look at the current snapshot
                    // at once. With Frame at 100, currentFrame becomes 99, so frame 100 is
                    // examined immediately and afterwards only frames 101 and above.
                    int currentFrame = SandboxSnapshot.PresentationData.Frame - 1;
                    var nextTurn = initialTurnIndex + iterator;

                    // Wait for the Sandbox to process the main state.
                    var timer = new Stopwatch();
                    timer.Start();
                    while (true)
                    {
                        // Only a sandbox frame newer than the last one examined is checked. The
                        // state name is therefore judged once per sandbox frame rather than once
                        // per render frame.
                        if (SandboxSnapshot.PresentationData.Frame > currentFrame)
                        {
                            currentFrame = SandboxSnapshot.PresentationData.Frame;
                            if (SandboxSnapshot.PresentationData.CurrentSandboxStateName == "SandboxState_TurnMain")
                            {
                                break;
                            }
                        }

                        // The 90-second budget covers reaching TurnMain for this turn. The tick
                        // callback runs even on frames where the sandbox frame did not advance.
                        Assert.CheckTimeout(90, timer, WaitingForSandboxTurnMainState());

                        if (tickDelegate != null)
                        {
                            tickDelegate(nextTurn - 1);
                        }

                        yield return null;
                    }

                    // Check for valid network synchronization.
                    if (isOnline)
                    {
                        if (iterator > 1) // at the first turn, the status might not be 'valid' yet
                        {
                            // From the second turn on, any status other than Valid fails the run
                            // and ends the coroutine.
                            var networkSynchronizationStatus = SandboxSnapshot.PresentationData.NetworkSynchronizationStatus;
                            if (networkSynchronizationStatus != NetworkSynchronizationStatus.Valid)
                            {
                                Assert.Fail("Invalid network synchronization. Status='" + networkSynchronizationStatus.ToString() + "'.");
                                yield break;
                            }
                        }

                        // Counts the slots that have an assigned user. If fewer than the member
                        // count recorded before the loop, the coroutine sets a message and ends
                        // without an Assert failure. For example, 4 members but only 3 assigned
                        // slots stops the run quietly.
                        var currentSetClient = 0;
                        var totalSetClient = mercurySession.Slots.Count;
                        for (var i = 0; i < totalSetClient; ++i)
                        {
                            if (mercurySession.Slots[i].AssignedUser != null)
                            {
                                currentSetClient++;
                            }
                        }
                        if (currentSetClient < memberCount)
                        {
                            Session.SetLastMessage(string.Format("Client check failed. (MemberCount={0}, NumberOfClientExpected={1}", mercurySession.MemberCount, memberCount));
                            yield break;
                        }
                    }

                    // Define preference
                    timer.Stop();
                    // The per-turn global stopwatch is recreated here, after the TurnMain wait and
                    // the network checks. The 320-second limit below therefore covers only the
                    // ready phase and the move to the next turn.
                    globalTimer = new Stopwatch();
                    globalTimer.Start();
                    // There are two ready paths. With AutoTestUseAIEmpireReady, the automation
                    // posts OrderEmpireReady itself once the optional gate allows it. Otherwise
                    // nothing is posted, and the loop waits up to 120 seconds for the local empire
                    // to be marked ready by some other means.
                    if (MercuryPreferences.AutoTestUseAIEmpireReady)
                    {
                        timer.Start();
                        while (allowSetPlayerReadyDelegate != null && !allowSetPlayerReadyDelegate(nextTurn))
                        {
                            Assert.CheckTimeout(10, timer, WaitingForAutomationToAcceptChangingTurnMessageFunc);
                            yield return true;
                        }
                        timer.Stop();
                        SandboxManager.PostOrder(new Cyrotor.Mercury.Interop.OrderEmpireReady());

                        Session.SetLastMessage("Trying to pass to turn " + nextTurn + ".");
                    }
                    else
                    {
                        timer.Start();
                        while (!GameSnapshot.PresentationData.LocalEmpireInfo.IsReady)
                        {
                            Assert.CheckTimeout(120, timer, WaitingForAutomationToAcceptChangingTurnMessageFunc);
                            yield return true;
                        }
                        timer.Stop();
                    }

                    // Wait for sandbox state to be consistent.
                    var waitForBattle = MercuryPreferences.AutoTestActivateBattleStateTimeout;
                    // The loop exits only when the sandbox is back in TurnMain or TurnFinish and
                    // the turn read from the snapshot equals the target. Sitting in TurnMain on
                    // the old turn keeps the loop running.
                    while (!(SandboxSnapshot.PresentationData.CurrentSandboxStateName == "SandboxState_TurnMain" ||
                             SandboxSnapshot.PresentationData.CurrentSandboxStateName == "SandboxState_TurnFinish") ||
                           InGame.GetCurrentTurn() != nextTurn)
                    {
                        // Reaching GameOver ends the whole coroutine with a message instead of a
                        // failure, even if turns remain.
                        if (SandboxSnapshot.PresentationData.CurrentSandboxStateName == "SandboxState_GameOver")
                        {
                            Session.SetLastMessage("Game ended!");
                            yield break;
                        }

                        // The stopwatch is started only if it is stopped and the sandbox is
                        // outside TurnMain and TurnFinish. Time still spent in those two states
                        // after the ready order therefore does not count against the 60-second
                        // stuck check.
                        if (timer.IsStopped &&
                            SandboxSnapshot.PresentationData.CurrentSandboxStateName != "SandboxState_TurnMain" &&
                            SandboxSnapshot.PresentationData.CurrentSandboxStateName != "SandboxState_TurnFinish")
                        {
                            timer.Start();
                        }

                        Assert.CheckTimeout(60, timer, "Stuck after the SandboxState_TurnFinish state.");
                        // When battle waiting is enabled and a battle is shown, the loop sleeps
                        // one real-time second and calls Start on the global stopwatch. In that
                        // case it does not check the 320-second save-and-report limit.
                        if (waitForBattle && Presentation.Presentation.PresentationBattleReportController.HasRunningBattle())
                        {
                            yield return new WaitForSecondsRealtime(1.0f);
                            globalTimer.Start();
                        }
                        else
                        {
                            // After 320 seconds on this turn, this reports a timeout, saves, and
                            // calls OnPassTurnTimeout to write the battle report dump.
                            yield return Assert.CheckTimeoutWithSave(320d, 
                                globalTimer, 
                                string.Format("Stuck while passing to turn {0}. Sandbox state is {1}. {2} battles in progress", 
                                    nextTurn, 
                                    SandboxSnapshot.PresentationData.CurrentSandboxStateName, 
                                    BattleReportSnapshot.PresentationData.BattleReportCount),
                                OnPassTurnTimeout);
                        }

                        if (tickDelegate != null)
                        {
                            tickDelegate(nextTurn -1);
                        }

                        yield return null;
                    }

                    Session.SetLastMessage("Turn " + nextTurn + " just began.");

                    timer = new Stopwatch(); // Stop timer
                }
            }

            /// <summary>
            /// Coroutine that passes turns until the session ends or the server drops.
            /// </summary>
            public static IEnumerator DoPassTurnsUntilServerQuit(TickDelegate tickDelegate = null, AllowSetPlayerReadyDelegate allowSetPlayerReadyDelegate = null)
            {
                // The step is meant for a non-hosting network client. A local or hosting session
                // fails the assertion and ends.
                Assert.CheckRuntimeState<RuntimeState_InGame>();

                var sessionService = Services.GetService<ISessionService>();
                var mercurySession = sessionService.Session as Mercury.Session.Session;
                if (mercurySession.SessionMode == SessionMode.Local || mercurySession.IsHosting)
                {
                    Assert.Fail("Only a multiplayer game client may use this test.");
                    yield break;
                }

                // The server's identifier is captured once. The session counts as alive only while
                // it is open and still has that member.
                var serverId = mercurySession.GameServerIdentifier;

                var lastValidateTurn = -1;

                while (true)
                {
                    var currentTurn = InGame.GetCurrentTurn();

                    // lastValidateTurn makes sure one ready order is sent per turn. For example,
                    // once turn 5 is seen in TurnMain, the value becomes 5 and the order is
                    // posted. Later frames still on turn 5 fall through to the liveness check
                    // until turn 6 appears.
                    if (currentTurn > lastValidateTurn && 
                        SandboxSnapshot.PresentationData.CurrentSandboxStateName == "SandboxState_TurnMain")
                    {
                        var timer = new Stopwatch();

                        lastValidateTurn = currentTurn;

                        // Wait for all other client to mark them self ready when interacting with UI.
                        timer.Start();
                        // The gate is asked about the next turn. The session is checked after
                        // every yield here, so a dropped server ends the step instead of letting
                        // the 10-second gate timeout fire first.
                        while (allowSetPlayerReadyDelegate != null && !allowSetPlayerReadyDelegate(currentTurn + 1))
                        {
                            Assert.CheckTimeout(10, timer, WaitingForAutomationToAcceptChangingTurnMessageFunc);
                            yield return true;

                            var sessionStillAlive = mercurySession.IsOpened && mercurySession.HasMember(serverId);
                            if (!sessionStillAlive)
                            {
                                Session.SetLastMessage("Session ended or server has dropped!");
                                yield break;
                            }
                        }
                        timer.Stop();

                        // The ready order is posted whether or not a gate was supplied. When the
                        // gate is null, the loop above is skipped entirely.
                        SandboxManager.PostOrder(new Cyrotor.Mercury.Interop.OrderEmpireReady());
                        Session.SetLastMessage("Trying to pass to turn " + (currentTurn + 1) + ".");
                    }
                    else
                    {
                        // On frames with nothing to send, only liveness is checked. The loop
                        // therefore ends with a message rather than a failure when the session
                        // closes or the server leaves.
                        var sessionStillAlive = mercurySession.IsOpened && mercurySession.HasMember(serverId);
                        if (!sessionStillAlive)
                        {
                            Session.SetLastMessage("Session ended or server has dropped!");
                            yield break;
                        }
                    }

                    yield return null;
                }
            }


            /// <summary>
            /// Coroutine that issue a quick save order.
            /// Server side issue. We need to check we wait long enough till server fully save.
            /// </summary>
            /// <returns></returns>
            public static IEnumerator DoQuickSave()
            {
                // After the save operation completes, the step waits three seconds with
                // WaitForSeconds. That wait follows scaled game time, unlike the real-time waits
                // used elsewhere in this class.
                Assert.CheckRuntimeState<RuntimeState_InGame>();


                var gameSerializationService = Services.GetService<IGameSerializationService>();
                Assert.IsNotNull(gameSerializationService);

                Session.SetLastMessage("Asking for quick-save!");

                var asyncOperation = gameSerializationService.QuickSave();
                yield return asyncOperation.DoWaitForCompletion();

                // Wait for 3 second
                yield return new WaitForSeconds(3.0f);
            }

            /// <summary>
            /// Save the current game.
            /// </summary>
            /// <param name="saveName"></param>
            /// <returns></returns>
            public static AsyncOperation DoSave(string saveName)
            {
                // The step returns the pending operation without waiting for it. The caller must
                // yield on or poll the result to know when the save has finished.
                Assert.CheckRuntimeState<RuntimeState_InGame>();

                var gameSerializationService = Services.GetService<IGameSerializationService>();
                Assert.IsNotNull(gameSerializationService);

                Session.SetLastMessage("Asking for save " + saveName + "!");
                return gameSerializationService.SaveGame(saveName, GameSaveOptions.None);
            }

            /// <summary>
            /// Reads the turn from the game presentation snapshot. The turn-passing helpers use it
            /// both to set their targets and to detect that a turn has changed.
            /// </summary>
            public static int GetCurrentTurn()
            {
                return GameSnapshot.PresentationData.CurrentTurn;
            }

            #region Callback
            /// <summary>
            /// Handed to CheckTimeoutWithSave when a turn pass exceeds its limit. It writes a text
            /// report comparing the snapshot's battle count with the battles held by the
            /// presentation controller.
            /// </summary>
            public static void OnPassTurnTimeout()
            {
                var sb = new StringBuilder("----- Stuck while passing turn. \n");

                sb.AppendFormat("----- {0} active battles in the last snapshot. {1} battles in the Presentation Battle report controller. ",
                    BattleReportSnapshot.PresentationData.BattleReportCount,
                    Presentation.Presentation.PresentationBattleReportController.Battles.Count);

                // Per-battle detail is added only when the snapshot reports at least one battle.
                // Null controller entries are skipped, and each battle appends its own text
                // through the shared builder, followed by a separator line.
                if (BattleReportSnapshot.PresentationData.BattleReportCount > 0)
                {
                    foreach (var presentationBattle in Presentation.Presentation.PresentationBattleReportController.Battles)
                    {
                        if (presentationBattle == null)
                        {
                            continue;
                        }

                        presentationBattle.OnTimeOut(ref sb);
                        sb.Append("\n ----------------------------------------------- \n");
                    }
                }

                // The report is named after the seconds since startup, for example
                // pass_turn_timeout_report_812.3.txt. It is written to the session output folder,
                // or to the application temp directory when there is no session configuration.
                var reportName = string.Format("pass_turn_timeout_report_{0}.txt", Time.realtimeSinceStartup);
                File.WriteAllText(Path.Combine(Session.SessionConfiguration != null ? Session.SessionConfiguration.OutputFolder : Cyrotor.Framework.Application.TempDirectory, reportName), sb.ToString());
            }

            /// <summary>
            /// Called at its use, so the state name in the text is read on every frame of the
            /// TurnMain wait.
            /// </summary>
            private static string WaitingForSandboxTurnMainState()
            {
                return string.Format("Waiting for sandbox TurnMain state (current state: {0})", SandboxSnapshot.PresentationData.CurrentSandboxStateName);
            }

            /// <summary>
            /// Passed to CheckTimeout as a method group in the ready waits, rather than as an
            /// already-built string.
            /// </summary>
            private static string WaitingForAutomationToAcceptChangingTurnMessageFunc()
            {
                return string.Format("Waiting for automation to accept changing turn (current state: {0})", SandboxSnapshot.PresentationData.CurrentSandboxStateName);
            }
            #endregion
        }

        public static class OutGame
        {
            /// <summary>
            /// Coroutine that starts the quick save if any.
            /// </summary>
            /// <returns></returns>
            public static IEnumerator DoLoadQuickSave()
            {
                // Loading goes through Staging: the latest valid save descriptor is posted as the
                // Staging parameter. The step then waits for Staging, then InGame, then for the
                // loading screen to hide.
                Assert.CheckRuntimeState<RuntimeState_OutGame>();

                Session.SetLastMessage("Loading quicksave...");
                var gameSerializationService = Services.GetService<IGameSerializationService>();
                Assert.IsNotNull(gameSerializationService);

                // If no valid save exists, the returned descriptor is null and this assertion
                // fails the step before any state change is posted.
                var latestSaveDescriptor = gameSerializationService.GetLatestValidGameSaveDescriptor();
                Assert.IsNotNull(latestSaveDescriptor);


                var runtimeService = Services.GetService<IRuntimeService>();
                Assert.IsNotNull(runtimeService);
                Assert.IsNotNull(runtimeService.Runtime);
                Assert.IsNotNull(runtimeService.Runtime.FiniteStateMachine);

                var parameter = new RuntimeStateGameSaveDescriptorParameter(latestSaveDescriptor);
                runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_Staging), parameter);
                // Both states are awaited in order, with a separate 60-second budget for each,
                // followed by the 240-second loading-screen wait.
                yield return Operations.DoWaitForRuntimeState<RuntimeState_Staging>();
                yield return Operations.DoWaitForRuntimeState<RuntimeState_InGame>();
                yield return Operations.DoWaitForLoadingScreenToHide();

                Session.SetLastMessage("Quicksave loaded.");
            }

            /// <summary>
            /// Follows the same Staging-then-InGame path as the quick-save load. The difference is
            /// that the descriptor is read from the given storage container instead of the latest
            /// save.
            /// </summary>
            public static IEnumerator DoLoadSave(StorageContainerInfo storageContainerInfo)
            {
                Assert.CheckRuntimeState<RuntimeState_OutGame>();

                Session.SetLastMessage("Loading save from " + storageContainerInfo.Name);
                var gameSerializationService = Services.GetService<IGameSerializationService>();
                Assert.IsNotNull(gameSerializationService);

                var latestSaveDescriptor = gameSerializationService.RetrieveGameSaveDescriptorFromSave(storageContainerInfo);
                Assert.IsNotNull(latestSaveDescriptor);


                var runtimeService = Services.GetService<IRuntimeService>();
                Assert.IsNotNull(runtimeService);
                Assert.IsNotNull(runtimeService.Runtime);
                Assert.IsNotNull(runtimeService.Runtime.FiniteStateMachine);

                var parameter = new RuntimeStateGameSaveDescriptorParameter(latestSaveDescriptor);
                runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_Staging), parameter);
                yield return Operations.DoWaitForRuntimeState<RuntimeState_Staging>();
                yield return Operations.DoWaitForRuntimeState<RuntimeState_InGame>();
                yield return Operations.DoWaitForLoadingScreenToHide();

                Session.SetLastMessage("Save " + storageContainerInfo.Name + " loaded.");
            }

            /// <summary>
            /// Coroutine that opens the 'New Game' screen.
            /// It assumes the FSM is already in the 'RuntimeState_OutGame' state.
            /// </summary>
            public static IEnumerator DoOpenNewGameScreen()
            {
                Assert.CheckRuntimeState<RuntimeState_OutGame>();


                var runtimeService = Services.GetService<IRuntimeService>();
                Assert.IsNotNull(runtimeService);
                Assert.IsNotNull(runtimeService.Runtime);
                Assert.IsNotNull(runtimeService.Runtime.FiniteStateMachine);

                // Posting Staging with a null parameter opens the new-game screen. Only Staging
                // and the loading screen are awaited, so the game is not started here.
                runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_Staging), null);
                yield return Operations.DoWaitForRuntimeState<RuntimeState_Staging>();
                yield return Operations.DoWaitForLoadingScreenToHide();

                Session.SetLastMessage("Lobby screen opened.");
            }

            /// <summary>
            /// Coroutine that launches the scenario platform.
            /// It assumes the FSM is already in the 'RuntimeState_OutGame' start the 'Scenario Lobby'.
            /// </summary>
            public static IEnumerator DoLaunchScenario(string scenarioName, bool isEdition)
            {
                Assert.IsNotNull(!string.IsNullOrEmpty(scenarioName));
                Assert.CheckRuntimeState<RuntimeState_OutGame>();
                Session.SetLastMessage(string.Format("Launch scenario '{0}' (edition = {1}).", scenarioName, isEdition));

                var runtimeService = Services.GetService<IRuntimeService>();
                Assert.IsNotNull(runtimeService);
                Assert.IsNotNull(runtimeService.Runtime);
                Assert.IsNotNull(runtimeService.Runtime.FiniteStateMachine);

                // The scenario parameter carries the name and edition flag. The step waits through
                // Staging into InGame, like the save loads.
                var parameter = new RuntimeStateScenarioParameter(scenarioName, isEdition, false);
                runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_Staging), parameter);
                yield return Operations.DoWaitForRuntimeState<RuntimeState_Staging>();
                yield return Operations.DoWaitForRuntimeState<RuntimeState_InGame>();
                yield return Operations.DoWaitForLoadingScreenToHide();

                Session.SetLastMessage("Scenario '" + scenarioName + "' launched.");
            }

            /// <summary>
            /// Coroutine that launch the session the name of join session needed
            /// </summary>
            /// <returns></returns>
            public static IEnumerator DoJoinLobby(string serverSessionId)
            {
                // Activate staging state
                var matchmakingService = Services.GetService<IMatchmakingService>();
                // The array is filled by the request callback below, and the same captured
                // variable is reused across retries.
                Lobby[] lobbies = null;
                var lobbyIndex = -1;

                // An empty id falls back to the same default that DoReopenSession writes into the
                // 'sn' metadata. A host and a client that both pass no id therefore still find
                // each other.
                if (string.IsNullOrEmpty(serverSessionId))
                {
                    serverSessionId = "Auto-test - local id";
                }

                // A single 240-second budget covers every retry. It is checked before each request
                // and while each request is pending.
                var timer = new Stopwatch();

                timer.Start();
                while (lobbyIndex < 0)
                {
                    Assert.CheckTimeout(240, timer, "Cannot find the required lobby. LobbyName='" + serverSessionId + "', Lobbies=" + PrintLobbies(lobbies));

                    // Request list
                    var r = matchmakingService.RequestLobbyList((Cyrotor.Framework.Matchmaking.LobbyListRequested action) =>
                    {
                        // Each callback replaces the shared array with the latest list. A request
                        // that completes without calling back leaves the previous list in place.
                        lobbies = action.Lobbies;
                    });
                    while (r.IsDone == false)
                    {
                        Assert.CheckTimeout(240, timer, "Cannot find the required lobby. LobbyName='" + serverSessionId + "', Lobbies=" + PrintLobbies(lobbies));
                        yield return null;
                    }
                    if (lobbies != null)
                    {
                        for (var i = 0; i < lobbies.Length; ++i)
                        {
                            // A lobby matches when its 'sn' lobby data equals the id. The first
                            // match found is the one joined.
                            if (matchmakingService.GetLobbyData(lobbies[i].NetworkIdentifier, "sn") == serverSessionId)
                            {
                                lobbyIndex = i;
                                break;
                            }
                        }
                    }

                    // Waits two seconds between unsuccessful lookups instead of issuing a request
                    // every frame.
                    if (lobbyIndex < 0)
                    {
                        yield return Coroutine.DoWaitForSeconds(2);
                    }
                }

                if (lobbyIndex < 0)
                {
                    yield break;
                }

                // The runtime is sent to Staging with the matched lobby's network identifier. Only
                // Staging and the loading screen are awaited.
                var parameter = new RuntimeStateLobbyParameter(lobbies[lobbyIndex].NetworkIdentifier);

                var runtimeService = Services.GetService<IRuntimeService>();
                Assert.IsNotNull(runtimeService);
                Assert.IsNotNull(runtimeService.Runtime);
                Assert.IsNotNull(runtimeService.Runtime.FiniteStateMachine);

                runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_Staging), parameter);
                yield return Operations.DoWaitForRuntimeState<RuntimeState_Staging>();
                yield return Operations.DoWaitForLoadingScreenToHide();

                Session.SetLastMessage("Lobby screen opened.");
            }

            /// <summary>
            /// Coroutine that launches the map editor with the default map included in the game.
            /// It assumes the FSM is already in the 'RuntimeState_OutGame'.
            /// </summary>
            public static IEnumerator DoOpenMapEditorWithDefaultMap()
            {
                // The null-conditional guards only the service lookup. If the service is missing,
                // nothing is posted, and the following wait times out unless the map editor state
                // is reached some other way.
                Services.GetService<IRuntimeService>()?.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_MapEditor), null);
                yield return Operations.DoWaitForRuntimeState<RuntimeState_MapEditor>();
            }

            /// <summary>
            /// Coroutine that closes the map editor and returns back to Main Menu from the in-game map editor.
            /// </summary>
            public static IEnumerator DoCloseMapEditor()
            {
                // Unlike the other transitions, no parameter is supplied to PostStateChange here.
                Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame));
                yield return Operations.DoWaitForRuntimeState<RuntimeState_OutGame>();
            }

            /// <summary>
            /// Builds the lobby list shown in DoJoinLobby's timeout messages as comma-separated
            /// NetworkId entries. It returns 'No lobbies.' for a null or empty array.
            /// </summary>
            private static string PrintLobbies(Lobby[] lobbies)
            {
                if (lobbies == null || lobbies.Length == 0)
                {
                    return "No lobbies.";
                }
                var mService = Services.GetService<IMatchmakingService>();
                var value = string.Empty;
                for (var i = 0; i < lobbies.Length; ++i)
                {
                    if (i > 0)
                    {
                        value += ", ";
                    }

                    var idenitity = mService.GetLobbyData(lobbies[i].NetworkIdentifier, "sn");
                    value += string.Format("NetworkId={0} (lobbyData)", lobbies[i].NetworkIdentifier);
                }
                return value;
            }
        }

        public static class Staging
        {
            /// <summary>
            /// Coroutine that sets staging lobby settings.
            /// It assumes the FSM is in 'RuntimeState_Staging'.
            /// Host gamemode.
            /// </summary>
            /// <param name="gameDifficultyOptionName"></param>
            /// <param name="gameSpeedOptionName"></param>
            /// <returns></returns>
            public static IEnumerator DoSetLobbySettings(string gameDifficultyOptionName, string gameSpeedOptionName)
            {
                // Polls up to 60 seconds for the session to open before any setting is written.
                Assert.CheckRuntimeState<RuntimeState_Staging>();
                // Access session here
                var sessionService = Services.GetService<ISessionService>();
                Assert.IsNotNull(sessionService);
                Assert.IsNotNull(sessionService.Session);


                var timer = new Stopwatch();
                timer.Start();
                while (sessionService.Session.IsOpened == false)
                {
                    Assert.CheckTimeout(60, timer, "Stuck while loading the lobby screen.");
                    yield return null;
                }

                var mSession = sessionService.Session as Cyrotor.Mercury.Session.Session;
                Assert.IsNotNull(mSession);
                var mSlotCtrl = (Cyrotor.Mercury.Session.ISessionSlotController)mSession;
                Assert.IsNotNull(mSlotCtrl);

                Session.SetLastMessage("Set lobby settings (game difficulty: " + gameDifficultyOptionName + " game speed: " + gameSpeedOptionName + ").");


                // The option name is prefixed to form the difficulty key. For example, 'Hard'
                // becomes GameDifficulty_Hard.
                var gameDifficulty = new StaticString("GameDifficulty_" + gameDifficultyOptionName);

                // The loop bound comes from the slot controller view of the session, while the
                // session indexer is used to write each slot's difficulty.
                for (int i = 0; i < mSlotCtrl.Count; i++)
                {
                    mSession[i].GameDifficulty = gameDifficulty;
                }

                // The speed option is written into session metadata as given, with no prefix
                // added.
                sessionService.Session.Metadata.SetMetadata("GameOption_GameSpeed", gameSpeedOptionName);

                Session.SetLastMessage("Lobby data has been set successfully.");
            }

            /// <summary>
            /// Coroutine that sets the local member as 'ready'. This call will immediately take the player to "RuntimeState_InGame".
            /// It assumes the FSM is in 'RuntimeState_Staging'.
            /// Host gamemode.
            /// </summary>
            /// <returns></returns>
            public static IEnumerator DoSetPlayerReadyAndLaunchGame(ControlledByHumanBinding aiControlledByHumanBinding = ControlledByHumanBinding.HumanImmedialy, EmpireReadyOrderPolicy aiEmpireReadyOrderPolicy = EmpireReadyOrderPolicy.All, float numberOfSecondsBeforeAISendEmpireReadyOrder = 0f)
            {
                Assert.CheckRuntimeState<RuntimeState_Staging>();
                // Access session here
                var sessionService = Services.GetService<ISessionService>();
                Assert.IsNotNull(sessionService);
                Assert.IsNotNull(sessionService.Session);


                var timer = new Stopwatch();
                timer.Start();
                while (sessionService.Session.IsOpened == false)
                {
                    Assert.CheckTimeout(60, timer, "Stuck while loading the lobby screen.");
                    yield return null;
                }


                // The AI preferences are set before the ready flag, so they are already in place
                // when the game starts.
                AI.Preferences.EmpireReadyOrderPolicy = aiEmpireReadyOrderPolicy;
                AI.Preferences.ControlledByHumanBindingAfterStartup = aiControlledByHumanBinding;
                // Seconds are converted to 100-nanosecond ticks. For example, 1.5 seconds gives
                // 15,000,000.
                AI.Preferences.NumberOfTicksBeforeSendEmpireReadyOrder = TimeSpan.FromSeconds(numberOfSecondsBeforeAISendEmpireReadyOrder).Ticks;

                // Setting the Ready metadata is what moves the session on. The step then waits for
                // InGame and for the loading screen to hide.
                sessionService.Session.Metadata.SetMetadata("Ready", true);
                Session.SetLastMessage("Loading new game from lobby...");

                // Wait for game staging to be initialized.
                yield return Operations.DoWaitForRuntimeState<RuntimeState_InGame>();
                yield return Operations.DoWaitForLoadingScreenToHide();

                Session.SetLastMessage("Game just launched and loaded successfully.");
            }

            /// <summary>
            /// Coroutine that sets the player as 'ready' for client.
            /// This call will immediately take the player to "RuntimeState_InGame".
            /// It assumes the FSM is in 'RuntimeState_Staging'.
            /// </summary>
            /// <returns></returns>
            public static IEnumerator DoSetPlayerReadyAndWaitForServerToLaunchGame()
            {
                Assert.CheckRuntimeState<RuntimeState_Staging>();

                // Access session here
                var sessionService = Services.GetService<ISessionService>();
                Assert.IsNotNull(sessionService);

                var session = sessionService.Session;
                var mercurySession = session as Cyrotor.Mercury.Session.Session;
                Assert.IsNotNull(mercurySession);

                var timer = new Stopwatch();
                timer.Start();
                // Polls once per second instead of every frame. The same 60-second stopwatch also
                // covers the slot wait below.
                while (session.IsOpened == false)
                {
                    Assert.CheckTimeout(60, timer, "Stuck while loading the lobby screen.");
                    yield return Coroutine.DoWaitForSeconds(1);
                }


                SessionSlot slot = null;
                // The ready flag is written only once the local member exists and has a slot.
                // Otherwise the polls continue every five frames.
                while (session.LocalMember == null || mercurySession.Slots.TryGetSlot(session.LocalMember, out slot) == false)
                {
                    Assert.CheckTimeout(60, timer, "Stuck while loading the lobby screen.");

                    yield return Coroutine.DoWaitForNumberOfFrames(5);
                }
                mercurySession.Metadata.SetMetadata("Ready", true);
                Session.SetLastMessage("Set client ready");

                // Wait for game staging to be initialized.
                yield return Operations.DoWaitForRuntimeState<RuntimeState_InGame>();
                yield return Operations.DoWaitForLoadingScreenToHide();

                Session.SetLastMessage("Game just launched and loaded successfully.");
            }

            /// <summary>
            /// Coroutine that change the Multi player State.
            /// It assumes the FSM is in 'RuntimeState_Staging'.
            /// </summary>
            /// <param name="lobbyType">Private, FriendOnly, FriendOfFriend, Public</param>
            /// <param name="serverSessionId"></param>
            /// <returns></returns>
            public static IEnumerator DoReopenSession(LobbyType lobbyType, string serverSessionId)
            {
                Assert.CheckRuntimeState<RuntimeState_Staging>();
                // Access session here
                var sessionService = Services.GetService<ISessionService>();
                Assert.IsNotNull(sessionService);
                Assert.IsNotNull(sessionService.Session);

                var timer = new Stopwatch();
                timer.Start();
                while (sessionService.Session.IsOpened == false)
                {
                    Assert.CheckTimeout(60, timer, "Stuck while loading the lobby screen.");
                    yield return null;
                }

                // If the lobby already has the requested type, the step returns without reopening
                // and without writing the 'sn' metadata. A null Lobby makes the comparison false,
                // so the reopen goes ahead.
                if (sessionService.Session.Lobby?.LobbyType == lobbyType)
                {
                    yield break;
                }

                Session.SetLastMessage("Reopen session as " + lobbyType + "...");
                sessionService.Session.Reopen(lobbyType);
                // After Reopen, the step waits for the session to report open again before
                // publishing the 'sn' id that DoJoinLobby searches for.
                timer.Start();
                while (sessionService.Session.IsOpened == false)
                {
                    Assert.CheckTimeout(60, timer, "Stuck while loading the lobby screen.");
                    yield return null;
                }

                if (String.IsNullOrEmpty(serverSessionId))
                {
                    sessionService.Session.Metadata.SetMetadata("sn", "Auto-test - local id");
                }
                else
                {
                    sessionService.Session.Metadata.SetMetadata("sn", serverSessionId);
                }
            }

            public static IEnumerator DoWaitForClient(int numberOfClient)
            {
                Assert.CheckRuntimeState<RuntimeState_Staging>();
                var sessionService = Services.GetService<ISessionService>();
                Assert.IsNotNull(sessionService);
                var mSession = sessionService.Session as Cyrotor.Mercury.Session.Session;
                Assert.IsNotNull(mSession);

                var timer = new Stopwatch();
                timer.Start();
                while (mSession.IsOpened == false)
                {
                    Assert.CheckTimeout(60, timer, "Stuck while loading the lobby screen.");
                    yield return null;
                }

                // A private lobby logs an error and ends the step without an Assert failure.
                if (mSession.Lobby.LobbyType == LobbyType.Private)
                {
                    Diagnostics.LogError("Invalid private session. Please use a multiplayer lobby to wait for clients.");
                    yield break;
                }

                timer.Start();
                while (true)
                {
                    int currentSetClient = 0;
                    var totalSetClient = mSession.Slots.Count;
                    for (var i = 0; i < totalSetClient; ++i)
                    {
                        if (mSession.Slots[i].AssignedUser != null)
                        {
                            currentSetClient++;
                        }
                    }

                    // The step needs one more assigned slot than the requested client count. For
                    // example, 2 clients means waiting until 3 slots have a user. The check runs
                    // once per second within 300 seconds.
                    if (currentSetClient >= numberOfClient + 1)
                    {
                        break;
                    }

                    Assert.CheckTimeout(300, timer, string.Format("Stuck while waiting for client. (MemberCount={0}, NumberOfClientExpected={1}", mSession.MemberCount, numberOfClient));
                    yield return Coroutine.DoWaitForSeconds(1);
                }
            }
        }

        public static class UIInGame
        {
            public static IEnumerator DoReturnToMainMenu()
            {
                // The step asserts that the game is in-game before sending any input.
                Assert.IsTrue(UI.IsInGame, "We should be in-game at the beginning of this operation.");

                // The Pause Menu may not always show from the first try. So we try a few times before failing
                for (int i = 0; i < 3; i++)
                {
                    // Escape is pressed up to three times, and each press is followed by a check
                    // for the pause menu. If the menu never appears, the step fails after the
                    // loop.
                    yield return UI.DoPressKey(KeyCode.Escape);

                    if (UI.IsVisible(UI.PauseMenu.Window))
                    {
                        // The expected destination depends on the OpenDev argument: the scenario
                        // menu when it is set, the main menu otherwise. The same choice is made
                        // throughout the out-game UI steps.
                        yield return UI.DoClickToShow(UI.PauseMenu.QuitToMainMenuButton, Application.CommandLineArguments.OpenDev ? UI.ScenarioMenu.Window : UI.MainMenu.Window);

                        yield break;
                    }
                }
                Assert.Fail("Failed to show the in-game Pause Menu");
            }
        }


        public static class UIOutGame
        {
            /// <summary>
            /// One stopwatch and one timeout value cover both the UI-state wait and the
            /// loading-screen wait. The menu visibility wait in between has its own 100 seconds.
            /// </summary>
            public static IEnumerator DoWaitForMainMenu(double timeout = 30d)
            {
                Cyrotor.UI.Diagnostics.Log("[AutoTests] Waiting for the Main Menu");

                yield return Services.DoWaitForBindService<Cyrotor.Mercury.UI.IUIService>();
                var uiService = Services.GetService<Cyrotor.Mercury.UI.IUIService>();
                var sw = new Stopwatch();
                sw.Start();
                while (uiService.UIState < Cyrotor.Mercury.UI.UIState.ReadyForOutGame)
                {
                    Assert.CheckTimeout(timeout, sw);
                    yield return null;
                }

                // The menu window is awaited before the loading screen, so the loading-screen wait
                // reuses whatever time remains on the shared stopwatch.
                yield return UI.DoWaitUntilVisible(Application.CommandLineArguments.OpenDev ? UI.ScenarioMenu.Window : UI.MainMenu.Window, true, 100d);
                while (LoadingScreen.Visible)
                {
                    Assert.CheckTimeout(timeout, sw);
                    yield return null;
                }

                // Every message box on screen is dismissed with OK, with a capture taken before
                // and after each one. The file names carry no placeholders, so each pass writes
                // the same two files.
                while (UI.IsVisible(UI.MessageBox.Window))
                {
                    yield return Operations.DoTakeScreenshot("TestOutGameUI_1");

                    yield return UI.DoClickOn(UI.MessageBox.OKButton);
                    yield return UI.DoWaitUntilVisible(UI.MessageBox.Window, false);

                    yield return Operations.DoTakeScreenshot("TestOutGameUI_2");
                }
            }

            /// <summary>
            /// The step opens each settings tab in turn and exercises its controls, then closes the
            /// window back to the menu it started from.
            /// </summary>
            public static IEnumerator DoTestSystemSettingsWindow()
            {
                Assert.UI.IsVisible(Application.CommandLineArguments.OpenDev ? UI.ScenarioMenu.Window : UI.MainMenu.Window,
                    "The Main Menu should be visible at the beginning of this operation.");

                Cyrotor.UI.Diagnostics.Log("[AutoTests] Testing the SystemSettingsWindow...");

                // Display
                yield return UI.DoClickToShow(Application.CommandLineArguments.OpenDev ? UI.ScenarioMenu.SystemSettingsButton : UI.MainMenu.SystemSettingsButton, UI.SystemSettings.Window);

                yield return UI.DoClickToShow(UI.SystemSettings.Display.Tab, UI.SystemSettings.Display.Panel);

                yield return UI.DoCycleThroughDropListValues(UI.SystemSettings.Display.QualityLevelDropList);

                // Each pair sets the On toggle and then the Off toggle. Frame-rate limit, VSync
                // and cursor lock are therefore left on their Off option.
                yield return UI.DoChangeToggleState(UI.SystemSettings.Display.ActivateMaxFrameRateToggleOn, true);
                yield return UI.DoChangeToggleState(UI.SystemSettings.Display.ActivateMaxFrameRateToggleOff, true);

                yield return UI.DoChangeToggleState(UI.SystemSettings.Display.VSyncToggleOn, true);
                yield return UI.DoChangeToggleState(UI.SystemSettings.Display.VSyncToggleOff, true);

                yield return UI.DoChangeToggleState(UI.SystemSettings.Display.LockCursorToggleOn, true);
                yield return UI.DoChangeToggleState(UI.SystemSettings.Display.LockCursorToggleOff, true);

                // Audio
                yield return UI.DoClickToShow(UI.SystemSettings.Audio.Tab, UI.SystemSettings.Audio.Panel);

                // Master audio is set Off first and then On, so sound stays enabled for the rest
                // of the run. Mute-on-focus-loss follows the On-then-Off order and ends Off.
                yield return UI.DoChangeToggleState(UI.SystemSettings.Audio.MasterEnabledToggleOff, true);
                yield return UI.DoChangeToggleState(UI.SystemSettings.Audio.MasterEnabledToggleOn, true);

                yield return UI.DoCycleThroughSliderValues(UI.SystemSettings.Audio.MasterVolumeSlider);
                yield return UI.DoCycleThroughSliderValues(UI.SystemSettings.Audio.MusicVolumeSlider);
                yield return UI.DoCycleThroughSliderValues(UI.SystemSettings.Audio.SFXVolumeSlider);
                yield return UI.DoCycleThroughSliderValues(UI.SystemSettings.Audio.GUIVolumeSlider);

                yield return UI.DoChangeToggleState(UI.SystemSettings.Audio.MuteWhenLostFocusToggleOn, true);
                yield return UI.DoChangeToggleState(UI.SystemSettings.Audio.MuteWhenLostFocusToggleOff, true);

                yield return UI.DoCycleThroughSliderValues(UI.SystemSettings.Audio.MusicIntervalDurationSlider);

                // Gameplay
                yield return UI.DoClickToShow(UI.SystemSettings.Gameplay.Tab, UI.SystemSettings.Gameplay.Panel);

                yield return UI.DoCycleThroughSliderValues(UI.SystemSettings.Gameplay.VisualTimeScaleSlider);

                // UI

                yield return UI.DoClickToShow(UI.SystemSettings.UI.Tab, UI.SystemSettings.UI.Panel);

                yield return UI.DoCycleThroughSliderValues(UI.SystemSettings.UI.InterfaceScaleSlider);

                yield return UI.DoClickToShow(UI.SystemSettings.CloseButton, Application.CommandLineArguments.OpenDev ? UI.ScenarioMenu.Window : UI.MainMenu.Window);
            }

            /// <summary>
            /// The step is skipped under OpenDev. Otherwise it picks an editable preset, cycles
            /// every setting for each body type, confirms a reset, and returns to the main menu.
            /// </summary>
            public static IEnumerator DoTestAvatarEditorWindow()
            {
                Assert.UI.IsVisible(Application.CommandLineArguments.OpenDev ? UI.ScenarioMenu.Window : UI.MainMenu.Window,
                    "The Main Menu should be visible at the beginning of this operation.");

                if (Application.CommandLineArguments.OpenDev)
                {
                    Cyrotor.UI.Diagnostics.Log("[AutoTests] Skipping the test of the AvatarEditorWindow...");
                    yield break;
                }

                Cyrotor.UI.Diagnostics.Log("[AutoTests] Testing the AvatarEditorWindow...");

                yield return UI.DoClickToShow(UI.MainMenu.ProfileButton, UI.ProfileScreen.Window);

                yield return UI.DoClickToShow(UI.ProfileScreen.AvatarEditorButton, UI.AvatarEditor.Window);

                // A preset is chosen first so the Identity tab is interactive. The body selection
                // and setting cycles that follow depend on that tab.
                yield return DoCycleThroughAllAvatarPresetsAndSelectOneThatIsEditable();

                yield return DoSelectBody("AvatarBody_Female");

                yield return DoCycleThroughAllAvatarEditorSettings();

                yield return DoSelectBody("AvatarBody_Male");

                yield return DoCycleThroughAllAvatarEditorSettings();

                // Click the reset button
                yield return UI.DoClickOn(UI.AvatarEditor.ResetButton);
                // The reset opens a confirmation box, which must be accepted before the profile
                // screen's main menu button is used.
                yield return UI.DoWaitUntilVisible(UI.MessageBox.Window, true);
                yield return UI.DoClickOn(UI.MessageBox.OKButton);

                yield return UI.DoClickToShow(UI.ProfileScreen.MainMenuButton, UI.MainMenu.Window);
            }

            public static IEnumerator DoTestJoinGameScreen()
            {
                if (Application.CommandLineArguments.OpenDev)
                {
                    Cyrotor.UI.Diagnostics.Log("[AutoTests] Skipping the test of the JoinGameScreen...");
                    yield break;
                }


                // The OpenDev skip comes before this assertion, because the main menu is not the
                // expected window in that mode.
                Assert.UI.IsVisible(UI.MainMenu.Window,
                    "The Main Menu should be visible at the beginning of this operation.");

                Cyrotor.UI.Diagnostics.Log("[AutoTests] Testing the JoinGameScreen...");

                yield return UI.DoClickToShow(UI.MainMenu.PlayToggle, UI.MainMenu.Play.Panel);

                yield return UI.DoClickToShow(UI.MainMenu.Play.MultiplayerButton, UI.JoinGame.Screen);

                // Wait 0.5 seconds so the lobbies have time to be refreshed
                yield return Coroutine.DoWaitForSeconds(0.5f);

                // The Join button is non-interactable by default
                Assert.UI.IsNonInteractive(UI.JoinGame.JoinButton);

                // Wait for a time so the Refresh button becomes interactable
                yield return UI.DoWaitUntilInteractive(UI.JoinGame.RefreshButton, true, 61d);

                // Refresh the lobbies so the Join button may become interactable
                yield return UI.DoClickOn(UI.JoinGame.RefreshButton);

                // Cycle through all lobbies and bookmarks
                yield return DoCycleThroughInteractables(UI.JoinGame.BoardHeader);
                // The board lines are clicked only if interactive and not center-masked. An empty
                // lobby list therefore clicks nothing.
                yield return DoCycleThroughInteractables(UI.JoinGame.BoardLine);

                yield return UI.DoClickToShow(UI.JoinGame.BackButton, UI.MainMenu.Window);
            }

            public static IEnumerator DoTestGameSavesModalWindow()
            {
                Assert.UI.IsVisible(Application.CommandLineArguments.OpenDev ? UI.ScenarioMenu.Window : UI.MainMenu.Window,
                    "The Main Menu should be visible at the beginning of this operation.");

                Cyrotor.UI.Diagnostics.Log("[AutoTests] Testing the GameSavesModalWindow...");

                // When the load button cannot be used, the step asserts that Continue is also
                // non-interactive and ends early. With no saves, there is nothing to open.
                if (Application.CommandLineArguments.OpenDev)
                {
                    // Check if the window can open
                    if (!UI.IsInteractive(UI.ScenarioMenu.LoadPreviousButton))
                    {
                        // If not, the Continue button should also be non-interactive
                        Assert.UI.IsNonInteractive(UI.MainMenu.ContinueButton);
                        yield break;
                    }

                    yield return UI.DoClickToShow(UI.ScenarioMenu.LoadPreviousButton, UI.GameSaves.Window);
                }
                else
                {
                    yield return UI.DoClickToShow(UI.MainMenu.PlayToggle, UI.MainMenu.Play.Panel);

                    // Check if the window can open
                    if (!UI.IsInteractive(UI.MainMenu.Play.LoadButton))
                    {
                        // If not, the Continue button should also be non-interactive
                        Assert.UI.IsNonInteractive(UI.MainMenu.ContinueButton);
                        yield break;
                    }

                    yield return UI.DoClickToShow(UI.MainMenu.Play.LoadButton, UI.GameSaves.Window);
                }

                // The step waits up to 10 seconds for the saves window to accept input before
                // closing it again.
                yield return UI.DoWaitUntilInteractive(UI.GameSaves.Window, true, 10d);

                // Close the Game Saves modal window
                yield return UI.DoClickToShow(UI.GameSaves.CloseButton, Application.CommandLineArguments.OpenDev ? UI.ScenarioMenu.Window : UI.MainMenu.Window);
            }
            
            /// <summary>
            /// Every selectable preset except index -1 is clicked. The first one that leaves the
            /// Identity tab interactive is remembered and re-selected at the end.
            /// </summary>
            private static IEnumerator DoCycleThroughAllAvatarPresetsAndSelectOneThatIsEditable()
            {
                // Click on the Presets tab
                yield return UI.DoClickOn(UI.AvatarEditor.Presets.Tab);

                yield return UI.DoWaitUntilVisible(UI.AvatarEditor.Presets.Group, true);

                // The default selected one should be the preset with Index equal to -1
                // We need to cycle them all anyway, so we can track the first one that has its
                // Identity Tab not masked
                Cyrotor.UI.Interactables.UIToggle editablePresetToggle = null;
                var presetToggles = UI.GetComponents<Cyrotor.UI.Interactables.UIToggle>(UI.AvatarEditor.Presets.Item, true);

                foreach (var presetToggle in presetToggles)
                {
                    // A preset is skipped if it is the index -1 entry, is not interactive, or has
                    // its center masked by another element.
                    if (presetToggle.GetComponent<AvatarEditorPresetToggle>().Index != -1 && presetToggle.IsInteractive && !UI.IsCenterMasked(presetToggle))
                    {
                        yield return UI.DoClickOn(presetToggle);

                        // The first editable preset found should be selected
                        if (editablePresetToggle == null && UI.IsInteractive(UI.AvatarEditor.Identity.Tab))
                        {
                            // Only the first match is kept, so later presets are still clicked but
                            // do not replace it.
                            editablePresetToggle = presetToggle;
                        }
                    }
                }

                // Click the first editable preset found to make sure the editor stays most customizable
                yield return UI.DoClickOn(editablePresetToggle);

                // Allows two seconds for the Identity tab to become usable after the final preset
                // click.
                yield return UI.DoWaitUntilInteractive(UI.AvatarEditor.Identity.Tab, true, 2d);
            }

            /// <summary>
            /// Opens the Identity tab, waits for the body group to exist and then to be visible,
            /// and clicks the item whose path suffix is the body name.
            /// </summary>
            private static IEnumerator DoSelectBody(string bodyName)
            {
                // Click on the Identity tab
                yield return UI.DoClickOn(UI.AvatarEditor.Identity.Tab);

                yield return UI.DoWaitUntilFound(UI.AvatarEditor.Identity.BodySettingGroup);
                yield return UI.DoWaitUntilVisible(UI.AvatarEditor.Identity.BodySettingGroup, true);

                var basePath = UI.AvatarEditor.SettingItem;
                // The item path is the base setting-item path with '@' and the name appended, for
                // example SettingItem@AvatarBody_Female.
                yield return UI.DoClickOn(basePath + "@" + bodyName);
            }

            /// <summary>
            /// The step clicks every tab and, within each, every interactive and unmasked setting
            /// item. The order is whatever the component lookup returns.
            /// </summary>
            private static IEnumerator DoCycleThroughAllAvatarEditorSettings()
            {
                // Go through all Avatar Editor tabs
                var editingTabs = UI.GetComponents<Cyrotor.UI.Interactables.IUIToggle>(UI.AvatarEditor.AllTabs, true);

                foreach (var editingTab in editingTabs)
                {
                    yield return UI.DoClickOn(editingTab);

                    yield return UI.DoWaitUntilVisible(UI.AvatarEditor.SettingGroupsTable, true);

                    var settingItems = UI.GetComponents<Cyrotor.UI.Interactables.UIToggle>(UI.AvatarEditor.AllSettingItems, true);
                    foreach (var settingItem in settingItems)
                    {
                        // Body definitions are skipped so the body chosen by DoSelectBody stays
                        // selected while the other settings are cycled.
                        if (settingItem.GetComponent<AvatarEditorSettingItem>().SettingDefinition is AvatarBodyDefinition)
                        {
                            continue;
                        }

                        if (settingItem.IsInteractive && !UI.IsCenterMasked(settingItem))
                        {
                            yield return UI.DoClickOn(settingItem);
                        }
                    }
                }
            }

            /// <summary>
            /// Walks a fixed list of setting groups tab by tab. It waits for the first group of
            /// each tab to exist and be visible before cycling that tab's groups.
            /// </summary>
            private static IEnumerator DoCycleThroughSpecificAvatarEditorSettings(string bodyName)
            {
                // Click on the Hair tab
                yield return UI.DoClickOn(UI.AvatarEditor.Hair.Tab);

                yield return UI.DoWaitUntilFound(UI.AvatarEditor.Hair.HairColorSettingGroup);
                yield return UI.DoWaitUntilVisible(UI.AvatarEditor.Hair.HairColorSettingGroup, true);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Hair.HairColorSettingGroup);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Hair.HaircutSettingGroup);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Hair.FaceScarsSettingGroup);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Hair.FaceAgeSettingGroup);


                // Click on the Face tab
                yield return UI.DoClickOn(UI.AvatarEditor.Face.Tab);

                yield return UI.DoWaitUntilFound(UI.AvatarEditor.Face.EyeColorSettingGroup);
                yield return UI.DoWaitUntilVisible(UI.AvatarEditor.Face.EyeColorSettingGroup, true);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Face.EyeColorSettingGroup);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Face.FaceSkinSettingGroup);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Face.FaceSettingGroup);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Face.EyesSettingGroup);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Face.NoseSettingGroup);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Face.MouthSettingGroup);


                // Click on the Hairiness tab
                yield return UI.DoClickOn(UI.AvatarEditor.Hairiness.Tab);

                yield return UI.DoWaitUntilFound(UI.AvatarEditor.Hairiness.HairinessColorSettingGroup);
                yield return UI.DoWaitUntilVisible(UI.AvatarEditor.Hairiness.HairinessColorSettingGroup, true);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Hairiness.HairinessColorSettingGroup);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Hairiness.BeardMorphSettingGroup);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Hairiness.BrowSettingGroup);


                // Click on the Costume tab
                yield return UI.DoClickOn(UI.AvatarEditor.Costume.Tab);

                yield return UI.DoWaitUntilFound(UI.AvatarEditor.Costume.CostumeColorSettingGroup);
                yield return UI.DoWaitUntilVisible(UI.AvatarEditor.Costume.CostumeColorSettingGroup, true);

                yield return DoCycleThroughAvatarEditorGroupSettings(UI.AvatarEditor.Costume.CostumeColorSettingGroup);
            }

            private static IEnumerator DoCycleThroughAvatarEditorGroupSettings(UI.Path path)
            {
                // The group's items are filtered first, and each remaining item is then clicked
                // through its '@'-suffixed path built from the mapper name.
                var settingGroup = UI.GetComponent<AvatarEditorSettingItemGroup>(path);

                var availableSettingItems = GetAvailableSettingItemsInGroup(settingGroup);

                for (int i = 0; i < availableSettingItems.Count; ++i)
                {
                    var basePath = UI.AvatarEditor.SettingItem;
                    // Items are addressed by path rather than by the component already in hand.
                    // Each click therefore resolves the item again under the shared setting-item
                    // base path.
                    yield return UI.DoClickOn(basePath + "@" + availableSettingItems[i].Mapper.Name.ToString());
                }
            }

            /// <summary>
            /// Returns a group's items whose toggle is off and interactive. The currently selected
            /// item is left out, so clicking the result always changes the selection.
            /// </summary>
            private static List<AvatarEditorSettingItem> GetAvailableSettingItemsInGroup(AvatarEditorSettingItemGroup settingGroup)
            {
                var availableSettingItems = new List<AvatarEditorSettingItem>();

                for (int i = 0; i < settingGroup.SettingItems.Count; ++i)
                {
                    var settingItem = settingGroup.SettingItems[i];

                    // All above settings items are editable
                    // The alternative is to check for settingItem.NotApplicableLockedOverlay.State == false
                    if (!settingItem.Toggle.State && settingItem.Toggle.IsInteractive)
                    {
                        // Items keep their order in the group. A group with none available yields
                        // an empty list, and the caller then clicks nothing.
                        availableSettingItems.Add(settingItem);
                    }
                }

                return availableSettingItems;
            }

            /// <summary>
            /// Clicks each element under the path that is interactive and whose center is not
            /// masked. Each click is awaited before the next one.
            /// </summary>
            private static IEnumerator DoCycleThroughInteractables(UI.Path interactablesPath)
            {
                var interactables = UI.GetComponents<Cyrotor.UI.Interactables.IUIInteractable>(interactablesPath, false);

                for (int i = 0; i < interactables.Count; ++i)
                {
                    if (interactables[i].IsInteractive && !UI.IsCenterMasked(interactables[i]))
                    {
                        yield return UI.DoClickOn(interactables[i]);
                    }
                }
            }
        }
    }
}

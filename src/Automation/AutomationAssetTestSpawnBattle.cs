/*
 * Runs an automated battle test. It repeatedly spawns two armies on adjacent random tiles, starts
 * a battle between them, drives it through confirmation and deployment to its end, and then
 * disbands both armies. DoTest is the entry coroutine: it saves and overrides cheats, AI
 * preferences, frame rate and vsync, then loops through GetRandomBattlePosition, CreateArmy,
 * sandbox orders and DoWaitForBattleEnd, retrying from a new position when any step fails. In
 * parallel mode each loop only starts a battle, and all of them are awaited in order after the
 * loop. The fields battle, loopIndex and hadCyrotorError are shared with SetLastMessage and the
 * log handlers, which write the current battle's animation timelines on the first error. The
 * values saved at the start are put back once all battles have ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Automation;
using Cyrotor.Framework.Input;
using Cyrotor.Graphics;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using UnityEngine;

namespace Cyrotor.Mercury.Automation
{
    /// <summary>
    /// Asset-configured test step; the public fields below are its settings and are read by DoTest
    /// while it runs.
    /// </summary>
    [CreateAssetMenu(fileName = "AutomationAssetSpawnBattle", menuName = "Mercury/Production/AutomationTest/AutomationAssetSpawnBattle")]
    public class AutomationAssetTestSpawnBattle : AutomationAssetTest
    {
        /// <summary>
        /// One group of an army: which unit definition to use and how many of it; CreateArmy uses
        /// at most the first four groups of a list.
        /// </summary>
        [Serializable]
        public struct ArmyComposition
        {
            /// <summary>
            /// Matched against UnitDefinition.Name through ElementName; OnEnable initializes its
            /// static strings.
            /// </summary>
            [DatatableElementReference(typeof(UnitDefinition), expectedStatic: true)]
            public DatatableElementReference UnitDefinitionReference;

            /// <summary>
            /// Number of units of this definition; for the first group, one of them is the unit the
            /// army is spawned with.
            /// </summary>
            public int Count;

            /// <summary>
            /// Linear scan of the constructible database that returns the first UnitDefinition
            /// whose Name equals the referenced element name; logs a warning and returns null when
            /// none matches.
            /// </summary>
            public UnitDefinition GetUnitDefinition(ConstructibleDefinition[] constructibles)
            {
                for (int i = 0; i < constructibles.Length; i++)
                {
                    if (constructibles[i] is UnitDefinition unitDefinition)
                    {
                        if (unitDefinition != null && unitDefinition.Name == UnitDefinitionReference.ElementName)
                        {
                            return unitDefinition;
                        }
                    }
                }
                // Reached only after every constructible was checked without a name match.
                Diagnostics.LogWarning("GetUnitDefinition failed for {0} with {1} constructibles", UnitDefinitionReference.ElementName, constructibles.Length);
                return null;
            }
        }
        /// <summary>
        /// A class rather than a struct so that the CreateArmy coroutine can fill it in for its
        /// caller, since iterator methods cannot take out or ref parameters.
        /// </summary>
        public class ArmyStatus
        {
            public PresentationArmy PresentationArmy;
            /// <summary>
            /// Stays Zero (not valid) when the spawn order fails, which is how DoTest detects a
            /// failed creation.
            /// </summary>
            public SimulationEntityGUID EntityGuid = SimulationEntityGUID.Zero;
        }
        /// <summary>
        /// Holds what is needed to finish a battle later, in the parallel pass after the main loop.
        /// </summary>
        public struct BattleData
        {
            public PresentationBattle Battle;
            public ArmyStatus Attacker;
            public ArmyStatus Defender;
        }
        /// <summary>
        /// Picked per loop as loopIndex modulo Count, so loops 0, 1, 2, 3 use Normal, Split, Crazy,
        /// Normal.
        /// </summary>
        public enum FocusCameraModeEnum
        {
            Normal = 0,
            Split = 1,
            Crazy = 2,
            /// <summary>
            /// Sentinel used only as the modulus for cycling the modes.
            /// </summary>
            Count = 3,
        }
        public bool FocusCamera = true;
        /// <summary>
        /// Cycles the camera modes per loop; DoTest clears it when FocusCamera is off, so no
        /// refocusing happens during the wait for the battle end.
        /// </summary>
        public bool FocusCameraDynamic;
        [UnityEngine.Serialization.FormerlySerializedAs("RandomBattlePositionEachTime")]
        public bool RandomizeBattlePositionEachTime;
        /// <summary>
        /// When false the defender is always placed east of the attacker.
        /// </summary>
        public bool RandomizeBattleOrientation = true;
        /// <summary>
        /// Both tiles must match this: water for true, land for false.
        /// </summary>
        public bool InWater;
        public string Name;
        public ArmyComposition[] ArmyCompositions;
        /// <summary>
        /// Number of battles that must succeed; failed attempts are retried and do not count.
        /// </summary>
        public int LoopCount;
        /// <summary>
        /// Saves the game once the battle reaches the waiting-for-confirmation state.
        /// </summary>
        public bool SaveBeforeBattleConfirmation = true;
        public bool AutoResolve;
        public bool AutoresolveAfterPresentationDeployment;
        /// <summary>
        /// Starts every battle first and waits for their ends only after the loop.
        /// </summary>
        public bool Parallel;
        /// <summary>
        /// Gives the first half of ArmyCompositions (rounded down) to the attacker and the rest to
        /// the defender, instead of the full list to both.
        /// </summary>
        public bool DoDivideComposition;
        /// <summary>
        /// Shuffles both composition lists in place each loop, so the order carries over to the
        /// next loop.
        /// </summary>
        public bool DoRandomizeCompositionOrder;
        /// <summary>
        /// Added to the choreography timescale once per loop from AnimationSpeedLoopIndexStart on,
        /// so the speed grows; zero keeps it at 1.
        /// </summary>
        public float AnimationSpeedIncrement;
        public int AnimationSpeedLoopIndexStart;
        /// <summary>
        /// Zero or less leaves the frame rate and vsync untouched.
        /// </summary>
        public int MaximumFrameRate;
        /// <summary>
        /// With a positive MaximumFrameRate, sets a new random target below it every frame instead
        /// of a fixed cap.
        /// </summary>
        public bool RandomizeFrameRate;

        /// <summary>
        /// Timeouts in the unit used by Assert.CheckTimeout; the low-FPS variants are 120 and 1080.
        /// </summary>
        private const double OrderTimeoutDuration = 60.0;
        private const double BattleTimeoutDuration = 360.0;
        private const int LowFPSThreshold = 25;
        private const double OrderTimeoutLowFPSDuration = OrderTimeoutDuration * 2.0;
        private const double BattleTimeoutLowFPSDuration = BattleTimeoutDuration * 3.0;
        /// <summary>
        /// The longer durations apply whenever MaximumFrameRate is below 25, including 0 when no
        /// cap is set, or when the frame rate is randomized.
        /// </summary>
        private double OrderTimeOutDuration { get { return MaximumFrameRate < LowFPSThreshold || RandomizeFrameRate ? OrderTimeoutLowFPSDuration : OrderTimeoutDuration; } }
        private double BattleTimeOutDuration { get { return MaximumFrameRate < LowFPSThreshold || RandomizeFrameRate ? BattleTimeoutLowFPSDuration : BattleTimeoutDuration; } }

        /// <summary>
        /// Battle of the current loop; reset to null before each spawn, and the error handlers
        /// ignore messages while it is null.
        /// </summary>
        private PresentationBattle battle;
        /// <summary>
        /// A field so that SetLastMessage and DoWaitForBattleEnd can read it; after the loop it
        /// equals LoopCount.
        /// </summary>
        private int loopIndex;
        /// <summary>
        /// Countdown in seconds between random camera refocuses in Crazy mode.
        /// </summary>
        private float focusCameraTime = 1f;
        /// <summary>
        /// Set by Diagnostic_MessageLogged and polled by DoWriteAnimationTimelinesOnError.
        /// </summary>
        private bool hadCyrotorError;
        public override IEnumerator DoTest()
        {
            // One stopwatch is restarted at each spawn and at deployment and is shared by every
            // timeout check, including those in DoWaitForBattleEnd.
            Stopwatch timer = default(Stopwatch);

            // Cheats
            bool[] cheatsBackup = BackupCheats();

            // Preferences
            ControlledByHumanBinding aiPreferenceBackup = Cyrotor.Mercury.AI.Preferences.ControlledByHumanBindingAfterStartup;
            // Each value saved here is restored after the last battle; the cheat backup above has
            // already switched every battle cheat off.
            bool preventRetreatBackup = Cyrotor.Mercury.AI.Preferences.PreventRetreat;
            bool preventAutoResolveBackup = Cyrotor.Mercury.AI.Preferences.PreventAutoResolve;
            bool useHealthRatioBackup = BattleDebug.UseHealthRatio;
            int targetFrameRateBefore = UnityEngine.Application.targetFrameRate;
            int vsyncBefore = QualitySettings.vSyncCount;

            // Test overrides; IgnoreCoreAbilities is the only cheat turned back on, which works
            // because BackupCheats cleared them all first.
            MercuryPreferences.AutoTestVerboseChoreographyLogs = true;
            MercuryPreferences.AutoTestEndActionOnFailSafeLifeTime = false;
            MercuryPreferences.AutoTestActivateBattleStateTimeout = false;
            Cyrotor.Mercury.AI.Preferences.SetPreventRetreatUnserialized(true);
            Cyrotor.Mercury.AI.Preferences.SetPreventAutoResolveUnserialized(!AutoResolve);
            BattleDebug.UseHealthRatio = false;
            BattleDebug.SetCheat(BattleCheatType.IgnoreCoreAbilities, true, false);

            // Write the animation timelines if an error is logged
            hadCyrotorError = false;
            // Both log sources are hooked so that the first error during a battle writes that
            // battle's animation timelines.
            Diagnostics.MessageLogged += Diagnostic_MessageLogged;
            UnityEngine.Application.logMessageReceived += Application_LogMessageReceived;
            // Runs on the battle report controller, since this asset has no MonoBehaviour of its
            // own; stopped during cleanup.
            UnityEngine.Coroutine errorCoroutine = Presentation.Presentation.PresentationBattleReportController.StartCoroutine(DoWriteAnimationTimelinesOnError());

            WorldPosition attackerPos;
            WorldPosition defenderPos;
            // Picks the first positions; the loop draws new ones after any failure.
            GetRandomBattlePosition(out attackerPos, out defenderPos, InWater);

            SetLastMessage("Starting the battle test...");

            // World extents
            int worldWidth = Snapshots.WorldSnapshot.PresentationData.WorldWidth;
            int worldHeight = Snapshots.WorldSnapshot.PresentationData.WorldHeight;
            // Plane position of the far corner, used as the range for the Crazy camera mode.
            worldMaxDistance = TerrainHexagonMath.OffsetHexToPlanePosition(new OffsetCoords(worldWidth, worldHeight));
            Diagnostics.Log($"[AutomationTest] World width {worldWidth} height {worldHeight} size {worldMaxDistance}");

            // Retrieve some services
            cameraGraphicService = RenderContextAccess.GetInstance<CameraGraphicService>();
            // Polls once per frame until the render context exposes the camera service.
            while (cameraGraphicService == null)
            {
                cameraGraphicService = RenderContextAccess.GetInstance<CameraGraphicService>();
                yield return null;
            }
            mainCamera = cameraGraphicService.Camera;
            Diagnostics.Log($"[AutomationTest] Camera position {mainCamera.transform.position}");

            // Input service
            inputService = Framework.Services.GetService<IInputService>();
            // Same per-frame polling for the input service.
            while (inputService == null)
            {
                inputService = Framework.Services.GetService<IInputService>();
                yield return null;
            }

            // Framerate
            UnityEngine.Coroutine randomizeFrameRateCoroutine = null;
            // vsync is turned off because it would override targetFrameRate.
            if (MaximumFrameRate > 0)
            {
                QualitySettings.vSyncCount = 0;
                if (RandomizeFrameRate)
                {
                    randomizeFrameRateCoroutine = Presentation.Presentation.PresentationBattleReportController.StartCoroutine(DoRandomizeFrameRate());
                }
                else
                {
                    UnityEngine.Application.targetFrameRate = MaximumFrameRate;
                }
            }

            Diagnostics.Log($"[AutomationTest] Cursor position {inputService.MousePosition}");

            List<ArmyComposition> attackerComposition = new List<ArmyComposition>();
            List<ArmyComposition> defenderComposition = new List<ArmyComposition>();
            System.Random random = new System.Random();


            // For example, with 5 compositions, count / 2 is 2, so indices 0 and 1 go to the
            // attacker and 2 to 4 go to the defender.
            if (DoDivideComposition)
            {
                for (int i = 0, count = ArmyCompositions.Length; i < count; i++)
                {
                    if (i < count / 2)
                    {
                        attackerComposition.Add(ArmyCompositions[i]);
                    }
                    else
                    {
                        defenderComposition.Add(ArmyCompositions[i]);
                    }
                }
            }
            else
            {
                attackerComposition.AddRange(ArmyCompositions);
                defenderComposition.AddRange(ArmyCompositions);
            }

            BattleData[] battleDatas = null;
            // One slot per battle, filled at loopIndex, so the slots are complete only if every
            // loop succeeds.
            if (Parallel)
            {
                battleDatas = new BattleData[LoopCount];
            }

            IDatabase<ConstructibleDefinition> databaseConstructibleDefinition = Databases.GetDatabase<ConstructibleDefinition>();
            ConstructibleDefinition[] constructibles = databaseConstructibleDefinition.GetValues();
            // The attacker is the local empire and the defender is always empire index 1.
            int attackerEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            int defenderEmpireIndex = 1;

            SetLastMessage("Meet everybody...");

            // Meet everybody first
            PostOrderTicket ticket = SandboxManager.PostAndTrackOrder(new EditorOrderMeetEverybody { EmpireIndex = attackerEmpireIndex });
            // Diplomatic contact is set up once, before any battle is created.
            yield return ticket.DoWaitForCompletion();

            // A single request object is reused and Reset before each query.
            RequestBattleArea request = new RequestBattleArea();
            // Each failure branch below decrements loopIndex before continue, so the attempt is
            // repeated with new positions rather than counted.
            for (loopIndex = 0; loopIndex < LoopCount; loopIndex++)
            {
                if (DoRandomizeCompositionOrder)
                {
                    CollectionExtensions.Shuffle(attackerComposition, random);
                    CollectionExtensions.Shuffle(defenderComposition, random);
                }

                // Create armies
                ArmyStatus attacker = new ArmyStatus();
                // Waits for the whole army to be built; a failed spawn leaves the attacker status
                // at its defaults.
                yield return CreateArmy(attackerPos, attackerEmpireIndex, attackerComposition, constructibles, attacker);
                // A failed attacker has nothing to clean up, so only new positions are drawn.
                if (!attacker.EntityGuid.IsValid || attacker.PresentationArmy == null)
                {
                    GetRandomBattlePosition(out attackerPos, out defenderPos, InWater);
                    loopIndex--;
                    continue;
                }

                ArmyStatus defender = new ArmyStatus();
                yield return CreateArmy(defenderPos, defenderEmpireIndex, defenderComposition, constructibles, defender);
                if (!defender.EntityGuid.IsValid || defender.PresentationArmy == null)
                {
                    // The attacker already exists and is disbanded before the retry.
                    yield return KillArmyIFN(attacker.EntityGuid, attackerEmpireIndex);
                    GetRandomBattlePosition(out attackerPos, out defenderPos, InWater);
                    loopIndex--;
                    continue;
                }
                // Gives the new armies a second to settle before the battle area is queried.
                yield return Coroutine.DoWaitForSeconds(1f);

                // Check the army is not empty
                request.Reset();
                // Asks the simulation how each side would deploy between these two tiles.
                request.AttackerPosition = attackerPos;
                request.TargetPosition = defenderPos;
                PostRequestTicket requestTicket = SandboxManager.PostAndTrackRequest(request);
                yield return requestTicket.DoWaitForCompletion();

                // Each side must deploy at least as many groups as were added, capped at four like
                // in CreateArmy; for example, 6 compositions require 4 attacker groups.
                if (request.DeploymentPerGroup[0].Count < Math.Min(attackerComposition.Count, 4) || request.DeploymentPerGroup[1].Count < Math.Min(defenderComposition.Count, 4))
                {
                    yield return KillArmyIFN(attacker.EntityGuid, attackerEmpireIndex);
                    yield return KillArmyIFN(defender.EntityGuid, defenderEmpireIndex);
                    GetRandomBattlePosition(out attackerPos, out defenderPos, InWater);
                    loopIndex--;
                    continue;
                }

                // Spawn the battle
                OrderCreateBattle orderCreateBattle = new OrderCreateBattle(attacker.EntityGuid, defender.EntityGuid);
                // The battle is created from the two army GUIDs, not from their positions.
                PostOrderTicket requestOrder = SandboxManager.PostAndTrackOrder(orderCreateBattle);
                yield return requestOrder.DoWaitForCompletion();
                // A rejected order disbands both armies and retries elsewhere.
                if (requestOrder.Result != PostOrderResponse.Processed)
                {
                    yield return KillArmyIFN(attacker.EntityGuid, attackerEmpireIndex);
                    yield return KillArmyIFN(defender.EntityGuid, defenderEmpireIndex);
                    GetRandomBattlePosition(out attackerPos, out defenderPos, InWater);
                    loopIndex--;
                    continue;
                }

                // Focus camera on battle
                if (FocusCamera)
                {
                    if (FocusCameraDynamic)
                    {
                        // Uses the loop index, so consecutive battles cycle through the three
                        // modes.
                        FocusCameraModeEnum focusMode = (FocusCameraModeEnum)(loopIndex % (int)FocusCameraModeEnum.Count);
                        switch (focusMode)
                        {
                            case FocusCameraModeEnum.Normal:
                                Presentation.Presentation.PresentationCameraController.CenterCameraAt(attackerPos);
                                Diagnostics.Log($"[AutomationTest] FocusCamera {focusMode} CenterCameraAt {attackerPos} Camera position {mainCamera.transform.position}");
                                break;
                            case FocusCameraModeEnum.Split:
                                // Shifts the camera half the world width, wrapping around; for
                                // example, width 80 and column 70 give (70 + 40) % 80 = 30.
                                int column = (attackerPos.Column + worldWidth / 2) % worldWidth;
                                WorldPosition splitCameraPosition = new WorldPosition(column, attackerPos.Row);
                                Presentation.Presentation.PresentationCameraController.CenterCameraAt(splitCameraPosition);
                                Diagnostics.Log($"[AutomationTest] FocusCamera {focusMode} CenterCameraAt {splitCameraPosition} Camera position {mainCamera.transform.position}");
                                break;
                            case FocusCameraModeEnum.Crazy:
                                // Restarts the one-second countdown that DoWaitForBattleEnd uses
                                // for further refocuses.
                                focusCameraTime = 1f;
                                float zoomRatio = Presentation.Presentation.PresentationCameraController.ZoomRatio;
                                Vector2 screenPoint = new Vector2(0.5f, 0.5f);
                                // x is drawn in [-2, 2] times the world width so the camera can be
                                // sent past the map edges; z stays at half the world height.
                                Vector3 crazyWorldPosition = new Vector3(worldMaxDistance.x * UnityEngine.Random.Range(-2f, 2f), 0f, worldMaxDistance.y / 2f);
                                Presentation.Presentation.PresentationCameraController.FocusCameraAt(crazyWorldPosition, screenPoint, zoomRatio, 1f);
                                Diagnostics.Log($"[AutomationTest] FocusCamera {focusMode} FocusCameraAt {crazyWorldPosition} Camera position {mainCamera.transform.position}");
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        Presentation.Presentation.PresentationCameraController.CenterCameraAt(attackerPos);
                    }

                }
                else
                {
                    // Ensures DoWaitForBattleEnd does not move the camera when focusing is off.
                    FocusCameraDynamic = false;
                }

                // Cleared so the search below waits for the new battle and the error handlers
                // ignore messages until it is found.
                battle = null;
                timer.Start();
                SetLastMessage("Spawning the battle...");
                // Polls each frame for a presentation battle whose arena covers the attacker tile;
                // if several do, the last one in the list wins.
                while (battle == null)
                {
                    IReadOnlyList<PresentationBattle> battles = Presentation.Presentation.PresentationBattleReportController.Battles;
                    for (int i = 0; i < battles.Count; i++)
                    {
                        if (battles[i].Arena.Contains(attackerPos))
                        {
                            battle = battles[i];
                        }
                    }
                    Assert.CheckTimeout(OrderTimeOutDuration, timer, "Presentation battle failed to instantiate.");
                    yield return null;
                }

                // Confirmation and the optional save share the timer started above.
                while (battle.CurrentBattleState < PresentationBattleStatus.WaitingConfirmation)
                {
                    Assert.CheckTimeout(OrderTimeOutDuration, timer, "Battle failed to get in confirmation status.", battle.OnTimeOut);
                    yield return null;
                }

                if (SaveBeforeBattleConfirmation)
                {
                    // The name uses the 1-based battle number, matching SetLastMessage.
                    string saveName = $"{Name} {loopIndex + 1} - Before confirmation";
                    SetLastMessage("Asking for save " + saveName + "!");
                    Cyrotor.AsyncOperation operation = Operations.InGame.DoSave(saveName);
                    // Polls the save operation each frame until it is no longer running.
                    while (operation.Status == AsyncStatus.Running)
                    {
                        Assert.CheckTimeout(OrderTimeOutDuration, timer, "save " + saveName + " never ended.", battle.OnTimeOut);
                        yield return null;
                    }
                }

                IGameplaySettingsService gameplaySettingsService = Framework.Services.GetService<IGameplaySettingsService>();
                // For example, increment 0.5 and start 2 give 1 for loops 0 and 1, then 1.5 and 2
                // for loops 2 and 3.
                if (AnimationSpeedIncrement != 0f && AnimationSpeedLoopIndexStart <= loopIndex)
                {
                    gameplaySettingsService.ChoreographyTimescale += AnimationSpeedIncrement;
                    SetLastMessage("Setting the animation speed to x" + gameplaySettingsService.ChoreographyTimescale.ToString());
                }
                else
                {
                    gameplaySettingsService.ChoreographyTimescale = 1f;
                }

                // Auto-resolve is requested for the attacker's empire before either side confirms.
                if (AutoResolve)
                {
                    OrderBattleSetAutoResolve orderBattleSetAutoResolve = new OrderBattleSetAutoResolve(battle.BattleGuid, attackerEmpireIndex);
                    requestOrder = SandboxManager.PostAndTrackOrder(orderBattleSetAutoResolve);
                    yield return requestOrder.DoWaitForCompletion();
                }

                // Both empires must confirm, the defender first and then the attacker, each waited
                // for in turn.
                OrderBattleConfirmation orderBattleConfirmation = new OrderBattleConfirmation(battle.BattleGuid, defenderEmpireIndex);
                requestOrder = SandboxManager.PostAndTrackOrder(orderBattleConfirmation);
                yield return requestOrder.DoWaitForCompletion();
                orderBattleConfirmation = new OrderBattleConfirmation(battle.BattleGuid, attackerEmpireIndex);
                requestOrder = SandboxManager.PostAndTrackOrder(orderBattleConfirmation);
                yield return requestOrder.DoWaitForCompletion();

                // Configure the AI
                Cyrotor.Mercury.AI.Preferences.EmpireReadyOrderPolicy = EmpireReadyOrderPolicy.ManualOrders;
                // Only the binding is saved and restored at the end; the ready-order policy stays
                // as set here.
                Cyrotor.Mercury.AI.Preferences.ControlledByHumanBindingAfterStartup = ControlledByHumanBinding.IdleAI;

                // Wait for battle preparation
                timer.Start();
                SetLastMessage("Battle deployment phase...");
                // The timer was restarted just before, so deployment gets a full order timeout.
                while (battle.CurrentBattleState < PresentationBattleStatus.Deployment)
                {
                    Assert.CheckTimeout(OrderTimeOutDuration, timer, "Battle failed to get in deployment status.", battle.OnTimeOut);
                    yield return null;
                }

                SetLastMessage("Battle playing...");
                // Lets the presentation reach the contender round before forcing an auto-resolve
                // through an order.
                if (AutoresolveAfterPresentationDeployment)
                {
                    while (battle.CurrentBattleState < PresentationBattleStatus.ContenderRound)
                    {
                        Assert.CheckTimeout(OrderTimeOutDuration, timer, "Battle failed to get in contender round status.", battle.OnTimeOut);
                        yield return null;
                    }

                    SetLastMessage("Battle Auto resolve...");
                    OrderBattleAutoResolve orderAutoResolve = new OrderBattleAutoResolve { BattleGUID = battle.BattleGuid };
                    requestOrder = SandboxManager.PostAndTrackOrder(orderAutoResolve);
                    yield return requestOrder.DoWaitForCompletion();
                }

                // When managed 1 by 1, let select cursor
                if (!Parallel)
                {
                    // The battle report cursor is used only when the battle is still being played
                    // and has not reached result acknowledgement.
                    if (!AutoresolveAfterPresentationDeployment && battle.CurrentBattleState < PresentationBattleStatus.ResultAcknowledge)
                    {
                        while (!battle.IsBattleStateValidForSelection)
                        {
                            Assert.CheckTimeout(OrderTimeOutDuration, timer, "Battle failed to get in state valid for selection.", battle.OnTimeOut);
                            yield return null;
                        }
                        Presentation.Presentation.PresentationCursorController.ChangeToBattleReportCursor(battle.BattleGuid);
                    }

                    // In sequential mode the next loop starts only after this battle ends and its
                    // armies are disbanded.
                    yield return DoWaitForBattleEnd(battle, timer, attacker, defender, attackerEmpireIndex, defenderEmpireIndex);
                }
                else
                {
                    // Battle and armies are kept for the pass after the loop.
                    battleDatas[loopIndex] = new BattleData { Battle = battle, Attacker = attacker, Defender = defender };
                }

                // Parallel battles always need fresh tiles; GetRandomBattlePosition rejects tiles
                // that already hold an army or battle.
                if (RandomizeBattlePositionEachTime || Parallel)
                {
                    GetRandomBattlePosition(out attackerPos, out defenderPos, InWater);
                }

                SetLastMessage("Battle loop end...");
            }

            if (Parallel)
            {
                int count = battleDatas.Length;
                for (int i = 0; i < count; i++)
                {
                    BattleData data = battleDatas[i];
                    // Battles are awaited in creation order; later ones may already be finished
                    // when their turn comes.
                    yield return DoWaitForBattleEnd(data.Battle, timer, data.Attacker, data.Defender, attackerEmpireIndex, defenderEmpireIndex);
                }
            }

            // Clean
            Presentation.Presentation.PresentationBattleReportController.StopCoroutine(errorCoroutine);
            // The handlers may already be unsubscribed after an error; removing them again has no
            // effect.
            Diagnostics.MessageLogged -= Diagnostic_MessageLogged;
            UnityEngine.Application.logMessageReceived -= Application_LogMessageReceived;
            // Time.timeScale is reset to 1 rather than to a saved value.
            Time.timeScale = 1f;

            // Restore preferences
            Cyrotor.Mercury.AI.Preferences.ControlledByHumanBindingAfterStartup = aiPreferenceBackup;
            // Restored in the reverse role of the overrides made before the loop.
            Cyrotor.Mercury.AI.Preferences.SetPreventRetreatUnserialized(preventRetreatBackup);
            Cyrotor.Mercury.AI.Preferences.SetPreventAutoResolveUnserialized(preventAutoResolveBackup);
            BattleDebug.UseHealthRatio = useHealthRatioBackup;
            UnityEngine.Application.targetFrameRate = targetFrameRateBefore;
            QualitySettings.vSyncCount = vsyncBefore;
            // The randomizing coroutine would otherwise keep overwriting the restored
            // targetFrameRate.
            if (randomizeFrameRateCoroutine != null)
            {
                Presentation.Presentation.PresentationBattleReportController.StopCoroutine(randomizeFrameRateCoroutine);
            }

            // Restores every battle cheat, including IgnoreCoreAbilities, to its value from before
            // the test.
            RestoreCheats(cheatsBackup);

            SetLastMessage("Battle test finished");
        }

        /// <summary>
        /// Initializes the static strings of each composition's unit reference when the asset is
        /// enabled.
        /// </summary>
        protected virtual void OnEnable()
        {
            for (int i = 0, count = ArmyCompositions.Length; i < count; i++)
            {
                ArmyCompositions[i].UnitDefinitionReference.InitializeStaticStrings();
            }
        }
        /// <summary>
        /// Waits until the presentation battle is Finished or Destroyed, keeps the Crazy camera
        /// moving meanwhile, then disbands both armies with pauses in between.
        /// </summary>
        private IEnumerator DoWaitForBattleEnd(PresentationBattle presentationBattle, Stopwatch timer, ArmyStatus attacker, ArmyStatus defender, int attackerEmpireIndex, int defenderEmpireIndex)
        {
            // Checked once per pass, after the frame yield and the timeout check.
            while (presentationBattle.CurrentBattleState != PresentationBattleStatus.Finished && presentationBattle.CurrentBattleState != PresentationBattleStatus.Destroyed)
            {
                // Refocus the camera on random points
                if (FocusCameraDynamic)
                {
                    // Reads the loopIndex field, so in the parallel pass every battle uses the
                    // mode of LoopCount modulo 3.
                    FocusCameraModeEnum focusMode = (FocusCameraModeEnum)(loopIndex % (int)FocusCameraModeEnum.Count);
                    if (focusMode == FocusCameraModeEnum.Crazy)
                    {
                        // Counts down real frame time and refocuses when it reaches zero, that is
                        // about once per second.
                        focusCameraTime -= Time.deltaTime;
                        if (focusCameraTime <= 0f)
                        {
                            focusCameraTime = 1f;
                            float zoomRatio = Presentation.Presentation.PresentationCameraController.ZoomRatio;
                            Vector2 screenPoint = new Vector2(0.5f, 0.5f);
                            Vector3 crazyWorldPosition = new Vector3(worldMaxDistance.x * UnityEngine.Random.Range(-2f, 2f), 0f, worldMaxDistance.y / 2f);
                            Presentation.Presentation.PresentationCameraController.FocusCameraAt(crazyWorldPosition, screenPoint, zoomRatio, 1f);
                            Diagnostics.Log($"[AutomationTest] FocusCamera {focusMode} FocusCameraAt {crazyWorldPosition} Camera position {mainCamera.transform.position}");
                        }
                    }
                }
                yield return null;
                // Uses the long battle timeout on the shared timer, which was last restarted at
                // deployment.
                yield return Assert.CheckTimeoutWithSave(BattleTimeOutDuration, timer, "Battle failed to end.", presentationBattle.OnTimeOut);
            }

            // Wait a bit before destroying the armies to let the battle conclude
            yield return Coroutine.DoWaitForSeconds(2f);

            // Destroy the armies
            SetLastMessage("Destroying attacker armies...");
            // Each disband is skipped if the army is no longer in the game snapshot, for example
            // after being destroyed in battle.
            yield return KillArmyIFN(attacker.EntityGuid, attackerEmpireIndex);
            yield return Coroutine.DoWaitForSeconds(1f);
            SetLastMessage("Destroying defender armies...");
            yield return KillArmyIFN(defender.EntityGuid, defenderEmpireIndex);
            yield return Coroutine.DoWaitForSeconds(1f);

            // Epilog
            SetLastMessage("Battle ended");
        }

        /// <summary>
        /// Records each BattleCheatType by its position in the enum values and switches it off,
        /// returning the saved states.
        /// </summary>
        private bool[] BackupCheats()
        {
            // Enum.GetValues returns the values in a fixed order, which RestoreCheats relies on to
            // map indices back to cheats.
            Array cheatTypes = Enum.GetValues(typeof(BattleCheatType));
            bool[] cheatsBackup = new bool[cheatTypes.Length];
            for (int i = 0; i < cheatsBackup.Length; i++)
            {
                BattleCheatType battleCheatType = (BattleCheatType)cheatTypes.GetValue(i);
                cheatsBackup[i] = BattleDebug.GetCheat(battleCheatType);
                BattleDebug.SetCheat(battleCheatType, false);
            }
            return cheatsBackup;
        }
        /// <summary>
        /// Sets each cheat back by index, using the same enum value order as BackupCheats.
        /// </summary>
        private void RestoreCheats(bool[] backup)
        {
            Array cheatTypes = Enum.GetValues(typeof(BattleCheatType));
            for (int i = 0; i < backup.Length; i++)
            {
                BattleDebug.SetCheat((BattleCheatType)cheatTypes.GetValue(i), backup[i]);
            }
        }
        /// <summary>
        /// Posts a disband order only when the snapshot still lists an army with this GUID;
        /// otherwise it does nothing.
        /// </summary>
        private IEnumerator KillArmyIFN(SimulationEntityGUID entityGuid, int empireIndex)
        {
            int count = Snapshots.GameSnapshot.PresentationData.ArmyInfo.Length;
            for (int i = 0; i < count; i++)
            {
                // Stops at the first match, so at most one order is posted.
                if (Snapshots.GameSnapshot.PresentationData.ArmyInfo[i].SimulationEntityGUID == entityGuid)
                {
                    OrderDisbandArmy orderDisbandArmy = new OrderDisbandArmy { ArmyGuid = entityGuid };
                    yield return DoPostAndWaitOrder(orderDisbandArmy, empireIndex, false);
                    break;
                }
            }
        }
        private void GetRandomBattlePosition(out WorldPosition attackerPosition, out WorldPosition defenderPosition, bool inWater)
        {
            // Defaults to east; with randomization a direction is drawn from 0 up to but excluding
            // Count.
            Direction direction = Direction.East;
            if (RandomizeBattleOrientation)
            {
                direction = (Direction)UnityEngine.Random.Range(0, (int)Direction.Count);
            }

            WorldSnapshot.Data worldSnapshot = Snapshots.WorldSnapshot.PresentationData;
            int worldWidth = worldSnapshot.WorldWidth;
            int worldHeight = worldSnapshot.WorldHeight;
            GameSnapshot.Data gameSnapshot = Snapshots.GameSnapshot.PresentationData;
            // Tries up to 100 random attacker tiles, each paired with its neighbour in the chosen
            // direction.
            for (int i = 0; i < 100; i++)
            {
                int row = UnityEngine.Random.Range(0, worldHeight);
                int column = UnityEngine.Random.Range(0, worldWidth);

                attackerPosition = new WorldPosition(column, row);
                int attackerTileIndex = attackerPosition.ToTileIndex();
                ref TileInfo attackerTile = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[attackerTileIndex];
                // The attacker tile must be valid, free of ridges, natural wonders, armies and
                // battles, not in an edge-of-world territory, and match the requested water state.
                if (!attackerPosition.IsWorldPositionValid()
                    || attackerTile.HasRidge != 0
                    || attackerTile.HasNaturalWonder()
                    || (Presentation.Presentation.PresentationWorldController.IsPositionInWater(attackerTileIndex)) != inWater
                    || Presentation.Presentation.PresentationEntityFactoryController.GetArmyAtPosition(attackerPosition) != null
                    || Presentation.Presentation.PresentationBattleReportController.GetBattleAt(attackerPosition) != null
                    || gameSnapshot.TerritoryInfo.Data[attackerTile.TerritoryIndex].IsEdgeOfTheWorld)
                {
                    continue;
                }

                // The defender goes on the adjacent tile, so both armies are always neighbours.
                defenderPosition = attackerPosition.GetNeighbour(direction);
                if (!defenderPosition.IsWorldPositionValid())
                {
                    continue;
                }

                ref TileInfo defenderTile = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[defenderPosition.ToTileIndex()];
                // Same checks for the defender, and the elevations may differ by at most 1; for
                // example, 3 against 5 is rejected.
                if (defenderTile.HasRidge != 0
                    || defenderTile.HasNaturalWonder()
                    || (Presentation.Presentation.PresentationWorldController.IsPositionInWater(defenderPosition)) != inWater
                    || Presentation.Presentation.PresentationEntityFactoryController.GetArmyAtPosition(defenderPosition) != null
                    || Presentation.Presentation.PresentationBattleReportController.GetBattleAt(defenderPosition) != null
                    || gameSnapshot.TerritoryInfo.Data[defenderTile.TerritoryIndex].IsEdgeOfTheWorld
                    || Math.Abs(attackerTile.Elevation - defenderTile.Elevation) > 1)
                {
                    continue;
                }

                return;
            }
            // After 100 failed tries both positions are Invalid and an error is logged.
            attackerPosition = WorldPosition.Invalid;
            defenderPosition = WorldPosition.Invalid;
            Diagnostics.LogError("No valid position");
        }
        /// <summary>
        /// Spawns an army at the position, finds its presentation, adds units from up to four
        /// composition groups, waits until its units are loaded, and writes the GUID and army into
        /// armyStatus.
        /// </summary>
        private IEnumerator CreateArmy(WorldPosition worldPosition, int empireIndex, List<ArmyComposition> armyComposition, ConstructibleDefinition[] constructibles, ArmyStatus armyStatus)
        {
            // Create an army with first unit
            ArmyComposition composition = armyComposition[0];
            UnitDefinition unitDefinition = composition.GetUnitDefinition(constructibles);
            // The army is spawned with a single unit of the first composition; the rest are added
            // one by one below.
            Order orderSpawnArmy = new OrderSpawnArmy { WorldPosition = worldPosition, UnitDefinitions = new[] { unitDefinition.Name } };

            // Quick check to early exit if the spawn order fails
            {
                PostOrderTicket ticket = SandboxManager.PostAndTrackOrder(orderSpawnArmy, empireIndex);
                yield return ticket.DoWaitForCompletion();
                // On rejection the coroutine ends with armyStatus untouched, which DoTest treats
                // as failure.
                if (ticket.Result != PostOrderResponse.Processed)
                {
                    yield break;
                }
            }

            // Retrieve from position to get the right guid
            PresentationArmy army = null;
            // The GUID is read from the presentation entity at the tile, polled each frame until
            // it is an army.
            while (army == null)
            {
                PresentationEntity presentationEntity = Presentation.Presentation.PresentationEntityFactoryController.GetAnyEntityAtPosition(worldPosition);
                army = presentationEntity as PresentationArmy;
                yield return null;
            }

            // Update out parameters
            armyStatus.EntityGuid = (SimulationEntityGUID)army.SimulationEntityGuid;
            // Set before the units are added so the caller sees the army even while units are
            // still loading.
            armyStatus.PresentationArmy = army;

            // Add remaining units
            int unitCount = 0;
            // Groups past the fourth are ignored, matching the deployment check in DoTest.
            for (int groupIndex = 0; groupIndex < armyComposition.Count; groupIndex++)
            {
                if (groupIndex >= 4)
                {
                    break;
                }

                composition = armyComposition[groupIndex];
                unitDefinition = composition.GetUnitDefinition(constructibles);
                // The first group starts at 1 because the spawn already created one of its units;
                // for example, counts 3 and 2 give 1 spawned, 2 added, then 2 more, for 5 units.
                for (int unitIndex = groupIndex == 0 ? 1 : 0; unitIndex < armyComposition[groupIndex].Count; unitIndex++)
                {
                    // Then the remaining units
                    Order orderAddUnitToArmy = new OrderAddUnitToArmy
                    {
                        ArmyGUID = (SimulationEntityGUID)army.SimulationEntityGuid,
                        UnitDefinition = unitDefinition.Name,
                        IgnoreArmyFull = true
                    };
                    // IgnoreArmyFull lets compositions exceed the normal army size; each add is
                    // waited for before the next.
                    yield return DoPostAndWaitOrder(orderAddUnitToArmy, empireIndex, true);
                }
                unitCount += armyComposition[groupIndex].Count;
            }

            // Wait for the army units to be loaded
            while (army.PresentationUnit == null || !army.PresentationUnit.IsLoaded)
            {
                // Waits per frame until the presentation units exist and are loaded.
                yield return null;
            }
        }

        /// <summary>
        /// Reports progress both to the automation session and to the log.
        /// </summary>
        private void SetLastMessage(string message)
        {
            // Prefixes the test name, the 1-based loop number and, only when it differs from 1,
            // Time.timeScale; for example, Name "Siege", loopIndex 2 and time scale 2 give "[Siege
            // 3 2] ...".
            message = $"[{Name} {loopIndex + 1} {(Time.timeScale == 1f ? string.Empty : Time.timeScale.ToString())}] {message}";
            Framework.Automation.Session.SetLastMessage(message);
            Diagnostics.Log(message);
        }

        /// <summary>
        /// Waits until a Diagnostics failure has been flagged while a battle exists, then writes
        /// that battle's animation timelines once.
        /// </summary>
        private IEnumerator DoWriteAnimationTimelinesOnError()
        {
            // Both conditions are needed because the battle field is cleared between loops.
            while (!hadCyrotorError || battle == null)
            {
                yield return null;
            }
            battle.WriteAnimationTimelines();
        }

        /// <summary>
        /// Draws a new target frame rate every frame, for example between 1 and 29 for a maximum of
        /// 30.
        /// </summary>
        private IEnumerator DoRandomizeFrameRate()
        {
            while (true)
            {
                UnityEngine.Application.targetFrameRate = UnityEngine.Random.Range(1, MaximumFrameRate);
                yield return null;
            }
        }

        /// <summary>
        /// Handles Unity error, assert and exception logs during a battle by writing the current
        /// battle's timelines directly.
        /// </summary>
        private void Application_LogMessageReceived(string logString, string stackTrace, UnityEngine.LogType logType)
        {
            if (battle == null)
            {
                return;
            }

            // Ignored once a Diagnostics failure was flagged, because the coroutine writes the
            // timelines in that case.
            if ((logType != UnityEngine.LogType.Error && logType != UnityEngine.LogType.Assert && logType != UnityEngine.LogType.Exception) || hadCyrotorError)
            {
                return;
            }

            // Both handlers are removed so that the timelines are written only once per test; the
            // flag then stays false and the coroutine never fires.
            Diagnostics.MessageLogged -= Diagnostic_MessageLogged;
            UnityEngine.Application.logMessageReceived -= Application_LogMessageReceived;
            battle.WriteAnimationTimelines();
        }

        /// <summary>
        /// Flags a Diagnostics message of level Fail or above during a battle for the timeline
        /// coroutine.
        /// </summary>
        private void Diagnostic_MessageLogged(LogMessage message)
        {
            if (battle == null)
            {
                return;
            }
            // Only levels from Fail upward count as errors.
            if (message.LogLevel < LogLevel.Fail)
            {
                return;
            }

            // Unsubscribes itself so only the first failure is recorded.
            hadCyrotorError = true;
            Diagnostics.MessageLogged -= Diagnostic_MessageLogged;
        }

        /// <summary>
        /// Set in DoTest by polling until available; used for the camera position in the logs.
        /// </summary>
        private CameraGraphicService cameraGraphicService;
        private IInputService inputService;
        private Camera mainCamera;
        /// <summary>
        /// Plane position of the world's far corner, set in DoTest and used for the Crazy camera
        /// targets.
        /// </summary>
        private Vector2 worldMaxDistance;
    }
}

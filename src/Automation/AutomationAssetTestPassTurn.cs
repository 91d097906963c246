/*
 * Passes game turns in an automated run, either TurnCount turns or until the server quits. Along
 * the way it steers the camera and can sanity-check army positions. The turn operation receives
 * two callbacks. OnTick picks a new camera target every TimeBetweenFocusChange seconds, trying a
 * battle, then a district not yet viewed, then an army, all for empire 0; between picks it follows
 * the chosen army as it moves. AllowNextTurn holds back the player-ready signal until
 * MinTimeBetweenRound seconds have passed on the current turn. The three cache lists are scratch
 * buffers emptied after every pick, and the focus fields carry camera state from one tick to the
 * next.
 */
namespace Cyrotor.Mercury.Automation
{
    using Cyrotor;
    using Cyrotor.Hexagon;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.Runtime;
    using Cyrotor.Mercury.Terrain;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(fileName="TestPassTurn", menuName="Mercury/Production/AutomationTest/PassTurn")]
    public class AutomationAssetTestPassTurn : AutomationAssetTest
    {
        /// <summary>
        /// Scratch list filled and cleared within each FindSuitableArmy call. The two lists below
        /// play the same role for districts and battles.
        /// </summary>
        private readonly List<PresentationArmy> armyCache = new List<PresentationArmy>();
        private readonly List<PresentationDistrict> districtCache = new List<PresentationDistrict>();
        private readonly List<PresentationBattle> battleCache = new List<PresentationBattle>();
        /// <summary>
        /// When true, SanityCheck runs each time AllowNextTurn grants the next turn.
        /// </summary>
        public bool DoSanityCheck;
        /// <summary>
        /// Guids of districts already used as camera targets, so each district is chosen at most
        /// once per run. It is cleared at the start of DoTest.
        /// </summary>
        private readonly List<ulong> previouslyViewedDistrict = new List<ulong>();
        /// <summary>
        /// Only used when WaitForServerQuit is false.
        /// </summary>
        public int TurnCount = 1;
        public bool Focus = true;
        /// <summary>
        /// Seconds of Time.time between two new camera target choices in OnTick.
        /// </summary>
        public float TimeBetweenFocusChange = 10f;
        /// <summary>
        /// Minimum Stopwatch seconds a turn must last before AllowNextTurn returns true.
        /// </summary>
        public float MinTimeBetweenRound = 3f;
        public bool WaitForServerQuit;
        /// <summary>
        /// Time.time of the last camera target choice, compared with TimeBetweenFocusChange on each
        /// tick.
        /// </summary>
        private float lastFocusTime;
        /// <summary>
        /// Guid of the army being followed between target choices. Zero means nothing is followed,
        /// and only an army choice sets it.
        /// </summary>
        private ulong currentFocusedSimulationEntityGuid;
        private WorldPosition focusedEntityPosition;

        /// <summary>
        /// Turn index for which the current timer was started. It is reset to -1 in DoTest, so the
        /// first call with any other index starts a new timer.
        /// </summary>
        private int lastAllowTurnIndex;
        private float lastAllowTurnIndexChangeDate;
        private Stopwatch timer;

        public override IEnumerator DoTest()
        {
            // These global preferences are switched on before any turn passes, and this method
            // does not restore them afterwards.
            MercuryPreferences.AutoTestVerboseChoreographyLogs = true;
            MercuryPreferences.AutoTestEndActionOnFailSafeLifeTime = true;
            MercuryPreferences.AutoTestActivateBattleStateTimeout = true;
            MercuryPreferences.AutoTestUseAIEmpireReady = true;
            // Clearing the list makes districts viewed in an earlier run eligible again.
            this.previouslyViewedDistrict.Clear();
            this.lastAllowTurnIndex = -1;
            Assert.CheckRuntimeState<RuntimeState_InGame>();
            if (this.WaitForServerQuit)
            {
                // Both branches pass the same two callbacks and differ only in when turns stop.
                yield return Operations.InGame.DoPassTurnsUntilServerQuit(new Operations.InGame.TickDelegate(this.OnTick), new Operations.InGame.AllowSetPlayerReadyDelegate(this.AllowNextTurn));
            }
            else
            {
                yield return Operations.InGame.DoPassNumberOfTurns(this.TurnCount, new Operations.InGame.TickDelegate(this.OnTick), new Operations.InGame.AllowSetPlayerReadyDelegate(this.AllowNextTurn));
            }
            Assert.CheckRuntimeState<RuntimeState_InGame>();
        }

        /// <summary>
        /// Called with the current turn index and returns whether the player may be set ready. A
        /// new index starts a new Stopwatch, and calls for the same index reuse it. With
        /// MinTimeBetweenRound 3, a call at 2.5 s returns false and one at 3.1 s returns true.
        /// </summary>
        private bool AllowNextTurn(int turnIndex)
        {
            if (turnIndex != this.lastAllowTurnIndex)
            {
                // A fresh timer is started for each new turn index.
                this.timer = new Stopwatch();
                this.timer.Start();
                this.lastAllowTurnIndexChangeDate = Time.time;
                this.lastAllowTurnIndex = turnIndex;
            }
            // The comparison is strict, so exactly MinTimeBetweenRound seconds is not enough.
            bool allow = this.timer.Elapsed.TotalSeconds > this.MinTimeBetweenRound;
            if (allow)
            {
                // Once stopped, the elapsed time stays above the minimum, so further calls with
                // the same index keep returning true and repeat the sanity check.
                this.timer.Stop();

                if (this.DoSanityCheck)
                {
                    this.SanityCheck();
                }
            }
            return allow;
        }

        private void OnTick(int turnIndex)
        {
            if (Focus)
            {
                // Returns before touching lastFocusTime, so the first tick once presentation runs
                // can choose a target straight away.
                if (!Cyrotor.Mercury.Presentation.Presentation.IsPresentationRunning)
                {
                    return;
                }
                var now = Time.time;
                // With lastFocusTime 20 and TimeBetweenFocusChange 10, the next choice happens on
                // the first tick after Time.time passes 30. Ticks in between go to the follow
                // branch.
                if (now > this.lastFocusTime + this.TimeBetweenFocusChange)
                {
                    this.lastFocusTime = now;
                    bool focused = false;

                    // Cleared so a previously followed army is dropped unless the army step below
                    // picks one again.
                    this.currentFocusedSimulationEntityGuid = 0ul;

                    // Battle
                    if (!focused)
                    {
                        // Picks a random battle that has at least one unit of empire 0.
                        var firstEmpirePresentationbattles = this.FindSuitableBattle(0); // focus battle involving first empire
                        if (firstEmpirePresentationbattles != null)
                        {
                            var allUnitCount = firstEmpirePresentationbattles.AllUnits != null ? firstEmpirePresentationbattles.AllUnits.Count : 0;
                            // Each non-null unit recenters the camera in turn, so the camera ends
                            // on the last non-null unit in AllUnits.
                            for (int i = 0; i < allUnitCount; ++i)
                            {
                                if (firstEmpirePresentationbattles.AllUnits[i] != null)
                                {
                                    this.focusedEntityPosition = firstEmpirePresentationbattles.AllUnits[i].WorldPosition;
                                    Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CenterCameraAt(this.focusedEntityPosition);
                                    focused = true;
                                }
                            }

                        }
                    }

                    // district
                    if (!focused)
                    {
                        this.currentFocusedSimulationEntityGuid = 0ul;
                        // Previously viewed districts are excluded. Once every empire-0 district
                        // has been viewed, this returns null and the army step is tried.
                        var firstEmpirePresentationDistrict = this.FindSuitableDistrict(0, this.previouslyViewedDistrict); // focus district involving first empire
                        if (firstEmpirePresentationDistrict != null)
                        {
                            this.focusedEntityPosition = firstEmpirePresentationDistrict.WorldPosition;
                            Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CenterCameraAt(this.focusedEntityPosition);
                            // Recorded so this district is not chosen again during the run.
                            this.previouslyViewedDistrict.Add(firstEmpirePresentationDistrict.SimulationEntityGuid);
                            focused = true;
                        }
                    }

                    if (!focused)
                    {
                        var firstEmpirePresentationArmy = this.FindSuitableArmy(0); // focus army involving first empire
                        if (firstEmpirePresentationArmy != null)
                        {
                            this.focusedEntityPosition = firstEmpirePresentationArmy.WorldPosition;
                            Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CenterCameraAt(this.focusedEntityPosition);
                            // Only the army step stores a guid, which is what lets the else branch
                            // follow it on later ticks.
                            this.currentFocusedSimulationEntityGuid = firstEmpirePresentationArmy.SimulationEntityGuid;
                            focused = true;
                            return;
                        }
                    }
                }
                else
                {
                    if (this.currentFocusedSimulationEntityGuid != 0ul)
                    {
                        // follow a specific army !!

                        var army = this.FindArmy(this.currentFocusedSimulationEntityGuid);
                        // The camera moves only when the army's position has changed. If the army
                        // is no longer found, the camera stays put and the guid is kept until the
                        // next target choice.
                        if (army != null && army.WorldPosition != this.focusedEntityPosition)
                        {
                            this.focusedEntityPosition = army.WorldPosition;
                            Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CenterCameraAt(this.focusedEntityPosition);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search over the presentation army entities. Returns the first army with the given
        /// guid, or null when the array is null or nothing matches.
        /// </summary>
        private PresentationArmy FindArmy(ulong simulationId)
        {
            var presentationArmyEntityAccesses = Cyrotor.Mercury.Presentation.Presentation.PresentationEntityFactoryController.PresentationArmyEntities;
            var armyCount = presentationArmyEntityAccesses != null ? presentationArmyEntityAccesses.Length : 0;
            for (int i = 0; i < armyCount; ++i)
            {
                var army = presentationArmyEntityAccesses[i];
                if (army != null && army.SimulationEntityGuid == simulationId)
                {
                    return army;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects the non-null armies of the given empire into armyCache and picks one uniformly
        /// at random. Random.Range with int bounds excludes the maximum, so 3 candidates give index
        /// 0, 1 or 2. The cache is cleared before returning so the next call starts empty, and null
        /// is returned when no army matches.
        /// </summary>
        private PresentationArmy FindSuitableArmy(int empireIndex)
        {
            PresentationArmy foundArmy = null;
            var presentationArmyEntityAccesses = Cyrotor.Mercury.Presentation.Presentation.PresentationEntityFactoryController.PresentationArmyEntities;
            var armyCount = presentationArmyEntityAccesses != null ? presentationArmyEntityAccesses.Length : 0;
            for (int i = 0; i < armyCount; ++i)
            {
                var army = presentationArmyEntityAccesses[i];
                if (army != null && army.EmpireIndex == empireIndex)
                {
                    this.armyCache.Add(army);
                }
            }

            if (this.armyCache.Count > 0)
            {
                var index = UnityEngine.Random.Range(0, this.armyCache.Count);
                foundArmy = this.armyCache[index];
            }

            this.armyCache.Clear();
            return foundArmy;
        }

        private PresentationDistrict FindSuitableDistrict(int empireIndex, List<ulong> blackList)
        {
            PresentationDistrict foundDistrict = null;
            var allDistricts = Cyrotor.Mercury.Presentation.Presentation.PresentationEntityFactoryController.DistrictPresentationEntities;
            var districtCount = allDistricts != null ? allDistricts.Length : 0;
            for (int i = 0; i < districtCount; ++i)
            {
                var district = allDistricts[i].Entity;
                // A district qualifies when its entity exists, belongs to the empire and its guid
                // is not in blackList.
                if (district != null && district.EmpireIndex == empireIndex && !blackList.Contains(district.SimulationEntityGuid))
                {
                    this.districtCache.Add(district);
                }
            }

            if (this.districtCache.Count > 0)
            {
                var index = UnityEngine.Random.Range(0, this.districtCache.Count);
                foundDistrict = this.districtCache[index];
            }
            this.districtCache.Clear();
            return foundDistrict;
        }

        private PresentationBattle FindSuitableBattle(int empireIndex)
        {
            PresentationBattle foundBattle = null;
            // Each battle is added at most once, because the inner loop breaks at the first unit
            // of the empire.
            for (int j = 0; j < Cyrotor.Mercury.Presentation.Presentation.PresentationBattleReportController.Battles.Count; ++j)
            {
                var battle = Cyrotor.Mercury.Presentation.Presentation.PresentationBattleReportController.Battles[j];
                var allUnitCount = battle.AllUnits != null ? battle.AllUnits.Count : 0;
                for (int i = 0; i < allUnitCount; ++i)
                {
                    if (battle.AllUnits[i] != null && battle.AllUnits[i].EmpireIndex == empireIndex)
                    {
                        this.battleCache.Add(battle);
                        break;
                    }
                }
            }

            if (this.battleCache.Count > 0)
            {

                var index = UnityEngine.Random.Range(0, this.battleCache.Count);
                foundBattle = this.battleCache[index];
            }
            this.battleCache.Clear();
            return foundBattle;
        }

        /// <summary>
        /// Sample function to customize if you want to check something after each turn.
        /// </summary>
        private void SanityCheck()
        {
            // Runs ArmySanityCheck on every non-null presentation army. A null array counts as
            // zero armies.
            var presentationArmyEntityAccesses = Cyrotor.Mercury.Presentation.Presentation.PresentationEntityFactoryController.PresentationArmyEntities;
            var armyCount = presentationArmyEntityAccesses != null ? presentationArmyEntityAccesses.Length : 0;
            for (int i = 0; i < armyCount; ++i)
            {
                var army = presentationArmyEntityAccesses[i];
                if (army != null)
                {
                    this.ArmySanityCheck(army);
                }
            }
        }

        /// <summary>
        /// Compares an army's rendered transform position with the plane position of the hex it
        /// occupies in the simulation. Any gap larger than TerrainUniformScale is logged as an
        /// error but does not stop the test.
        /// </summary>
        private void ArmySanityCheck(PresentationArmy army)
        {
            Vector3 pos = army.transform.position;
            // RemoveCyclicity is applied with the world width to the transform position before it
            // is compared with the hex's plane position.
            pos = TerrainHexagonMath.RemoveCyclicity(Snapshots.WorldSnapshot.PresentationData.WorldWidth, pos);
            Vector2 theoricalPos = TerrainHexagonMath.OffsetHexToPlanePosition(army.WorldPosition.ToHexagonOffsetCoords());

            // Only the x and z components of the 3D position are compared with the 2D plane
            // position, so height is ignored.
            if ((new Vector2(pos.x, pos.z) - theoricalPos).magnitude > TerrainHexagonMath.TerrainUniformScale)
            {
                Diagnostics.LogError("A Presentation army has it's position too far from it's theorical pos");
            }
        }
    }
}

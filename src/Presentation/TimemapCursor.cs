using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    //This class Is the concrete implementation Of the cursor that displays the timemap
    public class TimemapCursor : Cursor
    {
        //this class Is used to normalize the processing Of elements with a turn Timelapse And a generic event Callback method
        private abstract class Player
        {
            protected Player()
            {}
            public abstract void Initialize();
            public abstract void Play(int turn);

            //this Is a static class that provides context data that Is collected by the player that handles the LogEvent_EraChanged log event.
            protected internal static class PlayerContext
            {
                public static int NumberOfEmpires;
                public static StaticString[] EmpireFactionDefinitionNames;
                public static StaticString[] EmpireVisualAffinityNames;
            }
        }

        /// <summary>
        /// Replays one recorded timelapse in turn order, handing each change to OnAction, which
        /// subclasses override to filter or react before or after the optional callback.
        /// </summary>
        private class Player<T> : Player where T: struct, Cyrotor.Mercury.Interop.Timelapse.IEnumarable
        {
            protected readonly RequestTimemap Request;
            private readonly int[] offsets;
            private readonly T[] changes;
            private readonly Action<T> action;

            private int offsetIndex;
            public Player(RequestTimemap request, Timelapse<T> timeplapse)
            {
                this.Request = request;
                this.offsets = timeplapse.Offsets;
                this.changes = timeplapse.Changes;
                this.offsetIndex = 0;
            }
            public Player(RequestTimemap request, Timelapse<T> timeplapse, Action<T> action)
                : this(request, timeplapse)
            {
                this.action = action;
            }
            public override void Initialize() {
            }
            public override void Play(int turn)
            {
                // A timelapse with no offsets or no changes plays nothing, for every turn.
                if (this.offsets == null) {
                    return;
                }
                if (this.changes == null) {
                    return;
                }
                // offsetIndex only moves forward, so Play must be called with non-decreasing
                // turns; a turn passed late still plays every earlier pending entry at once,
                // tagged with that later turn.
                while (this.offsetIndex < this.offsets.Length) {
                    int offset = this.offsets[this.offsetIndex];
                    // Each offset packs a turn in its high bits and a start index into changes in
                    // its low 16 bits; offsets at or before the given turn are consumed, so a turn
                    // of 3 with offset 0x00030005 starts at change 5.
                    if ((offset >> 16) > turn) {
                        break;
                    }
                    int changeOffset = offset & 65535;
                    // The last offset runs to the end of the changes array, e.g. 40 changes with a
                    // final offset of 35 gives 5 changes.
                    int numberOfChangesToProcessThisTurn = this.changes.Length - changeOffset;

                    //there are cases where there are multiple colletions for the same turn
                    //in such a case, the number of changes to process this turn is the difference between the offset index for the next turn and the offset index for the current turn.
                    if (this.offsetIndex < this.offsets.Length - 1) {
                        int nextOffset = this.offsets[this.offsetIndex + 1] & 65535;
                        // With offsets starting at 10 and then 14, four changes (10 to 13) belong
                        // to this entry.
                        numberOfChangesToProcessThisTurn = nextOffset - changeOffset;
                    }

                    for (int changeIndex = changeOffset; changeIndex < changeOffset + numberOfChangesToProcessThisTurn; changeIndex++) {
                        T element = this.changes[changeIndex];
                        this.OnAction(turn, element);
                    }

                    this.offsetIndex++;
                }
            }
            /// <summary>
            /// Subclasses call this to reach the callback, so returning before it drops the element
            /// for the callback too.
            /// </summary>
            protected virtual void OnAction(int turn, T element) {
                this.action?.Invoke(element);
            }
        }
        //this class handles Log events Of type LogEvent_EraChanged which Is used to track the faction definition And the building visual affinity Of the empire.
        private class PlayerForLogEventOfType_EraChanged : Player<LogEvent_EraChanged>
        {
            private Framework.IDatabase<FactionDefinition> factionDefinitions;
            public PlayerForLogEventOfType_EraChanged(RequestTimemap request, Timelapse<LogEvent_EraChanged> timeplapse) : base(request, timeplapse)
            {}
            public PlayerForLogEventOfType_EraChanged(RequestTimemap request, Timelapse<LogEvent_EraChanged> timeplapse, Action<LogEvent_EraChanged> action = null)
                :base(request, timeplapse, action)
            {}
            /// <summary>
            /// This must run before any other player plays, because the district player reads the
            /// visual affinity names it fills in.
            /// </summary>
            public override void Initialize()
            {
                this.factionDefinitions = Framework.Databases.GetDatabase<FactionDefinition>();

                // The context arrays are sized by the number of major empires, so any empire index
                // used to index them must stay below that count.
                PlayerContext.NumberOfEmpires = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
                PlayerContext.EmpireFactionDefinitionNames = new StaticString[PlayerContext.NumberOfEmpires];
                PlayerContext.EmpireVisualAffinityNames = new StaticString[PlayerContext.NumberOfEmpires];
                for (int i = 0; i < PlayerContext.NumberOfEmpires; i++) {
                    PlayerContext.EmpireFactionDefinitionNames[i] = StaticString.Empty;
                }
            }
            /// <summary>
            /// Only the requested empire's era changes are recorded, so the other entries in the
            /// context arrays keep their initial values.
            /// </summary>
            protected override void OnAction(int turn, LogEvent_EraChanged element)
            {
                if (element.EmpireIndex != Request.EmpireIndex) {
                    return;
                }

                FactionDefinition factionDefinition;
                // An unknown faction definition name leaves both the name and the affinity
                // unchanged for that empire.
                if (this.factionDefinitions.TryGetValue(element.FactionDefinitionName, out factionDefinition)) {
                    PlayerContext.EmpireFactionDefinitionNames[element.EmpireIndex] = element.FactionDefinitionName;
                    PlayerContext.EmpireVisualAffinityNames[element.EmpireIndex] = factionDefinition.GetBuildingVisualAffinityFor(element.EraIndex);
                }

                base.OnAction(turn, element);
            }
        }
        //this class handles Log events Of type LogEvent_DistrictInfo which Is used to track, which empires have constructed which districts.
        private class PlayerForLogEventOfType_DistrictInfo : Player<LogEvent_DistrictInfo>
        {
            private struct DistrictTileInfo
            {
                public StaticString DistrictDefinitionName;
                public StaticString InitialVisualAffinityName;
            }

            private int empireBits;
            private DistrictTileInfo[] districtTileInfo;
            public PlayerForLogEventOfType_DistrictInfo(RequestTimemap request, Timelapse<LogEvent_DistrictInfo> timeplapse) : base(request, timeplapse)
            {}
            public PlayerForLogEventOfType_DistrictInfo(RequestTimemap request, Timelapse<LogEvent_DistrictInfo> timeplapse, Action<LogEvent_DistrictInfo> action = null)
                : base(request, timeplapse, action)
            {}
            public override void Initialize()
            {
                // This mask holds one bit per empire, so an empire index of 31 or more does not
                // fit in the int.
                this.empireBits = 1 << Request.EmpireIndex;

                int worldWidth = Snapshots.WorldSnapshot.PresentationData.WorldWidth;
                int worldHeight = Snapshots.WorldSnapshot.PresentationData.WorldHeight;
                // One entry per world tile, so each event's TileIndex must be below width times
                // height.
                this.districtTileInfo = new DistrictTileInfo[(worldWidth * worldHeight)];
            }
            protected override void OnAction(int turn, LogEvent_DistrictInfo element)
            {
                //need to check if the district in the element involves the requested empire, if not, we Dont handle it
                if ((element.EmpireBits & this.empireBits) == 0) {
                    return;
                }

                this.districtTileInfo[element.TileIndex].DistrictDefinitionName = element.DistrictDefinitionName;
                // The first affinity seen for a tile is kept, while the district name is
                // overwritten by each later event on that tile.
                if (StaticString.IsNullOrEmpty(this.districtTileInfo[element.TileIndex].InitialVisualAffinityName)) {
                    this.districtTileInfo[element.TileIndex].InitialVisualAffinityName = PlayerContext.EmpireVisualAffinityNames[this.Request.EmpireIndex];
                }

                base.OnAction(turn, element);
            }
        }
        //this class handles Log events Of type LogEvent_DiplomaticStateChanged which Is used to track, known empires.
        private class PlayerForLogEventOfType_DiplomaticStateChanged : Player<LogEvent_DiplomaticStateChanged>
        {
            private int knownEmpires;
            public PlayerForLogEventOfType_DiplomaticStateChanged(RequestTimemap request, Timelapse<LogEvent_DiplomaticStateChanged> timeplapse) : base(request, timeplapse)
            {}
            public PlayerForLogEventOfType_DiplomaticStateChanged(RequestTimemap request, Timelapse<LogEvent_DiplomaticStateChanged> timeplapse, Action<LogEvent_DiplomaticStateChanged> action = null)
                : base(request, timeplapse, action)
            {}
            protected override void OnAction(int turn, LogEvent_DiplomaticStateChanged element)
            {
                //need to check if the element involves the requested empire, if not, we Dont handle it
                if (element.EmpireIndex != Request.EmpireIndex) {
                    return;
                }

                base.OnAction(turn, element);

                // Each other empire is recorded once as a bit, so repeated state changes between
                // the same pair leave the mask unchanged.
                int bit = 1 << element.OtherEmpireIndex;
                if ((this.knownEmpires & bit) == 0) {
                    this.knownEmpires |= (1 << element.OtherEmpireIndex);
                }
            }
        }
        //this class handles Log events Of type LogEvent_TerritoryOwnerChanged which Is used to track, territory ownership changes.
        private class PlayerForLogEventOfType_TerritoryOwnerChanged : Player<LogEvent_TerritoryOwnerChanged>
        {
            public PlayerForLogEventOfType_TerritoryOwnerChanged(RequestTimemap request, Timelapse<LogEvent_TerritoryOwnerChanged> timeplapse) : base(request, timeplapse)
            {}
            public PlayerForLogEventOfType_TerritoryOwnerChanged(RequestTimemap request, Timelapse<LogEvent_TerritoryOwnerChanged> timeplapse, Action<LogEvent_TerritoryOwnerChanged> action = null)
                : base(request, timeplapse, action)
            {}
            protected override void OnAction(int turn, LogEvent_TerritoryOwnerChanged element)
            {
                // The callback runs before the frontier blob is emitted and before the events
                // collector is fed.
                base.OnAction(turn, element);

                //turns that preceed the first turn Of the request play the territory Ownership change instantly (no animation).
                if (turn < Request.FromTurn) {
                    // A duration of zero shows ownership before FromTurn at once; from FromTurn
                    // onward the default duration animates the change.
                    Presentation.PresentationFrontiersController.EmitTerritoryBlob(element.WorldPosition, element.TerritoryIndex, 0.0f);
                }
                else {
                    Presentation.PresentationFrontiersController.EmitTerritoryBlob(element.WorldPosition, element.TerritoryIndex);
                }

                //feed the timemap events collector so that it reflects the log events played.
                UI.IUIService uiservice = Framework.Services.GetService<UI.IUIService>();
                // Without a UI service the frontier still updates, but the events list misses this
                // change.
                if (uiservice != null) {
                    uiservice.TimemapEventsCollector.OnTerritoryOwnerChanged(element);
                }
            }
        }
        //this class handles Log events Of type LogEvent_SettlementStatusChanged
        private class PlayerForLogEventOfType_SettlementStatusChanged : Player<LogEvent_SettlementStatusChanged>
        {
            public PlayerForLogEventOfType_SettlementStatusChanged(RequestTimemap request, Timelapse<LogEvent_SettlementStatusChanged> timeplapse) : base(request, timeplapse)
            {}
            public PlayerForLogEventOfType_SettlementStatusChanged(RequestTimemap request, Timelapse<LogEvent_SettlementStatusChanged> timeplapse, Action<LogEvent_SettlementStatusChanged> action = null)
                : base(request, timeplapse, action)
            {}
            protected override void OnAction(int turn, LogEvent_SettlementStatusChanged element)
            {
                base.OnAction(turn, element);

                //feed the timemap events collector so that it reflects the log events played.
                UI.IUIService uiservice = Framework.Services.GetService<UI.IUIService>();
                if (uiservice != null) {
                    uiservice.TimemapEventsCollector.OnSettlementStatusChanged(element);
                }
            }
        }
        //this class handles Log events Of type LogEvent_SettlementNameChanged
        private class PlayerForLogEventOfType_SettlementNameChanged : Player<LogEvent_SettlementNameChanged>
        {
            public PlayerForLogEventOfType_SettlementNameChanged(RequestTimemap request, Timelapse<LogEvent_SettlementNameChanged> timeplapse) : base(request, timeplapse)
            {}
            public PlayerForLogEventOfType_SettlementNameChanged(RequestTimemap request, Timelapse<LogEvent_SettlementNameChanged> timeplapse, Action<LogEvent_SettlementNameChanged> action = null)
                : base(request, timeplapse, action)
            {}
            protected override void OnAction(int turn, LogEvent_SettlementNameChanged element)
            {
                base.OnAction(turn, element);

                //feed the timemap events collector so that it reflects the log events played.
                UI.IUIService uiservice = Framework.Services.GetService<UI.IUIService>();
                if (uiservice != null) {
                    uiservice.TimemapEventsCollector.OnSettlementNameChanged(element);
                }
            }
        }
        //this class handles Log events Of type LogEvent_SettlementIsCapitalChanged which Is used to track when a settlement becomes or ceases to be a capital.
        private class PlayerForLogEventOfType_SettlementIsCapitalChanged : Player<LogEvent_SettlementIsCapitalChanged>
        {
            public PlayerForLogEventOfType_SettlementIsCapitalChanged(RequestTimemap request, Timelapse<LogEvent_SettlementIsCapitalChanged> timeplapse) : base(request, timeplapse)
            {}
            public PlayerForLogEventOfType_SettlementIsCapitalChanged(RequestTimemap request, Timelapse<LogEvent_SettlementIsCapitalChanged> timeplapse, Action<LogEvent_SettlementIsCapitalChanged> action = null)
                : base(request, timeplapse, action)
            {}
            protected override void OnAction(int turn, LogEvent_SettlementIsCapitalChanged element)
            {
                base.OnAction(turn, element);

                //feed the timemap events collector so that it reflects the log events played.
                UI.IUIService uiservice = Framework.Services.GetService<UI.IUIService>();
                if (uiservice != null) {
                    uiservice.TimemapEventsCollector.OnSettlementIsCapitalChanged(element);
                }
            }
        }
        //this class handles Log events Of type LogEvent_EraStarEarned which Is used to track when an era star is granted.
        private class PlayerForLogEventOfType_EraStarEarned : Player<LogEvent_EraStarEarned>
        {
            public PlayerForLogEventOfType_EraStarEarned(RequestTimemap request, Timelapse<LogEvent_EraStarEarned> timeplapse) : base(request, timeplapse)
            {}
            public PlayerForLogEventOfType_EraStarEarned(RequestTimemap request, Timelapse<LogEvent_EraStarEarned> timeplapse, Action<LogEvent_EraStarEarned> action = null)
                : base(request, timeplapse, action)
            {}
            protected override void OnAction(int turn, LogEvent_EraStarEarned element)
            {
                // Stars earned by other empires are skipped before the callback is reached.
                if (element.EmpireIndex != Request.EmpireIndex) {
                    return;
                }

                base.OnAction(turn, element);
            }
        }

        Sandbox.PostRequestTicket ticket = null;
        Coroutine coroutine = null;
        FogOfWarRenderer revealDurationRenderer = null;
        float savedRevealDurationFactor = 0.0f;

        public TimemapCursor()
        {}
        public override void Activate(SimulationEntityGUID simulationEntityGUID)
        {
            //This Is the default playback turn range: from the first turn up to the current turn.
            int fromTurn = 1;
            int toTurnInclusive = Snapshots.GameSnapshot.PresentationData.CurrentTurn;

            // The request is posted before base activation, so its completion callbacks are
            // already attached when the cursor becomes active.
            Activate(fromTurn, toTurnInclusive);

            base.Activate(simulationEntityGUID);
        }
        /// <summary>
        /// Out-of-range arguments are logged and clamped to the range from 1 to the current turn
        /// instead of being rejected.
        /// </summary>
        public void Activate(int fromTurn, int toTurnInclusive)
        {
            if (fromTurn < 1) {
                Diagnostics.LogError($"Invalid argument ({fromTurn}), 'fromTurn' should be greater than or equal to starting turn 1.");
                fromTurn = 1;
            }
            if (toTurnInclusive < fromTurn) {
                Diagnostics.LogError($"Invalid argument ({toTurnInclusive}), 'toTurnInclusive' should be greater than or equal to 'fromTurn' argument ({fromTurn}).");
                toTurnInclusive = fromTurn;
            }
            if (toTurnInclusive > Snapshots.GameSnapshot.PresentationData.CurrentTurn) {
                Diagnostics.LogError($"Invalid argument ({toTurnInclusive}), 'toTurnInclusive' should be less than or equal to current turn ({Snapshots.GameSnapshot.PresentationData.CurrentTurn}).");
                toTurnInclusive = Snapshots.GameSnapshot.PresentationData.CurrentTurn;
            }

            //post the timemap request to the Sandbox And track it.
            RequestTimemap request = new RequestTimemap(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex, fromTurn, toTurnInclusive);

            // The callbacks below are attached after posting, so they depend on the ticket still
            // invoking them if the request ends early.
            this.ticket = SandboxManager.PostAndTrackRequest(request);

            //attach a bunch of delegates to the ticket...used to call onto cursor state change methods.
            ticket.UponCancel(this.OnRequestCanceled);
            ticket.UponCompletion(this.OnRequestComplete);
            ticket.UponException(this.OnRequestException);
        }
        public override void Deactivate()
        {
            base.Deactivate();

            //PresentationVisibilityController Is a controller used to manage the "fog of war" dislay Of the game.
            Presentation.PresentationCameraController.SetCameraLayerModifier(PresentationCameraController.CameraModifierID.None);
            // Clearing only the timemap flag leaves any other visibility flags as they were.
            Presentation.PresentationVisibilityController.VisibilityBufferMask &= ~PresentationVisibilityController.VisibilityBufferFlags.Timemap; //make sure the presentation controls reflect that...
            Presentation.PresentationVisibilityController.RefreshVisibility();
            
            //show all the faction frontiers...
            Presentation.PresentationFrontiersController.DisplayAllFrontiers(true);

            if (this.revealDurationRenderer != null) {
                this.revealDurationRenderer.RevealDurationFactor = this.savedRevealDurationFactor;
                this.revealDurationRenderer = null;
            }

            // Dropping the coroutine reference stops Update from running a playback that is still
            // in progress.
            this.ticket = null;
            this.coroutine = null;
        }
        public override void Back()
        {
            //this causes the local cursor state this object represents to end, and get back to the default cursor (selection).
            Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
        }
        public override void Update()
        {
            base.Update();

            // The playback advances only from this per-frame Update, so it pauses whenever the
            // cursor is not updated.
            if (this.coroutine != null) {
                //run the sequentially fired events...
                this.coroutine.Run();

                //when the playback is finished, get back to the default cursor.
                if (this.coroutine.IsFinished) {
                    this.Back();
                }
            }
        }
        protected override void ActivateTutorialDomain()
        {
            Presentation.PresentationTutorialController.SetCursorDomain(TutorialDomain.Timemap, SimulationEntityGUID.Zero);
        }
        
        private void OnRequestCanceled()
        {
            Diagnostics.LogWarning("Timemap request was canceled.");

            this.Back();
        }
        private void OnRequestComplete()
        {
            // Playback starts only after the request completes, because it reads the recorded data
            // from the ticket's billet.
            this.coroutine = Coroutine.StartCoroutine(this.DoPlayback, this.ExceptionHandler);
        }
        private IEnumerator DoPlayback()
        {
            RequestTimemap request = (RequestTimemap)this.ticket.Billet;
            if (request == null || request.ExplorationInfo == null) {
                Diagnostics.LogWarning("Failed to retrieve some exploration info from our timemap request.");
                this.Back();
                yield break;
            }

            ConstHexBufferProvider terrainProvider = RenderContextAccess.GetInstance<ConstHexBufferProvider>();
            if(terrainProvider == null) {
                Diagnostics.LogError("Failed to retrieve the 'ConstHexBufferProvider'.");
                // These early exits leave the cursor active, unlike the missing-data case above,
                // which calls Back.
                yield break;
            }

            FogOfWarRenderer fogOfWarRenderer = RenderContextAccess.GetInstance<FogOfWarRenderer>();
            if (fogOfWarRenderer == null) {
                Diagnostics.LogError("Failed to retrieve the 'FogOfWarRenderer'.");
                yield break;
            }

            Presentation.PresentationFrontiersController.DisplayAllFrontiers(false);

            //this Is required for the in-session exploration of the map to be displayed with the correct values, as seen in the timemap.
            Presentation.PresentationCameraController.SetCameraLayerModifier(PresentationCameraController.CameraModifierID.Timemap);
            Presentation.PresentationVisibilityController.VisibilityBufferMask |= PresentationVisibilityController.VisibilityBufferFlags.Timemap; //make sure the presentation controls reflect that...

            Graphics.ReadWriteBuffer1D<Terrain.GPUType.VisibilityEntry> visibilityBuffer = terrainProvider.VisibilityBuffer;
            int visible = WorldMapProviderHelper.VisibilityStatusToInt(VisibilityStatus.Visible);
            // Maps the visible status from a 0 to 255 scale onto a 0 to 65535 mask; a status of
            // 255 gives 65535.
            Terrain.GPUType.VisibilityEntry visibleVisibilityEntry = new Terrain.GPUType.VisibilityEntry() { VisibilityMask = (UInt32)Mathf.Lerp(0.0f, 65535.0f, (visible / 255.0f)) };
            Terrain.GPUType.VisibilityEntry discoveredVisibilityEntry = new Terrain.GPUType.VisibilityEntry() { VisibilityMask = 0 };

            //make sure no tile are visible except for those in explordInfo (if any), immediately (no fade).
            for (int tileIndex = 0; tileIndex < terrainProvider.VisibilityBuffer.Size; tileIndex++) {
                terrainProvider.VisibilityBuffer.WriteContent[tileIndex] = discoveredVisibilityEntry;
            }
            terrainProvider.ApplyVisibilityBuffer();

            //preset a sane value for later, turn-based timemap updates.
            float originalRevealDurationFactor = fogOfWarRenderer.RevealDurationFactor;
            this.revealDurationRenderer = fogOfWarRenderer;
            this.savedRevealDurationFactor = originalRevealDurationFactor;
            // A zero factor makes these reveals immediate; the original value is restored at the
            // end of playback.
            fogOfWarRenderer.RevealDurationFactor = 0.0f;

            //wait a frame for the visibility buffer to be applied.
            yield return Coroutine.DoWaitForNumberOfFrames(1);

            //clear previous events, including the previous Timemap's (if any))
            UI.IUIService uiservice = Framework.Services.GetService<UI.IUIService>();
            if (uiservice != null) {
                uiservice.TimemapEventsCollector.Clear();
            }

            //set-up all log event processor and run them.
            Player[] players = {
                new PlayerForLogEventOfType_EraChanged(request, request.TimelapseForLogEventOfType_FactionChanged),
                new PlayerForLogEventOfType_DistrictInfo(request, request.TimelapseForLogEventOfType_DistrictInfo),
                new PlayerForLogEventOfType_DiplomaticStateChanged(request, request.TimelapseForLogEventOfType_DiplomaticStateChanged),
                new PlayerForLogEventOfType_TerritoryOwnerChanged(request, request.TimelapseForLogEventOfType_TerritoryOwnerChanged),
                new PlayerForLogEventOfType_SettlementStatusChanged(request, request.TimelapseForLogEventOfType_SettlementStatusChanged),
                new PlayerForLogEventOfType_SettlementNameChanged(request, request.TimelapseForLogEventOfType_SettlementNameChanged),
                new PlayerForLogEventOfType_SettlementIsCapitalChanged(request, request.TimelapseForLogEventOfType_SettlementIsCapitalChanged),
                new PlayerForLogEventOfType_EraStarEarned(request, request.TimelapseForLogEventOfType_EraStarEarned)
            };

            foreach (Player player in players) {
                player.Initialize();
            }

            int explorationOffsetIndex = 0;
            // Replay always starts at turn 1, so events before FromTurn rebuild the world state
            // without any delay.
            for (int turn = 1; turn <= request.ToTurnInclusive; turn++) {
                bool beforeRequestStartTurn = turn < request.FromTurn;

                //run the turn event enumerators for the given turn, to keep the world status in sync
                foreach (Player player in players) {
                    player.Play(turn);
                }

                // Turns before FromTurn take no time; each later turn gets one second, split
                // across its exploration updates.
                float turnLastingDuration = beforeRequestStartTurn ? 0.0f : 1.0f;

                //apply the exploration updates recorded up to the current turn
                if (request.ExplorationInfo != null && request.ExplorationOffsets != null) {
                    while (explorationOffsetIndex < request.ExplorationOffsets.Length) {
                        int offset = request.ExplorationOffsets[explorationOffsetIndex];
                        if ((offset >> 16) > turn) {
                            break;
                        }

                        int explorationOffset = offset & 65535;
                        int numberOfExplorationInfoToProcessThisTurn = request.ExplorationInfo.Length - explorationOffset;

                        //there are cases where there are multiple colletions for the same turn
                        //in such a case, the number of E.I. to process this turn is the difference between the offset index for the next turn and the offset index for the current turn
                        if (explorationOffsetIndex < request.ExplorationOffsets.Length - 1) {
                            int nextOffset = request.ExplorationOffsets[explorationOffsetIndex + 1] & 65535;
                            numberOfExplorationInfoToProcessThisTurn = nextOffset - explorationOffset;
                        }

                        //spread the duration of the turn over its exploration updates.
                        float timeSlice = turnLastingDuration / numberOfExplorationInfoToProcessThisTurn;
                        turnLastingDuration = 0.0f;

                        for (int explorationInfoIndex = explorationOffset; explorationInfoIndex < explorationOffset + numberOfExplorationInfoToProcessThisTurn; explorationInfoIndex++) {
                            //there Is two level of indirection...we don't write visibility entries directly...
                            //we write ranges in this case.
                            int retrieveTileIndex = 0;
                            for (int rangeIndex = 0, rangeCount = request.ExplorationInfo[explorationInfoIndex].Keys.Length; rangeIndex < rangeCount; rangeIndex++) {
                                // A key without the high bit is a count of single tiles, each
                                // taking its own tile index; with the high bit, the low 7 bits
                                // give the length of a run of consecutive tiles that starts at one
                                // tile index.
                                byte rangeSize = request.ExplorationInfo[explorationInfoIndex].Keys[rangeIndex];
                                
                                //keys without the high bit give a number of single tiles
                                if ((rangeSize & 0x80) == 0) {
                                    //handle one or more ranges of one tile
                                    for (int c = 0; c < rangeSize; c++) {
                                        int tileIndex = request.ExplorationInfo[explorationInfoIndex].Tiles[retrieveTileIndex++];
                                        visibilityBuffer.WriteContent[tileIndex] = visibleVisibilityEntry;
                                    }
                                }
                                else {
                                    int actualRangeSize = rangeSize & 127;
                                    int tileIndex = request.ExplorationInfo[explorationInfoIndex].Tiles[retrieveTileIndex++];
                                    while (actualRangeSize-- > 0) {
                                        visibilityBuffer.WriteContent[tileIndex++] = visibleVisibilityEntry;
                                    }
                                }
                            }

                            // Updates before turn FromTurn minus one stay only in the buffer and
                            // are applied together with the first applied turn.
                            if (turn >= request.FromTurn - 1) {
                                if (turn == request.FromTurn - 1) {
                                    //commit all exploration info from time zero to the first request turn...
                                    //this happens synchronously...
                                    terrainProvider.ApplyVisibilityBuffer();
                                    fogOfWarRenderer.RevealDurationFactor = 0.0f;
                                    // This frame wait comes after each exploration entry of that
                                    // turn, not only once for the whole turn.
                                    yield return Coroutine.DoWaitForNumberOfFrames(1); //let the updates be taken into account before displaying this visibility step.
                                }
                                else {
                                    //after the first request turn...event are updated with a specified delay...
                                    terrainProvider.ApplyVisibilityBuffer();
                                    fogOfWarRenderer.RevealDurationFactor = Presentation.PresentationVisibilityController.TimemapRevealDurationFactor;
                                    yield return Coroutine.DoWaitForSeconds(timeSlice);
                                }
                            }
                        }
                        explorationOffsetIndex++;
                    }
                }

                //the time for this turn has not passed, let it hang a little...
                if (beforeRequestStartTurn == false) {
                    // Once a turn has exploration updates, turnLastingDuration is already 0 here,
                    // so only turns without any exploration wait the whole second.
                    yield return Coroutine.DoWaitForSeconds(turnLastingDuration);
                }
            }

            // If the coroutine exits early or throws, Deactivate restores the factor instead.
            fogOfWarRenderer.RevealDurationFactor = originalRevealDurationFactor;
        }
        private void ExceptionHandler(object sender, CoroutineExceptionEventArgs e)
        {
            Diagnostics.LogException(e.Exception);

            this.Back();
        }
        private void OnRequestException(Exception exception)
        {
            Diagnostics.LogException(exception);

            //go back to the default cursor.
            this.Back();
        }
    }
}

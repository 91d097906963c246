/*
 * Runs the settlement screen: it shows panels for whichever settlement the settlement cursor
 * snapshot currently describes, and turns clicks on constructibles into sandbox orders or
 * placement cursors. PostLoad builds a fixed seven-entry panel array. Show, hide, refresh and the
 * two toggles then drive every panel through ShouldBeShown, Bind, UpdateVisibility, Dirtyfy and
 * Unbind. The order of calls is: Load, then PostLoad, then OnPresentationStarted, with PreUnload,
 * Unload and OnPresentationShuttingDown undoing them. lastSelectedSettlementInfo records which
 * settlement and owner the panels were bound to, so Refresh can spot a change of selection and
 * rebuild the window by hiding and re-showing it.
 */
namespace Cyrotor.Mercury.UI
{
    using System;
    using System.Collections;
    using Cyrotor;
    using Diagnostics = Cyrotor.Diagnostics;
    using Cyrotor.UI;
    using Cyrotor.UI.Interactables;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Windows;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.Sandbox;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.Mercury.UI.Helpers;
    using Cyrotor.Mercury.UI.Windows;
    using Cyrotor.Wwise.Audio;
    using UnityEngine;

    /// <summary>
    /// Also implements ISettlementScreen, mostly explicitly. The panels reach the shared selection
    /// state, layout limits, toggle states and click callbacks through that interface.
    /// </summary>
    public class SettlementScreen : GameWindow, ISettlementScreen
    {
        #region Structs

        /// <summary>
        /// Records the settlement the panels were last bound to. Bind sets only the GUID and owner,
        /// and Refresh sets only the status, so the status stays Invalid until the first Refresh
        /// after a show.
        /// </summary>
        public struct LastSelectedSettlementInfo
        {
            /// <summary>
            /// The unbound state: Zero GUID, owner -1 and Invalid status, the same values Unbind
            /// writes. A settlement from the snapshot compared against it always counts as a change
            /// of selection.
            /// </summary>
            public static readonly LastSelectedSettlementInfo Invalid = new LastSelectedSettlementInfo
            {
                LastSelectedSettlementGUID = SimulationEntityGUID.Zero,
                LastOwnerEmpireIndex = -1,
                LastSettlementStatus = SettlementStatuses.Invalid,
            };

            /// <summary>
            /// Compared with the snapshot's GUID in Refresh; any difference triggers a rebuild of
            /// the window.
            /// </summary>
            public SimulationEntityGUID LastSelectedSettlementGUID;
            /// <summary>
            /// Also compared in Refresh, so a change of owner on the same settlement also rebuilds
            /// the window.
            /// </summary>
            public int LastOwnerEmpireIndex;
            public SettlementStatuses LastSettlementStatus;

            /// <summary>
            /// Called from OnBeginShow after the panels are bound. It leaves LastSettlementStatus
            /// untouched.
            /// </summary>
            public void Bind(SettlementCursorSnapshot.Data settlementData)
            {
                LastSelectedSettlementGUID = settlementData.SettlementGUID;
                LastOwnerEmpireIndex = settlementData.EmpireIndex;
            }

            /// <summary>
            /// Called when the presentation shuts down, so a later show starts from the same values
            /// as Invalid.
            /// </summary>
            public void Unbind()
            {
                LastSelectedSettlementGUID = SimulationEntityGUID.Zero;
                LastOwnerEmpireIndex = -1;
                LastSettlementStatus = SettlementStatuses.Invalid;
            }

            /// <summary>
            /// Called last in Refresh, after panels and toggles have been updated for this
            /// snapshot.
            /// </summary>
            public void Refresh(SettlementCursorSnapshot.Data settlementData)
            {
                LastSettlementStatus = settlementData.SettlementStatus;
            }
        }
        #endregion

        #region Serialized Fields

        [HeaderAttribute("Panels"), SerializeField]
        private UITransform rightPanelsParent;

        [SerializeField]
        private SettlementScreen_HeaderPanel headerPanel;

        [SerializeField]
        private SettlementScreen_EvolveToCityPanel evolveToCityPanel;

        [SerializeField]
        private SettlementScreen_ForeignOwnerPanel foreignOwnerPanel;

        [SerializeField]
        private SettlementScreen_ConstructionQueuePanel constructionQueuePanel;

        [SerializeField]
        private SettlementScreen_AvailableConstructionsPanel availableConstructionsPanel;

        [SerializeField]
        private SettlementScreen_CompletedConstructiblesPanel completedConstructiblesPanel;

        [SerializeField]
        private SettlementScreen_DebugPanel debugPanel;

        /// <summary>
        /// Filled in PostLoad in a fixed order. Index 4 is the available constructions panel and
        /// index 5 is the completed constructibles panel, and the toggle code addresses them by
        /// those numbers.
        /// </summary>
        [NonSerialized]
        private ISettlementScreenPanel[] settlementScreenPanels;

        [SerializeField]
        private UITransform settlementToggles;

        [SerializeField]
        private UIToggle availableConstructionsToggle;

        /// <summary>
        /// Each background's top-right corner radius follows whether the completed constructibles
        /// toggle is visible; see RefreshToggles.
        /// </summary>
        [SerializeField]
        private UISquircleImage[] availableConstructionsToggleBackgrounds;

        /// <summary>
        /// Used as the top-right radius of the available-constructions toggle backgrounds while the
        /// completed constructibles toggle is shown; otherwise the radius is 0.
        /// </summary>
        [SerializeField]
        private float settlementToggleCornerRadius = 8.0f;

        [SerializeField]
        private UIToggle completedConstructiblesToggle;

        [SerializeField]
        private UILabel completedConstructiblesLabel;

        [HeaderAttribute("Population Management"), SerializeField]
        private PrefabReference populationManagementPanelPrefab;

        [SerializeField]
        private UITransform populationManagementParent;

        /// <summary>
        /// Instantiated from the prefab under populationManagementParent the first time PostLoad
        /// runs, then reused.
        /// </summary>
        [NonSerialized]
        private PopulationManagementPanel populationManagementPanel;

        [HeaderAttribute("Audio"), SerializeField]
        private AudioEventHandleReference buyoutAudioHandle;

        [SerializeField]
        private AudioEventHandleReference addToQueueAudioHandle;

        [SerializeField]
        private AudioEventHandleReference availableExtensionClickAudioHandle;

        #endregion

        #region Fields

        /// <summary>
        /// Starts unbound, so the first Refresh before any show sees a mismatch and takes the
        /// hide/show path.
        /// </summary>
        private LastSelectedSettlementInfo lastSelectedSettlementInfo = LastSelectedSettlementInfo.Invalid;

        /// <summary>
        /// The same two input-symbol getters are passed to every
        /// UserInstructionWindow.ShowForCursor call below.
        /// </summary>
        private static readonly UserInstructionWindow.SymbolGetter[] SymbolGetter = new UserInstructionWindow.SymbolGetter[]
        {
            InputUtils.GetActivateOrSelectSymbol,
            InputUtils.GetCancelOrExitSymbol,
        };

        #endregion

        #region ISettlementScreen

        /// <summary>
        /// Returns the field by reference, so panels calling through the interface read and write
        /// this struct in place instead of getting a copy.
        /// </summary>
        ref LastSelectedSettlementInfo ISettlementScreen.LastSelectedSettlementInfo
        {
            get
            {
                return ref this.lastSelectedSettlementInfo;
            }
        }

        /// <summary>
        /// Derived from the top and bottom anchors of rightPanelsParent, so panels can size
        /// themselves against the space that parent gives them.
        /// </summary>
        float ISettlementScreen.MaximumHeight
        {
            get
            {
                return PositioningUtils.GetRightSelectionWindowMaximumHeight(this.rightPanelsParent.TopAnchor, this.rightPanelsParent.BottomAnchor);
            }
        }

        UITransform ISettlementScreen.RightPanelsParent
        {
            get
            {
                return this.rightPanelsParent;
            }
        }

        bool ISettlementScreen.AvailableConstructionsToggleState
        {
            get
            {
                return this.availableConstructionsToggle.State;
            }
        }

        bool ISettlementScreen.CompletedConstructiblesToggleState
        {
            get
            {
                return this.completedConstructiblesToggle.State;
            }
        }

        /// <summary>
        /// Go to the next (or previous) settlement and zoom on it.
        /// </summary>
        /// <param name="delta">Distance to maintain between the current and new settlement in the list of player's settlements.</param>
        public void PickAndZoomToNextSettlement(int delta)
        {
            // Only a settlement cursor carries a current settlement; any other cursor, or none,
            // falls back to selecting the first settlement of the local empire.
            SettlementCursor presentationCursor = Presentation.PresentationCursorController.CurrentCursor as SettlementCursor;
            if (presentationCursor == null)
            {
                SelectFirstSettlement();
                return;
            }

            // If the cursor's settlement is not in the list, IndexOf returns -1. With delta 1 the
            // next index is then 0, and with delta -1 it is -2, which wraps to the last
            // settlement.
            SimulationEntityGUID[] sortedGUIDs = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedSettlementGUIDs;
            int currentIndex = Array.IndexOf(sortedGUIDs, presentationCursor.SettlementGUID);
            // Counts only valid GUIDs within the used length. Wrap-around therefore happens at the
            // last valid entry, not at the array's capacity.
            int sortedListOfSettlementLimit = 0;
            for (int index = 0; index < Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedSettlementGUIDsLength; index++)
            {
                if (sortedGUIDs[index].IsValid)
                {
                    sortedListOfSettlementLimit++;
                }
            }

            // Worked example with 3 valid settlements: from index 2 with delta 1 the result is 3,
            // which is not below 3, so it wraps to 0; from index 0 with delta -1 the result is -1,
            // which wraps to 2.
            int nextIndex = currentIndex + delta;
            
            // Wrap around the list of settlements
            if (nextIndex < 0)
            {
                nextIndex = sortedListOfSettlementLimit - 1;
            }
            else if (nextIndex >= sortedListOfSettlementLimit)
            {
                nextIndex = 0;
            }

            // Moves the existing cursor to the new settlement instead of creating a new cursor.
            presentationCursor.ChangeCity(sortedGUIDs[nextIndex]);

            // Camera focus
            if (!Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement((ulong)sortedGUIDs[nextIndex], out int settlementIndex))
            {
                // The cursor has already changed by this point, so only the camera move is
                // skipped.
                Diagnostics.LogError("Couldn't find index for settlement with GUID " + sortedGUIDs[nextIndex].ToString());
                return;
            }

            // Passes (0.5, 0.5) as the screen position and keeps the controller's current
            // ZoomRatio, so the zoom level does not change while the camera moves.
            Vector2 screenPosition = new Vector2(0.5f, 0.5f);
            WorldPosition worldPosition = new WorldPosition(Snapshots.GameSnapshot.PresentationData.SettlementInfo[settlementIndex].TileIndex);

            Presentation.PresentationCameraController.FocusCameraAt(worldPosition, screenPosition, Presentation.PresentationCameraController.ZoomRatio, 1f);
        }
        #region Callbacks

        // UI Callbacks
        void ISettlementScreen.OnAvailableConstructibleClicked(ref AvailableConstructionInfo availableConstructionInfo, ActionType buyoutActionType)
        {
            // Every path starts by switching to a settlement cursor on the last bound settlement,
            // whatever the cursor was before.
            Presentation.PresentationCursorController.ChangeToSettlementCursor(this.lastSelectedSettlementInfo.LastSelectedSettlementGUID);

            Order order = null;

            // God mode comes before the action type: in this branch the constructible is completed
            // at once whatever buyoutActionType is, and no audio is posted.
            if (GodMode.Enabled)
            {
                // Empire-wide participation definitions complete the empire-wide construction,
                // found by its referenced name. All other definitions complete the constructible
                // in this settlement with an invalid world position.
                EmpireWideConstructionParticipationDefinition ewcDefinition = Utils.GameUtils.GetConstructibleDefinition(availableConstructionInfo.ConstructibleDefinitionName) as EmpireWideConstructionParticipationDefinition;
                if (ewcDefinition != null)
                {
                    order = new OrderCompleteEmpireWideConstruction()
                    {
                        EmpireWideConstructionName = ewcDefinition.EmpireWideConstructionReference.ElementName
                    };
                }
                else
                {
                    order = new OrderCompleteAvailableConstruction()
                    {
                        SettlementGUID = this.lastSelectedSettlementInfo.LastSelectedSettlementGUID,
                        ConstructibleName = availableConstructionInfo.ConstructibleDefinitionName,
                        WorldPosition = Cyrotor.Mercury.WorldPosition.Invalid,
                    };
                }
            }
            else if (buyoutActionType == ActionType.Enqueue)
            {
                // Enqueue always appends at the end of the queue and plays the add-to-queue sound
                // instead of the buyout sound.
                order = new OrderEnqueueConstructible()
                {
                    SettlementGUID = this.lastSelectedSettlementInfo.LastSelectedSettlementGUID,
                    ConstructibleName = availableConstructionInfo.ConstructibleDefinitionName,
                    EnqueuePosition = EnqueuePosition.End,
                };
                UIServiceAccessManager.AudioService.Post2DEvent(this.addToQueueAudioHandle.Value);
            }
            else
            {
                // The three buyout kinds differ only in order type and currency: money, luxury, or
                // the separate population order. Each uses an invalid world position, so no map
                // tile is chosen here.
                switch(buyoutActionType)
                {
                    // classic buyout
                    case ActionType.BuyDefinition:
                        order = new OrderBuyoutAvailableConstruction()
                        {
                            SettlementGUID = this.lastSelectedSettlementInfo.LastSelectedSettlementGUID,
                            ConstructibleName = availableConstructionInfo.ConstructibleDefinitionName,
                            WorldPosition = Cyrotor.Mercury.WorldPosition.Invalid,
                            CurrencyType = OrderBuyoutAvailableConstruction.CurrencyTypes.Money,
                        };
                        break;
                    // buyout with luxuries
                    case ActionType.BuyWithLuxuryDefinition:
                        order = new OrderBuyoutAvailableConstruction()
                        {
                            SettlementGUID = this.lastSelectedSettlementInfo.LastSelectedSettlementGUID,
                            ConstructibleName = availableConstructionInfo.ConstructibleDefinitionName,
                            WorldPosition = Cyrotor.Mercury.WorldPosition.Invalid,
                            CurrencyType = OrderBuyoutAvailableConstruction.CurrencyTypes.Luxury,
                        };
                        break;
                    case ActionType.BuyoutWithPopulation:
                        order = new OrderBuyoutAvailableConstructionWithPopulation()
                        {
                            SettlementGUID = this.lastSelectedSettlementInfo.LastSelectedSettlementGUID,
                            ConstructibleName = availableConstructionInfo.ConstructibleDefinitionName,
                            WorldPosition = Cyrotor.Mercury.WorldPosition.Invalid,
                        };
                        break;
                    default:
                        // An unknown action type leaves order at null, yet the buyout sound and
                        // PostOrder below still run.
                        Diagnostics.LogError("Unhandled BuyoutActionType");
                        break;
                }

                // One buyout sound covers every buyout kind, and is posted after the switch.
                UIServiceAccessManager.AudioService.Post2DEvent(this.buyoutAudioHandle.Value);
            }

            // The single place where the chosen order is handed to the sandbox; the God-mode,
            // enqueue and buyout branches all end here.
            SandboxManager.PostOrder(order);
        }

        void ISettlementScreen.OnAvailableExtensionClicked(ref AvailableConstructionInfo availableConstructionInfo, ActionType buyoutActionType)
        {
            // Train stations and other extensions both need a tile picked on the map, so this
            // posts no order. It only switches to the matching placement cursor, which receives
            // the action type.
            if (availableConstructionInfo.IsTrainStation)
            {
                Presentation.PresentationCursorController.ChangeToTrainStationPlacementCursor(this.lastSelectedSettlementInfo.LastSelectedSettlementGUID, availableConstructionInfo.ConstructibleDefinitionName, buyoutActionType);

            }
            else
            {
                Presentation.PresentationCursorController.ChangeToDistrictPlacementCursor(this.lastSelectedSettlementInfo.LastSelectedSettlementGUID, availableConstructionInfo.ConstructibleDefinitionName, buyoutActionType);
            }

            // Buyout actions show a title with two arguments, the localized name and the formatted
            // costs for this action type. Enqueue shows a title with the name only.
            if(buyoutActionType != ActionType.Enqueue)
            {
                string formattedBuyoutCosts = Utils.GameUtils.Settlement.GetFormattedBuyoutCosts(ref availableConstructionInfo, buyoutActionType, false);
                UserInstructionWindow.ShowForCursor("%UserInstructionDistrictBuyoutTitle", new string[] { Utils.DataUtils.GetLocalizedTitle(availableConstructionInfo.ConstructibleDefinitionName), formattedBuyoutCosts }, SymbolGetter);
            }
            else
            { 
                UserInstructionWindow.ShowForCursor("%UserInstructionDistrictTitle", new string[] { Utils.DataUtils.GetLocalizedTitle(availableConstructionInfo.ConstructibleDefinitionName) }, SymbolGetter);
            }

            UIServiceAccessManager.AudioService.Post2DEvent(this.availableExtensionClickAudioHandle.Value);
        }

        void ISettlementScreen.OnEmpireWideConstructionClicked(ref AvailableConstructionInfo availableConstructionInfo)
        {
            // The argument order differs from the other placement cursors: the definition name
            // comes first and the settlement GUID second.
            Presentation.PresentationCursorController.ChangeToEmpireWideConstructionPlacementCursor(availableConstructionInfo.ConstructibleDefinitionName, this.lastSelectedSettlementInfo.LastSelectedSettlementGUID);
            UserInstructionWindow.ShowForCursor("%UserInstructionEmpireWideDistrictTitle", new string[] { Utils.DataUtils.GetLocalizedTitle(availableConstructionInfo.ConstructibleDefinitionName) }, SymbolGetter);
        }

        void ISettlementScreen.OnConstructibleActionClicked(ref AvailableConstructionInfo availableConstructionInfo, ActionType buyoutActionType)
        {
            // Looked up by name with the typed getter. A null result, meaning no action definition
            // of that name, is logged and nothing else happens.
            ConstructibleActionDefinition constructibleActionDefinition = Utils.GameUtils.GetConstructibleDefinition<ConstructibleActionDefinition>(availableConstructionInfo.ConstructibleDefinitionName);
            if (constructibleActionDefinition == null)
            {
                Diagnostics.LogError($"ConstructibleDefinition '{availableConstructionInfo.ConstructibleDefinitionName}' is not a {nameof(ConstructibleActionDefinition)}.");
                return;
            }

            // Each action type picks its own placement cursor. Relocation's instruction window
            // takes the localized name as an argument, while ruin cleaning and terraformation pass
            // null arguments.
            switch(constructibleActionDefinition.ConstructibleActionType)
            {
                case ConstructibleActionTypes.Relocation:
                    Presentation.PresentationCursorController.ChangeToCampRelocationCursor(this.lastSelectedSettlementInfo.LastSelectedSettlementGUID, availableConstructionInfo.ConstructibleDefinitionName, buyoutActionType);
                    UserInstructionWindow.ShowForCursor("%UserInstructionDistrictTitle", new string[] { Utils.DataUtils.GetLocalizedTitle(availableConstructionInfo.ConstructibleDefinitionName) }, SymbolGetter);
                    break;
                case ConstructibleActionTypes.RuinClean:
                    Presentation.PresentationCursorController.ChangeToCleanRuinPlacementCursor(this.lastSelectedSettlementInfo.LastSelectedSettlementGUID, availableConstructionInfo.ConstructibleDefinitionName, buyoutActionType);
                    // No title arguments are passed here, unlike the district and relocation
                    // instructions.
                    UserInstructionWindow.ShowForCursor("%UserInstructionCleanRuinTitle", null, SymbolGetter);
                    break;
                case ConstructibleActionTypes.Terraformation:
                    Presentation.PresentationCursorController.ChangeToTerraformationPlacementCursor(this.lastSelectedSettlementInfo.LastSelectedSettlementGUID, availableConstructionInfo.ConstructibleDefinitionName, buyoutActionType);
                    UserInstructionWindow.ShowForCursor("%UserInstructionTerraformationTitle", null, SymbolGetter);
                    break;
                case ConstructibleActionTypes.None:
                    Diagnostics.LogError($"{nameof(ConstructibleActionDefinition)} '{availableConstructionInfo.ConstructibleDefinitionName}' has it's ConstructibleActionType set to None. This is not valid !");
                    break;
                default:
                    Diagnostics.LogError($"{nameof(ConstructibleActionTypes)} value '{constructibleActionDefinition.ConstructibleActionType}' is not handled. Please handle it.");
                    break;
            }
        }
        #endregion

        #endregion

        #region Properties

        public SettlementScreen_AvailableConstructionsPanel AvailableConstructionsPanel
        {
            get
            {
                return availableConstructionsPanel;
            }
        }

        #endregion

        #region GameWindow

        /// <summary>
        /// Returns true when this window consumes the event. Events already caught by someone else
        /// are ignored and reported as not consumed.
        /// </summary>
        public override bool CatchInputEvent(ref InputEvent inputEvent)
        {
            // If already catched: do nothing
            if (inputEvent.Catched)
            {
                return false;
            }

            // The header panel gets first chance at the event, before the exit handling and the
            // base window.
            if (this.headerPanel.CatchNextInputEvent(ref inputEvent))
            {
                return true;
            }
            
            // Exit is always consumed here. A placement cursor steps back one stage, and any other
            // cursor is replaced by the default cursor, which leaves the settlement selection.
            if(inputEvent.IsExitEvent())
            {
                if(Presentation.PresentationCursorController.CurrentCursor is BaseConstructiblePlacementCursor placementCursor)
                {
                    placementCursor.Back();
                }
                else
                {
                    Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
                }

                return true;
            }

            return base.CatchInputEvent(ref inputEvent);
        }

        public override void OnLocalEmpireChange(int localEmpireIndex)
        {
            base.OnLocalEmpireChange(localEmpireIndex);

            // After a change of local empire the ownership checks in Refresh can give a different
            // result, so Dirtyfy is called.
            this.Dirtyfy();
        }

        public override System.Collections.IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            // Started after the base coroutine has finished, with the population panel first and
            // then every panel in array order. This relies on PostLoad having filled the array.
            this.populationManagementPanel.OnPresentationStarted();
            for (int i = 0, length = this.settlementScreenPanels.Length; i < length; i++)
            {
                this.settlementScreenPanels[i].OnPresentationStarted();
            }

            // Every change to the settlement cursor data calls Dirtyfy; this is what drives
            // Refresh when the selection or its data changes.
            Snapshots.SettlementCursorSnapshot.PresentationDataChanged += this.Dirtyfy;

            GodMode.Toggled += GodMode_Toggled;
        }

        public override void OnPresentationShuttingDown()
        {
            // Unsubscribes in the reverse order of OnPresentationStarted, so no handler stays
            // attached to the static events after shutdown.
            GodMode.Toggled -= GodMode_Toggled;

            Snapshots.SettlementCursorSnapshot.PresentationDataChanged -= this.Dirtyfy;

            // Resetting the selection here means the first Refresh of the next presentation sees a
            // mismatch and rebuilds the window.
            this.lastSelectedSettlementInfo.Unbind();
            for (int i = 0, length = this.settlementScreenPanels.Length; i < length; i++)
            {
                this.settlementScreenPanels[i].OnPresentationShuttingDown();
            }

            base.OnPresentationShuttingDown();
        }

        protected override void Load()
        {
            // Both toggles are loaded before base.Load and before their Switch events are
            // subscribed.
            this.availableConstructionsToggle.LoadIfNecessary();
            this.completedConstructiblesToggle.LoadIfNecessary();
            base.Load();

            // Bindings
            this.availableConstructionsToggle.Switch += this.AvailableConstructionsToggle_Switch;
            // Each subscription here is removed in Unload, keeping one handler per toggle across
            // load cycles.
            this.completedConstructiblesToggle.Switch += this.CompletedConstructiblesToggle_Switch;
        }

        protected override void Unload()
        {
            // Bindings
            this.availableConstructionsToggle.Switch -= this.AvailableConstructionsToggle_Switch;
            // Unsubscribed before base.Unload, mirroring Load, where they were subscribed after
            // base.Load.
            this.completedConstructiblesToggle.Switch -= this.CompletedConstructiblesToggle_Switch;

            base.Unload();
        }

        protected override IEnumerator PostLoad()
        {
            yield return base.PostLoad();

            // The null check keeps a second PostLoad from creating a duplicate panel under
            // populationManagementParent.
            if(this.populationManagementPanel == null)
            {
                this.populationManagementPanel = this.populationManagementParent.InstantiateChild(this.populationManagementPanelPrefab.Transform, "_PopulationManagementPanel").GetComponent<PopulationManagementPanel>();
            }    
            this.populationManagementPanel.PostLoad();


            // Array.Resize creates the array on the first call, since the field starts as null,
            // and keeps its length on later calls. The slots are then overwritten in the order
            // that indices 4 and 5 depend on.
            int settlementScreenPanelCount = 7;

            Array.Resize(ref this.settlementScreenPanels, settlementScreenPanelCount);
            this.settlementScreenPanels[0] = this.headerPanel;
            this.settlementScreenPanels[1] = this.evolveToCityPanel;
            this.settlementScreenPanels[2] = this.foreignOwnerPanel;
            this.settlementScreenPanels[3] = this.constructionQueuePanel;
            this.settlementScreenPanels[4] = this.availableConstructionsPanel;
            this.settlementScreenPanels[5] = this.completedConstructiblesPanel;
            this.settlementScreenPanels[6] = this.debugPanel;
            // Each panel gets this screen as its ISettlementScreen, which is how panels reach the
            // callbacks and shared state above.
            for (int index = 0; index < settlementScreenPanelCount; index++)
            {
                this.settlementScreenPanels[index].PostLoad(this);
            }
        }

        protected override void PreUnload()
        {
            this.populationManagementPanel.PreUnload();

            for (int i = 0, length = this.settlementScreenPanels.Length; i < length; i++)
            {
                this.settlementScreenPanels[i].PreUnload();
            }

            base.PreUnload();
        }

        protected override bool IsReadyForShowing()
        {
            if (!base.IsReadyForShowing())
            {
                return false;
            }

            // Both snapshots must have been refreshed since the presentation started; otherwise
            // OnBeginShow and Refresh would read data that has not been filled yet.
            if (!Snapshots.SettlementCursorSnapshot.HasBeenRefreshedSinceStarted)
            {
                return false;
            }

            if (!Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set all components visible
        /// </summary>
        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            SettlementCursorSnapshot.Data settlementData = Snapshots.SettlementCursorSnapshot.PresentationData;
            // Minor-faction settlements are never shown: the window is hidden again at once,
            // before any panel is bound.
            if (Utils.GameUtils.IsMinorEmpire(settlementData.EmpireIndex))
            {
                Diagnostics.LogWarning("Trying to show the SettlementScreen belonging to a MinorFaction#" + settlementData.EmpireIndex + ", this should not happen!");
                WindowsUtils.HideWindow(this, true);
                return;
            }

            // Reset to default state
            this.availableConstructionsToggle.State = true;
            // Each show starts on the available constructions tab with the completed tab off,
            // whatever was chosen the last time.
            this.completedConstructiblesToggle.State = false;

            // Set visibility
            for (int i = 0, length = this.settlementScreenPanels.Length; i < length; i++)
            {
                ISettlementScreenPanel panel = this.settlementScreenPanels[i];

                // Only panels that accept this settlement are bound and shown. The others keep
                // their visibility from the previous hide.
                if (panel.ShouldBeShown(settlementData))
                {
                    panel.Bind(settlementData);
                    panel.UpdateVisibility(true, instant);
                }
            }

            // Settlement toggles
            this.settlementToggles.UITransform.VisibleSelf = this.settlementScreenPanels[4].Shown || this.settlementScreenPanels[5].Shown;

            // Records the bound GUID and owner. Refresh compares against them to detect a change
            // of selection.
            this.lastSelectedSettlementInfo.Bind(settlementData);

            SettingUtils.SetCallbackActivateDragDropMovementByClick(this.Dirtyfy);
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);

            // The population panel is hidden here but is not in the panel array, so it is handled
            // separately from the loop below.
            this.populationManagementPanel.Hide(instant);

            // Set visibility
            for (int i = 0, length = this.settlementScreenPanels.Length; i < length; i++)
            {
                ISettlementScreenPanel panel = this.settlementScreenPanels[i];

                // Every panel is hidden, including ones that were never shown, but none is unbound
                // yet; unbinding waits for OnEndHide.
                panel.UpdateVisibility(false, instant);
            }

            SettingUtils.UnsetCallbackActivateDragDropMovementByClick(this.Dirtyfy);
        }

        protected override void OnEndHide(bool instant)
        {
            // Unbinding after the hide has finished keeps panel data bound while a non-instant
            // hide is still running.
            for (int i = 0, length = this.settlementScreenPanels.Length; i < length; i++)
            {
                this.settlementScreenPanels[i].Unbind();
            }

            base.OnEndHide(instant);
        }

        protected override void Refresh()
        {
            base.Refresh();

            // Find information about the settlement the user is currently looking at
            SettlementCursorSnapshot.Data settlementData = Snapshots.SettlementCursorSnapshot.PresentationData;

            // Special case: if the selected settlement has changed, lookup for another city. Or hide the window if no city was found
            if (this.lastSelectedSettlementInfo.LastSelectedSettlementGUID != settlementData.SettlementGUID ||
                this.lastSelectedSettlementInfo.LastOwnerEmpireIndex != settlementData.EmpireIndex)
            {
                // When the selection or owner changed, the window hides, passing showWindow as the
                // second argument, and re-shows only if the settlement is not minor-owned.
                // Re-showing runs OnBeginShow, which rebinds every panel and the selection record.
                bool showWindow = !settlementData.IsOwnedByMinorFaction();
                WindowsUtils.HideWindow(this, showWindow);

                if (showWindow)
                {
                    WindowsUtils.ShowWindow(this, true);
                }

                return;
            }

            // Reached only when the bound settlement and owner still match the snapshot, so the
            // panels are brought up to date in place.
            this.RefreshPanels(settlementData);

            bool isSettlementCity = settlementData.SettlementStatus == SettlementStatuses.City;
            // Ownership is decided by comparing the settlement's empire index with the local
            // empire's index in the game snapshot.
            bool hasLocalEmpireControlThisSettlement = settlementData.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            this.RefreshToggles(settlementData, isSettlementCity, hasLocalEmpireControlThisSettlement);

            // Update population management panel
            {
                // Population management needs local ownership and a City or Colony status. Any
                // other status, or a foreign owner, hides it.
                bool showPopulationManagementPanel = hasLocalEmpireControlThisSettlement && (isSettlementCity || settlementData.SettlementStatus == SettlementStatuses.Colony);
                // The second argument is the negation of the first, so it is true only when
                // hiding.
                populationManagementPanel.UpdateVisibility(showPopulationManagementPanel, !showPopulationManagementPanel);

                if(showPopulationManagementPanel)
                {
                    populationManagementPanel.Refresh();
                }
            }

            // The status is stored only after panels and toggles have been refreshed.
            this.lastSelectedSettlementInfo.Refresh(settlementData);
        }
        #endregion

        #region Shortcuts
        [PresentationShortcut(PresentationGameShortcut.ShortcutNextSettlement, "Presentation.Game.{0}")]
        private static void ShortcutNextSettlement()
        {
            // Both shortcuts are static and look the window up each time. Cycling needs the window
            // to be shown; otherwise they fall back to the first settlement.
            SettlementScreen settlementScreen = WindowsUtils.GetWindow<SettlementScreen>();
            if (settlementScreen.Shown)
            {
                settlementScreen.PickAndZoomToNextSettlement(1);
                // Plays the header button's click sound, so the shortcut sounds the same as
                // pressing the button.
                settlementScreen.headerPanel.NextSettlementButton.TryTriggerAudioEvent(InteractivityEventIdentifiers.LeftClick);
            }
            else
            {
                // While the window is hidden, next and previous both select the first settlement
                // in the sorted list.
                SelectFirstSettlement();
            }
        }

        [PresentationShortcut(PresentationGameShortcut.ShortcutPreviousSettlement, "Presentation.Game.{0}")]
        private static void ShortcutPreviousSettlement()
        {
            SettlementScreen settlementScreen = WindowsUtils.GetWindow<SettlementScreen>();
            if (settlementScreen.Shown)
            {
                settlementScreen.PickAndZoomToNextSettlement(-1);
                settlementScreen.headerPanel.PreviousSettlementButton.TryTriggerAudioEvent(InteractivityEventIdentifiers.LeftClick);
            }
            else
            {
                SelectFirstSettlement();
            }
        }

        private static void SelectFirstSettlement()
        {
            if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedSettlementGUIDsLength > 0)
            {
                // Takes entry 0 of the sorted list whenever the used length is positive.
                SimulationEntityGUID settlementGUID = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.SortedSettlementGUIDs[0];
                Presentation.PresentationCursorController.ChangeToSettlementCursor(settlementGUID);

                // Focus on corresponding city
                if (Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement((ulong)settlementGUID, out int settlementIndex))
                {
                    // Read by reference from the backing data array. The camera is centered on the
                    // tile without the zoom argument that PickAndZoomToNextSettlement passes.
                    ref SettlementInfo settlement = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementIndex];
                    Presentation.PresentationCameraController.CenterCameraAt(settlement.TileIndex);
                }
            }
        }
        #endregion

        #region Refresh
        private void RefreshPanels(SettlementCursorSnapshot.Data settlementData)
        {
            for (int i = 0, length = this.settlementScreenPanels.Length; i < length; i++)
            {
                ISettlementScreenPanel panel = this.settlementScreenPanels[i];

                // Bind and Unbind run only when a panel's shown state changes, so a panel that
                // stays visible is not rebound on every refresh.
                bool panelShouldBeShown = panel.ShouldBeShown(settlementData);
                if (panelShouldBeShown != panel.Shown)
                {
                    if (panelShouldBeShown)
                    {
                        panel.Bind(settlementData);
                    }
                    else
                    {
                        panel.Unbind();
                    }
                }

                // Visibility is set on every refresh and is never instant, so changes here
                // animate.
                panel.UpdateVisibility(panelShouldBeShown, false);
                
                if (panelShouldBeShown)
                {
                    // Only visible panels get Dirtyfy, so hidden panels skip their own refresh.
                    panel.Dirtyfy();
                }
            }
        }

        private void RefreshToggles(SettlementCursorSnapshot.Data settlementData, bool isCity, bool isOwnedByLocalEmpire)
        {
            // Refresh Available Constructions / Extensions / (Empire-Wide Constructions) / Completed Constructibles Toggle
            this.settlementToggles.UITransform.VisibleSelf = this.settlementScreenPanels[4].Shown || this.settlementScreenPanels[5].Shown;

            // A null improvements collection counts as zero built improvements.
            int completedConstructiblesCount = settlementData.AllBuiltImprovements?.Count ?? 0;
            // The completed tab exists only for cities owned by the local empire. It stays visible
            // with zero items but is not interactive then.
            bool showCompletedConstructiblesToggle = isCity && isOwnedByLocalEmpire;
            this.completedConstructiblesToggle.UITransform.VisibleSelf = showCompletedConstructiblesToggle;
            if(showCompletedConstructiblesToggle)
            {
                // Interactivity is updated only while the toggle is visible; a hidden toggle keeps
                // whatever value it had before.
                this.completedConstructiblesToggle.UITransform.InteractiveSelf = completedConstructiblesCount > 0;
            }

            if (this.settlementToggles.UITransform.VisibleSelf)
            {
                // The count label is updated only while the toggle strip is visible, and is hidden
                // when the count is zero.
                this.completedConstructiblesLabel.UITransform.VisibleSelf = completedConstructiblesCount > 0;

                if (this.completedConstructiblesLabel.UITransform.VisibleSelf)
                {
                    // Example: with 3 built improvements the label reads "(" + FormatAmount(3) +
                    // ")".
                    this.completedConstructiblesLabel.Text = "(" + Utils.FormatUtils.FormatAmount(completedConstructiblesCount) + ")";
                }
            }

            for (int i = 0, length = this.availableConstructionsToggleBackgrounds?.Length ?? 0; i < length; i++)
            {
                // A missing backgrounds array counts as empty. Each background's top-right corner
                // is rounded with settlementToggleCornerRadius only while the completed tab is
                // shown, and is square otherwise.
                this.availableConstructionsToggleBackgrounds[i].TopRightRadius = showCompletedConstructiblesToggle ? this.settlementToggleCornerRadius : 0.0f;
            }
        }
        #endregion

        #region Callbacks
        /// <summary>
        /// Calls Dirtyfy, since the God-mode branch in OnAvailableConstructibleClicked changes
        /// which orders clicks produce.
        /// </summary>
        private void GodMode_Toggled(bool toggled)
        {
            this.Dirtyfy();
        }

        /// <summary>
        /// Called upon toggling the 'available constructions' toggle.
        /// Shows the available constructions panel and hides the completed constructibles panel.
        /// </summary>
        private void AvailableConstructionsToggle_Switch(IUIToggle toggle, bool state)
        {
            // Runs on every Switch event whatever the state argument is. Panel 5 is hidden
            // instantly and unbound before panel 4 is bound and shown with animation.
            this.settlementScreenPanels[5].UpdateVisibility(false, true);
            this.settlementScreenPanels[5].Unbind();

            this.settlementScreenPanels[4].Bind(Snapshots.SettlementCursorSnapshot.PresentationData);
            this.settlementScreenPanels[4].UpdateVisibility(true, false);

            // Keeps the two tabs exclusive by clearing the other toggle.
            this.completedConstructiblesToggle.State = false;
        }

        /// <summary>
        /// Called upon toggling the 'completed constructibles' toggle.
        /// Shows the completed constructibles panel and hides the available constructions panel.
        /// </summary>
        private void CompletedConstructiblesToggle_Switch(IUIToggle toggle, bool state)
        {
            // Mirror of the handler above with panels 4 and 5 swapped.
            this.settlementScreenPanels[4].UpdateVisibility(false, true);
            this.settlementScreenPanels[4].Unbind();

            this.settlementScreenPanels[5].Bind(Snapshots.SettlementCursorSnapshot.PresentationData);
            this.settlementScreenPanels[5].UpdateVisibility(true, false);

            // Clears the available constructions toggle, so only one tab is on at a time.
            this.availableConstructionsToggle.State = false;
        }
        #endregion
    }
}

/*
 * Runs the game side of a session: saving and loading through storage containers, gameplay
 * settings kept in the application registry, storage containers registered from local folders,
 * conversion of old save files, and scenario-specific database edits. DoBindServices first waits
 * for the storage management service, then registers this one instance under five service
 * interfaces. DoStart loads the settings, registers the local containers, and converts legacy
 * saves in that order. OnGameChange tracks the current game. It applies a scenario's database
 * edits when a game starts and rolls them back when the game is erased. LateUpdate turns an
 * exception left by the sandbox thread into a switch back to the out-of-game runtime state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using static Cyrotor.Diagnostics;
using Cyrotor.Framework;
using static Cyrotor.Framework.Application;
using Cyrotor.Framework.Asset;
using static Cyrotor.Framework.Databases;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Framework.Storage;
using Cyrotor.Framework.Storage.LocalDrive;
using Cyrotor.Framework.Storage.Exceptions;
using Cyrotor.Mercury.Automation;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Serialization;
using UnityEngine;

namespace Cyrotor.Mercury.Game
{
    using Object = UnityEngine.Object;
    using Path = System.IO.Path;

    /// <summary>
    /// One instance serves as the game, serialization, scenario, gameplay-settings and container
    /// service; DoBindServices adds it to Services under each of those interfaces.
    /// </summary>
    internal class GameManager :
        Framework.Game.GameManager,
        IGameContainerService,
        IGameScenarioService,
        IGameSerializationService,
        IGameplaySettingsService,
        IGameService
    {
        /// <summary>
        /// The event starts with an empty delegate, so the GameSaveDescriptor setter can raise it
        /// without a null check even when nobody has subscribed.
        /// </summary>
        public event EventHandler<GameSaveDescriptor> GameSaveDescriptorChange = delegate { };

        #region Containers

        /// <summary>
        /// Each source of storage containers gets its own category by adding a suffix to this base,
        /// for example the base followed by "::Scenario". This keeps containers with the same file
        /// name in different folders apart.
        /// </summary>
        private const string StorageContainerCategory = "Cyrotor.Mercury.Game.GameManager";
        private const string AutoStartStorageContainerCategory = StorageContainerCategory + "::AutoStart";
        private const string ScenarioStorageContainerCategory = StorageContainerCategory + "::Scenario";
        private const string AutomationStorageContainerCategory = StorageContainerCategory + "::Automation";
        private const string InitialStorageContainerCategory = StorageContainerCategory + "::Initial";

        #endregion


        /// <summary>
        /// Created on first use by Duplicate and then reused for every later clone.
        /// </summary>
        private Func<object, object> cloneDelegate;

        #region Save and Load
        
        private const string XmlExtension = ".xml";
        private const string BinaryExtension = ".bin";

        /// <summary>
        /// Chosen from the registry in OnManagerStarted and passed to every RequestSave built by
        /// SaveGame.
        /// </summary>
        private SerializationFormat serializationFormat;
        private GameSaveDescriptor gameSaveDescriptor;

        /// <summary>
        /// Gets or sets the game save descriptor.
        /// </summary>
        public GameSaveDescriptor GameSaveDescriptor
        {
            get { return this.gameSaveDescriptor; }
            // Assigning always raises GameSaveDescriptorChange, even when the new descriptor is
            // the same reference as the old one.
            set
            {
                this.gameSaveDescriptor = value;
                GameSaveDescriptorChange(this, gameSaveDescriptor);
            }
        }

        public SerializationFormat SerializationFormat
        {
            get { return this.serializationFormat; }
            set { this.serializationFormat = value; }
        }

        /// <summary>
        /// Only checks that a container with this title exists in the storage management service;
        /// the container's contents are not read or validated.
        /// </summary>
        public bool SaveExists(string title)
        {
            var storageManagementService = Services.GetService<IStorageManagementService>();
            return storageManagementService.StorageContainerExists(title);
        }

        /// <summary>
        /// Delete a save, returns true if the deletion succeeded, false otherwise.
        /// </summary>
        public bool DeleteSave(string title)
        {
            var storageManagementService = Services.GetService<IStorageManagementService>();
            // The deletion is waited on synchronously, so the caller blocks until it finishes; any
            // exception is logged and reported as false instead of being thrown.
            try
            {
                storageManagementService.DeleteStorageContainer(title).WaitForCompletion();
                return true;
            }
            catch (Exception exception)
            {
                Diagnostics.LogException(exception);
            }

            return false;
        }

        /// <summary>
        /// Enumerates all game save files available on the system.
        /// </summary>
        /// <returns>The list of all available game save files.</returns>
        public IEnumerable<GameSaveDescriptor> EnumerateGameSaveDescriptors()
        {
            // This is a lazy iterator: each container is opened and its descriptor read only as
            // the caller advances, and containers whose descriptor cannot be read (null) are
            // skipped.
            IEnumerable<StorageContainerInfo> containerInfos = Services.GetService<IStorageManagementService>().Enumerate();
            foreach (StorageContainerInfo containerInfo in containerInfos)
            {
                GameSaveDescriptor gameSaveDescriptor = RetrieveGameSaveDescriptorFromSave(containerInfo);
                if (gameSaveDescriptor != null)
                {
                    // The serialization-tolerance filter only applies when the build accessibility
                    // is Experimental or higher; in lower builds every readable descriptor is
                    // yielded whatever its tolerance level.
                    if (Cyrotor.Framework.Application.Version.Accessibility >= Accessibility.Experimental)
                    {
                        // Discard invalid save file(s).
                        if (gameSaveDescriptor.Version.SerializationToleranceLevel != Cyrotor.Framework.Application.Version.SerializationToleranceLevel)
                            continue;
                    }

                    yield return gameSaveDescriptor;
                }
            }
        }

        public IEnumerable<GameSaveFile> EnumerateGameSaveFiles()
        {
            IEnumerable<StorageContainerInfo> containerInfos = Services.GetService<IStorageManagementService>().Enumerate();
            foreach (StorageContainerInfo containerInfo in containerInfos)
            {
                // Unlike EnumerateGameSaveDescriptors, this only checks the container metadata and
                // never opens the save, so it is cheaper and yields a file for every container
                // whose metadata is valid.
                GameSaveMetadata gameMetaData = new GameSaveMetadata(containerInfo);
                if (gameMetaData.IsValid)
                {
                    GameSaveFile gameSaveFile = new GameSaveFile();
                    gameSaveFile.StorageContainerInfo = gameMetaData.StorageContainerInfo;

                    yield return gameSaveFile;
                }
            }
        }

        /// <summary>
        /// Retreive the latest game save descriptor()
        /// </summary>
        public GameSaveDescriptor GetLatestValidGameSaveDescriptor()
        {
            // Containers with valid metadata are sorted newest first and opened one by one until a
            // descriptor both loads and passes the tolerance filter; any exception during
            // enumeration or sorting makes the method return null.
            IStorageManagementService storageManagementService = Services.GetService<IStorageManagementService>();
            try
            {
                IEnumerable<StorageContainerInfo> containerInfos = storageManagementService.Enumerate();

                List<GameSaveMetadata> metadataList = new List<GameSaveMetadata>();
                foreach (StorageContainerInfo containerInfo in containerInfos)
                {
                    GameSaveMetadata gameSaveMetadata = new GameSaveMetadata(containerInfo);
                    if(gameSaveMetadata.IsValid)
                    { 
                        metadataList.Add(gameSaveMetadata);
                    }
                }

                // The comparison is reversed (b against a) to sort in descending date order; for
                // saves at 10:00 and 12:00 the 12:00 save comes first.
                metadataList.Sort(
                    delegate (GameSaveMetadata a, GameSaveMetadata b)
                    {
                        return b.DateTime.CompareTo(a.DateTime);
                    }
                );

                // A newer save that fails to load, or has a different tolerance level in
                // Experimental-or-higher builds, is passed over in favour of the next older one.
                for (int i = 0; i < metadataList.Count; ++i)
                {
                    GameSaveDescriptor gameSaveDescriptor = RetrieveGameSaveDescriptorFromSave(metadataList[i].StorageContainerInfo);
                    if (gameSaveDescriptor != null)
                    {
                        if (Cyrotor.Framework.Application.Version.Accessibility >= Accessibility.Experimental)
                        {
                            // Discard invalid save file(s).
                            if (gameSaveDescriptor.Version.SerializationToleranceLevel != Cyrotor.Framework.Application.Version.SerializationToleranceLevel)
                                continue;
                        }

                        return gameSaveDescriptor;
                    }
                }
                // Reached when no container produced a usable descriptor, including when there are
                // no containers at all.
                return null;
            }
            catch
            {
            }
            return null;
        }

        AsyncOperation IGameSerializationService.QuickSave()
        {
            // Quick saves always go to the container titled "quick-save", so each quick save
            // replaces the previous one's container.
            return SaveGame("quick-save", default(GameSaveOptions));
        }

        bool IGameSerializationService.LoadLatestSave()
        {
            // Returns false without changing state when no save qualifies; otherwise true as soon
            // as the state change is posted, before any loading has happened.
            GameSaveDescriptor descriptor = GetLatestValidGameSaveDescriptor();
            if (descriptor == null)
                return false;

            _ = Cyrotor.Framework.Application.Version.Accessibility;
            var runtimeService = Services.GetService<IRuntimeService>();

            Diagnostics.Log("QuickLoad of save '{0}'...", descriptor.StorageContainerInfo.Name);
            // Loading is delegated to the runtime state machine: the descriptor is handed to
            // RuntimeState_OutGame as a parameter rather than being loaded here.
            runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), new RuntimeStateGameSaveDescriptorParameter(descriptor));
            return true;
        }

        public AsyncOperation SaveGame(string title, GameSaveOptions gameSaveOptions)
        {
            var storageManagementService = Cyrotor.Framework.Services.GetService<IStorageManagementService>();
            
            // The title is resolved to container info by the storage management service; the
            // overload below does all the work.
            var containerInfos = storageManagementService.GetStorageContainerInfo(title);
            
            return SaveGame(containerInfos, gameSaveOptions);
        }

        public AsyncOperation SaveGame(StorageContainerInfo storageContainerInfo, GameSaveOptions gameSaveOptions = default(GameSaveOptions))
        {
            // When a standard save cannot be performed, the player sees the capacity-exceeded
            // message and no save request is posted to the sandbox.
            if (SaveHelper.CanPerformStandardSave() == false)
            {
                MessageModalWindow.ShowMessage(new MessageModalWindow.Message
                {
                    Title = "%StorageContainerCapacityExceededTitle",
                    Description = "%StorageContainerCapacityExceededDescription",
                    Buttons = new[] { new MessageBoxButton.Data(MessageBox.Choice.Ok, null) }
                });
                // A new operation is returned in this case; no request or callback is attached to
                // it here.
                return new AsyncOperation();
            }

            var storageManagementService = Cyrotor.Framework.Services.GetService<IStorageManagementService>();
            // saveOperation is the single handle returned to the caller. It is closed only from
            // the callbacks below, once the sandbox request and then the save itself have finished
            // or failed.
            AsyncOperation saveOperation = new AsyncOperation();

            // The save runs as a request on the sandbox, using the current SerializationFormat.
            // Completion comes in two stages: first the request is processed, then its
            // SaveOperation reports the outcome of the write.
            var saveRequest = new RequestSave(storageContainerInfo, this.SerializationFormat);
            ((AsyncOperation)SandboxManager.PostAndTrackRequest(saveRequest)).UponCompletion(delegate
                            {
                                // Attached only after the request completes, so SaveOperation is
                                // read once the sandbox has processed the request.
                                saveRequest.SaveOperation.UponCompletion(delegate (RequestSave.AsyncResult asyncResult)
                                {
                                    var achievementsService = Services.GetService<Cyrotor.Framework.Achievements.IStatisticsAndAchievementsService>();
                                    // Each successful save adds 1 to the "SaveGame" statistic;
                                    // when no achievements service is registered this step is
                                    // skipped and the save still succeeds.
                                    achievementsService?.SetStatistic(new StaticString("SaveGame"), 1.0f, Cyrotor.Framework.Achievements.SetStatisticMode.AddToValue);
                                    
                                    saveOperation.Close();
                                }).UponException(delegate (Exception exception)
                                {
                                    // Running out of container space is shown to the player with
                                    // the same message as the up-front check; any other failure is
                                    // only logged.
                                    if (exception is StorageContainerCapacityExceededException)
                                    {
                                        MessageModalWindow.ShowMessage(new MessageModalWindow.Message
                                        {
                                            Title = "%StorageContainerCapacityExceededTitle",
                                            Description = "%StorageContainerCapacityExceededDescription",
                                            Buttons = new[] { new MessageBoxButton.Data(MessageBox.Choice.Ok, null) }
                                        });
                                    }
                                    else
                                    {
                                        Diagnostics.LogException(exception);
                                    }

                                    // In both failure branches the caller's operation ends with
                                    // the original exception, so waiting callers see the failure.
                                    saveOperation.Close(exception);
                                });
                            }).UponException(delegate (Exception exception)
                            {
                                // This branch covers failure of the sandbox request itself, before
                                // any save outcome exists.
                                Diagnostics.LogError("Save request has failed.");
                                saveOperation.Close(exception);
                            });
            return saveOperation;
        }

        /// <summary>
        /// Retreive a game save descriptor()
        /// </summary>
        public GameSaveDescriptor RetrieveGameSaveDescriptorFromSave(string title)
        {
            var storageManagementService = Services.GetService<IStorageManagementService>();
            // Resolves the title through the storage management service and then reads the
            // descriptor through the container-info overload.
            StorageContainerInfo storageContainerInfo = storageManagementService.GetStorageContainerInfo(title);
            return RetrieveGameSaveDescriptorFromSave(storageContainerInfo);
        }

        public GameSaveDescriptor RetrieveGameSaveDescriptorFromSave(StorageContainerInfo storageContainerInfo)
        {
            // Opens the container for reading, loads the descriptor together with the container
            // metadata, and closes the container, waiting synchronously at each step. Any failure
            // is logged and turns into null.
            GameSaveDescriptor gameSaveDescriptor = null;
            IStorageContainerReadHandle readHandle = null;
            try
            {
                var asyncOp = storageContainerInfo.OpenStorageContainerRead();
                asyncOp.WaitForCompletion();
                readHandle = asyncOp.Result;

                GameSaveMetadata saveMetadata = new GameSaveMetadata(storageContainerInfo);
                gameSaveDescriptor = SaveHelper.LoadGameSaveDescriptor(readHandle, saveMetadata);

                // Closing happens only after a successful load; a failure earlier in the block
                // skips straight to the catch.
                storageContainerInfo.CloseStorageContainer(readHandle).WaitForCompletion();
            }
            catch (Exception exception)
            {
                Diagnostics.LogException(exception);
                // A handle is present only if the open succeeded, so the container is aborted
                // rather than closed; if the open itself failed there is nothing to release.
                if (readHandle != null)
                {
                    storageContainerInfo.AbortStorageContainer(readHandle).WaitForCompletion();
                }
                gameSaveDescriptor = null;
            }

            return gameSaveDescriptor;
        }

        #endregion

        #region Gameplay Settings

        /// <summary>
        /// The field initializers are the values in use before LoadGameplaySettings runs. After it
        /// runs, each field holds the registry value or the default passed there, which is 1.0 for
        /// both camera speeds instead of the 0.7 set here.
        /// </summary>
        private float choreographyTimescaleValue;
        private int numberOfAutoSavesToKeepValue;
        private bool activateAutoSaveValue;
        private bool monoPawnModeValue;
        private bool linkEpicAccount;
        private bool activateGrid;
        private bool activateFims;
        private bool activateNextArmyFocusValue = true;
        private bool activateNarratorValue = true;
        private bool activateUnitVoicesValue = true;
        private int autoSaveFrequency = 1;
        private StaticString calendarDefinitionName = StaticString.Empty;
        private float edgePanningRate = 0.5f;
        private float cameraHorizontalSpeed = 0.7f;
        private float cameraVerticalSpeed = 0.7f;

        #region Choreography

        /// <summary>
        /// Choreography and mono-pawn settings use these literal registry paths; the other settings
        /// use keys from Registers.
        /// </summary>
        private static readonly string ChoreographyTimescalePath = "Settings/Gameplay/ChoreographyTimescale";
        private static readonly string ActivateNextArmyFocusPath = "Settings/Gameplay/ActivatenextArmyFocus";

        #endregion

        #region Mono Pawn Mode
        private static readonly string MonoPawnModePath = "Settings/Display/MonoPawnMode";
        #endregion

        #region Gameplay User Settings

        /// <summary>
        /// Every setter in this region writes to the registry only when the value actually changes,
        /// so assigning the current value again does not write anything.
        /// </summary>
        public bool ActivateAutoSave {
            get => activateAutoSaveValue;
            set
            {
                if (activateAutoSaveValue != value)
                {
                    activateAutoSaveValue = value;
                    Cyrotor.Framework.Application.Registry.SetValue(Registers.ActivateAutoSave, value);
                }
            }
        }

        public bool ActivateNarrator {
            get => activateNarratorValue;
            set
            {
                if (activateNarratorValue != value)
                {
                    activateNarratorValue = value;
                    Cyrotor.Framework.Application.Registry.SetValue(Registers.ActivateNarrator, value);
                }
            }
        }

        public bool ActivateUnitVoices {
            get => activateUnitVoicesValue;
            set
            {
                if (activateUnitVoicesValue != value)
                {
                    activateUnitVoicesValue = value;
                    Cyrotor.Framework.Application.Registry.SetValue(Registers.ActivateUnitVoices, value);
                }
            }
        }

        public int NumberOfAutoSavesToKeep {
            get => numberOfAutoSavesToKeepValue;
            set
            {
                if (numberOfAutoSavesToKeepValue != value)
                {
                    numberOfAutoSavesToKeepValue = value;
                    Cyrotor.Framework.Application.Registry.SetValue(Registers.MaximumNumberOfAutoSaveFiles, value);
                }
            }
        }

        public float ChoreographyTimescale {
            get => choreographyTimescaleValue;
            set
            {
                // Uses exact float inequality, so any difference, however small, is written to the
                // registry.
                if (choreographyTimescaleValue != value)
                {
                    choreographyTimescaleValue = value;
                    Cyrotor.Framework.Application.Registry.SetValue(ChoreographyTimescalePath, value);
                }
            }
        }

        public bool MonoPawnMode
        {
            get => monoPawnModeValue;

            set
            {
                // Compares through the MonoPawnMode getter, which returns the same backing field.
                if (MonoPawnMode != value)
                {
                    monoPawnModeValue = value;
                    Cyrotor.Framework.Application.Registry.SetValue(MonoPawnModePath, value);
                }
            }
        }

        public bool ActivateNextArmyFocus
        {
            get => activateNextArmyFocusValue;

            set
            {
                if (activateNextArmyFocusValue != value)
                {
                    activateNextArmyFocusValue = value;
                    Cyrotor.Framework.Application.Registry.SetValue(ActivateNextArmyFocusPath, value);
                }
            }
        }

        public int AutoSaveFrequency
        {
            get => autoSaveFrequency;

            set
            {
                if (AutoSaveFrequency != value)
                {
                    autoSaveFrequency = value;
                    Cyrotor.Framework.Application.Registry.SetValue(Registers.AutoSaveFrequencyPath, value);
                }
            }
        }
        #region Calendar

        /// <summary>
        /// Raised only from the CalendarDefinitionName setter, after the registry has been updated.
        /// Reading the registry in LoadGameplaySettings does not raise it.
        /// </summary>
        public event Action<StaticString> CalendarDefinitionNameChanged;

        public StaticString CalendarDefinitionName
        {
            get => calendarDefinitionName;

            set
            {
                // Subscribers are notified only on a real change, and only after the new value has
                // been stored both in the field and in the registry.
                if (calendarDefinitionName != value)
                {
                    calendarDefinitionName = value;
                    Cyrotor.Framework.Application.Registry.SetValue(Registers.CalendarDefinitionName, value);
                    CalendarDefinitionNameChanged?.Invoke(value);
                }
            }
        }
        #endregion

        public float EdgePanningRate 
        { 
            get => edgePanningRate; 
            set 
            { 
                if(edgePanningRate != value)
                {
                    edgePanningRate = value;
                    Cyrotor.Framework.Application.Registry.SetValue(Registers.EdgePanningRate, value);
                }
            } 
        }

        public float CameraHorizontalSpeed
        {
            get => cameraHorizontalSpeed;
            set
            {
                // Mathf.Approximately treats nearly equal floats as unchanged, so tiny rounding
                // differences, for example from a slider, do not cause registry writes.
                if (!Mathf.Approximately(cameraHorizontalSpeed, value))
                {
                    cameraHorizontalSpeed = value;
                    Cyrotor.Framework.Application.Registry.SetValue(Registers.CameraHorizontalSpeed, value);
                }
            }
        }

        public float CameraVerticalSpeed
        {
            get => cameraVerticalSpeed;
            set
            {
                if (!Mathf.Approximately(cameraVerticalSpeed, value))
                {
                    cameraVerticalSpeed = value;
                    Cyrotor.Framework.Application.Registry.SetValue(Registers.CameraVerticalSpeed, value);
                }
            }
        }

        public bool LinkEpicAccount
        {
            get => linkEpicAccount;

            set
            {
                // Compares through the getter, which returns linkEpicAccount directly.
                if (LinkEpicAccount != value)
                {
                    linkEpicAccount = value;
                    Cyrotor.Framework.Application.Registry.SetValue(Registers.LinkEpicAccountPath, value);
                }
            }
        }

        public bool ActivateGrid
        {
            get => activateGrid;
            set
            {
                if (activateGrid != value)
                {
                    activateGrid = value;
                    Cyrotor.Framework.Application.Registry.SetValue(Registers.ActivateGridPath, value);
                }
            }
        }

        public bool ActivateFims
        {
            get => activateFims;
            set
            {
                if (activateFims != value)
                {
                    activateFims = value;
                    Framework.Application.Registry.SetValue(Registers.ActivateFimsPath, value);
                }
            }
        }
        #endregion

        /// <summary>
        /// Resizes the caller's array to exactly the number of calendar definitions and fills it
        /// with their names; count equals the array length after the call.
        /// </summary>
        public void FetchAllCalendarNames(ref string[] result, out int count)
        {
            CalendarDefinition[] allCalendar = Databases.GetDatabase<CalendarDefinition>().GetValues();
            count = allCalendar.Length;
            // Array.Resize reallocates only when the length differs and creates a new array when
            // result is null; with 3 calendars and a 5-element array, result becomes a 3-element
            // array.
            System.Array.Resize(ref result, allCalendar.Length);
            for (int i = 0; i < count; i++)
            {
                result[i] = allCalendar[i].Name.ToString();
            }
        }

        /// <summary>
        /// Load settings for gameplay.
        /// </summary>
        private void LoadGameplaySettings()
        {
            // Gameplay.Choreography Settings
            this.choreographyTimescaleValue = Registry.GetValue<float>(ChoreographyTimescalePath, 1.0f);
            // Every read passes a default, which is used when the key is absent from the registry;
            // for example, auto-save stays enabled and keeps 10 files.
            this.activateNextArmyFocusValue = Registry.GetValue<bool>(ActivateNextArmyFocusPath, true);

            // Gameplay.User Settings.
            this.numberOfAutoSavesToKeepValue = Cyrotor.Framework.Application.Registry.GetValue<int>(Registers.MaximumNumberOfAutoSaveFiles, 10);
            this.activateAutoSaveValue = Cyrotor.Framework.Application.Registry.GetValue<bool>(Registers.ActivateAutoSave, true);
            this.activateNarratorValue = Cyrotor.Framework.Application.Registry.GetValue<bool>(Registers.ActivateNarrator, true);
            this.activateUnitVoicesValue = Cyrotor.Framework.Application.Registry.GetValue<bool>(Registers.ActivateUnitVoices, true);
            this.linkEpicAccount = Registry.GetValue<bool>(Registers.LinkEpicAccountPath, false);
            this.autoSaveFrequency = Registry.GetValue<int>(Registers.AutoSaveFrequencyPath, 1);
            // Unlike the other lines, this assigns through the property, whose setter writes back
            // to the registry whenever the loaded value differs from the current field.
            this.MonoPawnMode = Registry.GetValue<bool>(MonoPawnModePath, false);

            // Stored directly in the field, so CalendarDefinitionNameChanged is not raised for the
            // loaded value.
            this.calendarDefinitionName = new StaticString(Registry.GetValue<string>(Registers.CalendarDefinitionName, "Calendar_Gregorian"));
            this.edgePanningRate = Registry.GetValue<float>(Registers.EdgePanningRate, 0.5f);
            this.activateGrid = Registry.GetValue<bool>(Registers.ActivateGridPath, false);
            this.activateFims = Registry.GetValue<bool>(Registers.ActivateFimsPath, false);
            // When the keys are missing, both camera speeds become 1.0, replacing the field
            // initializers' 0.7.
            this.cameraHorizontalSpeed = Registry.GetValue<float>(Registers.CameraHorizontalSpeed, 1.0f);
            this.cameraVerticalSpeed = Registry.GetValue<float>(Registers.CameraVerticalSpeed, 1.0f);
        }

        #endregion

        #region Containers

        /// <summary>
        /// The enumerators are iterators that register containers as they are advanced, so these
        /// empty loops exist only to run every registration once at start-up.
        /// </summary>
        private void RegisterAutoStartStorageContainer()
        {
            foreach (var _ in EnumerateAutoStartStorageContainerInfo()) { };
        }

        private void RegisterGameScenarioStorageContainer()
        {
            foreach (var _ in EnumerateScenarioStorageContainerInfo()) { };
        }

        private void RegisterAutomationStorageContainer()
        {
            foreach (var _ in EnumerateAutomationStorageContainerInfo()) { };
        }

        private void RegisterInitialStorageContainer()
        {
            // The initial-save container lives under the temporary cache directory; the folder is
            // created first so that registration has an existing parent path.
            string storageContainerPath = Path.Combine(Framework.Application.TempCacheDirectory, "Containers");
            if (Directory.Exists(storageContainerPath) == false)
            {
                Directory.CreateDirectory(storageContainerPath);
            }
            string name = "InitialSave";
            string category = InitialStorageContainerCategory;
            // Registered with clear set to true under the fixed name "InitialSave";
            // GetInitialStorageContainerInfo builds its info from the same name and category.
            LocalDriveStorageContainer.RegisterStorageContainer(name, category, storageContainerPath, clear: true);
        }

        /// <summary>
        /// Lazily maps each matching file in a folder to a container in the given category,
        /// registering it with the local drive when the container does not exist yet.
        /// </summary>
        private IEnumerable<StorageContainerInfo> EnumerateAndRegisterStorageContainerInfo(string folderPath, string searchPattern, string category)
        {
            DirectoryInfo folderInfo = new DirectoryInfo(folderPath);
            // A missing folder produces an empty sequence rather than an exception.
            if (!folderInfo.Exists)
            {
                yield break;
            }
            IEnumerable<FileInfo> files = folderInfo.EnumerateFiles(searchPattern);
            foreach (FileInfo file in files)
            {
                // The container name is the file name without its extension; "Intro.ctr" becomes
                // container "Intro".
                string name = Path.GetFileNameWithoutExtension(file.Name);

                StorageContainerInfo containerInfo = new StorageContainerInfo(name, category);
                // Registration is tried only when no container with this name and category exists,
                // so enumerating again does not register twice.
                if (!containerInfo.ContainerExists())
                {
                    LocalDriveStorageContainer.TryRegisterStorageContainer(containerInfo.Name, containerInfo.Category, folderInfo.FullName, clear: true);
                }
                // GetAndRegisterLocalDriveStorageContainerInfo repeats the existence check; after
                // the registration above the container exists, so this call only builds the info.
                yield return GetAndRegisterLocalDriveStorageContainerInfo(name, category, folderInfo.FullName);
            }
        }

        /// <summary>
        /// Returns the info for a name and category and registers a local-drive container under
        /// parentPath first when none exists. The scenario and automation lookups use it for single
        /// names.
        /// </summary>
        StorageContainerInfo GetAndRegisterLocalDriveStorageContainerInfo(string name, string category, string parentPath)
        {
            StorageContainerInfo containerInfo = new StorageContainerInfo(name, category);
            if (!containerInfo.ContainerExists())
            {
                LocalDriveStorageContainer.TryRegisterStorageContainer(containerInfo.Name, containerInfo.Category, parentPath, clear: true);
            }
            return containerInfo;
        }

        /// <summary>
        /// Returns the first auto-start container, or the default value when there is none. Because
        /// enumeration stops at the first item, only that container is registered by this call.
        /// </summary>
        public StorageContainerInfo GetFirstAutoStartStorageContainerInfo()
        {
            foreach (var sci in EnumerateAutoStartStorageContainerInfo())
            {
                return sci;
            }
            return default(StorageContainerInfo);
        }

        public IEnumerable<StorageContainerInfo> EnumerateAutoStartStorageContainerInfo()
        {
            // Auto-start saves are the .ctr files in the Public/AutoStartSaves folder under the
            // framework's full path.
            string path = Path.Combine(Framework.Path.FullPath, "Public", "AutoStartSaves");
            string searchPattern = "*.ctr";

            foreach (var sci in EnumerateAndRegisterStorageContainerInfo(path, searchPattern, AutoStartStorageContainerCategory))
            {
                yield return sci;
            }
        }

        public StorageContainerInfo GetScenarioStorageContainerInfo(string name)
        {
            // Looks up one named scenario save in the scenario save folder, registering it if
            // necessary, without scanning the whole folder.
            return GetAndRegisterLocalDriveStorageContainerInfo(name, ScenarioStorageContainerCategory, GameScenarioDefinition.SaveFolderPath);
        }

        public IEnumerable<StorageContainerInfo> EnumerateScenarioStorageContainerInfo()
        {
            string path = GameScenarioDefinition.SaveFolderPath;
            string searchPattern = "*.ctr";

            foreach (var sci in EnumerateAndRegisterStorageContainerInfo(path, searchPattern, ScenarioStorageContainerCategory))
            {
                yield return sci;
            }
        }

        public StorageContainerInfo GetAutomationStorageContainerInfo(string name)
        {
            // Same as the scenario lookup, but for the automation save folder and category.
            return GetAndRegisterLocalDriveStorageContainerInfo(name, AutomationStorageContainerCategory, AutomationAssetLoadAllSaveFromFolder.SaveFolderPath);
        }

        public IEnumerable<StorageContainerInfo> EnumerateAutomationStorageContainerInfo()
        {
            string path = AutomationAssetLoadAllSaveFromFolder.SaveFolderPath;
            string searchPattern = "*.ctr";

            foreach (var sci in EnumerateAndRegisterStorageContainerInfo(path, searchPattern, AutomationStorageContainerCategory))
            {
                yield return sci;
            }
        }

        public StorageContainerInfo GetInitialStorageContainerInfo()
        {
            // Only builds the info; the container itself is registered by
            // RegisterInitialStorageContainer during DoStart.
            return new StorageContainerInfo("InitialSave", InitialStorageContainerCategory);
        }

        #endregion

        #region Legacy

        /// <summary>
        /// Coroutine that scans a folder for files in the legacy format and converts them into
        /// containers one at a time, waiting for each conversion before moving to the next file.
        /// </summary>
        IEnumerator ScanAndConvertLegacySaves(string path, Func<string, StorageContainerInfo> getStorageContainerInfoCallback)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            if (!directoryInfo.Exists)
                yield break;

            IEnumerable<FileInfo> files = directoryInfo.EnumerateFiles("*");
            foreach (FileInfo file in files)
            {
                var filePath = file.FullName;
                var fileName = file.Name;
                var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);

                // Check legacy format.
                if (Cyrotor.Path.IsFileValidForSerialization(filePath))
                {
                    Diagnostics.Log("A file in legacy format ({0}) has been found. Convert it into the new CTR format.", fileName);

                    // The callback decides which container the file goes to; DoStart passes a
                    // lookup by name from the storage management service.
                    StorageContainerInfo containerInfo = getStorageContainerInfoCallback(fileNameWithoutExtension);

                    try
                    {
                        // The container is registered in the same folder as the legacy file; if
                        // registration throws, the error is logged and the file is left untouched.
                        LocalDriveStorageContainer.RegisterStorageContainer(containerInfo.Name, containerInfo.Category, path, clear: true);
                    }
                    catch (Exception exception)
                    {
                        Diagnostics.LogException(exception);
                        continue;
                    }

                    // Yielding the wait makes the coroutine pause until this conversion finishes,
                    // so at most one conversion runs at a time; a failed conversion is logged and
                    // the scan continues.
                    yield return MoveLegacySaveToContainer(containerInfo, filePath)
                        .UponCompletion(delegate ()
                        {
                            Diagnostics.Log("Conversion of legacy save {0} succeeded. Legacy file has been deleted.", fileName);
                        })
                        .UponException(delegate (Exception exception)
                        {
                            Diagnostics.LogException(exception);
                        }).DoWaitForCompletion();
                }
            }
        }

        /// <summary>
        /// Copies one legacy file into a container and deletes the file only after the container
        /// has been closed successfully, so a failed conversion keeps the original.
        /// </summary>
        AsyncOperation MoveLegacySaveToContainer(StorageContainerInfo storageContainerInfo, string filePath)
        {
            AsyncOperation result = new AsyncOperation();

            string fileName = Path.GetFileName(filePath);
            // The whole file is read into memory synchronously before the container is opened, so
            // a read failure throws straight to the caller.
            byte[] bytes = File.ReadAllBytes(filePath);

            // Everything below runs once the write handle is available; a failure to open closes
            // the result with that exception.
            storageContainerInfo.OpenStorageContainerWrite().UponCompletion(delegate (StorageContainerWriteHandle writeHandle)
            {
                try
                {
                    SerializationFormat serializationFormat = Cyrotor.Path.GetSerializationFormatFromPath(filePath);

                    GameSaveDescriptor gameSaveDescriptor = SaveHelper.LoadGameSaveDescriptor(filePath);

                    // The descriptor, sandbox and AI file names all point to the legacy file's
                    // name, since one legacy file holds all of that data in a single byte blob.
                    GameSaveMetadata metadata = new GameSaveMetadata(gameSaveDescriptor)
                    {
                        DescriptorFileName = fileName,
                        SandboxFileName = fileName,
                        AIFileName = fileName
                    };

                    // Write metadata.
                    metadata.Save(writeHandle);

                    // Write save game.
                    SaveHelper.WriteBytesToStorageContainerContent(writeHandle, metadata, bytes, null, null);

                    // Close save.
                    storageContainerInfo.CloseStorageContainer(writeHandle).UponCompletion(delegate
                    {
                        // The legacy file is deleted only on successful close; if closing fails
                        // the file remains and the result carries the exception.
                        File.Delete(filePath);
                        result.Close();
                    }).UponException(delegate (Exception exception)
                    {
                        result.Close(exception);
                    });
                }
                catch (Exception exception)
                {
                    // Any failure while writing aborts the half-written container and ends the
                    // operation with that exception.
                    storageContainerInfo.AbortStorageContainer(writeHandle);
                    result.Close(exception);
                }
            })
            .UponException(delegate (Exception exception)
            {
                result.Close(exception);
            });

            return result;
        }

        #endregion

        #region IGameScenarioService

        /// <summary>
        /// Set from outside before a game starts; OnGameChange reads it on Start to decide whether
        /// scenario database edits apply.
        /// </summary>
        public GameScenarioDefinition GameScenarioDefinition { get; set; }

        public bool IsScenarioEdition { get; set; }

        public string SerializedEditionOrders { get; set; }

        /// <summary>
        /// In this build export always fails: the error is logged and an operation already holding
        /// the exception is returned.
        /// </summary>
        public AsyncOperation ExportScenario()
        {
            string errorMessage = "Scenario export is only available in unity editor.";
            Diagnostics.LogError(errorMessage);

            return new AsyncOperation(new Exception(errorMessage));
        }
         
        /// <summary>
        /// Retrieve <see cref="EmpireIndexResolver.EmpireUniqueIdentifiers"/> stored inside the edition orders file in the <b>scenarioDefinition</b>.
        /// Return a string array containing all the empire units identifier (name) in the slot and type order as specified in the scenario definition. 
        /// The string array size depend on the definition, its free slot number. 
        /// Free slot have an empty string instead of an identifier.
        /// Will return null if there's no orders inside the scenario or if the orders could not be deserialized.
        /// </summary>
        public string[] RetrieveEmpireUniqueIdentiferFrom(GameScenarioDefinition scenarioDefinition)
        {
            // A scenario without edition orders has nothing to read, so null is returned without
            // loading any asset.
            if (scenarioDefinition.EditionOrdersGuid.IsNull)
            {
                return null;
            }

            EditorOrdersEmpireIndexResolver resolver = null;
            try
            {
                // A missing asset is turned into an exception so that it goes through the same
                // logging path as a deserialization failure.
                TextAsset editionOrdersAsset = AssetDatabase.TryLoadAsset(scenarioDefinition.EditionOrdersGuid, default(TextAsset));
                if (editionOrdersAsset == null)
                {
                    throw new Exception($"Fail to load edition orders for scenario '{scenarioDefinition.Name}'.");
                }

                // The asset text is encoded as UTF-8 into a memory stream so the XML serializer
                // can read it in read mode.
                using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(editionOrdersAsset.text)))
                {
                    using (Cyrotor.Serialization.Serializer serializer = Cyrotor.Mercury.Serialization.Serializer.Create(SerializationFormat.Xml, stream, SerializationMode.Read))
                    {
                        // Elements are read in file order: the revision comes first and its value
                        // is not kept, then the resolver; reading the resolver first would not
                        // match the file layout.
                        serializer.SerializeElement("Revision", 0);
                        resolver = serializer.SerializeElement("EmpireIndexResolver", resolver);
                    }
                }
            }
            catch (Exception e)
            {
                Diagnostics.LogError($"Failed to retrive empire unique identifier from scenario '{scenarioDefinition.Name}'.");
                Diagnostics.LogException(e);
                resolver = null;
            }

            // Null whenever the resolver could not be read; otherwise its identifier array, in
            // which empty strings mark free slots.
            return resolver?.EmpireUniqueIdentifiers;
        }

        #region Load database

        /// <summary>
        /// -1 means no scenario edits are applied; any other value is the database revision to roll
        /// back to when the game is erased.
        /// </summary>
        private int databaseRevisionBeforeScenario = -1;

        /// <summary>
        /// The revision is recorded before any edit, then every listed database is updated,
        /// committed in one step, and the data controller is reinitialized so it sees the edited
        /// definitions.
        /// </summary>
        void LoadScenarioDatabase(GameScenarioDefinition scenarioDefinition)
        {
            // Snapshot the current revision.
            databaseRevisionBeforeScenario = Databases.CurrentRevision;

            // Update databases for scenario settings.
            UpdateDatabase<EraDefinition>(scenarioDefinition, UpdateEraDefinition);
            UpdateDatabase<FactionDefinition>(scenarioDefinition, UpdateFactionDefinition);
            UpdateDatabase<ConstructibleDefinition>(scenarioDefinition, UpdateConstructibleDefinition);
            UpdateDatabase<TechnologyDefinition>(scenarioDefinition, UpdateTechnologyDefinition);
            UpdateDatabase<CivicDefinition>(scenarioDefinition, UpdateCivicsDefinition);
            UpdateDatabase<NarrativeEventCategoryDefinition>(scenarioDefinition, UpdateNarrativeEventCategoryDefinition);
            UpdateDatabase<NarrativeEventDefinition>(scenarioDefinition, UpdateNarrativeEventDefinition);
            UpdateDatabase<CollectibleDefinition>(scenarioDefinition, UpdateCollectibleDefinition);
            UpdateDatabase<EraStarDefinition>(scenarioDefinition, UpdateEraStarDefinition);
            UpdateDatabase<CompetitiveDeedDefinition>(scenarioDefinition, UpdateCompetitiveDeedDefinition);
            UpdateDatabase<TutorialElementDefinition>(scenarioDefinition, UpdateTutorialElementDefinition);

            // Commit the database changes.
            Databases.Commit();

            // Reinitialize the data controller.
            DataController.Initialize();
        }

        void UnloadScenarioDatabase()
        {
            // Rollback the database to the state it was just before loading the scenario settings.
            Databases.RollbackTo(databaseRevisionBeforeScenario);
            // Resetting to -1 prevents a second rollback if the game is erased again without a new
            // scenario being loaded.
            databaseRevisionBeforeScenario = -1;

            // Reinitialize the data controller.
            DataController.Initialize();
        }

        /// <summary>
        /// Calls the update delegate for every element of the database of type T and touches each
        /// element it returns. A null result means the element is left unchanged.
        /// </summary>
        void UpdateDatabase<T>(GameScenarioDefinition scenarioDefinition, Func<GameScenarioDefinition, T, T> updateDefinitionDelegate) where T : class, IDatatableElement
        {
            // Passing false asks for null instead of an exception when the database is missing, so
            // a missing database is only logged and the others still get updated.
            IDatabase<T> database = Databases.GetDatabase<T>(throwExceptionIfNotBounded: false);
            if (database == null)
            {
                Diagnostics.LogError("Database of type '{0}' doesn't exist.", typeof(T));
                return;
            }

            // Retrieve the visible definitions of the giant scenario in progress.
            List<T> definitions = new List<T>();
            // Results are collected into a list first, so no entry is touched while the database
            // is being enumerated.
            foreach (T element in database)
            {
                T definition = updateDefinitionDelegate(scenarioDefinition, element);
                if (definition != null)
                {
                    definitions.Add(definition);
                }
            }

            // Update database entries.
            for (int i = 0, count = definitions.Count; i < count; ++i)
            {
                // Touch is given the edited copy, which carries the same name as the original
                // entry.
                database.Touch(definitions[i]);
            }
        }

        #region Initializers

        /// <summary>
        /// Creates a shallow copy of a given element derived from an element of the giant scenario in progress.
        /// Sometimes modifying the element in progress is not an option, because it needs to be touched in the database.
        /// It is typically the case for entries shared across files, or definitions that need to remain instanciated in memory.
        /// </summary>
        T Duplicate<T>(T element)
        {
            // MemberwiseClone is protected on object, so it is reached through reflection. Binding
            // it with a null target makes an open-instance delegate whose argument becomes the
            // object that is cloned.
            if (this.cloneDelegate == null)
            {
                System.Reflection.MethodInfo cloneMethod = typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                cloneDelegate = (Func<object, object>)Delegate.CreateDelegate(typeof(Func<object, object>), null, cloneMethod);
            }

            // The copy is shallow: reference-typed fields still point to the same objects as the
            // original element.
            return (T)this.cloneDelegate(element);
        }

        /// <summary>
        /// Every era is duplicated and touched; only eras whose transition the scenario does not
        /// allow get an era-star requirement of zero.
        /// </summary>
        EraDefinition UpdateEraDefinition(GameScenarioDefinition scenarioDefinition, EraDefinition eraDefinition)
        {
            EraSettings eraSettings = scenarioDefinition.EraSettings;
            EraDefinition duplicate = Duplicate(eraDefinition);

            if (!eraSettings.IsEraTransitionValidFor(eraDefinition))
            {
                duplicate.EraStarsCountEvolutionRequirement = FixedPoint.Zero;
            }

            return duplicate;
        }

        FactionDefinition UpdateFactionDefinition(GameScenarioDefinition scenarioDefinition, FactionDefinition factionDefinition)
        {
            FactionSettings factionSettings = scenarioDefinition.FactionSettings;
            FactionDefinition duplicate = Duplicate(factionDefinition);

            // Hide the element if neccessary.
            if (!factionSettings.IsFactionValid(factionDefinition))
            {
                duplicate.IsHidden = true;
                // A faction that is not allowed is hidden and given the UI faction type, so no
                // player timeline can see it.
                duplicate.FactionType = FactionTypes.UI; // Keywords.UI is not visible by any player timeline, merely practical as other values add up to tooltips.
            }

            // Disable faction upgrades if neccessary.
            if (!factionSettings.EnableFactionUpgrade)
            {
                // Upgrades and affinities are controlled by scenario-wide flags, so they change
                // every faction when disabled, including valid ones.
                duplicate.IsUpgradable = false;
            }

            // Remove faction affinities if neccessary.
            if (!factionSettings.EnableAffinities)
            {
                duplicate.FactionAffinityReference = default(DatatableElementReference);
            }

            return duplicate;
        }

        /// <summary>
        /// Only invalid constructibles are copied and marked obsolete; valid ones return null and
        /// stay as they are in the database.
        /// </summary>
        private ConstructibleDefinition UpdateConstructibleDefinition(GameScenarioDefinition scenarioDefinition, ConstructibleDefinition constructibleDefinition)
        {
            ConstructibleDefinition duplicate = null;

            // Mark the element as obsolete if neccessary.
            if (!IsConstructibleValid(scenarioDefinition, constructibleDefinition))
            {
                duplicate = Duplicate(constructibleDefinition);
                duplicate.IsObsolete = true;
            }

            return duplicate;
        }

        /// <summary>
        /// A constructible is rejected when its own name is disabled, when it is an artificial
        /// wonder while those are disabled, or when it takes part in an empire-wide construction
        /// whose name is disabled.
        /// </summary>
        bool IsConstructibleValid(GameScenarioDefinition scenarioDefinition, ConstructibleDefinition constructibleDefinition)
        {
            ConstructibleSettings constructibleSettings = scenarioDefinition.ConstructibleSettings;

            // The constructible is not valid if its element name is in the disabled constructibles string.
            if (!constructibleSettings.IsConstructibleValid(constructibleDefinition.Name))
            {
                return false;
            }

            // Artificial wonders are forbidden and the constructible is an artifical wonder.
            if (constructibleDefinition as ArtificialWonderDefinition != null && !constructibleSettings.EnableArtificialWonders)
            {
                return false;
            }

            // The constructible required an empire wide and this empire wide is not avaliable for the scenario.
            EmpireWideConstructionParticipationDefinition empireWideParticipation = constructibleDefinition as EmpireWideConstructionParticipationDefinition;
            if (empireWideParticipation != null && !constructibleSettings.IsConstructibleValid(empireWideParticipation.EmpireWideConstructionReference.ElementName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Scratch list reused by UpdateTechnologyDefinition to build filtered prerequisite names;
        /// it is cleared after each use, so each technology starts from an empty list.
        /// </summary>
        readonly List<string> workingNames = new List<string>();
        TechnologyDefinition UpdateTechnologyDefinition(GameScenarioDefinition scenarioDefinition, TechnologyDefinition technologyDefinition)
        {
            TechnologySettings technologySettings = scenarioDefinition.TechnologySettings;
            // Every technology is duplicated, because even a valid technology may lose
            // prerequisites that the scenario disables.
            TechnologyDefinition duplicate = Duplicate(technologyDefinition);

            // Hide the element if neccessary.
            if (!technologySettings.IsTechnologyValid(technologyDefinition.Name))
            {
                duplicate.Visibility = TechnologyDefinition.VisibilityFlags.None;
            }

            // Remove unavailable prerequisites if neccessary.
            int technologyNamesCount = technologyDefinition.TechnologyPrerequisite.TechnologyNames.Length;
            // Keeps only the prerequisites that the scenario allows; prerequisites A, B and C with
            // B disabled become A and C.
            for (int i = 0; i < technologyNamesCount; ++i)
            {
                StaticString technologyName = technologyDefinition.TechnologyPrerequisite.TechnologyNames[i];
                if (technologySettings.IsTechnologyValid(technologyName))
                {
                    workingNames.Add(technologyName.ToString());
                }
            }
            // Both the serializable names and the StaticString array are replaced, so the two
            // forms of the prerequisite list agree.
            duplicate.TechnologyPrerequisite.SerializableTechnologyNames = workingNames.ToArray();
            duplicate.TechnologyPrerequisite.TechnologyNames = duplicate.TechnologyPrerequisite.SerializableTechnologyNames.ToStaticStrings();
            // Cleared here so the next call does not inherit this technology's names.
            workingNames.Clear();

            return duplicate;
        }

        CivicDefinition UpdateCivicsDefinition(GameScenarioDefinition scenarioDefinition, CivicDefinition civicsDefinition)
        {
            CivicsSettings civicsSettings = scenarioDefinition.CivicsSettings;
            CivicDefinition duplicate = Duplicate(civicsDefinition);

            // Hide the element if neccessary.
            if (!civicsSettings.IsCivicsValid(civicsDefinition))
            {
                duplicate.IsObsolete = true;
            }

            // The prerequisite is duplicated on its own and attached to the copy, so clearing its
            // references below edits the copy rather than what the original entry refers to.
            CivicPrerequisite civicPrerequisite = Duplicate(civicsDefinition.CivicPrerequisite);
            duplicate.CivicPrerequisite = civicPrerequisite;

            // Remove unavailable prerequisites if neccessary.
            if (!StaticString.IsNullOrEmpty(civicPrerequisite.NecessaryCivicReference.ElementName))
            {
                CivicDefinition necessaryCivics = civicPrerequisite.NecessaryCivicReference.GetDatatableElement<CivicDefinition>();
                if (!civicsSettings.IsCivicsValid(necessaryCivics))
                {
                    // A reference to a civic that the scenario disables is cleared by nulling its
                    // serialized name and then rebuilding the cached strings.
                    civicPrerequisite.NecessaryCivicReference.XmlSerializableElementName = null;
                    civicPrerequisite.OnNecessaryCivicReferenceChanged();
                    civicPrerequisite.InitializeStaticStrings();
                }
            }
            if (!StaticString.IsNullOrEmpty(civicPrerequisite.ForbiddenCivicReference.ElementName))
            {
                CivicDefinition forbiddenCivics = civicPrerequisite.ForbiddenCivicReference.GetDatatableElement<CivicDefinition>();
                if (!civicsSettings.IsCivicsValid(forbiddenCivics))
                {
                    civicPrerequisite.ForbiddenCivicReference.XmlSerializableElementName = null;
                    civicPrerequisite.OnNecessaryCivicReferenceChanged();
                    civicPrerequisite.InitializeStaticStrings();
                }
            }

            return duplicate;
        }

        /// <summary>
        /// Only invalid categories produce a copy marked obsolete; valid categories return null and
        /// stay unchanged.
        /// </summary>
        NarrativeEventCategoryDefinition UpdateNarrativeEventCategoryDefinition(GameScenarioDefinition scenarioDefinition, NarrativeEventCategoryDefinition narrativeEventCategoryDefinition)
        {
            NarrativeEventCategoryDefinition duplicate = null;

            // Mark the element as obsolete if neccessary.
            if (!scenarioDefinition.NarrativeEventSettings.IsNarrativeEventCategoryValid(narrativeEventCategoryDefinition))
            {
                duplicate = Duplicate(narrativeEventCategoryDefinition);
                duplicate.IsObsolete = true;
            }

            return duplicate;
        }

        NarrativeEventDefinition UpdateNarrativeEventDefinition(GameScenarioDefinition scenarioDefinition, NarrativeEventDefinition narrativeEventDefinition)
        {
            NarrativeEventDefinition duplicate = null;

            // Mark the element as obsolete if neccessary.
            if (!scenarioDefinition.NarrativeEventSettings.IsNarrativeEventValid(narrativeEventDefinition))
            {
                duplicate = Duplicate(narrativeEventDefinition);
                duplicate.IsObsolete = true;
            }

            return duplicate;
        }

        CollectibleDefinition UpdateCollectibleDefinition(GameScenarioDefinition scenarioDefinition, CollectibleDefinition collectibleDefinition)
        {
            CuriosityDefinition curiosity = collectibleDefinition as CuriosityDefinition;
            // Only curiosities are checked; other collectibles return null and stay unchanged.
            if (curiosity == null)
            {
                return null;
            }

            CuriosityDefinition duplicate = null;

            // Mark the element as obsolete if neccessary.
            if (!scenarioDefinition.CuriositySettings.IsCuriosityValid(curiosity.Name))
            {
                duplicate = Duplicate(curiosity);
                duplicate.IsObsolete = true;
            }

            return duplicate;
        }

        /// <summary>
        /// Every era star is duplicated; its validity, any per-star override, and the scenario-wide
        /// maximum level and fame gain are applied to the copy.
        /// </summary>
        EraStarDefinition UpdateEraStarDefinition(GameScenarioDefinition scenarioDefinition, EraStarDefinition eraStarDefinition)
        {
            EraStarSettings eraStarSettings = scenarioDefinition.EraStarSettings;
            EraStarDefinition duplicate = Duplicate(eraStarDefinition);

            // Mark the element as obsolete if neccessary.
            if (!eraStarSettings.IsEraStarValid(eraStarDefinition))
            {
                duplicate.IsObsolete = true;
            }

            EraStarOverride eraStarOverride;
            // The return value is not checked; the flags on the override alone decide which fields
            // below are replaced.
            eraStarSettings.TryGetEraStarOverride(eraStarDefinition, out eraStarOverride);

            // Override rpn threshold related settings if neccessary.
            if (eraStarOverride.OverrideBaseThresholdRpn)
            {
                // Replaces the reference to the base threshold formula with the one given by the
                // override.
                duplicate.BaseRpnDefinitionReference = eraStarOverride.BaseThresholdRpnReference;
            }

            // Override section related settings if neccesary.
            if (eraStarOverride.OverrideLevels)
            {
                // A null override level array gives zero levels; override levels 2, 4 and 6 give
                // three levels, each using its value as a custom delta.
                int levelCount = eraStarOverride.Levels?.Length ?? 0/*Interpreted as a custom null level*/;
                duplicate.Levels = new EraStarDefinition.Level[levelCount];
                for (int i = 0; i < levelCount; ++i)
                {
                    ref EraStarDefinition.Level level = ref duplicate.Levels[i];
                    level.UseCustomDelta = true;
                    level.CustomDelta = eraStarOverride.Levels[i];
                }
            }
            else if (eraStarSettings.OverrideMaxLevel && eraStarDefinition.Levels.Length > eraStarSettings.MaxLevel)
            {
                // Applies only without a per-star level override; with 5 defined levels and a
                // maximum of 3, the first 3 levels are copied.
                duplicate.Levels = new EraStarDefinition.Level[eraStarSettings.MaxLevel];
                Array.Copy(eraStarDefinition.Levels, duplicate.Levels, eraStarSettings.MaxLevel);
            }

            // Override FameGain and MaxFameReward related settings if neccesary.
            if (eraStarOverride.OverrideFameGain)
            {
                // A per-star fame gain takes precedence over the scenario-wide one. Either way the
                // custom gain replaces the referenced definition, whose name is cleared.
                duplicate.MaxFameReward.UseCustomGain = true;
                duplicate.MaxFameReward.CustomGain = eraStarOverride.FameGain;
                duplicate.MaxFameReward.DefinitionReference.XmlSerializableElementName = null;
                duplicate.MaxFameReward.DefinitionReference.InitializeStaticStrings();
            }
            else if(eraStarSettings.OverrideFameGain)
            {
                duplicate.MaxFameReward.UseCustomGain = true;
                duplicate.MaxFameReward.CustomGain = eraStarSettings.FameGain;
                duplicate.MaxFameReward.DefinitionReference.XmlSerializableElementName = null;
                duplicate.MaxFameReward.DefinitionReference.InitializeStaticStrings();
            }

            return duplicate;
        }

        /// <summary>
        /// Only deeds disabled by name are copied and marked obsolete; enabled deeds return null
        /// and stay unchanged.
        /// </summary>
        CompetitiveDeedDefinition UpdateCompetitiveDeedDefinition(GameScenarioDefinition scenarioDefinition, CompetitiveDeedDefinition competitiveDeedDefinition)
        {
            CompetitiveDeedDefinition duplicate = null;

            // Mark the element as obsolete if neccessary.
            if (!scenarioDefinition.WorldDeedSettings.IsWorldDeedValid(competitiveDeedDefinition.Name))
            {
                duplicate = Duplicate(competitiveDeedDefinition);
                duplicate.IsObsolete = true;
            }

            return duplicate;
        }

        TutorialElementDefinition UpdateTutorialElementDefinition(GameScenarioDefinition scenarioDefinition, TutorialElementDefinition tutorialElementDefinition)
        {
            TutorialElementDefinition duplicate = null;

            // Mark the element as obsolete if neccessary.
            if (!scenarioDefinition.TutorialSettings.IsTutorialDefinitionValid(tutorialElementDefinition))
            {
                duplicate = Duplicate(tutorialElementDefinition);
                // Tutorial elements that the scenario does not allow are moved to domain None
                // instead of being marked obsolete.
                duplicate.Domain = TutorialDomain.None;
            }

            return duplicate;
        }

        #endregion

        #endregion

        #endregion // IGameScenarioService

        #region IGameService

        /// <summary>
        /// Set when a game is created and cleared on erase or abort; LateUpdate checks sandbox
        /// exceptions only while it is set.
        /// </summary>
        private Game game;

        Game IGameService.Game
        {
            get { return game; }
        }

        #endregion

        #region GameManager

        public override IEnumerator DoStart()
        {
            // Settings are read before the base start so they are available when it runs.
            LoadGameplaySettings();

            yield return base.DoStart();

            // Registration happens after the base start and before legacy conversion, so the local
            // containers exist before any save is converted.
            RegisterAutoStartStorageContainer();
            RegisterGameScenarioStorageContainer();
            RegisterAutomationStorageContainer();
            RegisterInitialStorageContainer();

            // Scan legacy formats...
            if (Cyrotor.Framework.Application.Version.Accessibility <= Accessibility.Experimental)
            {
                // Precache...
                foreach (var _ in EnumerateGameSaveFiles())
                {
                }
                // ... scan and convert.
                var storageManager = Cyrotor.Framework.Services.GetService<IStorageManagementService>();
                // Conversion runs as a nested coroutine in the game save directory, and DoStart
                // does not finish until every legacy file there has been processed.
                yield return ScanAndConvertLegacySaves(Cyrotor.Framework.Application.GameSaveDirectory, (string name) => storageManager.GetStorageContainerInfo(name));
            }
        }

        /// <summary>
        /// Services are added only after the base binding and the storage management service are
        /// ready, because saving and enumeration depend on that service.
        /// </summary>
        protected override IEnumerator DoBindServices()
        {
            // Wait until the parent service is ready.
            yield return base.DoBindServices();

            yield return Services.DoWaitForBindService<IStorageManagementService>();

            // Add service...
            Services.AddService<IGameService>(this);
            // The same object is added under each interface, so every lookup shares one state.
            Services.AddService<IGameSerializationService>(this);
            Services.AddService<IGameScenarioService>(this);
            Services.AddService<IGameplaySettingsService>(this);
            Services.AddService<IGameContainerService>(this);
        }

        /// <summary>
        /// Stops the sandbox thread that save requests are posted to.
        /// </summary>
        protected virtual void OnApplicationQuit()
        {
            Diagnostics.Log("Shutting down the sandbox thread...");

            // Shutdown the sandbox thread.
            SandboxManager.Shutdown();
        }

        /// <summary>
        /// Updates the tracked game and scenario database state according to the change, then
        /// always hands the event to the base class.
        /// </summary>
        protected override void OnGameChange(Cyrotor.Framework.Game.GameChangeEventArgs e)
        {
            switch (e.Action)
            {
                case Cyrotor.Framework.Game.GameChangeAction.Erase:
                {
                    // Rollback to the database state before scenario.
                    if (databaseRevisionBeforeScenario >= 0)
                    {
                        UnloadScenarioDatabase();
                    }
                    game = null;
                }
                break;

                case Cyrotor.Framework.Game.GameChangeAction.Abort:
                {
                    game = null;
                }
                break;

                case Cyrotor.Framework.Game.GameChangeAction.Create:
                {
                    // Holds null when the created game is not of this module's Game type.
                    game = e.Game as Game;
                }
                break;

                case Cyrotor.Framework.Game.GameChangeAction.Start:
                {
                    // Load scenario database IF SOME HAS BEEN PROVIDED!.
                    GameScenarioDefinition scenarioDefinition = ((IGameScenarioService)this).GameScenarioDefinition;
                    // Without a scenario definition, the game starts on the unchanged databases
                    // and no revision is recorded.
                    if (scenarioDefinition != null)
                    {
                        LoadScenarioDatabase(scenarioDefinition);
                    }
                }
                break;
            }

            // Base processing.
            base.OnGameChange(e);
        }

        protected override void OnManagerStarted(EventArgs e)
        {
            base.OnManagerStarted(e);

            try
            {
                // The current format's name is the fallback, so a missing registry key keeps the
                // current format.
                string serializationFormatName = Cyrotor.Framework.Application.Registry.GetValue(Registers.SerializationFormat, this.serializationFormat.ToString());
                // An unknown name makes Enum.Parse throw; the catch below then keeps the previous
                // format.
                this.serializationFormat = (SerializationFormat)Enum.Parse(typeof(SerializationFormat), serializationFormatName);
            }
            catch
            {
                // Ignore this catch.
            }
        }

        /// <summary>
        /// Handles an exception left by the sandbox thread, and only while a game is active. Each
        /// exception is dealt with once and then cleared, so the same exception is not handled
        /// twice.
        /// </summary>
        protected virtual void LateUpdate()
        {
            // Make sure we don't exit on ai thread exception.
            if (game != null)
            {
                var runtimeService = Cyrotor.Framework.Services.GetService<IRuntimeService>();

                if (SandboxManager.LastException != null)
                {
                    // A failed load of a save descriptor leads to rehosting: the lobby's network
                    // identifier and that descriptor go to the out-of-game state.
                    if (SandboxManager.LastException is RequestLoadGameSaveDescriptorException)
                    {
                        var session = Services.GetService<ISessionService>();
                        var requestLoadGameSaveDescriptorException = SandboxManager.LastException as RequestLoadGameSaveDescriptorException;
                        var param = new RuntimeStateRehostParameter(session.Session.Lobby.NetworkIdentifier, (GameSaveDescriptor)requestLoadGameSaveDescriptorException.GameSaveDescriptor);
                        runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), param);
                    }
                    else
                    {
                        ExceptionPopup exceptionPopup = null;
                        // A capacity-exceeded inner exception gets a dedicated localized popup;
                        // other exceptions are logged and shown with their type name, message and
                        // stack trace.
                        if (SandboxManager.LastException.InnerException != null && SandboxManager.LastException.InnerException is StorageContainerCapacityExceededException)
                        {
                            exceptionPopup = new ExceptionPopup("%StorageContainerCapacityExceededException");
                        }
                        else
                        {
                            // The sandbox thread has thrown an exception, log it...
                            Diagnostics.LogException(SandboxManager.LastException);
                            var parameters = new[] {
                            new LocalizedStringParameter() { StringValue = SandboxManager.LastException.GetType().FullName },
                            new LocalizedStringParameter() { StringValue = SandboxManager.LastException.Message },
                            new LocalizedStringParameter() { StringValue = SandboxManager.LastException.StackTrace }
                        };
                            exceptionPopup = new ExceptionPopup("%GameManager.SandboxException", parameters);
                        }
                        // Every case except rehosting ends by posting RuntimeState_OutGame with
                        // the popup, leaving the game.
                        Diagnostics.Log("Switching back to 'RuntimeState_OutGame'...");

                        // Post a state change to RuntimeState_OutGame and shutdown the assembly execution! That should be resilient enough to continue the application
                        runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), exceptionPopup);
                    }
                    // Clear the exception.
                    SandboxManager.LastException = null;
                }
            }
        }
        #endregion
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Game;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Interactions;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Graphics.Presentation.CameraSequence;
using Cyrotor.Graphics.Rendering.PostProcess;
using Cyrotor.Graphics.Themes;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain.Avatar;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Presentation;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.Wwise.Audio;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using Application = Cyrotor.Framework.Application;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Data.Simulation;

namespace Cyrotor.Mercury.UI
{
    public class UIManager : Manager, IAvatarPictureService, IService, IUIResetInteractionService, IUISettingsService, IUIService
    {
        public enum HourClockFormat
        {
            H12,
            H24
        }

        public static class Registers
        {
            public const string DisplayVideoSubtitles = "Settings/UI/DisplayVideoSubtitles";

            public const string DisplayNarratorSubtitles = "Settings/UI/DisplayNarratorSubtitles";

            public const string DisplayAvatarSubtitles = "Settings/UI/DisplayAvatarSubtitles";

            public const string ShowClock = "Settings/UI/ShowClock";

            public const string ClockFormat = "Settings/UI/ClockFormat";

            public const string InterfaceScale = "Settings/UI/InterfaceScale";

            public const string TooltipDelay = "Settings/UI/TooltipDelay";

            public const string ShowBattleView = "Settings/UI/ShowBattleView";

            public const string ActivateDragDropMovementByClick = "Settings/UI/ActivateDragDropMovementByClick";

            public const string ActivateNotificationAutoFocus = "Settings/UI/ActivateNotificationAutoFocus";

            public const string ActivateMandatories = "Settings/UI/ActivateMandatories";

            public const string SelectDeployedUnit = "Settings/UI/SelectDeployedUnit";

            public const string ConstructibleViewingMode = "Settings/UI/ConstructibleViewingMode";
        }

        /// <summary>Key to locate preferences in the Registry.</summary>
        private const string RegistryPathPrefix = "Settings/UI/";

        /// <summary>List of redundant cached avatarSummary</summary>
        private List<byte[]> cachedAvatarSummary = new List<byte[]>();

        /// <summary>Corresponding avatar picture requests to redundant avatar summaries</summary>
        private List<Cyrotor.Mercury.Terrain.Avatar.AvatarPictureRequest> cachedPictureRequest = new List<Cyrotor.Mercury.Terrain.Avatar.AvatarPictureRequest>();

        /// <summary>Corresponding avatar picture request to redundant UI texture</summary>
        private Dictionary<Cyrotor.Mercury.Terrain.Avatar.AvatarPictureRequest, UITexture> cachedUITexture = new Dictionary<Cyrotor.Mercury.Terrain.Avatar.AvatarPictureRequest, UITexture>();

        private List<IResetInteraction> resetInteractions = new List<IResetInteraction>();

        private bool displayVideoSubtitles = true;

        private bool displayNarratorSubtitles = true;

        private bool displayAvatarSubtitles = true;

        private bool showClock = false;

        private UIManager.HourClockFormat clockFormat;

        private float tooltipDelay = 0.3f;

        private bool showBattleView = true;

        private bool activateDragDropMovementByClick = false;

        private bool activateNotificationAutoFocus = false;

        private bool activateMandatories = true;

        private bool selectDeployedUnit = true;

        private SettlementScreen_AvailableConstructionsPanel.ViewingMode constructibleViewingMode;

        public static bool IsZooming;

        public static bool IsZoom;

        public static float LastZoomRatio;

        private float deltaStock;

        private float zoomingTolerance = 0.05f;

        [SerializeField]
        private string uiSceneName = string.Empty;

        [SerializeField]
        private Transform loadingScreenPrefab = null;

        [SerializeField]
        private Transform performanceAlertFeedbackPrefab = null;

        [SerializeField]
        private float budgetPerFrameWarning = 10f;

        [SerializeField]
        private float budgetPerFrameCritical = 20f;

        private const int OutGameCriticity = 0;

        private const int InGameCriticity = 1;

        /// <summary>The UI scene used for the lifetime of this </summary>
        private Scene uiScene;

        // Scene-object references
        private IWindowsService windowsManager;

        private IUIStampsService stampsManager;

        private ISessionService sessionService;

        private Cyrotor.Mercury.Session.Session session;

        private IRuntimeService runtimeService;

        private UnityCoroutine uiLoadingCoroutine;

        private UnityCoroutine uiReloadingCoroutine;

        private AsyncOperation sceneUnloadingOperation;

        /// <summary>UI Screen disposition</summary>
        private UIState uiState;

        private ActionSubscriptionID toggleUiVisibilityActionId;

        private ActionSubscriptionID toggleTooltipsVisibilityActionId;

        private InteractionID interactionId = InteractionID.Zero;

        /// <summary>The collector object that helps to aggregate individual timemaps.</summary>
        private TimemapEventsCollector timemapEventsCollector = new TimemapEventsCollector();

        private List<IReloadable> workingReloadable = new List<IReloadable>();

        /// <summary>Are we showing UI?</summary>
        private bool isUiVisible = true;

        /// <summary>Do we show tooltips?</summary>
        private bool areTooltipsVisible = true;

        private bool isCameraSequenceRunning;

        public Cyrotor.Mercury.Terrain.Avatar.AvatarPictureRequest GetOrCreateLobbySlotAvatarPictureRequest(ref Cyrotor.Mercury.Avatar.AvatarSummary avatarSummary)
        {
            Cyrotor.Mercury.Terrain.Avatar.AvatarPictureRequest request = null;
            if (avatarSummary.ElementKeyBySlots == null)
            {
                return null;
            }

            // try to find in cache
            if (!this.TryGetRequest(ref avatarSummary, out request))
            {
                request = this.LobbySlotAvatarPictureRequest(avatarSummary);

                this.cachedAvatarSummary.Add((byte[])avatarSummary.ElementKeyBySlots.Clone());
                this.cachedPictureRequest.Add(request);

                UIRenderingManager.Instance.RegisterTextureSourceGenerator(request);
            }
            return request;
        }

        public bool TryGetLobbySlotAvatarPicture(Cyrotor.Mercury.Terrain.Avatar.AvatarPictureRequest request, out UITexture texture)
        {
            texture = UITexture.None;

            // first try to find the texture from cache without updating the picture request
            if (!this.cachedUITexture.TryGetValue(request, out texture))
            {
                // after initial try, update the picture request
                bool textureUpdated = false;
                request.GetTexture(null, out textureUpdated);

                // if the generated texture is ready
                bool textureReady = textureUpdated;
                if (textureReady)
                {
                    // log the request's guid
                    Cyrotor.UI.Diagnostics.Log(string.Format("The PictureRequest {0} is complete", request.Guid));

                    // create the ui texture based on the request's guid
                    texture = this.CreateUITexture(request.Guid);

                    // cache the ui texture by request
                    this.cachedUITexture.Add(request, texture);
                }
            }

            return texture != UITexture.None;
        }

        private UITexture CreateUITexture(Cyrotor.Framework.Guid guid)
        {
            return new UITexture(guid, UITextureFlags.NoFlag, UITextureColorFormat.Default, null);
        }

        private Cyrotor.Mercury.Terrain.Avatar.AvatarPictureRequest LobbySlotAvatarPictureRequest(Cyrotor.Mercury.Avatar.AvatarSummary avatarSummary)
        {
            var avatarService = Services.GetService<Cyrotor.Mercury.Avatar.IAvatarService>();

            // Conversion from Mercury.Avatar.AvatarSummary to Mercury.Terrain.Avatar.AvatarSummary
            Cyrotor.Mercury.Terrain.Avatar.AvatarSummary terrainAvatarSummary = new Cyrotor.Mercury.Terrain.Avatar.AvatarSummary();
            avatarService.FillTerrainAvatarSummary(avatarSummary, ref terrainAvatarSummary);

            terrainAvatarSummary.AnimationAttitude = AvatarAnimationAttitude.Enum.Stanced;
            terrainAvatarSummary.ApplyAnimationAttitude = true;
            terrainAvatarSummary.SetAnimationGesture(AvatarAnimationGesture.Enum.Rejoice_Start, true);

            return new AvatarPictureRequest("LobbySlotAvatarPicture#" + this.cachedAvatarSummary.Count.ToString(),
                avatarService.DepictionDirector, ref terrainAvatarSummary, null, pictureSize: new Vector2Int(600, 800),
                pictureRect: new Rect(0.25f, 0, 0.45f, 0.45f));
        }

        private bool TryGetRequest(ref Cyrotor.Mercury.Avatar.AvatarSummary avatarSummary, out Cyrotor.Mercury.Terrain.Avatar.AvatarPictureRequest request)
        {
            // look for a redundant cached avatarSummary
            request = null;
            var cachedCount = cachedAvatarSummary.Count;
            for (int i = 0; i < cachedCount; i++)
            {
                var cachedElementkeyBySlots = cachedAvatarSummary[i];
                var elementCount = cachedElementkeyBySlots.Length;

                // true assuming that there is no element different
                bool isIdentical = true;
                for (int j = 0; j < elementCount; j++)
                {
                    if (cachedElementkeyBySlots[j] != avatarSummary.ElementKeyBySlots[j])
                    {
                        isIdentical = false;
                        break;
                    }
                }

                if (isIdentical)
                {
                    request = this.cachedPictureRequest[i];
                    break;
                }
            }

            // return false if the request is null
            return request != null;
        }

        public void Add(IResetInteraction resetInteraction)
        {
            this.resetInteractions.Add(resetInteraction);
        }

        public void Remove(IResetInteraction resetInteraction)
        {
            this.resetInteractions.Remove(resetInteraction);
        }

        public IEnumerator ResetAllInteractions()
        {
            int resetInteractionsLength = this.resetInteractions.Count;
            IEnumerator[] enumerators = new IEnumerator[resetInteractionsLength];

            for (int i = 0; i < resetInteractionsLength; i++)
            {
                enumerators[i] = this.resetInteractions[i].ResetInteraction();
            }

            bool allover;
            do
            {
                allover = true;
                for (int i = 0; i < resetInteractionsLength; i++)
                {
                    if (enumerators[i].MoveNext())
                    {
                        allover = false;
                    }
                }
                if (!allover)
                {
                    yield return Coroutine.DoWaitForNumberOfFrames(1);
                }
            }
            while (!allover);

            yield break;
        }

        public event Action ActivateDragDropMovementByClickValueChange;
        public event Action ActivateMandatoriesValueChange;
        private event Action ClockSettingsChange;


        #region IUISettingsService implementation
        // IUISettingsService implementation
        event Action IUISettingsService.ActivateDragDropMovementByClickValueChange
        {
            add
            {
                this.ActivateDragDropMovementByClickValueChange += value;
            }
            remove
            {
                this.ActivateDragDropMovementByClickValueChange -= value;
            }
        }

        event Action IUISettingsService.ActivateMandatoriesValueChange
        {
            add
            {
                this.ActivateMandatoriesValueChange += value;
            }
            remove
            {
                this.ActivateMandatoriesValueChange -= value;
            }
        }

        event Action IUISettingsService.ClockSettingsChange
        {
            add
            {
                this.ClockSettingsChange += value;
            }
            remove
            {
                this.ClockSettingsChange -= value;
            }
        }

        public string Language
        {
            get
            {
                return Services.GetService<ILocalizationService>().CurrentLanguage;
            }
            set
            {
                (Services.GetService<ILocalizationService>() as LocalizationManager).SetSavedLanguage(value);
            }
        }

        public bool DisplayVideoSubtitles
        {
            get
            {
                return this.displayVideoSubtitles;
            }
            set
            {
                this.displayVideoSubtitles = value;
                Application.Registry.SetValue(UIManager.Registers.DisplayVideoSubtitles, value);
            }
        }

        public bool DisplayNarratorSubtitles
        {
            get
            {
                return this.displayNarratorSubtitles;
            }
            set
            {
                this.displayNarratorSubtitles = value;
                Application.Registry.SetValue(UIManager.Registers.DisplayNarratorSubtitles, value);
            }
        }

        public bool DisplayAvatarSubtitles
        {
            get
            {
                return this.displayAvatarSubtitles;
            }
            set
            {
                this.displayAvatarSubtitles = value;
                Application.Registry.SetValue(UIManager.Registers.DisplayAvatarSubtitles, value);
            }
        }

        public bool ShowClock
        {
            get
            {
                return this.showClock;
            }
            set
            {
                this.showClock = value;
                Application.Registry.SetValue(UIManager.Registers.ShowClock, value);

                if (this.ClockSettingsChange != null)
                {
                    ClockSettingsChange();
                }
            }
        }

        public UIManager.HourClockFormat ClockFormat
        {
            get
            {
                return this.clockFormat;
            }
            set
            {
                this.clockFormat = value;
                Application.Registry.SetValue(UIManager.Registers.ClockFormat, value);

                if (this.ClockSettingsChange != null)
                {
                    ClockSettingsChange();
                }
            }
        }

        public float InterfaceScale
        {
            get
            {
                return UIHierarchyManager.GlobalScale;
            }
            set
            {
                UIHierarchyManager.GlobalScale = value;

                Application.Registry.SetValue(UIManager.Registers.InterfaceScale, value);
            }
        }

        public float TooltipDelay
        {
            get
            {
                return this.tooltipDelay;
            }
            set
            {
                this.tooltipDelay = value;
                Application.Registry.SetValue(UIManager.Registers.TooltipDelay, value);
            }
        }

        public bool ShowBattleView
        {
            get
            {
                return this.showBattleView;
            }
            set
            {
                this.showBattleView = value;
                Application.Registry.SetValue(UIManager.Registers.ShowBattleView, value);
            }
        }

        /// <summary>The name of the current active UI stylesheet.</summary>
        public string Stylesheet
        {
            get
            {
                return "Default";
            }
            set
            {
                Cyrotor.Diagnostics.LogWarning("Stylesheet setting not implemented yet.");
            }
        }

        /// <summary>Will thematic UI backgourds display their animations?</summary>
        public bool AnimateBackgrounds
        {
            get
            {
                return true;
            }
            set
            {
                Cyrotor.Diagnostics.LogWarning("AnimateBackgrounds setting not implemented yet.");
            }
        }

        /// <summary>Contrast of thematic UI backgrounds with respect to the base parameterization.</summary>
        public float BackgroundContrast
        {
            get
            {
                return 1;
            }
            set
            {
                Cyrotor.Diagnostics.LogWarning("BackgroundContrast setting not implemented yet.");
            }
        }

        public bool ActivateDragDropMovementByClick
        {
            get
            {
                return this.activateDragDropMovementByClick;
            }
            set
            {
                this.activateDragDropMovementByClick = value;
                Application.Registry.SetValue(UIManager.Registers.ActivateDragDropMovementByClick, value);

                if (this.ActivateDragDropMovementByClickValueChange != null)
                {
                    this.ActivateDragDropMovementByClickValueChange();
                }
            }
        }

        public bool ActivateNotificationAutoFocus
        {
            get
            {
                return this.activateNotificationAutoFocus;
            }
            set
            {
                this.activateNotificationAutoFocus = value;
                Application.Registry.SetValue(UIManager.Registers.ActivateNotificationAutoFocus, value);
            }
        }

        public bool ActivateMandatories
        {
            get
            {
                return this.activateMandatories;
            }
            set
            {
                this.activateMandatories = value;
                Application.Registry.SetValue(UIManager.Registers.ActivateMandatories, value);

                if (this.ActivateMandatoriesValueChange != null)
                {
                    this.ActivateMandatoriesValueChange();
                }
            }
        }

        public bool SelectDeployedUnit
        {
            get
            {
                return this.selectDeployedUnit;
            }
            set
            {
                this.selectDeployedUnit = value;
                Application.Registry.SetValue(UIManager.Registers.SelectDeployedUnit, value);
            }
        }

        public SettlementScreen_AvailableConstructionsPanel.ViewingMode ConstructibleViewingMode
        {
            get
            {
                return this.constructibleViewingMode;
            }
            set
            {
                this.constructibleViewingMode = value;
                Application.Registry.SetValue(UIManager.Registers.ConstructibleViewingMode, (int)value);
            }
        }

        private void BindUISettingsService()
        {
            // This will be called after IUIService is instantiated but before it is bound to the service in order to boot up its settings with the save file.
            Services.AddService<IUISettingsService>(this);

            // Entering values (values are saved with string 'Settings/UI/ValueParameter' in save file, and if this value is not found, the default parameter is used instead)
            this.DisplayVideoSubtitles = Application.Registry.GetValue(UIManager.Registers.DisplayVideoSubtitles, this.DisplayVideoSubtitles);
            this.DisplayNarratorSubtitles = Application.Registry.GetValue(UIManager.Registers.DisplayNarratorSubtitles, this.DisplayNarratorSubtitles);
            this.DisplayAvatarSubtitles = Application.Registry.GetValue(UIManager.Registers.DisplayAvatarSubtitles, this.DisplayAvatarSubtitles);
            this.ShowClock = Application.Registry.GetValue(UIManager.Registers.ShowClock, this.ShowClock);
            this.ClockFormat = Application.Registry.GetValue(UIManager.Registers.ClockFormat, this.ClockFormat);
            this.InterfaceScale = Application.Registry.GetValue(UIManager.Registers.InterfaceScale, this.InterfaceScale);
            this.TooltipDelay = Application.Registry.GetValue(UIManager.Registers.TooltipDelay, this.TooltipDelay);
            this.ShowBattleView = Application.Registry.GetValue(UIManager.Registers.ShowBattleView, this.ShowBattleView);
            this.ActivateDragDropMovementByClick = Application.Registry.GetValue(UIManager.Registers.ActivateDragDropMovementByClick, this.ActivateDragDropMovementByClick);
            this.ActivateNotificationAutoFocus = Application.Registry.GetValue(UIManager.Registers.ActivateNotificationAutoFocus, this.ActivateNotificationAutoFocus);
            this.ActivateMandatories = Application.Registry.GetValue(UIManager.Registers.ActivateMandatories, this.ActivateMandatories);
            this.SelectDeployedUnit = Application.Registry.GetValue(UIManager.Registers.SelectDeployedUnit, this.SelectDeployedUnit);
            this.ConstructibleViewingMode = (SettlementScreen_AvailableConstructionsPanel.ViewingMode)Application.Registry.GetValue(UIManager.Registers.ConstructibleViewingMode, (int)this.ConstructibleViewingMode);
        }
        #endregion

        public event Action<float> ZoomRatioChange;

        /// <summary>
        /// Detect zoom movement.
        /// </summary>
        private void Update()
        {
            // Don't do anything when the game is not started.
            if (!Cyrotor.Mercury.Presentation.Presentation.HasBeenStarted)
            {
                return;
            }

            // Don't do anything when there is no camera controller.
            if (Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController == null)
            {
                return;
            }

            float zoomRatio = Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.ZoomRatio;
            if (!Mathf.Approximately(zoomRatio, UIManager.LastZoomRatio))
            {
                UIManager.IsZoom = UIManager.LastZoomRatio > zoomRatio;
                this.deltaStock += Mathf.Abs(UIManager.LastZoomRatio - zoomRatio);
                UIManager.LastZoomRatio = zoomRatio;

                if (this.ZoomRatioChange != null)
                {
                    this.ZoomRatioChange(zoomRatio);
                }

                UIManager.IsZooming = deltaStock > zoomingTolerance;

                if (UIManager.IsZooming)
                {
                    this.deltaStock = 0;
                }
            }
        }

        public event Action<UIState> UIStateChange;

        public UIState UIState
        {
            get
            {
                return this.uiState;
            }
            private set
            {
                if (value != this.uiState)
                {
                    this.uiState = value;

                    if (this.UIStateChange != null)
                    {
                        this.UIStateChange(this.UIState);
                    }
                }
            }
        }

        public bool IsUiVisible
        {
            get
            {
                return this.isUiVisible;
            }
            set
            {
                if (this.isUiVisible != value)
                {
                    this.isUiVisible = value;
                    for (int i = 0, iLength = UITransform.Roots.Count; i < iLength; i++)
                    {
                        UITransform.Roots.Data[i].VisibleSelf = this.isUiVisible;
                    }
                }
            }
        }

        public bool AreTooltipsVisible
        {
            get
            {
                return this.areTooltipsVisible;
            }
            set
            {
                if (!LoadingScreen.Visible && this.areTooltipsVisible != value)
                {
                    this.areTooltipsVisible = value;
                    WindowsUtils.GetWindow<MercuryTooltipWindow>().OnGlobalTooltipsVisibilityChanged(this.areTooltipsVisible);
                }
            }
        }

        public bool IsCameraSequenceRunning
        {
            get
            {
                return this.isCameraSequenceRunning;
            }
            set
            {
                if (this.isCameraSequenceRunning != value)
                {
                    this.isCameraSequenceRunning = value;
                    ((IUIWindowsService)this.windowsManager).Dirtyfy();
                }
            }
        }

        public TimemapEventsCollector TimemapEventsCollector
        {
            get
            {
                return this.timemapEventsCollector;
            }
        }

        public override IEnumerator DoStart()
        {
            this.UIState = UIState.Starting;

            // This is not regular UI
            if (Preferences.DontLoadUI)
            {
                yield return this.SimulateUIStarted();
                yield break;
            }

            // Load the corresponding UI scene
            yield return this.InstantiateUIScene();
            this.UIState = UIState.SceneLoaded;

            // By-reference components acquisition
            this.windowsManager = Cyrotor.Mercury.UI.Windows.WindowsManager.Instance;
            this.stampsManager = UIStampsManager.Instance;

            // Instantiate all windows and groups
            this.windowsManager.InstantiateAllGroups();
            WindowsManager.Instance.WindowsRoot.InstantiateChild(this.loadingScreenPrefab, "LoadingScreen");

            yield return base.DoStart();

            this.RegisterInputs();

            this.SetupPerformanceAlertFeedback();

            this.UIState = UIState.Started;
        }

        public override IEnumerator DoShutdown()
        {
            this.UIState = UIState.ShuttingDown;

            // This is not regular UI
            if (Preferences.DontLoadUI)
            {
                yield return this.SimulateUIShutdown();
                yield break;
            }

            this.UnregisterInputs();

            UIUpdatingManager uiUpdatingManager = UIUpdatingManager.Instance;
            uiUpdatingManager.enabled = false;

            try
            {
                this.UnloadUI();
                this.stampsManager = null;
                this.windowsManager = null;
                this.sceneUnloadingOperation = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(this.uiSceneName);
            }
            catch (Exception ex)
            {
                Cyrotor.UI.Diagnostics.LogException(ex, 0);
            }

            yield return base.DoShutdown();

            this.UIState = UIState.Shutdown;
        }

        public void AfterDatabasesLoaded()
        {
            this.InitializeStatics();

            if (this.UIState == UIState.Started)
            {
                // Load all outgame and ingame windows once and for all
                this.uiLoadingCoroutine = UnityCoroutine.StartCoroutine(this, this.DoLoadUI, this.UILoadingCoroutineException);
            }
            else
            {
                this.windowsManager.PauseGroupsAndWindowLoading(false);
                if (this.uiReloadingCoroutine != null)
                {
                    this.StopCoroutine(this.uiReloadingCoroutine.Coroutine);
                    this.uiReloadingCoroutine = null;
                }

                // Reload windows bound to a database, respecting UI state constraints
                this.uiReloadingCoroutine = UnityCoroutine.StartCoroutine(this, this.DoReloadUI, this.UILoadingCoroutineException);
            }
        }

        public void BeforeDatabasesUnloading()
        {
            // Pause loading windows that will be reloaded
            this.windowsManager.PauseGroupsAndWindowLoading(true);
            this.ReleaseStatics();
        }

        public IEnumerator DoWaitForInGameWindowsToBeLoaded()
        {
            if (this.UIState >= UIState.ReadyForInGame)
            {
                yield break;
            }

            LoadingScreen.Lock("ui-load-ingame-windows");
            UIBehaviourAsynchronousLoader.SetHighPriority(true);
            while (this.UIState < UIState.ReadyForInGame)
            {
                yield return null;
            }
        }

        public void RequestFadeToBlack(float fadeDuration)
        {
            BlackBarsWindow window = this.windowsManager.GetWindow<BlackBarsWindow>();
            window.UpdateBlackScreenVisibility(state: true, fadeDuration);
        }

        public void RequestFadeFromBlack(float fadeDuration)
        {
            BlackBarsWindow window = this.windowsManager.GetWindow<BlackBarsWindow>();
            window.UpdateBlackScreenVisibility(state: false, fadeDuration);
        }

        public void OnCameraSequenceStarted()
        {
            BlackBarsWindow window = this.windowsManager.GetWindow<BlackBarsWindow>();
            this.windowsManager.ShowWindow(window, immediate: false);
        }

        public void OnArmyEvolvingSequence_Start()
        {
            this.windowsManager.ShowWindow(windowsManager.GetWindow<ArmyEvolvingSequenceWindow>(), false);
        }

        public void OnArmyEvolvingSequence_AnimLaunched()
        {
            this.windowsManager.GetWindow<ArmyEvolvingSequenceWindow>()?.PlayEvolveAnimation();
        }

        public void OnArmyEvolvingSequence_Stop()
        {
            this.windowsManager.HideWindow(windowsManager.GetWindow<ArmyEvolvingSequenceWindow>(), false);
        }

        public void OnCameraSequenceStopped()
        {
            BlackBarsWindow window = this.windowsManager.GetWindow<BlackBarsWindow>();
            this.windowsManager.HideWindow(window, immediate: false);
        }

        // Service binding
        protected override IEnumerator DoBindServices()
        {
            yield return base.DoBindServices();

            yield return Services.DoWaitForBindService<IRuntimeService>();
            yield return Services.DoWaitForBindService<IActionMappingService>();
            yield return Services.DoWaitForBindService<IInteractionService>();
            yield return Services.DoWaitForBindService<ILocalizationService>();
            yield return Services.DoWaitForBindService<IAudioService>();
            yield return Services.DoWaitForBindService<IGameService>();
            yield return Services.DoWaitForBindService<IDetectInputTypeService>();
            yield return Services.DoWaitForBindService<ISessionService>();

            Services.AddService<IUIService>(this);

            this.BindUISettingsService();

            Services.AddService<IUIWindowsService>(this.windowsManager);
            Services.AddService<IWindowsService>(this.windowsManager);

            Services.AddService<IUIStampsService>(this.stampsManager);

            Services.AddService<IUIResetInteractionService>(this);

            Services.AddService<IAvatarPictureService>(this);
        }

        private IEnumerator InstantiateUIScene()
        {
            SceneManager.LoadScene(this.uiSceneName, LoadSceneMode.Additive);

            // Wait for one frame so the scene has been properly instantiated
            yield return null;

            // Store the scene
            this.uiScene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(this.uiSceneName);
        }

        private void RegisterInputs()
        {
            IActionMappingService actionMappingService = Cyrotor.Framework.Services.GetService<IActionMappingService>();

            actionMappingService.Activate("Presentation.Generic", 45, 101);
            actionMappingService.Activate("Presentation.UI", 45, 200);

            this.toggleUiVisibilityActionId = actionMappingService.Subscribe(this.ToggleUIVisibility, new StaticString("Presentation.UI.ToggleUIVisibility"), ActionState.Pressed);
            this.toggleTooltipsVisibilityActionId = actionMappingService.Subscribe(this.ToggleTooltipsVisibility, new StaticString("Presentation.UI.ToggleTooltipsVisibility"), ActionState.Pressed);

            IInteractionService interactionService = Cyrotor.Framework.Services.GetService<IInteractionService>();

            this.interactionId = interactionService.Subscribe(this.GetType().Name, this.HandleInteractionMessage, 200, 101);
            Cyrotor.Framework.Services.GetService<IDetectInputTypeService>().Subscribe(this.InputTypeChanged);
        }

        private void UnregisterInputs()
        {
            IDetectInputTypeService detectInputTypeService = Cyrotor.Framework.Services.GetService<IDetectInputTypeService>();
            detectInputTypeService.Unsubscribe(this.InputTypeChanged);

            IActionMappingService actionMappingService = Cyrotor.Framework.Services.GetService<IActionMappingService>();
            if (actionMappingService != null)
            {
                actionMappingService.Deactivate("Presentation.UI");
                this.toggleUiVisibilityActionId.Unsubscribe();
                this.toggleTooltipsVisibilityActionId.Unsubscribe();
                actionMappingService.Deactivate("Presentation.Generic");
            }

            IInteractionService interactionService = Cyrotor.Framework.Services.GetService<IInteractionService>();
            if (interactionService != null)
            {
                interactionService.Unsubscribe(this.interactionId);
                this.interactionId = InteractionID.Zero;
            }
        }

        private InteractionResponse HandleInteractionMessage(ref Message message)
        {
            if (this.windowsManager == null)
            {
                return InteractionResponse.Forward;
            }

            if (this.windowsManager.AnyInGameFullScreenOpened)
            {
                return InteractionResponse.HandleGlue;
            }

            if (this.windowsManager.IsGamePaused)
            {
                return InteractionResponse.HandleGlue;
            }

            return InteractionResponse.Forward;
        }

        private IEnumerator SimulateUIStarted()
        {
            // Let's simulate the defaults as much as possible
            this.windowsManager = new NullWindowsManager();
            this.stampsManager = new NullStampManager();

            yield return base.DoStart();

            this.UIState = UIState.Started;
        }

        private IEnumerator SimulateUIShutdown()
        {
            yield return base.DoShutdown();

            this.windowsManager = null;
            this.stampsManager = null;

            this.UIState = UIState.Shutdown;
        }

        private void SetupPerformanceAlertFeedback()
        {
            this.windowsManager.WindowsRoot.InstantiateChild(performanceAlertFeedbackPrefab, "PerformanceAlertFeedback");

            UISettings.BudgetPerFrameWarning.Value = this.budgetPerFrameWarning;
            UISettings.BudgetPerFrameCritical.Value = this.budgetPerFrameCritical;
        }

        private void InitializeStatics()
        {
            Cyrotor.Mercury.UI.Utils.Initialize();

            TooltipUtils.InitializeStatics();
            FailureUtils.InitializeStatics();

            SettingUtils.InitializeStatics();
            LayerUtils.InitializeStatics();

            InputUtils.InitializeStatics();
            PresentationUtils.InitializeStatics();
        }

        private void ReleaseStatics()
        {
            PresentationUtils.ReleaseStatics();

            InputUtils.ReleaseStatics();

            LayerUtils.ReleaseStatics();
            SettingUtils.ReleaseStatics();

            TooltipUtils.ReleaseStatics();
            FailureUtils.ReleaseStatics();

            Cyrotor.Mercury.UI.Utils.Release();
        }

        private IEnumerator DoLoadUI()
        {
            // Wait one frame before enqueuing
            yield return null;

            // We don't want to load all the windows when there is no UI at all
            if (Preferences.DontLoadUI)
            {
                this.UIState = UIState.ReadyForInGame;
                yield break;
            }

            // Subscribe to services before loading outgame windows because we could already be in game when the UI gets started
            this.runtimeService = Cyrotor.Framework.Services.GetService<IRuntimeService>();
            this.runtimeService.RuntimeChange += this.RuntimeService_RuntimeChange;

            this.sessionService = Cyrotor.Framework.Services.GetService<ISessionService>();
            this.sessionService.SessionChange += SessionService_SessionChange;

            yield return this.DoLoadOutGameWindows();
            yield return this.DoLoadInGameWindows();
            this.uiLoadingCoroutine = null;
        }

        private void UnloadUI()
        {
            if (this.uiLoadingCoroutine != null)
            {
                this.StopCoroutine(this.uiLoadingCoroutine.Coroutine);
                this.uiLoadingCoroutine = null;
            }

            if (this.uiReloadingCoroutine != null)
            {
                this.StopCoroutine(this.uiReloadingCoroutine.Coroutine);
                this.uiReloadingCoroutine = null;
            }

            this.windowsManager.UnloadGroupsAndWindows();

            if (this.sessionService != null)
            {
                this.sessionService.SessionChange -= this.SessionService_SessionChange;
                this.sessionService = null;
            }

            if (this.runtimeService != null)
            {
                this.runtimeService.RuntimeChange -= this.RuntimeService_RuntimeChange;
                this.runtimeService = null;
            }

            this.ReleaseStatics();
        }

        private IEnumerator DoLoadOutGameWindows()
        {
            this.UIState = UIState.LoadingOutGame;

            LoadingScreen.Lock("ui-load-outgame-windows");

            UIBehaviourAsynchronousLoader.SetHighPriority(true);
            yield return this.windowsManager.DoLoadGroupsAndWindows(OutGameCriticity, "out-game windows", this.LoadOutGameGroupsAndWindowsProgressChanged);
            UIBehaviourAsynchronousLoader.SetHighPriority(false);

            LoadingScreen.Unlock("ui-load-outgame-windows");

            this.UIState = UIState.ReadyForOutGame;
        }

        private IEnumerator DoLoadInGameWindows()
        {
            // Do not start to load our windows until the ingame is started
            yield return this.DoWaitForGameLoadingScreen();
            this.UIState = UIState.LoadingInGame;

            yield return this.windowsManager.DoLoadGroupsAndWindows(InGameCriticity, "in-game windows", this.LoadInGameGroupsAndWindowsProgressChanged);

            // Advertise the readyness of the ingame UI
            this.UIState = UIState.ReadyForInGame;
            UIBehaviourAsynchronousLoader.SetHighPriority(false);

            LoadingScreen.Unlock("ui-load-ingame-windows");
        }

        private IEnumerator DoWaitForGameLoadingScreen()
        {
            while (this.runtimeService.Runtime == null ||
                (!(this.runtimeService.Runtime.FiniteStateMachine.CurrentState is RuntimeState_Staging) ||
                 !LoadingScreen.Visible))
            {
                yield return null;
            }
        }

        private IEnumerator DoWaitForOutGame()
        {
            while (this.runtimeService.Runtime == null ||
                (!(this.runtimeService.Runtime.FiniteStateMachine.CurrentState is RuntimeState_OutGame) &&
                 !(this.runtimeService.Runtime.FiniteStateMachine.CurrentState is RuntimeState_Staging)))
            {
                yield return null;
            }
        }

        private void LoadOutGameGroupsAndWindowsProgressChanged(float progress)
        {
            if (LoadingScreen.Visible)
            {
                LoadingScreen.SetProgress("UI.LoadOutgameWindows", progress);
            }
        }

        private void LoadInGameGroupsAndWindowsProgressChanged(float progress)
        {
            if (LoadingScreen.Visible)
            {
                LoadingScreen.SetProgress("UI.LoadIngameWindows", progress);
            }
        }

        private IEnumerator DoReloadUI()
        {
            yield return null;

            while (this.UIState != UIState.ReadyForOutGame && this.UIState != UIState.ReadyForInGame)
            {
                yield return null;
            }

            // Ask to reload something inside our windows if possible
            for (int i = 0; i < UITransform.Roots.Count; i++)
            {
                UITransform.Roots.Data[i].GetComponentsInChildren<IReloadable>(this.workingReloadable);
                for (int j = 0, jLength = this.workingReloadable.Count; j < jLength; j++)
                {
                    this.workingReloadable[j].Reload();
                }

                this.workingReloadable.Clear();
            }

            // Reload the localized one
            this.UpdateLocalizedTextsInLabels();

            this.uiReloadingCoroutine = null;
        }

        private void UpdateLocalizedTextsInLabels()
        {
            var labels = this.windowsManager.WindowsRoot.GetComponentsInChildren<UILabel>();
            for (int i = 0, count = labels.Length; i < count; ++i)
            {
                labels[i].OnLocalizationChanged();
            }
        }

        private void ToggleUIVisibility(ActionDefinition actionDefinition, ActionState actionState)
        {
#if !XBOX && !PS4 && !PS5
            this.IsUiVisible = !this.IsUiVisible;
#endif
        }

        private void ToggleTooltipsVisibility(ActionDefinition actionDefinition, ActionState actionState)
        {
#if !XBOX && !PS4 && !PS5
            this.AreTooltipsVisible = !this.AreTooltipsVisible;
#endif
        }

        private void InputTypeChanged(InputType inputType)
        {
            if (this.UIState >= UIState.ReadyForOutGame)
            {
                MercuryTooltipWindow tooltipWindow = WindowsUtils.GetWindow<MercuryTooltipWindow>();
                if (tooltipWindow.Shown)
                {
                    tooltipWindow.SetupInputIcon();
                }
            }

            IUIInputDeviceDependent[] inputDeviceDependents = this.windowsManager.WindowsRoot.GetComponentsInChildren<IUIInputDeviceDependent>();
            for (int i = 0, iLength = inputDeviceDependents.Length; i < iLength; i++)
            {
                inputDeviceDependents[i].OnInputDeviceChanged();
            }
        }

        private void UILoadingCoroutineException(object sender, CoroutineExceptionEventArgs args)
        {
            Cyrotor.UI.Diagnostics.LogException(args.Exception, 1);

            this.uiLoadingCoroutine = null;

            // We cannot recover from windows loading error, oppositely to database loading phase.
            // Thus we must exit the game if we don't have a post-mortem panel to display
            Cyrotor.Diagnostics.LogError("Cannot recover from UI loading failure. Exiting the game.");
            Cyrotor.Framework.Application.Quit();
        }

        private void RuntimeService_RuntimeChange(object sender, RuntimeChangeEventArgs args)
        {
            if (args.Action == RuntimeChangeAction.ShutdownStart)
            {
                this.BeforeDatabasesUnloading();
            }
        }

        private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
        {
            if (e.SessionChangeAction == SessionChangeAction.Started)
            {
                this.session = this.sessionService.Session as Cyrotor.Mercury.Session.Session;
                this.session.SessionChange += this.Session_SessionChange;
            }

            if (e.SessionChangeAction == SessionChangeAction.Stopped)
            {
                if (this.session != null)
                {
                    this.session.SessionChange -= this.Session_SessionChange;
                }

                this.session = null;
            }
        }

        private void Session_SessionChange(object sender, SessionChangeEventArgs e)
        {
            // Session start, stop and multiplayer states should trigger a refresh of the window
            if (e.SessionChangeAction == SessionChangeAction.Started ||
                e.SessionChangeAction == SessionChangeAction.StateMachine_StateBegin ||
                e.SessionChangeAction == SessionChangeAction.StateMachine_StateEnd ||
                e.SessionChangeAction == SessionChangeAction.Stopped)
            {
                this.windowsManager?.Dirtyfy();
            }
        }
    }
}

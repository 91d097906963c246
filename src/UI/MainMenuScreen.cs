/*
 * Main menu window that attaches its button and toggle handlers in PostLoad and detaches the same
 * set in PreUnload, so the two lists must stay matched. The play and content panels are mutually
 * exclusive: opening one through its toggle closes the other. Exit input closes whichever panel is
 * open, play first, and hiding the window closes both. Refresh caches the latest valid save, which
 * decides whether continue appears, what its labels say and what the continue click launches. Most
 * buttons open another window or post a runtime state change.
 */
using Cyrotor.Mercury.DigitalDistribution;
using Cyrotor.UI.Interactables;
using System;
using System.Collections;
using System.Diagnostics;

namespace Cyrotor.Mercury.UI
{
    public class MainMenuScreen : Cyrotor.UI.Windows.UIWindow
    {
        [UnityEngine.SerializeField]
        private UIButton quickStartButton = default;
        /// <summary>
        /// Play toggle and the panel it opens; code that hides the panel also forces this toggle
        /// off.
        /// </summary>
        [UnityEngine.SerializeField]
        private UIToggle playToggle = default;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Windows.UIShowable playShowable = default;
        /// <summary>
        /// Same pairing for the content panel; at most one of the two panels is open at a time.
        /// </summary>
        [UnityEngine.SerializeField]
        private UIToggle contentToggle = default;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Windows.UIShowable contentShowable = default;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Renderers.UILabel continueTitle = default;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Renderers.UILabel continueDescriptionCivilization = default;
        /// <summary>
        /// Receives the same faction text as continueDescriptionCivilization in Refresh.
        /// </summary>
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Renderers.UILabel continueDescriptionCivilizationShadow = default;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Renderers.UILabel continueDescriptionTurn = default;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Interactables.UIButton communityButton = default;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Interactables.UIButton tutorialsButton = default;
        [UnityEngine.SerializeField]
        private UIButton continueButton = default;
        [UnityEngine.SerializeField]
        private UIButton newGameButton = default;
        [UnityEngine.SerializeField]
        private UIButton loadButton = default;
        [UnityEngine.SerializeField]
        private UIButton multiplayerButton = default;
        [UnityEngine.SerializeField]
        private UIButton myProfileButton = default;
        [UnityEngine.SerializeField]
        private UIButton downloadableContentButton = default;
        [UnityEngine.SerializeField]
        private UIButton deluxeContentButton = default;
        [UnityEngine.SerializeField]
        private UIButton systemSettingsButton = default;
        [UnityEngine.SerializeField]
        private UIButton creditsButton = default;
        [UnityEngine.SerializeField]
        private UIButton mapEditorButton = default;
        [UnityEngine.SerializeField]
        private UIButton quitButton = default;
        [UnityEngine.SerializeField]
        private Cyrotor.UI.Renderers.UILabel versionDescription = default;
        /// <summary>
        /// Cached by Refresh. Null means there is no valid save, which hides the continue button.
        /// The continue click launches whatever was cached at the last refresh.
        /// </summary>
        private Cyrotor.Mercury.Game.GameSaveDescriptor latestPlayableGameSaveDescriptor = default;

        /// <summary>
        /// Returns a reference to the static quitMessage field itself. Its buttons are filled on
        /// first use, so every later call sees the same array.
        /// </summary>
        public static ref MessageModalWindow.Message QuitMessage
        {
            get
            {
                if (quitMessage.Buttons == null)
                {
                    // No comes first, with no action and true as its third argument. Yes quits the
                    // application and returns true.
                    quitMessage.Buttons = new Cyrotor.Mercury.UI.MessageBoxButton.Data[]
                    {
                        new Cyrotor.Mercury.UI.MessageBoxButton.Data(Cyrotor.Mercury.UI.MessageBox.Choice.No, default, true),
                        new Cyrotor.Mercury.UI.MessageBoxButton.Data(Cyrotor.Mercury.UI.MessageBox.Choice.Yes, () => { Cyrotor.Framework.Application.Quit(); return true; })
                    };
                }
                return ref quitMessage;
            }
        }

        /// <summary>
        /// The base gets the event first. An exit event then closes the play panel if it is shown,
        /// otherwise the content panel, and is consumed. With neither panel open, exit is not
        /// consumed and false passes it on.
        /// </summary>
        public override bool CatchInputEvent(ref Cyrotor.UI.InputEvent inputEvent)
        {
            if (base.CatchInputEvent(ref inputEvent))
            {
                return true;
            }

            if (inputEvent.IsExitEvent())
            {
                if (playShowable.Shown)
                {
                    HidePlayPanel();
                    return true;
                }
                else if (contentShowable.Shown)
                {
                    HideContentPanel();
                    return true;
                }
            }

            return false;
        }

        #region UIScreen

        protected override IEnumerator PostLoad()
        {
            // Formats the application version with a six-placeholder pattern. {1:D2} and {2:D4}
            // zero-pad, so values 3 and 12 print as 03 and 0012.
            versionDescription.Text = Cyrotor.Framework.Application.Version.ToString("V{0}.0.{1:D2}.{2:D4}-S{3} ({4}, build: {5})");
            quickStartButton.LeftClick += QuickStartButton_LeftClick;
            playToggle.Switch += PlayToggle_Switch;
            contentToggle.Switch += ContentToggle_Switch;
            communityButton.LeftClick += CommunityButton_LeftClick;
            tutorialsButton.LeftClick += TutorialsButton_LeftClick;
            continueButton.LeftClick += ContinueButton_LeftClick;
            newGameButton.LeftClick += NewGameButton_LeftClick;
            loadButton.LeftClick += LoadButton_LeftClick;
            multiplayerButton.LeftClick += MultiplayerButton_LeftClick;
            myProfileButton.LeftClick += MyProfileButton_LeftClick;
            systemSettingsButton.LeftClick += SystemSettingsButton_LeftClick;
            creditsButton.LeftClick += CreditsButton_LeftClick;
            mapEditorButton.LeftClick += MapEditorButton_LeftClick;
            downloadableContentButton.LeftClick += DownloadableContentButton_LeftClick;
            deluxeContentButton.LeftClick += DeluxeContentButton_LeftClick;
            quitButton.LeftClick += QuitButton_LeftClick;
            // The map editor button shows only when the version's accessibility compares at or
            // below PublicRelease in the enum's order.
            mapEditorButton.UITransform.VisibleSelf = Cyrotor.Framework.Application.Version.Accessibility <= Cyrotor.Framework.AppVersionAccessibility.PublicRelease;

            // Base PostLoad runs after the wiring, so all handlers are attached before it.
            yield return base.PostLoad();
        }

        protected override void PreUnload()
        {
            // Must detach exactly the handlers PostLoad attached. A handler left attached keeps a
            // delegate to this window on its button.
            quickStartButton.LeftClick -= QuickStartButton_LeftClick;
            playToggle.Switch -= PlayToggle_Switch;
            contentToggle.Switch -= ContentToggle_Switch;
            communityButton.LeftClick -= CommunityButton_LeftClick;
            tutorialsButton.LeftClick -= TutorialsButton_LeftClick;
            continueButton.LeftClick -= ContinueButton_LeftClick;
            newGameButton.LeftClick -= NewGameButton_LeftClick;
            loadButton.LeftClick -= LoadButton_LeftClick;
            multiplayerButton.LeftClick -= MultiplayerButton_LeftClick;
            myProfileButton.LeftClick -= MyProfileButton_LeftClick;
            systemSettingsButton.LeftClick -= SystemSettingsButton_LeftClick;
            creditsButton.LeftClick -= CreditsButton_LeftClick;
            mapEditorButton.LeftClick -= MapEditorButton_LeftClick;
            downloadableContentButton.LeftClick -= DownloadableContentButton_LeftClick;
            deluxeContentButton.LeftClick -= DeluxeContentButton_LeftClick;
            quitButton.LeftClick -= QuitButton_LeftClick;

            base.PreUnload();
        }

        /// <summary>
        /// Both panels close with animation when the window starts hiding, so no panel stays open
        /// through the hide.
        /// </summary>
        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);
            HidePlayPanel();
            HideContentPanel();
        }

        protected override void Refresh()
        {
            base.Refresh();

            var gameSerializationService = Cyrotor.Framework.Services.GetService<Cyrotor.Mercury.Game.IGameSerializationService>();
            var storageManagementService = Cyrotor.Framework.Services.GetService<Cyrotor.Framework.Storage.IStorageManagementService>();
            // The latest valid save decides everything about the continue entry below.
            latestPlayableGameSaveDescriptor = gameSerializationService.GetLatestValidGameSaveDescriptor();

            // Continue
            var isContinueShown = latestPlayableGameSaveDescriptor != null;

            // Load
            loadButton.UITransform.InteractiveSelf = true;

            // Continue
            continueButton.UITransform.VisibleSelf = isContinueShown;
            // Labels are rewritten only when a save exists. Without one they keep their previous
            // text, but the button is hidden.
            if (isContinueShown)
            {
                // Labels come from a wrapper around the save's storage container info; the turn
                // number fills a localized format.
                var gameSave = new Cyrotor.Mercury.UI.Wrappers.GameSave(latestPlayableGameSaveDescriptor.StorageContainerInfo);
                
                this.continueDescriptionCivilizationShadow.Text = gameSave.FactionName;
                this.continueDescriptionCivilization.Text = gameSave.FactionName;
                this.continueDescriptionTurn.Text = Utils.TextUtils.Localize("%JoinGameScreenTurnNumberFormat", gameSave.Turn);
            }

            // Deluxe Content
            this.deluxeContentButton.UITransform.VisibleSelf = IsDeluxeButtonShown();
        }

        /// <summary>
        /// True only when every check passes: the distribution service exists, the platform is
        /// Epic, GOG3 or Steam, the downloadable content service exists, and DownloadableContent2's
        /// identifier is subscribed. For example, any other platform returns false before the
        /// content service is looked up.
        /// </summary>
        private bool IsDeluxeButtonShown()
        {
            Cyrotor.Framework.DigitalDistribution.IDigitalDistributionService digitalDistributionService = Cyrotor.Framework.Services.GetService<Cyrotor.Framework.DigitalDistribution.IDigitalDistributionService>();

            if (digitalDistributionService == null)
            {
                return false;
            }

            bool isPlatformShowingDeluxeContentPage = false;

            Cyrotor.Framework.DigitalDistribution.DigitalPlatform digitalPlatform = digitalDistributionService.GetDigitalPlatform();
            // Any platform outside the three listed cases falls to default and leaves the flag
            // false.
            switch (digitalPlatform)
            {
                case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Epic:
                case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.GOG3:
                case Cyrotor.Framework.DigitalDistribution.DigitalPlatform.Steam:
                    isPlatformShowingDeluxeContentPage = true;
                    break;
                default:
                    break;
            }

            if (!isPlatformShowingDeluxeContentPage)
            {
                return false;
            }


            Cyrotor.Framework.DigitalDistribution.IDownloadableContentService downloadableContentService = Cyrotor.Framework.Services.GetService<Cyrotor.Framework.DigitalDistribution.IDownloadableContentService>();

            if (downloadableContentService == null)
            {
                return false;
            }

            if (!downloadableContentService.IsSubscribed(DownloadableContent2.DownloadableContentIdentifier))
            {
                return false;
            }

            return true;
        }

        #endregion UIScreen

        /// <summary>
        /// Clears the toggle before hiding, so its state matches the closed panel. The hide is
        /// animated unless instant is true.
        /// </summary>
        private void HidePlayPanel(bool instant = false)
        {
            this.playToggle.State = false;
            this.playShowable.Hide(instant);
        }

        private void HideContentPanel(bool instant = false)
        {
            this.contentToggle.State = false;
            this.contentShowable.Hide(instant);
        }

        /// <summary>
        /// Quits the application and returns true to mark the choice as handled.
        /// </summary>
        private bool OnQuitConfirmation()
        {
            Cyrotor.Framework.Application.Quit();
            return true;
        }

        #region User interface events

        /// <summary>
        /// Posts the staging state with a quick-start parameter. Without a runtime service the
        /// click does nothing.
        /// </summary>
        private void QuickStartButton_LeftClick(IUIButton button)
        {
            Cyrotor.Framework.Runtime.IRuntimeService runtimeService = Cyrotor.Framework.Services.GetService<Cyrotor.Framework.Runtime.IRuntimeService>();
            if (runtimeService != null)
            {
                runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(Cyrotor.Mercury.Runtime.RuntimeState_Staging), new Runtime.RuntimeStateQuickStartParameter());
            }
        }

        private void PlayToggle_Switch(IUIToggle playToggle, bool state)
        {
            // Closing the other panel first keeps at most one panel open; this panel then follows
            // the toggle's new state.
            HideContentPanel();

            playShowable.UpdateVisibility(state);
        }

        private void ContentToggle_Switch(IUIToggle contentToggle, bool state)
        {
            // Mirrors PlayToggle_Switch with the two panels swapped.
            HidePlayPanel();

            contentShowable.UpdateVisibility(state);
        }

        private void CommunityButton_LeftClick(IUIButton communityButton)
        {
            Helpers.WindowsUtils.ShowWindow<CommunityScreen>();
        }

        private void TutorialsButton_LeftClick(IUIButton tutorialButton)
        {
            // The origin is set on the window before it is shown.
            var window = Cyrotor.Mercury.UI.Helpers.WindowsUtils.GetWindow<TutorialVideosScreen>();
            window.SetOrigin(TutorialVideosScreen.Origin.MainMenu);
            Cyrotor.Mercury.UI.Helpers.WindowsUtils.ShowWindow(window);
        }

        private void ContinueButton_LeftClick(IUIButton continueButton)
        {
            // Uses the descriptor cached by the last Refresh and posts the out-game state with it
            // as the parameter.
            if (this.latestPlayableGameSaveDescriptor != null)
            {
                var runtimeService = Cyrotor.Framework.Services.GetService<Cyrotor.Framework.Runtime.IRuntimeService>();
                runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(Cyrotor.Mercury.Runtime.RuntimeState_OutGame), new Runtime.RuntimeStateGameSaveDescriptorParameter(latestPlayableGameSaveDescriptor));
            }
            else
            {
                Cyrotor.Diagnostics.Log("Tutorial not implemented yet");
            }
        }

        private void NewGameButton_LeftClick(IUIButton newGameButton)
        {
            Cyrotor.Framework.Runtime.IRuntimeService runtimeService = Cyrotor.Framework.Services.GetService<Cyrotor.Framework.Runtime.IRuntimeService>();
            if (runtimeService != null)
            {
                // Same staging state as quick start, but posted without a parameter.
                runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(Cyrotor.Mercury.Runtime.RuntimeState_Staging));
            }
        }

        private void LoadButton_LeftClick(IUIButton loadButton)
        {
            // The static Mode is set before the window is shown.
            LoadSavesScreen.Mode = LoadSavesScreen.GameSavesMode.Load;
            Helpers.WindowsUtils.ShowWindow<LoadSavesScreen>();
        }

        private void MultiplayerButton_LeftClick(IUIButton multiplayerButton)
        {
            Helpers.WindowsUtils.ShowWindow<JoinGameScreen>();
        }

        private void MyProfileButton_LeftClick(IUIButton myProfileButton)
        {
            Helpers.WindowsUtils.ShowWindow<ProfileScreen>();
        }

        private void SystemSettingsButton_LeftClick(IUIButton button)
        {
            Helpers.WindowsUtils.ShowWindow<SystemSettingsScreen>();
        }

        private void CreditsButton_LeftClick(IUIButton button)
        {
            Helpers.WindowsUtils.ShowWindow<CreditsScreen>();
        }

        private void DownloadableContentButton_LeftClick(IUIButton button)
        {
            Helpers.WindowsUtils.ShowWindow<DownloadableContentScreen>();
        }
        private void DeluxeContentButton_LeftClick(IUIButton source)
        {
            // Starts a process whose file name is a fixed web address, leaving the opening to the
            // operating system.
            Process.Start(new ProcessStartInfo()
            {
                FileName = "https://bonus.example"
            });
        }

        private void MapEditorButton_LeftClick(IUIButton mapEditorButton)
        {
            Cyrotor.Framework.Runtime.IRuntimeService runtimeService = Cyrotor.Framework.Services.GetService<Cyrotor.Framework.Runtime.IRuntimeService>();
            if (runtimeService != null)
            {
                // Posts the map editor state; nothing happens when the runtime service is missing.
                runtimeService?.Runtime.FiniteStateMachine.PostStateChange(typeof(Cyrotor.Mercury.Runtime.RuntimeState_MapEditor));
            }
        }

        private void QuitButton_LeftClick(IUIButton button)
        {
            // Both panels close before the confirmation appears. Quitting happens only through the
            // message's Yes button.
            HidePlayPanel();
            HideContentPanel();
            // Passes the shared message by reference, so it carries the lazily built buttons.
            MessageModalWindow.ShowMessage(ref QuitMessage);
        }

        /// <summary>
        /// Holds only the title and description keys. Its buttons stay null until QuitMessage first
        /// fills them, which is why callers go through QuitMessage.
        /// </summary>
        private static MessageModalWindow.Message quitMessage = new MessageModalWindow.Message()
        {
            Title = "%MainMenuExitToDesktopConfirmationTitle",
            Description = "%MainMenuExitToDesktopConfirmationDescription"
        };

        #endregion
    }
}

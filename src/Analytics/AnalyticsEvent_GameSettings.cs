/*
 * Posts a snapshot of the player's gameplay, interface and tutorial settings as one Prism session
 * event whenever the loading screen hides while a session is selected. Initialize subscribes to
 * session changes and loading-screen visibility and fetches the three settings services that
 * PostSettings reads. The session handler only tracks which session is current and never posts.
 * The trigger is the loading screen rather than a timer, so every hide during a selected session
 * sends another copy of the settings. Release removes both subscriptions and drops the session
 * service.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Tutorial;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Steamworks;
using Cyrotor.UI.Bindings;
using UnityEngine;
using UnityEngine.Profiling;

namespace Cyrotor.Mercury.Analytics
{
    [AnalyticsEventEndPoint(ApplicationAnalyticsEndPoints.Prism)]
    [AnalyticsEvent.EventRevision(3)]
    public class AnalyticsEvent_GameSettings : PrismAnalyticsEvent
    {
        /// <summary>
        /// Kept so that Release can unsubscribe from the same service instance it subscribed to.
        /// </summary>
        private ISessionService sessionService;
        private IGameplaySettingsService gameplaySettingsService;
        private IUISettingsService uiSettingsService;
        private ITutorialSettingsService tutorialSettingsService;
        /// <summary>
        /// Used only as a null check: a non-null value means a session is selected and settings may
        /// be posted on the next hide.
        /// </summary>
        private Session.Session currentSession;

        public override string EventName
        {
            get
            {
                return "GameSettings";
            }
        }

        public override PublicAnalyticEventId EventId { get { return PublicAnalyticEventId.STANDARD_SESSION_GAME_SETTINGS; } }

        public override EventScope Scope { get { return EventScope.Session; } }

        public override void Initialize()
        {
            base.Initialize();
            this.sessionService = Services.GetService<ISessionService>();
            this.sessionService.SessionChange += this.SessionService_SessionChange;
            LoadingScreen.VisibilityChanged += this.LoadingScreenOnVisibilityChanged;

            // Fetched once here and read on every post, so PostSettings depends on Initialize
            // having run first.
            this.gameplaySettingsService = Services.GetService<IGameplaySettingsService>();
            this.uiSettingsService = Services.GetService<IUISettingsService>();
            this.tutorialSettingsService = Services.GetService<ITutorialSettingsService>();
        }

        public override void Release()
        {
            LoadingScreen.VisibilityChanged -= this.LoadingScreenOnVisibilityChanged;

            // The null check makes a second Release call skip the unsubscribe; removing the
            // visibility handler again above is a no-op for a C# event.
            if (this.sessionService != null)
            {
                this.sessionService.SessionChange -= this.SessionService_SessionChange;
                this.sessionService = null;
            }
        }

        private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
        {
            switch (e.SessionChangeAction)
            {
                case SessionChangeAction.Selected:
                    // The cast requires the Mercury Session type; no metadata handler is attached,
                    // unlike the loading-time events, because only the session's presence matters
                    // here.
                    this.currentSession = (Session.Session)e.Session;
                    break;

                default:
                    // Relies on enum ordering: any action whose numeric value is below Selected
                    // clears the current session, while actions above it leave the selection as it
                    // is.
                    if (e.SessionChangeAction < SessionChangeAction.Selected && this.currentSession != null)
                    {
                        this.currentSession = null;
                    }
                    break;
            }
        }

        private void LoadingScreenOnVisibilityChanged(bool isVisible)
        {
            // Any hide with a session selected posts, so a second loading screen within the same
            // session sends the settings again.
            if (!isVisible && this.currentSession != null)
            {
                this.PostSettings();
            }
        }

        private void PostSettings()
        {
            // A fresh builder is allocated for each post and handed to PostMessage at the end.
            PrismContentBuilder prismDataBuilder = Analytics_Public.AllocatePrismDataBuilder();

            //Gameplay
            prismDataBuilder.Add("ActivateAutoSave", this.gameplaySettingsService.ActivateAutoSave);
            prismDataBuilder.Add("ActivateNarrator", this.gameplaySettingsService.ActivateNarrator);
            prismDataBuilder.Add("ActivateUnitVoices", this.gameplaySettingsService.ActivateUnitVoices);
            prismDataBuilder.Add("NumberOfAutoSavesToKeep", this.gameplaySettingsService.NumberOfAutoSavesToKeep);
            prismDataBuilder.Add("ChoreographyTimescale", this.gameplaySettingsService.ChoreographyTimescale);
            prismDataBuilder.Add("ActivateNextArmyFocus", this.gameplaySettingsService.ActivateNextArmyFocus);
            prismDataBuilder.Add("AutoSaveFrequency", this.gameplaySettingsService.AutoSaveFrequency);
            prismDataBuilder.Add("MonoPawnMode", this.gameplaySettingsService.MonoPawnMode);
            prismDataBuilder.Add("EdgePanningRate", this.gameplaySettingsService.EdgePanningRate);
            prismDataBuilder.Add("CameraHorizontalSpeed", this.gameplaySettingsService.CameraHorizontalSpeed);
            prismDataBuilder.Add("CameraVerticalSpeed", this.gameplaySettingsService.CameraVerticalSpeed);

            //Interface
            prismDataBuilder.Add("Language", this.uiSettingsService.Language);
            // The subtitle flags and ClockFormat go through ToString, so they are posted as text,
            // while the other values are passed as they are.
            prismDataBuilder.Add("DisplayVideoSubtitles", this.uiSettingsService.DisplayVideoSubtitles.ToString());
            prismDataBuilder.Add("DisplayNarratorSubtitles", this.uiSettingsService.DisplayNarratorSubtitles.ToString());
            prismDataBuilder.Add("DisplayAvatarSubtitles", this.uiSettingsService.DisplayAvatarSubtitles.ToString());
            prismDataBuilder.Add("ShowClock", this.uiSettingsService.ShowClock);
            prismDataBuilder.Add("ClockFormat", this.uiSettingsService.ClockFormat.ToString());
            prismDataBuilder.Add("InterfaceScale", this.uiSettingsService.InterfaceScale);
            prismDataBuilder.Add("TooltipDelay", this.uiSettingsService.TooltipDelay);
            prismDataBuilder.Add("ShowBattleView", this.uiSettingsService.ShowBattleView);
            prismDataBuilder.Add("Stylesheet", this.uiSettingsService.Stylesheet);
            prismDataBuilder.Add("AnimateBackgrounds", this.uiSettingsService.AnimateBackgrounds);
            prismDataBuilder.Add("BackgroundContrast", this.uiSettingsService.BackgroundContrast);
            prismDataBuilder.Add("ActivateDragDropMovementByClick", this.uiSettingsService.ActivateDragDropMovementByClick);
            prismDataBuilder.Add("ActivateNotificationAutoFocus", this.uiSettingsService.ActivateNotificationAutoFocus);

            //Tutorial
            prismDataBuilder.Add("ActivateTutorialSetting", this.tutorialSettingsService.ActivateTutorialSetting);

            this.PostMessage(prismDataBuilder);
        }
    }
}

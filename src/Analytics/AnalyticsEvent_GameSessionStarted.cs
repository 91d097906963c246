/*
 * Measures how long a game takes to load and posts one Prism session event when the loading screen
 * hides. Initialize subscribes to session changes and loading-screen visibility. Selecting a
 * session hooks its metadata, so a LoadingGame flag set to true starts the stopwatch. A hide while
 * a measurement is pending and a session is selected stops the timer and posts the timing, memory,
 * mode, slot count and game session id. Closing a session unhooks it and stops the timer without
 * posting, and Release undoes the subscriptions Initialize made.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI;
using System;
using UnityEngine.Profiling;

namespace Cyrotor.Mercury.Analytics
{
    [AnalyticsEventEndPoint(ApplicationAnalyticsEndPoints.Prism)]
    [AnalyticsEvent.EventRevision(3)]
    public class AnalyticsEvent_GameSessionStarted : PrismAnalyticsEvent
    {
        public override string EventName
        {
            get
            {
                return "GameSessionStarted";
            }
        }

        public override PublicAnalyticEventId EventId { get { return PublicAnalyticEventId.STANDARD_SESSION_GAME_STARTED; } }

        public override EventScope Scope { get { return EventScope.Session; } }

        /// <summary>
        /// Tells the loading-screen and session-close handlers whether a measurement is pending;
        /// each handler clears it before stopping the stopwatch, so a second hide or close does
        /// nothing more.
        /// </summary>
        private bool timerStarted = true;
        private Framework.Session.ISessionService sessionService;
        private Stopwatch timer;
        private Session.Session currentSession;
        public override void Initialize()
        {
            base.Initialize();
            this.sessionService = Services.GetService<ISessionService>();
            this.sessionService.SessionChange += this.SessionService_SessionChange;
            
            LoadingScreen.VisibilityChanged += this.LoadingScreenOnVisibilityChanged;
        }

        public override void Release()
        {
            LoadingScreen.VisibilityChanged -= this.LoadingScreenOnVisibilityChanged;

            // Unhooks the metadata handler before dropping the reference so the old session no
            // longer calls back into this event.
            if (this.currentSession != null)
            {
                this.currentSession.MetadataChange -= this.CurrentSession_MetadataChange;
                this.currentSession = null;
            }

            if (this.sessionService != null)
            {
                this.sessionService.SessionChange -= this.SessionService_SessionChange;
                this.sessionService = null;
            }
        }

        private void CurrentSession_MetadataChange(object sender, MetadataChangeEventArgs e)
        {
            // Reacts only to the LoadingGame key and only when its stored value is true; setting
            // it back to false leaves the timer running.
            if (e.Key == "LoadingGame" && this.currentSession.Metadata.GetMetadata<bool>("LoadingGame"))
            {
                this.timer.Start();
                this.timerStarted = true;
            }
        }

        private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
        {
            switch (e.SessionChangeAction)
            {
                case SessionChangeAction.Selected:
                    // The cast requires the selected session to be the Mercury Session type; any
                    // other type throws InvalidCastException here.
                    this.currentSession = (Session.Session)e.Session;

                    this.currentSession.MetadataChange += this.CurrentSession_MetadataChange;
                    break;

                case SessionChangeAction.Closed:
                    if (this.currentSession != null)
                    {
                        this.currentSession.MetadataChange -= this.CurrentSession_MetadataChange;
                        this.currentSession = null;
                    }

                    // A close while loading is being timed stops the stopwatch but posts nothing,
                    // so an abandoned load is not reported.
                    if (this.timerStarted)
                    {
                        this.timerStarted = false;
                        this.timer.Stop();
                    }
                    break;

                default: break;
            }
        }

        private void LoadingScreenOnVisibilityChanged(bool isVisible)
        {
            // All three conditions are needed: the screen must be closing, a measurement must be
            // pending, and a session must be selected to read the mode and slots from.
            if (!isVisible && this.timerStarted && this.currentSession != null)
            {
                this.timerStarted = false;
                this.timer.Stop();

                PrismContentBuilder prismDataBuilder = Analytics_Public.AllocatePrismDataBuilder();

                prismDataBuilder.Add("game_loading_time", this.timer.ElapsedSeconds.ToString());
                // Total allocated bytes divided by 1024 * 1024 gives whole mebibytes; for example,
                // 3,221,225,472 bytes becomes 3072.
                prismDataBuilder.Add("memory_usage", Convert.ToInt32(Profiler.GetTotalAllocatedMemoryLong() / (1024 * 1024)));
                // SessionMode is cast to int and used as an index into
                // AnalyticsHelper.SessionMode, so every mode value must lie inside that table's
                // range.
                prismDataBuilder.Add("is_multiplayer", AnalyticsHelper.SessionMode[(int)this.currentSession.SessionMode]);

                //Empire Number
                prismDataBuilder.Add("empire_number", this.currentSession.Slots.Count);

                // Game_session_id
                Analytics_Public.StartNewGameSession();
                // GameSessionId is read after StartNewGameSession, so the posted id is whatever
                // that call leaves in place.
                prismDataBuilder.Add("game_session_id", Analytics_Public.GameSessionId);
                this.PostMessage(prismDataBuilder);
            }
        }
    }
}

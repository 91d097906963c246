/*
 * Times game loading and posts a seven-field record to the internal Prism endpoint when the
 * loading screen hides. The session and metadata handlers follow the same pattern as the public
 * loading event. A selected session's LoadingGame flag turning true starts the stopwatch, and
 * closing the session stops it without posting. On hide, the handler fills a reusable array with
 * the loading time, memory, empire count, world size and the application's analytics id. The
 * counts and sizes come from the game and world snapshots rather than from the session.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Session;
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Steamworks;
using Cyrotor.UI.Bindings;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;

namespace Cyrotor.Mercury.Analytics
{
    [AnalyticsEventEndPoint(ApplicationAnalyticsEndPoints.PrismInternal)]
    public class AnalyticsEvent_InternalGameLoading : AnalyticsEvent
    {
        /// <summary>
        /// Starts false, so a hide before LoadingGame has become true posts nothing; each handler
        /// clears it before stopping the stopwatch.
        /// </summary>
        private bool timerStarted = false;
        private ISessionService sessionService;
        private Stopwatch timer;
        /// <summary>
        /// Allocated once in Initialize with exactly seven slots and overwritten on every post, so
        /// adding a field means growing that array and its length passed to PostMessage follows.
        /// </summary>
        private KeyValuePair<string, string>[] data;
        private Framework.Session.Session currentSession;

        public override void Initialize()
        {
            this.sessionService = Services.GetService<ISessionService>();
            this.sessionService.SessionChange += this.SessionService_SessionChange;
            LoadingScreen.VisibilityChanged += this.LoadingScreenOnVisibilityChanged;
            this.data = new KeyValuePair<string, string>[7];
        }

        public override void Release()
        {
            LoadingScreen.VisibilityChanged -= this.LoadingScreenOnVisibilityChanged;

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
            if (e.Key == "LoadingGame" && this.currentSession.Metadata.GetMetadata<bool>("LoadingGame"))
            {
                this.timer.Start();
                timerStarted = true;
            }
        }

        private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
        {
            switch (e.SessionChangeAction)
            {
                case SessionChangeAction.Selected:
                    // Stored as the framework session type without a cast, since only its Metadata
                    // and MetadataChange are used.
                    this.currentSession = e.Session;

                    this.currentSession.MetadataChange += this.CurrentSession_MetadataChange;
                    break;

                case SessionChangeAction.Closed:
                    if (this.currentSession != null)
                    {
                        this.currentSession.MetadataChange -= this.CurrentSession_MetadataChange;
                        this.currentSession = null;
                    }

                    if(timerStarted)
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
            // Unlike the public loading event, no selected session is required, because every
            // posted value comes from the timer, the profiler, the snapshots or the application.
            if (!isVisible && this.timerStarted)
            {
                this.timerStarted = false;
                this.timer.Stop();

                int getMemoryUsed = (int)(Profiler.GetTotalAllocatedMemoryLong() / 100000);

                // The local function reads the world snapshot on demand and puts height before
                // width; for example, a height of 64 and a width of 100 give "64x100".
                string GetWorldSize()
                {
                    return Snapshots.WorldSnapshot.PresentationData.WorldHeight.ToString() + 
                    "x" + Snapshots.WorldSnapshot.PresentationData.WorldWidth.ToString();
                }

                // Set property
                this.data[0] = new KeyValuePair<string, string>("GameSessionID", "notAvailableForNow");
                this.data[1] = new KeyValuePair<string, string>("LoadingTurn", "notAvailableForNow");
                this.data[2] = new KeyValuePair<string, string>("MajorEmpireCount", Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires.ToString());

                this.data[3] = new KeyValuePair<string, string>("LoadingTime", timer.ElapsedSeconds.ToString());
                this.data[4] = new KeyValuePair<string, string>("MemoryUsed", System.Math.Abs(getMemoryUsed).ToString());
                this.data[5] = new KeyValuePair<string, string>("WorldSize", GetWorldSize());


                // Tags the record with the application's analytics id rather than a game session
                // id.
                this.data[6] = new KeyValuePair<string, string>("ApplicationSessionID", Framework.Application.AnalyticsGuid.ToString());


                // Push
                Analytics_Internal.PostMessage("gameloading", data, this.data.Length);

            }
        }

    }
}

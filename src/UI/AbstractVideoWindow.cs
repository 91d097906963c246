/*
 * Base window that plays a video from the streaming assets Movies folder, shows timed subtitles
 * over it and relays started and finished callbacks to the caller. LoadVideo checks the file,
 * loads subtitles, stores the callbacks and assigns the renderer path; the renderer's ReadyToPlay
 * event then runs OnVideoReadyToPlay and the started callback once. Showing subscribes to
 * FinishedPlaying and may send an audio event; hiding clears subtitles and unsubscribes, and the
 * end of hiding stops the video and runs the finished callback. Subclasses decide when to show,
 * play and hide through the two virtual hooks.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Presentation;
using Cyrotor.IO;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Binders;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public abstract class AbstractVideoWindow : UIWindow
	{
		private const string SubtitleDatabaseNameFormat = "{0}_{1}";

		[SerializeField]
		private UIVideo videoRenderer;
		[SerializeField]
		private UIShowable subtitleShowable;
		[SerializeField]
		private UILabel subtitleLabel;

		private Action videoStartedCallback;
		private Action videoFinishedCallback;

		/// <summary>
		/// Sorted copy of the current video's subtitles; currentSubtitleIndex points into it, with
		/// -1 meaning none is on screen.
		/// </summary>
		private ListOfStruct<VideoSubtitleElement.Subtitle> currentVideoSubtitles = new ListOfStruct<VideoSubtitleElement.Subtitle>();
		private int currentSubtitleIndex;

		public float Progress
		{
			get
			{
				// A zero, negative or NaN duration means no usable length yet, so 0 is returned
				// instead of NaN or infinity.
				if (videoRenderer.Duration <= 0f || float.IsNaN(videoRenderer.Duration))
				{
					return 0f;
				}

				// For example, time 30 over a duration of 120 gives 0.25.
				return videoRenderer.Time / videoRenderer.Duration;
			}

			set
			{
				// Seeks to a fraction of the duration with no clamping: 0.25 on a 120-second video
				// sets the time to 30.
				videoRenderer.Time = value * videoRenderer.Duration;
			}
		}

		/// <summary>
		/// When true, showing and hiding send the full-screen video started and ended audio events.
		/// </summary>
		protected virtual bool StopSound
		{
			get { return true; }
		}

		private bool CanDisplaySubtitles
		{
			get { return Services.GetService<IUISettingsService>().DisplayVideoSubtitles; }
		}

		public void LoadVideo(string path, Action videoStartedCallback = null, Action videoFinishedCallback = null)
		{
			if (Application.CommandLineArguments.NoVideo)
			{
				Diagnostics.Log($"Skip playing video '{path}' because of the --novideo command line parameter.");
				// Both callbacks run at once so callers waiting on them still move on when no
				// video plays.
				videoStartedCallback?.Invoke();
				videoFinishedCallback?.Invoke();
				return;
			}

			string fullPath = $"{UnityEngine.Application.streamingAssetsPath}/Movies/{path}";
			if (!System.IO.File.Exists(fullPath))
			{
				Diagnostics.Log($"Skip playing video '{path}' because of the file is not found.");
				videoStartedCallback?.Invoke();
				videoFinishedCallback?.Invoke();
				return;
			}

			if (Shown)
			{
				// The same video requested again while shown is ignored; a different one hides the
				// window before the new path is set.
				if (videoRenderer.Path == fullPath)
				{
					Diagnostics.LogWarning("Trying to run the video " + fullPath + " multiple times.");
					return;
				}

				WindowsUtils.HideWindow(this, true);
			}

			SetupSubtitles(path);

			this.videoStartedCallback = videoStartedCallback;
			this.videoFinishedCallback = videoFinishedCallback;
			// The handler removes itself on its first call, so it runs once per load.
			videoRenderer.ReadyToPlay += VideoRenderer_ReadyToPlay;
			videoRenderer.Path = fullPath;
		}

		public void PlayVideo()
		{
			videoRenderer.Play();
		}

		public void PauseVideo()
		{
			videoRenderer.Pause();
		}

		protected override void Load()
		{
			videoRenderer.LoadIfNecessary();

			base.Load();

			// The renderer is enabled only when arguments are missing or the no-video flag is off.
			if (Application.CommandLineArguments == null || !Application.CommandLineArguments.NoVideo)
			{
				videoRenderer.enabled = true;
			}
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			// Subscribed on each show; removed in OnBeginHide or by the handler itself.
			videoRenderer.FinishedPlaying += VideoRenderer_FinishedPlaying;

			if (StopSound)
			{
				AudioUtils.SendAudioEvent(AudioEvents.FullScreenVideoStarted);
			}
		}

		protected override void OnEndShow(bool instant)
		{
			base.OnEndShow(instant);

			UIRenderPipelineAsset.ScreensThatHideBackground.Add(this);
		}

		protected override void OnBeginHide(bool instant)
		{
			// An empty list makes SpecificUpdate skip subtitle handling until the next load.
			currentVideoSubtitles.Clear();
			subtitleLabel.Text = string.Empty;

			UIRenderPipelineAsset.ScreensThatHideBackground.Remove(this);

			if (StopSound)
			{
				AudioUtils.SendAudioEvent(AudioEvents.FullScreenVideoEnded);
			}

			videoRenderer.FinishedPlaying -= VideoRenderer_FinishedPlaying;

			base.OnBeginHide(instant);
		}

		protected override void OnEndHide(bool instant)
		{
			videoRenderer.Stop();
			// The finished callback runs after the video stops and is cleared so it fires at most
			// once per load.
			videoRenderer.Path = string.Empty;

			videoFinishedCallback?.Invoke();
			videoFinishedCallback = null;


			subtitleShowable.Hide(true);

			base.OnEndHide(instant);
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();

			// Each frame first hides a subtitle whose range no longer covers the time, then looks
			// for a new one; with [0,2) and [2,5), at time 2.0 the first hides and the second
			// shows in the same frame.
			if (currentVideoSubtitles.Length > 0)
			{
				float time = videoRenderer.Time;
				HideCurrentSubtitleIfNecessary(time);

				if (currentSubtitleIndex < 0)
				{
					ShowNewSubtitleIfNecessary(time);
				}
			}
		}

		protected void SkipVideo()
		{
			// Clears the callbacks before invoking them, so they do not run again when the window
			// later hides.
			Action startedCallback = videoStartedCallback;
			Action finishedCallback = videoFinishedCallback;
			videoStartedCallback = null;
			videoFinishedCallback = null;
			startedCallback?.Invoke();
			finishedCallback?.Invoke();
		}

		/// <summary>
		/// Runs from the ReadyToPlay handler before the started callback.
		/// </summary>
		protected virtual void OnVideoReadyToPlay()
		{
		}

		/// <summary>
		/// Runs from the FinishedPlaying handler.
		/// </summary>
		protected virtual void OnVideoFinishedPlaying()
		{
		}

		protected void SetupSubtitles(string videoPath)
		{
			IUISettingsService uiSettingsService = Services.GetService<IUISettingsService>();
			// Disabled subtitles, a missing service or a missing database entry leave the list
			// empty, so no subtitles appear.
			if (uiSettingsService == null || !uiSettingsService.DisplayVideoSubtitles)
			{
				currentVideoSubtitles.Clear();
				return;
			}

			StaticString subtitlesDatabaseName = GetSubtitleDatabaseName(videoPath, uiSettingsService);
			VideoSubtitleElement subtitleElement = Databases.GetDatabase<VideoSubtitleElement>()?.GetValue(subtitlesDatabaseName);
			if (subtitleElement == null)
			{
				Diagnostics.LogWarning($"[FullScreenVideoWindow] No Database element found named '{subtitlesDatabaseName}' for video '{videoPath}'.");
				currentVideoSubtitles.Clear();
				return;
			}

			currentSubtitleIndex = -1;

			int length = subtitleElement.Subtitles.Length;
			// Resize makes room for all entries before the raw copy into Data.
			currentVideoSubtitles.Resize(length);
			Array.Copy(subtitleElement.Subtitles, currentVideoSubtitles.Data, length);
			// Ordered by end time, so where subtitles overlap the scan below picks the one ending
			// first.
			currentVideoSubtitles.Sort(CompareSubtitlesByEndTime);
		}

		private void HideCurrentSubtitleIfNecessary(float time)
		{
			if (currentSubtitleIndex >= 0)
			{
				VideoSubtitleElement.Subtitle subtitle = currentVideoSubtitles.Data[currentSubtitleIndex];
				// Each range includes Start and excludes End.
				if (time < subtitle.Start || time >= subtitle.End)
				{
					subtitleShowable.Hide(false);
					subtitleLabel.Text = string.Empty;

					currentSubtitleIndex = -1;
				}
			}
		}

		private void ShowNewSubtitleIfNecessary(float time)
		{
			int itemCount = currentVideoSubtitles.Length;
			// Linear scan from the start; the first subtitle covering the time wins.
			for (int i = 0; i < itemCount; i++)
			{
				ref VideoSubtitleElement.Subtitle subtitle = ref currentVideoSubtitles.Data[i];
				if (time >= subtitle.Start && time < subtitle.End)
				{
					currentSubtitleIndex = i;
					// In god mode the label shows debug text for the key instead of the key
					// itself.
					subtitleLabel.Text = GodMode.Enabled ? Utils.TextUtils.DebugInfoText(subtitle.Key) : subtitle.Key;
					subtitleShowable.Show(false);
					return;
				}
			}
		}

		private StaticString GetSubtitleDatabaseName(string videoPath, IUISettingsService uiSettingsService)
		{
			string language = uiSettingsService.Language;
			string videoNameWithoutPathAndExtension = System.IO.Path.GetFileNameWithoutExtension(videoPath);

			return new StaticString(string.Format(SubtitleDatabaseNameFormat, videoNameWithoutPathAndExtension, language));
		}

		private int CompareSubtitlesByEndTime(ref VideoSubtitleElement.Subtitle lhs, ref VideoSubtitleElement.Subtitle rhs)
		{
			return lhs.End.CompareTo(rhs.End);
		}

		private void VideoRenderer_ReadyToPlay(UIVideo uiVideo)
		{
			// Unsubscribed first so a later ready event for this load does not repeat the
			// callbacks.
			videoRenderer.ReadyToPlay -= VideoRenderer_ReadyToPlay;

			OnVideoReadyToPlay();

			videoStartedCallback?.Invoke();
			videoStartedCallback = null;
		}

		private void VideoRenderer_FinishedPlaying(UIVideo videoRenderer)
		{
			// The parameter shadows the field, hence the explicit this.
			this.videoRenderer.FinishedPlaying -= VideoRenderer_FinishedPlaying;

			OnVideoFinishedPlaying();
		}
	}
}

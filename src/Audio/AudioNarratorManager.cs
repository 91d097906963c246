/*
 * Plays narrator sentences as 2D Wwise events one at a time, with at most one sentence queued
 * behind the current one. When idle, PlaySentence starts the sentence at once. Otherwise it fades
 * the current sentence out and queues the new one; a sentence already queued is replaced and
 * reported as skipped. WwiseEventCallback is registered on every post: it forwards marker labels,
 * and on end-of-event it promotes the queued sentence to playing. Every transition is announced
 * through SentenceStateChange, and DoBindServices must have supplied the audio service before any
 * sentence is played.
 */
using Cyrotor.Framework;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Interop;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Audio
{
	public class AudioNarratorManager : Manager, IAudioNarratorService, IService
	{
		/// <summary>
		/// Lifecycle of a sentence as reported to SentenceStateChange listeners; None is only the
		/// manager's idle value and is never raised by this class.
		/// </summary>
		public enum SentenceState
		{
			None,
			Pending,
			Skipped,
			Playing,
			FadingOut,
			Ended
		}

		/// <summary>
		/// Fade length used when a sentence is stopped to make room for another or by request;
		/// shutdown ignores it and stops with no fade.
		/// </summary>
		[SerializeField]
		private int fadeOutMilliseconds = 1000;

		[SerializeField]
		private AkCurveInterpolation fadeOutCurve = AkCurveInterpolation.AkCurveInterpolation_SCurve;

		private IAudioService audioService;

		/// <summary>
		/// Tracks only the current sentence; a queued sentence has no stored state and is
		/// implicitly Pending.
		/// </summary>
		private SentenceState currentSentenceState;

		private AudioEventHandle currentSentenceAudioEventHandle;

		/// <summary>
		/// Holds at most one queued sentence; whenever it is non-null, a fade-out of the current
		/// sentence has already been requested.
		/// </summary>
		private AudioEventHandle pendingSentenceAudioEventHandle;

		public event EventHandler<AudioNarratorSentenceStateChangedEventArgs> SentenceStateChange;

		public event EventHandler<AudioNarratorSentenceLocalizationMarkerReachedEventArgs> SentenceLocalizationMarkerReached;

		public override IEnumerator DoShutdown()
		{
			// Stops the sentence instantly, then clears audioService so that Wwise callbacks
			// arriving later hit the null guard in WwiseEventCallback and are dropped.
			if (currentSentenceAudioEventHandle != null)
			{
				audioService.ExecuteActionOn2DEvent(currentSentenceAudioEventHandle, AkActionOnEventType.AkActionOnEventType_Stop, 0, AkCurveInterpolation.AkCurveInterpolation_Constant);
			}
			audioService = null;
			currentSentenceAudioEventHandle = null;
			pendingSentenceAudioEventHandle = null;
			currentSentenceState = SentenceState.None;
			return base.DoShutdown();
		}

		public void PlaySentence(AudioEventHandle audioEventHandle)
		{
			// A fade-out is already under way, so the new sentence only takes the queued slot and
			// no second stop is issued.
			if (pendingSentenceAudioEventHandle != null)
			{
				OnAudioNarratorSentenceStateChange(pendingSentenceAudioEventHandle, SentenceState.Skipped);
				pendingSentenceAudioEventHandle = audioEventHandle;
				OnAudioNarratorSentenceStateChange(audioEventHandle, SentenceState.Pending);
			}
			else if (currentSentenceAudioEventHandle == null)
			{
				// End-of-event and marker callbacks are both requested so that WwiseEventCallback
				// can report labels and advance the queue.
				audioService.Post2DEvent(audioEventHandle, AkCallbackType.AK_EndOfEvent | AkCallbackType.AK_Marker, WwiseEventCallback, null);
				currentSentenceAudioEventHandle = audioEventHandle;
				currentSentenceState = SentenceState.Playing;
				OnAudioNarratorSentenceStateChange(audioEventHandle, SentenceState.Playing);
			}
			else
			{
				// Queues the new sentence and fades out the current one; it starts when the
				// end-of-event callback for the faded sentence arrives.
				pendingSentenceAudioEventHandle = audioEventHandle;
				OnAudioNarratorSentenceStateChange(audioEventHandle, SentenceState.Pending);
				audioService.ExecuteActionOn2DEvent(currentSentenceAudioEventHandle, AkActionOnEventType.AkActionOnEventType_Stop, fadeOutMilliseconds, fadeOutCurve);
				currentSentenceState = SentenceState.FadingOut;
				OnAudioNarratorSentenceStateChange(currentSentenceAudioEventHandle, SentenceState.FadingOut);
			}
		}

		/// <summary>
		/// Stops the current sentence with a fade, or silently drops the queued one as skipped; a
		/// handle that matches neither is ignored.
		/// </summary>
		public void StopSentence(AudioEventHandle audioEventHandle)
		{
			if (currentSentenceAudioEventHandle == audioEventHandle)
			{
				StopCurrentSentence();
			}
			else if (pendingSentenceAudioEventHandle == audioEventHandle)
			{
				OnAudioNarratorSentenceStateChange(audioEventHandle, SentenceState.Skipped);
				pendingSentenceAudioEventHandle = null;
			}
		}

		public void StopCurrentSentence()
		{
			// Only a Playing sentence is faded, so repeated calls while FadingOut do not reissue
			// the stop.
			if (currentSentenceAudioEventHandle != null && currentSentenceState == SentenceState.Playing)
			{
				audioService.ExecuteActionOn2DEvent(currentSentenceAudioEventHandle, AkActionOnEventType.AkActionOnEventType_Stop, fadeOutMilliseconds, fadeOutCurve);
				currentSentenceState = SentenceState.FadingOut;
				OnAudioNarratorSentenceStateChange(currentSentenceAudioEventHandle, SentenceState.FadingOut);
			}
		}

		/// <summary>
		/// Registers itself as IAudioNarratorService only after the audio service has been
		/// received.
		/// </summary>
		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();
			yield return Services.DoWaitForBindService<IAudioService>(delegate(IAudioService s)
			{
				audioService = s;
			});
			Services.AddService(typeof(IAudioNarratorService), this);
		}

		private void OnAudioNarratorSentenceStateChange(AudioEventHandle audioEventHandle, SentenceState state)
		{
			this.SentenceStateChange?.Invoke(this, new AudioNarratorSentenceStateChangedEventArgs(audioEventHandle, state));
		}

		private void OnAudioNarratorSentenceLocalizationMarkerReached(AudioEventHandle audioEventHandle, string localizationMarkerLabel)
		{
			this.SentenceLocalizationMarkerReached?.Invoke(this, new AudioNarratorSentenceLocalizationMarkerReachedEventArgs(audioEventHandle, localizationMarkerLabel));
		}

		private void WwiseEventCallback(object cookie, AkCallbackType type, AkCallbackInfo info)
		{
			// Drops callbacks that arrive after shutdown.
			if (audioService == null)
			{
				return;
			}
			if (type == AkCallbackType.AK_Marker)
			{
				AkMarkerCallbackInfo akMarkerCallbackInfo = (AkMarkerCallbackInfo)info;
				// Markers from events other than the current sentence are ignored.
				if (akMarkerCallbackInfo.eventID == currentSentenceAudioEventHandle.ID)
				{
					OnAudioNarratorSentenceLocalizationMarkerReached(currentSentenceAudioEventHandle, akMarkerCallbackInfo.strLabel);
				}
			}
			else if (type == AkCallbackType.AK_EndOfEvent && ((AkEventCallbackInfo)info).eventID == currentSentenceAudioEventHandle.ID)
			{
				OnAudioNarratorSentenceStateChange(currentSentenceAudioEventHandle, SentenceState.Ended);
				currentSentenceAudioEventHandle = null;
				currentSentenceState = SentenceState.None;
				if (pendingSentenceAudioEventHandle != null)
				{
					audioService.Post2DEvent(pendingSentenceAudioEventHandle, AkCallbackType.AK_EndOfEvent | AkCallbackType.AK_Marker, WwiseEventCallback, null);
					currentSentenceAudioEventHandle = pendingSentenceAudioEventHandle;
					pendingSentenceAudioEventHandle = null;
					currentSentenceState = SentenceState.Playing;
					OnAudioNarratorSentenceStateChange(currentSentenceAudioEventHandle, SentenceState.Playing);
				}
			}
		}
	}
}

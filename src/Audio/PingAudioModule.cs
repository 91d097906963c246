/*
 * Plays a positional sound for each ping that newly appears in the ping snapshot. Update compares
 * the snapshot's ping array with a copy kept from the last processed frame. For each slot that
 * changes from unallocated to allocated, it posts the event for that ping's content type at the
 * ping's tile position. Sounds play through a pool of emitters, each registered as a Wwise audio
 * entity; an emitter is reused once its event ends, and the pool doubles when every emitter is
 * busy.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Interop;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Audio
{
	public class PingAudioModule : AudioModule
	{
		private class PingEmitter
		{
			/// <summary>
			/// Static, so each emitter gets a distinct entity name across all module instances.
			/// </summary>
			private static int instanceId;

			private AudioEntityGUID guid;

			/// <summary>
			/// Zero means idle; set from PostEvent and reset to zero by the end-of-event callback.
			/// </summary>
			private uint playingId;

			private IAudioService audioService;

			private IAudioManagmentService audioManagementService;

			public bool IsPlaying => playingId != 0;

			public PingEmitter(IAudioService audioService)
			{
				this.audioService = audioService;
				audioManagementService = (IAudioManagmentService)audioService;
				guid = audioManagementService.RegisterAudioEntity($"PingEmitter_{instanceId++}", Array.Empty<string>());
			}

			public void Play(AudioEventHandle audioEventHandle, Vector3 position)
			{
				// If registration produced an invalid entity, Play does nothing and the emitter
				// stays idle.
				if (guid.IsValid)
				{
					audioManagementService.SetAudioEntityPosition(guid, position, Vector3.forward, Vector3.up);
					playingId = audioService.PostEvent(audioEventHandle, guid, AkCallbackType.AK_EndOfEvent, WwiseCallback, null);
				}
			}

			private void WwiseCallback(object cookie, AkCallbackType type, AkCallbackInfo info)
			{
				if (type == AkCallbackType.AK_EndOfEvent)
				{
					playingId = 0u;
				}
			}
		}

		[SerializeField]
		[Tooltip("Defense/Offense/Desire")]
		private AudioEventHandleReference[] pingAudioEvents = new AudioEventHandleReference[3];

		private PingEmitter[] pingEmitterPool;

		private PingInfo[] previousPingInfos;

		private IAudioService audioService;

		private bool loaded;

		/// <summary>
		/// Starting at -1 lets the first snapshot frame of zero or more be processed.
		/// </summary>
		private int lastFrame = -1;

		protected override IEnumerator Load(IAudioService audioService)
		{
			this.audioService = audioService;
			previousPingInfos = new PingInfo[0];
			pingEmitterPool = new PingEmitter[0];
			// From an empty pool this yields max(0*2, 4, 1) = 4 emitters.
			GrowPingPool(4);
			loaded = true;
			yield break;
		}

		protected override void Release()
		{
			loaded = false;
			pingEmitterPool = null;
			previousPingInfos = null;
			audioService = null;
		}

		private void Update()
		{
			if (!loaded || !Presentation.Presentation.IsPresentationRunning)
			{
				return;
			}
			PingSnapshot.Data presentationData = Snapshots.PingSnapshot.PresentationData;
			// Each snapshot frame is handled once; repeated or older frames are skipped.
			if (presentationData.Pings.Frame > lastFrame)
			{
				lastFrame = presentationData.Pings.Frame;
				int previousPingCount = previousPingInfos.Length;
				int pingCount = presentationData.Pings.Data.Length;
				// Extends the saved copy so it has at least pingCount entries for the comparison
				// loop below.
				if (previousPingCount < pingCount)
				{
					Array.Resize(ref previousPingInfos, pingCount);
					Array.Copy(presentationData.Pings.Data, previousPingCount, previousPingInfos, previousPingCount, pingCount - previousPingCount);
				}
				for (int i = 0; i < pingCount; i++)
				{
					ref PingInfo pingInfo = ref presentationData.Pings.Data[i];
					ref PingInfo previousPingInfo = ref previousPingInfos[i];
					// A negative PoolAllocationIndex marks a free slot, so a change from negative
					// to non-negative means a ping was created since the last processed frame.
					if (pingInfo.PoolAllocationIndex >= 0 && previousPingInfo.PoolAllocationIndex < 0)
					{
						AudioEventHandleReference pingAudioEvent = pingAudioEvents[(int)pingInfo.PingContent];
						NotifyNewPing(pingAudioEvent, new WorldPosition(pingInfo.TileIndex).ToVector3(false));
					}
				}
				// Saves this frame's data for the next comparison.
				Array.Copy(presentationData.Pings.Data, previousPingInfos, pingCount);
			}
		}

		private void NotifyNewPing(AudioEventHandleReference audioEvent, Vector3 position)
		{
			int emitterIndex = -1;
			for (int i = 0; i < pingEmitterPool.Length; i++)
			{
				if (!pingEmitterPool[i].IsPlaying)
				{
					emitterIndex = i;
					break;
				}
			}
			// Every emitter is busy; GrowPingPool returns the old length, which is the index of
			// the first newly created emitter.
			if (emitterIndex < 0)
			{
				emitterIndex = GrowPingPool();
			}
			pingEmitterPool[emitterIndex].Play(audioEvent.Value, position);
		}

		private int GrowPingPool(int minSize = 0)
		{
			int oldLength = pingEmitterPool.Length;
			// Doubles the pool, with a floor of minSize and 1; for example, 4 grows to 8, and 0
			// with no minimum grows to 1.
			int newSize = Math.Max(Math.Max(oldLength * 2, minSize), 1);
			Array.Resize(ref pingEmitterPool, newSize);
			for (int i = oldLength; i < pingEmitterPool.Length; i++)
			{
				pingEmitterPool[i] = new PingEmitter(audioService);
			}
			return oldLength;
		}
	}
}

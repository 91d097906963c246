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
		/// <summary>
		/// One registered audio entity that plays a single positioned ping at a time.
		/// </summary>
		private class PingEmitter
		{
			private static int instanceId;

			private AudioEntityGUID guid;

			private uint playingId;

			private IAudioService audioService;

			private IAudioManagmentService audioManagementService;

			/// <summary>
			/// The played ID is cleared on end of event, so a zero ID marks the emitter as free for
			/// reuse.
			/// </summary>
			public bool IsPlaying => playingId != 0;

			public PingEmitter(IAudioService audioService)
			{
				this.audioService = audioService;
				audioManagementService = (IAudioManagmentService)audioService;
				// The static counter gives each emitter a distinct entity name across all
				// instances.
				guid = audioManagementService.RegisterAudioEntity($"PingEmitter_{instanceId++}", Array.Empty<string>());
			}

			public void Play(AudioEventHandle audioEventHandle, Vector3 position)
			{
				// With an invalid entity nothing is posted and the emitter stays free.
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

		private int lastFrame = -1;

		protected override IEnumerator Load(IAudioService audioService)
		{
			this.audioService = audioService;
			previousPingInfos = new PingInfo[0];
			pingEmitterPool = new PingEmitter[0];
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
			// Ping data is processed once per new snapshot frame; a repeated or older frame is
			// skipped.
			if (presentationData.Pings.Frame > lastFrame)
			{
				lastFrame = presentationData.Pings.Frame;
				int num = previousPingInfos.Length;
				int num2 = presentationData.Pings.Data.Length;
				if (num < num2)
				{
					Array.Resize(ref previousPingInfos, num2);
					// Newly appended slots copy the current data, so they are treated as already
					// known and make no sound this frame.
					Array.Copy(presentationData.Pings.Data, num, previousPingInfos, num, num2 - num);
				}
				for (int i = 0; i < num2; i++)
				{
					ref PingInfo reference = ref presentationData.Pings.Data[i];
					ref PingInfo reference2 = ref previousPingInfos[i];
					// A ping sounds only when its slot goes from unallocated (negative index) to
					// allocated since the last frame.
					if (reference.PoolAllocationIndex >= 0 && reference2.PoolAllocationIndex < 0)
					{
						AudioEventHandleReference pingAudioEvent = pingAudioEvents[(int)reference.PingContent];
						NotifyNewPing(pingAudioEvent, new WorldPosition(reference.TileIndex).ToVector3(false));
					}
				}
				Array.Copy(presentationData.Pings.Data, previousPingInfos, num2);
			}
		}

		private void NotifyNewPing(AudioEventHandleReference audioEvent, Vector3 position)
		{
			// The first free emitter is used; if all are busy the pool grows and the first new
			// slot is returned.
			int num = -1;
			for (int i = 0; i < pingEmitterPool.Length; i++)
			{
				if (!pingEmitterPool[i].IsPlaying)
				{
					num = i;
					break;
				}
			}
			if (num < 0)
			{
				num = GrowPingPool();
			}
			pingEmitterPool[num].Play(audioEvent.Value, position);
		}

		private int GrowPingPool(int minSize = 0)
		{
			int result = pingEmitterPool.Length;
			// Doubles the size, at least minSize and at least one; for example 4 becomes 8, and 0
			// with minSize 4 becomes 4.
			int num = Math.Max(Math.Max(result * 2, minSize), 1);
			Array.Resize(ref pingEmitterPool, num);
			for (int i = result; i < pingEmitterPool.Length; i++)
			{
				pingEmitterPool[i] = new PingEmitter(audioService);
			}
			// Returns the old length, which is the index of the first newly created emitter.
			return result;
		}
	}
}

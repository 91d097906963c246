// Stand-in for the audio layer's services; there is no audio device here, every call is accepted and recorded, and audio events go to the registered modules.
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Wwise.Interop;
using UnityEngine;

namespace Cyrotor.Wwise.Audio
{
	public class AudioService : IAudioService, IAudioModulesService, IAudioManagmentService, IAudioOptionsService, IBankService, IMusicService
	{
		private readonly List<AudioServiceRecord> records = new List<AudioServiceRecord>();

		private readonly List<AudioModule> audioModules = new List<AudioModule>();

		private readonly Dictionary<AudioEntityGUID, string> audioEntities = new Dictionary<AudioEntityGUID, string>();

		private readonly Dictionary<AudioEntityGUID, Vector3> audioEntityPositions = new Dictionary<AudioEntityGUID, Vector3>();

		private readonly HashSet<AudioBank> loadedBanks = new HashSet<AudioBank>();

		private readonly Dictionary<int, MusicLayer> musicLayers = new Dictionary<int, MusicLayer>();

		private ulong nextAudioEntityGUID = 1UL << 32;

		private uint nextPlayingID = 1;

		private float musicIntervalDuration = 30f;

		public AudioService()
		{
			this.MasterEnabled = true;
			this.MasterVolume = 1f;
			this.MusicEnabled = true;
			this.MusicVolume = 1f;
			this.SFXEnabled = true;
			this.SFXVolume = 1f;
			this.GUIEnabled = true;
			this.GUIVolume = 1f;
			this.VoiceEnabled = true;
			this.VoiceVolume = 1f;
		}

		public event EventHandler<MusicIntervalDurationChangeEventArgs> OnMusicIntervalDurationChange;

		public event Action<MusicLayer, string> MarkerReached;

		public IReadOnlyList<AudioServiceRecord> Records
		{
			get
			{
				return this.records;
			}
		}

		public IReadOnlyList<AudioModule> AudioModules
		{
			get
			{
				return this.audioModules;
			}
		}

		public IEnumerable<AudioBank> LoadedBanks
		{
			get
			{
				return this.loadedBanks;
			}
		}

		public bool MasterEnabled { get; set; }

		public float MasterVolume { get; set; }

		public bool MusicEnabled { get; set; }

		public float MusicVolume { get; set; }

		public bool SFXEnabled { get; set; }

		public float SFXVolume { get; set; }

		public bool GUIEnabled { get; set; }

		public float GUIVolume { get; set; }

		public bool VoiceEnabled { get; set; }

		public float VoiceVolume { get; set; }

		public bool MuteWhenLostFocus { get; set; }

		public bool HeadphoneMode { get; set; }

		public SpeakerConfiguration SpeakerConfiguration { get; set; }

		public float MusicIntervalDuration
		{
			get
			{
				return this.musicIntervalDuration;
			}
			set
			{
				if (this.musicIntervalDuration != value)
				{
					this.musicIntervalDuration = value;
					this.OnMusicIntervalDurationChange?.Invoke(this, new MusicIntervalDurationChangeEventArgs(value));
				}
			}
		}

		public void ClearRecords()
		{
			this.records.Clear();
		}

		public uint Post2DEvent(AudioEventHandle audioEventHandle)
		{
			return this.PostEvent(audioEventHandle, AudioEntityGUID.Invalid);
		}

		public uint Post2DEvent(AudioEventHandle audioEventHandle, AkCallbackType callbackType, AkCallbackManager.EventCallback callback, object cookie)
		{
			return this.PostEvent(audioEventHandle, AudioEntityGUID.Invalid, callbackType, callback, cookie);
		}

		public uint PostEvent(AudioEventHandle audioEventHandle, AudioEntityGUID audioEntityGUID)
		{
			return this.PostEvent(audioEventHandle, audioEntityGUID, 0, null, null);
		}

		public uint PostEvent(AudioEventHandle audioEventHandle, AudioEntityGUID audioEntityGUID, AkCallbackType callbackType, AkCallbackManager.EventCallback callback, object cookie)
		{
			if (audioEventHandle == null)
			{
				return 0;
			}
			uint playingID = this.nextPlayingID++;
			this.records.Add(new AudioServiceRecord { CallType = AudioServiceCallType.PostEvent, Handle = audioEventHandle, AudioEntityGUID = audioEntityGUID, PlayingID = playingID });
			return playingID;
		}

		public void ExecuteActionOn2DEvent(AudioEventHandle audioEventHandle, AkActionOnEventType actionType, int transitionDuration, AkCurveInterpolation curveInterpolation)
		{
			this.ExecuteActionOnEvent(audioEventHandle, actionType, AudioEntityGUID.Invalid, transitionDuration, curveInterpolation);
		}

		public void ExecuteActionOnEvent(AudioEventHandle audioEventHandle, AkActionOnEventType actionType, AudioEntityGUID audioEntityGUID, int transitionDuration, AkCurveInterpolation curveInterpolation)
		{
			this.records.Add(new AudioServiceRecord { CallType = AudioServiceCallType.ExecuteActionOnEvent, Handle = audioEventHandle, AudioEntityGUID = audioEntityGUID, Value = (float)actionType });
		}

		public void StopPlayingID(uint playingID, int transitionDuration, AkCurveInterpolation curveInterpolation)
		{
			this.records.Add(new AudioServiceRecord { CallType = AudioServiceCallType.StopPlayingID, PlayingID = playingID });
		}

		public void Set2DSwitch(AudioSwitchHandle audioSwitchHandle)
		{
			this.SetSwitch(audioSwitchHandle, AudioEntityGUID.Invalid);
		}

		public void SetSwitch(AudioSwitchHandle audioSwitchHandle, AudioEntityGUID audioEntityGUID)
		{
			this.records.Add(new AudioServiceRecord { CallType = AudioServiceCallType.SetSwitch, Handle = audioSwitchHandle, AudioEntityGUID = audioEntityGUID });
		}

		public void SetState(AudioStateHandle audioStateHandle)
		{
			this.records.Add(new AudioServiceRecord { CallType = AudioServiceCallType.SetState, Handle = audioStateHandle });
		}

		public void SetRTPCValue(AudioGameParameterHandle audioGameParameterHandle, float value)
		{
			this.SetRTPCValue(audioGameParameterHandle, value, AudioEntityGUID.Invalid);
		}

		public void SetRTPCValue(AudioGameParameterHandle audioGameParameterHandle, float value, AudioEntityGUID audioEntityGUID)
		{
			this.records.Add(new AudioServiceRecord { CallType = AudioServiceCallType.SetRTPCValue, Handle = audioGameParameterHandle, AudioEntityGUID = audioEntityGUID, Value = value });
		}

		public void SendAudioEvent(StaticString audioEventName, params object[] args)
		{
			this.records.Add(new AudioServiceRecord { CallType = AudioServiceCallType.SendAudioEvent, AudioEventName = audioEventName, Arguments = args });
			AudioModule[] modules = this.audioModules.ToArray();
			for (int index = 0; index < modules.Length; index++)
			{
				if (modules[index] != null && modules[index].IsLoaded)
				{
					modules[index].DoProcessAudioEvent(audioEventName, args);
				}
			}
		}

		public void RegisterAudioModule(AudioModule audioModule)
		{
			if (audioModule != null && !this.audioModules.Contains(audioModule))
			{
				this.audioModules.Add(audioModule);
			}
		}

		public void UnregisterAudioModule(AudioModule audioModule)
		{
			if (audioModule != null && this.audioModules.Remove(audioModule))
			{
				audioModule.DoRelease();
			}
		}

		public IEnumerator DoLoadAudioModules()
		{
			AudioModule[] modules = this.audioModules.ToArray();
			for (int index = 0; index < modules.Length; index++)
			{
				if (modules[index] != null && !modules[index].IsLoaded)
				{
					yield return modules[index].DoLoad(this);
				}
			}
		}

		public void ReleaseAudioModules()
		{
			for (int index = this.audioModules.Count - 1; index >= 0; index--)
			{
				if (this.audioModules[index] != null)
				{
					this.audioModules[index].DoRelease();
				}
			}
		}

		public T GetAudioModule<T>() where T : AudioModule
		{
			for (int index = 0; index < this.audioModules.Count; index++)
			{
				T audioModule = this.audioModules[index] as T;
				if (audioModule != null)
				{
					return audioModule;
				}
			}
			return null;
		}

		public bool TryGetAudioModule<T>(ref T audioModule) where T : AudioModule
		{
			audioModule = this.GetAudioModule<T>();
			return audioModule != null;
		}

		public AudioEntityGUID RegisterAudioEntity(string name, params string[] tags)
		{
			AudioEntityGUID audioEntityGUID = new AudioEntityGUID(this.nextAudioEntityGUID++);
			this.audioEntities.Add(audioEntityGUID, name);
			return audioEntityGUID;
		}

		public void UnregisterAudioEntity(AudioEntityGUID audioEntityGUID)
		{
			this.audioEntities.Remove(audioEntityGUID);
			this.audioEntityPositions.Remove(audioEntityGUID);
		}

		public void SetAudioEntityPosition(AudioEntityGUID audioEntityGUID, Vector3 position, Vector3 forward, Vector3 up)
		{
			this.audioEntityPositions[audioEntityGUID] = position;
		}

		public void LoadBank(AudioBank audioBank)
		{
			if (audioBank != null)
			{
				this.loadedBanks.Add(audioBank);
			}
		}

		public AsyncOperation LoadBankAsync(AudioBank audioBank)
		{
			this.LoadBank(audioBank);
			return AsyncOperation.Completed();
		}

		public void UnloadBank(AudioBank audioBank)
		{
			if (audioBank != null)
			{
				this.loadedBanks.Remove(audioBank);
			}
		}

		public MusicLayer GetOrCreateMusicLayer(int id, string name)
		{
			MusicLayer musicLayer;
			if (!this.musicLayers.TryGetValue(id, out musicLayer))
			{
				musicLayer = new MusicLayer(id, name);
				this.musicLayers.Add(id, musicLayer);
			}
			return musicLayer;
		}

		public void StartMusicLayer(int id)
		{
			MusicLayer musicLayer;
			if (this.musicLayers.TryGetValue(id, out musicLayer) && !musicLayer.IsPlaying)
			{
				musicLayer.IsPlaying = true;
				if (musicLayer.Playlist.Count == 0)
				{
					musicLayer.ForceRefillPlaylist();
				}
				this.records.Add(new AudioServiceRecord { CallType = AudioServiceCallType.StartMusicLayer, Value = id });
			}
		}

		public void StopMusicLayer(int id)
		{
			MusicLayer musicLayer;
			if (this.musicLayers.TryGetValue(id, out musicLayer) && musicLayer.IsPlaying)
			{
				musicLayer.IsPlaying = false;
				this.records.Add(new AudioServiceRecord { CallType = AudioServiceCallType.StopMusicLayer, Value = id });
			}
		}

		public void StopAllMusicLayers()
		{
			foreach (int id in new List<int>(this.musicLayers.Keys))
			{
				this.StopMusicLayer(id);
			}
		}
	}
}

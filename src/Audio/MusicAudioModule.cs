/*
 * Maps game audio events to named music layers held by the music service, and builds the in-game
 * ambiance playlist from the local empire's era and faction. Load turns the serialized playlist
 * references into handles, creates one layer per playlist with its own fill strategy, silence and
 * repeat settings, and subscribes to music-interval changes. Release undoes that work, so it must
 * follow Load. ProcessAudioEvent then starts and stops layers and sets end-game states as events
 * arrive, and keeps an in-game flag so ambiance only resumes during a game. FillPlaylist_Ambiance
 * is the ambiance layer's fill delegate: it reads the current snapshots, sorts tracks into start,
 * soundscape and orchestral pools by tag, and interleaves them using per-era settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cyrotor.Framework;
using Cyrotor.Extensions;
using Cyrotor.Mercury.Interop;
using static Cyrotor.Mercury.UI.EndGameWindow;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Interop;
using UnityEngine;
using Random = System.Random;

namespace Cyrotor.Mercury.Audio
{
	public class MusicAudioModule : AudioModule
	{
		/// <summary>
		/// Holds the local empire's audio-relevant state, read fresh from the presentation
		/// snapshots on each ambiance fill.
		/// </summary>
		private struct EmpireAudioContext
		{
			public int LocalEmpireIndex;

			public int CurrentEraIndex;

			public string CurrentEraName;

			public string CurrentFactionName;

			public CivilizationInfo CivilizationInfo;

			/// <summary>
			/// The era index must be 0 to 6, which matches the seven entries settingsPerEra has by
			/// default. A default-constructed context fails this check because its names are null.
			/// </summary>
			public bool IsValid => LocalEmpireIndex >= 0 && CurrentEraIndex >= 0 && CurrentEraIndex <= 6 && !string.IsNullOrEmpty(CurrentEraName) && !string.IsNullOrEmpty(CurrentFactionName);

			public static EmpireAudioContext Build()
			{
				// A missing snapshot yields the default context. Callers detect that through
				// IsValid rather than a null or an exception.
				if (Snapshots.GameSnapshot == null || Snapshots.GameSnapshot.PresentationData == null)
				{
					Diagnostics.LogError("[Music] EmpireAudioContext.Build: GameSnapshot is null.");
					return default(EmpireAudioContext);
				}
				if (Snapshots.CivilizationSnapshot == null || Snapshots.CivilizationSnapshot.PresentationData == null)
				{
					Diagnostics.LogError("[Music] EmpireAudioContext.Build: CivilizationSnapshot is null.");
					return default(EmpireAudioContext);
				}
				GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
				// The local empire index is read as a byte and used to index EmpireInfo for the
				// era and the current faction.
				byte empireIndex = presentationData.LocalEmpireInfo.EmpireIndex;
				return new EmpireAudioContext{
					LocalEmpireIndex = empireIndex,
					CurrentEraIndex = presentationData.EmpireInfo[empireIndex].EraIndex,
					CurrentEraName = presentationData.EmpireInfo[empireIndex].EraDefinitionName.ToString(),
					CurrentFactionName = presentationData.EmpireInfo[empireIndex].CurrentFactionDefinitionName.ToString(),
					CivilizationInfo = Snapshots.CivilizationSnapshot.PresentationData.CivilizationInfo
				};
			}
		}

		/// <summary>
		/// Holds, for each era, how many soundscape tracks may play between two orchestral tracks.
		/// </summary>
		[Serializable]
		private class SoundscapeSettings
		{
			[Serializable]
			public struct EraSettings
			{
				[SerializeField]
				public int MinimumSoundscapesBetweenOrchestrals;

				[SerializeField]
				public int MaximumSoundscapesBetweenOrchestrals;

				/// <summary>
				/// A value of -1 marks a failed lookup, and IsValid rejects it. If Invalid reaches
				/// PeekRange, random.Next(-1, 0) returns -1, so no soundscapes are taken and each
				/// pass adds only an orchestral track.
				/// </summary>
				public static EraSettings Invalid => new EraSettings
				{
					MinimumSoundscapesBetweenOrchestrals = -1,
					MaximumSoundscapesBetweenOrchestrals = -1
				};

				public bool IsValid => MinimumSoundscapesBetweenOrchestrals >= 0 && MaximumSoundscapesBetweenOrchestrals >= 0;
			}

			[SerializeField]
			private EraSettings[] settingsPerEra = new EraSettings[7];

			public EraSettings GetEraSettings(int era)
			{
				if (era < 0 || era >= settingsPerEra.Length)
				{
					Diagnostics.LogError($"[Music] Era settings is not set for era {era}.");
					return EraSettings.Invalid;
				}
				return settingsPerEra[era];
			}
		}

		/// <summary>
		/// A list consumed from the front after shuffling. The Random is static and shared, and the
		/// first construction seeds it from the current millisecond, which gives one of 1000 seeds.
		/// </summary>
		private class AudioEventShufflePool : IEnumerable<AudioEventHandle>, IEnumerable
		{
			private static Random random;

			private readonly List<AudioEventHandle> list = new List<AudioEventHandle>();

			public bool IsEmpty => list.Count == 0;

			public AudioEventShufflePool()
			{
				if (random == null)
				{
					random = new Random(DateTime.Now.Millisecond);
				}
			}

			public void Add(AudioEventHandle item)
			{
				list.Add(item);
			}

			public void AddRange(IEnumerable<AudioEventHandle> collection)
			{
				list.AddRange(collection);
			}

			/// <summary>
			/// Removes the item it returns. On an empty pool it returns null rather than throwing.
			/// </summary>
			public AudioEventHandle Peek()
			{
				if (list.Count == 0)
				{
					return null;
				}
				AudioEventHandle result = list[0];
				list.RemoveAt(0);
				return result;
			}

			/// <summary>
			/// The count is drawn uniformly from min to max inclusive; max + 1 is needed because
			/// Next's upper bound is exclusive. With min 2 and max 4 it takes 2, 3 or 4 items, or
			/// fewer if the pool runs out. Items are removed lazily as the caller enumerates.
			/// </summary>
			public IEnumerable<AudioEventHandle> PeekRange(int min, int max)
			{
				for (int count = random.Next(min, max + 1); count > 0 && list.Count > 0; count--)
				{
					yield return list[0];
					list.RemoveAt(0);
				}
			}

			public void Shuffle()
			{
				// Uses the shared static Random, so all pools draw from one sequence.
				list.Shuffle(random);
			}

			public void Dump(StringBuilder content)
			{
				for (int i = 0; i < list.Count; i++)
				{
					content.AppendLine("- " + list[i].EditorName);
				}
			}

			/// <summary>
			/// Enumerating does not remove items. Passing the pool to List.AddRange copies what
			/// remains without draining it.
			/// </summary>
			public IEnumerator<AudioEventHandle> GetEnumerator()
			{
				return list.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return list.GetEnumerator();
			}
		}

		/// <summary>
		/// These serialized references are resolved to handles once in Load, and only the resolved
		/// arrays are given to the layers.
		/// </summary>
		[SerializeField]
		internal AudioEventHandleReference[] OutgamePlaylistReferences;

		[SerializeField]
		internal AudioEventHandleReference[] AmbiancePlaylistReferences;

		[SerializeField]
		internal AudioEventHandleReference[] BattlePlaylistReferences;

		[SerializeField]
		internal AudioEventHandleReference[] EndGameCameraSequencePlaylistReferences;

		[SerializeField]
		internal AudioEventHandleReference[] EndGamePodiumPlaylistReferences;

		[SerializeField]
		internal AudioEventHandleReference[] EndGameResignPlaylistReferences;

		/// <summary>
		/// The enabled state is set when end-game cinematic or resign music starts. The disabled
		/// state is set when the Stats panel hides.
		/// </summary>
		[SerializeField]
		internal AudioStateHandleReference EndGameEnabledState;

		[SerializeField]
		internal AudioStateHandleReference EndGameDisabledState;

		/// <summary>
		/// The duration is in seconds; InitializeMusicLayer converts it to whole milliseconds.
		/// </summary>
		[SerializeField]
		[Range(0f, 5f)]
		private float transitionDuration = 1f;

		[SerializeField]
		private AkCurveInterpolation transitionCurveInterpolation = AkCurveInterpolation.Constant;

		[SerializeField]
		private SoundscapeSettings soundscapeSettings;

		/// <summary>
		/// Minimum silence is the interval times this ratio, and maximum silence is the interval
		/// itself. An interval of 60 with ratio 0.25 gives silences from 15 to 60.
		/// </summary>
		[SerializeField]
		[Range(0f, 1f)]
		private float minimumSilenceDurationBetweenTracksRatio = 0.25f;

		/// <summary>
		/// When set, FillPlaylist_Ambiance assembles a text description of the context, the pools,
		/// the era settings and the resulting playlist.
		/// </summary>
		[SerializeField]
		private bool verbose;

		private IAudioOptionsService audioOptionService;

		private IAudioService audioService;

		private IMusicService musicService;

		/// <summary>
		/// Holds every layer made by InitializeMusicLayer. The interval-change handler walks this
		/// list.
		/// </summary>
		private readonly List<MusicLayer> musicLayers = new List<MusicLayer>();

		private AudioEventHandle[] outgamePlaylist;

		private AudioEventHandle[] ambiancePlaylist;

		private AudioEventHandle[] battlePlaylist;

		private AudioEventHandle[] endGameCameraSequencePlaylist;

		private AudioEventHandle[] endGamePodiumPlaylist;

		private AudioEventHandle[] endGameResignPlaylist;

		private MusicLayer ambianceMusicLayer;

		/// <summary>
		/// Kept only so the invalid-context error can name the event that triggered the refill.
		/// </summary>
		private StaticString lastAudioEvent;

		/// <summary>
		/// Set on GameStarted and cleared on GameLeft and Release. It gates the ambiance restart
		/// after a video and the refill on a civilization transition.
		/// </summary>
		private bool inGame;

		/// <summary>
		/// The fill method matches these names as literal strings, so a change here must be
		/// repeated there.
		/// </summary>
		private static class AmbianceTags
		{
			public const string Orchestral = "Orchestral";

			public const string Soundscape = "Soundscape";

			public const string OnStartSuffix = ".OnStart";

			public const string PreviouslyPlayedSuffix = ".PreviouslyPlayed";
		}

		/// <summary>
		/// Both services are required; a missing one throws MissingServiceException. The coroutine
		/// finishes in its first step.
		/// </summary>
		protected override IEnumerator Load(IAudioService audioService)
		{
			this.audioService = audioService;
			audioOptionService = Framework.Services.GetService<IAudioOptionsService>();
			if (audioOptionService == null)
			{
				throw new MissingServiceException(typeof(IAudioOptionsService));
			}
			audioOptionService.OnMusicIntervalDurationChange += IAudioOptionService_OnIntervalDurationChange;
			musicService = Framework.Services.GetService<IMusicService>();
			if (musicService == null)
			{
				throw new MissingServiceException(typeof(IMusicService));
			}
			outgamePlaylist = OutgamePlaylistReferences.Select((AudioEventHandleReference reference) => reference.Value).ToArray();
			ambiancePlaylist = AmbiancePlaylistReferences.Select((AudioEventHandleReference reference) => reference.Value).ToArray();
			battlePlaylist = BattlePlaylistReferences.Select((AudioEventHandleReference reference) => reference.Value).ToArray();
			endGameCameraSequencePlaylist = EndGameCameraSequencePlaylistReferences.Select((AudioEventHandleReference reference) => reference.Value).ToArray();
			endGamePodiumPlaylist = EndGamePodiumPlaylistReferences.Select((AudioEventHandleReference reference) => reference.Value).ToArray();
			endGameResignPlaylist = EndGameResignPlaylistReferences.Select((AudioEventHandleReference reference) => reference.Value).ToArray();
			// The out-game and ambiance layers repeat with silence between tracks, and the battle
			// layer repeats without silence. The end-game layers copy their tracks in order and
			// play once. The ambiance layer is kept in a field so it can be refilled on demand.
			InitializeMusicLayer(MusicLayerName.OutGame, MusicLayer.FillPlaylist_Shuffle, silenceBetweenTracks: true, repeat: true).AddTracks(outgamePlaylist);
			ambianceMusicLayer = InitializeMusicLayer(MusicLayerName.Ambiance, FillPlaylist_Ambiance, silenceBetweenTracks: true, repeat: true);
			ambianceMusicLayer.AddTracks(ambiancePlaylist);
			InitializeMusicLayer(MusicLayerName.Battle, MusicLayer.FillPlaylist_Shuffle, repeat: true).AddTracks(battlePlaylist);
			InitializeMusicLayer(MusicLayerName.EndGameCameraSequence, MusicLayer.FillPlaylist_Copy).AddTracks(endGameCameraSequencePlaylist);
			InitializeMusicLayer(MusicLayerName.EndGamePodium, MusicLayer.FillPlaylist_Copy).AddTracks(endGamePodiumPlaylist);
			InitializeMusicLayer(MusicLayerName.EndGameResign, MusicLayer.FillPlaylist_Copy).AddTracks(endGameResignPlaylist);
			yield break;
		}

		protected override void Release()
		{
			inGame = false;
			if (audioOptionService != null)
			{
				audioOptionService.OnMusicIntervalDurationChange -= IAudioOptionService_OnIntervalDurationChange;
				audioOptionService = null;
			}
			audioService = null;
			musicService = null;
			musicLayers.Clear();
			outgamePlaylist = null;
			ambiancePlaylist = null;
			battlePlaylist = null;
			endGameCameraSequencePlaylist = null;
			endGamePodiumPlaylist = null;
			endGameResignPlaylist = null;
		}

		/// <summary>
		/// The base class handles the event first. Only the first matching branch runs.
		/// </summary>
		protected override void ProcessAudioEvent(StaticString audioEventName, object[] args)
		{
			base.ProcessAudioEvent(audioEventName, args);
			lastAudioEvent = audioEventName;
			if (audioEventName == AudioEvents.OutGameViewStarted)
			{
				musicService.StartMusicLayer((int)MusicLayerName.OutGame);
			}
			else if (audioEventName == AudioEvents.GameStarted)
			{
				inGame = true;
				// The refill happens before the start so the playlist reflects the era and faction
				// of the game just started.
				ambianceMusicLayer.ForceRefillPlaylist();
				musicService.StartMusicLayer((int)MusicLayerName.Ambiance);
			}
			else if (audioEventName == AudioEvents.GameLeft)
			{
				inGame = false;
				musicService.StopAllMusicLayers();
				musicService.StartMusicLayer((int)MusicLayerName.OutGame);
			}
			else if (audioEventName == AudioEvents.FullScreenVideoStarted)
			{
				// A full-screen video stops ambiance. It resumes only if a game is still in
				// progress, and then with a freshly built playlist.
				musicService.StopMusicLayer((int)MusicLayerName.Ambiance);
			}
			else if (audioEventName == AudioEvents.FullScreenVideoEnded && inGame)
			{
				ambianceMusicLayer.ForceRefillPlaylist();
				musicService.StartMusicLayer((int)MusicLayerName.Ambiance);
			}
			else if (audioEventName == AudioEvents.CivilizationTransitionInstantNotification && inGame)
			{
				// The era or faction may have changed, so the playlist is rebuilt without
				// restarting the layer.
				ambianceMusicLayer.ForceRefillPlaylist();
			}
			else if (audioEventName == AudioEvents.PlayBattlePlaylist)
			{
				musicService.StartMusicLayer((int)MusicLayerName.Battle);
			}
			else if (audioEventName == AudioEvents.StopBattlePlaylist)
			{
				musicService.StopMusicLayer((int)MusicLayerName.Battle);
			}
			else if (audioEventName == AudioEvents.CameraSequenceStarted && (CameraSequenceType)args[0] == CameraSequenceType.EndGameCinematic)
			{
				musicService.StartMusicLayer((int)MusicLayerName.EndGameCameraSequence);
				audioService.SetState(EndGameEnabledState.Value);
			}
			else if (audioEventName == AudioEvents.EndGamePanelShowed)
			{
				// args[0] is the panel and args[1] says whether the game finished. A finished
				// game's Podium panel replaces the cinematic music; a Stats panel shown before the
				// end is the resign case.
				EndGamePanel endGamePanel = (EndGamePanel)args[0];
				bool isGameFinished = (bool)args[1];
				if (isGameFinished && endGamePanel == EndGamePanel.Podium)
				{
					musicService.StopMusicLayer((int)MusicLayerName.EndGameCameraSequence);
					musicService.StartMusicLayer((int)MusicLayerName.EndGamePodium);
				}
				else if (!isGameFinished && endGamePanel == EndGamePanel.Stats)
				{
					musicService.StartMusicLayer((int)MusicLayerName.EndGameResign);
					audioService.SetState(EndGameEnabledState.Value);
				}
			}
			else if (audioEventName == AudioEvents.EndGamePanelHidden)
			{
				EndGamePanel hiddenEndGamePanel = (EndGamePanel)args[0];
				bool isGameFinished = (bool)args[1];
				// Only hiding the Stats panel ends end-game music. Which layer stops depends on
				// whether the game finished.
				if (hiddenEndGamePanel != EndGamePanel.Stats)
				{
					return;
				}
				if (isGameFinished)
				{
					musicService.StopMusicLayer((int)MusicLayerName.EndGamePodium);
					audioService.SetState(EndGameDisabledState.Value);
				}
				else
				{
					musicService.StopMusicLayer((int)MusicLayerName.EndGameResign);
					audioService.SetState(EndGameDisabledState.Value);
				}
			}
		}

		private MusicLayer InitializeMusicLayer(MusicLayerName musicLayerName, MusicLayer.FillPlaylistDelegate fillPlaylistDelegate, bool silenceBetweenTracks = false, bool repeat = false)
		{
			// The enum value is used as the layer id. ProcessAudioEvent starts and stops layers by
			// the same integers.
			MusicLayer musicLayer = musicService.GetOrCreateMusicLayer((int)musicLayerName, musicLayerName.ToString());
			if (silenceBetweenTracks)
			{
				// The bounds come from the current interval option; later changes arrive through
				// IAudioOptionService_OnIntervalDurationChange.
				musicLayer.MinimumSilenceDurationBetweenTracks = audioOptionService.MusicIntervalDuration * minimumSilenceDurationBetweenTracksRatio;
				musicLayer.MaximumSilenceDurationBetweenTracks = audioOptionService.MusicIntervalDuration;
			}
			else
			{
				musicLayer.MinimumSilenceDurationBetweenTracks = (musicLayer.MaximumSilenceDurationBetweenTracks = 0f);
			}
			musicLayer.TransitionCurveInterpolation = transitionCurveInterpolation;
			// The default transition of 1 second becomes 1000 milliseconds.
			musicLayer.TransitionDurationInMilliseconds = Mathf.RoundToInt(transitionDuration * 1000f);
			musicLayer.FillPlaylist = fillPlaylistDelegate;
			musicLayer.Repeat = repeat;
			musicLayers.Add(musicLayer);
			return musicLayer;
		}

		/// <summary>
		/// Appends to playlist from the layer's tracks in audioHandles. If the context is invalid,
		/// the playlist is left untouched.
		/// </summary>
		private void FillPlaylist_Ambiance(List<AudioEventHandle> audioHandles, List<AudioEventHandle> playlist, Random random)
		{
			EmpireAudioContext empireAudioContext = EmpireAudioContext.Build();
			if (!empireAudioContext.IsValid)
			{
				Diagnostics.LogError($"[Music] EmpireAudioContext is invalid (audioEvent: '{lastAudioEvent}'); exiting...");
				return;
			}
			SoundscapeSettings.EraSettings eraSettings = soundscapeSettings.GetEraSettings(empireAudioContext.CurrentEraIndex);
			StringBuilder stringBuilder = ((!verbose) ? null : new StringBuilder());
			if (stringBuilder != null)
			{
				string previousFactionNames = string.Empty;
				for (int i = 0; i < empireAudioContext.CivilizationInfo.EraSummariesLength; i++)
				{
					StaticString factionDefinitionName = empireAudioContext.CivilizationInfo.EraSummariesByEraIndex[i].FactionDefinitionName;
					if (factionDefinitionName != StaticString.Empty)
					{
						previousFactionNames = previousFactionNames + factionDefinitionName.ToString() + ", ";
					}
				}
				stringBuilder.AppendLine($"Local empire index: {empireAudioContext.LocalEmpireIndex}");
				stringBuilder.AppendLine($"Current era: {empireAudioContext.CurrentEraName} ({empireAudioContext.CurrentEraIndex})");
				stringBuilder.AppendLine("Current civilization: " + empireAudioContext.CurrentFactionName);
				stringBuilder.AppendLine("Previous civcivilizations: " + previousFactionNames);
			}
			AudioEventShufflePool soundscapePool = new AudioEventShufflePool();
			// Soundscapes qualify if they are tagged with the current era or with the current
			// faction.
			soundscapePool.AddRange(audioHandles.Where((AudioEventHandle t) => t.HasTags("Soundscape", empireAudioContext.CurrentEraName) || t.HasTags("Soundscape", empireAudioContext.CurrentFactionName)));
			soundscapePool.Shuffle();
			AudioEventShufflePool orchestralPool = new AudioEventShufflePool();
			// Orchestral tracks also qualify through the faction's ".PreviouslyPlayed" tag.
			orchestralPool.AddRange(audioHandles.Where((AudioEventHandle t) => t.HasTags("Orchestral", empireAudioContext.CurrentEraName) || t.HasTags("Orchestral", empireAudioContext.CurrentFactionName) || t.HasTags("Orchestral", empireAudioContext.CurrentFactionName + ".PreviouslyPlayed")));
			orchestralPool.Shuffle();
			AudioEventShufflePool startPool = new AudioEventShufflePool();
			// Start tracks are orchestral tracks tagged with the current era plus ".OnStart".
			startPool.AddRange(audioHandles.Where((AudioEventHandle t) => t.HasTags("Orchestral", empireAudioContext.CurrentEraName + ".OnStart")));
			startPool.Shuffle();
			if (stringBuilder != null)
			{
				string soundscapeTags = "(Soundscape & " + empireAudioContext.CurrentEraName + ") | (Soundscape & " + empireAudioContext.CurrentFactionName + ")";
				string orchestralTags = "(Orchestral & " + empireAudioContext.CurrentEraName + ") | (Orchestral & " + empireAudioContext.CurrentFactionName + ") | (Orchestral & " + empireAudioContext.CurrentFactionName + ".PreviouslyPlayed)";
				string startTags = "(Orchestral & " + empireAudioContext.CurrentEraName + ".OnStart)";
				stringBuilder.AppendLine("Soundscape tags: " + soundscapeTags);
				stringBuilder.AppendLine("Soundscape pool:");
				soundscapePool.Dump(stringBuilder);
				stringBuilder.AppendLine("Orchestral tags: " + orchestralTags);
				stringBuilder.AppendLine("Orchestral pool:");
				orchestralPool.Dump(stringBuilder);
				stringBuilder.AppendLine("Start tags: " + startTags);
				stringBuilder.AppendLine("Start pool:");
				startPool.Dump(stringBuilder);
				stringBuilder.AppendLine($"Era settings: {eraSettings.MinimumSoundscapesBetweenOrchestrals}-{eraSettings.MaximumSoundscapesBetweenOrchestrals} soundscapes/orchestral");
			}
			if (!startPool.IsEmpty)
			{
				// One start track, when available, always opens the playlist.
				playlist.Add(startPool.Peek());
			}
			// If one pool is empty, the other is appended whole in shuffled order. If both are
			// empty, the playlist may hold only a start track, or nothing.
			if (orchestralPool.IsEmpty && soundscapePool.IsEmpty)
			{
				Diagnostics.LogError("[Music] No soundscape and orchestrals match the situation (era: " + empireAudioContext.CurrentEraName + ", civ: " + empireAudioContext.CurrentFactionName + ").");
			}
			else if (orchestralPool.IsEmpty)
			{
				playlist.AddRange(soundscapePool);
			}
			else if (soundscapePool.IsEmpty)
			{
				playlist.AddRange(orchestralPool);
			}
			else
			{
				// Each pass adds a run of soundscapes and then one orchestral track, and stops
				// when either pool empties. Leftovers in the other pool are dropped. With 5
				// soundscapes, 2 orchestrals and a range of 1 to 2, a possible result is S S O S
				// O, leaving two soundscapes unused.
				int remainingPasses = 1000;
				while (!soundscapePool.IsEmpty && !orchestralPool.IsEmpty && remainingPasses-- > 0)
				{
					playlist.AddRange(soundscapePool.PeekRange(eraSettings.MinimumSoundscapesBetweenOrchestrals, eraSettings.MaximumSoundscapesBetweenOrchestrals));
					playlist.Add(orchestralPool.Peek());
				}
				if (remainingPasses == 0)
				{
					Diagnostics.LogWarning("[Music] Watchdog broke the loop ; check for infinite loop.");
				}
			}
			while (!startPool.IsEmpty)
			{
				// Each remaining start track goes at a random position in the second half,
				// counting the end. With 7 items the index is 4 to 7, and 7 appends. The window
				// shifts as the list grows.
				int secondHalfStartIndex = playlist.Count / 2 + playlist.Count % 2;
				int index = random.Next(secondHalfStartIndex, playlist.Count + 1);
				playlist.Insert(index, startPool.Peek());
			}
			if (stringBuilder != null)
			{
				stringBuilder.AppendLine("PLAYLIST:");
				for (int j = 0; j < playlist.Count; j++)
				{
					stringBuilder.AppendLine("- " + playlist[j].EditorName);
				}
			}
		}

		private void IAudioOptionService_OnIntervalDurationChange(object sender, MusicIntervalDurationChangeEventArgs e)
		{
			// Every registered layer gets the new bounds, using the same ratio as
			// InitializeMusicLayer.
			for (int i = 0; i < musicLayers.Count; i++)
			{
				musicLayers[i].MinimumSilenceDurationBetweenTracks = e.MusicIntervalDuration * minimumSilenceDurationBetweenTracksRatio;
				musicLayers[i].MaximumSilenceDurationBetweenTracks = e.MusicIntervalDuration;
			}
		}
	}
}

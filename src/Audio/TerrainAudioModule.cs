/*
 * Groups the map's tiles into clusters of contiguous tiles that share an audio terrain type (biome
 * index and terrain type index packed into a short). It drives one pooled Wwise emitter per
 * cluster, placed at the cluster's explored tile nearest the camera. Game entry, received through
 * ProcessAudioEvent, builds the AudioMap, the emitter pool and the type-to-event lookup. Update,
 * throttled by refreshTimeMilliseconds, starts a BackgroundWorker rebuild when the tile info frame
 * advances or SetDirty was called, and otherwise refreshes the clusters in use. The static map,
 * queue and neighbour buffer are used by both the main thread and the worker, and leaving the game
 * cancels the worker before tearing everything down.
 */
using System;
using UnityEngine;
using System.Collections;
using Cyrotor.Wwise.Audio;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Wwise.Interop;

namespace Cyrotor.Mercury.Audio
{
	public class TerrainAudioModule : AudioModule
	{
		#region Files private

		/// <summary>
		/// Keyed by packed AudioTerrainType and filled by LoadAudioEvents; a tile whose type is not
		/// a key is never seeded as a cluster, so it stays silent.
		/// </summary>
		private readonly Dictionary<short, TerrainAudioEvent> terrainAudioEventsPerTerrainAudioType = new Dictionary<short, TerrainAudioEvent>();
		/// <summary>
		/// Clusters are pooled across builds: the list only grows during a game, and only indices 0
		/// to lastClusterIndex belong to the current build.
		/// </summary>
		private readonly List<Cluster> clusters = new List<Cluster>();
		/// <summary>
		/// -1 means no cluster is in use, which makes every "i &lt;= lastClusterIndex" loop skip
		/// entirely.
		/// </summary>
		private int lastClusterIndex = -1;
		private AudioEmitterWrapperPool audioEmitterWrapperPool;

		private static AudioMap map;
		/// <summary>
		/// Breadth-first queue for FillCluster; static, so only one flood-fill can run at a time.
		/// </summary>
		private static readonly Queue<int> NextTiles = new Queue<int>();
		/// <summary>
		/// Six-slot buffer reused by GetNeighbours on every visited tile, avoiding an allocation
		/// per tile.
		/// </summary>
		private static WorldPosition[] tmpNeighbours = new WorldPosition[6];

		/// <summary>
		/// inGame gates Update; dirty requests a rebuild; initialBuild makes the worker pause
		/// periodically; lastFrame is the last tile info frame seen.
		/// </summary>
		private bool inGame;
		private DateTime lastUpdate;
		private bool dirty;
		private bool initialBuild;
		private int lastFrame;

		private ListenerPositioningAudioModule listenerPositioningAudioModule;
		private BackgroundWorker worker;

		#endregion

		#region Inspector fields

		[Header("Audio Settings")]
		[SerializeField]
		[Tooltip("The Wwise RTPC that sets the number of tiles in a cluster.")]
		private AudioGameParameterHandleReference numTilesInClusterRtpcReference;

		/// <summary>
		/// Resolved from the inspector reference in Load and handed to each emitter when it
		/// registers.
		/// </summary>
		private AudioGameParameterHandle numTilesInClusterRtpc;

		[SerializeField]
		[Tooltip("Transition time when stopping an ambiance sound (default: 0ms).")]
		private int transitionDurationInMilliseconds;

		[Header("Generation Settings")]
		[SerializeField]
		[Tooltip("The maximum radius of a cluster in tiles. Zero to disable.")]
		private int maxClusterDiameterInTiles = 6;

		[Header("Graphics Settings")]
		[SerializeField]
		[Graphics.RenderContext.RenderContext]
		private int renderContext;

		[Header("Performance Settings")]
		[SerializeField]
		[Tooltip("The time between two updates (default: 200ms).")]
		private int refreshTimeMilliseconds = 200;

		[SerializeField]
		[Tooltip("The initial cluster pool size (default: 256).")]
		private int initialAudioEmitterPoolSize = 256;

		[SerializeField]
		[Tooltip("The number of clusters to build before sleeping the worker during the initial build (default: 2).")]
		private int initialBuildClustersPerLoop = 2;

		[SerializeField]
		[Tooltip("The time in milliseconds to sleep for during the initial build (default: 1ms).")]
		private int initialBuildSleepTimeMs = 1;

		[SerializeField]
		[Tooltip("The hearing range of ambiance sounds. Tiles further than this distance will be muted (default: 50).")]
		private float fallOffDistance = 50f;

		/// <summary>
		/// Cached square of fallOffDistance, recomputed on game entry; it is compared with squared
		/// distances so no square root is needed. The 2500 default equals 50 squared.
		/// </summary>
		private float squareFallOffDistance = 2500f;

		[Header("Data")]
		[SerializeField]
		private TerrainAudioEvent[] terrainAudioEvents;

		#endregion

		#region Debug layer

		/// <summary>
		/// Marks the emitters of the in-use clusters free without stopping them, so FillCluster can
		/// reclaim an emitter that still sits on the same tile with the same event and its sound
		/// continues uninterrupted.
		/// </summary>
		private void AudioEmittersPreBuild()
		{
			for (int i = 0; i <= lastClusterIndex; i++)
			{
				this.audioEmitterWrapperPool.Free(this.clusters[i].AudioEmitterWrapper);
			}
		}

		/// <summary>
		/// After a build, any emitter still free and loaded was not reclaimed by any cluster, so it
		/// is stopped and unregistered; free emitters that were never loaded are left alone.
		/// </summary>
		private void AudioEmittersPostBuild()
		{
			for (int i = this.audioEmitterWrapperPool.Length, j = 0; j < i; j++)
			{
				AudioEmitterWrapper emitterInPool = this.audioEmitterWrapperPool[j];
				if (emitterInPool.IsFree && emitterInPool.IsLoaded)
				{
					if (emitterInPool.IsPlaying)
					{
						emitterInPool.StopEvent();
					}

					emitterInPool.Release();
				}
			}
		}

		/// <summary>
		/// Load all event of the serialized list
		/// </summary>
		/// <param name="force">Force reload the list</param>
		private void LoadAudioEvents(bool force = false)
		{
			// Clearing first lets a repeated call re-add every entry; Dictionary.Add throws when
			// two entries resolve to the same packed type.
			this.terrainAudioEventsPerTerrainAudioType.Clear();

			for (int i = 0; i < this.terrainAudioEvents.Length; i++)
			{
				// Called on the array element directly: TerrainAudioEvent is a struct, so this
				// updates the stored element, and the key read on the next line sees the computed
				// type.
				this.terrainAudioEvents[i].Load(force);
				this.terrainAudioEventsPerTerrainAudioType.Add(this.terrainAudioEvents[i].AudioTerrainType, this.terrainAudioEvents[i]);
			}
		}

		public const bool DebugLayerSupported = false;

		public int NumberOfPooledClusters => this.clusters.Count;

		/// <summary>
		/// Zero when lastClusterIndex is -1.
		/// </summary>
		public int NumberOfUsedClusters => this.lastClusterIndex + 1;

		/// <summary>
		/// Milliseconds taken by the last build that ran to completion; a cancelled build returns
		/// before this is set.
		/// </summary>
		public float LastBuildClusterDuration { get; private set; }

		#endregion

		/// <summary>
		/// Computes the clusters of the terrain tile. It puts all contiguous tiles with similar sets of audio parameters in the same cluster.
		/// This algorithm runs in a separate thread.
		/// </summary>
		private void BuildClustersAsync(object sender, DoWorkEventArgs e)
		{
			Stopwatch sw = default;
			sw.Start();

			//Clear
			AudioEmittersPreBuild();

			// Resets every pooled cluster, not only those used by the previous build.
			for (int i = this.clusters.Count, j = 0; j < i; j++)
			{
				this.clusters[j].Reset();
			}
			// Reloads each tile's packed type and clears all Clustered flags so the flood-fill
			// starts fresh.
			map.RefreshAudioTerrainTypes();

			// Never set, so WaitOne below simply blocks for its timeout and acts as a short sleep.
			ManualResetEvent manualResetEvent = new ManualResetEvent(false);

			//Build
			int builtClusters = 0;
			// d is the next free cluster slot; once the loop ends, d clusters are in use.
			int d = 0;
			for (int c = 0, i = map.Length; c < i; c++)
			{
				// Tiles already absorbed by an earlier flood-fill are skipped, so each tile ends
				// up in at most one cluster.
				if (!map.Clustered[c] && this.terrainAudioEventsPerTerrainAudioType.ContainsKey(map.AudioTerrainType[c]))
				{
					if (d >= this.clusters.Count)
					{
						this.clusters.Add(new Cluster());
					}

					this.lastClusterIndex = d;
					FillCluster(this.clusters[d], c);
					d++;

					if (this.initialBuild)
					{
						//Dirty: We want to display the map as fast as possible for the players
						if (++builtClusters % this.initialBuildClustersPerLoop == 0)
						{
							// Asks the sound engine to process the commands queued so far, so
							// clusters built early become audible before the whole build ends.
							AkSoundEngine.RenderAudio();

							manualResetEvent.Reset();
							manualResetEvent.WaitOne(TimeSpan.FromMilliseconds(this.initialBuildSleepTimeMs));
						}
					}

					// Cancellation is checked only after a cluster has been built; on cancel, the
					// post-build release, the timing and the Revision bump are all skipped.
					if (this.worker != null && this.worker.CancellationPending)
					{
						e.Cancel = true;
						return;
					}
				}
			}

			this.AudioEmittersPostBuild();

			sw.Stop();
			this.LastBuildClusterDuration = (float)sw.ElapsedMilliseconds;

			// Incremented once per completed build and reset to 0 on game entry.
			this.Revision++;
		}

		/// <summary>
		/// Floodfills a terrain type over the map to build a cluster.
		/// </summary>
		private void FillCluster(Cluster cluster, int tileIndex)
		{
			// Breadth-first fill from the seed. A tile may be queued several times by different
			// neighbours; the Clustered check on dequeue discards the repeats.
			NextTiles.Enqueue(tileIndex);

			while (NextTiles.Count > 0)
			{
				int tile = NextTiles.Dequeue();
				if (!map.Clustered[tile])
				{
					// Compared with the seed's type rather than the previous tile's, so a cluster
					// holds exactly one type.
					if (map.AudioTerrainType[tile] == map.AudioTerrainType[tileIndex])
					{
						WorldPosition startTilePosition = map.WorldPosition[tileIndex];
						WorldPosition tilePosition = map.WorldPosition[tile];
						// The distance is taken from the seed, so cluster extent is bounded around
						// the seed even if the same-type region is much larger; the rest is picked
						// up by later seeds.
						if (this.maxClusterDiameterInTiles <= 0 || startTilePosition.GetDistance(tilePosition) < this.maxClusterDiameterInTiles)
						{
							cluster.AddTile(tile);
							// Marked before the neighbours are queued, so no tile is added twice
							// and the fill ends.
							map.Clustered[tile] = true;

							tilePosition.GetNeighbours(ref tmpNeighbours);
							for (int i = 0; i < tmpNeighbours.Length; i++)
							{
								// Invalid neighbours, such as those past the map edge, are not
								// queued.
								if (tmpNeighbours[i].IsWorldPositionValid())
								{
									NextTiles.Enqueue(tmpNeighbours[i].ToTileIndex());
								}
							}
						}
					}
				}
			}

			// The caller only seeds tiles whose type is a key, so this lookup finds the entry.
			TerrainAudioEvent terrainAudioEvent = this.terrainAudioEventsPerTerrainAudioType[map.AudioTerrainType[tileIndex]];
			AudioEventHandle audioEventHandle = terrainAudioEvent.AudioEventHandle;
			// Runs while the cluster's emitter is still null after Reset, so it only computes
			// FocusedTile; playback starts on a later main-thread Update.
			cluster.Update(this.listenerPositioningAudioModule.LastCameraAudioListenerPosition, this.squareFallOffDistance);
			// Reclaims a freed, loaded emitter already positioned at FocusedTile with the same
			// event, so a cluster unchanged between builds keeps its sound.
			cluster.AudioEmitterWrapper = this.audioEmitterWrapperPool.Find(cluster.FocusedTile, audioEventHandle);

			if (cluster.AudioEmitterWrapper == null)
			{
				// Otherwise any free emitter is taken, growing the pool if none is free; whatever
				// it was playing is stopped and it gets the new event. Registration happens only
				// for emitters not yet loaded.
				cluster.AudioEmitterWrapper = this.audioEmitterWrapperPool.Get();
				if (cluster.AudioEmitterWrapper.IsPlaying)
				{
					cluster.AudioEmitterWrapper.StopEvent();
				}

				cluster.AudioEmitterWrapper.AudioEventHandle = audioEventHandle;

				if (!cluster.AudioEmitterWrapper.IsLoaded)
				{
					cluster.AudioEmitterWrapper.Load(this.AudioService, this.numTilesInClusterRtpc);
				}
			}
		}

		public int Revision { get; private set; }

		private Cyrotor.Wwise.Audio.IAudioService AudioService { get; set; }

		/// <summary>
		/// The next throttled Update starts a rebuild once the worker is idle.
		/// </summary>
		public void SetDirty()
		{
			this.dirty = true;
		}

		#region Debug

		/// <summary>
		/// Only logs a warning; the terrain debug layer is not available here.
		/// </summary>
		public void ToggleDebugLayer()
		{
			Diagnostics.LogWarning("[Audio] Preprocessor `DEBUG || AUDIO_DEBUGTERRAIN` must be defined to use the terrain debug layer.");
		}

		#endregion

		#region AudioModule

		/// <summary>
		/// Sets up the worker and its handlers without starting it; Update starts it. It must run
		/// before game entry, because Update and OnGameLeft use the worker.
		/// </summary>
		protected override IEnumerator Load(IAudioService audioService)
		{
			this.AudioService = audioService;

			// Static, so one transition time applies to every emitter.
			AudioEmitterWrapper.TransitionDurationInMilliseconds = this.transitionDurationInMilliseconds;

			this.numTilesInClusterRtpc = this.numTilesInClusterRtpcReference.Value;


			if (this.terrainAudioEvents != null)
			{
				for (int i = 0; i < this.terrainAudioEvents.Length; i++)
				{
					// Called on the array element so the struct stored in the array is the one
					// synchronized.
					this.terrainAudioEvents[i].Synchronize();
				}
			}

			// Run computation in separate thread
			this.worker = new BackgroundWorker { WorkerSupportsCancellation = true };
			this.worker.DoWork += BuildClustersAsync;
			this.worker.RunWorkerCompleted += BuildClusterAsyncCompleted;

			yield break;
		}

		protected override void Release()
		{
			// Leaving the game first cancels the worker and releases every emitter before the
			// worker and service references are dropped.
			if (this.inGame)
			{
				OnGameLeft();
			}

			this.worker = null;

			//Release service
			this.AudioService = null;
		}

		protected override void ProcessAudioEvent(StaticString audioEventName, object[] args)
		{
			base.ProcessAudioEvent(audioEventName, args);

			if (audioEventName == AudioEvents.GameEntered)
			{
				OnGameEntered();
			}
			else if (audioEventName == AudioEvents.GameLeft)
			{
				OnGameLeft();
			}
		}

		/// <summary>
		/// BackgroundWorker passes an exception thrown in DoWork through e.Error, so it is logged
		/// here. initialBuild is cleared even on cancel or error, so only the first build pauses.
		/// </summary>
		private void BuildClusterAsyncCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				Diagnostics.LogError("An exception occured during the terrain audio clusters computation; See exception below.");
				Diagnostics.LogException(e.Error);
			}

			this.initialBuild = false;
		}

		private void OnGameEntered()
		{
			// Prepare Listener associated with the camera
			this.listenerPositioningAudioModule = ((IAudioModulesService)this.AudioService).GetAudioModule<ListenerPositioningAudioModule>();

			LoadAudioEvents();

			map = new AudioMap(this.listenerPositioningAudioModule);

			this.audioEmitterWrapperPool = new AudioEmitterWrapperPool(this.initialAudioEmitterPoolSize);

			this.Revision = 0;
			this.inGame = true;
			// dirty and initialBuild make the first eligible Update start a paced build.
			this.dirty = true;
			this.initialBuild = true;
			this.lastFrame = 0;
			this.squareFallOffDistance = this.fallOffDistance * this.fallOffDistance;

		}

		private void OnGameLeft()
		{
			if (this.worker != null)
			{
				if (this.worker.IsBusy)
				{
					this.worker.CancelAsync();

					// The loop sleeps at most 99 times for 1 ms: safety goes 99, 98 and so on down
					// to 1, then reaches 0 and ends. Only a timeout leaves safety at 0.
					int safety = 100;
					while (this.worker.IsBusy && --safety > 0)
					{
						Thread.Sleep(1);
					}

					if (safety <= 0)
					{
						Diagnostics.LogWarning("[Audio] Terarin type clusters worker takes too long to cancel; Continuing release...");
					}
				}
			}


			// Teardown continues whether or not the worker has stopped.
			this.inGame = false;
			this.dirty = false;
			this.initialBuild = false;

			// Emptied so the next game starts with no pooled clusters.
			this.clusters.Clear();
			this.lastClusterIndex = -1;
			this.audioEmitterWrapperPool.StopAllAndRelease();
			this.audioEmitterWrapperPool = null;

			map = null;

			this.listenerPositioningAudioModule = null;
		}


		#region Wrapper

		/// <summary>
		/// One registered Wwise audio entity. IsLoaded means it is registered, IsFree means the
		/// pool can hand it out, and IsPlaying is tracked locally so events are not posted twice.
		/// </summary>
		private class AudioEmitterWrapper
		{
			public static int TransitionDurationInMilliseconds;
			public int PoolHandle;
			/// <summary>
			/// Tile where the entity was last positioned; SetPosition skips the call when it is
			/// unchanged.
			/// </summary>
			public int TileIndex;
			public bool IsLoaded;
			public bool IsFree;
			public bool IsPlaying;
			/// <summary>
			/// Last tile count sent to the RTPC; Release sets it to -1 so the next PlayEvent sends
			/// the value again.
			/// </summary>
			public int NumTiles;
			public AudioEventHandle AudioEventHandle;

			private IAudioService audioService;
			private IAudioManagmentService audioManagmentService;
			private AudioEntityGUID guid;
			private AudioGameParameterHandle numTilesInClusterRTPC;

			public void Load(IAudioService audioService, AudioGameParameterHandle numTilesInClusterRTPC)
			{
				if (audioService == null)
				{
					throw new ArgumentNullException("audioService");
				}

				if (numTilesInClusterRTPC == null)
				{
					throw new ArgumentNullException("numTilesInClusterRTPC");
				}

				this.audioService = audioService;
				this.audioManagmentService = (IAudioManagmentService)audioService;
				this.numTilesInClusterRTPC = numTilesInClusterRTPC;
				// Registers a new audio entity whose name includes this instance's hash code, and
				// keeps its GUID for every later call.
				this.guid = this.audioManagmentService.RegisterAudioEntity("TerrainAudio" + this.GetHashCode());
				this.IsLoaded = true;
			}

			/// <summary>
			/// Unregisters the entity and clears the handles but leaves IsFree alone; pool
			/// ownership is handled separately by the pool.
			/// </summary>
			public void Release()
			{
				if (this.audioManagmentService != null)
				{
					this.audioManagmentService.UnregisterAudioEntity(this.guid);
					this.audioManagmentService = null;
				}

				this.audioService = null;
				this.AudioEventHandle = null;
				this.numTilesInClusterRTPC = null;
				this.guid = AudioEntityGUID.Invalid;
				this.IsLoaded = false;
				this.NumTiles = -1;
			}

			/// <summary>
			/// Posts the event only when not already playing, and sets the RTPC only when the tile
			/// count differs from the last value sent.
			/// </summary>
			public void PlayEvent(int numTiles)
			{
				if (!this.IsPlaying)
				{
					this.audioService.PostEvent(this.AudioEventHandle, this.guid);
				}

				this.IsPlaying = true;

				if (this.NumTiles != numTiles)
				{
					this.audioService.SetRTPCValue(this.numTilesInClusterRTPC, numTiles, this.guid);
				}

				this.NumTiles = numTiles;
			}

			/// <summary>
			/// Sends a stop action with the shared transition time and a linear curve; does nothing
			/// without an event or when not playing.
			/// </summary>
			public void StopEvent()
			{
				if (this.AudioEventHandle != null && this.IsPlaying)
				{
					this.audioService.ExecuteActionOnEvent(this.AudioEventHandle, AkActionOnEventType.AkActionOnEventType_Stop, this.guid, TransitionDurationInMilliseconds, AkCurveInterpolation.AkCurveInterpolation_Linear);
					this.IsPlaying = false;
				}
			}

			public void SetPosition(int tileIndex)
			{
				if (this.TileIndex != tileIndex)
				{
					this.audioManagmentService.SetAudioEntityPosition(this.guid, map.GetWorldPositionWithMapCyclicity(tileIndex), Vector3.forward, Vector3.up);
					this.TileIndex = tileIndex;
				}
			}
		}

		/// <summary>
		/// Very simple pool pattern. No ID, no generics, just creates a fixed number of instances when constructed and then figures out what's free or not.
		/// </summary>
		private class AudioEmitterWrapperPool
		{
			private AudioEmitterWrapper[] audioEmitterWrappers;

			public AudioEmitterWrapperPool(int capacity = 0)
			{
				this.audioEmitterWrappers = new AudioEmitterWrapper[capacity];

				for (int i = 0; i < capacity; i++)
				{
					this.audioEmitterWrappers[i] = new AudioEmitterWrapper { PoolHandle = i, IsFree = true };
				}
			}

			public int Length => this.audioEmitterWrappers.Length;

			public AudioEmitterWrapper this[int index] => this.audioEmitterWrappers[index];

			/// <summary>
			/// The array is dropped afterwards, so the pool cannot be used again; OnGameLeft
			/// discards it right after.
			/// </summary>
			public void StopAllAndRelease()
			{
				for (int i = 0; i < this.audioEmitterWrappers.Length; i++)
				{
					AudioEmitterWrapper emitter = this.audioEmitterWrappers[i];

					if (emitter.IsLoaded)
					{
						if (emitter.IsPlaying)
						{
							emitter.StopEvent();
						}

						emitter.Release();
					}
				}

				this.audioEmitterWrappers = null;
			}

			/// <summary>
			/// Linear scan for the first free wrapper; when none is free, the pool grows and the
			/// first new slot is returned.
			/// </summary>
			public AudioEmitterWrapper Get()
			{
				AudioEmitterWrapper result = null;

				for (int i = 0, length = this.audioEmitterWrappers.Length; i < length; i++)
				{
					if (this.audioEmitterWrappers[i].IsFree)
					{
						result = this.audioEmitterWrappers[i];
						break;
					}
				}

				if (result == null)
				{
					int index = this.Grow();
					result = this.audioEmitterWrappers[index];
				}

				result.IsFree = false;
				return result;
			}

			/// <summary>
			/// The match is marked taken immediately so that two clusters cannot reclaim the same
			/// emitter.
			/// </summary>
			public AudioEmitterWrapper Find(int tileIndex, AudioEventHandle audioEventHandle)
			{
				for (int i = 0, length = this.audioEmitterWrappers.Length; i < length; i++)
				{
					AudioEmitterWrapper emitter = this.audioEmitterWrappers[i];
					if (emitter.IsFree && emitter.IsLoaded && emitter.TileIndex == tileIndex && emitter.AudioEventHandle == audioEventHandle)
					{
						emitter.IsFree = false;
						return emitter;
					}
				}

				return null;
			}

			/// <summary>
			/// Only flags the wrapper free; it keeps playing and stays registered until it is
			/// reclaimed or released.
			/// </summary>
			public void Free(AudioEmitterWrapper instance)
			{
				this.audioEmitterWrappers[instance.PoolHandle].IsFree = true;
			}

			/// <summary>
			/// Doubles the capacity, with a minimum of 1: at 256 entries the array grows to 512 and
			/// 256, the first new index, is returned. Array.Resize keeps the existing wrappers.
			/// </summary>
			private int Grow()
			{
				int index = this.audioEmitterWrappers.Length;
				int newLength = Math.Max(index * 2, 1);
				Array.Resize(ref this.audioEmitterWrappers, newLength);

				for (int i = this.audioEmitterWrappers.Length, j = index; j < i; j++)
				{
					this.audioEmitterWrappers[j] = new AudioEmitterWrapper { PoolHandle = j, IsFree = true };
				}

				return index;
			}
		}

		#endregion

		#region CLASSES

		/// <summary>
		/// Inspector entry mapping a biome name and a terrain type name to an event. The names are
		/// resolved at runtime into the packed type used as the dictionary key.
		/// </summary>
		[Serializable]
		private struct TerrainAudioEvent
		{
			[System.NonSerialized]
			public short AudioTerrainType;

			#region Inspector fields

			[SerializeField]
			private string biomeName;

			[SerializeField]
			private string terrainTypeName;

			[SerializeField]
			private AudioEventHandleReference audioEventHandleReference;

			#endregion

			#region Runtime fields

			private bool loaded;

			#endregion

			/// <summary>
			/// True only when both names are set and the referenced event handle exists and reports
			/// itself valid.
			/// </summary>
			public bool IsValid => !string.IsNullOrEmpty(this.biomeName) &&
								   !string.IsNullOrEmpty(this.terrainTypeName) &&
								   this.audioEventHandleReference.Value != null &&
								   this.audioEventHandleReference.Value.IsValid;

			public AudioEventHandle AudioEventHandle => this.audioEventHandleReference.Value;

			/// <summary>
			/// Resolves both names by linear search over the world definitions. byte.MaxValue marks
			/// "not found", so only indices 0 to 254 can match.
			/// </summary>
			public void Load(bool force = false)
			{
				if (this.loaded && !force)
				{
					return;
				}

				// re-lookup
				byte biomeTypeIndex = byte.MaxValue;
				for (int i = 0; i < Snapshots.WorldSnapshot.PresentationData.BiomeDefinitions.Length; i++)
				{
					if (this.biomeName == Snapshots.WorldSnapshot.PresentationData.BiomeDefinitions[i].Name.ToString())
					{
						biomeTypeIndex = (byte)i;
						break;
					}
				}

				if (biomeTypeIndex == byte.MaxValue)
				{
					Diagnostics.LogError("Could not find a biome definition named '{0}'.", this.biomeName);
					// loaded stays false, so a later Load retries the lookup.
					return;
				}

				byte terrainTypeIndex = byte.MaxValue;
				for (int i = 0; i < Snapshots.WorldSnapshot.PresentationData.TerrainTypeDefinitions.Length; i++)
				{
					if (this.terrainTypeName == Snapshots.WorldSnapshot.PresentationData.TerrainTypeDefinitions[i].Name.ToString())
					{
						terrainTypeIndex = (byte)i;
						break;
					}
				}

				if (terrainTypeIndex == byte.MaxValue)
				{
					Diagnostics.LogError("Could not find a terrain type definition named '{0}'.", this.terrainTypeName);
					return;
				}

				// Biome index in the high byte, terrain index in the low byte: biome 3 and terrain
				// 5 give (3 << 8) + 5 = 773, the same packing RefreshAudioTerrainTypes uses for
				// tiles.
				this.AudioTerrainType = (short)((biomeTypeIndex << 8) + terrainTypeIndex);
				this.loaded = true;
			}

			/// <summary>
			/// Synchronize AudioEventHandleReference
			/// </summary>
			public void Synchronize()
			{
				this.audioEventHandleReference.Synchronize();
			}

		}

		/// <summary>
		/// Tileindex-Biome-TerrainType map of tiles. For each tile of the map, the class stores its AudioTerrainType (terrainType + Biome) used for terrain ambiance switch.
		/// The AudioTerrainType are stored in clusters which are collections of contiguous tiles with similar Audio Terrain Types.
		/// </summary>
		private class AudioMap
		{
			public readonly int Length;
			public readonly short[] AudioTerrainType;
			public readonly bool[] Clustered;
			public readonly WorldPosition[] WorldPosition;

			/// <summary>
			/// Used with WorldWidth and the terrain scale to get the map's width in world units for
			/// wrap-around.
			/// </summary>
			private const float SqrtThree = 1.7320508f;

			/// <summary>
			/// Vector3 representation of world position. Allow faster computation.
			/// </summary>
			private readonly UnityEngine.Vector3[] worldPositionVector3;

			private readonly ListenerPositioningAudioModule listenerPositioningAudioModule;

			public AudioMap(ListenerPositioningAudioModule listenerPositioningAudioModule)
			{
				this.listenerPositioningAudioModule = listenerPositioningAudioModule;
				this.Length = Snapshots.WorldSnapshot.PresentationData.WorldWidth * Snapshots.WorldSnapshot.PresentationData.WorldHeight;

				this.AudioTerrainType = new short[this.Length];
				this.Clustered = new bool[this.Length];
				this.WorldPosition = new WorldPosition[this.Length];
				this.worldPositionVector3 = new Vector3[this.Length];

				for (int i = 0; i < this.Length; i++)
				{
					var worldPos = new WorldPosition(i);
					this.WorldPosition[i]   = worldPos;
					this.worldPositionVector3[i] = worldPos.ToVector3(true);
				}
			}

			/// <summary>
			/// Uses the same biome/terrain packing as TerrainAudioEvent.Load, so a tile's value can
			/// be looked up directly in the event dictionary.
			/// </summary>
			public void RefreshAudioTerrainTypes()
			{
				ArrayWithFrame<TileInfo> tileInfos = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo;
				for (int i = 0, length = tileInfos.Length; i < length; i++)
				{
					this.AudioTerrainType[i] = (short)((tileInfos[i].Biome << 8) | tileInfos[i].TerrainType);
					this.Clustered[i] = false;
				}
			}

			/// <summary>
			/// Return the worldposition of a tile. If the map is cyclic, the returned world position depends on the current camera position since tiles must be displayed close to the camera.
			/// </summary>
			public Vector3 GetWorldPositionWithMapCyclicity(int tileIndex)
			{
				Vector3 worldPosition = this.worldPositionVector3[tileIndex];
				if (!Snapshots.WorldSnapshot.PresentationData.WorldWrap)
				{
					return worldPosition;
				}

				Vector3 cameraPosition = this.listenerPositioningAudioModule.LastCameraAudioListenerPosition;
				float mapWidth = Snapshots.WorldSnapshot.PresentationData.WorldWidth * Mercury.Terrain.TerrainHexagonMath.TerrainUniformScale * SqrtThree;

				float offset = worldPosition.x - cameraPosition.x; // convert absolute offset to relative offset
				offset -= Mathf.Floor(offset / mapWidth) * mapWidth; // constrain to [0, mapWidth]

				if (offset < 0f)
				{
					if (Mathf.Abs(offset) > Mathf.Abs(offset + mapWidth))
					{
						offset += mapWidth; // switch to positive offset
					}
				}
				else
				{
					if (Mathf.Abs(offset) > Mathf.Abs(offset - mapWidth))
					{
						offset -= mapWidth; // switch to negative offset
					}
				}

				var tilePosition = new Vector3(cameraPosition.x + offset, worldPosition.y, worldPosition.z);
				return tilePosition;
			}
		}

		/// <summary>
		/// Cluster regroups contiguous tiles with similar Audio Terrain Types.
		/// </summary>
		private class Cluster
		{
			private readonly List<int> tiles = new List<int>();

			public int NumTiles => this.tiles.Count;

			/// <summary>
			/// Nearest explored tile to the camera, or -1 when no tile counts as explored.
			/// </summary>
			public int FocusedTile;
			public AudioEmitterWrapper AudioEmitterWrapper;

			public void AddTile(int tile)
			{
				this.tiles.Add(tile);
			}

			public bool HasAtLeastOneExploredTile()
			{
				// Without a visibility controller this reports false, while Update treats every
				// tile as explored in that case.
				if (Presentation.Presentation.PresentationVisibilityController == null)
				{
					return false;
				}

				for (int i = this.tiles.Count, tileIndex = 0; tileIndex < i; tileIndex++)
				{
					if (Presentation.Presentation.PresentationVisibilityController.IsTileExplored(this.tiles[tileIndex]))
					{
						return true;
					}
				}

				return false;
			}

			/// <summary>
			/// Picks the nearest explored tile by squared distance, using wrap-aware positions.
			/// With a falloff of 50 (2500 squared), a tile 40 units away (1600) plays and moves the
			/// emitter there, while one 60 units away (3600) stops it.
			/// </summary>
			public void Update(Vector3 cameraPosition, float squareFallOffDistance)
			{
				float closestTileDistance = float.MaxValue;
				int closestTile = -1;
				for (int i = 0, length = this.tiles.Count; i < length; i++)
				{
					int tile = this.tiles[i];
					if (Presentation.Presentation.PresentationVisibilityController != null && !Presentation.Presentation.PresentationVisibilityController.IsTileExplored(tile))
					{
						continue;
					}

					// can't use WorldPosition.GetDistance() because world is cyclic
					Vector3 worldPosition = map.GetWorldPositionWithMapCyclicity(tile);
					float squaredDistance = Vector3.SqrMagnitude(cameraPosition - worldPosition);
					if (squaredDistance < closestTileDistance)
					{
						closestTileDistance = squaredDistance;
						closestTile = tile;
					}
				}

				if (closestTile >= 0 && closestTileDistance <= squareFallOffDistance)
				{
					if (this.AudioEmitterWrapper != null)
					{
						if (!this.AudioEmitterWrapper.IsPlaying)
						{
							// PlayEvent is only called while stopped, so the tile count is sent
							// when playback starts or restarts.
							this.AudioEmitterWrapper.PlayEvent(this.NumTiles);
						}

						this.AudioEmitterWrapper.SetPosition(closestTile);
					}
				}
				else if (this.AudioEmitterWrapper != null && this.AudioEmitterWrapper.IsPlaying)
				{
					this.AudioEmitterWrapper.StopEvent();
				}

				this.FocusedTile = closestTile;
			}

			/// <summary>
			/// Drops the emitter reference without freeing it; BuildClustersAsync frees the
			/// emitters before calling this.
			/// </summary>
			public void Reset()
			{
				this.tiles.Clear();
				this.FocusedTile = -1;
				this.AudioEmitterWrapper = null;
			}
		}

		#endregion

		/// <summary>
		/// The first call always passes the throttle, because lastUpdate starts at
		/// DateTime.MinValue.
		/// </summary>
		private void Update()
		{
			if (!this.inGame)
			{
				return;
			}

			if (!Presentation.Presentation.IsPresentationRunning)
			{
				return;
			}

			DateTime now = DateTime.Now;

			double nowMilliseconds = (now - this.lastUpdate).TotalMilliseconds;

			if (nowMilliseconds < this.refreshTimeMilliseconds)
			{
				return;
			}

			this.lastUpdate = now;

			int frame = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Frame;
			// A newer tile info frame means terrain or exploration data changed, so the clusters
			// are rebuilt.
			if (this.lastFrame < frame)
			{
				this.lastFrame = frame;
				this.dirty = true;
			}

			// dirty is cleared only when a build actually starts, so a request made during a
			// running build waits for a later tick.
			if (this.dirty && !this.worker.IsBusy)
			{
				this.worker.RunWorkerAsync();
				this.dirty = false;
			}

			// Uses the live listener transform, whereas FillCluster uses the last stored listener
			// position.
			Vector3 cameraPosition = this.listenerPositioningAudioModule.CameraAudioListenerTransform.position;

			// Clusters are left untouched while the worker runs, because the worker resets them
			// and reassigns their emitters.
			if (!this.worker.IsBusy)
			{
				for (int i = 0; i <= this.lastClusterIndex; i++)
				{
					this.clusters[i].Update(cameraPosition, this.squareFallOffDistance);
				}
			}
		}
	}
}
#endregion

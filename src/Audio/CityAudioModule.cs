/*
 * Drives positional city ambiance from the game's presentation snapshots. Each throttled Update
 * either rebuilds cities, when the settlement frame advanced or SetDirty was called, or only
 * refreshes each cluster's emitter against the current listener position. A City groups its
 * districts into two layers of clusters of adjacent hex tiles: a base layer built from city-center
 * districts, and a district layer built from districts with identical category flags. Each cluster
 * gets one emitter from a static pool shared by every city, placed on the cluster's district
 * nearest the listener. The pool is created on GameEntered and released on GameLeft, so cities
 * exist only between those two events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Presentation;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Profiling;
using Cyrotor.Graphics.Rendering.Providers;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data.Audio;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.WorldGenerator;
using Cyrotor.UI;
using Cyrotor.Wwise.Audio;
using Cyrotor.Wwise.Event;
using Cyrotor.Wwise.Interop;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;
namespace Cyrotor.Mercury.Audio
{
	public class CityAudioModule : AudioModule
	{
		/// <summary>
		/// One district tile of a city, holding its audio-layer flags and a world position already
		/// shifted into the same world-wrap copy as the listener. AlgorithmDate holds the stamp of
		/// the last flood-fill pass that visited the district; the district belongs to a cluster in
		/// the current pass only when it equals that pass's stamp.
		/// </summary>
		public struct District
		{
			public int TileIndex;

			public DistrictAudioFlags Flags;

			public Vector3 Position;

			public uint AlgorithmDate;

			/// <summary>
			/// AlgorithmDate starts at 0. The shared stamp is incremented before each pass, so the
			/// first stamp is 1 and a new district counts as unvisited in every pass.
			/// </summary>
			public District(int tileIndex, Vector3 position, DistrictAudioFlags flags)
			{
				TileIndex = tileIndex;
				Flags = flags;
				Position = position;
				AlgorithmDate = 0u;
			}

			public bool IsInBaseLayer()
			{
				if ((Flags & DistrictAudioFlags.Base) == DistrictAudioFlags.Base)
				{
					return true;
				}
				return false;
			}

			/// <summary>
			/// Needs the District flag and at least one bit of LayersMask; the District flag alone
			/// is not enough.
			/// </summary>
			public bool IsInDistrictLayer()
			{
				if ((Flags & DistrictAudioFlags.District) != DistrictAudioFlags.District)
				{
					return false;
				}
				return (Flags & DistrictAudioFlags.LayersMask) != 0;
			}

			/// <summary>
			/// True only when both districts are in the district layer and share at least one
			/// LayersMask bit. The ref overload below does the same check without copying the
			/// struct.
			/// </summary>
			public bool IsInSameDistrictLayer(District district)
			{
				if (!IsInDistrictLayer() || !district.IsInDistrictLayer())
				{
					return false;
				}
				return (Flags & district.Flags & DistrictAudioFlags.LayersMask) != 0;
			}

			public bool IsInSameDistrictLayer(ref District district)
			{
				if (!IsInDistrictLayer() || !district.IsInDistrictLayer())
				{
					return false;
				}
				return (Flags & district.Flags & DistrictAudioFlags.LayersMask) != 0;
			}

			/// <summary>
			/// Tests Food, Industry, Money and Science in that order, and the first flag that is
			/// set wins. Returns null when the district is outside the district layer or has none
			/// of the four flags.
			/// </summary>
			public AudioEventHandle GetDistrictLayerPlayEvent(ref WwiseData wwiseData)
			{
				if (!IsInDistrictLayer())
				{
					return null;
				}
				if ((Flags & DistrictAudioFlags.Food) == DistrictAudioFlags.Food)
				{
					return wwiseData.PlayFoodDistrictLayerEvent.Value;
				}
				if ((Flags & DistrictAudioFlags.Industry) == DistrictAudioFlags.Industry)
				{
					return wwiseData.PlayIndustryDistrictLayerEvent.Value;
				}
				if ((Flags & DistrictAudioFlags.Money) == DistrictAudioFlags.Money)
				{
					return wwiseData.PlayMoneyDistrictLayerEvent.Value;
				}
				if ((Flags & DistrictAudioFlags.Science) == DistrictAudioFlags.Science)
				{
					return wwiseData.PlayScienceDistrictLayerEvent.Value;
				}
				return null;
			}

			/// <summary>
			/// Uses the same priority order as GetDistrictLayerPlayEvent and falls back to black
			/// when no category flag is set.
			/// </summary>
			public Color GetDistrictLayerDebugColor()
			{
				if ((Flags & DistrictAudioFlags.Food) == DistrictAudioFlags.Food)
				{
					return new Color(0.4f, 1f, 0f);
				}
				if ((Flags & DistrictAudioFlags.Industry) == DistrictAudioFlags.Industry)
				{
					return new Color(1f, 0.2f, 0f);
				}
				if ((Flags & DistrictAudioFlags.Money) == DistrictAudioFlags.Money)
				{
					return new Color(1f, 0.6f, 0f);
				}
				if ((Flags & DistrictAudioFlags.Science) == DistrictAudioFlags.Science)
				{
					return new Color(0f, 0.7f, 1f);
				}
				return Color.black;
			}
		}

		/// <summary>
		/// Maps a definition name handle to the audio flags of its category. The array of these is
		/// sorted by Compare, ascending handle, so GetAudioFlags can binary search it.
		/// </summary>
		private struct DefinitionNameHandleToFlags
		{
			public StaticString Name;

			public DistrictAudioFlags Flags;

			public static int Compare(ref DefinitionNameHandleToFlags left, ref DefinitionNameHandleToFlags right)
			{
				if (left.Name.Handle != right.Name.Handle)
				{
					if (left.Name.Handle < right.Name.Handle)
					{
						return -1;
					}
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Audio state for one settlement. The first DistrictsCount entries of Districts are kept
		/// sorted by TileIndex so GetDistrictIndex can binary search them; entries past that count
		/// are left over from earlier builds. ProcessFrame records the last pass that saw the
		/// settlement, so cities that vanish from the snapshot can be found and destroyed.
		/// </summary>
		public class City
		{
			private const int DistrictArrayDefaultSize = 16;

			private const int DistrictSearchQueueCapacity = 64;

			/// <summary>
			/// Resolved once in the static constructor. If the service is missing, the thrown
			/// exception surfaces as a TypeInitializationException on first use of City.
			/// </summary>
			private static readonly IAudioScaleService AudioScaleService = null;

			/// <summary>
			/// Shared six-slot buffer for hex neighbours, reused by every fill pass of every city.
			/// </summary>
			private static WorldPosition[] neighbors = new WorldPosition[6];

			public ulong SimulationEntityGUID;

			public ulong ProcessFrame;

			public int EmpireIndex;

			public int EraIndex;

			public int TileIndex;

			/// <summary>
			/// Grows by doubling in UpdateCity when it fills up, so its length can exceed
			/// DistrictsCount.
			/// </summary>
			public District[] Districts = new District[DistrictArrayDefaultSize];

			public int DistrictsCount;

			public int ExtensionDistrictsCount;

			public StatusCategory ActiveStatusCategory;

			public List<Cluster> BaseLayerClusters = new List<Cluster>();

			public List<Cluster> DistrictLayerClusters = new List<Cluster>();

			/// <summary>
			/// Shared breadth-first queue. Each fill loop drains it completely before returning, so
			/// it is empty when the next fill starts.
			/// </summary>
			private static Queue<int> nextDistrictIndices = new Queue<int>(DistrictSearchQueueCapacity);

			/// <summary>
			/// Visit stamp shared by all cities and bumped once per layer build. Every pass
			/// compares against a fresh value, so stamps left from earlier passes never match.
			/// </summary>
			private static uint algorithmeDate = 0u;

			private bool playSiren;

			private bool audioScalingEnabled;

			private bool audioScalingRegistered;

			private DistrictAudioScaleMaster audioScaleMaster;

			private PresentationDistrict cityCenterPresentationDistrict;

			/// <summary>
			/// Holds the previous build's clusters so they can be reused instead of allocated
			/// again.
			/// </summary>
			private readonly List<Cluster> tempClusterList = new List<Cluster>();

			static City()
			{
				AudioScaleService = Services.GetService<IAudioScaleService>();
				if (AudioScaleService == null)
				{
					throw new MissingServiceException(typeof(IAudioScaleService));
				}
			}

			public City(ulong simulationEntityGUID, int tileIndex)
			{
				SimulationEntityGUID = simulationEntityGUID;
				TileIndex = tileIndex;
				InitializeAudioScalingIfPossible();
			}

			/// <summary>
			/// Releases each cluster, which stops and unregisters its emitter and returns it to the
			/// pool. Districts is then null, so the city must not be rebuilt after this call.
			/// </summary>
			public void Release()
			{
				ReleaseAudioScaling();
				for (int i = 0; i < BaseLayerClusters.Count; i++)
				{
					BaseLayerClusters[i].Release();
				}
				BaseLayerClusters.Clear();
				for (int j = 0; j < DistrictLayerClusters.Count; j++)
				{
					DistrictLayerClusters[j].Release();
				}
				DistrictLayerClusters.Clear();
				Districts = null;
			}

			/// <summary>
			/// Returns true when any cluster started playback, stopped it, or moved its emitter.
			/// </summary>
			public bool UpdateListenerPosition()
			{
				bool result = false;
				for (int i = 0; i < BaseLayerClusters.Count; i++)
				{
					result |= BaseLayerClusters[i].ComputeFocusedDistrictAndUpdateAudioEmitter();
				}
				for (int j = 0; j < DistrictLayerClusters.Count; j++)
				{
					result |= DistrictLayerClusters[j].ComputeFocusedDistrictAndUpdateAudioEmitter();
				}
				return result;
			}

			/// <summary>
			/// The order of these steps matters. PreBuildLayers returns every current emitter to
			/// the pool while it is still loaded and playing, so the builds can take it back
			/// through Find without a restart. PostBuildLayers then unloads whatever stayed free.
			/// Unloading before the build would cut sound that the rebuilt cluster keeps.
			/// </summary>
			public void BuildAllLayers(ref WwiseData wwiseData)
			{
				InitializeAudioScalingIfPossible();
				PreBuildLayers();
				BuildBaseLayer(ref wwiseData);
				BuildDistrictLayer(ref wwiseData);
				PostBuildLayers();
			}

			/// <summary>
			/// Rebuilds only when the siren state actually changes. BuildBaseLayer reads playSiren
			/// to fill the Siren slot.
			/// </summary>
			public void PlaySiren(bool play, ref WwiseData wwiseData)
			{
				if (playSiren != play)
				{
					playSiren = play;
					BuildAllLayers(ref wwiseData);
				}
			}

			private void InitializeAudioScalingIfPossible()
			{
				audioScalingEnabled = false;
			}

			private void ReleaseAudioScaling()
			{
				if (audioScalingEnabled)
				{
					UnregisterLayersFromAudioScaling();
					Object.Destroy(audioScaleMaster);
					audioScaleMaster = null;
					cityCenterPresentationDistrict = null;
					audioScalingEnabled = false;
				}
			}

			/// <summary>
			/// Registration happens at most once per build. PreBuildLayers unregisters first, which
			/// clears audioScalingRegistered again.
			/// </summary>
			private void RegisterLayersToAudioScaling()
			{
				if (!audioScalingEnabled || audioScalingRegistered)
				{
					return;
				}
				for (int i = 0; i < BaseLayerClusters.Count; i++)
				{
					AudioEmitterWrapper audioEmitter = BaseLayerClusters[i].AudioEmitter;
					if (audioEmitter != null)
					{
						AudioScaleService.RegisterAudioScaleSlave(audioEmitter.Guid, cityCenterPresentationDistrict);
					}
				}
				for (int j = 0; j < DistrictLayerClusters.Count; j++)
				{
					AudioEmitterWrapper audioEmitter = DistrictLayerClusters[j].AudioEmitter;
					if (audioEmitter != null)
					{
						AudioScaleService.RegisterAudioScaleSlave(audioEmitter.Guid, cityCenterPresentationDistrict);
					}
				}
				audioScalingRegistered = true;
			}

			private void UnregisterLayersFromAudioScaling()
			{
				if (!audioScalingEnabled || !audioScalingRegistered)
				{
					return;
				}
				for (int i = 0; i < BaseLayerClusters.Count; i++)
				{
					AudioEmitterWrapper audioEmitter = BaseLayerClusters[i].AudioEmitter;
					if (audioEmitter != null)
					{
						AudioScaleService.UnregisterAudioScaleSlave(audioEmitter.Guid, cityCenterPresentationDistrict);
					}
				}
				for (int j = 0; j < DistrictLayerClusters.Count; j++)
				{
					AudioEmitterWrapper audioEmitter = DistrictLayerClusters[j].AudioEmitter;
					if (audioEmitter != null)
					{
						AudioScaleService.UnregisterAudioScaleSlave(audioEmitter.Guid, cityCenterPresentationDistrict);
					}
				}
				audioScalingRegistered = false;
			}

			/// <summary>
			/// Frees emitters without stopping them. Each freed emitter keeps its TileIndex and its
			/// Ambiance start handle, which is exactly what Find matches on.
			/// </summary>
			private void PreBuildLayers()
			{
				UnregisterLayersFromAudioScaling();
				int count = BaseLayerClusters.Count;
				for (int i = 0; i < count; i++)
				{
					if ((object)BaseLayerClusters[i].AudioEmitter != null)
					{
						audioEmitterWrapperPool.Free(BaseLayerClusters[i].AudioEmitter);
					}
				}
				count = DistrictLayerClusters.Count;
				for (int j = 0; j < count; j++)
				{
					if ((object)DistrictLayerClusters[j].AudioEmitter != null)
					{
						audioEmitterWrapperPool.Free(DistrictLayerClusters[j].AudioEmitter);
					}
				}
			}

			/// <summary>
			/// Scans the whole shared pool. Any wrapper that is free and still loaded after this
			/// city's builds was not reclaimed, so it is stopped and unregistered.
			/// </summary>
			private void PostBuildLayers()
			{
				int length = audioEmitterWrapperPool.Length;
				for (int i = 0; i < length; i++)
				{
					AudioEmitterWrapper audioEmitterWrapper = audioEmitterWrapperPool[i];
					if (audioEmitterWrapper.IsFree && audioEmitterWrapper.IsLoaded)
					{
						if (audioEmitterWrapper.AnyPlaying)
						{
							audioEmitterWrapper.StopAll();
						}
						audioEmitterWrapper.Release();
					}
				}
				RegisterLayersToAudioScaling();
			}

			/// <summary>
			/// Flood-fills the base-layer districts into clusters and gives each cluster an
			/// emitter. For example, with base districts on adjacent tiles 10 and 11 and on an
			/// isolated tile 40, this yields two clusters, {10, 11} and {40}. Old clusters are
			/// reset and then reused from the end of tempClusterList. A cluster first tries to get
			/// back an emitter that was already playing the base event on its focused tile.
			/// </summary>
			private void BuildBaseLayer(ref WwiseData wwiseData)
			{
				tempClusterList.Clear();
				tempClusterList.AddRange(BaseLayerClusters);
				for (int i = 0; i < tempClusterList.Count; i++)
				{
					BaseLayerClusters[i].Reset();
				}
				BaseLayerClusters.Clear();
				algorithmeDate++;
				uint algorithmDate = algorithmeDate;
				for (int j = 0; j < DistrictsCount; j++)
				{
					ref District district = ref Districts[j];
					if (district.AlgorithmDate == algorithmDate || !district.IsInBaseLayer())
					{
						continue;
					}
					Cluster cluster;
					if (tempClusterList.Count > 0)
					{
						cluster = tempClusterList[tempClusterList.Count - 1];
						tempClusterList.RemoveAt(tempClusterList.Count - 1);
					}
					else
					{
						cluster = new Cluster();
					}
					BaseLayerClusters.Add(cluster);
					FillBaseLayerCluster(j, cluster, algorithmDate);
					Cluster.ComputeFocusedDistrictResult computeFocusedDistrictResult = cluster.ComputeFocusedDistrict();
					// Only a cluster that has a focused district inside the fall-off distance can
					// reuse a playing emitter. Otherwise it falls through to Get.
					if (computeFocusedDistrictResult.DistrictIndex >= 0 && !computeFocusedDistrictResult.IsBeyondFallOffDistance)
					{
						cluster.AudioEmitter = audioEmitterWrapperPool.Find(cluster.Districts.Data[computeFocusedDistrictResult.DistrictIndex].TileIndex, wwiseData.PlayBaseLayerEvent.Value);
					}
					// Get may return a wrapper that was unloaded by PostBuildLayers or never
					// loaded at all, or one freed by PreBuildLayers that still plays another event.
					if (cluster.AudioEmitter == null)
					{
						cluster.AudioEmitter = audioEmitterWrapperPool.Get();
						cluster.AudioEmitter.StopAll();
						if (!cluster.AudioEmitter.IsLoaded)
						{
							cluster.AudioEmitter.Load();
						}
					}
					// A muted ambiance is stopped and its slot cleared. An unmuted ambiance only
					// gets its handle set here; UpdateAudioEmitter starts it when AllPlaying is
					// false.
					if (ActiveStatusCategory != null && (ActiveStatusCategory.CityMutedAudioLayers & StatusAudioLayers.Ambiance) != 0)
					{
						cluster.AudioEmitter.Stop(AudioEmitterWrapper.Layers.Ambiance);
						cluster.AudioEmitter.AudioEventHandles[AudioEmitterWrapper.Layers.Ambiance] = AudioEmitterWrapper.EventHandlePair.Null;
					}
					else
					{
						cluster.AudioEmitter.AudioEventHandles[AudioEmitterWrapper.Layers.Ambiance] = new AudioEmitterWrapper.EventHandlePair(wwiseData.PlayBaseLayerEvent.Value);
					}
					// The Status slot is stopped only when its start event differs from the status
					// category's event, so a status that has not changed keeps playing.
					if (ActiveStatusCategory != null && ActiveStatusCategory.CityBaseLayerAudioEvent.Value != null)
					{
						if ((Object)cluster.AudioEmitter.AudioEventHandles[AudioEmitterWrapper.Layers.Status].Start != (Object)ActiveStatusCategory.CityBaseLayerAudioEvent.Value)
						{
							cluster.AudioEmitter.Stop(AudioEmitterWrapper.Layers.Status);
						}
						cluster.AudioEmitter.AudioEventHandles[AudioEmitterWrapper.Layers.Status] = new AudioEmitterWrapper.EventHandlePair(ActiveStatusCategory.CityBaseLayerAudioEvent.Value);
					}
					else
					{
						cluster.AudioEmitter.Stop(AudioEmitterWrapper.Layers.Status);
						cluster.AudioEmitter.AudioEventHandles[AudioEmitterWrapper.Layers.Status] = AudioEmitterWrapper.EventHandlePair.Null;
					}
					// The siren pair carries an explicit stop event, so Stop posts
					// StopCitySirenEvent instead of a stop action on the start event.
					if (playSiren)
					{
						cluster.AudioEmitter.AudioEventHandles[AudioEmitterWrapper.Layers.Siren] = new AudioEmitterWrapper.EventHandlePair(wwiseData.PlayCitySirenEvent.Value, wwiseData.StopCitySirenEvent.Value);
					}
					else
					{
						cluster.AudioEmitter.Stop(AudioEmitterWrapper.Layers.Siren);
						cluster.AudioEmitter.AudioEventHandles[AudioEmitterWrapper.Layers.Siren] = AudioEmitterWrapper.EventHandlePair.Null;
					}
					// The cluster's district count is sent as the tile-number RTPC, next to the
					// city's era.
					cluster.AudioEmitter.UpdateProperties(ref wwiseData, cluster.Districts.Count, EraIndex);
					cluster.UpdateAudioEmitter(computeFocusedDistrictResult);
				}
			}

			/// <summary>
			/// Breadth-first fill over hex neighbours, following only base-layer districts of this
			/// city. A neighbour tile that is not in this city's Districts gives -1 and is skipped.
			/// A district can be queued twice before it is visited, so the stamp check happens on
			/// dequeue. The cluster receives copies of the districts.
			/// </summary>
			private void FillBaseLayerCluster(int districtIndex, Cluster cluster, uint algorithmeDate)
			{
				nextDistrictIndices.Enqueue(districtIndex);
				while (nextDistrictIndices.Count > 0)
				{
					districtIndex = nextDistrictIndices.Dequeue();
					ref District district = ref Districts[districtIndex];
					if (district.AlgorithmDate == algorithmeDate)
					{
						continue;
					}
					cluster.Districts.Add(district);
					district.AlgorithmDate = algorithmeDate;
					new WorldPosition(district.TileIndex).GetNeighbours(ref neighbors);
					for (int i = 0; i < 6; i++)
					{
						if (!neighbors[i].IsWorldPositionValid())
						{
							continue;
						}
						int tileIndex = neighbors[i].ToTileIndex();
						int neighborDistrictIndex = GetDistrictIndex(tileIndex);
						if (neighborDistrictIndex >= 0)
						{
							ref District neighborDistrict = ref Districts[neighborDistrictIndex];
							if (neighborDistrict.IsInBaseLayer() && neighborDistrict.AlgorithmDate != algorithmeDate)
							{
								nextDistrictIndices.Enqueue(neighborDistrictIndex);
							}
						}
					}
				}
			}

			/// <summary>
			/// Same scheme as BuildBaseLayer, but old clusters are reused from the front of the
			/// list. A muted cluster is still added and its districts are still stamped, but it
			/// gets no emitter, so the emitter it had is left free and PostBuildLayers stops it.
			/// </summary>
			private void BuildDistrictLayer(ref WwiseData wwiseData)
			{
				tempClusterList.Clear();
				tempClusterList.AddRange(DistrictLayerClusters);
				for (int i = 0; i < tempClusterList.Count; i++)
				{
					DistrictLayerClusters[i].Reset();
				}
				DistrictLayerClusters.Clear();
				algorithmeDate++;
				uint algorithmDate = algorithmeDate;
				for (int j = 0; j < DistrictsCount; j++)
				{
					ref District district = ref Districts[j];
					if (district.AlgorithmDate == algorithmDate || !district.IsInDistrictLayer())
					{
						continue;
					}
					Cluster cluster;
					if (tempClusterList.Count > 0)
					{
						cluster = tempClusterList[0];
						tempClusterList.RemoveAt(0);
					}
					else
					{
						cluster = new Cluster();
					}
					DistrictLayerClusters.Add(cluster);
					FillDistrictLayerCluster(j, cluster, algorithmDate);
					// Muting applies when the status mutes all district layers, or when any bit is
					// set in both the seed's flags and the muted layers. The two enums are
					// compared by int value, so a match needs the same bit set in both of them.
					if (ActiveStatusCategory != null && ((ActiveStatusCategory.CityMutedAudioLayers & StatusAudioLayers.AllDistrictLayers) != 0 || ((int)district.Flags & (int)ActiveStatusCategory.CityMutedAudioLayers & (int)DistrictAudioFlags.LayersMask) != 0))
					{
						continue;
					}
					Cluster.ComputeFocusedDistrictResult computeFocusedDistrictResult = cluster.ComputeFocusedDistrict();
					// The event comes from the seed district. The fill joins only neighbours whose
					// flags equal the seed's, so every district in the cluster maps to the same
					// event.
					AudioEventHandle districtLayerPlayEvent = district.GetDistrictLayerPlayEvent(ref wwiseData);
					if (!(districtLayerPlayEvent == null))
					{
						if (computeFocusedDistrictResult.DistrictIndex >= 0 && !computeFocusedDistrictResult.IsBeyondFallOffDistance)
						{
							cluster.AudioEmitter = audioEmitterWrapperPool.Find(cluster.Districts.Data[computeFocusedDistrictResult.DistrictIndex].TileIndex, districtLayerPlayEvent);
						}
						// A fresh emitter clears its Status and Siren slots, because
						// district-layer clusters play only their category event. An emitter found
						// through Find already has this event as its Ambiance start.
						if (cluster.AudioEmitter == null)
						{
							cluster.AudioEmitter = audioEmitterWrapperPool.Get();
							cluster.AudioEmitter.StopAll();
							cluster.AudioEmitter.AudioEventHandles[AudioEmitterWrapper.Layers.Status] = AudioEmitterWrapper.EventHandlePair.Null;
							cluster.AudioEmitter.AudioEventHandles[AudioEmitterWrapper.Layers.Siren] = AudioEmitterWrapper.EventHandlePair.Null;
							cluster.AudioEmitter.AudioEventHandles[AudioEmitterWrapper.Layers.Ambiance] = new AudioEmitterWrapper.EventHandlePair(districtLayerPlayEvent);
							if (!cluster.AudioEmitter.IsLoaded)
							{
								cluster.AudioEmitter.Load();
							}
						}
						cluster.AudioEmitter.UpdateProperties(ref wwiseData, cluster.Districts.Count, EraIndex);
						cluster.UpdateAudioEmitter(computeFocusedDistrictResult);
					}
				}
			}

			/// <summary>
			/// Joins a neighbour only when it is unvisited, has layer bits, and has flags exactly
			/// equal to the seed's; sharing a single layer bit is not enough. If the seed has no
			/// layer bits, the cluster stays as the seed alone.
			/// </summary>
			private void FillDistrictLayerCluster(int districtIndex, Cluster cluster, uint algorithmDate)
			{
				District startDistrict = Districts[districtIndex];
				nextDistrictIndices.Enqueue(districtIndex);
				bool hasLayers = (startDistrict.Flags & DistrictAudioFlags.LayersMask) > (DistrictAudioFlags)0;
				while (nextDistrictIndices.Count > 0)
				{
					districtIndex = nextDistrictIndices.Dequeue();
					ref District district = ref Districts[districtIndex];
					if (district.AlgorithmDate == algorithmDate)
					{
						continue;
					}
					cluster.Districts.Add(district);
					district.AlgorithmDate = algorithmDate;
					new WorldPosition(district.TileIndex).GetNeighbours(ref neighbors);
					if (!hasLayers)
					{
						continue;
					}
					for (int i = 0; i < 6; i++)
					{
						if (!neighbors[i].IsWorldPositionValid())
						{
							continue;
						}
						int tileIndex = neighbors[i].ToTileIndex();
						int neighborDistrictIndex = GetDistrictIndex(tileIndex);
						if (neighborDistrictIndex >= 0)
						{
							ref District neighborDistrict = ref Districts[neighborDistrictIndex];
							if (neighborDistrict.AlgorithmDate != algorithmDate && (neighborDistrict.Flags & DistrictAudioFlags.LayersMask) > (DistrictAudioFlags)0 && startDistrict.Flags == neighborDistrict.Flags)
							{
								nextDistrictIndices.Enqueue(neighborDistrictIndex);
							}
						}
					}
				}
			}

			/// <summary>
			/// Linear scan over the whole array. Returns a copy of the first district on the tile,
			/// or a default district with false.
			/// </summary>
			private bool TryGetDistrict(int tileIndex, out District district)
			{
				for (int i = 0; i < Districts.Length; i++)
				{
					if (Districts[i].TileIndex == tileIndex)
					{
						district = Districts[i];
						return true;
					}
				}
				district = default(District);
				return false;
			}

			/// <summary>
			/// Binary search over the sorted first DistrictsCount entries. For example, with tiles
			/// [3, 8, 15, 21] a search for 9 takes middle 2 (15 &gt; 9, so high becomes 2), then
			/// middle 1 (8 &lt; 9, so low becomes 2), ends with low equal to high, and returns -1.
			/// </summary>
			private int GetDistrictIndex(int tileIndex)
			{
				int low = 0;
				int high = DistrictsCount;
				while (low < high)
				{
					int middle = (low + high) / 2;
					int middleTileIndex = Districts[middle].TileIndex;
					if (tileIndex == middleTileIndex)
					{
						return middle;
					}
					if (middleTileIndex < tileIndex)
					{
						low = middle + 1;
					}
					else
					{
						high = middle;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// Wraps one registered audio entity with three layer slots. Each slot holds a start/stop
		/// event pair and a playing flag. PoolHandle, IsFree and TileIndex are the bookkeeping the
		/// pool uses to hand out and match wrappers.
		/// </summary>
		public class AudioEmitterWrapper
		{
			/// <summary>
			/// These indices address IsPlaying and AudioEventHandles, and Count sizes both arrays.
			/// </summary>
			internal static class Layers
			{
				public const int Ambiance = 0;

				public const int Status = 1;

				public const int Siren = 2;

				public const int Count = 3;
			}

			/// <summary>
			/// When Stop is null, a layer is stopped by executing a stop action on its Start event
			/// instead of posting a separate event.
			/// </summary>
			public struct EventHandlePair
			{
				public AudioEventHandle Start;

				public AudioEventHandle Stop;

				public static EventHandlePair Null => new EventHandlePair(null);

				public EventHandlePair(AudioEventHandle start, AudioEventHandle stop)
				{
					Start = start;
					Stop = stop;
				}

				public EventHandlePair(AudioEventHandle start)
					: this(start, null)
				{
				}
			}

			public int PoolHandle;

			/// <summary>
			/// Set by SetPosition and compared by Find. Release does not reset it.
			/// </summary>
			public int TileIndex = -1;

			public bool IsFree;

			public bool IsLoaded;

			public bool[] IsPlaying = new bool[Layers.Count];

			public EventHandlePair[] AudioEventHandles = new EventHandlePair[Layers.Count];

			public AudioEntityGUID Guid;

			private IAudioService audioService;

			private IAudioManagmentService audioManagementService;

			/// <summary>
			/// Caches the last position sent, so an unchanged position is not posted again.
			/// </summary>
			private Vector3 currentPosition = Vector3.zero;

			/// <summary>
			/// Caches the last values sent, so RTPCs are posted only on change. Release clears the
			/// caches.
			/// </summary>
			private int lastSetTileNumber = -1;

			private int lastSetEraIndex = -1;

			public bool AnyPlaying
			{
				get
				{
					for (int i = 0; i < IsPlaying.Length; i++)
					{
						if (IsPlaying[i])
						{
							return true;
						}
					}
					return false;
				}
			}

			/// <summary>
			/// Checks only the slots that have a Start event, comparing through UnityEngine.Object
			/// equality. When every slot is empty the result is true, so UpdateAudioEmitter does
			/// not call PlayAll.
			/// </summary>
			public bool AllPlaying
			{
				get
				{
					for (int i = 0; i < IsPlaying.Length; i++)
					{
						if ((Object)AudioEventHandles[i].Start != (Object)null && !IsPlaying[i])
						{
							return false;
						}
					}
					return true;
				}
			}

			/// <summary>
			/// When registration yields an invalid GUID, the error is logged and IsLoaded stays
			/// false, so PlayAll tries Load again on its next call.
			/// </summary>
			public void Load()
			{
				audioService = Services.GetService<IAudioService>();
				audioManagementService = (IAudioManagmentService)audioService;
				Guid = audioManagementService.RegisterAudioEntity("CityAudio" + GetHashCode(), Array.Empty<string>());
				if (!Guid.IsValid)
				{
					Diagnostics.LogError("Could not register audio entity.");
					return;
				}
				IsLoaded = true;
			}

			/// <summary>
			/// Stops any playing slot, clears the handles, unregisters the entity, and resets the
			/// RTPC caches so the next UpdateProperties sends both values again. IsFree and
			/// TileIndex are not changed.
			/// </summary>
			public void Release()
			{
				if (AnyPlaying)
				{
					Diagnostics.LogWarning("[CityAudioModule] AudioEmitterWrapper is being released while playing; Forcing stop...");
					StopAll();
				}
				for (int i = 0; i < AudioEventHandles.Length; i++)
				{
					AudioEventHandles[i] = EventHandlePair.Null;
				}
				if (audioManagementService != null)
				{
					audioManagementService.UnregisterAudioEntity(Guid);
					audioManagementService = null;
				}
				audioService = null;
				Guid = AudioEntityGUID.Invalid;
				IsLoaded = false;
				lastSetTileNumber = -1;
				lastSetEraIndex = -1;
			}

			/// <summary>
			/// Needs audioService, which Load sets. For example, if a cluster grows from 3 to 4
			/// districts while the era stays the same, only the tile-number RTPC is posted.
			/// </summary>
			public void UpdateProperties(ref WwiseData wwiseData, int tileNumber, int eraIndex)
			{
				if (lastSetTileNumber != tileNumber)
				{
					audioService.SetRTPCValue(wwiseData.TileNumberRTPC.Value, tileNumber, Guid);
					lastSetTileNumber = tileNumber;
				}
				if (lastSetEraIndex != eraIndex)
				{
					audioService.SetRTPCValue(wwiseData.EraRTPC.Value, eraIndex, Guid);
					lastSetEraIndex = eraIndex;
				}
			}

			public void SetPosition(Vector3 position, int tileIndex)
			{
				if (currentPosition != position)
				{
					audioManagementService.SetAudioEntityPosition(Guid, position, Vector3.forward, Vector3.up);
					currentPosition = position;
				}
				TileIndex = tileIndex;
			}

			/// <summary>
			/// Every slot that is playing is stopped and then started again, so all assigned layers
			/// restart together. A slot with a null Start ends up stopped.
			/// </summary>
			public void PlayAll()
			{
				if (!IsLoaded)
				{
					Load();
				}
				for (int i = 0; i < AudioEventHandles.Length; i++)
				{
					EventHandlePair eventHandlePair = AudioEventHandles[i];
					if (IsPlaying[i])
					{
						if ((Object)eventHandlePair.Stop != (Object)null)
						{
							audioService.PostEvent(eventHandlePair.Stop, Guid);
						}
						else
						{
							audioService.ExecuteActionOnEvent(eventHandlePair.Start, AkActionOnEventType.Stop, Guid, 0, AkCurveInterpolation.Linear);
						}
						IsPlaying[i] = false;
					}
					if ((Object)eventHandlePair.Start != (Object)null)
					{
						audioService.PostEvent(eventHandlePair.Start, Guid);
						IsPlaying[i] = true;
					}
				}
			}

			/// <summary>
			/// Does nothing when the slot is not playing. Otherwise it prefers the explicit stop
			/// event and falls back to a stop action on the start event.
			/// </summary>
			public void Stop(int index)
			{
				if (IsPlaying[index])
				{
					EventHandlePair eventHandlePair = AudioEventHandles[index];
					if ((Object)eventHandlePair.Stop != (Object)null)
					{
						audioService.PostEvent(eventHandlePair.Stop, Guid);
					}
					else if ((Object)eventHandlePair.Start != (Object)null)
					{
						audioService.ExecuteActionOnEvent(eventHandlePair.Start, AkActionOnEventType.Stop, Guid, 0, AkCurveInterpolation.Linear);
					}
					IsPlaying[index] = false;
				}
			}

			public void StopAll()
			{
				for (int i = 0; i < Layers.Count; i++)
				{
					Stop(i);
				}
			}
		}

		/// <summary>
		/// Wrappers are addressed by PoolHandle, their index in the array. The array grows by
		/// doubling and never shrinks. Get and Find only flip IsFree; callers handle stopping and
		/// loading.
		/// </summary>
		private class AudioEmitterWrapperPool
		{
			private AudioEmitterWrapper[] audioEmitterWrappers;

			public int Length => audioEmitterWrappers.Length;

			public AudioEmitterWrapper this[int index] => audioEmitterWrappers[index];

			/// <summary>
			/// A capacity of 0 is allowed, because the first Grow call creates one slot.
			/// </summary>
			public AudioEmitterWrapperPool(int capacity = 0)
			{
				audioEmitterWrappers = new AudioEmitterWrapper[capacity];
				for (int i = 0; i < capacity; i++)
				{
					audioEmitterWrappers[i] = new AudioEmitterWrapper
					{
						PoolHandle = i,
						IsFree = true
					};
				}
			}

			/// <summary>
			/// After this the array is null, so any later Get, Find or Free throws until
			/// OnGameEntered builds a new pool.
			/// </summary>
			public void StopAllAndRelease()
			{
				for (int i = 0; i < audioEmitterWrappers.Length; i++)
				{
					AudioEmitterWrapper audioEmitterWrapper = audioEmitterWrappers[i];
					if (audioEmitterWrapper.AnyPlaying)
					{
						audioEmitterWrapper.StopAll();
					}
					if (audioEmitterWrapper.IsLoaded)
					{
						audioEmitterWrapper.Release();
					}
				}
				audioEmitterWrappers = null;
			}

			/// <summary>
			/// Returns the first free wrapper in index order, which may still be loaded and
			/// playing. When none is free it takes the first new slot from Grow.
			/// </summary>
			public AudioEmitterWrapper Get()
			{
				Statistics.PoolGets++;
				AudioEmitterWrapper audioEmitterWrapper = null;
				int wrapperCount = audioEmitterWrappers.Length;
				for (int i = 0; i < wrapperCount; i++)
				{
					if (audioEmitterWrappers[i].IsFree)
					{
						audioEmitterWrapper = audioEmitterWrappers[i];
						break;
					}
				}
				if (audioEmitterWrapper == null)
				{
					int handle = Grow();
					audioEmitterWrapper = audioEmitterWrappers[handle];
				}
				audioEmitterWrapper.IsFree = false;
				return audioEmitterWrapper;
			}

			/// <summary>
			/// Claims only a free wrapper whose last tile and Ambiance start event ID both match. A
			/// null event returns null without scanning.
			/// </summary>
			public AudioEmitterWrapper Find(int tileIndex, AudioEventHandle audioEventHandle)
			{
				Statistics.PoolFinds++;
				if (audioEventHandle == null)
				{
					return null;
				}
				int wrapperCount = audioEmitterWrappers.Length;
				for (int i = 0; i < wrapperCount; i++)
				{
					AudioEmitterWrapper audioEmitterWrapper = audioEmitterWrappers[i];
					AudioEventHandle start = audioEmitterWrapper.AudioEventHandles[AudioEmitterWrapper.Layers.Ambiance].Start;
					if (audioEmitterWrapper.IsFree && tileIndex == audioEmitterWrapper.TileIndex && start != null && start.ID == audioEventHandle.ID)
					{
						Statistics.PoolFindsHits++;
						audioEmitterWrapper.IsFree = false;
						return audioEmitterWrapper;
					}
				}
				return null;
			}

			/// <summary>
			/// Marks the wrapper free by its PoolHandle without stopping or unloading it.
			/// </summary>
			public void Free(AudioEmitterWrapper instance)
			{
				audioEmitterWrappers[instance.PoolHandle].IsFree = true;
			}

			/// <summary>
			/// Doubles the length and returns the first new index. For example, 256 grows to 512
			/// and returns 256; 0 grows to 1 and returns 0.
			/// </summary>
			private int Grow()
			{
				int oldLength = audioEmitterWrappers.Length;
				int newLength = Math.Max(oldLength * 2, 1);
				Array.Resize(ref audioEmitterWrappers, newLength);
				int grownLength = audioEmitterWrappers.Length;
				for (int i = oldLength; i < grownLength; i++)
				{
					audioEmitterWrappers[i] = new AudioEmitterWrapper
					{
						PoolHandle = i,
						IsFree = true
					};
				}
				return oldLength;
			}
		}

		/// <summary>
		/// A group of connected districts that share one emitter. FocusedDistrictIndex is the index
		/// in Districts where the emitter sits, or -1 when there is none.
		/// </summary>
		public class Cluster
		{
			public struct ComputeFocusedDistrictResult
			{
				public int DistrictIndex;

				public bool IsBeyondFallOffDistance;

				public ComputeFocusedDistrictResult(int districtIndex, bool isBeyondFallOffDistance = false)
				{
					DistrictIndex = districtIndex;
					IsBeyondFallOffDistance = isBeyondFallOffDistance;
				}
			}

			/// <summary>
			/// Set from the camera listener at each throttled Update, before any processing.
			/// </summary>
			public static Vector3 AudioListenerPosition = Vector3.zero;

			/// <summary>
			/// Compared with squared distances; OnGameEntered sets it, for example a
			/// fallOffDistance of 50 gives 2500.
			/// </summary>
			public static float SquareFallOffDistance = 2500f;

			public PerformanceList<District> Districts;

			public AudioEmitterWrapper AudioEmitter;

			public int FocusedDistrictIndex = -1;

			/// <summary>
			/// Picks the district nearest to the listener by squared distance. In a wrapped world,
			/// a district more than half a world width from the listener is shifted by one width,
			/// and the shift is written back into the cluster's copy. For example, with width 100,
			/// listener x 5 and district x 90, the offset 85 exceeds 50, so x becomes -10. An empty
			/// cluster returns -1 with the beyond flag set, because float.MaxValue exceeds the
			/// fall-off distance.
			/// </summary>
			public ComputeFocusedDistrictResult ComputeFocusedDistrict()
			{
				float nearestSquareDistance = float.MaxValue;
				int districtIndex = -1;
				bool worldWrap = Snapshots.WorldSnapshot.PresentationData.WorldWrap;
				float worldWidth = (float)Snapshots.WorldSnapshot.PresentationData.WorldWidth * TerrainHexagonMath.TerrainUniformScale * SqrtThree;
				float halfWorldWidth = worldWidth * 0.5f;
				float x = AudioListenerPosition.x;
				int count = Districts.Count;
				for (int i = 0; i < count; i++)
				{
					ref District district = ref Districts.Data[i];
					Vector3 position = district.Position;
					if (worldWrap)
					{
						float offsetFromListenerX = position.x - x;
						if (Math.Abs(offsetFromListenerX) > halfWorldWidth)
						{
							position.x += ((offsetFromListenerX < 0f) ? worldWidth : (-worldWidth));
							district.Position = position;
						}
					}
					float deltaX = AudioListenerPosition.x - position.x;
					float deltaY = AudioListenerPosition.y - position.y;
					float deltaZ = AudioListenerPosition.z - position.z;
					float squareDistance = deltaX * deltaX + deltaY * deltaY + deltaZ * deltaZ;
					if (squareDistance < nearestSquareDistance)
					{
						nearestSquareDistance = squareDistance;
						districtIndex = i;
					}
				}
				return new ComputeFocusedDistrictResult(districtIndex, nearestSquareDistance > SquareFallOffDistance);
			}

			/// <summary>
			/// Returns whether playback or position changed. Within range, it restarts the layers
			/// when not all of them are playing and moves the emitter when the focus index changed.
			/// Out of range, it stops everything and sets the focus to -1, so returning into range
			/// moves the emitter again.
			/// </summary>
			public bool UpdateAudioEmitter(ComputeFocusedDistrictResult focusedDistrictData)
			{
				bool result = false;
				if (focusedDistrictData.DistrictIndex >= 0 && !focusedDistrictData.IsBeyondFallOffDistance)
				{
					if (AudioEmitter != null)
					{
						if (!AudioEmitter.AllPlaying)
						{
							result = true;
							AudioEmitter.PlayAll();
						}
						if (FocusedDistrictIndex != focusedDistrictData.DistrictIndex)
						{
							result = true;
							District district = Districts.Data[focusedDistrictData.DistrictIndex];
							AudioEmitter.SetPosition(district.Position, district.TileIndex);
						}
					}
					FocusedDistrictIndex = focusedDistrictData.DistrictIndex;
				}
				else
				{
					if (AudioEmitter != null && AudioEmitter.AnyPlaying)
					{
						result = true;
						AudioEmitter.StopAll();
					}
					FocusedDistrictIndex = -1;
				}
				return result;
			}

			public bool ComputeFocusedDistrictAndUpdateAudioEmitter()
			{
				return UpdateAudioEmitter(ComputeFocusedDistrict());
			}

			/// <summary>
			/// Drops the emitter reference without freeing it, because PreBuildLayers has already
			/// returned it to the pool.
			/// </summary>
			public void Reset()
			{
				Districts.Clear();
				AudioEmitter = null;
				FocusedDistrictIndex = -1;
			}

			/// <summary>
			/// Stops and unregisters the emitter before handing it back to the pool, so the pool
			/// never holds a loaded emitter from a destroyed city.
			/// </summary>
			public void Release()
			{
				if (AudioEmitter != null)
				{
					if (AudioEmitter.IsLoaded)
					{
						if (AudioEmitter.AnyPlaying)
						{
							AudioEmitter.StopAll();
						}
						AudioEmitter.Release();
					}
					audioEmitterWrapperPool.Free(AudioEmitter);
					AudioEmitter = null;
				}
				Districts.Clear();
			}
		}

		/// <summary>
		/// Serialized references to the audio events and RTPCs. Load calls Synchronise before any
		/// Value is read.
		/// </summary>
		[Serializable]
		public struct WwiseData
		{
			[SerializeField]
			public AudioGameParameterHandleReference TileNumberRTPC;

			[SerializeField]
			public AudioGameParameterHandleReference EraRTPC;

			[SerializeField]
			public AudioEventHandleReference PlayBaseLayerEvent;

			[SerializeField]
			public AudioEventHandleReference PlayFoodDistrictLayerEvent;

			[SerializeField]
			public AudioEventHandleReference PlayIndustryDistrictLayerEvent;

			[SerializeField]
			public AudioEventHandleReference PlayMoneyDistrictLayerEvent;

			[SerializeField]
			public AudioEventHandleReference PlayScienceDistrictLayerEvent;

			[SerializeField]
			public AudioEventHandleReference PlayCitySirenEvent;

			[SerializeField]
			public AudioEventHandleReference StopCitySirenEvent;

			public void Synchronise()
			{
				TileNumberRTPC.Synchronize();
				EraRTPC.Synchronize();
				PlayBaseLayerEvent.Synchronize();
				PlayFoodDistrictLayerEvent.Synchronize();
				PlayIndustryDistrictLayerEvent.Synchronize();
				PlayMoneyDistrictLayerEvent.Synchronize();
				PlayScienceDistrictLayerEvent.Synchronize();
				PlayCitySirenEvent.Synchronize();
				StopCitySirenEvent.Synchronize();
			}
		}

		/// <summary>
		/// The counters are static and shared by all instances, and only Reset clears them.
		/// </summary>
		public static class Statistics
		{
			public static int Computes;

			public static double ComputeDuration;

			public static double ComputeAverageDuration;

			public static int PoolGets;

			public static int PoolFinds;

			public static int PoolFindsHits;

			/// <summary>
			/// Returns -1 while no pool exists, which is outside a game.
			/// </summary>
			public static int PooledObjects => (audioEmitterWrapperPool != null) ? audioEmitterWrapperPool.Length : (-1);

			/// <summary>
			/// Only the counters are reset; PooledObjects comes straight from the pool.
			/// </summary>
			public static void Reset()
			{
				Computes = 0;
				ComputeDuration = 0.0;
				ComputeAverageDuration = 0.0;
				PoolGets = 0;
				PoolFinds = 0;
				PoolFindsHits = 0;
			}
		}

		[HeaderAttribute("Graphics Settings")]
		[SerializeField]
		[Cyrotor.Graphics.RenderContext.RenderContextAttribute]
		private int renderContext;

		/// <summary>
		/// Update skips any call that comes sooner than this after the last pass that ran.
		/// </summary>
		[HeaderAttribute("Performance Settings")]
		[SerializeField]
		[TooltipAttribute("The time between two updates (default: 200ms).")]
		private int refreshTimeMilliseconds = 200;

		[SerializeField]
		[TooltipAttribute("The initial cluster pool size (default: 256).")]
		private int initialAudioEmitterPoolSize = 256;

		[SerializeField]
		[TooltipAttribute("The hearing range of ambiance sounds. Tiles further than this distance will be muted (default: 50).")]
		private float fallOffDistance = 50f;

		[HeaderAttribute("Data")]
		[SerializeField]
		private WwiseData wwiseData;

		private readonly List<City> cities = new List<City>();

		private const float SqrtThree = 1.732051f;

		/// <summary>
		/// The delegate is cached in a static field so sorting allocates no new delegate each time.
		/// </summary>
		private static AllocFreeSorter.CompareRef<District> compareDistrictDelegate = CompareDistrictTileIndex;

		/// <summary>
		/// The default is DateTime.MinValue, so the first Update always passes the throttle.
		/// </summary>
		private DateTime lastUpdate;

		/// <summary>
		/// Set to -1 on GameEntered, so any frame number of 0 or above counts as new.
		/// </summary>
		private int lastProcessedFrame;

		private bool inGame;

		private bool dirty;

		/// <summary>
		/// Bumped on each ProcessCities call. A city whose ProcessFrame does not match it
		/// afterwards was not seen and is destroyed.
		/// </summary>
		private ulong processFrame;

		[NonSerialized]
		private ListenerPositioningAudioModule listenerPositioningAudioModule;

		[NonSerialized]
		private IAudioService audioService;

		private static AudioEmitterWrapperPool audioEmitterWrapperPool;

		private IDatabase<StatusCategory> statusCategoryDatabase;

		/// <summary>
		/// Built lazily by the first GetAudioFlags call and cleared on GameLeft.
		/// </summary>
		private DefinitionNameHandleToFlags[] definitionNameToFlags;

		private ReadOnlyCollection<City> readOnlyCities;

		/// <summary>
		/// Created lazily as a read-only view over the live list, so it reflects later changes to
		/// that list.
		/// </summary>
		public ReadOnlyCollection<City> ReadOnlyCities => readOnlyCities ?? (readOnlyCities = cities.AsReadOnly());

		private static int CompareDistrictTileIndex(ref District left, ref District right)
		{
			if (left.TileIndex != right.TileIndex)
			{
				if (left.TileIndex >= right.TileIndex)
				{
					return 1;
				}
				return -1;
			}
			return 0;
		}

		private bool TryGetCity(ulong simulationEntityGUID, out City city)
		{
			city = null;
			for (int i = 0; i < cities.Count; i++)
			{
				if (cities[i].SimulationEntityGUID == simulationEntityGUID)
				{
					city = cities[i];
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Skips settlements that are not allocated or have the None status, and throws on any
		/// unknown status; Update catches it. CityNeedsUpdate stamps every city it sees, so the
		/// reverse removal loop destroys only cities missing from the snapshot. Iterating in
		/// reverse keeps RemoveAt from skipping the element that follows a removed one.
		/// </summary>
		private void ProcessCities()
		{
			Stopwatch stopwatch = default(Stopwatch);
			stopwatch.Start();
			processFrame++;
			ArrayWithFrame<SettlementInfo> settlementInfo = Snapshots.GameSnapshot.PresentationData.SettlementInfo;
			int length = settlementInfo.Length;
			for (int i = 0; i < length; i++)
			{
				ref SettlementInfo settlement = ref settlementInfo.Data[i];
				if (settlement.PoolAllocationIndex < 0)
				{
					continue;
				}
				switch (settlement.SettlementStatus)
				{
				case SettlementStatuses.None:
					continue;
				case SettlementStatuses.District:
				case SettlementStatuses.City:
				case SettlementStatuses.CapturedCity:
				case SettlementStatuses.HoldOut:
				case SettlementStatuses.SieggedCity:
					break;
				default:
					throw new ArgumentOutOfRangeException("SettlementStatus", settlement.SettlementStatus, null);
				}
				if (!TryGetCity(settlement.SimulationEntityGUID, out var city))
				{
					city = CreateCity(ref settlement);
					cities.Add(city);
				}
				if (CityNeedsUpdate(city, ref settlement))
				{
					UpdateCity(city, ref settlement);
				}
			}
			for (int cityIndex = cities.Count - 1; cityIndex >= 0; cityIndex--)
			{
				if (cities[cityIndex].ProcessFrame != processFrame)
				{
					DestroyCity(cities[cityIndex]);
					cities.RemoveAt(cityIndex);
				}
			}
			stopwatch.Stop();
			Statistics.Computes++;
			Statistics.ComputeDuration = stopwatch.ElapsedMilliseconds;
			// Running mean, where avg grows by (x - avg) / n. For example, durations of 4 and then
			// 8 give an average of 4 and then 6.
			Statistics.ComputeAverageDuration += (Statistics.ComputeDuration - Statistics.ComputeAverageDuration) / (double)Statistics.Computes;
		}

		/// <summary>
		/// The empire entry is found through the settlement's empire index, and its own EmpireIndex
		/// is stored on the city.
		/// </summary>
		private City CreateCity(ref SettlementInfo settlementInfo)
		{
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[(int)settlementInfo.EmpireIndex];
			City city = new City(settlementInfo.SimulationEntityGUID, settlementInfo.TileIndex);
			city.EmpireIndex = empireInfo.EmpireIndex;
			return city;
		}

		/// <summary>
		/// Stamps ProcessFrame first, so the city survives this pass even when nothing else
		/// changed. A rebuild is requested only when the extension district count, the status
		/// category name or the empire era differs.
		/// </summary>
		private bool CityNeedsUpdate(City city, ref SettlementInfo settlementInfo)
		{
			city.ProcessFrame = processFrame;
			if (city.ExtensionDistrictsCount != settlementInfo.ExtensionDistrictsCount)
			{
				return true;
			}
			if (((city.ActiveStatusCategory != null) ? city.ActiveStatusCategory.Name : StaticString.Empty) != settlementInfo.BestSimulationStatusCategory)
			{
				return true;
			}
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[(int)settlementInfo.EmpireIndex];
			if (city.EraIndex != empireInfo.EraIndex)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the district list from the global DistrictInfo, keeping entries of this
		/// settlement. Each district is placed in the world-wrap copy nearest the camera. For
		/// example, with width 100 and camera x 230, cameraOffset is 200 and the local x is 30; a
		/// district at x 95 has delta 65, which exceeds 50, so its offset becomes 100 and its x
		/// becomes 195.
		/// </summary>
		private void UpdateCity(City city, ref SettlementInfo settlementInfo)
		{
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[(int)settlementInfo.EmpireIndex];
			city.EraIndex = empireInfo.EraIndex;
			city.ExtensionDistrictsCount = settlementInfo.ExtensionDistrictsCount;
			city.DistrictsCount = 0;
			ArrayWithFrame<DistrictInfo> districtInfo = Snapshots.GameSnapshot.PresentationData.DistrictInfo;
			int length = districtInfo.Length;
			bool worldWrap = Snapshots.WorldSnapshot.PresentationData.WorldWrap;
			float worldWidth = (float)Snapshots.WorldSnapshot.PresentationData.WorldWidth * TerrainHexagonMath.TerrainUniformScale * SqrtThree;
			float halfWorldWidth = 0.5f * worldWidth;
			_ = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo;
			float x = Cluster.AudioListenerPosition.x;
			float cameraOffset = Mathf.Floor(x / worldWidth) * worldWidth;
			float cameraLocalPosition = x - cameraOffset;
			// Checks that the floor-based split put the camera inside one world width, allowing
			// 0.01 of slack.
			if (cameraLocalPosition < -0.01f || cameraLocalPosition > worldWidth + 0.01f)
			{
				Diagnostics.LogError($"Error: cameraX: {x}, cameraLocalPos: {cameraLocalPosition}, cameraOffset: {cameraOffset}, worldWidth: {worldWidth}");
			}
			for (int i = 0; i < length; i++)
			{
				ref DistrictInfo districtEntry = ref districtInfo.Data[i];
				if (districtEntry.SettlementSimulationEntityGUID != settlementInfo.SimulationEntityGUID || districtEntry.PoolAllocationIndex < 0 || districtEntry.SimulationEntityGUID == 0L)
				{
					continue;
				}
				DistrictAudioFlags audioFlags = GetAudioFlags(ref districtEntry);
				float elevation = TerrainHexagonMath.HexElevationStepToTerrainElevation(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[districtEntry.TileIndex].Elevation);
				Vector2 vector2FromTileIndex = WorldPosition.GetVector2FromTileIndex(districtEntry.TileIndex);
				Vector3 districtPosition = new Vector3(vector2FromTileIndex.x, elevation, vector2FromTileIndex.y);
				if (worldWrap)
				{
					float deltaX = districtPosition.x - cameraLocalPosition;
					float offset = cameraOffset;
					if (Math.Abs(deltaX) > halfWorldWidth)
					{
						offset += ((deltaX < 0f) ? worldWidth : (0f - worldWidth));
					}
					districtPosition.x += offset;
					if (Mathf.Abs(x - districtPosition.x) > halfWorldWidth + 1f)
					{
						Diagnostics.LogError($"error : cameraX {x}, cameraLocalPos {cameraLocalPosition}, cameraOffset {cameraOffset}, districtPos.x {districtPosition.x}, offset {offset}, difPosX {deltaX}, worldWidth {worldWidth}");
					}
				}
				// Doubling keeps the number of resizes logarithmic in the district count.
				if (city.DistrictsCount == city.Districts.Length)
				{
					Array.Resize(ref city.Districts, city.Districts.Length * 2);
				}
				city.Districts[city.DistrictsCount++] = new District(districtEntry.TileIndex, districtPosition, audioFlags);
			}
			// Sorting by tile is what GetDistrictIndex relies on. The old clusters still hold
			// copies of districts, so they are unaffected.
			AllocFreeSorter.Sort(city.Districts, city.DistrictsCount, compareDistrictDelegate);
			city.ActiveStatusCategory = null;
			StaticString bestSimulationStatusCategory = settlementInfo.BestSimulationStatusCategory;
			// ActiveStatusCategory stays null when the name is empty or not in the database.
			if (!StaticString.IsNullOrEmpty(bestSimulationStatusCategory))
			{
				statusCategoryDatabase.TryGetValue(bestSimulationStatusCategory, out city.ActiveStatusCategory);
			}
			city.BuildAllLayers(ref wwiseData);
		}

		private void DestroyCity(City city)
		{
			city.Release();
		}

		/// <summary>
		/// Refreshes the focus and emitters of every city without rebuilding any layer.
		/// </summary>
		private void UpdateListenerPosition()
		{
			bool result = false;
			for (int i = 0; i < cities.Count; i++)
			{
				result |= cities[i].UpdateListenerPosition();
			}
		}

		/// <summary>
		/// A district that is not allocated gets no flags and so falls in neither layer. City
		/// centers get Base. The definition's flags are found by binary search on the name handle;
		/// for example, a Food definition adds District and Food.
		/// </summary>
		private DistrictAudioFlags GetAudioFlags(ref DistrictInfo districtInfo)
		{
			DistrictAudioFlags districtAudioFlags = (DistrictAudioFlags)0;
			if (!districtInfo.IsAllocated)
			{
				return districtAudioFlags;
			}
			definitionNameToFlags = definitionNameToFlags ?? CreateDefinitionNameHandleToFlags();
			if (districtInfo.DistrictType == DistrictTypes.CityCenter)
			{
				districtAudioFlags |= DistrictAudioFlags.Base;
			}
			int handle = districtInfo.DistrictDefinitionName.Handle;
			int low = 0;
			int high = definitionNameToFlags.Length;
			while (low < high)
			{
				int middle = (low + high) / 2;
				int middleHandle = definitionNameToFlags[middle].Name.Handle;
				if (handle == middleHandle)
				{
					districtAudioFlags |= definitionNameToFlags[middle].Flags;
					break;
				}
				if (middleHandle < handle)
				{
					low = middle + 1;
				}
				else
				{
					high = middle;
				}
			}
			return districtAudioFlags;
		}

		/// <summary>
		/// Takes only district definitions. Food, Industry, Money and Science map to District plus
		/// their category flag, the listed other categories map to no flags, and any other category
		/// throws. The list is sorted by handle for the binary search in GetAudioFlags.
		/// </summary>
		private DefinitionNameHandleToFlags[] CreateDefinitionNameHandleToFlags()
		{
			IDatabase<ConstructibleDefinition> database = Databases.GetDatabase<ConstructibleDefinition>(false);
			System.Collections.Generic.List<DefinitionNameHandleToFlags> list = new System.Collections.Generic.List<DefinitionNameHandleToFlags>();
			foreach (ConstructibleDefinition constructible in database)
			{
				if (!(constructible as DistrictDefinition == null))
				{
					DistrictAudioFlags districtAudioFlags = (DistrictAudioFlags)0;
					switch (constructible.Category)
					{
					case ConstructibleCategory.Food:
						districtAudioFlags |= DistrictAudioFlags.District | DistrictAudioFlags.Food;
						break;
					case ConstructibleCategory.Industry:
						districtAudioFlags |= DistrictAudioFlags.District | DistrictAudioFlags.Industry;
						break;
					case ConstructibleCategory.Money:
						districtAudioFlags |= DistrictAudioFlags.District | DistrictAudioFlags.Money;
						break;
					case ConstructibleCategory.Science:
						districtAudioFlags |= DistrictAudioFlags.District | DistrictAudioFlags.Science;
						break;
					default:
						throw new ArgumentOutOfRangeException();
					case ConstructibleCategory.None:
					case ConstructibleCategory.Military:
					case ConstructibleCategory.Defense:
					case ConstructibleCategory.Unit:
					case ConstructibleCategory.Spy:
					case ConstructibleCategory.EspionageAction:
						break;
					}
					DefinitionNameHandleToFlags entry = default(DefinitionNameHandleToFlags);
					entry.Name = constructible.Name;
					entry.Flags = districtAudioFlags;
					list.Add(entry);
				}
			}
			DefinitionNameHandleToFlags[] output = list.ToArray();
			AllocFreeSorter.Sort(output, DefinitionNameHandleToFlags.Compare);
			return output;
		}

		/// <summary>
		/// Returns the copy of the tile's x nearest the camera. For example, with width 100, camera
		/// x 230 and tile x 95: the delta is -135, the floor step turns it into 65, which is
		/// farther than 65 - 100, so the delta becomes -35 and the result x is 195.
		/// </summary>
		private static Vector3 GetWorldPositionWithMapCyclicity(Vector3 cameraPosition, int tileIndex)
		{
			Vector3 position = new WorldPosition(tileIndex).ToVector3(true);
			if (!Snapshots.WorldSnapshot.PresentationData.WorldWrap)
			{
				return position;
			}
			float worldWidth = (float)Snapshots.WorldSnapshot.PresentationData.WorldWidth * TerrainHexagonMath.TerrainUniformScale * SqrtThree;
			float deltaX = position.x - cameraPosition.x;
			deltaX -= Mathf.Floor(deltaX / worldWidth) * worldWidth;
			if (deltaX < 0f)
			{
				if (Mathf.Abs(deltaX) > Mathf.Abs(deltaX + worldWidth))
				{
					deltaX += worldWidth;
				}
			}
			else if (Mathf.Abs(deltaX) > Mathf.Abs(deltaX - worldWidth))
			{
				deltaX -= worldWidth;
			}
			return new Vector3(cameraPosition.x + deltaX, position.y, position.z);
		}

		/// <summary>
		/// Makes the next throttled Update run ProcessCities even when the settlement frame has not
		/// advanced.
		/// </summary>
		public void SetDirty()
		{
			dirty = true;
		}

		protected override IEnumerator Load(IAudioService audioService)
		{
			this.audioService = audioService;
			wwiseData.Synchronise();
			yield break;
		}

		/// <summary>
		/// Leaves the game first when one is active, so the cities and the pool are released before
		/// the services are dropped.
		/// </summary>
		protected override void Release()
		{
			if (inGame)
			{
				OnGameLeft();
			}
			audioService = null;
			listenerPositioningAudioModule = null;
		}

		protected override void ProcessAudioEvent(StaticString audioEventName, object[] args)
		{
			base.ProcessAudioEvent(audioEventName, args);
			if (audioEventName == AudioEvents.GameEntered)
			{
				OnGameEntered();
				return;
			}
			if (audioEventName == AudioEvents.GameLeft)
			{
				OnGameLeft();
				return;
			}
			// args[0] must carry the city's entity id as a ulong or as a SimulationEntityGUID. An
			// id with no matching city is ignored.
			if (audioEventName == AudioEvents.CitySirenPlayed || audioEventName == AudioEvents.CitySirenStopped)
			{
				ulong simulationEntityGUID = 0uL;
				if (args[0] is ulong)
				{
					simulationEntityGUID = (ulong)args[0];
				}
				else if (args[0] is SimulationEntityGUID)
				{
					simulationEntityGUID = (ulong)(SimulationEntityGUID)args[0];
				}
				else
				{
					Diagnostics.LogError("[CityAudioModule] args[0] must be of type SimulationEntityGUID or ulong.");
					return;
				}
				if (TryGetCity(simulationEntityGUID, out var city))
				{
					city.PlaySiren(audioEventName == AudioEvents.CitySirenPlayed, ref wwiseData);
				}
			}
		}

		/// <summary>
		/// The pool must exist before any City is built, because clusters take and free emitters
		/// through the static pool.
		/// </summary>
		private void OnGameEntered()
		{
			statusCategoryDatabase = Databases.GetDatabase<StatusCategory>(false);
			listenerPositioningAudioModule = ((IAudioModulesService)audioService).GetAudioModule<ListenerPositioningAudioModule>();
			Cluster.SquareFallOffDistance = fallOffDistance * fallOffDistance;
			lastProcessedFrame = -1;
			audioEmitterWrapperPool = new AudioEmitterWrapperPool(initialAudioEmitterPoolSize);
			inGame = true;
		}

		/// <summary>
		/// Cities are destroyed before the pool is released, because Cluster.Release frees emitters
		/// through the pool.
		/// </summary>
		private void OnGameLeft()
		{
			inGame = false;
			for (int i = 0; i < cities.Count; i++)
			{
				DestroyCity(cities[i]);
			}
			audioEmitterWrapperPool.StopAllAndRelease();
			audioEmitterWrapperPool = null;
			listenerPositioningAudioModule = null;
			statusCategoryDatabase = null;
			definitionNameToFlags = null;
			cities.Clear();
		}

		/// <summary>
		/// Runs at most once per refreshTimeMilliseconds. A pass that rebuilds updates only the
		/// rebuilt cities against the listener; other cities wait for the next pass that does not
		/// rebuild. The finally block clears dirty even when an exception is thrown, so a failed
		/// pass is retried only on a new frame or after SetDirty.
		/// </summary>
		private void Update()
		{
			if (!inGame)
			{
				return;
			}
			if (!Cyrotor.Mercury.Presentation.Presentation.IsPresentationRunning)
			{
				return;
			}
			DateTime now = DateTime.Now;
			if ((now - lastUpdate).TotalMilliseconds < (double)refreshTimeMilliseconds)
			{
				return;
			}
			lastUpdate = now;
			Cluster.AudioListenerPosition = listenerPositioningAudioModule.CameraAudioListenerTransform.position;
			int frame = Snapshots.GameSnapshot.PresentationData.SettlementInfo.Frame;
			if (lastProcessedFrame < frame)
			{
				dirty = true;
				lastProcessedFrame = frame;
			}
			if (dirty)
			{
				try
				{
					ProcessCities();
				}
				catch (Exception ex)
				{
					Diagnostics.LogError("An exception has been raised during the city ambiance computation; see exception below.");
					Diagnostics.LogException(ex, 0);
				}
				finally
				{
					dirty = false;
				}
			}
			else
			{
				UpdateListenerPosition();
			}
		}
	}
}

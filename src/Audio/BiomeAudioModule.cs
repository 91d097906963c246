/*
 * Samples the terrain seen through the game camera on a timer and turns it into per-biome audio
 * parameters. Update casts a grid of viewport rays onto a horizontal plane and maps each hit point
 * to a hex tile. Each tile is classed as unexplored, as ocean (elevation at or below sea level),
 * or as its own biome. Hits are summed per slot in BiomeDatas. For each slot that has a configured
 * parameter set, the proportion of hits and their mean horizontal position go to the audio service
 * when they change. OnGameEntered builds the slot arrays and posts the start event, OnGameLeft
 * posts the stop event and clears them, and Update stays idle until entry succeeds.
 */
using System;
using System.Collections;
using Cyrotor.Graphics.RenderContext;
using Cyrotor.Hexagon;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.Audio
{
	public class BiomeAudioModule : AudioModule
	{
		public struct BiomeData
		{
			public float PanoramicSum;

			public int NumHits;

			/// <summary>
			/// Mean of the summed panoramic values, which lies in [-1, 1); a slot with no hits
			/// reports 0.
			/// </summary>
			public float NormalizedPanoramic
			{
				get
				{
					if (NumHits == 0)
					{
						return 0f;
					}
					return PanoramicSum / (float)NumHits;
				}
			}

			/// <summary>
			/// Share of all hits that fell in this slot; for example 25 of 150 hits gives about
			/// 0.167. Zero total hits yields 0 instead of dividing.
			/// </summary>
			public float GetProportion(int totalHits)
			{
				if (totalHits == 0)
				{
					return 0f;
				}
				return (float)NumHits / (float)totalHits;
			}

			public void Reset()
			{
				PanoramicSum = 0f;
				NumHits = 0;
			}
		}

		private struct BiomeHit
		{
			/// <summary>
			/// Slot index into BiomeDatas, which may be one of the two fake slots rather than a
			/// real biome definition.
			/// </summary>
			public readonly byte Biome;

			public readonly float Panoramic;

			public BiomeHit(byte biome, float panoramic)
			{
				Biome = biome;
				Panoramic = panoramic;
			}
		}

		[Serializable]
		private class BiomeRTPCSet
		{
			[SerializeField]
			public string BiomeDefinitionName;

			[SerializeField]
			public AudioGameParameterHandleReference BiomeProportionRTPC;

			[SerializeField]
			public AudioGameParameterHandleReference BiomePanoramicRTPC;

			/// <summary>
			/// True only when a name is set and both parameter handles resolve to a value.
			/// </summary>
			public bool IsValid
			{
				get
				{
					if (!string.IsNullOrEmpty(BiomeDefinitionName) && BiomeProportionRTPC.Value != null)
					{
						return BiomePanoramicRTPC.Value != null;
					}
					return false;
				}
			}
		}

		public const string FakeOceanBiomeName = "Biome_FakeOcean";

		public const string FakeTerraIncognitaBiomeName = "Biome_FakeTerraIncognita";

		/// <summary>
		/// Assigned in OnGameEntered to the two slots that follow the real biome definitions.
		/// </summary>
		public static byte FakeOceanBiomeIndex;

		public static byte FakeTerraIncognitaBiomeIndex;

		[SerializeField]
		[RenderContext]
		private int renderContext;

		[SerializeField]
		private AudioEventHandleReference playBiomeEvent;

		[SerializeField]
		private AudioEventHandleReference stopBiomeEvent;

		[SerializeField]
		private BiomeRTPCSet[] biomeRTPCSets;

		[SerializeField]
		private int refreshTimeMilliseconds = 200;

		/// <summary>
		/// The column count is derived from this and the screen aspect ratio in Update.
		/// </summary>
		[SerializeField]
		private int verticalNumRaycasts = 10;

		[SerializeField]
		private int raycastHitPlaneY = 4;

		[SerializeField]
		private int seaLevel = 3;

		private bool inGame;

		private IAudioService audioService;

		private DateTime lastUpdate;

		private Camera usedCamera;

		private BiomeRTPCSet[] indexedBiomeRTPCSets;

		/// <summary>
		/// Holds the previous sample so a parameter is sent only when its value has changed.
		/// </summary>
		private BiomeData[] previousBiomeData;

		public BiomeData[] BiomeDatas { get; private set; }

		public int TotalHits { get; private set; }

		protected override IEnumerator Load(IAudioService audioService)
		{
			this.audioService = audioService;
			yield break;
		}

		protected override void Release()
		{
			// Leaving the game first posts the stop event while audioService is still set.
			if (inGame)
			{
				OnGameLeft();
			}
			audioService = null;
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

		private static Vector3 GetViewportProjection(Camera camera, Vector3 viewportPosition, float y)
		{
			Ray ray = camera.ViewportPointToRay(viewportPosition);
			// Moves along the ray to the plane at height y. For example, with origin.y 20,
			// direction.y -0.5 and y 4, the factor is -32, so the point lies 32 units along the
			// ray at height 4.
			return ray.origin - ray.direction * ((ray.origin.y - y) / ray.direction.y);
		}

		private void OnGameEntered()
		{
			if (!AudioHelper.TryGetCamera(renderContext, out usedCamera))
			{
				Diagnostics.LogError("Could not retrieve the game camera from render context {0}.", renderContext);
				return;
			}
			// Two extra slots follow the definitions: with 10 definitions there are 12 slots,
			// ocean at 10 and terra incognita at 11.
			int biomeSlotCount = Snapshots.WorldSnapshot.PresentationData.BiomeDefinitions.Length + 2;
			BiomeDatas = new BiomeData[biomeSlotCount];
			previousBiomeData = new BiomeData[biomeSlotCount];
			indexedBiomeRTPCSets = new BiomeRTPCSet[biomeSlotCount];
			FakeOceanBiomeIndex = (byte)(biomeSlotCount - 2);
			FakeTerraIncognitaBiomeIndex = (byte)(biomeSlotCount - 1);
			// Sets are matched to slots by name. A name matching no definition is left unmapped,
			// and a later set with the same name replaces an earlier one.
			for (int i = 0; i < biomeRTPCSets.Length; i++)
			{
				if (biomeRTPCSets[i].BiomeDefinitionName == "Biome_FakeOcean")
				{
					indexedBiomeRTPCSets[FakeOceanBiomeIndex] = biomeRTPCSets[i];
					continue;
				}
				if (biomeRTPCSets[i].BiomeDefinitionName == "Biome_FakeTerraIncognita")
				{
					indexedBiomeRTPCSets[FakeTerraIncognitaBiomeIndex] = biomeRTPCSets[i];
					continue;
				}
				for (int j = 0; j < Snapshots.WorldSnapshot.PresentationData.BiomeDefinitions.Length; j++)
				{
					if (biomeRTPCSets[i].BiomeDefinitionName == Snapshots.WorldSnapshot.PresentationData.BiomeDefinitions[j].Name.ToString())
					{
						indexedBiomeRTPCSets[j] = biomeRTPCSets[i];
						break;
					}
				}
			}
			// Posted only after the camera is found, so a failed entry starts no sound and leaves
			// inGame false.
			audioService.Post2DEvent(playBiomeEvent.Value);
			inGame = true;
		}

		private void OnGameLeft()
		{
			inGame = false;
			if (audioService != null)
			{
				audioService.Post2DEvent(stopBiomeEvent.Value);
			}
			TotalHits = 0;
			BiomeDatas = null;
			previousBiomeData = null;
			usedCamera = null;
			indexedBiomeRTPCSets = null;
		}

		private void Update()
		{
			if (audioService != null && inGame && (!(usedCamera == null)) && Presentation.Presentation.IsPresentationRunning)
			{
				DateTime now = DateTime.Now;
				if (!((now - lastUpdate).TotalMilliseconds < (double)refreshTimeMilliseconds))
				{
					lastUpdate = now;
					for (int i = 0; i < BiomeDatas.Length; i++)
					{
						// BiomeData is a struct, so this copies the old values before Reset clears
						// the current ones.
						previousBiomeData[i] = BiomeDatas[i];
						BiomeDatas[i].Reset();
					}
					// With 10 vertical rays on a 1920x1080 screen this gives round(17.78) = 18
					// columns, or 180 rays.
					int horizontalNumRaycasts = Mathf.RoundToInt((float)verticalNumRaycasts * ((float)Screen.width / (float)Screen.height));
					TotalHits = 0;
					for (int j = 0; j < horizontalNumRaycasts; j++)
					{
						// Sample coordinates run from 0 to (n-1)/n, so the right and top edges are
						// never sampled.
						float viewportX = (float)j / (float)horizontalNumRaycasts;
						for (int k = 0; k < verticalNumRaycasts; k++)
						{
							Vector3 viewportPosition = new Vector3(viewportX, (float)k / (float)verticalNumRaycasts, 0f);
							if (TryGetBiomeHit(viewportPosition, out var biomeHit))
							{
								TotalHits++;
								BiomeDatas[(int)biomeHit.Biome].NumHits++;
								BiomeDatas[(int)biomeHit.Biome].PanoramicSum += biomeHit.Panoramic;
							}
						}
					}
					for (int l = 0; l < BiomeDatas.Length; l++)
					{
						BiomeData oldBiomeData = previousBiomeData[l];
						BiomeData newBiomeData = BiomeDatas[l];
						BiomeRTPCSet biomeRTPCSet = indexedBiomeRTPCSets[l];
						if (biomeRTPCSet == null)
						{
							continue;
						}
						if (biomeRTPCSet.BiomeProportionRTPC.Value != null)
						{
							// Both proportions divide by the current TotalHits.
							float oldProportion = oldBiomeData.GetProportion(TotalHits);
							float newProportion = newBiomeData.GetProportion(TotalHits);
							// float.Epsilon makes any nonzero change count.
							if (Math.Abs(newProportion - oldProportion) > float.Epsilon)
							{
								audioService.SetRTPCValue(biomeRTPCSet.BiomeProportionRTPC.Value, newProportion);
							}
						}
						if (biomeRTPCSet.BiomePanoramicRTPC.Value != null && Math.Abs(newBiomeData.NormalizedPanoramic - oldBiomeData.NormalizedPanoramic) > float.Epsilon)
						{
							audioService.SetRTPCValue(biomeRTPCSet.BiomePanoramicRTPC.Value, newBiomeData.NormalizedPanoramic);
						}
					}
				}
			}
		}

		private bool TryGetBiomeHit(Vector3 viewportPosition, out BiomeHit biomeHit)
		{
			biomeHit = default(BiomeHit);
			Vector3 viewportProjection = GetViewportProjection(usedCamera, viewportPosition, raycastHitPlaneY);
			OffsetCoords offsetCoords = TerrainHexagonMath.PlanePositionToOffsetHex(new Vector2(viewportProjection.x, viewportProjection.z));
			// Rows outside the map are always rejected; columns are checked only when the world
			// does not wrap.
			if (offsetCoords.Row < 0 || offsetCoords.Row >= Snapshots.WorldSnapshot.PresentationData.WorldHeight)
			{
				return false;
			}
			if (!Snapshots.WorldSnapshot.PresentationData.WorldWrap && (offsetCoords.Column < 0 || offsetCoords.Column >= Snapshots.WorldSnapshot.PresentationData.WorldWidth))
			{
				return false;
			}
			int tileIndex = new WorldPosition(offsetCoords).ToTileIndex();
			// Indices past the local empire's tile table count as no hit.
			if (tileIndex >= Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Length)
			{
				return false;
			}
			TileInfo tileInfo = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex];
			// Maps viewport x to a pan value: 0 gives -1, 0.5 gives 0.
			float panoramic = viewportPosition.x * 2f - 1f;
			// Exploration is checked before elevation, so an unexplored tile below sea level
			// counts as terra incognita, not ocean.
			if (!Presentation.Presentation.PresentationVisibilityController.IsTileExplored(tileIndex))
			{
				biomeHit = new BiomeHit(FakeTerraIncognitaBiomeIndex, panoramic);
			}
			else if (tileInfo.Elevation <= seaLevel)
			{
				biomeHit = new BiomeHit(FakeOceanBiomeIndex, panoramic);
			}
			else
			{
				biomeHit = new BiomeHit(tileInfo.Biome, panoramic);
			}
			return true;
		}
	}
}

/*
 * Adapts the game snapshot's per-tile data to the world-map provider interfaces and to the GPU
 * buffers used by the terrain renderer. Reads go straight to the current snapshot's
 * LocalEmpireInfo.TileInfo. Edits go to a local copy (tilesCache) and are posted to SandboxManager
 * as a RequestNewWorld, one per edit or one per BeginUpdate/EndUpdate batch. Visibility edits are
 * queued as ForceTileStatus entries and posted as a RequestChangeVisibilityStatus.
 * ResolveDependencies must succeed before Load builds the buffers. OnPreCullEvent resynchronizes
 * the GPU data when a transfer method flags it or when the snapshot frame changes.
 */
using Cyrotor.Framework;

using Cyrotor.Graphics;
using Cyrotor.Graphics.Tools;

using Cyrotor.Hexagon;

using Cyrotor.Mercury.Data.World;

using Cyrotor.Mercury.Interop;


using Cyrotor.Mercury.Sandbox;

using Cyrotor.Mercury.Simulation;

using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.Terrain.Extensions;
using Cyrotor.Mercury.Terrain.GPUType;

using System;
using System.Runtime.CompilerServices;

using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class TileInfoToConstHexBufferProvider : ConstHexBufferProvider, IWorldMapProvider, IWorldMapBiomeProvider, IWorldMapTerrainTypeProvider, IWorldMapPOIProvider, IWorldMapRiverProvider, IWorldMapElevationProvider, IWorldMapTerritoryProvider, IWorldMapMountainProvider, IWorldMapVisibilityProvider, IWorldMapNaturalWonderProvider, IWorldMapMatchingSeedProvider, IWorldMapLandmarkProvider
	{
		/// <summary>
		/// Uniform names read by the synchronize compute shader.
		/// </summary>
		public static class ShaderNames
		{
			public static readonly string TileInfoBuffer = "_TileInfoBuffer";

			public static readonly string TileInfoBufferSize = "_TileInfoBufferSize";

			public static readonly string WorldWidth = "_WorldWidth";

			public static readonly string WorldHeight = "_WorldHeight";
		}

		/// <summary>
		/// Integer ids for the names above. They stay zero until LoadShaderIds runs, which Load
		/// does.
		/// </summary>
		public static class ShaderIds
		{
			public static int TileInfoBuffer;

			public static int TileInfoBufferSize;

			public static int WorldWidth;

			public static int WorldHeight;
		}

		/// <summary>
		/// Built lazily by GetPOINames: slot 0 is "None" and slot i+1 holds definition i. Unload
		/// clears it.
		/// </summary>
		[NonSerialized]
		private string[] poiNames;

		/// <summary>
		/// Holds one VisibilityEntry per hex, sized MapWidth*MapHeight by
		/// CreateOrUpdateVisibilityBuffer. It is exposed through VisibilityBuffer.
		/// </summary>
		private ReadWriteBuffer1D<VisibilityEntry> perHexVisibilityBuffer;

		/// <summary>
		/// Depth of nested BeginUpdate/EndUpdate batches. While it is above zero, cache refreshes
		/// and outgoing requests are held back.
		/// </summary>
		[NonSerialized]
		private int updateCount;

		/// <summary>
		/// Editable copy of the snapshot tile array. Setters write here, and SendRequestIFN posts
		/// it.
		/// </summary>
		[NonSerialized]
		private TileInfo[] tilesCache;

		/// <summary>
		/// Number of edits since the last post. SendRequestIFN posts only when it is at least 1,
		/// then resets it to 0.
		/// </summary>
		[NonSerialized]
		private int tileCacheEditionCount;

		[NonSerialized]
		private TransitTileInfo[] transitsCache;

		/// <summary>
		/// Growable queue of forced statuses. Only the first visibilityCacheCount entries count.
		/// The array is reused, not shrunk, after each send.
		/// </summary>
		[NonSerialized]
		private ForceTileStatus[] visibilityCache;

		[NonSerialized]
		private int visibilityCacheCount;

		[NonSerialized]
		private ReadWriteBuffer1D<TileInfo> tileInfoBuffer;

		[NonSerialized]
		private string[] terrainTypeNames;

		[NonSerialized]
		private string[] biomeNames;

		[NonSerialized]
		private string[] naturalWonderNames;

		[NonSerialized]
		private string[] landmarkDefinitionNames;

		/// <summary>
		/// Stops RenderContextAccess registration from happening twice when ResolveDependencies
		/// runs more than once.
		/// </summary>
		[NonSerialized]
		private bool registeredAsWorldMapProvider;

		[NonSerialized]
		private HexMapFeedbackProvider worldMapFeedbackProvider;

		[NonSerialized]
		private WorldMapEntitiesProvider worldMapEntitiesProvider;

		[NonSerialized]
		private LandmarkDatabase landmarkDatabase = new LandmarkDatabase();

		/// <summary>
		/// Set by TransferTileInfo and TransferTileTransit so that the next OnPreCullEvent runs
		/// SynchronizeMapData.
		/// </summary>
		[NonSerialized]
		private bool synchronizeNecessary;

		/// <summary>
		/// Snapshot TileInfo frame recorded at the last synchronize. A different current frame also
		/// triggers a resync.
		/// </summary>
		[NonSerialized]
		private int tileInfoFrame;

		[NonSerialized]
		private TerritoryDatabase territoryDatabase = new TerritoryDatabase();

		/// <summary>
		/// Built once from the world snapshot and then cached. The leading "None" makes list
		/// positions match GetPOIIndex, where 0 means no point of interest and n means definition
		/// n-1.
		/// </summary>
		public string[] GetPOINames()
		{
			if (this.poiNames == null)
			{
				PointOfInterestDefinition[] pointOfInterestDefinitions = Snapshots.WorldSnapshot.PresentationData.PointOfInterestDefinitions;
				int poiDefinitionCount = pointOfInterestDefinitions.Length;
				this.poiNames = new string[poiDefinitionCount + 1];
				this.poiNames[0] = "None";
				for (int i = 0; i < poiDefinitionCount; i++)
				{
					this.poiNames[i + 1] = pointOfInterestDefinitions[i].name;
				}
			}
			return this.poiNames;
		}

		public bool SetPOINames(string[] names, bool convert)
		{
			return false;
		}

		public int GetPOIIndex(OffsetCoords offsetCoords)
		{
			// Row-major buffer index: column 3, row 2 on an 80-wide map gives 3 + 2*80 = 163. No
			// bounds check is made here; InBounds answers that separately.
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			byte pointOfInterest = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex].PointOfInterest;
			// 255 marks a tile with no point of interest. A stored index k is reported as k+1, so
			// 4 becomes 5.
			if (pointOfInterest != byte.MaxValue)
			{
				return pointOfInterest + 1;
			}
			return 0;
		}

		/// <summary>
		/// Inverse of GetPOIIndex: 0 stores 255 and 5 stores 4. The write lands in tilesCache,
		/// while GetPOIIndex reads the snapshot.
		/// </summary>
		public void SetPOIIndex(OffsetCoords offsetCoords, int value)
		{
			// Ensures tilesCache exists before it is indexed. Inside a batch this does nothing and
			// relies on BeginUpdate having filled the cache.
			this.RefreshTileCacheIFN();
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			ref TileInfo cachedTile = ref this.tilesCache[tileIndex];
			cachedTile.PointOfInterest = (byte)((value == 0) ? 255 : (value - 1));
			this.tileCacheEditionCount++;
			// Outside a batch this posts a whole-map request for this one edit. Inside a batch,
			// EndUpdate posts once.
			this.SendRequestIFN();
		}

		/// <summary>
		/// Must run before SynchronizeMapData uses ShaderIds.
		/// </summary>
		public static void LoadShaderIds()
		{
			ShaderIds.TileInfoBuffer = ComputeShaderMaterial.GetStringId(ShaderNames.TileInfoBuffer);
			ShaderIds.TileInfoBufferSize = ComputeShaderMaterial.GetStringId(ShaderNames.TileInfoBufferSize);
			ShaderIds.WorldWidth = ComputeShaderMaterial.GetStringId(ShaderNames.WorldWidth);
			ShaderIds.WorldHeight = ComputeShaderMaterial.GetStringId(ShaderNames.WorldHeight);
		}

		public override ReadWriteBuffer1D<VisibilityEntry> VisibilityBuffer => this.perHexVisibilityBuffer;

		/// <summary>
		/// Reports false while no game snapshot or presentation data exists.
		/// </summary>
		public override bool ShowFogOfWar
		{
			get
			{
				if (Snapshots.GameSnapshot != null && Snapshots.GameSnapshot.PresentationData != null)
				{
					return Snapshots.GameSnapshot.PresentationData.IsPresentationFogOfWarEnabled;
				}
				return false;
			}
		}

		/// <summary>
		/// Accepts the codes GetVisibilityStatus returns: 0 unexplored, 127 explored, 255 visible.
		/// Any other value logs a warning and queues nothing. The change is queued for the local
		/// empire.
		/// </summary>
		public void SetVisibilityStatus(OffsetCoords offsetCoords, int value)
		{
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			LocalEmpireInfo localEmpireInfo = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo;
			Cyrotor.Mercury.Simulation.VisibilityStatus status;
			switch (value)
			{
			case 0:
				status = Cyrotor.Mercury.Simulation.VisibilityStatus.Unexplored;
				break;
			case 255:
				status = Cyrotor.Mercury.Simulation.VisibilityStatus.Visible;
				break;
			case 127:
				status = Cyrotor.Mercury.Simulation.VisibilityStatus.Explored;
				break;
			default:
				Diagnostics.LogWarning("Not handeld VisibilityStatus Value: " + value);
				return;
			}
			ForceTileStatus forcedTileStatus = new ForceTileStatus(status, tileIndex, localEmpireInfo.EmpireIndex);
			// Doubles capacity when the queue is full, starting from 1: 0→1→2→4. Queuing n entries
			// therefore costs about log2(n) resizes.
			int cacheCapacity = ((this.visibilityCache != null) ? this.visibilityCache.Length : 0);
			if (cacheCapacity <= this.visibilityCacheCount)
			{
				Array.Resize(ref this.visibilityCache, Math.Max(1, cacheCapacity * 2));
			}
			this.visibilityCache[this.visibilityCacheCount] = forcedTileStatus;
			this.visibilityCacheCount++;
			// Outside a batch this posts the entry at once and resets the count. Inside a batch,
			// entries pile up until EndUpdate.
			this.SendVisibilityRequestIFN();
		}

		/// <summary>
		/// Returns 255 for every tile when fog of war is off. Otherwise the tile masks are ANDed
		/// with the local empire's bits: explored and seen (directly or by patrol) gives 255,
		/// explored only gives 127, and unexplored gives 0. Patrol sight counts only on explored
		/// tiles.
		/// </summary>
		public int GetVisibilityStatus(OffsetCoords offsetCoords)
		{
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			GameSnapshot.Data presentationData = Snapshots.GameSnapshot.PresentationData;
			if (!presentationData.IsPresentationFogOfWarEnabled)
			{
				return 255;
			}
			LocalEmpireInfo localEmpireInfo = presentationData.LocalEmpireInfo;
			int visibilityBits = presentationData.EmpireInfo[localEmpireInfo.EmpireIndex].VisibilityBits;
			int explorationBits = presentationData.EmpireInfo[localEmpireInfo.EmpireIndex].ExplorationBits;
			int tileVisibility = presentationData.VisibilityInfo.VisibilityMap[tileIndex];
			int tileExploration = presentationData.VisibilityInfo.ExplorationMap[tileIndex];
			int tilePatrolVisibility = presentationData.VisibilityInfo.VisibleByPatrolMap[tileIndex];
			if ((tileExploration & explorationBits) != 0)
			{
				if ((tileVisibility & visibilityBits) != 0)
				{
					return 255;
				}
				if ((tilePatrolVisibility & visibilityBits) != 0)
				{
					return 255;
				}
				return 127;
			}
			return 0;
		}

		/// <summary>
		/// Recreates the buffer only when it is missing or the hex count changed. A buffer of the
		/// same size keeps its contents, and ApplyVisibilityBuffer runs only for a new buffer.
		/// </summary>
		private void CreateOrUpdateVisibilityBuffer()
		{
			int hexCount = this.MapWidth * this.MapHeight;
			if (this.perHexVisibilityBuffer != null && this.perHexVisibilityBuffer.Size != hexCount)
			{
				this.perHexVisibilityBuffer.Release();
				this.perHexVisibilityBuffer = null;
			}
			if (this.perHexVisibilityBuffer == null)
			{
				this.perHexVisibilityBuffer = new ReadWriteBuffer1D<VisibilityEntry>($"{base.GetType()}.perHexVisibilityBuffer", hexCount, VisibilityEntry.DefaultValue(), ReadWriteBuffer1DOption.KeepDataInVRAMForReadback);
				this.perHexVisibilityBuffer.Create();
				this.ApplyVisibilityBuffer();
			}
		}

		private void ReleaseVisibilityBuffer()
		{
			if (this.perHexVisibilityBuffer != null)
			{
				this.perHexVisibilityBuffer.Release();
			}
			this.perHexVisibilityBuffer = null;
		}

		/// <summary>
		/// Set from the world snapshot in ResolveDependencies and reset to 0 by Unload. Every tile
		/// index in this class depends on it.
		/// </summary>
		public int MapWidth => (int)this.constHexBufferWidth;

		public int MapHeight => (int)this.constHexBufferHeight;

		/// <summary>
		/// Reads as false and ignores assignment. This matches the chain flag forced off in
		/// AddDataToComputeShaderMaterial.
		/// </summary>
		public bool UseProceduralMountainChains
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// Most sub-providers are this object itself. Roads, feedback and entities go to helper
		/// objects created in ResolveDependencies and Load, and no descriptor provider is offered.
		/// </summary>
		IWorldMapBiomeProvider IWorldMapProvider.WorldMapBiomeProvider => this;

		IWorldMapTerrainTypeProvider IWorldMapProvider.WorldMapTerrainTypeProvider => this;

		IWorldMapPOIProvider IWorldMapProvider.WorldMapPOIProvider => this;

		IWorldMapRoadProvider IWorldMapProvider.WorldMapRoadProvider => this.worldMapFeedbackProvider;

		IWorldMapRiverProvider IWorldMapProvider.WorldMapRiverProvider => this;

		IWorldMapElevationProvider IWorldMapProvider.WorldMapElevationProvider => this;

		IWorldMapTerritoryProvider IWorldMapProvider.WorldMapTerritoryProvider => this;

		IWorldMapMountainProvider IWorldMapProvider.WorldMapMountainProvider => this;

		IWorldMapVisibilityProvider IWorldMapProvider.WorldMapVisibilityProvider => this;

		IWorldMapFeedbackProvider IWorldMapProvider.WorldMapFeedbackProvider => this.worldMapFeedbackProvider;

		IWorldMapNaturalWonderProvider IWorldMapProvider.WorldMapNaturalWonderProvider => this;

		IWorldMapMatchingSeedProvider IWorldMapProvider.WorldMapMatchingSeedProvider => this;

		IWorldMapLandmarkProvider IWorldMapProvider.WorldMapLandmarkProvider => this;

		IWorldMapEntitiesProvider IWorldMapProvider.WorldMapEntitiesProvider => this.worldMapEntitiesProvider;

		IWorldMapDescriptorProvider IWorldMapProvider.WorldMapDescriptorProvider => null;

		/// <summary>
		/// Size and name lists come from snapshot data, so these change requests are refused with
		/// false.
		/// </summary>
		public bool Resize(int width, int height)
		{
			return false;
		}

		public bool SetBiomeNames(string[] names, bool convert)
		{
			return false;
		}

		public bool SetTerrainTypeNames(string[] names, bool convert)
		{
			return false;
		}

		public bool SetNaturalWonderNames(string[] names, bool convert)
		{
			return false;
		}

		public bool SetLandmarkDefinitionNames(string[] names, bool convertData)
		{
			return false;
		}

		/// <summary>
		/// Plain rectangle test on column and row; no wrapping is applied.
		/// </summary>
		public bool InBounds(OffsetCoords offsetCoords)
		{
			if (offsetCoords.Column >= 0 && offsetCoords.Column < this.MapWidth && offsetCoords.Row >= 0)
			{
				return offsetCoords.Row < this.MapHeight;
			}
			return false;
		}

		public int GetBiomeIndex(OffsetCoords offsetCoords)
		{
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			return Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex].Biome;
		}

		public int GetElevation(OffsetCoords offsetCoords)
		{
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			return Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex].Elevation;
		}

		public int GetFreeRiverId()
		{
			return WorldMapProviderHelper.GetFreeRiverId(this);
		}

		/// <summary>
		/// Territory bookkeeping lives in territoryDatabase, filled by Load. The per-tile territory
		/// index, in contrast, is read from the snapshot.
		/// </summary>
		public int GetFreeTerritoryIndex()
		{
			return this.territoryDatabase.GetFreeTerritoryIndex();
		}

		/// <summary>
		/// HasRidge packs a mountain flag and ridge directions. Any nonzero value counts as a
		/// mountain.
		/// </summary>
		public bool GetIsAMountain(OffsetCoords offsetCoords)
		{
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			return Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex].HasRidge != 0;
		}

		public HexagonRiverData GetRiverData(OffsetCoords offsetCoords)
		{
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			TileInfo tileInfo = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex];
			if (tileInfo.RiverIndex != byte.MaxValue)
			{
				HexagonRiverData result = default(HexagonRiverData);
				result.Index = tileInfo.RiverIndex;
				result.Distance = tileInfo.RiverDistance;
				result.Downstream = (NeighbourDirection)tileInfo.RiverDownstream;
				return result;
			}
			return HexagonRiverData.DefaultValue;
		}

		public int GetTerrainTypeIndex(OffsetCoords offsetCoords)
		{
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			return Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex].TerrainType;
		}

		public bool IsLake(OffsetCoords offsetCoords)
		{
			return this.GetTerrainTypeIndex(offsetCoords) == this.LakeTerrainTypeIndex;
		}

		public int GetTerritoryIndex(OffsetCoords offsetCoords)
		{
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			return Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex].TerritoryIndex;
		}

		public int GetTerritoryCount()
		{
			return this.territoryDatabase.TerritoryCount;
		}

		public Territory GetTerritory(int territoryIndex)
		{
			return this.territoryDatabase.GetTerritory(territoryIndex);
		}

		public void SetTerritoryContinent(int territoryIndex, int continentIndex, bool isOcean)
		{
			this.territoryDatabase.SetTerritoryContinent(territoryIndex, continentIndex, isOcean);
		}

		public void SetTerritoryBiome(int territoryIndex, int biomeIndex)
		{
			this.territoryDatabase.SetTerritoryBiome(territoryIndex, biomeIndex);
		}

		public void RepackTerritories()
		{
			this.territoryDatabase.RepackTerritories(this);
		}

		/// <summary>
		/// Layout as written by SetMountainData: bit 0 is the flag, and bits 1 to 6 stand for
		/// directions 0 to 5. Returns the first two set directions in ascending order and leaves
		/// missing ones Invalid. Example: 41 = 0b101001, shifted right gives 0b10100, so the
		/// directions are 2 and 4.
		/// </summary>
		public bool GetMountainData(OffsetCoords offsetCoords, out NeighbourDirection mountainNeighbour0, out NeighbourDirection mountainNeighbour1)
		{
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			byte hasRidge = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex].HasRidge;
			mountainNeighbour0 = (mountainNeighbour1 = NeighbourDirection.Invalid);
			uint directionBits = (uint)((int)(hasRidge >> 1) & 0x3F);
			uint foundNeighbourCount = 0u;
			for (int i = 0; i < 6; i++)
			{
				if (((directionBits >> i) & 1) != 0)
				{
					mountainNeighbour0 = ((foundNeighbourCount == 0) ? ((NeighbourDirection)i) : mountainNeighbour0);
					mountainNeighbour1 = ((foundNeighbourCount == 1) ? ((NeighbourDirection)i) : mountainNeighbour1);
					foundNeighbourCount++;
				}
			}
			return hasRidge != 0;
		}

		/// <summary>
		/// Sets bit 0 for a mountain, then bit 1+d for each valid direction d. A mountain with
		/// neighbours 2 and 4 gives 1|8|32 = 41, which round-trips through GetMountainData. When
		/// isAMountain is false, 0 is stored and the directions are dropped.
		/// </summary>
		public bool SetMountainData(OffsetCoords offsetCoords, bool isAMountain, NeighbourDirection mountainNeighbour0, NeighbourDirection mountainNeighbour1)
		{
			this.RefreshTileCacheIFN();
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			byte ridgeBits = (byte)(isAMountain ? 1 : 0);
			if (isAMountain && mountainNeighbour0 != NeighbourDirection.Invalid)
			{
				ridgeBits = (byte)(ridgeBits | (1 << 1 + (int)mountainNeighbour0));
			}
			if (isAMountain && mountainNeighbour1 != NeighbourDirection.Invalid)
			{
				ridgeBits = (byte)(ridgeBits | (1 << 1 + (int)mountainNeighbour1));
			}
			this.tilesCache[tileIndex].HasRidge = ridgeBits;
			this.tileCacheEditionCount++;
			this.SendRequestIFN();
			return true;
		}

		/// <summary>
		/// Does nothing. Edits leave this class only through requests posted by SendRequestIFN.
		/// </summary>
		public void Save()
		{
		}

		/// <summary>
		/// Batches can nest. The cache refresh happens before updateCount is raised, because
		/// RefreshTileCacheIFN does nothing once a batch is open. Visibility changes queued before
		/// the outermost batch are dropped here, not sent.
		/// </summary>
		public void BeginUpdate()
		{
			this.RefreshTileCacheIFN();
			if (this.updateCount <= 0)
			{
				this.visibilityCacheCount = 0;
			}
			this.updateCount++;
		}

		/// <summary>
		/// Each call must match a BeginUpdate. Only once updateCount is back to 0 or below do both
		/// senders let their pending requests through.
		/// </summary>
		public void EndUpdate()
		{
			this.updateCount--;
			this.SendRequestIFN();
			this.SendVisibilityRequestIFN();
		}

		public void SetBiomeIndex(OffsetCoords offsetCoords, int biomeIndex)
		{
			this.RefreshTileCacheIFN();
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			this.tilesCache[tileIndex].Biome = (byte)biomeIndex;
			this.tileCacheEditionCount++;
			this.SendRequestIFN();
		}

		/// <summary>
		/// The sbyte cast keeps the low 8 bits, giving a range of -128..127; 200 would store -56.
		/// </summary>
		public void SetElevation(OffsetCoords offsetCoords, int elevation)
		{
			this.RefreshTileCacheIFN();
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			this.tilesCache[tileIndex].Elevation = (sbyte)elevation;
			this.tileCacheEditionCount++;
			this.SendRequestIFN();
		}

		/// <summary>
		/// Stores only the flag, 1 or 0, which also clears any direction bits set by
		/// SetMountainData.
		/// </summary>
		public void SetIsAMountain(OffsetCoords offsetCoords, bool isAMountain)
		{
			this.RefreshTileCacheIFN();
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			ref TileInfo cachedTile = ref this.tilesCache[tileIndex];
			cachedTile.HasRidge = (byte)(isAMountain ? 1 : 0);
			this.tileCacheEditionCount++;
			this.SendRequestIFN();
		}

		/// <summary>
		/// A non-river sets all three fields to 255, the RiverIndex sentinel GetRiverData checks
		/// before returning DefaultValue. River values are cast to byte, so only their low 8 bits
		/// survive.
		/// </summary>
		public void SetRiverData(OffsetCoords offsetCoords, ref HexagonRiverData riverData)
		{
			this.RefreshTileCacheIFN();
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			ref TileInfo cachedTile = ref this.tilesCache[tileIndex];
			cachedTile.RiverIndex = (riverData.IsARiver ? ((byte)riverData.Index) : byte.MaxValue);
			cachedTile.RiverDistance = (riverData.IsARiver ? ((byte)riverData.Distance) : byte.MaxValue);
			cachedTile.RiverDownstream = (riverData.IsARiver ? ((byte)riverData.Downstream) : byte.MaxValue);
			this.tileCacheEditionCount++;
			this.SendRequestIFN();
		}

		public void SetTerrainTypeIndex(OffsetCoords offsetCoords, int terrainTypeIndex)
		{
			this.RefreshTileCacheIFN();
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			this.tilesCache[tileIndex].TerrainType = (byte)terrainTypeIndex;
			this.tileCacheEditionCount++;
			this.SendRequestIFN();
		}

		/// <summary>
		/// Does nothing when the index is unchanged. Otherwise territoryDatabase is told the old
		/// and new index so its bookkeeping follows the move.
		/// </summary>
		public void SetTerritoryIndex(OffsetCoords offsetCoords, int territoryIndex)
		{
			this.RefreshTileCacheIFN();
			int tileIndex = offsetCoords.ToBufferIndex((int)this.constHexBufferWidth);
			int previousTerritoryIndex = this.tilesCache[tileIndex].TerritoryIndex;
			if (previousTerritoryIndex != territoryIndex)
			{
				this.tilesCache[tileIndex].TerritoryIndex = (short)territoryIndex;
				this.territoryDatabase.SetHexagonTerritory(offsetCoords, previousTerritoryIndex, territoryIndex);
				this.tileCacheEditionCount++;
				this.SendRequestIFN();
			}
		}

		/// <summary>
		/// Direction code 0 means no local position and direction d stores d+1, so direction 3
		/// stores 4.
		/// </summary>
		public void SetNaturalWonderData(OffsetCoords offsetCoords, HexagonNaturalWonderData value)
		{
			this.RefreshTileCacheIFN();
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			byte localPositionCode = (byte)((value.LocalPosition == NeighbourDirection.Invalid) ? 0 : (1 + value.LocalPosition));
			byte naturalWonderIndex = (byte)value.NaturalWonderIndex;
			this.tilesCache[tileIndex].SetNaturalWonderData(value.IsANaturalWonder, naturalWonderIndex, localPositionCode);
			this.tileCacheEditionCount++;
			this.SendRequestIFN();
		}

		/// <summary>
		/// Decodes the SetNaturalWonderData code: 0 and 255 both mean Invalid, and any other code
		/// means direction code-1.
		/// </summary>
		public HexagonNaturalWonderData GetNaturalWonderData(OffsetCoords offsetCoords)
		{
			int tileIndex = offsetCoords.Column + offsetCoords.Row * this.MapWidth;
			byte naturalWonderDirection = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex].GetNaturalWonderDirection();
			byte naturalWonderDefinitionIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[tileIndex].GetNaturalWonderDefinitionIndex();
			HexagonNaturalWonderData result = default(HexagonNaturalWonderData);
			result.NaturalWonderIndex = naturalWonderDefinitionIndex;
			switch (naturalWonderDirection)
			{
			case 0:
			case byte.MaxValue:
				result.LocalPosition = NeighbourDirection.Invalid;
				break;
			default:
				result.LocalPosition = (NeighbourDirection)(naturalWonderDirection - 1);
				break;
			}
			return result;
		}

		/// <summary>
		/// Ignored, because the seed is derived from the coordinates.
		/// </summary>
		public void SetMatchingSeed(OffsetCoords offsetCoords, uint matchingSeed)
		{
		}

		/// <summary>
		/// Packs the column into the low 16 bits and the row above them, then hashes the result, so
		/// a tile always gets the same seed. Column 5, row 3 gives 196613 before hashing.
		/// </summary>
		public uint GetMatchingSeed(OffsetCoords offsetCoords)
		{
			return WangHash.Next((uint)(offsetCoords.Column | (offsetCoords.Row << 16)));
		}

		/// <summary>
		/// 255 means no landmark and is reported as -1.
		/// </summary>
		public int GetHexagonLandmark(OffsetCoords offsetCoords)
		{
			int index = offsetCoords.ToBufferIndex((int)this.constHexBufferWidth);
			byte landmarkIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[index].LandmarkIndex;
			if (landmarkIndex == byte.MaxValue)
			{
				return -1;
			}
			return landmarkIndex;
		}

		/// <summary>
		/// Any negative index is stored as 255 and read back as -1. Nothing happens when the value
		/// is unchanged; otherwise landmarkDatabase records the move from the old index to the new
		/// one.
		/// </summary>
		public void SetHexagonLandmark(OffsetCoords offsetCoords, int landmarkIndex)
		{
			this.RefreshTileCacheIFN();
			int tileIndex = offsetCoords.ToBufferIndex((int)this.constHexBufferWidth);
			byte storedLandmarkIndex = this.tilesCache[tileIndex].LandmarkIndex;
			int previousLandmarkIndex = ((storedLandmarkIndex == byte.MaxValue) ? (-1) : ((int)storedLandmarkIndex));
			if (previousLandmarkIndex != landmarkIndex)
			{
				ref TileInfo cachedTile = ref this.tilesCache[tileIndex];
				cachedTile.LandmarkIndex = ((landmarkIndex < 0) ? byte.MaxValue : ((byte)landmarkIndex));
				this.landmarkDatabase.SetHexagonLandmark(offsetCoords, previousLandmarkIndex, landmarkIndex);
				this.tileCacheEditionCount++;
				this.SendRequestIFN();
			}
		}

		public int GetLandmarkCount()
		{
			return this.landmarkDatabase.LandmarkCount;
		}

		public int GetLandmarkDefinitionIndex(int landmarkIndex)
		{
			return this.landmarkDatabase.GetLandmarkDefinitionIndex(landmarkIndex);
		}

		/// <summary>
		/// Landmark metadata lives only in landmarkDatabase, not in tilesCache. These setters
		/// therefore raise revisionIndex and post nothing; the database travels with the next
		/// RequestNewWorld.
		/// </summary>
		public void SetLandmarkDefinitionIndex(int landmarkIndex, int definitionIndex)
		{
			this.landmarkDatabase.SetLandmarkDefinitionIndex(landmarkIndex, definitionIndex);
			this.revisionIndex++;
		}

		public string GetLandmarkName(int landmarkIndex)
		{
			return this.landmarkDatabase.GetLandmarkName(landmarkIndex);
		}

		public void SetLandmarkName(int landmarkIndex, string name)
		{
			this.landmarkDatabase.SetLandmarkName(landmarkIndex, name);
			this.revisionIndex++;
		}

		public bool GetLandmarkVisibility(int landmarkIndex)
		{
			return this.landmarkDatabase.GetLandmarkVisibility(landmarkIndex);
		}

		public void SetLandmarkVisibility(int landmarkIndex, bool visible)
		{
			this.landmarkDatabase.SetLandmarkVisibility(landmarkIndex, visible);
			this.revisionIndex++;
		}

		public int GetLandmarkPositionsCount(int landmarkIndex)
		{
			return this.landmarkDatabase.GetLandmarkPositionsCount(landmarkIndex);
		}

		public OffsetCoords[] GetLandmarkPositions(int landmarkIndex)
		{
			return this.landmarkDatabase.GetLandmarkPositions(landmarkIndex);
		}

		public void SetLandmarkPositions(int landmarkIndex, OffsetCoords[] positions)
		{
			this.landmarkDatabase.SetLandmarkPositions(landmarkIndex, positions);
			this.revisionIndex++;
		}

		public int GetFreeLandmarkIndex()
		{
			return this.landmarkDatabase.GetFreeLandmarkIndex();
		}

		/// <summary>
		/// Copies the snapshot only when a cache is missing or its length differs. A same-size
		/// cache is kept, so unsent edits survive, and TransferTileInfo refreshes its contents.
		/// Inside a batch this does nothing.
		/// </summary>
		private void RefreshTileCacheIFN()
		{
			if (this.updateCount > 0)
			{
				return;
			}
			TileInfo[] tileInfo = (TileInfo[])Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo;
			if (this.tilesCache == null || this.tilesCache.Length != tileInfo.Length)
			{
				Array.Resize(ref this.tilesCache, tileInfo.Length);
				tileInfo.CopyTo(this.tilesCache, 0);
			}
			TransitTileInfo[] transitTileInfo = (TransitTileInfo[])Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TransitTileInfo;
			if (this.transitsCache == null || this.transitsCache.Length != transitTileInfo.Length)
			{
				Array.Resize(ref this.transitsCache, transitTileInfo.Length);
				transitTileInfo.CopyTo(this.transitsCache, 0);
			}
		}

		/// <summary>
		/// Posts the whole tile cache together with the landmark database, however few tiles
		/// changed.
		/// </summary>
		private void SendRequestIFN()
		{
			if (this.updateCount > 0 || this.tileCacheEditionCount < 1)
			{
				return;
			}
			Diagnostics.Log("Updating map");
			SandboxManager.PostRequest(new RequestNewWorld
			{
				TileInfo = this.tilesCache,
				LandmarkDatabase = this.landmarkDatabase
			});
			this.tileCacheEditionCount = 0;
		}

		/// <summary>
		/// ModificationCount tells the receiver how many leading entries of the reused array are
		/// valid. Resetting the count makes the next queue overwrite from index 0.
		/// </summary>
		private void SendVisibilityRequestIFN()
		{
			if (this.updateCount > 0 || this.visibilityCacheCount < 1)
			{
				return;
			}
			SandboxManager.PostRequest(new RequestChangeVisibilityStatus
			{
				TilesStatuses = this.visibilityCache,
				ModificationCount = this.visibilityCacheCount,
				ApplyAndForget = true
			});
			this.visibilityCacheCount = 0;
		}

		/// <summary>
		/// Also resets updateCount, so a batch still open at unload is abandoned.
		/// </summary>
		private void ClearTileCache()
		{
			this.updateCount = 0;
			this.tilesCache = null;
			this.tileCacheEditionCount = 0;
			this.transitsCache = null;
			this.visibilityCache = null;
			this.visibilityCacheCount = 0;
		}

		public ReadWriteBuffer1D<TileInfo> TileInfoBuffer => this.tileInfoBuffer;

		public int GetCapabilities()
		{
			return 12223;
		}

		/// <summary>
		/// Adds base data first, then forces procedural sculpting chains off, then lets the
		/// feedback provider add its own data.
		/// </summary>
		public override void AddDataToComputeShaderMaterial(ref ComputeShaderMaterial computeShaderMaterial)
		{
			base.AddDataToComputeShaderMaterial(ref computeShaderMaterial);
			computeShaderMaterial.SetBool(ConstHexBufferProvider.ShaderStrings.UseProceduralHexagonSculptingChains, value: false);
			this.worldMapFeedbackProvider.AddDataToComputeShaderMaterial(ref computeShaderMaterial);
		}

		public override void AddDataToMaterialPropertyBlock(MaterialPropertyBlock materialPropertyBlock)
		{
			base.AddDataToMaterialPropertyBlock(materialPropertyBlock);
			this.worldMapFeedbackProvider?.AddDataToMaterialPropertyBlock(materialPropertyBlock);
		}

		/// <summary>
		/// Cached after the first call. Replace removes every "Biome_" in a name, so "Biome_X"
		/// becomes "X". Missing definitions give an empty array.
		/// </summary>
		public override string[] GetBiomeNames()
		{
			if (this.biomeNames == null)
			{
				BiomeDefinition[] biomeDefinitions = Snapshots.WorldSnapshot.PresentationData.BiomeDefinitions;
				int biomeCount = ((biomeDefinitions != null) ? biomeDefinitions.Length : 0);
				this.biomeNames = new string[biomeCount];
				for (int i = 0; i < biomeCount; i++)
				{
					this.biomeNames[i] = biomeDefinitions[i].name.Replace("Biome_", string.Empty);
				}
			}
			return this.biomeNames;
		}

		/// <summary>
		/// Same caching and prefix stripping as GetBiomeNames, using the "TerrainType_" prefix.
		/// </summary>
		public override string[] GetTerrainTypeNames()
		{
			if (this.terrainTypeNames == null)
			{
				TerrainTypeDefinition[] terrainTypeDefinitions = Snapshots.WorldSnapshot.PresentationData.TerrainTypeDefinitions;
				int terrainTypeCount = ((terrainTypeDefinitions != null) ? terrainTypeDefinitions.Length : 0);
				this.terrainTypeNames = new string[terrainTypeCount];
				for (int i = 0; i < terrainTypeCount; i++)
				{
					this.terrainTypeNames[i] = terrainTypeDefinitions[i].name.Replace("TerrainType_", string.Empty);
				}
			}
			return this.terrainTypeNames;
		}

		/// <summary>
		/// Same caching and stripping, using the "NaturalWonder_" prefix.
		/// </summary>
		public string[] GetNaturalWonderNames()
		{
			if (this.naturalWonderNames == null)
			{
				NaturalWonderDefinition[] naturalWonderDefinitions = Snapshots.WorldSnapshot.PresentationData.NaturalWonderDefinitions;
				int naturalWonderCount = ((naturalWonderDefinitions != null) ? naturalWonderDefinitions.Length : 0);
				this.naturalWonderNames = new string[naturalWonderCount];
				for (int i = 0; i < naturalWonderCount; i++)
				{
					this.naturalWonderNames[i] = naturalWonderDefinitions[i].name.Replace("NaturalWonder_", string.Empty);
				}
			}
			return this.naturalWonderNames;
		}

		/// <summary>
		/// Read from the LandmarkDefinition database rather than the snapshot, with names kept
		/// whole. Array.Resize on a null array allocates a new one.
		/// </summary>
		public string[] GetLandmarkDefinitionNames()
		{
			if (this.landmarkDefinitionNames == null)
			{
				LandmarkDefinition[] values = Databases.GetDatabase<LandmarkDefinition>().GetValues();
				int landmarkDefinitionCount = ((values != null) ? values.Length : 0);
				Array.Resize(ref this.landmarkDefinitionNames, landmarkDefinitionCount);
				for (int i = 0; i < landmarkDefinitionCount; i++)
				{
					this.landmarkDefinitionNames[i] = values[i].name;
				}
			}
			return this.landmarkDefinitionNames;
		}

		/// <summary>
		/// Overwrites tilesCache only when it exists with a matching length, replacing any unposted
		/// edits; it never creates the cache. The data is always uploaded to the GPU buffer, and a
		/// resync is flagged.
		/// </summary>
		public void TransferTileInfo(TileInfo[] tileInfos)
		{
			if (this.tilesCache != null && this.tilesCache.Length == tileInfos.Length)
			{
				tileInfos.CopyTo(this.tilesCache, 0);
			}
			this.tileInfoBuffer.SetData(tileInfos);
			this.synchronizeNecessary = true;
		}

		/// <summary>
		/// Rebuilds coordinates from the linear index: with width 80, index 163 gives row 2, column
		/// 3. Negative RoadData means no road and is skipped.
		/// </summary>
		public void TransferTileTransit(TransitTileInfo[] tileTransits)
		{
			if (this.transitsCache != null && this.transitsCache.Length == tileTransits.Length)
			{
				tileTransits.CopyTo(this.transitsCache, 0);
			}
			int worldWidth = Snapshots.WorldSnapshot.PresentationData.WorldWidth;
			for (int tileIndex = tileTransits.Length - 1; tileIndex > 0; tileIndex--)
			{
				if (tileTransits[tileIndex].RoadData >= 0)
				{
					OffsetCoords offsetCoords = default(OffsetCoords);
					offsetCoords.Row = tileIndex / worldWidth;
					offsetCoords.Column = tileIndex - offsetCoords.Row * worldWidth;
					this.worldMapFeedbackProvider.SetRoadData(offsetCoords, tileTransits[tileIndex].RoadData);
				}
			}
			this.synchronizeNecessary = true;
		}

		/// <summary>
		/// Binds the tile buffer and map size to the synchronize shader when it is valid, then runs
		/// the base synchronize. It records the snapshot frame and clears the flag so
		/// OnPreCullEvent does not repeat the work.
		/// </summary>
		public override void SynchronizeMapData()
		{
			string[] loadedBiomeNames = this.GetBiomeNames();
			string[] loadedTerrainTypeNames = this.GetTerrainTypeNames();
			int biomeCount = loadedBiomeNames.Length;
			int terrainTypeCount = loadedTerrainTypeNames.Length;
			if (this.computeShaderSettingsLoaded.SynchronizeMapDataComputeShader.IsValid)
			{
				this.computeShaderSettingsLoaded.SynchronizeMapDataComputeShader.SetFrontBuffer(ShaderIds.TileInfoBuffer, ShaderNames.TileInfoBuffer, this.tileInfoBuffer, ComputeShaderMaterial.SetUniformOptions.FrontAndBackKeywords);
				this.computeShaderSettingsLoaded.SynchronizeMapDataComputeShader.SetInt(ShaderIds.TileInfoBufferSize, ShaderNames.TileInfoBufferSize, this.tileInfoBuffer.Size);
				this.computeShaderSettingsLoaded.SynchronizeMapDataComputeShader.SetInt(ShaderIds.WorldWidth, ShaderNames.WorldWidth, (int)this.constHexBufferWidth);
				this.computeShaderSettingsLoaded.SynchronizeMapDataComputeShader.SetInt(ShaderIds.WorldHeight, ShaderNames.WorldHeight, (int)this.constHexBufferHeight);
			}
			base.SynchronizeMapData();
			this.tileInfoFrame = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Frame;
			this.synchronizeNecessary = false;
		}

		/// <summary>
		/// Returns true only when the base, a positive world size and the feedback provider all
		/// resolve. The map size and registration are applied as soon as world data is ready, even
		/// if other parts fail.
		/// </summary>
		protected override bool ResolveDependencies()
		{
			bool isBaseResolved = base.ResolveDependencies();
			bool isSyncDataReady = Snapshots.WorldSnapshot != null && Snapshots.WorldSnapshot.PresentationData != null && Snapshots.WorldSnapshot.PresentationData.WorldWidth > 0 && Snapshots.WorldSnapshot.PresentationData.WorldHeight > 0;
			if (isSyncDataReady)
			{
				this.constHexBufferWidth = (uint)Snapshots.WorldSnapshot.PresentationData.WorldWidth;
				this.constHexBufferHeight = (uint)Snapshots.WorldSnapshot.PresentationData.WorldHeight;
				if (!this.registeredAsWorldMapProvider)
				{
					RenderContextAccess.AddInstance<IWorldMapProvider>(0, this);
					this.registeredAsWorldMapProvider = true;
				}
			}
			// Creates the feedback provider once and reuses it on later calls.
			this.worldMapFeedbackProvider = this.worldMapFeedbackProvider ?? new HexMapFeedbackProvider();
			bool isFeedbackProviderResolved = this.worldMapFeedbackProvider != null && this.worldMapFeedbackProvider.DependenciesResolved();
			bool isResolved = isBaseResolved && isSyncDataReady && isFeedbackProviderResolved;
			if (!isResolved && RenderContextAccess.WarnAboutFailedDependencies > 0)
			{
				Diagnostics.Log("    Unable to resolve {0} dependencies. baseResolved [{1}], syncDataReady [{2}] worldMapFeedbackProvider S[{2}] ", base.GetType(), isBaseResolved ? "Ok" : "NOK", isSyncDataReady ? "Ok" : "NOK", isFeedbackProviderResolved ? "Ok" : "NOK");
			}
			return isResolved;
		}

		/// <summary>
		/// Shader ids are loaded before anything can synchronize. The tile buffer is sized
		/// height*width from ResolveDependencies and filled from the current snapshot, and the
		/// visibility buffer exists before base.Load. Map cycling follows the world's wrap flag.
		/// </summary>
		protected override void Load()
		{
			ProceduralTerrainRenderer.ShaderStrings.Load();
			LoadShaderIds();
			this.worldMapFeedbackProvider.Load(this, this.computeShaderSettingsLoaded);
			this.territoryDatabase.Load(this);
			this.worldMapEntitiesProvider = new WorldMapEntitiesProvider();
			this.tileInfoBuffer = new ReadWriteBuffer1D<TileInfo>("TileInfoBuffer", (int)(this.constHexBufferHeight * this.constHexBufferWidth), TileInfo.DefaultValue, ReadWriteBuffer1DOption.None);
			this.tileInfoBuffer.Create(isStatic: true);
			TileInfo[] tileInfo = (TileInfo[])Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo;
			this.tileInfoBuffer.SetData(tileInfo);
			this.CreateOrUpdateVisibilityBuffer();
			base.Load();
			base.UseMapCycling = Snapshots.WorldSnapshot.PresentationData.WorldWrap;
		}

		/// <summary>
		/// Releases GPU buffers, unregisters the provider, clears caches and zeroes the map size.
		/// Afterwards, landmarkDatabase and territoryDatabase are null.
		/// </summary>
		protected override void Unload()
		{
			base.Unload();
			this.worldMapFeedbackProvider.Unload();
			this.worldMapFeedbackProvider = null;
			this.territoryDatabase.Unload();
			this.worldMapEntitiesProvider = null;
			if (this.tileInfoBuffer != null)
			{
				this.tileInfoBuffer.Release();
				this.tileInfoBuffer = null;
			}
			this.ReleaseVisibilityBuffer();
			if (this.registeredAsWorldMapProvider)
			{
				RenderContextAccess.RemoveInstance<IWorldMapProvider>(0, this);
				this.registeredAsWorldMapProvider = false;
			}
			this.ClearTileCache();
			this.synchronizeNecessary = false;
			this.terrainTypeNames = null;
			this.naturalWonderNames = null;
			this.poiNames = null;
			this.constHexBufferWidth = (this.constHexBufferHeight = 0u);
			this.landmarkDatabase = null;
			this.territoryDatabase = null;
		}

		/// <summary>
		/// Before each camera culls, the feedback provider updates first, then the base. A resync
		/// follows if one was flagged or the snapshot frame moved.
		/// </summary>
		protected override void OnPreCullEvent(Camera camera)
		{
			if (this.worldMapFeedbackProvider != null)
			{
				this.worldMapFeedbackProvider.OnPreCullEvent(this.computeShaderSettingsLoaded);
			}
			base.OnPreCullEvent(camera);
			if (this.synchronizeNecessary || this.tileInfoFrame != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Frame)
			{
				this.SynchronizeMapData();
			}
		}

		/// <summary>
		/// Explicit interface member that forwards to the base resolution state.
		/// </summary>
		bool IWorldMapProvider.DependenciesResolved()
		{
			return base.DependenciesResolved();
		}
	}
}

/*
 * Manages one map tile's presentation effect as a set of numbered channels, each tied to an
 * evolver material and, once it can spawn, to a slot in the shared anchor data buffer. The
 * WorldPosition setter turns a tile's column and row into a tile index and a 3D position, and
 * ResetUniqueId packs them with the random seed into an id that every emitted particle carries.
 * SetChannel, SetColor and the refresh methods update channel state and, once the component is
 * loaded, call RefreshChannel, which allocates or patches the anchor and flags the channel in a
 * pending mask. AddParticle then emits one CPU particle per flagged channel, clears the mask and
 * unregisters, so particles are emitted once per refresh rather than every frame. Load needs the
 * seed and the dependencies that ResolveDependencies checks, and Unload frees the anchors and
 * resets everything back to the unset values.
 */
using System;
using UnityEngine;
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Fx;
using AssetReferenceRepository = Cyrotor.Mercury.Fx.AssetReferenceRepository;
using Cyrotor.Mercury.Fx.GPUType;
using Cyrotor.Mercury.Fx.HgFx;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Terrain;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationLevelBuildComponent : FxComponentShurikenNewParticleAdderCompanion,
        FxComponentBlobBuffer<HgFxAnchorData>.IBlobBufferClient
    {
        /// <summary>
        /// Minus one means no seed has been set yet; ResolveDependencies fails until a value of
        /// zero or more is set.
        /// </summary>
        [NonSerialized]
        private int randomSeed = -1;
        [NonSerialized]
        private WorldPosition worldPosition = WorldPosition.Invalid;
        [NonSerialized]
        private int tileIndex = -1;
        /// <summary>
        /// Derived from worldPosition by the WorldPosition setter: x and z come from the hex plane
        /// position and y from the terrain elevation.
        /// </summary>
        [NonSerialized]
        private Vector3 worldPosition3D = Vector3.zero;
        [NonSerialized]
        private Color color = Color.white;

        private FxComponentBlobHgFxAnchorDataBuffer fxComponentBlobHgFxAnchorDataBuffer;
        [NonSerialized]
        private uint uniqueId;
        [NonSerialized]
        private IWorldMapFeedbackProvider worldMapFeedbackProvider;

        /// <summary>
        /// Grown on demand by EnsureEnoughChannel, so a channel's array index always matches the
        /// index it was built with.
        /// </summary>
        [NonSerialized]
        private PerChannelData[] channels;
        /// <summary>
        /// One bit per channel that RefreshChannel found able to spawn; AddParticle reads it and
        /// then zeroes it.
        /// </summary>
        [NonSerialized]
        private uint addParticleMask;
        [NonSerialized]
        private int previousGlobalEraIndex;

        /// <summary>
        /// Widths of the packed fields in uniqueId: 10 + 9 + 3 = 22 bits, leaving the top 10 bits
        /// for the random seed.
        /// </summary>
        private static int bitCountForCol = 10;
        private static int bitCountForRow = 9;
        private static int bitCountForLayer = 3;

        /// <summary>
        /// With 3 layer bits this is 7 (binary 111), the low bits where PatchParticle stores the
        /// channel index.
        /// </summary>
        private static uint bitCountForLayerMask = ((uint)1 << bitCountForLayer) - 1u;
        private static uint reversedBitCountForLayerMask = ~PresentationLevelBuildComponent.bitCountForLayerMask;

        int FxComponentBlobBuffer<HgFxAnchorData>.IBlobBufferClient.RevisionIndex { get { return 0; } }
        public void AddDataTo(FxComponentBlobBuffer<HgFxAnchorData> fxComponentBlobBuffer) { }

        /// <summary>
        /// Caches the anchor buffer from the fx manager on the first success and reports whether
        /// that buffer has resolved its own dependencies.
        /// </summary>
        protected bool AnchorResolveDependencies()
        {
            IFxManager fxManager = RenderContextAccess.GetInstance<IFxManager>();
            bool sucessulWrtAnchor = false;
            if (fxManager != null)
            {
                this.fxComponentBlobHgFxAnchorDataBuffer = this.fxComponentBlobHgFxAnchorDataBuffer ?? fxManager.GetFxComponent<FxComponentBlobHgFxAnchorDataBuffer>();
                sucessulWrtAnchor = this.fxComponentBlobHgFxAnchorDataBuffer != null && this.fxComponentBlobHgFxAnchorDataBuffer.DependenciesResolved();
            }
            return sucessulWrtAnchor;
        }

        /// <summary>
        /// Fills every field of the struct so it can be copied into a freshly allocated anchor
        /// slot; position and tile come from the component's current world position, all three
        /// colors have every bit set, and the criterion words are zeroed until the request is
        /// written.
        /// </summary>
        private HgFxAnchorData CreateDefaultAnchorData()
        {
            HgFxAnchorData anchorData;
            anchorData.Position = this.worldPosition3D;
            uint flags = 0;
            anchorData.FlagsAndRevisionIndex = HgFxAnchorData.EncodeFlagsAndRevisionIndex(flags, 0);
            anchorData.Rotation = Quaternion.identity;
            anchorData.RotationSpeed = Quaternion.identity;
            anchorData.TranslationSpeed = Vector3.zero;
            anchorData.Tachometer = 0f;
            anchorData.EventIndexAndRenderMode = 0;
            anchorData.TileIndex = this.tileIndex;
            anchorData.TerrainElevationResolverIndex = 0;

            anchorData.Color0 = uint.MaxValue;
            anchorData.Color1 = uint.MaxValue;
            anchorData.Color2 = uint.MaxValue;

            anchorData.EncodedCriterionValues0 = 0;
            anchorData.EncodedCriterionValues1 = 0;
            anchorData.EncodedCriterionValues2 = 0;
            anchorData.EncodedCriterionValues3 = 0;
            anchorData.EncodedCriterionValues4 = 0;
            anchorData.EncodedCriterionValues5 = 0;
            anchorData.EncodedCriterionValues6 = 0;
            anchorData.EncodedCriterionValues7 = 0;
            anchorData.Guard = 123456789;
            return anchorData;
        }

        public int RandomSeed { get { return randomSeed; } }

        public WorldPosition WorldPosition
        {
            get { return this.worldPosition; }
            // Only a changed value triggers the elevation lookup; uniqueId is not rebuilt here but
            // in ResetUniqueId, which Load and SetRandomSeed call.
            set
            {
                if (value != this.worldPosition)
                {
                    this.worldPosition = value;
                    this.tileIndex = this.worldPosition.ToTileIndex();

                    // The position's column and row are used as hex offset coordinates, both for
                    // the elevation lookup and for the plane position.
                    var offset = new Hexagon.OffsetCoords(value.Column, value.Row);
                    float elevation = TerrainHexagonMath.HexElevationStepToTerrainElevation(Presentation.WorldMapProvider.WorldMapElevationProvider.GetElevation(offset));
                    Vector2 tmp = TerrainHexagonMath.OffsetHexToPlanePosition(offset);
                    this.worldPosition3D = new Vector3(tmp.x, elevation, tmp.y);
                }
            }
        }

        /// <summary>
        /// Releases each channel's anchor and material but keeps the channels array, so channel
        /// indices stay valid for later SetChannel calls.
        /// </summary>
        public void Clear()
        {
            for (int index = 0, len = this.channels == null ? 0 : this.channels.Length; index < len; index++)
                this.channels[index].Clear(this, fxComponentBlobHgFxAnchorDataBuffer);
        }

        public void SetRandomSeed(int randomSeed)
        {
            if (this.randomSeed != randomSeed)
            {
                this.randomSeed = randomSeed;
            }
            // The id is rebuilt whenever the component is loaded, even when the seed did not
            // change, so it also picks up a world position set after loading.
            if (this.Loaded)
                this.ResetUniqueId((uint)this.randomSeed);
        }

        public override void AddParticle(FxComponentShurikenNewParticleAdder adder, float dt, int unityFrameCount, int unityQualityLevel)
        {
            int channelCount = this.channels == null ? 0 : this.channels.Length;

            // First pass gathers, as a bitmask, the channels that are both flagged as pending and
            // have a loaded material, so the shared particle template is built only when at least
            // one will spawn.
            ulong spawnChannelMask = 0ul;
            for (int index = 0; index < channelCount; index++)
            {
                if (this.channels[index].ShouldSpawn(this.addParticleMask))
                {
                    ulong channelMask = ((ulong)1) << index;
                    spawnChannelMask |= channelMask;
                }
            }

            if (spawnChannelMask != 0)
            {
                // One template is filled once; for each spawning channel PatchParticle overwrites
                // the per-channel fields before the copy is added.
                CPUShurikenNewParticle newParticle = CPUShurikenNewParticle.DefaultValue();

                newParticle.EvolveTime = dt;
                newParticle.Particle.EvolverMaterialIndex = 0;
                newParticle.EvolverIndex = 0;

                var pos = this.worldPosition3D;
                newParticle.Particle.UniqueId = this.uniqueId;
                newParticle.Particle.Pos = pos;
                newParticle.Particle.Direction = Vector3.forward;
                newParticle.Particle.Up = Vector3.up;

                newParticle.Particle.Color = this.color;
                newParticle.Particle.Size = Vector3.one;
                newParticle.Particle.Speed = 0.0f;
                newParticle.Particle.LifetimeMultiplier = 1.0f;
                newParticle.Particle.Flag = 0;
                newParticle.Particle.CentroidId = 0;
                newParticle.Particle.RevisionIndex = 0;
                // Height is dropped and the 2D position flag set, so the particle is placed from x
                // and z only.
                newParticle.Particle.Pos.y = 0;
                newParticle.Particle.Flag |= ShurikenNewParticle.Position2DFlag;
                for (int index = 0; index < channelCount; index++)
                {
                    ulong channelMask = ((ulong)1) << index;
                    if ((spawnChannelMask & channelMask) != 0)
                    {
                        this.channels[index].PatchParticle(ref newParticle);
                        adder.AddCPUParticle(ref newParticle);
                    }
                }
            }

            // Clearing the pending mask and unregistering means nothing more is emitted until
            // RefreshChannel flags a channel again.
            this.addParticleMask = 0;
            UnregisterIFN();
        }

        public void SetColor(bool useEmpireColor, int empireIndex, HgFxAnchorComponent.EventNameEnum eventName)
        {
            Color color = Color.white;
            // Uses the empire's primary color converted to linear space; empireIndex must be a
            // valid index into EmpireInfo.
            if (useEmpireColor)
            {
                color = Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].PrimaryColor.linear;
            }

            // The loop count is zero unless the color actually changed, so the event index on the
            // channels is only updated together with a new color.
            int channelCount = this.color != color && this.channels != null ? this.channels.Length : 0;
            this.color = color;
            for (int index = 0; index < channelCount; index++)
            {
                this.channels[index].SetEventIndex(fxComponentBlobHgFxAnchorDataBuffer, eventName);
                if (this.Loaded)
                    this.RefreshChannel(ref this.channels[index]);
            }
        }

        public void ClearChannel(int index)
        {
            // A negative index is not guarded and would throw.
            if (this.channels != null && index < this.channels.Length)
            {
                this.channels[index].Clear(this, this.fxComponentBlobHgFxAnchorDataBuffer);
            }
        }

        public void SetChannel(int index, Cyrotor.Framework.Guid guid, HgFxAnchorComponent.RenderModeEnum renderMode = HgFxAnchorComponent.RenderModeEnum.Normal, bool forceRefresh = false)
        {
            this.EnsureEnoughChannel(index);
            // The previous repository request is wiped, because this overload selects the material
            // directly by guid.
            this.channels[index].ClearRequest();

            bool old = this.channels[index].EvolverMaterialGuid != guid;
            // The render mode is written into an already allocated anchor right away, whether or
            // not the material has to be reloaded.
            bool renderModeDidChange = this.channels[index].SetRenderMode(this.fxComponentBlobHgFxAnchorDataBuffer, renderMode); // Done even if a re-render is not needed : in end dynamic dispatch will do the job

            // The material is reloaded when the guid changed, the render mode changed or a refresh
            // was forced; the channel is refreshed only if the component is loaded, because Load
            // refreshes every channel anyway.
            if (old || forceRefresh || renderModeDidChange)
            {
                this.channels[index].LoadEvolverMaterialAsset(guid, this.FxManager);
                if (this.Loaded)
                    this.RefreshChannel(ref this.channels[index]);
            }
        }

        public void SetChannel(int index, ref AssetReferenceRepositoryRequest request, HgFxAnchorComponent.RenderModeEnum renderMode = HgFxAnchorComponent.RenderModeEnum.Normal, bool forceRefresh = false)
        {
            this.EnsureEnoughChannel(index);

            var repository = AssetReferenceRepository.Instance();
            // Criteria are resolved once against the shared repository before the request is
            // compared and stored.
            if (!request.CriteriaIndexResolved)
                request.ResolveCriterion(repository);

            // Returns true when the incoming request differs from the stored one; the stored copy
            // then gets this component's tile index.
            var old = this.channels[index].SetAssetReferenceRepositoryRequest(ref request, this);
            var renderModeDidChange = this.channels[index].SetRenderMode(this.fxComponentBlobHgFxAnchorDataBuffer, renderMode); // Done even if a re-render is not needed : in end dynamic dispatch will do the job

            Framework.Guid guid = default(Framework.Guid);
            if (old || forceRefresh || renderModeDidChange)
            {
                // The material guid is looked up from the request only when a reload is needed;
                // otherwise it stays at its default value and is not used.
                repository.GetGuid(ref request, ref guid);
                this.channels[index].LoadEvolverMaterialAsset(guid, this.FxManager);

                if (this.Loaded)
                    this.RefreshChannel(ref this.channels[index]);
            }
        }

        public void SetMainChannel(Cyrotor.Framework.Guid guid, HgFxAnchorComponent.RenderModeEnum renderMode = HgFxAnchorComponent.RenderModeEnum.Normal, bool forceRefresh = false)
        {
            this.SetChannel(0, guid, renderMode, forceRefresh);
        }

        public void RefreshChannel(int channelIndex, HgFxAnchorComponent.EventNameEnum eventName)
        {
            // Creates the channel if the index is past the end, then bumps its revision and flags
            // it for spawning.
            this.EnsureEnoughChannel(channelIndex);
            this.RefreshChannel(ref this.channels[channelIndex]);
        }

        public void RefreshChannels()
        {
            for (int index = 0, len = this.channels == null ? 0 : this.channels.Length; index < len; index++)
                this.RefreshChannel(ref this.channels[index]);
        }

        /// <summary>
        /// Returns false, so registration is not automatic on load; the component registers itself
        /// through RegisterIFN in RefreshChannel when a channel has particles pending.
        /// </summary>
        protected override bool AutoRegisterOnLoad()
        {
            return false;
        }

        protected override bool ResolveDependencies()
        {
            bool success = base.ResolveDependencies();

            IFxManager fxManager = FxManager;
            bool validFxManagerAndEntityGuid = success && fxManager != null;

            // The seed acts as the gate here: SetRandomSeed must have been given a non-negative
            // value before the component can load.
            bool entityGuidOk = this.randomSeed >= 0;
            bool validFxManagerAndEntityGuid_and_entityGuidOk = validFxManagerAndEntityGuid && entityGuidOk;

            // The feedback provider is looked up only while it is missing, and the found value is
            // cached until Unload clears it.
            if (this.worldMapFeedbackProvider == null)
            {
                worldMapFeedbackProvider = RenderContextAccess.GetInstance<IWorldMapProvider>(RenderContext)?.WorldMapFeedbackProvider;
                if (RenderContextAccess.WarnAboutFailedDependencies > 0 && worldMapFeedbackProvider == null)
                    Cyrotor.Diagnostics.Log("Unable to load worldMapFeedbackProvider");
            }

            // The non-short-circuit & makes AnchorResolveDependencies run, and so cache the anchor
            // buffer, even when the earlier checks failed.
            bool validFxManagerAndEntityGuid_and_entityGuidOk_andAnchorOk = validFxManagerAndEntityGuid_and_entityGuidOk & this.AnchorResolveDependencies();
            bool validFxManagerAndEntityGuid_and_entityGuidOk_andAnchorOk_andWorldMapFeedback = validFxManagerAndEntityGuid_and_entityGuidOk_andAnchorOk && this.worldMapFeedbackProvider != null;
            if (RenderContextAccess.WarnAboutFailedDependencies > 0)
                Cyrotor.Diagnostics.Log("Unable to load " + this.name + ", entityGuidOk " + (entityGuidOk ? "Ok" : "Nok"));
            return validFxManagerAndEntityGuid_and_entityGuidOk_andAnchorOk_andWorldMapFeedback;
        }

        protected override void Load()
        {
            // The id is built before base.Load and before the channels are refreshed, so anchors
            // and particles created during loading see the current id.
            this.ResetUniqueId((uint)this.randomSeed);

            base.Load();

            // Channels configured before loading skipped their refresh, so each is refreshed here
            // to allocate its anchor and flag it for spawning.
            for (int index = 0, len = this.channels == null ? 0 : this.channels.Length; index < len; index++)
                this.RefreshChannel(ref this.channels[index]);
        }

        protected override void Unload()
        {
            base.Unload();

            // Channels are cleared while the anchor buffer is still referenced so their slots can
            // be freed; the buffer reference is dropped afterwards.
            for (int index = 0, len = this.channels == null ? 0 : this.channels.Length; index < len; index++)
                this.channels[index].Clear(this, fxComponentBlobHgFxAnchorDataBuffer);

            this.channels = null;
            this.randomSeed = -1;
            this.uniqueId = 0;
            this.worldMapFeedbackProvider = null;
            this.fxComponentBlobHgFxAnchorDataBuffer = null;
            this.worldPosition = WorldPosition.Invalid;
            this.tileIndex = -1;
            this.worldPosition3D = Vector3.zero;
        }

        /// <summary>
        /// For example, with one channel and index 3, the array grows to four and entries 1 to 3
        /// are built with their own index and bit mask.
        /// </summary>
        private void EnsureEnoughChannel(int channelIndex)
        {
            int channelCount = this.channels == null ? 0 : this.channels.Length;
            if (channelIndex >= channelCount)
            {
                // Array.Resize also creates the array when it is still null.
                Array.Resize(ref this.channels, channelIndex + 1);
                for (int index = channelCount; index < channelIndex + 1; index++)
                    this.channels[index] = new PerChannelData(index);
            }
        }

        private void RefreshChannel(ref PerChannelData channel)
        {
            // The revision is bumped on every refresh and written into the anchor if one exists,
            // including for channels that cannot spawn yet.
            channel.IncRevisionIndex(this.fxComponentBlobHgFxAnchorDataBuffer);

            uint channelMask = channel.ChannelMaskIfAbleToSpawn;
            this.addParticleMask |= channelMask;
            if (channelMask != 0)
            {
                // The first refresh of a channel that can spawn allocates its anchor from the
                // default data; later refreshes only rewrite the revision and request fields.
                if (!channel.HasAnchor)
                {
                    HgFxAnchorData anchorData = this.CreateDefaultAnchorData();
                    channel.AllocateAnchorIndex(this, this.fxComponentBlobHgFxAnchorDataBuffer, ref anchorData);
                }
                else
                {
                    channel.PatchAnchorData(this.fxComponentBlobHgFxAnchorDataBuffer);
                }
            }

            // Checked against the whole pending mask, so registration also holds for bits left
            // over from earlier refreshes.
            if (this.addParticleMask != 0)
            {
                RegisterIFN();
            }
        }

        /// <summary>
        /// For example, row 2, column 5 and seed 1027: wp is 2 &lt;&lt; 10 | 5 = 2053, shifted by 3
        /// gives 16424, seed &amp; 1023 is 3, shifted by 22 gives 12582912, so uniqueId is
        /// 12599336.
        /// </summary>
        private void ResetUniqueId(uint randomSeed)
        {
            int totalBitsUsed = PresentationLevelBuildComponent.bitCountForCol + PresentationLevelBuildComponent.bitCountForRow + PresentationLevelBuildComponent.bitCountForLayer;
            int unusedBits = 32 - totalBitsUsed;
            uint unusedMask = (((uint)1 << unusedBits) - 1);
            // Only the low 10 bits of the seed are kept, so they fit in the 10 high bits above the
            // packed position.
            uint randomSeedVariationOnUnusedBits = randomSeed & unusedMask;
            uint wp = (uint)((this.WorldPosition.Row << PresentationLevelBuildComponent.bitCountForCol) | this.WorldPosition.Column);

            // Compute a UniqueId using the following memory layout:
            // - 9 bits for the row (values in [0..512[)
            // - 10 bits for the col (values in [0..1024[)
            // - 3 bits for layer index (values in [0..8[)
            // - total bits used 22 bits (remaining high bits filled from the random seed)
            uniqueId = (wp << PresentationLevelBuildComponent.bitCountForLayer) | (randomSeedVariationOnUnusedBits << totalBitsUsed);
        }

        /// <summary>
        /// Mutable struct kept inside the channels array and always changed through ref or by array
        /// index, so the changes land in the array element and not in a copy.
        /// </summary>
        private struct PerChannelData
        {
            private FxEvolverMaterial evolverMaterial;
            private Cyrotor.Framework.Guid evolverMaterialGuid;

            /// <summary>
            /// Slot in the anchor buffer; 0 means no anchor is held, so HasAnchor and the write
            /// guards treat slot 0 as unallocated.
            /// </summary>
            private int allocationIndex;
            /// <summary>
            /// Counts from 0 to 254 and then wraps, being taken modulo 255 on each bump; it is
            /// copied into both the anchor and the particles so the two can be matched.
            /// </summary>
            private uint revisionIndex;

            private AssetReferenceRepositoryRequest assetReferenceRepositoryRequest;
            private uint channelMask;

            private uint channelIndex;

            public PerChannelData(int channelIndex)
            {
                this.evolverMaterial = null;
                this.evolverMaterialGuid = Cyrotor.Framework.Guid.Null;

                this.allocationIndex = 0;
                this.revisionIndex = 0;

                this.channelIndex = (uint)channelIndex;
                // One bit per channel index, used in the component's pending spawn mask.
                this.channelMask = (uint)1 << channelIndex;

                this.assetReferenceRepositoryRequest = new AssetReferenceRepositoryRequest();
            }

            public Cyrotor.Framework.Guid EvolverMaterialGuid { get { return this.evolverMaterialGuid; } }
            /// <summary>
            /// A channel with no material guid counts as loaded; otherwise its material must exist
            /// and be loaded.
            /// </summary>
            public bool Loaded { get { return this.evolverMaterialGuid.IsNull || (this.evolverMaterial == null ? false : this.evolverMaterial.Loaded); } }
            public bool AbleToSpawn { get { return this.evolverMaterial != null && this.evolverMaterial.Loaded; } }
            public bool HasAnchor { get { return this.allocationIndex > 0; } }
            public uint ChannelMask { get { return this.channelMask; } }
            public uint ChannelMaskIfAbleToSpawn { get { return this.AbleToSpawn ? this.channelMask : 0; } }
            public uint EventIndex { get { return (uint)this.assetReferenceRepositoryRequest.Context.EventName; } }
            public HgFxAnchorComponent.RenderModeEnum RenderMode { get { return this.assetReferenceRepositoryRequest.Context.RenderMode; } }
            /// <summary>
            /// Spawning needs both a loaded material and this channel's bit in the given pending
            /// mask.
            /// </summary>
            public bool ShouldSpawn(uint mask) { return this.AbleToSpawn && (mask & channelMask) != 0; }

            public bool SetAssetReferenceRepositoryRequest(ref AssetReferenceRepositoryRequest assetReferenceRepositoryRequest, PresentationLevelBuildComponent presentationLevelBuildComponent)
            {
                // The comparison runs before the tile index is overwritten, so it reflects only
                // the caller's request.
                bool diff = !AssetReferenceRepositoryRequest.Equals(ref assetReferenceRepositoryRequest, ref this.assetReferenceRepositoryRequest);
                this.assetReferenceRepositoryRequest = assetReferenceRepositoryRequest;
                this.assetReferenceRepositoryRequest.Context.TileIndex = presentationLevelBuildComponent.tileIndex;
                return diff;
            }

            public void ClearRequest()
            {
                this.assetReferenceRepositoryRequest.Clear();
            }

            public void AllocateAnchorIndex(PresentationLevelBuildComponent owner, FxComponentBlobHgFxAnchorDataBuffer fxComponentBlobHgFxAnchorDataBuffer, ref HgFxAnchorData anchorData)
            {
                // The slot is allocated under the owner, filled with the default data, then
                // patched with the revision and any resolved request data.
                this.allocationIndex = fxComponentBlobHgFxAnchorDataBuffer.AllocateOneIndex(owner);
                fxComponentBlobHgFxAnchorDataBuffer.Datas[this.allocationIndex] = anchorData;
                this.PatchAnchorData(fxComponentBlobHgFxAnchorDataBuffer);
            }

            public void Clear(PresentationLevelBuildComponent owner, FxComponentBlobHgFxAnchorDataBuffer fxComponentBlobHgFxAnchorDataBuffer)
            {
                // The request is cleared first, so the data written into the slot just before it
                // is freed is the cleared request with a new revision.
                this.assetReferenceRepositoryRequest.Clear();

                if (fxComponentBlobHgFxAnchorDataBuffer != null && fxComponentBlobHgFxAnchorDataBuffer.Loaded && this.allocationIndex > 0)
                {
                    this.revisionIndex = (this.revisionIndex + 1) % 255;

                    if (this.allocationIndex > 0)
                    {
                        this.assetReferenceRepositoryRequest.WriteToAnchorData(ref fxComponentBlobHgFxAnchorDataBuffer.Datas[this.allocationIndex]);
                        fxComponentBlobHgFxAnchorDataBuffer.Datas[this.allocationIndex].RevisionIndex = this.revisionIndex;
                    }
                    // The slot is released only while the buffer is present and loaded; the fields
                    // below are reset in every case.
                    fxComponentBlobHgFxAnchorDataBuffer.FreeOneIndex(this.allocationIndex, owner);
                }
                this.evolverMaterial = null;
                this.evolverMaterialGuid = Cyrotor.Framework.Guid.Null;

                this.allocationIndex = 0;
                this.revisionIndex = 0;
            }

            public void LoadEvolverMaterialAsset(Cyrotor.Framework.Guid evolverMaterialGuid, IFxManager fxManager)
            {
                // The material is looked up only when the guid changes, while loading is retried
                // on every call until the material reports it is loaded.
                if (evolverMaterialGuid != this.evolverMaterialGuid)
                {
                    this.evolverMaterial = FxEvolverMaterial.TryLoad(evolverMaterialGuid, true);
                    this.evolverMaterialGuid = evolverMaterialGuid;
                }
                if (fxManager != null && this.evolverMaterial != null && !this.evolverMaterial.Loaded)
                {
                    this.evolverMaterial.LoadIFN(fxManager, FxEvolverMaterial.NextDoublonAvoidanceIndex());
                }
            }

            /// <summary>
            /// Called only for channels whose ShouldSpawn is true, which guarantees a non-null,
            /// loaded material.
            /// </summary>
            public void PatchParticle(ref CPUShurikenNewParticle newParticle)
            {
                // The anchor slot is used as the centroid id, linking the particle to this
                // channel's anchor data.
                newParticle.Particle.CentroidId = this.allocationIndex;
                newParticle.Particle.RevisionIndex = this.revisionIndex;
                newParticle.Particle.EvolverMaterialIndex = this.evolverMaterial.MaterialIndex;
                newParticle.EvolverIndex = this.evolverMaterial.EvolverIndex;
                // The low 3 bits of the shared id, which ResetUniqueId leaves at zero, are
                // replaced with this channel's index, giving each channel's particle a distinct
                // id.
                newParticle.Particle.UniqueId = (newParticle.Particle.UniqueId & PresentationLevelBuildComponent.reversedBitCountForLayerMask) | this.channelIndex;
                newParticle.Particle.Multipurpose16Bit = 0;
            }

            public void PatchAnchorData(FxComponentBlobHgFxAnchorDataBuffer fxComponentBlobHgFxAnchorDataBuffer)
            {
                fxComponentBlobHgFxAnchorDataBuffer.Datas[this.allocationIndex].RevisionIndex = this.revisionIndex;
                // Request data is written only after its criteria are resolved; the revision is
                // always written.
                if (this.assetReferenceRepositoryRequest.CriteriaIndexResolved)
                    this.assetReferenceRepositoryRequest.WriteToAnchorData(ref fxComponentBlobHgFxAnchorDataBuffer.Datas[this.allocationIndex]);
            }

            public void IncRevisionIndex(FxComponentBlobHgFxAnchorDataBuffer fxComponentBlobHgFxAnchorDataBuffer)
            {
                // For example, a revision of 254 becomes 0.
                this.revisionIndex = (this.revisionIndex + 1) % 255;
                if (this.allocationIndex > 0)
                {
                    fxComponentBlobHgFxAnchorDataBuffer.Datas[this.allocationIndex].RevisionIndex = this.revisionIndex;
                }
            }

            public bool SetEventIndex(FxComponentBlobHgFxAnchorDataBuffer fxComponentBlobHgFxAnchorDataBuffer, HgFxAnchorComponent.EventNameEnum eventIndex)
            {
                bool hasChanged = !(this.assetReferenceRepositoryRequest.Context.EventName == eventIndex);
                this.assetReferenceRepositoryRequest.Context.EventName = eventIndex;
                if (this.allocationIndex > 0 && fxComponentBlobHgFxAnchorDataBuffer != null)
                {
                    // Event and render mode share one encoded field, so changing either rewrites
                    // both from the stored request.
                    fxComponentBlobHgFxAnchorDataBuffer.Datas[this.allocationIndex].EventIndexAndRenderMode = HgFxAnchorData.EncodeEventIndexAndRenderMode((uint)this.assetReferenceRepositoryRequest.Context.EventName, (uint)this.assetReferenceRepositoryRequest.Context.RenderMode);
                }
                return hasChanged;
            }

            public bool SetRenderMode(FxComponentBlobHgFxAnchorDataBuffer fxComponentBlobHgFxAnchorDataBuffer, HgFxAnchorComponent.RenderModeEnum renderMode)
            {
                bool changed = this.assetReferenceRepositoryRequest.Context.RenderMode != renderMode;
                this.assetReferenceRepositoryRequest.Context.RenderMode = renderMode;
                // Without an anchor only the stored request changes; the value reaches the buffer
                // when AllocateAnchorIndex later writes the request into the slot, provided its
                // criteria are resolved.
                if (this.allocationIndex > 0 && fxComponentBlobHgFxAnchorDataBuffer != null)
                {
                    fxComponentBlobHgFxAnchorDataBuffer.Datas[this.allocationIndex].EventIndexAndRenderMode = HgFxAnchorData.EncodeEventIndexAndRenderMode((uint)this.assetReferenceRepositoryRequest.Context.EventName, (uint)this.assetReferenceRepositoryRequest.Context.RenderMode);
                }
                return changed;
            }
        }
    }
}

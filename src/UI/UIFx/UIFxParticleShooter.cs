/*
 * Drives one UI particle effect. It owns a primary evolver plus an on-demand pool of extra
 * evolvers, holds one slot in the shared anchor-data buffer recording the effect's position,
 * revision and renderer index, and registers with the particle adder so AddParticle runs each
 * frame while any evolver is started. DependenciesResolved must succeed before LoadIFN, which
 * resets the particle template and allocates the anchor slot. StartUIFx loads and starts an
 * evolver and registers. AddParticle emits particles, reserves or releases a renderer index, and
 * unregisters once nothing runs. Render draws through that index, while Clear and UnloadIFN
 * release the index and the anchor slot.
 */
#define TRACE
#define DEBUG
#define UNITY_ASSERTIONS
using System;
using Cyrotor.Framework;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.Graphics.Profiling;
using Cyrotor.Graphics.Tools;
using Cyrotor.Mercury.Fx;
using Cyrotor.Mercury.Fx.GPUType;
using Cyrotor.Mercury.Fx.HgFx;
using UnityEngine;
using UnityEngine.Rendering;
using ProfilerMarker = Cyrotor.Graphics.Profiling.SingleThreadedProfilerMarker;

namespace Cyrotor.Mercury.UI.UIFx
{
    /// <summary>
    /// Acts as a node of the adder's in-place linked list, with its link fields stored here, and as
    /// a client of the anchor blob buffer, which receives this instance when slots are allocated
    /// and freed.
    /// </summary>
    public class UIFxParticleShooter: IShurikenNewParticleAdderCompanion, IInplaceLinkedListContent<IShurikenNewParticleAdderCompanion>, FxComponentBlobBuffer<HgFxAnchorData>.IBlobBufferClient
    {
        /// <summary>
        /// Anchor buffer, found in AnchorResolveDependencies and reused once found; only UnloadIFN
        /// sets it back to null.
        /// </summary>
        private FxComponentBlobHgFxAnchorDataBuffer        fxComponentBlobHgFxAnchorDataBuffer;

        /// <summary>
        /// Null means not resolved. StartUIFx treats null as the signal to unload any partial state
        /// and try to load again.
        /// </summary>
        [NonSerialized]
        private FxComponentShurikenNewParticleAdder        fxComponentShurikenNewParticleAdder;

        [NonSerialized]
        private UIFxCanvas                                 uiFxCanvas;

        [NonSerialized]
        private UIFxRenderingManager                       uiFxRenderingManager;

        /// <summary>
        /// Primary evolver, used for every start unless add is requested while it is already
        /// running.
        /// </summary>
        [NonSerialized]
        private UIFxEvolver                                uiFxEvolver = UIFxEvolver.DefaultValue;

        /// <summary>
        /// Position as given by the owner in the canvas's standardized space; uiFxPosition is
        /// derived from it through the canvas.
        /// </summary>
        [NonSerialized]
        private Vector2                                    globalPosition = Vector2.zero;

        [NonSerialized]
        private Vector3                                    uiFxPosition = Vector3.zero;

        [NonSerialized]
        private MonoBehaviour                              owner;

        [NonSerialized]
        private Color                                      color = Color.white;

        /// <summary>
        /// -1 means no renderer reserved. AddParticle reserves one while any evolver runs, and
        /// PatchAnchorData writes it into the anchor flags.
        /// </summary>
        [NonSerialized]
        private int                                        rendererIndex = -1;

        /// <summary>
        /// Slot in the anchor buffer. 0 is treated as "no slot", so the checks use &gt; 0 and == 0.
        /// </summary>
        [NonSerialized]
        private int                                        allocationIndex;

        /// <summary>
        /// Copied into the anchor record and into every emitted particle. It is bumped before the
        /// record is cleared or re-patched, so particles emitted earlier then carry a value that
        /// differs from the record.
        /// </summary>
        [NonSerialized]
        private uint                                       revisionIndex = 0;

        /// <summary>
        /// Last canvas revision seen; a mismatch in AddParticle triggers a recompute of the
        /// position.
        /// </summary>
        [NonSerialized]
        private int                                        uiFxCanvasRevisionIndex;

        /// <summary>
        /// Extra evolvers for additive starts; null until first needed, then grown eight slots at a
        /// time.
        /// </summary>
        [NonSerialized]
        private UIFxEvolver[]                              uiFxEvolvers;

        /// <summary>
        /// Template passed by ref to every evolver when emitting; AddParticle refreshes its
        /// per-frame fields.
        /// </summary>
        [NonSerialized]
        CPUShurikenNewParticle                             baseParticle = CPUShurikenNewParticle.DefaultValue();

        [NonSerialized]
        private bool                                       loaded;

        /// <summary>
        /// Link storage written through the IInplaceLinkedListContent setters.
        /// </summary>
        [NonSerialized]
        private IShurikenNewParticleAdderCompanion         next;

        [NonSerialized]
        private IShurikenNewParticleAdderCompanion         previous;

        /// <summary>
        /// Also backs Running, and guards RegisterIFN and UnregisterIFN against double registration
        /// or removal.
        /// </summary>
        [NonSerialized]
        private bool                                       inList;

        int FxComponentBlobBuffer<HgFxAnchorData>.IBlobBufferClient.RevisionIndex => 0;

        public void AddDataTo(FxComponentBlobBuffer<HgFxAnchorData> fxComponentBlobBuffer)
        {
        }
        /// <summary>
        /// Returns true only if the anchor buffer is found, reusing a cached one, and reports its
        /// own dependencies as resolved. A null manager gives false.
        /// </summary>
        protected bool AnchorResolveDependencies(IFxManager fxManager)
        {
            var success = false;
            if (fxManager != null)
            {
                this.fxComponentBlobHgFxAnchorDataBuffer = this.fxComponentBlobHgFxAnchorDataBuffer ?? fxManager.GetFxComponent<FxComponentBlobHgFxAnchorDataBuffer>();
                success = this.fxComponentBlobHgFxAnchorDataBuffer != null && this.fxComponentBlobHgFxAnchorDataBuffer.DependenciesResolved();
            }

            return success;
        }

        /// <summary>
        /// Builds the initial anchor record at the current uiFxPosition, with identity rotations,
        /// zero translation speed, tile -1, and flags and revision both zero. PatchAnchorData later
        /// overwrites the position, revision and renderer bits.
        /// </summary>
        private HgFxAnchorData CreateDefaultAnchorData()
        {
            HgFxAnchorData anchorData;

            anchorData.Position = this.uiFxPosition;

            // Starting from zero flags means the renderer-index bits that PatchAnchorData writes
            // begin cleared.
            uint flags = 0; 
            anchorData.FlagsAndRevisionIndex  = HgFxAnchorData.EncodeFlagsAndRevisionIndex(flags, 0);

            anchorData.Rotation               = Quaternion.identity;
            anchorData.RotationSpeed          = Quaternion.identity;
            anchorData.TranslationSpeed       = Vector3.zero;
            anchorData.Tachometer             = 0;
            anchorData.EventIndexAndRenderMode = 0;
            anchorData.TerrainElevationResolverIndex = 0;
            anchorData.TileIndex              = -1;
            anchorData.Color0                 = 0xffffffff;
            anchorData.Color1                 = 0xffffffff;
            anchorData.Color2                 = 0xffffffff;
            anchorData.EncodedCriterionValues0 = 0;
            anchorData.EncodedCriterionValues1 = 0;
            anchorData.EncodedCriterionValues2 = 0;
            anchorData.EncodedCriterionValues3 = 0;
            anchorData.EncodedCriterionValues4 = 0;
            anchorData.EncodedCriterionValues5 = 0;
            anchorData.EncodedCriterionValues6 = 0;
            anchorData.EncodedCriterionValues7 = 0;
            anchorData.Guard                  = 123456789u;

            return anchorData;
        }

        #region 2D stuff

        /// <summary>
        /// Only stores the owner, which is later passed to ReserveRendererIndex. Nothing is
        /// resolved or loaded until DependenciesResolved and LoadIFN are called.
        /// </summary>
        public UIFxParticleShooter(MonoBehaviour owner)
        {
            this.owner = owner;
        }

        public bool Running => this.inList;

        public bool Loaded => this.loaded;

        public Vector2 Position
        {
            get
            {
                return this.globalPosition;
            }

            set
            {
                // Equal values are ignored. Before load only the stored value changes, because the
                // canvas may not be resolved yet; LoadIFN converts the stored value later.
                if (this.globalPosition != value)
                {
                    this.globalPosition = value;
                    if (this.Loaded == false)
                    {
                        return;
                    }

                    this.UpdateUIFxPosition();
                }
            }
        }

        public int RendererIndex => this.rendererIndex;

        IShurikenNewParticleAdderCompanion IInplaceLinkedListContent<IShurikenNewParticleAdderCompanion>.Next
        {
            get
            {
                return this.next;
            }

            set
            {
                this.next = value;
            }
        }

        IShurikenNewParticleAdderCompanion IInplaceLinkedListContent<IShurikenNewParticleAdderCompanion>.Previous
        {
            get
            {
                return this.previous;
            }

            set
            {
                this.previous = value;
            }
        }

        bool IInplaceLinkedListContent<IShurikenNewParticleAdderCompanion>.InList
        {
            get
            {
                return this.inList;
            }

            set
            {
                this.inList = value;
            }
        }


        /// <summary>
        /// Same storage as the explicit interface property, exposed publicly.
        /// </summary>
        public bool InList
        {
            get
            {
                return this.inList;
            }
            set
            {
                this.inList = value;
            }
        }

        /// <summary>
        /// The same standardized position maps to a different canvas position after a resolution
        /// change, so it is recomputed; ignored until loaded.
        /// </summary>
        public void OnResolutionChanged()
        {
            if (this.loaded)
            {
                this.UpdateUIFxPosition();
            }
        }
        #endregion

        /// <summary>
        /// Picks an evolver, loads the definition into it, moves the effect if the position
        /// changed, starts it, makes sure an anchor slot exists and registers with the adder. With
        /// add false the primary evolver is always reused, restarting whatever it held. With add
        /// true and the primary running, the first idle extra evolver is used.
        /// </summary>
        public void StartUIFx(UIFxDefinition uiFxDefinition, Vector2 globalPosition, bool add)
        {
            // A null adder means the shooter was never loaded or was unloaded. UnloadIFN clears
            // any partial state first, then a load is tried if everything resolves.
            if (this.fxComponentShurikenNewParticleAdder == null)
            {
                this.UnloadIFN();
                if (this.DependenciesResolved())
                {
                    this.LoadIFN();
                }
            }

            // When loading failed, the dependency check runs again with warnings enabled so it
            // logs which dependency is missing, and then the start is dropped.
            if (this.loaded == false)
            {
                Diagnostics.LogWarning("Asking for a Fx {0} with a not yet ready component", uiFxDefinition.Name);
                ++RenderContextAccess.WarnAboutFailedDependencies;
                this.DependenciesResolved();
                --RenderContextAccess.WarnAboutFailedDependencies;
                return;
            }

            var evolverIndex = -1;

            if (add && this.uiFxEvolver.Started == true)
            {
                var uiFxEvolversCount = this.uiFxEvolvers != null ? this.uiFxEvolvers.Length : 0;
                for (int evolverCounter = 0; evolverCounter < uiFxEvolversCount; evolverCounter++)
                {
                    if (this.uiFxEvolvers[evolverCounter].Started == false)
                    {
                        evolverIndex = evolverCounter;
                        break;
                    }
                }
                // Example: with 8 extra evolvers all running, none is idle, so the array grows to
                // 16, slots 8 to 15 get default values, and slot 8 is used.
                if (evolverIndex == -1)
                {
                    Array.Resize(ref this.uiFxEvolvers, uiFxEvolversCount + 8);
                    for (int evolverCounter = uiFxEvolversCount; evolverCounter < this.uiFxEvolvers.Length; ++evolverCounter)
                    {
                        this.uiFxEvolvers[evolverCounter] = UIFxEvolver.DefaultValue;
                    }
                    evolverIndex = uiFxEvolversCount;
                }
            }

            if (evolverIndex == -1)
            {
                this.uiFxEvolver.LoadIFN(uiFxDefinition, this.fxComponentShurikenNewParticleAdder.HxFxSystem);
            } 
            else
            {
                this.uiFxEvolvers[evolverIndex].LoadIFN(uiFxDefinition, this.fxComponentShurikenNewParticleAdder.HxFxSystem);
            }


            Vector3 unused = Vector3.zero;
            // The position is recomputed and patched only when it actually changed.
            if (globalPosition!= this.globalPosition)
            {
                this.globalPosition = globalPosition;
                this.UpdateUIFxPosition();
            }
            if (evolverIndex == -1)
            {
                this.uiFxEvolver.Start(ref unused);
            }
            else
            {
                this.uiFxEvolvers[evolverIndex].Start(ref unused);
            }

            if (!this.Loaded)
            {
                return;
            }
            // The slot is 0 after Clear has freed it, or when the buffer was not loaded during
            // LoadIFN; a fresh default record is allocated then.
            if (this.allocationIndex == 0)
            {
                var anchorData = this.CreateDefaultAnchorData();
                this.AllocateAnchorIndex(ref anchorData);
            }

            // Registration makes the adder call AddParticle each frame; a start while already
            // registered adds nothing to the list.
            this.RegisterIFN();
        }

        /// <summary>
        /// Stops the primary evolver and every extra evolver.
        /// </summary>
        public void StopUIFx()
        {
            this.uiFxEvolver.Stop();
            for (int evolverCounter = 0, uiFxEvolversCount = this.uiFxEvolvers != null ? this.uiFxEvolvers.Length : 0; evolverCounter < uiFxEvolversCount; ++evolverCounter)
            {
                this.uiFxEvolvers[evolverCounter].Stop();
            }


            if (!this.Loaded)
            {
                return;
            }

            // For an Eternal primary evolver, the renderer index is released right away and the
            // anchor is re-patched with renderer bits 0 under a new revision. Other options keep
            // them until AddParticle finds no evolver running.
            if (this.uiFxEvolver.EvolveOption == UIFxDefinition.EvolveOptionEnum.Eternal)
            {
                if (this.rendererIndex >= 0 && this.uiFxRenderingManager != null && this.uiFxRenderingManager.Loaded)
                {
                    this.uiFxRenderingManager.ReleaseRendererIndex(this.rendererIndex);
                }
                this.rendererIndex = -1;
                this.IncrementAnchorRevisionIndex();
                this.PatchAnchorData();
            }
        }
        /// <summary>
        /// Draws nothing until AddParticle has reserved a renderer index.
        /// </summary>
        public void Render(CommandBuffer commandBuffer)
        {
            if(rendererIndex >= 0 && uiFxRenderingManager != null && uiFxRenderingManager.Loaded)
            {
                uiFxRenderingManager.Render(rendererIndex, commandBuffer);
            }
        }

        /// <summary>
        /// Resets the colour and every evolver and releases the renderer index. If an anchor slot
        /// is held, it bumps the revision, zeroes the position and returns the slot to the buffer.
        /// Both indices end at 0, so the next StartUIFx allocates again. Registration is left
        /// unchanged.
        /// </summary>
        public void Clear()
        {
            this.color = Color.white;
            this.uiFxEvolver.Clear();
            for (int evolverCounter = 0, uiFxEvolversCount = this.uiFxEvolvers != null ? this.uiFxEvolvers.Length : 0; evolverCounter < uiFxEvolversCount; ++evolverCounter)
            {
                this.uiFxEvolvers[evolverCounter].Clear();
            }

            if (this.rendererIndex >= 0 && this.uiFxRenderingManager != null && this.uiFxRenderingManager.Loaded)
            {
                this.uiFxRenderingManager.ReleaseRendererIndex(this.rendererIndex);
            }
            this.rendererIndex = -1;

            // The record is patched before being freed, so it is released holding a zero position
            // and the new revision.
            if (this.fxComponentBlobHgFxAnchorDataBuffer != null && this.fxComponentBlobHgFxAnchorDataBuffer.Loaded && this.allocationIndex > 0)
            {
                this.IncrementAnchorRevisionIndex();
                this.PatchAnchorData(clear:true);
                this.fxComponentBlobHgFxAnchorDataBuffer.FreeOneIndex(this.allocationIndex, this);
            }
            this.allocationIndex = 0;
            this.revisionIndex = 0;
        }

        /// <summary>
        /// Called by the adder for each registered shooter. It refreshes the template, lets every
        /// started evolver emit, and then ties the renderer index and registration to whether any
        /// evolver still runs.
        /// </summary>
        public void AddParticle(FxComponentShurikenNewParticleAdder adder, float dt, int unityFrameCount, int unityQualityLevel)
        {
            // A different canvas revision triggers a recompute of the canvas-space position before
            // anything is emitted.
            if (uiFxCanvasRevisionIndex != uiFxCanvas.RevisionIndex)
            {
                uiFxCanvasRevisionIndex = uiFxCanvas.RevisionIndex;
                UpdateUIFxPosition();
            }

            this.baseParticle.EvolveTime = dt;
            // Particle position stays at zero, and the anchor slot and revision are stamped
            // instead, since the shooter's position is written only into the anchor record.
            this.baseParticle.Particle.Pos = Vector3.zero;
            this.baseParticle.Particle.Color = this.color;
            this.baseParticle.Particle.CentroidId = this.allocationIndex;
            this.baseParticle.Particle.RevisionIndex = this.revisionIndex;

            var isRunning = this.AddParticle(ref this.uiFxEvolver, adder, dt);

            // isRunning is OR-ed over the primary and every extra evolver, so one running evolver
            // keeps the renderer and registration alive.
            for (int evolverCounter = 0, evolversLength = this.uiFxEvolvers != null ? this.uiFxEvolvers.Length : 0; evolverCounter < evolversLength; ++evolverCounter)
            {
                var evolverIsRunning = this.AddParticle(ref this.uiFxEvolvers[evolverCounter], adder, dt);
                isRunning |= evolverIsRunning;
            }

            if (isRunning)
            {
                // A renderer index is reserved on the first running frame and patched into the
                // anchor flags.
                if (this.rendererIndex < 0 && this.uiFxRenderingManager != null && this.uiFxRenderingManager.Loaded)
                {
                    this.rendererIndex = this.uiFxRenderingManager.ReserveRendererIndex(this.owner);
                    this.PatchAnchorData();
                }
            }
            else
            {
                // Once nothing runs, the renderer is released and the anchor record is cleared
                // under a new revision but stays allocated. The shooter then leaves the adder's
                // list until the next start.
                if (this.rendererIndex >= 0 && this.uiFxRenderingManager != null && this.uiFxRenderingManager.Loaded)
                {
                    this.uiFxRenderingManager.ReleaseRendererIndex(this.rendererIndex);
                }
                this.rendererIndex = -1;

                if (this.fxComponentBlobHgFxAnchorDataBuffer != null && this.fxComponentBlobHgFxAnchorDataBuffer.Loaded && this.allocationIndex > 0)
                {
                    this.IncrementAnchorRevisionIndex();
                    this.PatchAnchorData(clear:true);
                }

                this.UnregisterIFN();
            }
        }

        /// <summary>
        /// Looks up the adder, canvas, anchor buffer and rendering manager, and returns true only
        /// if all four are present and ready. The non-short-circuit &amp; runs every check, so each
        /// flag is set for the log. The adder and canvas are fetched again on each call, while the
        /// rendering manager and anchor buffer are kept once found.
        /// </summary>
        public bool DependenciesResolved()
        {
            var fxManager = RenderContextAccess.GetInstance<IFxManager>();

            bool success = fxManager != null;
            bool fxComponentShurikenNewParticleAdderResolved = false;
            bool uiFxCanvasResolved = false;
            bool anchorDependencies = false;
            bool uiFxRenderingManagerResolved = false;
            if (fxManager != null )
            {
                this.fxComponentShurikenNewParticleAdder = fxManager.GetFxComponent<FxComponentShurikenNewParticleAdder>();
                this.uiFxCanvas = RenderContextAccess.GetInstance<UIFxCanvas>();
                this.uiFxRenderingManager = this.uiFxRenderingManager ?? RenderContextAccess.GetInstance<UIFxRenderingManager>();

                fxComponentShurikenNewParticleAdderResolved = this.fxComponentShurikenNewParticleAdder != null && this.fxComponentShurikenNewParticleAdder.DependenciesResolved();
                uiFxCanvasResolved = this.uiFxCanvas != null && this.uiFxCanvas.Loaded;
                anchorDependencies = this.AnchorResolveDependencies(fxManager);
                uiFxRenderingManagerResolved = this.uiFxRenderingManager != null && this.uiFxRenderingManager.DependenciesResolved();

                success = fxComponentShurikenNewParticleAdderResolved
                        & uiFxCanvasResolved
                        & anchorDependencies
                    & uiFxRenderingManagerResolved;
            }

            // Logging happens only while a caller has raised WarnAboutFailedDependencies, as the
            // failed-start path in StartUIFx does.
            if (!success && RenderContextAccess.WarnAboutFailedDependencies > 0)
            {
                Diagnostics.Log(string.Format(@"Unable to load {0}, 
                    FxManager {1}, 
                    fxComponentShurikenNewParticleAdderResolved {2},
                    uiFxCanvas {3},
                    anchorDependencies {4},
                    uiFxRendererManager {5}", this.GetType(), fxManager != null ? "Ok" : "Nok", this.fxComponentShurikenNewParticleAdder != null ? "Ok" : "Nok", uiFxCanvasResolved ? "Ok" : "Nok", anchorDependencies ? "Ok" : "Nok", uiFxRenderingManagerResolved ? "Ok" : "Nok"));
            }

            return success;
        }


        /// <summary>
        /// Returns at once if already loaded. It uses the anchor buffer and canvas without null
        /// checks, so DependenciesResolved must have returned true first. It loads the anchor
        /// buffer, resets the particle template, allocates the anchor slot and converts the stored
        /// position.
        /// </summary>
        public void LoadIFN()
        {
            if ( this.loaded == true)
            {
                return;
            }

            this.fxComponentBlobHgFxAnchorDataBuffer.LoadIFN();

            this.baseParticle = CPUShurikenNewParticle.DefaultValue();
            this.baseParticle.EvolverIndex = 0;
            this.baseParticle.Particle.EvolverMaterialIndex = 0;
            this.baseParticle.Particle.UniqueId = 0;
            this.baseParticle.Particle.Direction = Vector3.forward;
            this.baseParticle.Particle.Up = Vector3.up;
            this.baseParticle.Particle.Color = Color.white;
            this.baseParticle.Particle.Size = Vector3.one;
            this.baseParticle.Particle.Speed = 0;
            this.baseParticle.Particle.StartLifetime = 0.0f;
            this.baseParticle.Particle.LifetimeMultiplier = 1.0f;
            this.baseParticle.Particle.Flag = 0;
            this.baseParticle.Particle.Flag |= ShurikenNewParticle.LocalParticleFlag | ShurikenNewParticle.DisableCyclicMap;
            this.baseParticle.Particle.Multipurpose16Bit = 0;

            // If the buffer is still not loaded, AllocateAnchorIndex returns without a slot,
            // allocationIndex stays 0, and StartUIFx allocates later.
            var anchorData = this.CreateDefaultAnchorData();
            this.AllocateAnchorIndex(ref anchorData);

            this.UpdateUIFxPosition();
            this.loaded = true;
        }

        /// <summary>
        /// Unregisters, releases the renderer index and anchor slot through Clear, and then drops
        /// every resolved reference and position. The next StartUIFx sees a null adder and resolves
        /// again.
        /// </summary>
        public void UnloadIFN()
        {
            if (!this.loaded)
            {
                return;
            }

            this.UnregisterIFN();
            this.loaded = false;

            this.Clear();
            this.baseParticle = CPUShurikenNewParticle.DefaultValue();
            this.fxComponentShurikenNewParticleAdder = null;
            this.fxComponentBlobHgFxAnchorDataBuffer = null;
            this.uiFxRenderingManager = null;
            this.uiFxCanvas = null;
            this.uiFxPosition = Vector3.zero;
            this.globalPosition = Vector2.zero;

            this.uiFxEvolver.Clear();
        }

        /// <summary>
        /// Returns false for an idle evolver. Otherwise the evolver emits with the shared template
        /// and is cleared when it reports it is done, and its Started state afterwards is returned.
        /// </summary>
        private bool AddParticle(ref UIFxEvolver evolver, FxComponentShurikenNewParticleAdder adder, float dt)
        {
            if (evolver.Started == false)
            {
                return false;
            }

            var keepRunning = evolver.AddParticle(adder, dt, ref this.baseParticle);
            if (keepRunning == false)
            {
                evolver.Clear();
            }
            return evolver.Started;
        }


        #region Anchordata management
        /// <summary>
        /// The inList guard keeps the shooter registered at most once.
        /// </summary>
        private void RegisterIFN()
        {
            if (!inList)
            {
                this.fxComponentShurikenNewParticleAdder.Register(this);
            }
        }

        private void UnregisterIFN()
        {
            if (inList)
            {
                if (this.fxComponentShurikenNewParticleAdder)
                {
                    this.fxComponentShurikenNewParticleAdder.Unregister(this);
                }
            }
        }


        /// <summary>
        /// Manage HgFxAnchorData : We need to update anchorData, so the HxGFx can
        /// spread both parent & children.
        /// </summary>
        /// <param name="anchorData"></param>
        private void AllocateAnchorIndex(ref HgFxAnchorData anchorData)
        {
            // Without a loaded buffer nothing is allocated, and allocationIndex keeps its previous
            // value.
            if (this.fxComponentBlobHgFxAnchorDataBuffer == null || !this.fxComponentBlobHgFxAnchorDataBuffer.Loaded)
            {
                return;
            }

            this.allocationIndex = this.fxComponentBlobHgFxAnchorDataBuffer.AllocateOneIndex(this);
            this.fxComponentBlobHgFxAnchorDataBuffer.Datas[this.allocationIndex] = anchorData;
            this.PatchAnchorData();
        }

        /// <summary>
        /// Call this method on any change of 
        /// - clear: the evolver is stopping
        /// - position
        /// </summary>
        private void PatchAnchorData(bool clear = false)
        {
            // Writes position (zero when clearing), revision and renderer index into the held
            // slot.
            if (this.fxComponentBlobHgFxAnchorDataBuffer == null || !this.fxComponentBlobHgFxAnchorDataBuffer.Loaded)
            {
                return;
            }

            // A ref into the buffer element, so the writes land in the buffer without copying
            // back.
            ref HgFxAnchorData data = ref this.fxComponentBlobHgFxAnchorDataBuffer.Datas[this.allocationIndex];
            data.Position = clear ? Vector3.zero : this.uiFxPosition;
            data.RevisionIndex = this.revisionIndex;

            uint flags = data.Flags;
            // The renderer index sits shifted left by 2. The mask shifted by 2 clears the old
            // index and keeps every other flag bit, then the new index is OR-ed in. Example: index
            // 5 becomes 5 << 2 = 20, and -1 is stored as 0.
            uint clearMask = (uint)FxOutputLayer.QuickSortPerRendererMaxRendererIndex;
            uint resetFlags = flags & ~(clearMask << 2);
            uint rendererIndex = (uint)Math.Max(0, this.rendererIndex);
            data.Flags = resetFlags | (rendererIndex << 2);
        }

        private void IncrementAnchorRevisionIndex()
        {
            // Wraps within 0 to 254; for example 254 becomes (254 + 1) % 255 = 0.
            this.revisionIndex = (this.revisionIndex + 1) % 255u;
        }
        #endregion

        /// <summary>
        /// Converts the standardized global position through the canvas, which must already be
        /// resolved, and patches the anchor only if a slot is held.
        /// </summary>
        private void UpdateUIFxPosition()
        {
            this.uiFxPosition = this.uiFxCanvas.StandardizedPositionToUIFxPosition(ref this.globalPosition, 0);
            if (this.allocationIndex > 0)
            {
                this.PatchAnchorData();
            }
        }

    }
}

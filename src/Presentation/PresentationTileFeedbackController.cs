/*
 * Shows effects on map tiles by keeping a pool of feedback slots, each tied to a
 * TileFeedbackDefinition and to one anchor element in a shared HgFxAnchorData blob buffer. A
 * StartFeedback overload builds or resolves an asset request, looks up the definition, reserves a
 * slot and writes its anchor. The returned slot index is the handle that the Stop methods and the
 * Replace option act on. Once per frame the particle adder calls AddParticle, which walks the used
 * slots, emits start, continuous and end particles from each slot's lifetime and stop time, and
 * frees slots whose keep-alive has run out. DoStart must complete before any other call, because
 * it obtains the fx components, reserves slot 0 and allocates the slot array that
 * OnAllocatorSizeChange grows later.
 */
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.Graphics.Tools;
using Cyrotor.Hexagon;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Presentation;
using Cyrotor.Mercury.Fx;
using AssetReferenceRepository = Cyrotor.Mercury.Fx.AssetReferenceRepository;
using Cyrotor.Mercury.Fx.GPUType;
using Cyrotor.Mercury.Terrain;
using System;
using System.Collections;
using ShurikenNewParticle = Cyrotor.Mercury.Fx.GPUType.ShurikenNewParticle;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
  /// <summary>
  /// Registers itself with the particle adder as a companion and is also a node of that adder's
  /// in-place linked list, storing its own next, previous and inList links.
  /// </summary>
  public class PresentationTileFeedbackController : PresentationController, IShurikenNewParticleAdderCompanion, IInplaceLinkedListContent<IShurikenNewParticleAdderCompanion>
  {
    /// <summary>
    /// DoStart reserves slot 0, so 0 is never a live handle. It is returned when no definition is
    /// found, for fire-and-forget starts and for a replace across all matches, and the Stop methods
    /// ignore any index &lt;= 0.
    /// </summary>
    public const int InvalidFeedbackIndex = 0;
    [NonSerialized]
    private IShurikenNewParticleAdderCompanion next;
    [NonSerialized]
    private IShurikenNewParticleAdderCompanion previous;
    [NonSerialized]
    private bool inList;
    [NonSerialized]
    private FxComponentBlobBuffer<HgFxAnchorData> fxComponentBlobBufferAnchorData;
    [NonSerialized]
    private FxComponentShurikenNewParticleAdder fxComponentShurikenNewParticleAdder;
    [NonSerialized]
    private DynamicIndexAllocator oneTileFeedbackIndices;
    [NonSerialized]
    private PresentationTileFeedbackController.OneTileFeedback[] oneTileFeedbacks;
    [NonSerialized]
    private int maxIndex;

    /// <summary>
    /// Resolves the request's criterion only if it is unresolved, then fetches the definition. If
    /// no asset matches, it logs a warning and returns 0, and nothing starts.
    /// </summary>
    public int StartFeedback(
      int tileIndex,
      float angleInDeg,
      ref StaticString id,
      ref AssetReferenceRepositoryRequest request,
      PresentationTileFeedbackController.OptionsEnum options = PresentationTileFeedbackController.OptionsEnum.None,
      int fxIndex = 0)
    {
      AssetReferenceRepository assetRepository = AssetReferenceRepository.Instance();
      if (!request.CriteriaIndexResolved)
        request.ResolveCriterion(assetRepository);
      TileFeedbackDefinition asset = null;
      if (!assetRepository.GetAsset<TileFeedbackDefinition>(ref request, ref asset))
      {
        Diagnostics.LogWarning("No TileFeedbackDefinition found");
        return 0;
      }
      // The overload it calls resolves the criterion again on every call.
      return StartFeedback(tileIndex, angleInDeg, ref id, asset, ref request, options, fxIndex);
    }

    /// <summary>
    /// Builds a plain request from the feedback enum with no color, icon or value.
    /// </summary>
    public int StartFeedback(
      int tileIndex,
      float angleInDeg,
      ref StaticString id,
      PresentationEntityLevelBuildEnums.TileFeedback tileFeedback,
      PresentationTileFeedbackController.OptionsEnum options = PresentationTileFeedbackController.OptionsEnum.None,
      int fxIndex = 0)
    {
      AssetReferenceRepositoryRequest repositoryRequest = AssetReferenceRepositoryRequestHelper.CreateAssetReferenceRepositoryRequest(tileFeedback);
      return StartFeedback(tileIndex, angleInDeg, ref id, ref repositoryRequest, options, fxIndex);
    }

    public int StartFeedback(
      int tileIndex,
      float angleInDeg,
      ref StaticString id,
      PresentationEntityLevelBuildEnums.TileFeedback tileFeedback,
      Color color,
      PresentationTileFeedbackController.OptionsEnum options = PresentationTileFeedbackController.OptionsEnum.None,
      int fxIndex = 0)
    {
      AssetReferenceRepositoryRequest repositoryRequest = AssetReferenceRepositoryRequestHelper.CreateAssetReferenceRepositoryRequest(tileFeedback);
      // The color goes onto the request and reaches the anchor later through WriteToAnchorData.
      repositoryRequest.Color = color;
      return StartFeedback(tileIndex, angleInDeg, ref id, ref repositoryRequest, options, fxIndex);
    }

    public int StartFeedback(
      int tileIndex,
      float angleInDeg,
      ref StaticString id,
      PresentationEntityLevelBuildEnums.TileFeedback tileFeedback,
      PresentationEntityLevelBuildEnums.IconTileFeedback iconTileFeedback,
      PresentationTileFeedbackController.OptionsEnum options = PresentationTileFeedbackController.OptionsEnum.None,
      int fxIndex = 0)
    {
      AssetReferenceRepositoryRequest repositoryRequest = AssetReferenceRepositoryRequestHelper.CreateAssetReferenceRepositoryRequest(tileFeedback);
      repositoryRequest.IconTileFeedback = iconTileFeedback;
      return StartFeedback(tileIndex, angleInDeg, ref id, ref repositoryRequest, options, fxIndex);
    }

    /// <summary>
    /// Only value is put on the request, as NumericalValue0, next to the icon.
    /// </summary>
    public int StartFeedback(
      int tileIndex,
      float angleInDeg,
      ref StaticString id,
      PresentationEntityLevelBuildEnums.TileFeedback tileFeedback,
      PresentationEntityLevelBuildEnums.IconTileFeedback iconTileFeedback,
      int value,
      int previousvalue,
      PresentationTileFeedbackController.OptionsEnum options = PresentationTileFeedbackController.OptionsEnum.None,
      int fxIndex = 0)
    {
      AssetReferenceRepositoryRequest repositoryRequest = AssetReferenceRepositoryRequestHelper.CreateAssetReferenceRepositoryRequest(tileFeedback);
      repositoryRequest.IconTileFeedback = iconTileFeedback;
      repositoryRequest.NumericalValue0 = value;
      return StartFeedback(tileIndex, angleInDeg, ref id, ref repositoryRequest, options, fxIndex);
    }

    /// <summary>
    /// Explicit interface implementations keep the list links off the class's public surface.
    /// </summary>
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
    /// One template particle is passed by ref to every slot in turn. Slots rewrite evolver, flag,
    /// start lifetime, color, size, axes and CentroidId for each particle they emit, while
    /// EvolveTime, Pos, LifetimeMultiplier and Speed stay as set here for all particles this frame.
    /// </summary>
    void IShurikenNewParticleAdderCompanion.AddParticle(
      FxComponentShurikenNewParticleAdder adder,
      float dt,
      int unityFrameCount,
      int unityQualityLevel)
    {
      CPUShurikenNewParticle particle = CPUShurikenNewParticle.DefaultValue();
      particle.EvolveTime = dt;
      particle.Particle.Pos = Vector3.zero;
      particle.Particle.Up = Vector3.up;
      particle.Particle.Direction = Vector3.forward;
      particle.Particle.Size = Vector3.one;
      particle.Particle.Color = (Vector4) Color.white;
      particle.Particle.LifetimeMultiplier = 1f;
      particle.Particle.Speed = 0.0f;
      particle.Particle.Flag = ShurikenNewParticle.LocalParticleFlag;
      int highestUsedIndex = 0;
      // Slot 0 is reserved in DoStart, so the scan starts at 1. highestUsedIndex ends as the highest slot
      // still in use after this frame, so maxIndex shrinks as trailing feedbacks expire and later
      // scans stay short.
      for (int index = 1; index <= this.maxIndex; ++index)
      {
        if (this.oneTileFeedbacks[index].Used)
        {
          highestUsedIndex = index;
          // A slot returns false once its keep-alive has passed. Its anchor element is released
          // first, then its index goes back to the allocator. Because highestUsedIndex was already
          // set, a freed top slot keeps maxIndex for one frame: with slots 1, 3 and 5 used and 5
          // expiring, maxIndex stays 5 now and becomes 3 next frame.
          if (!this.oneTileFeedbacks[index].AddParticle(adder, dt, ref particle))
          {
            this.oneTileFeedbacks[index].Free(this.fxComponentBlobBufferAnchorData);
            this.oneTileFeedbackIndices.ReleaseIndex(index);
          }
        }
      }
      this.maxIndex = highestUsedIndex;
    }

    /// <summary>
    /// With Replace, no slot is reserved. If fxIndex &lt;= 0, every used slot that matches both
    /// tile and id is rewritten and 0 is returned. If fxIndex &gt; 0, only that slot is rewritten,
    /// and only if it is used, and fxIndex is returned either way. Without Replace, a new slot is
    /// reserved and its index is returned, unless FireAndForget is set.
    /// </summary>
    public int StartFeedback(
      int tileIndex,
      float angleInDeg,
      ref StaticString id,
      TileFeedbackDefinition tileFeedBackDefinition,
      ref AssetReferenceRepositoryRequest request,
      PresentationTileFeedbackController.OptionsEnum options = PresentationTileFeedbackController.OptionsEnum.None,
      int fxIndex = 0)
    {
      // Unlike the wrapper overload, this resolves the criterion on every call.
      request.ResolveCriterion(AssetReferenceRepository.Instance());
      if ((options & PresentationTileFeedbackController.OptionsEnum.Replace) != PresentationTileFeedbackController.OptionsEnum.None)
      {
        if (fxIndex <= 0)
        {
          for (int index = 1; index <= this.maxIndex; ++index)
          {
            if (this.oneTileFeedbacks[index].Used && this.oneTileFeedbacks[index].TileIndex == tileIndex && this.oneTileFeedbacks[index].Id.Handle == id.Handle)
              this.oneTileFeedbacks[index].Replace(this.fxComponentBlobBufferAnchorData, tileFeedBackDefinition, ref request, tileIndex, angleInDeg);
          }
          return 0;
        }
        // No tile or id match is required here, and Replace may move the slot to the given tile
        // and angle.
        if (this.oneTileFeedbacks[fxIndex].Used)
          this.oneTileFeedbacks[fxIndex].Replace(this.fxComponentBlobBufferAnchorData, tileFeedBackDefinition, ref request, tileIndex, angleInDeg);
        return fxIndex;
      }
      // Reserving can grow the allocator's capacity, which fires OnAllocatorSizeChange and resizes
      // oneTileFeedbacks before the slot is written below.
      int reservedIndex = this.oneTileFeedbackIndices.ReserveIndex();
      this.maxIndex = reservedIndex > this.maxIndex ? reservedIndex : this.maxIndex;
      // Building a new struct overwrites whatever the slot held before it was released.
      this.oneTileFeedbacks[reservedIndex] = new PresentationTileFeedbackController.OneTileFeedback(this.fxComponentBlobBufferAnchorData, tileIndex, ref id, tileFeedBackDefinition, ref request, angleInDeg);
      if ((options & PresentationTileFeedbackController.OptionsEnum.FireAndForget) != PresentationTileFeedbackController.OptionsEnum.None)
      {
        float stopTimeDuration = 0.0f;
        // The stop is scheduled at the fade-in length. With FadeInDuration 0.5, the stop time is
        // 0.5, so the feedback fades in fully and then enters its end and fade-out phase. Without
        // fade-in options, it stops at lifetime 0.
        if ((tileFeedBackDefinition.Options & TileFeedbackDefinition.FadeInOptions) != TileFeedbackDefinition.OptionsEnum.None)
          stopTimeDuration = tileFeedBackDefinition.FadeInDuration;
        this.oneTileFeedbacks[reservedIndex].Stop(stopTimeDuration);
        // The caller gets no handle, so the slot can end only through its own stop time or a Stop
        // call matched by tile and id.
        return 0;
      }
      return reservedIndex;
    }

    /// <summary>
    /// Only schedules the stop. The slot is freed later by AddParticle once its keep-alive has
    /// passed. The caller's handle is reset to 0, so a second call with the same variable does
    /// nothing.
    /// </summary>
    public void StopFeedback(ref int fxIndex, float stopTimeDuration = 0.0f)
    {
      if (fxIndex <= 0)
        return;
      this.oneTileFeedbacks[fxIndex].Stop(stopTimeDuration);
      fxIndex = 0;
    }

    [Obsolete("Use the StopFeedback with ref fxIndex")]
    public void StopFeedback(int fxIndex, float stopTimeDuration = 0.0f)
    {
      if (fxIndex <= 0)
        return;
      this.oneTileFeedbacks[fxIndex].Stop(stopTimeDuration);
    }

    /// <summary>
    /// Stops every used slot whose tile matches and whose id has the same Handle, and reports
    /// whether any slot matched.
    /// </summary>
    public bool StopFeedback(int tileIndex, ref StaticString id, float stopTimeDuration = 0.0f)
    {
      bool hasStopped = false;
      for (int index = 1; index <= this.maxIndex; ++index)
      {
        ref PresentationTileFeedbackController.OneTileFeedback liveFeedback = ref this.oneTileFeedbacks[index];
        if (liveFeedback.Used && liveFeedback.TileIndex == tileIndex && liveFeedback.Id.Handle == id.Handle)
        {
          liveFeedback.Stop(stopTimeDuration);
          hasStopped = true;
        }
      }
      return hasStopped;
    }

    /// <summary>
    /// Same as the tile version, but matches on id alone across all tiles.
    /// </summary>
    public bool Stop(ref StaticString id, float stopTimeDuration = 0.0f)
    {
      bool hasStopped = false;
      for (int index = 1; index <= this.maxIndex; ++index)
      {
        ref PresentationTileFeedbackController.OneTileFeedback liveFeedback = ref this.oneTileFeedbacks[index];
        if (liveFeedback.Used && liveFeedback.Id.Handle == id.Handle)
        {
          liveFeedback.Stop(stopTimeDuration);
          hasStopped = true;
        }
      }
      return hasStopped;
    }

    public override IEnumerator DoStart()
    {
      this.OnPresentationControllerStarting();
      IFxManager fxManager;
      // Each wait yields one frame and retries, so startup stalls until the fx manager and both
      // components exist.
      while ((object) (fxManager = RenderContextAccess.GetInstance<IFxManager>(0)) == null)
        yield return (object) null;
      while ((UnityEngine.Object) (this.fxComponentShurikenNewParticleAdder = fxManager.GetFxComponent<FxComponentShurikenNewParticleAdder>()) == (UnityEngine.Object) null)
        yield return (object) null;
      while ((UnityEngine.Object) (this.fxComponentBlobBufferAnchorData = fxManager.GetFxComponent<FxComponentBlobBuffer<HgFxAnchorData>>()) == (UnityEngine.Object) null)
        yield return (object) null;
      this.fxComponentShurikenNewParticleAdder.Register((IShurikenNewParticleAdderCompanion) this);
      // Initial capacity is 256 slots, and the array below is sized to whatever capacity the
      // allocator reports.
      this.oneTileFeedbackIndices = new DynamicIndexAllocator(256);
      // The returned index is discarded so it is never given to a feedback.
      this.oneTileFeedbackIndices.ReserveIndex();
      this.maxIndex = 0;
      // Hooked before any feedback reserves a slot, so every later capacity growth resizes the
      // slot array.
      this.oneTileFeedbackIndices.OnCapacityChanged = new DynamicIndexAllocator.AllocatorSizeCallback(this.OnAllocatorSizeChange);
      this.oneTileFeedbacks = new PresentationTileFeedbackController.OneTileFeedback[this.oneTileFeedbackIndices.Capacity];
      // The controller is published globally only after its arrays and components are ready.
      Presentation.PresentationTileFeedbackController = this;
      this.OnPresentationControllerStarted();
    }

    public override IEnumerator DoShutdown()
    {
      this.OnPresentationControllerShutdown();
      if ((object) this != null)
        this.fxComponentShurikenNewParticleAdder.Unregister((IShurikenNewParticleAdderCompanion) this);
      this.fxComponentBlobBufferAnchorData = (FxComponentBlobBuffer<HgFxAnchorData>) null;
      this.fxComponentShurikenNewParticleAdder = (FxComponentShurikenNewParticleAdder) null;
      // Resets the allocator and maxIndex, so AddParticle and the Stop methods scan nothing, and
      // the component fields are null until DoStart runs again.
      this.oneTileFeedbackIndices.Clear(false);
      this.maxIndex = 0;
      // Clears the global only if it still points at this instance, so a controller registered
      // later is left in place.
      if ((UnityEngine.Object) Presentation.PresentationTileFeedbackController == (UnityEngine.Object) this)
        Presentation.PresentationTileFeedbackController = (PresentationTileFeedbackController) null;
      yield break;
    }

    /// <summary>
    /// Keeps the slot array the same length as the allocator's capacity. Array.Resize copies
    /// existing entries, so live slots keep their state when the array grows.
    /// </summary>
    public void OnAllocatorSizeChange(
      ref DynamicIndexAllocator allocator,
      int previousCapacity,
      int newCapacity)
    {
      Array.Resize<PresentationTileFeedbackController.OneTileFeedback>(ref this.oneTileFeedbacks, newCapacity);
    }

    /// <summary>
    /// Flags can be combined. Replace is checked first in StartFeedback, so Replace together with
    /// FireAndForget acts as Replace alone.
    /// </summary>
    [Flags]
    public enum OptionsEnum
    {
      None = 0,
      FireAndForget = 1 << 0,
      Replace = 1 << 1,
    }

    /// <summary>
    /// Used marks a live slot. A stop time below zero means not stopped, and lifetime is the sum of
    /// the dt values passed to AddParticle.
    /// </summary>
    private struct OneTileFeedback
    {
      public bool Used;
      public int TileIndex;
      public StaticString Id;
      private float lifetime;
      /// <summary>
      /// Negative while running. Otherwise it is the lifetime at which the end particle fires and
      /// fade-out starts.
      /// </summary>
      private float stopTime;
      private TileFeedbackDefinition tileFeedbackDefinition;
      private int anchorIndex;
      /// <summary>
      /// A cached copy of the slot's buffer element, so Replace can reapply request data without
      /// recomputing position when tile and angle are unchanged.
      /// </summary>
      private HgFxAnchorData anchorData;
      private float angleInDeg;

      public OneTileFeedback(
        FxComponentBlobBuffer<HgFxAnchorData> fxComponentBlobBufferAnchorData,
        int tileIndex,
        ref StaticString id,
        TileFeedbackDefinition tileFeedbackDefinition,
        ref AssetReferenceRepositoryRequest request,
        float angleInDeg)
      {
        this.Used = true;
        this.tileFeedbackDefinition = tileFeedbackDefinition;
        this.TileIndex = tileIndex;
        this.Id = id;
        this.lifetime = 0.0f;
        // A stop time of -1 means not stopped.
        this.stopTime = -1f;
        this.angleInDeg = angleInDeg;
        this.anchorIndex = fxComponentBlobBufferAnchorData.AllocateData(1);
        this.anchorData = PresentationTileFeedbackController.OneTileFeedback.CreateAnchorData(tileIndex, angleInDeg);
        // The request writes its own data, such as color, icon or numerical value, over the
        // defaults. The result is copied into the shared buffer, which is then marked dirty.
        request.WriteToAnchorData(ref this.anchorData);
        fxComponentBlobBufferAnchorData.Datas[this.anchorIndex] = this.anchorData;
        fxComponentBlobBufferAnchorData.MarkBufferDirty();
      }

      public void Replace(
        FxComponentBlobBuffer<HgFxAnchorData> fxComponentBlobBufferAnchorData,
        TileFeedbackDefinition tileFeedbackDefinition,
        ref AssetReferenceRepositoryRequest request,
        int tileIndex,
        float angleInDeg)
      {
        this.tileFeedbackDefinition = tileFeedbackDefinition;
        // Position and rotation are rebuilt only when tile or angle change, while request data is
        // always rewritten. The anchor index is kept, so particles already bound to this
        // CentroidId follow the new data.
        if (tileIndex != this.TileIndex || (double) angleInDeg != (double) this.angleInDeg)
        {
          this.angleInDeg = angleInDeg;
          this.TileIndex = tileIndex;
          this.anchorData = PresentationTileFeedbackController.OneTileFeedback.CreateAnchorData(tileIndex, this.angleInDeg);
        }
        request.WriteToAnchorData(ref this.anchorData);
        fxComponentBlobBufferAnchorData.Datas[this.anchorIndex] = this.anchorData;
        fxComponentBlobBufferAnchorData.MarkBufferDirty();
      }

      public void Free(FxComponentBlobBuffer<HgFxAnchorData> fxComponentBlobBufferAnchorData)
      {
        // The anchor element goes back to the buffer before the slot is wiped, because Clear
        // zeroes anchorIndex.
        fxComponentBlobBufferAnchorData.ReleaseIndex(this.anchorIndex);
        this.Clear();
      }

      /// <summary>
      /// Emits up to three particles per call: the start particle once, the continuous particle
      /// every frame until fade-out ends, and the end particle on the frame that crosses the stop
      /// time. It returns whether the slot should live on.
      /// </summary>
      public bool AddParticle(
        FxComponentShurikenNewParticleAdder adder,
        float dt,
        ref CPUShurikenNewParticle baseParticle)
      {
        TileFeedbackDefinition.OptionsEnum options = this.tileFeedbackDefinition.Options;
        baseParticle.Particle.CentroidId = this.anchorIndex;
        float nextLifetime = this.lifetime + dt;
        FxEvolverMaterial start = this.tileFeedbackDefinition.Start;
        // Start fires only while lifetime is still 0 and dt is positive. A zero-dt frame neither
        // emits it nor advances lifetime, so it waits for the first real step and fires only once.
        if ((double) this.lifetime == 0.0 && (double) dt > 0.0 && (UnityEngine.Object) start != (UnityEngine.Object) null)
        {
          baseParticle.EvolverIndex = start.EvolverIndex;
          baseParticle.Particle.EvolverMaterialIndex = start.MaterialIndex;
          baseParticle.Particle.Flag = ShurikenNewParticle.LocalParticleFlag;
          baseParticle.Particle.StartLifetime = 0.0f;
          baseParticle.Particle.Color = (Vector4) Color.white;
          baseParticle.Particle.Size = Vector3.one;
          bool alternateDirection = (options & TileFeedbackDefinition.OptionsEnum.AlternateStartDirection) != TileFeedbackDefinition.OptionsEnum.None;
          bool alternateUp = (options & TileFeedbackDefinition.OptionsEnum.AlternateStartUp) != TileFeedbackDefinition.OptionsEnum.None;
          PresentationTileFeedbackController.OneTileFeedback.FillAxis(alternateDirection, alternateUp, ref baseParticle.Particle.Direction, ref baseParticle.Particle.Up);
          ((FxComponentCPUParticleAdder<CPUShurikenNewParticle>) adder).AddCPUParticle(ref baseParticle);
        }
        FxEvolverMaterial continuous = this.tileFeedbackDefinition.Continuous;
        float continuousFadeOutDuration = 0.0f;
        if ((UnityEngine.Object) continuous != (UnityEngine.Object) null)
        {
          bool hasFadeIn = (options & TileFeedbackDefinition.FadeInOptions) != TileFeedbackDefinition.OptionsEnum.None;
          bool hasFadeOut = (options & TileFeedbackDefinition.FadeOutOptions) != TileFeedbackDefinition.OptionsEnum.None;
          float fadeOutDuration = hasFadeOut ? this.tileFeedbackDefinition.FadeOutDuration : 0.0f;
          continuousFadeOutDuration = fadeOutDuration;
          // Keeps emitting while running, and after a stop until fade-out ends. Example: stop time
          // 2, FadeOutDuration 0.5, emitted while lifetime < 2.5.
          if ((double) this.stopTime < 0.0 || (double) this.lifetime < (double) this.stopTime + (double) fadeOutDuration)
          {
            baseParticle.EvolverIndex = continuous.EvolverIndex;
            baseParticle.Particle.EvolverMaterialIndex = continuous.MaterialIndex;
            // Unlike start and end, this particle also carries the one-frame flag and is re-added
            // every frame, with StartLifetime set to the slot's current lifetime.
            baseParticle.Particle.Flag = ShurikenNewParticle.LocalParticleFlag | ShurikenNewParticle.OneFrameParticleFlag;
            baseParticle.Particle.StartLifetime = this.lifetime;
            Color particleColor = Color.white;
            Vector3 particleSize = Vector3.one;
            // Fade-in is linear over FadeInDuration. Example: duration 2 at lifetime 0.5 gives a
            // factor of 0.25, applied to alpha, RGB or size depending on which flags are set.
            if ((double) this.lifetime < (double) this.tileFeedbackDefinition.FadeInDuration & hasFadeIn)
            {
              float fadeInFactor = this.lifetime / this.tileFeedbackDefinition.FadeInDuration;
              if ((options & TileFeedbackDefinition.OptionsEnum.FadeInOpacity) != TileFeedbackDefinition.OptionsEnum.None)
                particleColor.a = fadeInFactor;
              if ((options & TileFeedbackDefinition.OptionsEnum.FadeInColor) != TileFeedbackDefinition.OptionsEnum.None)
                particleColor.r = particleColor.g = particleColor.b = fadeInFactor;
              if ((options & TileFeedbackDefinition.OptionsEnum.FadeInSize) != TileFeedbackDefinition.OptionsEnum.None)
                particleSize *= fadeInFactor;
            }
            // Applied after fade-in, so a channel set by both uses the fade-out factor.
            if ((double) this.stopTime >= 0.0 && (double) this.lifetime >= (double) this.stopTime && hasFadeOut)
            {
              float outDuration = this.tileFeedbackDefinition.FadeOutDuration;
              // Example: stop time 3, FadeOutDuration 1, lifetime 3.25 gives 1 - 0.25 = 0.75. The
              // factor is clamped at 0 once lifetime passes the end of the fade.
              float fadeOutFactor = (float) (1.0 - ((double) this.lifetime - (double) this.stopTime) / (double) outDuration);
              if ((double) fadeOutFactor < 0.0)
                fadeOutFactor = 0.0f;
              if ((options & TileFeedbackDefinition.OptionsEnum.FadeOutOpacity) != TileFeedbackDefinition.OptionsEnum.None)
                particleColor.a = fadeOutFactor;
              if ((options & TileFeedbackDefinition.OptionsEnum.FadeOutColor) != TileFeedbackDefinition.OptionsEnum.None)
                particleColor.r = particleColor.g = particleColor.b = fadeOutFactor;
              if ((options & TileFeedbackDefinition.OptionsEnum.FadeOutSize) != TileFeedbackDefinition.OptionsEnum.None)
                particleSize *= fadeOutFactor;
            }
            baseParticle.Particle.Color = (Vector4) particleColor;
            baseParticle.Particle.Size = particleSize;
            bool alternateDirection = (options & TileFeedbackDefinition.OptionsEnum.OscillateContinuousDirection) != TileFeedbackDefinition.OptionsEnum.None;
            bool alternateUp = (options & TileFeedbackDefinition.OptionsEnum.OscillateContinuousUp) != TileFeedbackDefinition.OptionsEnum.None;
            PresentationTileFeedbackController.OneTileFeedback.FillAxis(alternateDirection, alternateUp, ref baseParticle.Particle.Direction, ref baseParticle.Particle.Up);
            ((FxComponentCPUParticleAdder<CPUShurikenNewParticle>) adder).AddCPUParticle(ref baseParticle);
          }
        }
        FxEvolverMaterial end = this.tileFeedbackDefinition.End;
        // Fires once, on the frame where lifetime <= stopTime < nextLifetime. Example: stop time
        // 2, lifetime 1.98, dt 0.033 gives nextLifetime 2.013, so the end particle fires. If Stop
        // is called while lifetime is already past the stop time, the check never passes.
        if ((UnityEngine.Object) end != (UnityEngine.Object) null && (double) this.stopTime >= 0.0 && (double) this.lifetime <= (double) this.stopTime && (double) nextLifetime > (double) this.stopTime)
        {
          baseParticle.EvolverIndex = end.EvolverIndex;
          baseParticle.Particle.EvolverMaterialIndex = end.MaterialIndex;
          baseParticle.Particle.Flag = ShurikenNewParticle.LocalParticleFlag;
          baseParticle.Particle.StartLifetime = 0.0f;
          baseParticle.Particle.Color = (Vector4) Color.white;
          baseParticle.Particle.Size = Vector3.one;
          bool alternateDirection = (options & TileFeedbackDefinition.OptionsEnum.AlternateEndDirection) != TileFeedbackDefinition.OptionsEnum.None;
          bool alternateUp = (options & TileFeedbackDefinition.OptionsEnum.AlternateEndUp) != TileFeedbackDefinition.OptionsEnum.None;
          PresentationTileFeedbackController.OneTileFeedback.FillAxis(alternateDirection, alternateUp, ref baseParticle.Particle.Direction, ref baseParticle.Particle.Up);
          ((FxComponentCPUParticleAdder<CPUShurikenNewParticle>) adder).AddCPUParticle(ref baseParticle);
        }
        // The fade-out length is added only when a continuous material exists, because
        // continuousFadeOutDuration stays 0 otherwise. Example: stop time 2, KeepAliveDuration 1
        // and fade-out 0.5 keep the slot alive while lifetime <= 3.5.
        float keepAliveDuration = this.tileFeedbackDefinition.KeepAliveDuration + continuousFadeOutDuration;
        // Checked against the lifetime from before this frame's dt is added.
        bool isAlive = (double) this.stopTime < 0.0 || (double) this.lifetime <= (double) this.stopTime + (double) keepAliveDuration;
        this.lifetime = nextLifetime;
        return isAlive;
      }

      public void Stop(float inDuration)
      {
        float requestedStopTime = this.lifetime + inDuration;
        // A stop can only move earlier. Example: stop time 5 at lifetime 1, then Stop(2) sets it
        // to 3, and a later Stop(10) leaves it at 3.
        this.stopTime = (double) this.stopTime < 0.0 || (double) this.stopTime > (double) requestedStopTime ? requestedStopTime : this.stopTime;
      }

      /// <summary>
      /// With no flags, direction is forward and up is up. alternateUp swaps up for right, and
      /// alternateDirection swaps the roles so that direction takes that axis and up becomes forward.
      /// </summary>
      private static void FillAxis(
        bool alternateDirection,
        bool alternateUp,
        ref Vector3 direction,
        ref Vector3 up)
      {
        Vector3 forward = Vector3.forward;
        Vector3 alternateAxis = alternateUp ? Vector3.right : Vector3.up;
        if (alternateDirection)
        {
          direction = alternateAxis;
          up = forward;
        }
        else
        {
          direction = forward;
          up = alternateAxis;
        }
      }

      /// <summary>
      /// Converts the tile index to offset hex coords and then to a plane position on x and z.
      /// Height comes from the world map's elevation step at that tile, converted to terrain
      /// elevation.
      /// </summary>
      private static HgFxAnchorData CreateAnchorData(int tileIndex, float angleInDeg)
      {
        WorldPosition worldPosition = new WorldPosition(tileIndex);
        OffsetCoords coords = new OffsetCoords(worldPosition.Column, worldPosition.Row);
        Vector2 planePosition = TerrainHexagonMath.OffsetHexToPlanePosition(coords);
        float terrainElevation = TerrainHexagonMath.HexElevationStepToTerrainElevation(Presentation.WorldMapProvider.WorldMapElevationProvider.GetElevation(coords));
        Vector3 position = new Vector3(planePosition.x, terrainElevation, planePosition.y);
        Quaternion rotation = Quaternion.identity;
        // Rotation is about the vertical axis only, and an angle of 0 keeps the identity rotation.
        if ((double) angleInDeg != 0.0)
          rotation = Quaternion.Euler(0.0f, angleInDeg, 0.0f);
        HgFxAnchorData hgFxAnchorData;
        hgFxAnchorData.Position = position;
        uint leftShift = 0;
        hgFxAnchorData.FlagsAndRevisionIndex =  HgFxAnchorData.EncodeFlagsAndRevisionIndex(leftShift, 0U);
        hgFxAnchorData.Rotation = rotation;
        hgFxAnchorData.RotationSpeed = Quaternion.identity;
        hgFxAnchorData.TranslationSpeed = Vector3.zero;
        hgFxAnchorData.Tachometer = 0.0f;
        hgFxAnchorData.EventIndexAndRenderMode = 0U;
        hgFxAnchorData.TileIndex = tileIndex;
        hgFxAnchorData.TerrainElevationResolverIndex = 0U;
        // All three colors start with every bit set and all criterion values start at zero. The
        // request's WriteToAnchorData then overwrites the values it carries.
        hgFxAnchorData.Color0 = uint.MaxValue;
        hgFxAnchorData.Color1 = uint.MaxValue;
        hgFxAnchorData.Color2 = uint.MaxValue;
        hgFxAnchorData.EncodedCriterionValues0 = 0U;
        hgFxAnchorData.EncodedCriterionValues1 = 0U;
        hgFxAnchorData.EncodedCriterionValues2 = 0U;
        hgFxAnchorData.EncodedCriterionValues3 = 0U;
        hgFxAnchorData.EncodedCriterionValues4 = 0U;
        hgFxAnchorData.EncodedCriterionValues5 = 0U;
        hgFxAnchorData.EncodedCriterionValues6 = 0U;
        hgFxAnchorData.EncodedCriterionValues7 = 0U;
        hgFxAnchorData.Guard = 123456789U;
        return hgFxAnchorData;
      }

      /// <summary>
      /// Used becomes false, which gates every scan. All other fields are rewritten by the
      /// constructor when the slot is reused.
      /// </summary>
      private void Clear()
      {
        this.Used = false;
        this.tileFeedbackDefinition = (TileFeedbackDefinition) null;
        this.anchorIndex = 0;
        this.TileIndex = 0;
        this.lifetime = 0.0f;
        this.stopTime = 0.0f;
        this.anchorData = new HgFxAnchorData();
        this.Id = StaticString.Empty;
      }
    }
  }
}

/*
 * Drives camera sequences that the simulation publishes through the camera sequence snapshot.
 * DoStart waits frame by frame for the camera, input and session services and the visual settings
 * asset, builds the world-space line renderer from those settings, and only then subscribes to
 * snapshot changes. Each snapshot change creates, rebinds or releases one executer per sequence
 * index and may pick a sequence to play. Each OnUpdate runs the playing executer, lets player
 * input skip it, raises the end event when it finishes, and otherwise scans for an executer
 * waiting in the Start state. StartWaitingForFullScreenVideoHide freezes all of this until
 * OnFullScreenVideoHide is called.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Asset;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Session;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Fx;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.Wwise.Audio;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
  public class PresentationCameraSequenceController : PresentationController
  {
    /// <summary>
    /// -1 means nothing is playing; otherwise this indexes cameraSequenceExecuterPerSequenceIndex
    /// without a null check, so the snapshot handler resets it to -1 before it clears that slot.
    /// </summary>
    private int currentPlayingSequence = -1;
    [FakeAssetReference(typeof (CameraSequenceVisualSettings))]
    [SerializeField]
    private Cyrotor.Framework.Guid visualSettings = CameraSequenceVisualSettings.InstanceGuid;
    [NonSerialized]
    private WorldSpaceLinesWithSteps worldSpaceLinesWithSteps;
    /// <summary>
    /// Holds the RevisionIndex of the settings whose styles, durations and curve were handed to the
    /// line renderer in DoStart.
    /// </summary>
    [NonSerialized]
    private int loadedVisualSettingsRevisionIndex = -1;
    [NonSerialized]
    private CameraSequenceVisualSettings loadedVisualSettings;
    /// <summary>
    /// Indexed by the snapshot's camera sequence index; the snapshot handler grows it to the
    /// sequence count and never shrinks it, and a slot is null when no live sequence is bound
    /// there.
    /// </summary>
    private CameraSequenceExecuter[] cameraSequenceExecuterPerSequenceIndex = new CameraSequenceExecuter[1];
    private IDatabase<CameraSequenceDefinition> cameraSequenceDatabase;
    /// <summary>
    /// While true, OnUpdate returns at once, so the playing sequence and the start scan both pause.
    /// </summary>
    private bool waitingForFullScreenVideoHide;
    private IInputService inputService;
    private ISessionService sessionService;
    private Cyrotor.Mercury.Session.Session session;
    private Transform cameraTransform;

    public event Action OnCameraSequenceStart;

    public event Action OnCameraSequenceEnd;

    public Transform CameraTransform => this.cameraTransform;

    public WorldSpaceLinesWithSteps LinesAdder => this.worldSpaceLinesWithSteps;

    /// <summary>
    /// Returns null until DoStart has loaded the settings asset.
    /// </summary>
    public PresentationCameraSequenceController.CameraSequenceLineStyle[] CameraSequenceLineStyleLineStyles => !((UnityEngine.Object) this.loadedVisualSettings != (UnityEngine.Object) null) ? (PresentationCameraSequenceController.CameraSequenceLineStyle[]) null : this.loadedVisualSettings.CameraSequenceLineStyles;

    /// <summary>
    /// Uses immediate-mode GUILayout, so callers must invoke it from Unity's OnGUI pass; it also
    /// shows the playing executer's own debug output.
    /// </summary>
    public void OnDraw()
    {
      if (this.currentPlayingSequence < 0)
      {
        GUILayout.Label("No camera sequence is playing");
      }
      else
      {
        GUILayout.Label(string.Format("Camera sequence #{0} is playing", (object) this.currentPlayingSequence));
        this.cameraSequenceExecuterPerSequenceIndex[this.currentPlayingSequence].OnDraw();
      }
    }

    /// <summary>
    /// Returns the first style whose LineType matches, or -1 if none matches or the array is null.
    /// Because DoStart copies the styles in the same order, the result is also the style index in
    /// the line renderer. For example, if the matching entry sits at position 2, the result is 2
    /// and the renderer's style 2 is that entry's LineStyle. The settings must already be loaded.
    /// </summary>
    public int GetLineStyleIndex(
      PresentationCameraSequenceController.CameraSequenceLineType cameraSequenceLineType)
    {
      int length = this.loadedVisualSettings.CameraSequenceLineStyles != null ? this.loadedVisualSettings.CameraSequenceLineStyles.Length : 0;
      for (int index = 0; index < length; ++index)
      {
        if (this.loadedVisualSettings.CameraSequenceLineStyles[index].LineType == cameraSequenceLineType)
          return index;
      }
      return -1;
    }

    /// <summary>
    /// Each dependency is polled once per frame by yield return null until it exists, and the steps
    /// run in order because later steps read earlier results.
    /// </summary>
    public override IEnumerator DoStart()
    {
      this.OnPresentationControllerStarting();
      Presentation.PresentationCameraSequenceController = this;
      CameraGraphicService instance;
      for (instance = RenderContextAccess.GetInstance<CameraGraphicService>(0); (UnityEngine.Object) instance == (UnityEngine.Object) null; instance = RenderContextAccess.GetInstance<CameraGraphicService>(0))
        yield return (object) null;
      this.cameraTransform = instance.Camera.transform;
      for (this.inputService = Services.GetService<IInputService>(); this.inputService == null; this.inputService = Services.GetService<IInputService>())
        yield return (object) null;
      for (this.sessionService = Services.GetService<ISessionService>(); this.sessionService == null; this.sessionService = Services.GetService<ISessionService>())
        yield return (object) null;
      this.session = this.sessionService.Session as Cyrotor.Mercury.Session.Session;
      this.loadedVisualSettings = AssetDatabase.TryLoadAsset<CameraSequenceVisualSettings>(this.visualSettings, (CameraSequenceVisualSettings) null);
      while ((UnityEngine.Object) this.loadedVisualSettings == (UnityEngine.Object) null)
      {
        // The error is logged again on every retry frame while WarnAboutFailedDependencies is
        // positive.
        if (RenderContextAccess.WarnAboutFailedDependencies > 0)
          Diagnostics.LogError(string.Format("Could not load CameraSequenceVisualSettings asset with guid [{0}]", (object) this.visualSettings));
        // Waits one frame and tries the load again; the code after this reads
        // loadedVisualSettings.
        yield return (object) null;
        this.loadedVisualSettings = AssetDatabase.TryLoadAsset<CameraSequenceVisualSettings>(this.visualSettings, (CameraSequenceVisualSettings) null);
      }
      this.worldSpaceLinesWithSteps = new WorldSpaceLinesWithSteps();
      // Styles are loaded only after the renderer reports that its dependencies are resolved.
      while (!this.worldSpaceLinesWithSteps.DependenciesResolved())
        yield return (object) null;
      // Only LineStyle is copied from each entry, and the order is kept so that GetLineStyleIndex
      // results line up with the renderer's style indices.
      int length = this.loadedVisualSettings.CameraSequenceLineStyles != null ? this.loadedVisualSettings.CameraSequenceLineStyles.Length : 0;
      WorldSpaceLineRenderer.Style[] lineStyles = new WorldSpaceLineRenderer.Style[length];
      for (int index = 0; index < length; ++index)
        lineStyles[index] = this.loadedVisualSettings.CameraSequenceLineStyles[index].LineStyle;
      this.worldSpaceLinesWithSteps.Load(lineStyles, this.loadedVisualSettings.ShowAnimationDuration, this.loadedVisualSettings.HideAnimationDuration);
      this.worldSpaceLinesWithSteps.Curve = this.loadedVisualSettings.Curve;
      this.worldSpaceLinesWithSteps.CurveSubdivision = this.loadedVisualSettings.CurveSubdivision;
      this.loadedVisualSettingsRevisionIndex = this.loadedVisualSettings.RevisionIndex;
      this.cameraSequenceDatabase = Databases.GetDatabase<CameraSequenceDefinition>(false);
      // Subscribes and reports Started only once the camera, services, settings and database exist.
      Snapshots.CameraSequenceSnapshot.PresentationDataChanged += new Action(this.CameraSequenceSnapshot_PresentationDataChanged);
      this.OnPresentationControllerStarted();
    }

    /// <summary>
    /// Completes in one step, with no waits. The static reference and the snapshot subscription go
    /// first so that no further data changes reach this controller, and then the line renderer is
    /// unloaded. The executers are left in place.
    /// </summary>
    public override IEnumerator DoShutdown()
    {
      Presentation.PresentationCameraSequenceController = (PresentationCameraSequenceController) null;
      Snapshots.CameraSequenceSnapshot.PresentationDataChanged -= new Action(this.CameraSequenceSnapshot_PresentationDataChanged);
      this.inputService = (IInputService) null;
      WorldSpaceLinesWithSteps worldSpaceLinesWithSteps = this.worldSpaceLinesWithSteps;
      if (worldSpaceLinesWithSteps != null)
        worldSpaceLinesWithSteps.Unload();
      this.worldSpaceLinesWithSteps = (WorldSpaceLinesWithSteps) null;
      this.OnPresentationControllerShutdown();
      yield break;
    }

    public void StartWaitingForFullScreenVideoHide() => this.waitingForFullScreenVideoHide = true;

    public void OnFullScreenVideoHide() => this.waitingForFullScreenVideoHide = false;

    /// <summary>
    /// Counts only a Running executer, so a sequence chosen as current but still in Start state
    /// returns false.
    /// </summary>
    public bool IsSequenceInProgress() => this.currentPlayingSequence >= 0 && this.cameraSequenceExecuterPerSequenceIndex[this.currentPlayingSequence].State == CameraSequenceState.Running;

    public bool TryGetSequenceInProgress(out CameraSequenceExecuter sequence)
    {
      sequence = (CameraSequenceExecuter) null;
      if (this.currentPlayingSequence < 0)
        return false;
      CameraSequenceExecuter sequenceExecuter = this.cameraSequenceExecuterPerSequenceIndex[this.currentPlayingSequence];
      if (sequenceExecuter.State != CameraSequenceState.Running)
        return false;
      sequence = sequenceExecuter;
      return true;
    }

    /// <summary>
    /// True only while the current executer is Running and reports the scope as locked.
    /// </summary>
    public bool IsScopeLocked(CameraSequenceScopeType scopeType)
    {
      if (this.currentPlayingSequence < 0)
        return false;
      CameraSequenceExecuter sequenceExecuter = this.cameraSequenceExecuterPerSequenceIndex[this.currentPlayingSequence];
      if (sequenceExecuter.State != CameraSequenceState.Running || !sequenceExecuter.IsScopeLocked(scopeType))
        return false;
      return true;
    }

    /// <summary>
    /// Unlike the queries above, this forwards to the current executer whatever its state.
    /// </summary>
    public void RefreshTileInfoSelection(int[] positions, int positionsCount)
    {
      if (this.currentPlayingSequence < 0)
        return;
      this.cameraSequenceExecuterPerSequenceIndex[this.currentPlayingSequence].RefreshTileInfoSelection(positions, positionsCount);
    }

    /// <summary>
    /// Runs in two phases. First it advances the playing executer and handles skip input. Then, if
    /// nothing is playing, it looks for a sequence to start, so a new sequence can begin in the
    /// same frame the previous one ended.
    /// </summary>
    internal override void OnUpdate()
    {
      if (this.status != PresentationController.PresentationControllerStatusEnum.Started || this.waitingForFullScreenVideoHide)
        return;
      if (this.currentPlayingSequence >= 0)
      {
        CameraSequenceExecuter sequenceExecuter = this.cameraSequenceExecuterPerSequenceIndex[this.currentPlayingSequence];
        sequenceExecuter.ExecuteActions();
        this.CatchUserInteraction();
        // State None means the executer has finished or was stopped; the end event fires before
        // the index is cleared.
        if (sequenceExecuter.State == CameraSequenceState.None)
        {
          Action onCameraSequenceEnd = this.OnCameraSequenceEnd;
          if (onCameraSequenceEnd != null)
            onCameraSequenceEnd();
          this.currentPlayingSequence = -1;
        }
      }
      if (this.currentPlayingSequence >= 0)
        return;
      // The scan runs in index order, so the lowest index whose executer is bound and in the Start
      // state wins. For example, if slots 1 and 3 are both in Start, slot 1 plays and slot 3
      // waits.
      for (int index = 0; index < this.cameraSequenceExecuterPerSequenceIndex.Length; ++index)
      {
        CameraSequenceExecuter sequenceExecuter = this.cameraSequenceExecuterPerSequenceIndex[index];
        if (sequenceExecuter != null && sequenceExecuter.CameraSequenceIndex >= 0 && sequenceExecuter.State == CameraSequenceState.Start)
        {
          this.currentPlayingSequence = index;
          sequenceExecuter.ExecuteActions();
          Action onCameraSequenceStart = this.OnCameraSequenceStart;
          if (onCameraSequenceStart == null)
            break;
          onCameraSequenceStart();
          break;
        }
      }
    }

    /// <summary>
    /// Runs on every snapshot data change and compares each entry with its executer slot.
    /// </summary>
    private void CameraSequenceSnapshot_PresentationDataChanged()
    {
      CameraSequenceSnapshot.Data presentationData = Snapshots.CameraSequenceSnapshot.PresentationData;
      int length = presentationData.CameraSequences.Data.Length;
      // The array is resized so that every index in the snapshot has a slot.
      if (this.cameraSequenceExecuterPerSequenceIndex.Length < length)
        Array.Resize<CameraSequenceExecuter>(ref this.cameraSequenceExecuterPerSequenceIndex, length);
      for (int cameraSequenceIndex = 0; cameraSequenceIndex < length; ++cameraSequenceIndex)
      {
        ref CameraSequenceInfo cameraSequenceInfo = ref presentationData.CameraSequences.Data[cameraSequenceIndex];
        // A NuclearExplosion sequence is ignored when the session metadata flag HotJoin is true,
        // and its slot is left untouched.
        if (cameraSequenceInfo.CameraSequence == Interop.CameraSequenceType.NuclearExplosion && this.session.Metadata.GetMetadata<bool>("HotJoin"))
        {
          Diagnostics.LogWarning("Skip NuclearExplosion CameraSequence during HotJoin.");
        }
        else
        {
          CameraSequenceExecuter sequenceExecuter = this.cameraSequenceExecuterPerSequenceIndex[cameraSequenceIndex];
          // A negative pool index or the Released state tears the executer down. The current index
          // is reset first so that OnUpdate never reads the cleared slot.
          if (cameraSequenceInfo.PoolAllocationIndex < 0 || cameraSequenceInfo.State == Interop.CameraSequenceState.Released)
          {
            if (sequenceExecuter != null)
            {
              if (this.currentPlayingSequence == cameraSequenceIndex)
                this.currentPlayingSequence = -1;
              sequenceExecuter.UnBind();
              sequenceExecuter.Release();
              this.cameraSequenceExecuterPerSequenceIndex[cameraSequenceIndex] = (CameraSequenceExecuter) null;
            }
          }
          else if (sequenceExecuter == null || sequenceExecuter.CameraSequenceIndex != cameraSequenceIndex)
          {
            // A new or rebound executer is set up only for sequences with no empire, meaning a
            // negative index, or with the local empire's index. An executer already bound to this
            // index is not initialized again on later changes.
            if (cameraSequenceInfo.EmpireIndex < 0 || cameraSequenceInfo.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
            {
              if (sequenceExecuter == null)
              {
                sequenceExecuter = new CameraSequenceExecuter();
                this.cameraSequenceExecuterPerSequenceIndex[cameraSequenceIndex] = sequenceExecuter;
              }
              // The executer is bound to the index before Initialize, and the definition is looked
              // up by name in the database fetched in DoStart.
              sequenceExecuter.BindTo(cameraSequenceIndex);
              CameraSequenceDefinition definition = this.cameraSequenceDatabase.GetValue(cameraSequenceInfo.CameraSequenceName);
              sequenceExecuter.Initialize(definition, cameraSequenceInfo.PoolAllocationIndex);
              // The audio event fires once for each sequence that gets bound.
              Services.GetService<IAudioModulesService>().SendAudioEvent(AudioEvents.CameraSequenceStarted, (object) cameraSequenceInfo.CameraSequence);
              // If nothing is playing, the new sequence becomes current at once and the start
              // event fires here. Otherwise it waits for the OnUpdate scan.
              if (this.currentPlayingSequence < 0)
              {
                this.currentPlayingSequence = cameraSequenceIndex;
                Action onCameraSequenceStart = this.OnCameraSequenceStart;
                if (onCameraSequenceStart != null)
                  onCameraSequenceStart();
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Called only from OnUpdate while a sequence is current, so the slot it reads is set.
    /// </summary>
    private void CatchUserInteraction()
    {
      bool anyInputAction = Presentation.PresentationCameraController.IsAnyInputAction();
      // A squared magnitude above 0.01 means a wheel delta longer than 0.1.
      bool mouseWheelMoved = this.inputService.MouseWheel.sqrMagnitude > 0.01f;
      bool leftMouseButtonDown = this.inputService.GetMouseButtonDown(Cyrotor.Framework.Input.MouseButton.Left);
      bool rightMouseButtonDown = this.inputService.GetMouseButtonDown(Cyrotor.Framework.Input.MouseButton.Right);
      bool keyDown = this.inputService.GetKeyDown(KeyCode.Escape);
      // The non-short-circuit | evaluates all five input reads every call; any one of them counts
      // as a skip request.
      if (!(anyInputAction | mouseWheelMoved | leftMouseButtonDown | rightMouseButtonDown | keyDown))
        return;
      CameraSequenceExecuter sequenceExecuter = this.cameraSequenceExecuterPerSequenceIndex[this.currentPlayingSequence];
      // Input is ignored for an executer that is not skippable.
      if (!sequenceExecuter.IsSkippable)
        return;
      sequenceExecuter.StopActions();
      if (Presentation.PresentationCameraController.IsFocusing())
        Presentation.PresentationCameraController.StopFocusing();
      // The snapshot entry is read at the executer's bound index, and only an EndTurn sequence
      // re-enables the end game screen after a skip.
      if (Snapshots.CameraSequenceSnapshot.PresentationData.CameraSequences.Data[sequenceExecuter.CameraSequenceIndex].CameraSequence != Interop.CameraSequenceType.EndTurn)
        return;
      InGameFullscreenGroup.AllowEndGameScreen();
    }

    /// <summary>
    /// One entry of the settings' CameraSequenceLineStyles. LineType is the key searched by
    /// GetLineStyleIndex, and LineStyle is the value copied into the renderer.
    /// </summary>
    [Serializable]
    public struct CameraSequenceLineStyle
    {
      public PresentationCameraSequenceController.CameraSequenceLineType LineType;
      public WorldSpaceLineRenderer.Style LineStyle;
      public float LineCurve;
    }

    public enum CameraSequenceLineType
    {
      NuclearStrikeTrajectory,
    }
  }
}

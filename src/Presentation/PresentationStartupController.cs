/*
 * Drives the opening sequence of a game's presentation. DoStart registers the controller on
 * Presentation, and DoShutdown removes it. SetPresentationStartupFlag accumulates readiness bits;
 * when both Presentation and UI are set, it locks the loading screen, tells the sandbox the
 * presentation started and frames the camera on the local empire. A later sandbox change to a
 * turn, scenario-edition or game-over state unlocks the screen and either plays an intro video or
 * calls OnGameStarted directly. When the video ends, OnGameStarted also runs, zooming the camera
 * in, refreshing visibility and sending the game-started audio event.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;
using Cyrotor.Mercury.Audio;
using Cyrotor.Mercury.Data.Scenario;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI;
using Cyrotor.UI;
using Cyrotor.Wwise;
using Cyrotor.Wwise.Audio;
using System;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
  public class PresentationStartupController : PresentationController
  {
    /// <summary>
    /// Bits are set independently, and startup proceeds once both are present.
    /// </summary>
    [Flags]
    public enum PresentationStartupFlags
    {
      None = 0,
      Presentation = 1,
      UI = 2,
      All = Presentation | UI,
    }

    /// <summary>
    /// Time value for the final camera zoom; the starting zoom is applied with 0.
    /// </summary>
    public float FocusTimeMultiplier = 0.2f;
    public float EndingFocusZoomValue = 0.1f;
    public float StartingFocusZoomValue = 0.3f;
    /// <summary>
    /// Passed as the screen position to both focus calls.
    /// </summary>
    public Vector2 FocusPosInScreen01 = new Vector2(0.5f, 0.5f);

    /// <summary>
    /// Set to true only in OnGameStarted.
    /// </summary>
    [NonSerialized]
    public bool AllowVisibilityUpdate;
    /// <summary>
    /// Set last in OnGameStarted, after the camera, visibility and audio steps.
    /// </summary>
    [NonSerialized]
    public bool IsGameStarted;
    private static string era0IntroVideoPath = "EraTransition_ToEra0.webm";
    /// <summary>
    /// Chosen when all flags are set and reused for the final zoom in OnGameStarted.
    /// </summary>
    private Mercury.WorldPosition worldPositionToFocus;
    private PresentationStartupController.PresentationStartupFlags startupFlags;
    private static StaticString narratorIntroSentence = new StaticString("FirstTurnStarted");

    public override System.Collections.IEnumerator DoStart()
    {
      this.OnPresentationControllerStarting();
      // Registered between the starting and started notifications.
      Presentation.PresentationStartupController = this;
      this.OnPresentationControllerStarted();
      yield return null;
    }

    public override System.Collections.IEnumerator DoShutdown()
    {
      Presentation.PresentationStartupController = null;
      this.OnPresentationControllerShutdown();
      yield break;
    }

    /// <summary>
    /// Flags accumulate by OR, so Presentation and UI may arrive in either order; the setup below
    /// runs when the result equals All.
    /// </summary>
    public void SetPresentationStartupFlag(
      PresentationStartupController.PresentationStartupFlags flag)
    {
      this.startupFlags |= flag;
      if (this.startupFlags != PresentationStartupController.PresentationStartupFlags.All)
        return;
      // Subscribes before the instruction is sent; the handler unsubscribes itself once one of its
      // accepted states appears.
      Mercury.Interop.Snapshots.SandboxSnapshot.PresentationDataChanged += new Action(this.SandboxSnapshot_PresentationDataChanged);
      // This lock key is released by the matching Unlock in the handler.
      LoadingScreen.Lock("Presentation.WaitingBeginTurn");
      this.SendPresentationStartedInstruction();
      this.worldPositionToFocus = this.GetPositionToFocus();
      // Applies the starting zoom with a time value of 0.
      Presentation.PresentationCameraController.FocusCameraAt(this.worldPositionToFocus, this.FocusPosInScreen01, this.StartingFocusZoomValue, 0.0f);
    }

    private void SandboxSnapshot_PresentationDataChanged()
    {
      // Any other sandbox state is ignored, and the handler stays subscribed.
      if (Mercury.Interop.Snapshots.SandboxSnapshot.PresentationData.CurrentSandboxStateName != "SandboxState_TurnBegin"
        && Mercury.Interop.Snapshots.SandboxSnapshot.PresentationData.CurrentSandboxStateName != "SandboxState_TurnMain"
        && Mercury.Interop.Snapshots.SandboxSnapshot.PresentationData.CurrentSandboxStateName != "SandboxState_ScenarioEditionBegin"
        && Mercury.Interop.Snapshots.SandboxSnapshot.PresentationData.CurrentSandboxStateName != "SandboxState_ScenarioEditionMain"
        && Mercury.Interop.Snapshots.SandboxSnapshot.PresentationData.CurrentSandboxStateName != "SandboxState_GameOver")
      {
        return;
      }
      LoadingScreen.Unlock("Presentation.WaitingBeginTurn");
      Mercury.Interop.Snapshots.SandboxSnapshot.PresentationDataChanged -= new Action(this.SandboxSnapshot_PresentationDataChanged);
      // An empty result skips the video and starts the game at once.
      string introVideoToPlay = this.GetIntroVideoToPlay();
      if (!string.IsNullOrEmpty(introVideoToPlay))
      {
        // A second lock, released by IntroVideoStarted.
        LoadingScreen.Lock("Presentation.WaitingIntroVideo");
        FullScreenVideoWindow.Play(introVideoToPlay, true, new Action(this.IntroVideoStarted), new Action(this.IntroVideoEnded));
      }
      else
        this.OnGameStarted();
    }

    /// <summary>
    /// Picks the tile to frame: the local empire's capital; failing that, its first settlement with
    /// Empire status; failing that, its first army with a non-zero entity GUID; otherwise
    /// WorldPosition.Invalid.
    /// </summary>
    private Mercury.WorldPosition GetPositionToFocus()
    {
      GameSnapshot.Data presentationData = Mercury.Interop.Snapshots.GameSnapshot.PresentationData;
      byte empireIndex = presentationData.LocalEmpireInfo.EmpireIndex;
      SettlementInfo[] settlementInfos = (SettlementInfo[]) presentationData.SettlementInfo;
      for (int index = 0; index < settlementInfos.Length; index++)
      {
        ref SettlementInfo settlementInfo = ref settlementInfos[index];
        if (settlementInfo.EmpireIndex == empireIndex && settlementInfo.IsCapital)
          return new Mercury.WorldPosition(settlementInfo.TileIndex);
      }
      for (int index = 0; index < settlementInfos.Length; index++)
      {
        ref SettlementInfo settlementInfo = ref settlementInfos[index];
        if (settlementInfo.EmpireIndex == empireIndex && settlementInfo.SettlementStatus == Mercury.Data.Simulation.SettlementStatuses.Empire)
          return new Mercury.WorldPosition(settlementInfo.TileIndex);
      }
      ArmyInfo[] armyInfos = (ArmyInfo[]) presentationData.ArmyInfo;
      for (int index = 0; index < armyInfos.Length; index++)
      {
        ref ArmyInfo armyInfo = ref armyInfos[index];
        if (armyInfo.SimulationEntityGUID != Mercury.Simulation.SimulationEntityGUID.Zero && armyInfo.EmpireIndex == empireIndex)
          return new Mercury.WorldPosition(armyInfo.TileIndex);
      }
      return Mercury.WorldPosition.Invalid;
    }

    private string GetIntroVideoToPlay()
    {
      // isNewGame is true when no save descriptor is present, which is taken as a new game. A missing
      // service also yields true.
      bool isNewGame = Cyrotor.Framework.Services.GetService<IGameSerializationService>()?.GameSaveDescriptor == null;
      GameScenarioDefinition definition = Cyrotor.Framework.Services.GetService<IGameScenarioService>()?.GameScenarioDefinition;
      // With a scenario definition, its IntroVideoRestriction decides, and a non-empty override
      // path replaces the era 0 video.
      if (definition != null)
      {
        switch (definition.IntroVideoRestriction)
        {
          case GameScenarioDefinition.IntroVideoRestrictions.NoIntro:
            return string.Empty;
          case GameScenarioDefinition.IntroVideoRestrictions.OnlyOnNewGameAndPlayerFirstEra:
            if (!isNewGame)
              return string.Empty;
            if (!string.IsNullOrEmpty(definition.OverrideIntroVideoWith))
              return definition.OverrideIntroVideoWith;
            return PresentationStartupController.era0IntroVideoPath;
          case GameScenarioDefinition.IntroVideoRestrictions.Always:
            if (!string.IsNullOrEmpty(definition.OverrideIntroVideoWith))
              return definition.OverrideIntroVideoWith;
            return PresentationStartupController.era0IntroVideoPath;
          default:
            // Restriction values outside the three handled ones throw.
            throw new ArgumentOutOfRangeException();
        }
      }
      else
      {
        // Without a definition, only a new game whose local empire is in era 0 gets the era 0
        // video.
        if (!isNewGame)
          return string.Empty;
        if (Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EraIndex == 0)
          return PresentationStartupController.era0IntroVideoPath;
      }
      return string.Empty;
    }

    private void IntroVideoStarted()
    {
      // A callback arriving after the presentation has stopped does nothing.
      if (!Presentation.IsPresentationRunning)
        return;
      LoadingScreen.Unlock("Presentation.WaitingIntroVideo");
    }

    private void IntroVideoEnded()
    {
      if (!Presentation.IsPresentationRunning)
        return;
      // The narrator line is read only after a video, not when the game starts without one.
      Presentation.PresentationNarratorController.TryReadSimpleNarratorSentence(PresentationStartupController.narratorIntroSentence);
      this.OnGameStarted();
    }

    private void OnGameStarted()
    {
      this.AllowVisibilityUpdate = true;
      // Zooms to EndingFocusZoomValue on the position chosen at startup.
      Presentation.PresentationCameraController.FocusCameraAt(this.worldPositionToFocus, this.FocusPosInScreen01, this.EndingFocusZoomValue, this.FocusTimeMultiplier);
      Presentation.PresentationVisibilityController.RefreshVisibility();
      Cyrotor.Framework.Services.GetService<IAudioModulesService>().SendAudioEvent(AudioEvents.GameStarted);
      this.IsGameStarted = true;
    }

    private void SendPresentationStartedInstruction()
    {
      // Sent as a local message through the networking service.
      LocalMessage message = new SandboxControlMessage(new PresentationStartedInstruction());
      Cyrotor.Framework.Services.GetService<INetworkingService>().CreateMessageSender().SendLocalMessage(message);
    }
  }
}

/*
 * Draws a scrollable overlay that lists the participants of a battle. Awake builds a GUIStyle from
 * a background texture set in the inspector. Each draw tints the window and checks that both the
 * cursor controller and the battle report controller are running. It then takes a battle GUID from
 * a BattleReportCursor or a BattleUnitCursor. With a GUID, it draws contenders, participants and
 * units, with buttons that refresh visibility, centre the camera or post a deployment order.
 * Without one, it lists each known battle by GUID only. A bitmask field keeps, between frames,
 * which contenders' spoils sections are unfolded.
 */
using System;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay {
  using Presentation = Cyrotor.Mercury.Presentation.Presentation;

  public class FloatingWindow_BattleParticipants : FloatingWindow, IPopupWindowWithAdjustableWindowHeight {
    protected override void Awake() {
      base.Awake();
      // Copies GUIStyle.none, so setting the background below does not change the shared none
      // style.
      this.guiStyle = new GUIStyle(GUIStyle.none);
      this.guiStyle.normal.background = this.background;
    }

    protected override void OnDrawWindowClientArea(int instanceId) {
      // The old background colour is saved and put back at the end. No branch returns early, so
      // the restore and EndVertical always run.
      Color backgroundColor = GUI.backgroundColor;
      GUI.backgroundColor = this.backgroundColor;
      GUILayout.BeginVertical(string.Empty, this.guiStyle, new GUILayoutOption[]
      {
                GUILayout.ExpandWidth(true)
      });
      // Both controllers must exist, have started and not have shut down, because each is read
      // below.
      if (Presentation.PresentationCursorController != null && Presentation.PresentationCursorController.HasBeenStarted &&
          !Presentation.PresentationCursorController.HasBeenShutdown &&
          Presentation.PresentationBattleReportController != null &&
          Presentation.PresentationBattleReportController.HasBeenStarted &&
          !Presentation.PresentationBattleReportController.HasBeenShutdown) {
        Cyrotor.Mercury.Presentation.Cursor currentCursor = Presentation.PresentationCursorController.CurrentCursor;
        if (currentCursor != null) {
          SimulationEntityGUID battleGUID = SimulationEntityGUID.Zero;
          bool battleGUIDIsSet = false;
          // Only these two cursor types carry a BattleGuid. Any other cursor leaves
          // battleGUIDIsSet false and falls through to the list of all battles.
          if (currentCursor is BattleReportCursor) {
            battleGUID = (currentCursor as BattleReportCursor).BattleGuid;
            battleGUIDIsSet = true;
          } else if (currentCursor is BattleUnitCursor) {
            battleGUID = (currentCursor as BattleUnitCursor).BattleGuid;
            battleGUIDIsSet = true;
          }

          // The scroll position is kept in a field, so the view keeps its offset from one frame to
          // the next.
          this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition, new GUILayoutOption[]
          {
                        GUILayout.MinHeight(200f)
          });
          if (battleGUIDIsSet) {
            this.DrawBattleParticipants(battleGUID);
          } else if (Presentation.PresentationBattleReportController.Battles == null) {
            GUILayout.Label("Waiting for the presentation battle controller to be started...", Array.Empty<GUILayoutOption>());
          } else {
            GUILayout.Label("Select a battle to see Full Battle Participants.", Array.Empty<GUILayoutOption>());
            foreach (PresentationBattle presentationBattle in Presentation.PresentationBattleReportController.Battles)
            {
              battleGUID = presentationBattle.BattleGuid;
              // Passing false means each battle draws only its header label, with no contender
              // details.
              this.DrawBattleParticipants(battleGUID, false);
            }
          }

          // This must pair with BeginScrollView. Every branch above reaches this line.
          GUILayout.EndScrollView();
          GUILayout.Space(10f);
        } else {
          GUILayout.Label("Invalid Cursor.", Array.Empty<GUILayoutOption>());
        }
      } else {
        GUILayout.Label("Waiting for the presentation cursor controller to be started...", Array.Empty<GUILayoutOption>());
      }

      GUILayout.EndVertical();
      GUI.backgroundColor = backgroundColor;
    }

    /// <summary>
    /// Always draws the battle label first. A missing battle adds "Invalid PresentationBattle".
    /// With fullDraw false, a found battle stops after the label.
    /// </summary>
    private void DrawBattleParticipants(SimulationEntityGUID battleGUID, bool fullDraw = true) {
      PresentationBattle battle = Presentation.PresentationBattleReportController.GetBattle(battleGUID);
      GUILayout.Label("Battle " + battleGUID, "PopupWindow.MonospacedLabel", Array.Empty<GUILayoutOption>());
      if (battle != null) {
        if (!fullDraw) {
          return;
        }

        for (int contenderIndex = 0; contenderIndex < battle.Contenders.Length; contenderIndex++) {
          // Takes the contender by reference from the backing Data array, with the loop bounded by
          // Contenders.Length.
          ref PresentationBattleContender contender = ref battle.Contenders.Data[contenderIndex];
          GUILayout.Label($"Contender[{contenderIndex}] of Empire#{contender.EmpireIndex} with Role {contender.Role}.", Array.Empty<GUILayoutOption>());
          // These defaults show when the contender snapshot is disabled or has not refreshed yet.
          // For example, before the first refresh the label reads "0 deployed Unit this round for
          // a maximum of -1".
          int empireUnitCount = 0;
          int empireMaxUnitCount = -1;

          if (Snapshots.BattleContenderSnapshot.Enabled &&
              Snapshots.BattleContenderSnapshot.HasBeenRefreshedSinceStarted)
          {
            Snapshots.BattleContenderSnapshot.PresentationData.TryGetContenderDeployedUnitCountThisRound(
              contender.EmpireIndex, 
              ref empireUnitCount, 
              ref empireMaxUnitCount);
          }

          GUILayout.Label($"{empireUnitCount} deployed Unit this round for a maximum of {empireMaxUnitCount}.", Array.Empty<GUILayoutOption>());
          GUILayout.Label(contender.ForceAIControl ? "Using forced AI control" : "Not using forced AI control", Array.Empty<GUILayoutOption>());

          int participantsCount = contender.Participants.Count;
          int unitCount = contender.Units.Count;
          _ = Snapshots.GameSnapshot.PresentationData.EmpireInfo[contender.EmpireIndex].ArmyReinforcementCap;
          GUILayout.Label($"{participantsCount} Participants, {unitCount} Units.",
                          Array.Empty<GUILayoutOption>());

          for (int participantIndex = 0; participantIndex < contender.Participants.Count; participantIndex++) {
            // UnitsGuids and BattleReportUnitInfos below are indexed with the same index, so
            // BattleReportUnitInfos must be at least as long as UnitsGuids.
            ref ParticipantInfo particpantInfo = ref contender.Participants[participantIndex].ParticipantInfo;
            int participantUnitCount = particpantInfo.UnitsGuids.Length;
            WorldPosition tileIndexWP = new WorldPosition(particpantInfo.TileIndex);

            GUILayout.Label($"    Participant[{participantIndex}] at {tileIndexWP}({particpantInfo.TileIndex}) from Entity#{particpantInfo.ParticipantGUID} : ", Array.Empty<GUILayoutOption>());
            GUILayout.Label($"    Role {particpantInfo.ParticipantRole} with {participantUnitCount} Units.",
                            Array.Empty<GUILayoutOption>());

            GUILayout.BeginHorizontal();
            GUILayout.Label("    ");
            if (GUILayout.Button("RefreshVisibility", "PopupWindow.Button")) {
              // The participant GUID is cast to ulong to look up its army. Visibility is refreshed
              // only when an army is found.
              var participantArmy = Presentation.PresentationEntityFactoryController.GetArmy((ulong)particpantInfo.ParticipantGUID);
              if (participantArmy != null) {
                participantArmy.UpdatePawnsVisibility();
              }
            }

            if (GUILayout.Button("Locate", "PopupWindow.Button")) {
              // Moves the camera to the participant's tile, not to the tile of any single unit.
              Presentation.PresentationCameraController.CenterCameraAt(particpantInfo.TileIndex);
            }

            GUILayout.EndHorizontal();

            for (int unitInfoIndex = 0; unitInfoIndex < participantUnitCount; unitInfoIndex++) {
              SimulationEntityGUID unitGuid = particpantInfo.UnitsGuids[unitInfoIndex];
              SimulationEntityGUID battleUnitGuid = particpantInfo.BattleReportUnitInfos[unitInfoIndex].BattleUnitGuid;
              BattleUnitState battleUnitState = particpantInfo.BattleReportUnitInfos[unitInfoIndex].BattleUnitState;
              int lockedByBattleOrderIndex = particpantInfo.BattleReportUnitInfos[unitInfoIndex].LockedByBattleOrderIndex;
              WorldPosition battleUnitTileIndexWP = particpantInfo.BattleReportUnitInfos[unitInfoIndex].WorldPosition;
              GUILayout.Label($"      Unit[{unitInfoIndex}] UnitGUID#{unitGuid} BattleUnitGUID#{battleUnitGuid} at {battleUnitTileIndexWP}({battleUnitTileIndexWP.ToTileIndex()}) State={battleUnitState} LockedByBattleOrderIndex={lockedByBattleOrderIndex}.", Array.Empty<GUILayoutOption>());
              
              // The refresh and deploy buttons appear only when the presentation battle knows this
              // battle unit.
              if (battle.TryGetBattleUnit(battleUnitGuid, out PresentationBattleUnit battleUnit)) {
                GUILayout.BeginHorizontal();
                GUILayout.Label("    ");
                if (GUILayout.Button("RefreshVisibility", "PopupWindow.Button")) {
                  battleUnit.UpdatePawnsVisibility();
                }

                if (GUILayout.Button("Deploy", "PopupWindow.Button")) {
                  // Sends the sandbox an order to confirm deployment of this battle unit in the
                  // battle being drawn.
                  SandboxManager.PostOrder(new OrderBattleUnitConfirmDeployment(
                    battleGUID, 
                    battleUnitGuid));
                }

                GUILayout.EndHorizontal();
              }
            }
          }

          using (new GUILayout.VerticalScope("Box", Array.Empty<GUILayoutOption>()))
          {
            // Each contender gets one bit; for example, contender 2 gets mask 4. The state is
            // keyed only by contender index, so the same bit applies in every battle. In C# a uint
            // shift count is taken mod 32, so contender 32 would share bit 1 with contender 0.
            uint battleIndexMask = 1U << contenderIndex;
            bool unfolded = ((unfoldedSpoils & battleIndexMask) != 0);
            // A button styled as a label acts as the fold header. The arrow shows the state from
            // before this frame's click.
            if (GUILayout.Button((unfolded ? "▼ Spoils of War" : "► Spoils of War"), GUI.skin.label))
            {
              // Clicking clears the bit if it is set and sets it if it is clear. For example,
              // 0b101 with contender 2 clicked becomes 0b001.
              this.unfoldedSpoils = unfolded ? (unfoldedSpoils & ~battleIndexMask) : (unfoldedSpoils | battleIndexMask);
            }
            if (unfolded)
            {
              GUILayout.Label(string.Format("Money->{0}", contender.BattleSpoils.Money), Array.Empty<GUILayoutOption>());
              GUILayout.Label(string.Format("Fame->{0}", contender.BattleSpoils.Fame), Array.Empty<GUILayoutOption>());
              GUILayout.Label(string.Format("Science->{0}", contender.BattleSpoils.Science), Array.Empty<GUILayoutOption>());
              GUILayout.Label(string.Format("Food->{0}", contender.BattleSpoils.Food), Array.Empty<GUILayoutOption>());
            }
          }
        }
      } else {
        GUILayout.Label("Invalid PresentationBattle.", Array.Empty<GUILayoutOption>());
      }
    }

    /// <summary>
    /// Bitmask of the contender indices whose spoils sections are unfolded.
    /// </summary>
    private uint unfoldedSpoils;

    /// <summary>
    /// Set in the inspector; Awake uses it as the normal background of guiStyle.
    /// </summary>
    [SerializeField] private Texture2D background;

    /// <summary>
    /// Applied as GUI.backgroundColor while the window draws, then the previous colour is restored.
    /// </summary>
    [SerializeField] private Color backgroundColor = Color.black;

    private Vector2 scrollPosition;

    private GUIStyle guiStyle;
  }
}

/*
 * Shows, for the battle picked with the battle-report cursor, the army and air external supports
 * held in the BattleExternalSupportSnapshot, and lets the user switch the cursor to one of those
 * supports. Each draw first checks, in order, that the sandbox has started, that the cursor
 * controller is running and that the current cursor is a BattleReportCursor. If any check fails it
 * shows a waiting or prompt message and stops. It then draws a header row, then one count row with
 * a toggle for each kind of support. When a toggle is on, DisplayExternalSupportInfo lists that
 * kind's entries. The two toggle fields keep their state between frames.
 */
using System;
using Cyrotor;
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay {
  using Presentation = Cyrotor.Mercury.Presentation.Presentation;

  public class FloatingWindow_BattleExternalSupport : FloatingWindow, IPopupWindowWithAdjustableWindowHeight {
    protected override void OnDrawWindowClientArea(int instanceId) {
      // Resets the tint and background colour left by earlier GUI code, so this window draws
      // untinted.
      GUI.color = Color.white;
      GUI.backgroundColor = Color.white;
      using (new GUILayout.VerticalScope("Widget.ClientArea", new GUILayoutOption[]
             {
                 GUILayout.ExpandWidth(true)
             })) {
        // Each early return leaves from inside the using block, so the vertical scope is still
        // closed by its Dispose and the layout stays balanced.
        if (!SandboxManager.IsStarted) {
          GUILayout.Label("Waiting for the sandbox to start.", Array.Empty<GUILayoutOption>());
          return;
        }

        // The cursor controller must exist, must have started and must not have shut down before
        // CurrentCursor is read.
        if (!(Presentation.PresentationCursorController != null) ||
            !Presentation.PresentationCursorController.HasBeenStarted ||
            Presentation.PresentationCursorController.HasBeenShutdown) {
          GUILayout.Label("Waiting for the cursor controller to start.", Array.Empty<GUILayoutOption>());
          return;
        }

        SimulationEntityGUID battleGUID = SimulationEntityGUID.Zero;
        // Only a BattleReportCursor gives the battle GUID used here. Any other cursor shows the
        // prompt and ends the draw.
        if (Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor battleReportCursor) {
          battleGUID = battleReportCursor.BattleGuid;
        } else {
          GUILayout.Label("Please select a battle to display the external supports.", Array.Empty<GUILayoutOption>());
          return;
        }

        // The battle found here only supplies the AttackerPosition shown in the header row.
        Presentation.PresentationBattleReportController.TryGetBattle(battleGUID, out PresentationBattle battle);
        using (new GUILayout.HorizontalScope(Array.Empty<GUILayoutOption>())) {
          GUILayout.Label("Battle", "PopupWindow.Grid+Header", new GUILayoutOption[]
          {
                                GUILayout.Width(96f)
          });
          GUILayout.Label(battleGUID.ToString(), "PopupWindow.Grid", new GUILayoutOption[]
          {
                                GUILayout.Width(32f)
          });
          GUILayout.Space(10f);
          GUILayout.Label("at", "PopupWindow.Grid", new GUILayoutOption[]
          {
                                GUILayout.Width(40f)
          });
          GUILayout.Label(battle.AttackerPosition.ToString(), "PopupWindow.Grid", new GUILayoutOption[]
          {
                                GUILayout.Width(50f)
          });
        }

        // The snapshot data is read once per draw, and both the army section and the squadron
        // section use it.
        BattleExternalSupportSnapshot.Data presentationData =
            Snapshots.BattleExternalSupportSnapshot.PresentationData;
        using (new GUILayout.HorizontalScope(Array.Empty<GUILayoutOption>())) {
          GUILayout.Label("Army count", "PopupWindow.Grid+Header", new GUILayoutOption[]
          {
                                GUILayout.Width(96f)
          });
          GUILayout.Label(presentationData.ArmySupportCount.ToString(), "PopupWindow.Grid", new GUILayoutOption[]
          {
                                GUILayout.Width(32f)
          });
          GUILayout.FlexibleSpace();
          // The toggle is greyed out when there are no army supports. The &= clears an open toggle
          // once the count reaches zero. For example, if the count goes from 3 to 0, moreArmyInfo
          // becomes false, so the list starts folded when supports come back.
          GUI.enabled = presentationData.ArmySupportCount > 0;
          this.moreArmyInfo &= GUI.enabled;
          this.moreArmyInfo = GUILayout.Toggle(this.moreArmyInfo, this.moreArmyInfo ? "Less army info" : "More army info",
                                               "PopupWindow.Button", Array.Empty<GUILayoutOption>());
          // Turns controls back on, so later widgets are not left greyed out.
          GUI.enabled = true;
        }

        if (this.moreArmyInfo) {
          // Only the first ArmySupportCount entries are drawn, not the whole length of the array.
          this.DisplayExternalSupportInfo(presentationData.ArmySupports, presentationData.ArmySupportCount);
        }

        GUILayout.Space(10f);
        using (new GUILayout.HorizontalScope(Array.Empty<GUILayoutOption>())) {
          GUILayout.Label("Squadron count", "PopupWindow.Grid+Header", new GUILayoutOption[]
          {
                                GUILayout.Width(96f)
          });
          GUILayout.Label(presentationData.AirSupportCount.ToString(), "PopupWindow.Grid", new GUILayoutOption[]
          {
                                GUILayout.Width(32f)
          });
          GUILayout.FlexibleSpace();
          // Works the same way as the army toggle: it is disabled at zero squadrons and an open
          // list is forced closed.
          GUI.enabled = presentationData.AirSupportCount > 0;
          this.moreSquadronInfo &= GUI.enabled;
          this.moreSquadronInfo = GUILayout.Toggle(this.moreSquadronInfo,
                                                   this.moreSquadronInfo ? "Less Squandron info" : "More Squandron info",
                                                   "PopupWindow.Button", Array.Empty<GUILayoutOption>());
          GUI.enabled = true;
        }

        if (this.moreSquadronInfo) {
          this.DisplayExternalSupportInfo(presentationData.AirSupports, presentationData.AirSupportCount);
        }
      }
    }

    /// <summary>
    /// For each of the first supportCount entries, draws one row with the entity GUID and tile
    /// position, then one row each for the bombard, air-strike and missile actions. Each action row
    /// has a cursor button and that action's failure flags. supportCount must not be larger than
    /// supports.Length, or indexing throws.
    /// </summary>
    private void DisplayExternalSupportInfo(BattleExternalSupport[] supports, int supportCount) {
      for (int i = 0; i < supportCount; i++) {
        BattleExternalSupport support = supports[i];
        using (new GUILayout.HorizontalScope(Array.Empty<GUILayoutOption>())) {
          GUILayout.Label("Entity ", "PopupWindow.Grid+Header", new GUILayoutOption[]
          {
                                GUILayout.Width(96f)
          });
          GUILayout.Label(support.EntityGuid.ToString(), "PopupWindow.Grid", new GUILayoutOption[]
          {
                                GUILayout.Width(32f)
          });
          GUILayout.Space(10f);
          GUILayout.Label("at", "PopupWindow.Grid+Header", new GUILayoutOption[]
          {
                                GUILayout.Width(40f)
          });
          // The support's tile index is turned into a WorldPosition only so it can be shown.
          GUILayout.Label(new WorldPosition(support.TileIndex).ToString(), "PopupWindow.Grid", new GUILayoutOption[]
          {
                                GUILayout.Width(50f)
          });
        }

        using (new GUILayout.HorizontalScope(Array.Empty<GUILayoutOption>())) {
          GUILayout.Space(10f);
          // The button can only be clicked when this action IsValid. The failure flags are still
          // shown either way.
          GUI.enabled = support.BombardAction.IsValid;
          if (GUILayout.Button("Bombard cursor", Array.Empty<GUILayoutOption>())) {
            // The snapshot is read again at click time. The cursor gets the snapshot's battle GUID
            // together with the support's entity GUID, cast to SimulationEntityGUID.
            BattleExternalSupportSnapshot.Data presentationData =
                Snapshots.BattleExternalSupportSnapshot.PresentationData;
            Presentation.PresentationCursorController.ChangeToBattleReportExternalSupportCursor(
                                           presentationData.BattleGuid, (SimulationEntityGUID)support.EntityGuid);
          }

          // Turns controls back on before the failure label, so that label never draws greyed out.
          GUI.enabled = true;
          GUILayout.Space(10f);
          GUILayout.Label("Failures", "PopupWindow.Grid+Header", new GUILayoutOption[]
          {
                                GUILayout.Width(96f)
          });
          GUILayout.Label(support.BombardAction.FailureFlags.ToString(), "PopupWindow.Grid", Array.Empty<GUILayoutOption>());
        }

        using (new GUILayout.HorizontalScope(Array.Empty<GUILayoutOption>())) {
          GUILayout.Space(10f);
          // The air-strike button is enabled from its own action's IsValid and otherwise works
          // like the bombard row.
          GUI.enabled = support.AirStrikeAction.IsValid;
          if (GUILayout.Button("AirStrike cursor", Array.Empty<GUILayoutOption>())) {
            BattleExternalSupportSnapshot.Data presentationData =
                Snapshots.BattleExternalSupportSnapshot.PresentationData;
            Presentation.PresentationCursorController.ChangeToBattleReportExternalSupportCursor(
                                           presentationData.BattleGuid, (SimulationEntityGUID)support.EntityGuid);
          }

          GUI.enabled = true;
          GUILayout.Space(10f);
          GUILayout.Label("Failures", "PopupWindow.Grid+Header", new GUILayoutOption[]
          {
                                GUILayout.Width(96f)
          });
          GUILayout.Label(support.AirStrikeAction.FailureFlags.ToString(), "PopupWindow.Grid", Array.Empty<GUILayoutOption>());
        }

        using (new GUILayout.HorizontalScope(Array.Empty<GUILayoutOption>())) {
          GUILayout.Space(10f);
          // The missile button is enabled from its own action's IsValid and otherwise works like
          // the bombard row.
          GUI.enabled = support.MissileStrikeAction.IsValid;
          if (GUILayout.Button("Missile cursor", Array.Empty<GUILayoutOption>())) {
            BattleExternalSupportSnapshot.Data presentationData =
                Snapshots.BattleExternalSupportSnapshot.PresentationData;
            Presentation.PresentationCursorController.ChangeToBattleReportExternalSupportCursor(
                                           presentationData.BattleGuid, (SimulationEntityGUID)support.EntityGuid);
          }

          GUI.enabled = true;
          GUILayout.Space(10f);
          GUILayout.Label("Failures", "PopupWindow.Grid+Header", new GUILayoutOption[]
          {
                                GUILayout.Width(96f)
          });
          GUILayout.Label(support.MissileStrikeAction.FailureFlags.ToString(), "PopupWindow.Grid", Array.Empty<GUILayoutOption>());
        }
      }
    }

    /// <summary>
    /// Keeps, between frames, whether the army support list is expanded.
    /// </summary>
    private bool moreArmyInfo;

    /// <summary>
    /// Keeps, between frames, whether the squadron support list is expanded.
    /// </summary>
    private bool moreSquadronInfo;
  }
}

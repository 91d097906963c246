using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Options;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using System.Collections.Generic;
using Cyrotor.Mercury.Simulation;


namespace Cyrotor.Mercury.UI
{
  public static class PresentationBattleExtension
  {
    /// <summary>
    /// A battle contains 2 sides, the local player can be either on the left or the right side of the screen depending whether he is attacking or defending.
    /// Returns the left side role type.
    /// </summary>
    public static BattleGroupRoleType GetLeftSideRole(this PresentationBattle presentationBattle)
    {
      // When the local empire fights in this battle, its own role is always shown on the left.
      BattleGroupRoleType sideRole = presentationBattle.GetRoleFor(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
      if (sideRole != BattleGroupRoleType.None)
      {
        return sideRole;
      }

      // Only the attacker's modifiers are checked for the allied-history centre flag; the
      // defender's are ignored.
      bool iAmInAlliedHistoryInTheCenter = (presentationBattle.Attacker.Modifiers & BattleGroupModifiers.AlliedHistoryBattleCenter) > 0;
      if (iAmInAlliedHistoryInTheCenter)
      {
        //As the spectator, we want the attacker on the right side, like in the timeline, it'll be similar through all the game.
        return BattleGroupRoleType.Defender;
      }
      else
      {
        return BattleGroupRoleType.Attacker;
      }
    }

    /// <summary>
    /// A battle contains 2 sides, the local player can be either on the left or the right side of the screen depending whether he is attacking or defending.
    /// Returns the right side role type.
    /// </summary>
    public static BattleGroupRoleType GetRightSideRole(this PresentationBattle presentationBattle)
    {
      // Must mirror GetLeftSideRole so the two sides never get the same role.
      BattleGroupRoleType sideRole = presentationBattle.GetRoleFor(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
      if (sideRole == BattleGroupRoleType.Attacker)
      {
        return BattleGroupRoleType.Defender;
      }
      else if (sideRole == BattleGroupRoleType.Defender)
      {
        return BattleGroupRoleType.Attacker;
      }

      // Keep this check identical to the one in GetLeftSideRole, or both sides could resolve to
      // the same role.
      bool iAmInAlliedHistoryInTheCenter = (presentationBattle.Attacker.Modifiers & BattleGroupModifiers.AlliedHistoryBattleCenter) > 0;
      if (iAmInAlliedHistoryInTheCenter)
      {
        //As the spectator, we want the attacker on the right side, like in the timeline, it'll be similar through all the game.
        return BattleGroupRoleType.Attacker;
      }
      else
      {
        return BattleGroupRoleType.Defender;
      }
    }

    /// <summary>
    /// Returns -1 and logs an error for any role other than Attacker or Defender, such as None.
    /// </summary>
    public static int GetRoleLeaderEmpireIndex(this PresentationBattle presentationBattle, BattleGroupRoleType roleType)
    {
      switch (roleType)
      {
        case BattleGroupRoleType.Attacker:
          return presentationBattle.Attacker.LeaderEmpireIndex;

        case BattleGroupRoleType.Defender:
          return presentationBattle.Defender.LeaderEmpireIndex;
      }

      Diagnostics.LogError($"Invalid Role {roleType}");
      return -1;
    }

    public static UITexture GetLeftEmpireIcon(this PresentationBattle presentationBattle)
    {
      return presentationBattle.GetRoleMainIcon(presentationBattle.GetLeftSideRole());
    }

    public static UITexture GetRightEmpireIcon(this PresentationBattle presentationBattle)
    {
      return presentationBattle.GetRoleMainIcon(presentationBattle.GetRightSideRole());
    }

    /// <summary>
    /// Any role other than Attacker, including None, falls through to the defender's data.
    /// </summary>
    public static UITexture GetRoleMainIcon(this PresentationBattle presentationBattle, BattleGroupRoleType battleGroupRoleType)
    {
      int empireIndex;
      ArmyFlags armyFlags;
      if (battleGroupRoleType == BattleGroupRoleType.Attacker)
      {
        empireIndex = presentationBattle.Attacker.LeaderEmpireIndex;
        armyFlags = presentationBattle.Attacker.ArmyFlags;
      }
      else
      {
        empireIndex = presentationBattle.Defender.LeaderEmpireIndex;
        armyFlags = presentationBattle.Defender.ArmyFlags;
      }

      // Lesser empires have no empire icon, so their army flags pick an animal icon instead.
      if (Utils.GameUtils.IsLesserEmpire(empireIndex))
      {
        return Utils.GameUtils.MilitaryForce.GetAnimalIcon(armyFlags);
      }

      return Utils.GameUtils.GetEmpireIcon(empireIndex);
    }

    /// <summary>
    /// True only during a contender round, when the cursor holds a local unit and hovers a unit of
    /// another empire.
    /// </summary>
    public static bool HasFriendlySelectedAndEnemyHoveredForPreview(this PresentationBattle presentationBattle)
    {
      if (presentationBattle == null || presentationBattle.CurrentBattleState != PresentationBattleStatus.ContenderRound)
      {
        return false;
      }

      BattleUnitCursor currentCursor = Presentation.Presentation.PresentationCursorController.CurrentCursor as BattleUnitCursor;
      if (currentCursor == null || currentCursor.BattleUnit == null || currentCursor.HoveredTarget == null)
      {
        return false;
      }

      byte localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

      return localEmpireIndex == currentCursor.BattleUnit.EmpireIndex && localEmpireIndex != currentCursor.HoveredTarget.EmpireIndex;
    }

    /// <summary>
    /// Fill both side with the attacker and defender participants. <br/>
    /// From the battle window the attacker can either be on the left or the right side, this is the same for the defender. <br/>
    /// The warmonger can play emotes on both sides, so we split the attacker/defender participants based of the current left/right role.
    /// </summary>
    public static void FillSideParticipants(this PresentationBattle presentationBattle,
      List<PresentationParticipant> leftSideParticipants, List<PresentationParticipant> rightSideParticipants)
    {
      // Both roles are taken from the same local empire index, so the two lists are filled from
      // opposite roles.
      BattleGroupRoleType leftSideRole = presentationBattle.GetLeftSideRole();
      BattleGroupRoleType rightSideRole = presentationBattle.GetRightSideRole();

      // The lists are appended to, not cleared, so callers must clear them before refilling.
      presentationBattle.FillParticipantsForRole(leftSideRole, leftSideParticipants);
      presentationBattle.FillParticipantsForRole(rightSideRole, rightSideParticipants);
    }

    /// <summary>
    /// Several contenders can share a role, and their participants are all gathered into one list.
    /// </summary>
    private static void FillParticipantsForRole(this PresentationBattle presentationBattle, BattleGroupRoleType armyRole, List<PresentationParticipant> presentationParticipants)
    {
      for (int contenderIndex = 0, contendersCount = presentationBattle.Contenders.Length; contenderIndex < contendersCount; contenderIndex++)
      {
        ref PresentationBattleContender battleContender = ref presentationBattle.Contenders.Data[contenderIndex];
        if (battleContender.Role == armyRole)
        {
          List<PresentationParticipant> contenderParticipants = battleContender.Participants;
          for (int participantIndex = 0, participantsCount = contenderParticipants.Count; participantIndex < participantsCount; participantIndex++)
          {
            PresentationParticipant participant = contenderParticipants[participantIndex];
            // Participants that are null or have no battle report unit infos are skipped, so they
            // never reach a side list.
            var isValidForBattleReport = participant != null && participant.ParticipantInfo.BattleReportUnitInfos != null &&
                   participant.ParticipantInfo.BattleReportUnitInfos.Length > 0;
            if (isValidForBattleReport)
            {
              presentationParticipants.Add(contenderParticipants[participantIndex]);
            }
          }
        }
      }
    }
  }
}

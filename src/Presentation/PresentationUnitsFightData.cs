/*
 * Shared state of one animated fight between an attacker and a defender battle unit: the pawn
 * pairs, the kill quotas on each side, available pawns, alive counts, fights in progress and
 * attack trajectories. The constructor seeds the remaining quotas from the initial ones and the
 * alive counts from each unit's pawns. It also sets ChainedChoreographyCompatibility to a side
 * when the quotas are lopsided. Callers read one side's view by role with GetData or
 * GetEnemyInfos, change it, and write it back through SetData with the same role. Release drops
 * the main references, and Dump writes the state as text.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PresentationUnitsFightData
  {
        public PresentationUnitsFightData(PresentationBattleUnit attackerBattleUnit, PresentationBattleUnit defenderBattleUnit, List<PawnPair> pawnPairs, int attackerPawnsToKill, int defenderPawnsToKill, List<PresentationPawn> attackerAvailablePawns, List<PresentationPawn> defenderAvailablePawns)
      {
      this.AttackerBattleUnit = attackerBattleUnit;
      this.DefenderBattleUnit = defenderBattleUnit;
      this.PawnPairs = pawnPairs;
      this.AttackerPawnsToKillInitial = attackerPawnsToKill;
      this.AttackersToKillRemaining = attackerPawnsToKill;
      this.DefenderPawnsToKillInitial = defenderPawnsToKill;
      this.DefendersToKillRemaining = defenderPawnsToKill;
      this.AttackerAvailablePawns = attackerAvailablePawns;
      this.DefenderAvailablePawns = defenderAvailablePawns;
      // Alive counts start at each unit's whole pawn count, while the to-kill quotas come from the
      // caller, so the two can differ.
      this.AttackersAliveCount = attackerBattleUnit.PresentationUnit.Pawns.Count;
      this.DefendersAliveCount = defenderBattleUnit.PresentationUnit.Pawns.Count;
      this.IsAttackerRanged = attackerBattleUnit.IsRangedUnit();
      // The attacker's pawn count is used only as the initial capacity of these collections.
      this.DeadlyFightsInProgress = new List<PawnPair>(this.AttackersAliveCount);
      this.FightsInProgress = new List<PawnPair>(this.AttackersAliveCount);
      this.FillerAttackers = new List<PresentationPawn>(this.AttackersAliveCount);
      this.BreachPointsByTime = new Dictionary<Vector2Int, byte>();
      this.AttackTrajectoryInfosByDefender = new Dictionary<PresentationPawn, List<AttackTrajectoryInfo>>(this.DefendersAliveCount);
      this.AttackTrajectoryByAttacker = new Dictionary<PresentationPawn, List<Vector3>>(this.AttackersAliveCount);
      this.ChainedChoreographyPawns = new Dictionary<PresentationPawn, List<PresentationPawn>>(this.AttackersAliveCount);
      // A side is marked when the other side must lose more than 2.5 times as many pawns, and more
      // than two. Defenders 2 and attackers 6 gives 5 < 6, so Defender. Attackers 1 and defenders
      // 3 gives 2.5 < 3, so Attacker.
      if ((float)defenderPawnsToKill * 2.5f < (float)attackerPawnsToKill && attackerPawnsToKill > 2)
      {
        this.ChainedChoreographyCompatibility = ChoreographyRoleType.Defender;
        return;
      }
      // If neither test holds, the field keeps its default value.
      if ((float)attackerPawnsToKill * 2.5f < (float)defenderPawnsToKill && defenderPawnsToKill > 2)
      {
        this.ChainedChoreographyCompatibility = ChoreographyRoleType.Attacker;
      }
    }

    public PresentationBattleUnit AttackerBattleUnit;

    public PresentationBattleUnit DefenderBattleUnit;

    public List<PawnPair> PawnPairs;

    /// <summary>
    /// Initial quotas stay unchanged; the Remaining fields are the ones SetData updates.
    /// </summary>
    public int AttackerPawnsToKillInitial;

    public int DefenderPawnsToKillInitial;

    public int AttackersToKillRemaining;

    public int DefendersToKillRemaining;

    public List<PawnPair> DeadlyFightsInProgress;

    public List<PawnPair> FightsInProgress;

    public List<PresentationPawn> AttackerAvailablePawns;

    public List<PresentationPawn> DefenderAvailablePawns;

    public int AttackersAliveCount;

    public int DefendersAliveCount;

    public List<PresentationPawn> FillerAttackers;

    public Dictionary<Vector2Int, byte> BreachPointsByTime;

    public Dictionary<PresentationPawn, List<AttackTrajectoryInfo>> AttackTrajectoryInfosByDefender;

    public Dictionary<PresentationPawn, List<Vector3>> AttackTrajectoryByAttacker;

    public ChoreographyRoleType ChainedChoreographyCompatibility;

    public Dictionary<PresentationPawn, List<PresentationPawn>> ChainedChoreographyPawns;

    public bool HasAttackerReturnStarted;

    public PresentationUnit UnitToFaceByAttackerPostAttack;

    public bool IsAttackerRanged;

    public bool HasUISynchronizationPointBeenReached;
    /// <summary>
    /// GetAttackTrajectoryInfo, IsAnyFightInProgressWithCompletePair and Dump read the collections
    /// nulled here, so call them before Release.
    /// </summary>
    public void Release()
    {
      this.AttackerBattleUnit = null;
      this.DefenderBattleUnit = null;
      this.PawnPairs = null;
      this.AttackerAvailablePawns = null;
      this.DefenderAvailablePawns = null;
      this.BreachPointsByTime = null;
      this.AttackTrajectoryInfosByDefender = null;
      this.AttackTrajectoryByAttacker = null;
      this.FillerAttackers = null;
      this.DeadlyFightsInProgress = null;
      this.FightsInProgress = null;
    }

    public void GetEnemyInfos(PresentationPawn pawn, ChoreographyRoleType pawnRole, out int enemiesToKillRemaining, out List<PresentationPawn> enemiesAvailable, out int enemiesAliveCount)
    {
      // An Attacker role reads the defender side as enemies; any other role reads the attacker
      // side.
      if (pawnRole == ChoreographyRoleType.Attacker)
      {
        enemiesToKillRemaining = this.DefendersToKillRemaining;
        enemiesAvailable = this.DefenderAvailablePawns;
        enemiesAliveCount = this.DefendersAliveCount;
        return;
      }
      enemiesToKillRemaining = this.AttackersToKillRemaining;
      enemiesAvailable = this.AttackerAvailablePawns;
      enemiesAliveCount = this.AttackersAliveCount;
    }

    public void GetEnemyInfos(PresentationPawn pawn, out int enemiesToKillRemaining, out List<PresentationPawn> enemiesAvailable, out int enemiesAliveCount)
    {
      // Uses the pawn's own ChoreographyRole as the role.
      this.GetEnemyInfos(pawn, pawn.ChoreographyRole, out enemiesToKillRemaining, out enemiesAvailable, out enemiesAliveCount);
    }

    public void GetData(PresentationPawn pawn, ChoreographyRoleType pawnRole, out int enemyPawnsToKillRemaining, out List<PresentationPawn> enemyAvailablePawns, out int enemiesAliveCount, out int alliesToKillRemaining, out List<PresentationPawn> allyAvailablePawns, out int alliesAliveCount)
    {
      // Enemy values come from the opposite side and ally values from the pawn's own side. This
      // mirrors SetData, so its outputs can be fed back after changes.
      if (pawnRole == ChoreographyRoleType.Attacker)
      {
        enemyPawnsToKillRemaining = this.DefendersToKillRemaining;
        enemyAvailablePawns = this.DefenderAvailablePawns;
        alliesToKillRemaining = this.AttackersToKillRemaining;
        allyAvailablePawns = this.AttackerAvailablePawns;
        alliesAliveCount = this.AttackersAliveCount;
        enemiesAliveCount = this.DefendersAliveCount;
        return;
      }
      enemyPawnsToKillRemaining = this.AttackersToKillRemaining;
      enemyAvailablePawns = this.AttackerAvailablePawns;
      alliesToKillRemaining = this.DefendersToKillRemaining;
      allyAvailablePawns = this.DefenderAvailablePawns;
      alliesAliveCount = this.DefendersAliveCount;
      enemiesAliveCount = this.AttackersAliveCount;
    }

    public void SetData(PresentationPawn pawn, ChoreographyRoleType pawnRole, int enemiesToKillRemaining, int enemiesAliveCount, int alliesToKillRemaining, int alliesAliveCount)
    {
      // Writes values back by role. For an Attacker role, enemiesToKillRemaining lowered from 3 to
      // 2 and enemiesAliveCount from 5 to 4 become DefendersToKillRemaining 2 and
      // DefendersAliveCount 4.
      if (pawnRole == ChoreographyRoleType.Attacker)
      {
        this.AttackersToKillRemaining = alliesToKillRemaining;
        this.DefendersToKillRemaining = enemiesToKillRemaining;
        this.AttackersAliveCount = alliesAliveCount;
        this.DefendersAliveCount = enemiesAliveCount;
        return;
      }
      this.AttackersToKillRemaining = enemiesToKillRemaining;
      this.DefendersToKillRemaining = alliesToKillRemaining;
      this.AttackersAliveCount = enemiesAliveCount;
      this.DefendersAliveCount = alliesAliveCount;
    }

    public AttackTrajectoryInfo GetAttackTrajectoryInfo(PawnPair pair)
    {
      List<AttackTrajectoryInfo> list;
      // Trajectories are grouped by defender pawn, and within the group the pair is matched by
      // reference rather than by equal contents. A different PawnPair object with the same pawns
      // is therefore not found, and the default value comes back.
      if (this.AttackTrajectoryInfosByDefender.TryGetValue(pair.DefenderPawn, out list))
      {
        for (int i = 0; i < list.Count; i++)
        {
          AttackTrajectoryInfo result = list[i];
          if (object.ReferenceEquals(result.Pair, pair))
          {
            return result;
          }
        }
      }
      return default(AttackTrajectoryInfo);
    }

    public bool IsAnyFightInProgressWithCompletePair(bool deadlyFightsOnly)
    {
      // Scans back to front and returns true at the first pair whose two pawns are both present
      // and not dead; an empty list gives false.
      List<PawnPair> list = deadlyFightsOnly ? this.DeadlyFightsInProgress : this.FightsInProgress;
      for (int i = list.Count - 1; i >= 0; i--)
      {
        PawnPair pawnPair = list[i];
        if (!(pawnPair.AttackerPawn == null) && !pawnPair.AttackerPawn.IsDead && !(pawnPair.DefenderPawn == null) && !pawnPair.DefenderPawn.IsDead)
        {
          return true;
        }
      }
      return false;
    }

    public void Dump(StringBuilder str)
    {
      // Units without a PresentationUnit are left out of the dump.
      if (this.AttackerBattleUnit != null && this.AttackerBattleUnit.PresentationUnit != null)
      {
        str.Append(string.Format("AttackerBattleUnit: {0}\n", this.AttackerBattleUnit));
      }
      if (this.DefenderBattleUnit != null && this.DefenderBattleUnit.PresentationUnit != null)
      {
        str.Append(string.Format("DefenderBattleUnit: {0}\n", this.DefenderBattleUnit));
      }
      str.Append(string.Format("AttackerPawnsToKillInitial: {0}\n", this.AttackerPawnsToKillInitial));
      str.Append(string.Format("DefenderPawnsToKillInitial: {0}\n", this.DefenderPawnsToKillInitial));
      str.Append(string.Format("AttackersToKillRemaining: {0}\n", this.AttackersToKillRemaining));
      str.Append(string.Format("DefendersToKillRemaining: {0}\n", this.DefendersToKillRemaining));
      str.Append(string.Format("AttackersAliveCount: {0}\n", this.AttackersAliveCount));
      str.Append(string.Format("DefendersAliveCount: {0}\n", this.DefendersAliveCount));
      // Null or dead pawns are skipped, but the printed indices are list positions, so gaps in the
      // numbers show which entries were skipped.
      for (int i = 0; i < this.AttackerAvailablePawns.Count; i++)
      {
        PresentationPawn presentationPawn = this.AttackerAvailablePawns[i];
        if (!(presentationPawn == null))
        {
          if (!presentationPawn.IsDead)
          {
            str.Append(string.Format("AttackerAvailablePawns {0}: {1}\n", i, presentationPawn));
          }
        }
      }
      for (int i = 0; i < this.DefenderAvailablePawns.Count; i++)
      {
        PresentationPawn presentationPawn = this.DefenderAvailablePawns[i];
        if (!(presentationPawn == null))
        {
          if (!presentationPawn.IsDead)
          {
            str.Append(string.Format("DefenderAvailablePawns {0}: {1}\n", i, presentationPawn));
          }
        }
      }
      for (int i = 0; i < this.PawnPairs.Count; i++)
      {
        PawnPair pawnPair = this.PawnPairs[i];
        // Pairs failing IsValid are skipped in the same way, here and in the two fight lists
        // below.
        if (pawnPair.IsValid())
        {
          str.Append(string.Format("Pair {0}: {1}\n", i, pawnPair));
        }
      }
      for (int i = 0; i < this.FightsInProgress.Count; i++)
      {
        PawnPair pawnPair = this.FightsInProgress[i];
        if (pawnPair.IsValid())
        {
          str.Append(string.Format("FightsInProgress - Pair {0}: {1}\n", i, pawnPair));
        }
      }
      for (int i = 0; i < this.DeadlyFightsInProgress.Count; i++)
      {
        PawnPair pawnPair = this.DeadlyFightsInProgress[i];
        if (pawnPair.IsValid())
        {
          str.Append(string.Format("DeadlyFightsInProgress - Pair {0}: {1}\n", i, pawnPair));
        }
      }
    }
  }
}

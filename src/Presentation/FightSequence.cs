/*
 * Mutable value type describing one fight step in a battle presentation: who attacks whom, how
 * many pawns each side loses, where a move-and-attack started, and a callback for when it
 * finishes. Three constructors cover an empty sequence tied only to a battle, a unit-versus-unit
 * attack, and an attack on a district position. Each of them sets every field, so a new sequence
 * is waiting to start, with no ended unit fights and no battle order index.
 */
namespace Cyrotor.Mercury.Presentation
{
    using System;

    public struct FightSequence
    {
        public ulong AttackerGUID;

        public PresentationBattleUnit AttackerBattleUnit;

        public int AttackerPawnsToKill;

        public PresentationBattleUnit DefenderBattleUnit;

        public int DefenderPawnsToKill;

        public WorldPosition TargetDistrictPosition;

        public bool IsMoveAndAttack;

        public WorldPosition FromPosition;

        public PresentationBattle Battle;

        public bool DefenderDoesNotRetaliate;

        public Action UponCompletion;

        public bool IsWaitingToStart;

        public int BattleUnitFightEndedCount;

        /// <summary>
        /// Every constructor sets this to -1, which lies outside any zero-based index.
        /// </summary>
        public int BattleOrderIndex;

        public FightSequence(PresentationBattle battle)
        {
            this.Battle = battle;
            this.AttackerGUID = 0uL;
            this.AttackerBattleUnit = null;
            this.AttackerPawnsToKill = 0;
            this.DefenderBattleUnit = null;
            this.DefenderPawnsToKill = 0;
            this.TargetDistrictPosition = WorldPosition.Invalid;
            this.IsMoveAndAttack = false;
            this.FromPosition = WorldPosition.Invalid;
            this.UponCompletion = null;
            this.DefenderDoesNotRetaliate = false;
            this.IsWaitingToStart = true;
            this.BattleUnitFightEndedCount = 0;
            this.BattleOrderIndex = -1;
        }

        public FightSequence(PresentationBattleUnit attackerBattleUnit, int attackerPawnsToKill, PresentationBattleUnit defenderBattleUnit, int defenderPawnsToKill, bool isMoveAndAttack, WorldPosition fromPosition, Action uponCompletion = null)
        {
            // attackerBattleUnit is dereferenced here, so this constructor needs a non-null
            // attacker.
            this.AttackerGUID = attackerBattleUnit.SimulationEntityGuid;
            this.AttackerBattleUnit = attackerBattleUnit;
            this.AttackerPawnsToKill = attackerPawnsToKill;
            this.Battle = this.AttackerBattleUnit?.PresentationBattle;
            this.DefenderBattleUnit = defenderBattleUnit;
            this.DefenderPawnsToKill = defenderPawnsToKill;
            this.IsMoveAndAttack = isMoveAndAttack;
            this.FromPosition = fromPosition;
            this.UponCompletion = uponCompletion;
            // A missing defender counts as able to retaliate, which leaves this flag false.
            this.DefenderDoesNotRetaliate = defenderBattleUnit != null && !defenderBattleUnit.CanRetaliate;
            this.IsWaitingToStart = true;
            this.BattleUnitFightEndedCount = 0;
            this.TargetDistrictPosition = WorldPosition.Invalid;
            this.BattleOrderIndex = -1;
        }

        /// <summary>
        /// Used for a district target instead of a unit target: there is no defender, and neither
        /// side has pawns to kill.
        /// </summary>
        public FightSequence(PresentationBattleUnit attackerBattleUnit, WorldPosition targetDistrictPosition)
        {
            this.AttackerGUID = attackerBattleUnit.SimulationEntityGuid;
            this.AttackerBattleUnit = attackerBattleUnit;
            this.TargetDistrictPosition = targetDistrictPosition;
            this.Battle = attackerBattleUnit.PresentationBattle;
            this.DefenderBattleUnit = null;
            this.AttackerPawnsToKill = 0;
            this.DefenderPawnsToKill = 0;
            this.IsMoveAndAttack = false;
            this.FromPosition = WorldPosition.Invalid;
            this.UponCompletion = null;
            this.DefenderDoesNotRetaliate = false;
            this.IsWaitingToStart = true;
            this.BattleUnitFightEndedCount = 0;
            this.BattleOrderIndex = -1;
        }

        /// <summary>
        /// Because this is a struct, these mutators change only the variable they are called on; a
        /// copy taken earlier keeps its old values.
        /// </summary>
        public void SetIsWaitingToStart(bool value)
        {
            this.IsWaitingToStart = value;
        }

        /// <summary>
        /// Counts unit fights reported as ended; nothing here caps it or compares it to a total.
        /// </summary>
        public void OnBattleUnitFightEnded()
        {
            this.BattleUnitFightEndedCount++;
        }
    }
}

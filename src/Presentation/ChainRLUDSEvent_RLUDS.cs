/*
 * Attack chain event that starts a whole melee exchange between the pawn pair through one
 * fight-start pawn action. The first scripted fight action decides which pawn opens the fight, and
 * the last one decides who dies. The action receives every target and fight action along with the
 * count to play. Registration of the fight and cleanup on completion come from the attack base.
 */
namespace Cyrotor.Mercury.Presentation
{
    public class ChainRLUDSEvent_RLUDS : ChainRLUDSEvent_Attack
    {
        protected PawnWithExtra[] targets;

        protected AnimationFightAction[] animationFightActions;

        /// <summary>
        /// Number of fights played. The code reads index fightsCount - 1 of both targets and
        /// animationFightActions, so it must be at least 1 and no larger than either array.
        /// </summary>
        protected int fightsCount;

        protected ChoreographyRoleType strikerUnitRole;

        public ChainRLUDSEvent_RLUDS(PresentationPawn pawn, float time, float expectedDuration,
            PawnWithExtra[] targets, PawnPair pair, AnimationFightAction[] animationFightActions, 
            int fightsCount, ChoreographyRoleType strikerUnitRole, PresentationUnitsFightData fightData) : base(pawn, time, expectedDuration, pair, fightData)
        {
            this.targets = targets;
            this.animationFightActions = animationFightActions;
            this.fightsCount = fightsCount;
            this.strikerUnitRole = strikerUnitRole;
        }

        public override bool Execute(UnitAction unitAction, int groupAction, ChainRLUDSEvent.EventComplete uponCompletion)
        {
            if (!base.Execute(unitAction, groupAction, uponCompletion))
            {
                return false;
            }

            AnimationFightAction animationFightAction = animationFightActions[0];
            AnimationFightAction lastFightAction = animationFightActions[fightsCount - 1];
            PresentationPawn attackerPawn = pair.AttackerPawn;
            PresentationPawn defenderPawn = pair.DefenderPawn;


            PresentationPawn pawn;

            // When both sides strike in the first fight, the event's own pawn starts the action.
            // Otherwise the single striker does, falling back to the defender whenever the
            // attacker is not marked as striker.
            if (animationFightAction.IsAttackerStriker && animationFightAction.IsDefenderStriker)
            {
                pawn = this.pawn;
            }
            else if (animationFightAction.IsAttackerStriker)
            {
                pawn = attackerPawn;
            }
            else
            {
                pawn = defenderPawn;
            }

            PawnAction pawnAction = unitAction.CreatePawnAction<PawnActionMeleeStartFight>(pawn, ActionScope.None,
                blockingAction: false, groupAction);
            // Death outcomes for the whole sequence are read only from the last fight action.
            var sequence = new PawnMeleeFightSequence(pair, lastFightAction.DoesAttackerDie,
                lastFightAction.DoesDefenderDie, false,
                true,
                fightData);

            pawnAction.SetPawnActionParameters(new PawnActionMeleeStartFightParameters(ref sequence, targets, fightsCount)
            {
                AnimationFightActions = animationFightActions,
                AllowTargetChargeAttack = true,
                ForbidRotationAnimation = true
            });
            SetPawnAction(pawnAction);
            return true;
        }

        public override string ToDebugString()
        {
            return string.Format("{0} {1} {2} ({3} sec)", Time, GetType().Name, targets.Length, expectedDuration);
        }
        
        /// <summary>
        /// The survivor handed to the base cleanup is the pawn of the last target played, at the
        /// same index as the last fight action.
        /// </summary>
        protected override PresentationPawn GetSurvivingPawn()
        {
            return targets[fightsCount - 1].Pawn;
        }
    }
}

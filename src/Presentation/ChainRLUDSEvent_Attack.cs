/*
 * Base for timed chain events that play a fight between a pawn pair, sharing one fight-data object
 * across events. A successful Execute adds the pair to both the fights-in-progress and
 * deadly-fights-in-progress sets. OnCompleted removes it from both, releases the pair from
 * choreography, and lets the subclass name a survivor to unlock and return to normal idle timing.
 */
namespace Cyrotor.Mercury.Presentation
{
    using UnityEngine;

    public abstract class ChainRLUDSEvent_Attack : ChainRLUDSEvent
    {
        protected PawnPair pair;

        protected PresentationUnitsFightData fightData;

        /// <summary>
        /// Returns the pawn that survives this attack.
        /// </summary>
        protected abstract PresentationPawn GetSurvivingPawn();

        protected ChainRLUDSEvent_Attack(PresentationPawn pawn, float time, float expectedDuration, PawnPair pair, PresentationUnitsFightData fightData) : base(pawn, time, expectedDuration)
        {
            this.pair = pair;
            this.fightData = fightData;
        }

        public override bool Execute(UnitAction unitAction, int groupAction, ChainRLUDSEvent.EventComplete uponCompletion)
        {
            if (!base.Execute(unitAction, groupAction, uponCompletion))
            {
                return false;
            }

            // The pair is registered only after the base Execute accepts the event, so a rejected
            // event never leaves the pair marked as fighting.
            fightData.FightsInProgress.Add(this.pair);
            fightData.DeadlyFightsInProgress.Add(this.pair);
            return true;
        }

        protected override void OnCompleted()
        {
            fightData.FightsInProgress.Remove(this.pair);
            fightData.DeadlyFightsInProgress.Remove(this.pair);
            this.pair.IsLockedByChoreography = false;
            // The survivor may be null, and then only the pair itself is unlocked.
            PresentationPawn survivor = GetSurvivingPawn();
            if (survivor != null)
            {
                survivor.IsLockedByChoreography = false;
                survivor.IdleAltFSM.SetTimerMultiplier(1f);
            }
            base.OnCompleted();
        }
    }
}

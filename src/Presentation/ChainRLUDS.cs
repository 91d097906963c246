/*
 * Provides a base for time-stamped pawn events that can be sorted by Time and report back when
 * their pawn action finishes. A subclass's Execute calls the base first, which checks that the
 * pawn is alive and stores the completion callback. The subclass then calls SetPawnAction, so the
 * action's completion reaches OnCompleted, which reports tardiness: actual lifetime minus expected
 * duration. AttackStateDurations only bundles two float arrays.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Presentation;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public struct AttackStateDurations
    {
        public float[] RLUDSStates;
        public float[] PreparedStates;

        public AttackStateDurations(float[] rludsStates, float[] preparedStates)
        {
            RLUDSStates = rludsStates;
            PreparedStates = preparedStates;
        }
    }

    public abstract class ChainRLUDSEvent
    {
        public delegate void EventComplete(ChainRLUDSEvent @event, float tardiness);

        /// <summary>
        /// Stored once, so every sort reuses one delegate instance instead of converting the method
        /// group on each call.
        /// </summary>
        public static readonly AllocFreeSorter.Compare<ChainRLUDSEvent> CompareDelegate = Compare;

        public float Time;
        public PawnAction PawnAction;

        protected PresentationPawn pawn;
        protected float expectedDuration;
        protected EventComplete uponCompletion;

        protected ChainRLUDSEvent(PresentationPawn pawn, float time, float expectedDuration)
        {
            this.pawn = pawn;
            this.Time = time;
            this.expectedDuration = expectedDuration;
        }

        public static int Compare(ChainRLUDSEvent x, ChainRLUDSEvent y)
        {
            // Sorts ascending by Time; equal times compare as 0, so their relative order is left
            // to the sorter.
            return x.Time.CompareTo(y.Time);
        }

        /// <summary>
        /// A missing or dead pawn still reports completion at once with zero tardiness and returns
        /// false, so the caller is not left waiting for a callback. Overrides should stop when the
        /// base returns false.
        /// </summary>
        public virtual bool Execute(UnitAction unitAction, int groupAction, EventComplete uponCompletion)
        {
            if (pawn == null || pawn.IsDead)
            {
                Diagnostics.LogWarning("{0} could not execute because the pawn is dead", this);
                if (uponCompletion != null)
                {
                    uponCompletion(this, 0f);
                }
                return false;
            }

            this.uponCompletion = uponCompletion;
            return true;
        }

        public virtual string ToDebugString()
        {
            return string.Format("{0} {1} {2} ({3} sec)", Time, this.GetType().Name, pawn, this.expectedDuration);
        }

        protected void SetPawnAction(PawnAction pawnAction)
        {
            this.PawnAction = pawnAction;
            // This replaces any UponCompletion already set on the action, so only OnCompleted
            // hears its end.
            this.PawnAction.UponCompletion = OnCompleted;
        }

        protected virtual void OnCompleted()
        {
            // Example: lifetime 1.3 s against an expected 1.0 s gives 0.3; a negative value means
            // the action ended early.
            float tardiness = PawnAction.Lifetime - expectedDuration;
            uponCompletion?.Invoke(this, tardiness);
        }
    }
}

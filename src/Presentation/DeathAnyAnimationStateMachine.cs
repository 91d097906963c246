/*
 * Plays a death animation through the simple state machine's steps plus a fifth step for
 * resurrection. Start stores wantResurrection, then delegates to the base Start. Once the base
 * start step passes, StepWaitingStart forces any sub pawn whose animator is heading to a non-death
 * state into a numbered death state and clears DeathAny. StepWaitingResurrection does nothing
 * unless resurrection was requested.
 */
using Cyrotor.Mercury.Data.World;

namespace Cyrotor.Mercury.Presentation
{
  public class DeathAnyAnimationStateMachine : SimpleAnimationStateMachine
  {
    private const string StateNameFormat = "Death {0}";
    protected static readonly DeathAnyAnimationStateMachine.Step[] StaticSteps = new DeathAnyAnimationStateMachine.Step[5]
    {
      new DeathAnyAnimationStateMachine.Step(AbstractAnimationStateMachine.StepWaitingDelay),
      new DeathAnyAnimationStateMachine.Step(StepWaitingStart),
      new DeathAnyAnimationStateMachine.Step(StepWaitingEnd),
      new DeathAnyAnimationStateMachine.Step(StepWaitingEndCompletion),
      new DeathAnyAnimationStateMachine.Step(StepWaitingResurrection)
    };
    private bool wantResurrection;

    public DeathAnyAnimationStateMachine(
      int variableID,
      VariableType variableType,
      AnimationIDsPair[] idPairs,
      PresentationPawn ownerPawn,
      PawnAnimationCapability requiredCapability,
      bool updateAfterDeath = false,
      bool stepWaitingEndAnySubPawn = false)
      : base(variableID, variableType, idPairs, ownerPawn, requiredCapability, updateAfterDeath, stepWaitingEndAnySubPawn)
    {
    }

    public bool Start(
      PresentationSubPawn[] subPawns,
      PawnActionComplete allStepsCompleted = null,
      bool delay = false,
      bool allowReset = false,
      float waitForEndStatePercentage = 0.0f,
      bool wantResurrection = false)
    {
      // Read by StepWaitingResurrection when the run reaches its last step.
      this.wantResurrection = wantResurrection;
      return base.Start(subPawns, allStepsCompleted, delay, allowReset, waitForEndStatePercentage);
    }

    protected static bool StepWaitingStart(DeathAnyAnimationStateMachine fsm, bool isFirstRun)
    {
      if (!SimpleAnimationStateMachine.StepWaitingStart((SimpleAnimationStateMachine) fsm, isFirstRun))
        return false;
      // Walks sub pawns from the last index down to 0.
      for (int subPawnsCount = fsm.subPawnsCount;
        --subPawnsCount >= 0;)
      {
        PawnAnimator pawnAnimator = fsm.subPawns[subPawnsCount].PawnAnimator;
        // Only animators with a pending transition toward a state not tagged as death are
        // redirected.
        if (pawnAnimator.HasNextState())
        {
          int nextStateTag = pawnAnimator.GetNextStateTag();
          int hash = AnimationVariableNames.TagDeath;
          if (nextStateTag != hash)
          {
            // The Choice integer picks the state name: for example, 2 gives "Death 2", cross-faded
            // over 0.25 on layer 0.
            int integer = (int) pawnAnimator.GetInteger(AnimationVariableNames.Choice);
            string fullName = string.Format(StateNameFormat, (object) integer.ToString());
            pawnAnimator.CrossFade(fullName, 0.25f, 0);
            pawnAnimator.SetBool(AnimationVariableNames.DeathAny, false);
          }
        }
      }
      return true;
    }

    /// <summary>
    /// On its first run this resets the DeathAny trigger and fires Resurrection. It then waits
    /// until all animators show the pawn's idle tag, resets Resurrection, and clears the flag so a
    /// later run does not resurrect again.
    /// </summary>
    protected static bool StepWaitingResurrection(DeathAnyAnimationStateMachine fsm, bool isFirstRun)
    {
      if (!fsm.wantResurrection)
        return true;
      if (isFirstRun)
      {
        fsm.SetAnimationValue(AnimationVariableNames.DeathAny, false, VariableType.Trigger, fsm.requiredCapability);
        fsm.SetAnimationValue(AnimationVariableNames.Resurrection, true, VariableType.Trigger, fsm.requiredCapability);
      }
      if (!fsm.AreAllAnimatorsOnState(fsm.ownerPawn.IdleTag, isFirstRun))
        return false;
      fsm.SetAnimationValue(AnimationVariableNames.Resurrection, false, VariableType.Trigger, fsm.requiredCapability);
      fsm.wantResurrection = false;
      return true;
    }

    protected override int GetStepCount() => DeathAnyAnimationStateMachine.StaticSteps.Length;

    protected override bool CallStep(int index, bool isFirstRun) => DeathAnyAnimationStateMachine.StaticSteps[index](this, isFirstRun);

    protected delegate bool Step(DeathAnyAnimationStateMachine fsm, bool isFirstRun);
  }
}

/*
 * Drives a pawn's attack animation through six static steps: an optional random delay, waiting for
 * a start state, setting animator variables, waiting for the loop state, counting loops, and
 * waiting for the ending state. Start picks prepared-loop mode when the
 * AnimationCapabilitiesAllFighters flags include PreparedAttackLoop, and simple one-shot mode
 * otherwise. It stores the loop count and flags in fields that the static steps read through their
 * fsm argument. IsInAttackIdle carries over between runs: a looped run that stays in idle sets it,
 * so the next Start skips waiting, and Stop clears it.
 */
using Cyrotor.Mercury.Data.World;

namespace Cyrotor.Mercury.Presentation
{
  public class AttackAnimationStateMachine : AbstractAnimationStateMachine
  {
    /// <summary>
    /// Set when a looped run ends in attack idle with doStayInIdleAfterLoops, or when Start is
    /// forced. While true, StepWaitingStart passes at once and StepSetInitialAnimationVariables
    /// skips raising SimpleAttack and PreparedAttack.
    /// </summary>
    public bool IsInAttackIdle;
    /// <summary>
    /// CallStep looks steps up by index in this array and GetStepCount returns its length, so
    /// reordering entries changes which step each index runs.
    /// </summary>
    protected static readonly AttackAnimationStateMachine.Step[] StaticSteps = new AttackAnimationStateMachine.Step[6]
    {
      new AttackAnimationStateMachine.Step(AbstractAnimationStateMachine.StepWaitingDelay),
      new AttackAnimationStateMachine.Step(StepWaitingStart),
      new AttackAnimationStateMachine.Step(StepSetInitialAnimationVariables),
      new AttackAnimationStateMachine.Step(StepWaitingInitialLoop),
      new AttackAnimationStateMachine.Step(StepAttackLoops),
      new AttackAnimationStateMachine.Step(StepWaitingEnd)
    };
    /// <summary>
    /// Invoked once per new loop in StepAttackLoops, or once at the end in simple mode.
    /// </summary>
    private PawnActionComplete attackStarted;
    private bool isSimpleAttack;
    private int wantedLoopCount;
    private bool doStayInIdleAfterLoops;
    private bool useAltAttack;
    /// <summary>
    /// Whole loops seen on the previous tick; reset to -1 so that loop 0 counts as new on its first
    /// observation.
    /// </summary>
    private float previousLoopCount;

    public AttackAnimationStateMachine(
      PresentationPawn ownerPawn,
      PawnAnimationCapability requiredCapability = (PawnAnimationCapability) 0,
      bool updateAfterDeath = false)
      : base(ownerPawn, requiredCapability, updateAfterDeath)
    {
    }

    /// <summary>
    /// Returns -1 and calls allStepsCompleted at once when there is nothing to play; otherwise
    /// returns StartFSM's result.
    /// </summary>
    public int Start(
      int loopCount,
      bool doStayInIdleAfterLoops,
      bool useAltAttack,
      bool useDelay,
      PawnActionComplete attackStarted,
      PawnActionComplete allStepsCompleted,
      bool forceIsInAttackIdle = false)
    {
      if (!this.ownerPawn.CanUsePreparedAttack())
      {
        Diagnostics.LogError(string.Format("'{0}' of definition '{1}' cannot use AttackAnimationStateMachine.", (object) this.ownerPawn, (object) this.ownerPawn.Definition.Name));
        if (allStepsCompleted != null)
          allStepsCompleted(this.ownerPawn);
        return -1;
      }
      // A zero-loop start only enters attack idle, so it is pointless when the pawn is already
      // there.
      if (loopCount == 0 && this.IsInAttackIdle)
      {
        if (allStepsCompleted != null)
          allStepsCompleted(this.ownerPawn);
        return -1;
      }
      this.wantedLoopCount = loopCount;
      this.doStayInIdleAfterLoops = doStayInIdleAfterLoops;
      this.useAltAttack = useAltAttack;
      this.attackStarted = attackStarted;
      if (forceIsInAttackIdle)
        this.IsInAttackIdle = true;
      // requiredCapability chosen here is passed by every later SetAnimationValue call, including
      // those in TeleportToAttackIdle and Stop.
      if ((this.ownerPawn.AnimationCapabilitiesAllFighters & PawnAnimationCapability.PreparedAttackLoop) != (PawnAnimationCapability) 0)
      {
        this.isSimpleAttack = false;
        this.requiredCapability = PawnAnimationCapability.PreparedAttackLoop;
      }
      else
      {
        // Simple mode has no idle to stay in, so zero loops means no animation.
        if (loopCount == 0)
        {
          if (allStepsCompleted != null)
            allStepsCompleted(this.ownerPawn);
          return -1;
        }
        // Simple attacks play once: for example, a loopCount of 3 logs an error and is clamped to
        // 1.
        if (loopCount > 1)
        {
          Diagnostics.LogError(string.Format("'{0}' is not compatible with multiple loops of Prepared Attacks", (object) this.ownerPawn));
          this.wantedLoopCount = 1;
        }
        this.isSimpleAttack = true;
        this.requiredCapability = PawnAnimationCapability.SimpleAttack;
      }
      this.delayDuration = useDelay ? this.ownerPawn.PresentationUnit.GetAnimationRandomDelay() : 0.0f;
      // Clears any running protect animation before the attack starts.
      this.ownerPawn.SetProtectAnimation(ProtectAnimationType.None);
      // The steps run on the fighter sub pawns only.
      return this.StartFSM(this.ownerPawn.FighterSubPawns, allStepsCompleted);
    }

    public void Start(
      int loopCount,
      bool doStayInIdleAfterLoops,
      bool useAltAttack,
      bool useDelay,
      bool forceIsInAttackIdle = false)
    {
      this.Start(loopCount, doStayInIdleAfterLoops, useAltAttack, useDelay, (PawnActionComplete) null, (PawnActionComplete) null, forceIsInAttackIdle);
    }

    /// <summary>
    /// Plays the prepared idle state directly, then starts a zero-loop run with forced idle so
    /// every step passes at once. Start must come before the SetAnimationValue calls, because it
    /// sets requiredCapability to PreparedAttackLoop, which those calls use.
    /// </summary>
    public void TeleportToAttackIdle(float blendDuration)
    {
      if ((this.ownerPawn.AnimationCapabilitiesAllFighters & PawnAnimationCapability.PreparedAttackLoop) == (PawnAnimationCapability) 0)
      {
        Diagnostics.LogError("StartTeleportToIdle cannot be called for pawns incompatible with PreparedAttackLoop: " + (object) this.ownerPawn);
      }
      else
      {
        if (this.IsInAttackIdle)
          return;
        this.ownerPawn.PlayAnimationState(AnimationVariableNames.PreparedAttackIdleState, blendDuration, PawnAnimationCapability.PreparedAttackLoop, true, this.ownerPawn.FighterSubPawns, this.ownerPawn.FighterSubPawnsCount);
        this.Start(0, true, false, false, true);
        this.SetAnimationValue(AnimationVariableNames.PreparedAttack, true, VariableType.Bool, this.requiredCapability);
        this.SetAnimationValue(AnimationVariableNames.PreparedAttackLoop, false, VariableType.Bool, this.requiredCapability);
        this.SetAnimationValue(AnimationVariableNames.SimpleAttack, false, VariableType.Bool, this.requiredCapability);
      }
    }

    /// <summary>
    /// Jumps every sub pawn, not just the fighters, into the simple attack state with no blend.
    /// </summary>
    public void TeleportToSimpleAttack() => this.ownerPawn.PlayAnimationState(AnimationVariableNames.SimpleAttackState, 0.0f, PawnAnimationCapability.SimpleAttack, true, this.ownerPawn.SubPawns, this.ownerPawn.SubPawnCount, true);

    public override void Stop()
    {
      // Dropping attackStarted here means a stopped run fires no further loop callbacks.
      this.IsInAttackIdle = false;
      this.attackStarted = (PawnActionComplete) null;
      this.SetAnimationValue(AnimationVariableNames.PreparedAttack, false, VariableType.Bool, this.requiredCapability);
      this.SetAnimationValue(AnimationVariableNames.PreparedAttackLoop, false, VariableType.Bool, this.requiredCapability);
      base.Stop();
    }

    /// <summary>
    /// Stops when in idle or running. Otherwise it stops only if the last Start had zero loops with
    /// stay-in-idle; after Clear, which zeroes both fields, it does nothing.
    /// </summary>
    public void StopAttackIdle()
    {
      if (this.IsInAttackIdle)
        this.Stop();
      else if (this.IsRunning)
      {
        this.Stop();
      }
      else
      {
        if (this.wantedLoopCount > 0 || !this.doStayInIdleAfterLoops)
          return;
        this.Stop();
      }
    }

    public override void Clear(bool clearDelegates = true)
    {
      // IsInAttackIdle and isSimpleAttack are left as they are.
      this.wantedLoopCount = 0;
      this.doStayInIdleAfterLoops = false;
      this.useAltAttack = false;
      this.attackStarted = (PawnActionComplete) null;
      base.Clear(clearDelegates);
    }

    /// <summary>
    /// In prepared mode the step passes if the pawn is already idle or any animator shows the
    /// attack-idle tag. Otherwise every sub pawn must sit on the pawn's idle tag if it has Idle
    /// capability, or on the Safe tag if it does not.
    /// </summary>
    protected static bool StepWaitingStart(AttackAnimationStateMachine fsm, bool isFirstRun)
    {
      if (!fsm.isSimpleAttack)
      {
        int tag = AnimationVariableNames.TagAttackIdle;
        if (fsm.IsInAttackIdle || fsm.IsAnyAnimatorOnState(tag, isFirstRun, TagMatchType.CurrentStateNoBlend))
          return true;
      }
      // Counts down from subPawnsCount - 1 to 0 and fails on the first sub pawn not yet in place.
      for (int subPawnsCount = fsm.subPawnsCount;
        --subPawnsCount >= 0;)
      {
        PresentationSubPawn subPawn = fsm.subPawns[subPawnsCount];
        int currentState = (subPawn.AnimationCapabilities & PawnAnimationCapability.Idle) != (PawnAnimationCapability) 0 ? fsm.ownerPawn.IdleTag : AnimationVariableNames.TagSafe;
        if (!PresentationPawn.DoesAnimatorHaveStateID(subPawn.PawnAnimator, currentState, TagMatchType.CurrentStateNoBlend))
          return false;
      }
      return true;
    }

    protected static bool StepSetInitialAnimationVariables(
      AttackAnimationStateMachine fsm,
      bool isFirstRun)
    {
      // Skipped in attack idle because these flags are already raised from the run that entered
      // it.
      if (!fsm.IsInAttackIdle)
      {
        fsm.SetAnimationValue(AnimationVariableNames.SimpleAttack, fsm.isSimpleAttack, VariableType.Bool, fsm.requiredCapability);
        fsm.SetAnimationValue(AnimationVariableNames.PreparedAttack, true, VariableType.Bool, fsm.requiredCapability);
      }
      if (!fsm.isSimpleAttack)
      {
        // With zero loops only PreparedAttack is raised, and PreparedAttackLoop stays off.
        if (fsm.wantedLoopCount > 0)
          fsm.SetAnimationValue(AnimationVariableNames.PreparedAttackLoop, true, VariableType.Bool, fsm.requiredCapability);
        fsm.previousLoopCount = -1f;
      }
      fsm.SetAnimationValue(AnimationVariableNames.SimpleAttackAlt, fsm.useAltAttack, VariableType.Bool, fsm.requiredCapability);
      return true;
    }

    /// <summary>
    /// Only the main sub pawn's current tag is checked; simple mode and zero-loop runs pass
    /// straight through.
    /// </summary>
    protected static bool StepWaitingInitialLoop(AttackAnimationStateMachine fsm, bool isFirstRun)
    {
      if (fsm.isSimpleAttack || fsm.wantedLoopCount == 0)
        return true;
      int currentState = AnimationVariableNames.TagAttackLoop;
      bool stepWaitingInitialLoop = fsm.ownerPawn.MainSubPawn.PawnAnimator.GetCurrentStateTagHash() == currentState;
      return stepWaitingInitialLoop;
    }

    /// <summary>
    /// Fires attackStarted each time the truncated normalized time increases. For example, with
    /// wantedLoopCount 3: at 0 it fires (3-0=3, continue), at 1 it fires (2, continue), and at 2 it
    /// fires and 3-2=1 ≤ 1 clears PreparedAttackLoop and finishes. That gives three callbacks, with
    /// the loop flag cleared during the last loop.
    /// </summary>
    protected static bool StepAttackLoops(AttackAnimationStateMachine fsm, bool isFirstRun)
    {
      if (fsm.isSimpleAttack || fsm.wantedLoopCount == 0)
        return true;
      // Casting truncates, so 1.7 counts as one completed loop.
      int normalizeTime = (int) (double) fsm.ownerPawn.MainSubPawn.PawnAnimator.GetCurrentStateNormalizeTime();
      if ((double) normalizeTime > (double) fsm.previousLoopCount)
      {
        fsm.attackStarted?.Invoke(fsm.ownerPawn);
        if (fsm.wantedLoopCount - normalizeTime <= 1)
        {
          fsm.SetAnimationValue(AnimationVariableNames.PreparedAttackLoop, false, VariableType.Bool, fsm.requiredCapability);
          // PreparedAttack stays raised when the pawn should remain in attack idle.
          if (!fsm.doStayInIdleAfterLoops)
            fsm.SetAnimationValue(AnimationVariableNames.PreparedAttack, false, VariableType.Bool, fsm.requiredCapability);
          return true;
        }
      }
      // Stored only on ticks that do not finish the step.
      fsm.previousLoopCount = (float) normalizeTime;
      return false;
    }

    /// <summary>
    /// Waits for the tag that ends the run: the simple attack tag, attack idle, or attack exit. On
    /// arrival, simple mode lowers its flags and fires attackStarted once, while prepared mode
    /// records whether the pawn stays in idle.
    /// </summary>
    protected static bool StepWaitingEnd(AttackAnimationStateMachine fsm, bool isFirstRun)
    {
      int fullPathHash;
      if (fsm.isSimpleAttack)
        fullPathHash = AnimationVariableNames.TagSimpleAttack;
      else
        fullPathHash = fsm.doStayInIdleAfterLoops ? AnimationVariableNames.TagAttackIdle : AnimationVariableNames.TagAttackExit;
      bool stepWaitingEnd = fsm.ownerPawn.MainSubPawn.PawnAnimator.GetCurrentStateTagHash() == fullPathHash;
      if (stepWaitingEnd)
      {
        if (fsm.isSimpleAttack)
        {
          fsm.SetAnimationValue(AnimationVariableNames.SimpleAttack, false, VariableType.Bool, fsm.requiredCapability);
          fsm.SetAnimationValue(AnimationVariableNames.PreparedAttack, false, VariableType.Bool, fsm.requiredCapability);
          fsm.attackStarted?.Invoke(fsm.ownerPawn);
        }
        else
          fsm.IsInAttackIdle = fsm.doStayInIdleAfterLoops;
      }
      return stepWaitingEnd;
    }

    protected override int GetStepCount() => AttackAnimationStateMachine.StaticSteps.Length;

    protected override bool CallStep(int index, bool isFirstRun) => AttackAnimationStateMachine.StaticSteps[index](this, isFirstRun);

    protected delegate bool Step(AttackAnimationStateMachine fsm, bool isFirstRun);
  }
}

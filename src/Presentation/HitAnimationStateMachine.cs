/*
 * Plays hit reactions through the simple state machine's four steps, adding a protect animation
 * and servant targeting. Start records hit direction, charge origin, striker position and the
 * pawn's current meta state. StepWaitingStart may then start the pawn's ProtectFSM. For pawns
 * composed with servants, SetSubPawns narrows the targets to the one sub pawn nearest the striker
 * and swaps in its hit ID pairs. SetAnimationValue adds DefenseChoice, and completion clears the
 * protect animation.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
  public class HitAnimationStateMachine : SimpleAnimationStateMachine
  {
    protected static readonly HitAnimationStateMachine.Step[] StaticSteps = new HitAnimationStateMachine.Step[4]
    {
      new HitAnimationStateMachine.Step(AbstractAnimationStateMachine.StepWaitingDelay),
      new HitAnimationStateMachine.Step(StepWaitingStart),
      new HitAnimationStateMachine.Step(StepWaitingEnd),
      new HitAnimationStateMachine.Step(StepWaitingEndCompletion)
    };
    /// <summary>
    /// Fixed at construction from the pawn definition's sub pawn composition.
    /// </summary>
    private readonly bool isWithServants;
    private bool needsProtection;
    private bool isFrontHit;
    private bool isFromCharge;
    /// <summary>
    /// Vector3.zero means no striker position, which turns off nearest-sub-pawn selection.
    /// </summary>
    private Vector3 strikerPosition = Vector3.zero;
    /// <summary>
    /// Compared each tick in StepWaitingStart, so a meta state change is acted on only once.
    /// </summary>
    private AnimationMetaState previousMetaState;

    public HitAnimationStateMachine(
      int variableID,
      VariableType variableType,
      AnimationIDsPair[] idPairs,
      PresentationPawn ownerPawn,
      PawnAnimationCapability requiredCapability,
      bool updateAfterDeath = false,
      bool stepWaitingEndAnySubPawn = false)
      : base(variableID, variableType, idPairs, ownerPawn, requiredCapability, updateAfterDeath, stepWaitingEndAnySubPawn)
    {
      this.isWithServants = ownerPawn.Definition.SubPawnComposition == PresentationPawnDefinition.SubPawnCompositionType.WithServants;
    }

    public bool Start(
      bool isFrontHit,
      bool isFromCharge,
      bool needsProtection,
      Vector3 strikerPosition,
      PresentationSubPawn[] subPawns,
      PawnActionComplete allStepsCompleted = null,
      float waitForEndStatePercentage = 0.0f)
    {
      // Protection is dropped up front when the pawn is already idle as a fighter.
      this.needsProtection = needsProtection && this.ownerPawn.AnimationMetaState != AnimationMetaState.IdleAsFighter;
      this.isFrontHit = isFrontHit;
      this.isFromCharge = isFromCharge;
      this.strikerPosition = strikerPosition;
      this.previousMetaState = this.ownerPawn.AnimationMetaState;
      // Delay and reset stay at their defaults; only the end-state percentage is forwarded.
      return this.Start(subPawns, allStepsCompleted, waitForEndStatePercentage: waitForEndStatePercentage);
    }

    public override void Clear(bool clearDelegates = true)
    {
      this.needsProtection = false;
      this.isFrontHit = false;
      this.isFromCharge = false;
      this.strikerPosition = Vector3.zero;
      base.Clear(clearDelegates);
    }

    protected static bool StepWaitingStart(HitAnimationStateMachine fsm, bool isFirstRun)
    {
      // A ChoiceProtect above 0 means a protect animation is already playing, so none is started.
      bool isProtectionActive = fsm.ownerPawn.MainSubPawn.PawnAnimator.GetInteger(AnimationVariableNames.ChoiceProtect) > 0;
      // A pending protection is cancelled once the meta state has just changed to IdleAsFighter.
      if (fsm.needsProtection && fsm.ownerPawn.AnimationMetaState != fsm.previousMetaState && fsm.ownerPawn.AnimationMetaState == AnimationMetaState.IdleAsFighter)
        fsm.needsProtection = false;
      // Protection starts when protection is still needed, or when the pawn has just switched into
      // Attack with AttackRLUDS off.
      if (!isProtectionActive && (fsm.needsProtection || fsm.ownerPawn.AnimationMetaState != fsm.previousMetaState && fsm.ownerPawn.AnimationMetaState == AnimationMetaState.Attack && !fsm.ownerPawn.MainSubPawn.PawnAnimator.GetBool(AnimationVariableNames.AttackRLUDS)))
      {
        // Front hits protect to the front, and all others protect upward.
        ProtectAnimationType variableValue = !fsm.isFrontHit ? ProtectAnimationType.Up : ProtectAnimationType.Front;
        fsm.ownerPawn.ProtectFSM.Start((int) variableValue, fsm.ownerPawn.FighterSubPawns);
      }
      fsm.previousMetaState = fsm.ownerPawn.AnimationMetaState;
      return SimpleAnimationStateMachine.StepWaitingStart(fsm, isFirstRun);
    }

    protected override int GetStepCount() => HitAnimationStateMachine.StaticSteps.Length;

    protected override bool CallStep(int index, bool isFirstRun) => HitAnimationStateMachine.StaticSteps[index](this, isFirstRun);

    protected override void SetSubPawns(PresentationSubPawn[] subPawns, PawnAnimationCapability requiredCapability)
    {
      base.SetSubPawns(subPawns, requiredCapability);
      // Without servants or a striker position, the base selection is kept.
      if (!this.isWithServants || this.strikerPosition == Vector3.zero)
        return;
      int statesCount = this.subPawnsCount;
      PresentationSubPawn closestSubPawn = null;
      float closestSqrDistance = float.MaxValue;
      // Keeps the sub pawn with the smallest squared distance: for example, squared distances 4, 1
      // and 9 select the second. The strict comparison keeps the earlier sub pawn on ties.
      for (int index = 0; index < statesCount; ++index)
      {
        PresentationSubPawn subPawn = this.subPawns[index];
        double sqrDistance = (double) Vector3.SqrMagnitude(subPawn.CenterPos - this.strikerPosition);
        if ((double) closestSqrDistance > sqrDistance)
        {
          closestSubPawn = subPawn;
          closestSqrDistance = (float) sqrDistance;
        }
      }
      // Only the nearest sub pawn stays targeted; it is placed in slot 0 and the count set to 1.
      this.subPawns[0] = closestSubPawn;
      this.subPawnsCount = 1;
      // The ID pairs are replaced with those matching that sub pawn's capabilities, so the played
      // hit suits it.
      this.idPairs = PresentationPawn.GetHitIDPairs(closestSubPawn.AnimationCapabilities);
      this.idPairsCount = this.idPairs.Length;
    }

    protected override void SetAnimationValue()
    {
      // DefenseChoice is 0 for a hit from a charge and 1 otherwise, set before the base value is
      // applied.
      int variableValue = this.isFromCharge ? 0 : 1;
      this.ownerPawn.SetAnimationInt(AnimationVariableNames.DefenseChoice, variableValue, this.subPawns, this.subPawnsCount, PawnAnimationCapability.Allowed);
      base.SetAnimationValue();
    }

    protected override void OnAllStepsCompleted()
    {
      // Clears the protect animation that StepWaitingStart may have started.
      this.ownerPawn.SetProtectAnimation(ProtectAnimationType.None);
      base.OnAllStepsCompleted();
    }

    protected delegate bool Step(HitAnimationStateMachine fsm, bool isFirstRun);
  }
}

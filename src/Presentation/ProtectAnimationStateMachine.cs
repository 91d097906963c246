/*
 * Plays a protect animation as a five-step sequence that the base class runs through GetStepCount
 * and CallStep: an optional delay, a wait for the melee clash, then the base start, end and
 * end-completion waits. Before starting, it stops the owner pawn's attack sequence, so the two do
 * not run together. PreProtectStateReached fires either when every animator reaches the
 * pre-protect tag during the end wait or, failing that, when all steps complete. Clear resets the
 * two flags these steps share.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;

namespace Cyrotor.Mercury.Presentation{
public class ProtectAnimationStateMachine : SimpleAnimationStateMachine
{
	public ProtectAnimationStateMachine(int variableID, VariableType variableType, AnimationIDsPair[] idPairs, PresentationPawn ownerPawn, PawnAnimationCapability requiredCapability) :
		base(variableID, variableType, idPairs, ownerPawn, requiredCapability, false, false)
	{
	}
	public event PawnActionComplete PreProtectStateReached;
	public override void Clear(bool clearDelegates = true)
	{
		this.isOnMetaStateClash = false;
		this.hasReachedPreProtectState = false;
		base.Clear(clearDelegates);
	}
	/// <summary>
	/// Outside a melee fight the step passes at once. In melee, the first run asks the pawn for the
	/// Melee meta state, and later runs wait until OnMetaStateClash sets the flag.
	/// </summary>
	protected static bool StepWaitingClash(ProtectAnimationStateMachine fsm, bool isFirstRun)
	{
		if (fsm.ownerPawn.CurrentFightSequence != FightType.Melee)
		{
			return true;
		}
		if (isFirstRun)
		{
			fsm.ownerPawn.SetAnimationMetaState(AnimationMetaState.Melee, fsm.delayDuration != 0f, new PawnActionComplete(fsm.OnMetaStateClash), null);
		}
		return fsm.isOnMetaStateClash;
	}
	protected static bool StepWaitingEnd(ProtectAnimationStateMachine fsm, bool isFirstRun)
	{
		// The tag is only tested while there is a listener and the event hasn't fired yet. Without
		// a listener the flag stays false, and OnAllStepsCompleted then finds the event null.
		if (fsm.PreProtectStateReached != null && !fsm.hasReachedPreProtectState && fsm.AreAllAnimatorsOnState(AnimationVariableNames.TagPreProtect, isFirstRun, TagMatchType.CurrentState, PawnAnimationCapability.Requires, true))
		{
			fsm.hasReachedPreProtectState = true;
			PawnActionComplete preProtectStateReached = fsm.PreProtectStateReached;
			if (preProtectStateReached != null)
			{
				preProtectStateReached(fsm.ownerPawn);
			}
		}
		// The event check never holds the step back; completion is decided by the base end wait.
		return SimpleAnimationStateMachine.StepWaitingEnd(fsm, isFirstRun);
	}
	protected override int StartFSM(PresentationSubPawn[] subPawns, PawnActionComplete allStepsCompleted = null)
	{
		this.ownerPawn.AttackFSM.Stop();
		return base.StartFSM(subPawns, allStepsCompleted);
	}
	protected override int GetStepCount()
	{
		return ProtectAnimationStateMachine.StaticSteps.Length;
	}
	protected override bool CallStep(int index, bool isFirstRun)
	{
		return ProtectAnimationStateMachine.StaticSteps[index](this, isFirstRun);
	}
	/// <summary>
	/// Listeners still get the pre-protect notification when the tag was never matched during the
	/// end wait.
	/// </summary>
	protected override void OnAllStepsCompleted()
	{
		if (!this.hasReachedPreProtectState)
		{
			PawnActionComplete preProtectStateReached = this.PreProtectStateReached;
			if (preProtectStateReached != null)
			{
				preProtectStateReached(this.ownerPawn);
			}
		}
		base.OnAllStepsCompleted();
	}
	private void OnMetaStateClash(PresentationPawn pawn)
	{
		this.isOnMetaStateClash = true;
	}
	/// <summary>
	/// CallStep indexes into this array in order, and GetStepCount returns its length.
	/// </summary>
	protected static readonly ProtectAnimationStateMachine.Step[] StaticSteps = new ProtectAnimationStateMachine.Step[]
	{
		new ProtectAnimationStateMachine.Step(AbstractAnimationStateMachine.StepWaitingDelay),
		new ProtectAnimationStateMachine.Step(ProtectAnimationStateMachine.StepWaitingClash),
		new ProtectAnimationStateMachine.Step(SimpleAnimationStateMachine.StepWaitingStart),
		new ProtectAnimationStateMachine.Step(ProtectAnimationStateMachine.StepWaitingEnd),
		new ProtectAnimationStateMachine.Step(SimpleAnimationStateMachine.StepWaitingEndCompletion)
	};
	private bool isOnMetaStateClash;
	private bool hasReachedPreProtectState;
	protected delegate bool Step(ProtectAnimationStateMachine fsm, bool isFirstRun);
}
}

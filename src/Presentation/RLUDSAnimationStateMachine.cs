/*
 * Plays one RLUDS exchange for either the striker or the defender in three steps run by the base
 * class: push the start parameters to the animators, wait for the start state and plan the end,
 * then wait for that end. Start stores the enemy, roles and choices before starting on the owner's
 * fighter sub-pawns, and the steps read those fields. A striker with a non-negative next choice
 * chains into another attack by restarting the same choice or switching to the new one. A negative
 * next choice sends it to the clash idle state. The start step picks the end state id and whether
 * it is a tag, and the end step reads both.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation{
public class RLUDSAnimationStateMachine : AbstractAnimationStateMachine
{
	public RLUDSAnimationStateMachine(PresentationPawn ownerPawn, PawnAnimationCapability requiredCapability) :
		base(ownerPawn, requiredCapability, false)
	{
	}
	/// <summary>
	/// The fields must be assigned before StartFSM, because the steps read them. attackStarted is
	/// invoked when the start-wait step finishes.
	/// </summary>
	public void Start(PresentationPawn enemy, bool isStriker, bool isCountered, int rludsChoice, int nextRLUDSChoice, bool death, PawnActionComplete attackStarted, PawnActionComplete allStepsCompleted)
	{
		this.enemy = enemy;
		this.isCountered = isCountered;
		this.rludsChoice = rludsChoice;
		this.nextRLUDSChoice = nextRLUDSChoice;
		this.isStriker = isStriker;
		this.attackStarted = attackStarted;
		this.StartFSM(this.ownerPawn.FighterSubPawns, allStepsCompleted);
	}
	public void Start(PresentationPawn enemy, bool isStriker, bool isCountered, int rludsChoice, int nextRLUDSChoice, bool death)
	{
		this.Start(enemy, isStriker, isCountered, rludsChoice, nextRLUDSChoice, death, null, null);
	}
	/// <summary>
	/// Unity-style trigger and bool parameters are reset here so that a later exchange starts from
	/// known values. endStateID -1 marks that no end has been planned.
	/// </summary>
	public override void Clear(bool clearDelegates = true)
	{
		this.endStateID = -1;
		this.endStateIDIsTag = false;
		this.enemy = null;
		this.attackStarted = null;
		this.SetAnimationValue(AnimationVariableNames.CounterRLUDS, false, VariableType.Bool, PawnAnimationCapability.Requires, true);
		this.SetAnimationValue(AnimationVariableNames.Choice, 0f, VariableType.Int, PawnAnimationCapability.Requires, true);
		this.SetAnimationValue(AnimationVariableNames.RestartAttack, false, VariableType.Trigger, PawnAnimationCapability.Requires, true);
		this.SetAnimationValue(AnimationVariableNames.DefenseRLUDS, false, VariableType.Trigger, PawnAnimationCapability.Requires, true);
		// AttackRLUDS is left set while a next choice is pending, so clearing between chained
		// exchanges does not lower it.
		if (this.nextRLUDSChoice < 0)
		{
			this.SetAnimationValue(AnimationVariableNames.AttackRLUDS, false, VariableType.Bool, PawnAnimationCapability.Requires, true);
		}
		base.Clear(clearDelegates);
	}
	/// <summary>
	/// This step runs once and always returns true. The striker raises the AttackRLUDS bool and
	/// drops its protect animation, while the defender fires the DefenseRLUDS trigger. Int
	/// parameters are passed as floats. If any animator is still in a hit state, Interrupt is fired
	/// to leave it.
	/// </summary>
	protected static bool StepTriggerStart(RLUDSAnimationStateMachine fsm, bool isFirstRun)
	{
		fsm.SetAnimationValue(AnimationVariableNames.Clash, true, VariableType.Bool, PawnAnimationCapability.Requires, true);
		fsm.SetAnimationValue(AnimationVariableNames.Safe, false, VariableType.Bool, PawnAnimationCapability.Requires, true);
		fsm.SetAnimationValue(AnimationVariableNames.Prepared, false, VariableType.Bool, PawnAnimationCapability.Requires, true);
		if (fsm.isStriker)
		{
			fsm.SetAnimationValue(AnimationVariableNames.AttackRLUDS, true, VariableType.Bool, PawnAnimationCapability.Requires, true);
			fsm.ownerPawn.SetAnimationSubState(true, false, null);
			fsm.ownerPawn.SetProtectAnimation(ProtectAnimationType.None, false, null);
		}
		else
		{
			fsm.SetAnimationValue(AnimationVariableNames.DefenseRLUDS, true, VariableType.Trigger, PawnAnimationCapability.Requires, true);
		}
		fsm.SetAnimationValue(AnimationVariableNames.Choice, (float)fsm.rludsChoice, VariableType.Int, PawnAnimationCapability.Requires, true);
		if (fsm.IsAnyAnimatorOnState(AnimationVariableNames.TagHit, isFirstRun, TagMatchType.CurrentState, true))
		{
			fsm.SetAnimationValue(AnimationVariableNames.Interrupt, true, VariableType.Trigger, PawnAnimationCapability.Requires, true);
		}
		return true;
	}
	protected static bool StepWaitingStart(RLUDSAnimationStateMachine fsm, bool isFirstRun)
	{
		// A striker waits for its own start state. A defender that isn't there yet is cross-faded
		// into the defense start state for rludsChoice over 0.2, at the enemy main animator's
		// current offset, so it lines up with the attack, and the step then goes on without
		// waiting.
		if (!fsm.IsAnyAnimatorOnState(AnimationVariableNames.TagStart, isFirstRun, TagMatchType.CurrentState, true))
		{
			if (fsm.isStriker)
			{
				return false;
			}
			if (fsm.enemy != null)
			{
				float currentStateOverallOffset = fsm.enemy.MainSubPawn.PawnAnimator.GetCurrentStateOverallOffset();
				for (int i = 0; i < fsm.subPawnsCount; i++)
				{
					fsm.subPawns[i].PawnAnimator.CrossFadeInFixedTime(AnimationVariableNames.RLUDSDefenseStartStates[fsm.rludsChoice], 0.2f, 0, currentStateOverallOffset);
				}
			}
		}
		bool isRestart = false;
		// A countered exchange only fires Interrupt. Otherwise a striker with a follow-up fires
		// RestartAttack when the choice repeats, or else switches Choice.
		if (fsm.isCountered)
		{
			fsm.SetAnimationValue(AnimationVariableNames.Interrupt, true, VariableType.Trigger, PawnAnimationCapability.Requires, true);
		}
		else if (fsm.isStriker && fsm.nextRLUDSChoice >= 0)
		{
			if (fsm.rludsChoice == fsm.nextRLUDSChoice)
			{
				fsm.SetAnimationValue(AnimationVariableNames.RestartAttack, true, VariableType.Trigger, PawnAnimationCapability.Requires, true);
				isRestart = true;
			}
			else
			{
				fsm.SetAnimationValue(AnimationVariableNames.Choice, (float)fsm.nextRLUDSChoice, VariableType.Int, PawnAnimationCapability.Requires, true);
			}
		}
		// For example, with choice 2 and next 2, RestartAttack fires, AttackRLUDS is true, Choice
		// is 2 and the end is TagRestart. With next 3 the end is TagAttackEnd. With next -1,
		// AttackRLUDS is false, Choice is -1 and the end is ClashIdleState.
		if (fsm.isStriker)
		{
			bool hasNextChoice = fsm.nextRLUDSChoice >= 0;
			fsm.SetAnimationValue(AnimationVariableNames.AttackRLUDS, hasNextChoice, VariableType.Bool, PawnAnimationCapability.Requires, true);
			fsm.SetAnimationValue(AnimationVariableNames.Choice, (float)fsm.nextRLUDSChoice, VariableType.Int, PawnAnimationCapability.Requires, true);
			if (!hasNextChoice)
			{
				fsm.endStateID = AnimationVariableNames.ClashIdleState;
			}
			else if (isRestart)
			{
				fsm.endStateID = AnimationVariableNames.TagRestart;
			}
			else
			{
				fsm.endStateID = AnimationVariableNames.TagAttackEnd;
			}
		}
		else
		{
			fsm.endStateID = 0;
		}
		fsm.ownerPawn.SetProtectAnimation(ProtectAnimationType.None, false, null);
		// Only the clash idle end is matched as a state id; every other end, including the
		// defender's 0, is matched as a tag.
		fsm.endStateIDIsTag = (fsm.endStateID != AnimationVariableNames.ClashIdleState);
		PawnActionComplete pawnActionComplete = fsm.attackStarted;
		if (pawnActionComplete != null)
		{
			pawnActionComplete(fsm.ownerPawn);
		}
		return true;
	}
	protected static bool StepWaitingEnd(RLUDSAnimationStateMachine fsm, bool isFirstRun)
	{
		// The final return to clash idle counts only once the animator is fully in it and no
		// longer blending. Other ends count as soon as they are current.
		TagMatchType tagMatchType = fsm.endStateID == AnimationVariableNames.ClashIdleState && fsm.nextRLUDSChoice < 0 ? TagMatchType.CurrentStateNoBlend : TagMatchType.CurrentState;
		if (!fsm.IsAnyAnimatorOnState(fsm.endStateID, isFirstRun, tagMatchType, fsm.endStateIDIsTag))
		{
			return false;
		}
		// When a chain continues, the striker re-applies the next choice; when it ends, the
		// striker lowers AttackRLUDS.
		if (fsm.isStriker)
		{
			if (fsm.nextRLUDSChoice >= 0)
			{
				fsm.SetAnimationValue(AnimationVariableNames.Choice, (float)fsm.nextRLUDSChoice, VariableType.Int, PawnAnimationCapability.Requires, true);
			}
			else
			{
				fsm.SetAnimationValue(AnimationVariableNames.AttackRLUDS, false, VariableType.Bool, PawnAnimationCapability.Requires, true);
			}
		}
		else if (fsm.enemy == null)
		{
			if (fsm.subPawns[0].PawnAnimator.GetBool(AnimationVariableNames.DefenseRLUDS))
			{
				return false;
			}
			return fsm.AreAllAnimatorsOnState(fsm.ownerPawn.IdleTag, isFirstRun, TagMatchType.CurrentStateNoBlend, PawnAnimationCapability.Requires, true);
		}
		return true;
	}
	protected override int GetStepCount()
	{
		return RLUDSAnimationStateMachine.StaticSteps.Length;
	}
	protected override bool CallStep(int index, bool isFirstRun)
	{
		return RLUDSAnimationStateMachine.StaticSteps[index](this, isFirstRun);
	}
	private PresentationPawn enemy;
	private bool isCountered;
	private int rludsChoice;
	private int nextRLUDSChoice;
	private bool isStriker;
	private PawnActionComplete attackStarted;
	private int endStateID;
	private bool endStateIDIsTag;
	/// <summary>
	/// CallStep indexes into this array in order, and GetStepCount returns its length.
	/// </summary>
	protected static readonly RLUDSAnimationStateMachine.Step[] StaticSteps = new RLUDSAnimationStateMachine.Step[]
	{
		new RLUDSAnimationStateMachine.Step(RLUDSAnimationStateMachine.StepTriggerStart),
		new RLUDSAnimationStateMachine.Step(RLUDSAnimationStateMachine.StepWaitingStart),
		new RLUDSAnimationStateMachine.Step(RLUDSAnimationStateMachine.StepWaitingEnd)
	};
	protected delegate bool Step(RLUDSAnimationStateMachine fsm, bool isFirstRun);
}
}

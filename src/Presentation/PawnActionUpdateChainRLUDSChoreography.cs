/*
 * Plays a chain RLUDS timeline for one pawn, firing each timed event once its time is reached.
 * StartPawnAction waits for the pawn to reach idle, and OnPawnIdle then starts the clock at the
 * first event's time. UpdatePawnAction advances the clock with the choreography timescale and
 * executes due events in order, removing them from the shared timeline. It ends only when the list
 * is empty and every pawn action the events produced has ended.
 */
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Sandbox;
using UnityEngine;
using Cyrotor.Mercury;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionUpdateChainRLUDSChoreography : PawnActionWithUISynchronizationPoint
	{
		private ChainRLUDSTimeline timeline;
		private bool doUpdate;
		private PawnAction[] pawnActions;
		/// <summary>
		/// Next free slot in pawnActions; the array has one slot per event, so each executed event
		/// gets one.
		/// </summary>
		private int pawnActionIndex;
		private ChainRLUDSEvent_Attack lastAttackEvent;

		public override void StartPawnAction()
		{
			base.StartPawnAction();
			if (Parameters == null)
			{
				OnPawnActionEnd();
				return;
			}

			PawnActionUpdateChainRLUDSChoreographyParameters pawnActionUpdateChainRLUDSChoreographyParameters = Parameters as PawnActionUpdateChainRLUDSChoreographyParameters;
			if (pawnActionUpdateChainRLUDSChoreographyParameters == null)
			{
				OnPawnActionEnd();
				return;
			}
			timeline = pawnActionUpdateChainRLUDSChoreographyParameters.Timeline;
			int count = timeline.Events.Count;
			pawnActions = new PawnAction[count];
			// Scans backward so that lastAttackEvent is the final attack event; when that event
			// completes, the UI synchronization point is raised.
			for (int eventIndex = count - 1; eventIndex >= 0; eventIndex--)
			{
				ChainRLUDSEvent_Attack attackEvent = timeline.Events[eventIndex] as ChainRLUDSEvent_Attack;
				if (attackEvent != null)
				{
					lastAttackEvent = attackEvent;
					break;
				}
			}

			pawn.StopRotation(PawnRotationType.None);
			pawn.StopIdleAlt();
			pawn.DoWaitForAnimationState(pawn.IdleTag, pawn.SubPawns, OnPawnIdle, PawnAnimationCapability.IdleAlt, TagMatchType.CurrentState, true, -1);
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			if (!doUpdate)
			{
				return;
			}

			timeline.CurrentTime += Time.deltaTime * battle.GetChoreographyTimescale();
			while (timeline.Events.Count > 0)
			{
				if (pawn == null)
				{
					Diagnostics.LogError("PawnActionUpdateChainRLUDSChoreography: pawn is null");
					OnPawnActionEnd();
				}
				ChainRLUDSEvent chainRLUDSEvent = timeline.Events[0];
				if (chainRLUDSEvent.Time > timeline.CurrentTime)
				{
					return;
				}

				chainRLUDSEvent.Execute(timeline.UnitAction, timeline.GroupAction, OnEventExecutionCompleted);
				pawnActions[pawnActionIndex] = chainRLUDSEvent.PawnAction;
				pawnActionIndex++;
				timeline.Events.RemoveAt(0);
				// Net effect: CurrentTime becomes the executed event's time, e.g. 2.3 with an
				// event at 2.0 gives 2.0.
				timeline.CurrentTime -= timeline.CurrentTime - chainRLUDSEvent.Time;
			}
			for (int actionIndex = pawnActions.Length - 1; actionIndex >= 0; actionIndex--)
			{
				if (pawnActions[actionIndex] != null && pawnActions[actionIndex].ActionStatus != ActionStatus.Ended)
				{
					return;
				}
			}
			OnTimelineCompleted();
		}

		protected override void OnTimedOut()
		{
			battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
			}
		}

		private void OnPawnIdle(PresentationPawn pawn)
		{
			doUpdate = true;
			timeline.CurrentTime = timeline.Events[0].Time;
		}

		private void OnEventExecutionCompleted(ChainRLUDSEvent chainEvent, float tardiness)
		{
			// A late completion pulls the clock back by the reported delay, so later events fire
			// that much later.
			timeline.CurrentTime -= tardiness;
			if (chainEvent == lastAttackEvent)
			{
				UISynchronizationPointReached?.Invoke(this);
				lastAttackEvent = null;
			}
		}

		private void OnTimelineCompleted()
		{
			doUpdate = false;
			if (pawn != null && !pawn.IsDead)
			{
				pawn.ForbidIdleAlt = false;
				pawn.IsLockedByChoreography = false;
				// A live pawn is unlocked and returned to the timeline's pool of available pawns.
				timeline.AvailablePawns.Add(pawn);
			}
			OnPawnActionEnd();
		}
	}
}

/*
 * Ends once the pawn is dead. A null or already dead pawn ends at once without calling the base
 * StartPawnAction; otherwise death is checked on each update.
 */
using UnityEngine;
using Cyrotor.Mercury;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitDeath : PawnAction
	{
		public override void StartPawnAction()
		{
			if (pawn == null || pawn.IsDead)
			{
				OnPawnActionEnd();
			}
			else
			{
				base.StartPawnAction();
			}
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			if (pawn.IsDead)
			{
				OnPawnActionEnd();
			}
		}

		protected override void OnTimedOut()
		{
			battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
			}
		}
	}
}

/*
 * Waits until the two transforms in its parameters are within Distance of each other, checked at
 * start and on every update. With StopIfNotMoving, a pawn that stops while still too far logs a
 * warning and ends the wait.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	internal class PawnActionWaitDistance : PawnAction
	{
		private PawnActionWaitDistanceParameters parameters;

		public override void SetPawnActionParameters(PresentationChoreographyActionParameters pawnActionParameters)
		{
			base.SetPawnActionParameters(pawnActionParameters);
			parameters = pawnActionParameters as PawnActionWaitDistanceParameters;
			// Wrong or missing parameters log an error and end the action at once.
			if (parameters == null)
			{
				Diagnostics.LogError("Null PawnActionWaitDistanceParameters");
				OnPawnActionEnd();
			}
		}

		public override void StartPawnAction()
		{
			base.StartPawnAction();
			float distance = Vector3.Distance(parameters.Transform1.position, parameters.Transform2.position);
			if (distance <= parameters.Distance)
			{
				OnPawnActionEnd();
			}
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			float distance = Vector3.Distance(parameters.Transform1.position, parameters.Transform2.position);
			// E.g. with a Distance of 2 and the transforms 5 apart, the action keeps waiting; at 2
			// or less it ends, since the test is inclusive.
			if (distance <= parameters.Distance)
			{
				OnPawnActionEnd();
			}
			else if (parameters.StopIfNotMoving && !pawn.IsMoving())
			{
				Diagnostics.LogWarning("[PresentationChoreography] WaitDistance cannot end due to {0} not moving and still far {1}/{2}.", pawn, distance, parameters.Distance);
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

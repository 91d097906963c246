/*
 * Waits until the pawn's sub-pawns reach an idle-type animation state, then ends the action.
 * StartPawnAction fills in default parameters from the pawn when none were set, and hands
 * OnPawnInIdle to the pawn's animation wait as its callback. The callback ends the action.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Presentation;
using UnityEngine;
using AnimationVariableNames = Cyrotor.Mercury.AnimationVariableNames;
using Debug = UnityEngine.Debug;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitIdle : PawnAction
	{
		public override void StartPawnAction()
		{
			// The defaults cover all of the pawn's sub-pawns, with TagMatchType.CurrentState and
			// relative tags on.
			if (Parameters == null)
			{
				SetPawnActionParameters(new PawnActionWaitIdleParameters(pawn.SubPawns, pawn.SubPawnCount));
			}

			base.StartPawnAction();

			var parameter = Parameters as PawnActionWaitIdleParameters;
			// If Parameters holds some other parameter type, the action ends at once without
			// registering any wait.
			if (parameter == null)
			{
				OnPawnActionEnd();
				return;
			}

			var tagMatchType = parameter.Flag;
			// A pawn with any Alt animation capability waits on its own IdleTag with the Alt
			// capability. Any other pawn waits on TagSafe with no capability.
			if ((pawn.AnimationCapabilitiesAny & PawnAnimationCapability.Alt) != 0)
			{
				pawn.DoWaitForAnimationState(pawn.IdleTag, parameter.SubPawns,
					parameter.SubPawnsCount, OnPawnInIdle, PawnAnimationCapability.Alt, tagMatchType);
			}
			else
			{
				pawn.DoWaitForAnimationState(AnimationVariableNames.TagSafe, parameter.SubPawns,
					parameter.SubPawnsCount, OnPawnInIdle, default(PawnAnimationCapability), tagMatchType);
			}
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!EndActionOnFailSafeLifeTime)
				Diagnostics.LogError("PawnAction(" + this.ShortPawnActionName + ") has timed out!");
		}

		private void OnPawnInIdle(PresentationPawn presentationPawn)
		{
			OnPawnActionEnd();
		}
	}

	internal class PawnActionWaitIdleParameters : PresentationChoreographyActionParameters
	{
		public bool UseRelativeTags = true;

		public TagMatchType Flag;

		public PresentationSubPawn[] SubPawns;

		public int SubPawnsCount;

		public PawnActionWaitIdleParameters(PresentationSubPawn[] subPawns, int subPawnsCount,
			TagMatchType flag = TagMatchType.CurrentState, bool useRelativeTags = true)
		{
			Flag = flag;
			UseRelativeTags = useRelativeTags;
			SubPawns = subPawns;
			SubPawnsCount = subPawnsCount;
		}
	}
}
